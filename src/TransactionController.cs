/*
 * Resizes this panel to fit the screen when it is shown, and its button handlers close the panel
 * or show one of two scroll views while hiding the other.
 */
using UnityEngine;

public class TransactionController : MonoBehaviour
{
    public GameObject purchaseScroll;

    public GameObject withdrawScroll;

    private void OnEnable()
    {
        // Width stays 1080 and height scales by the screen's aspect ratio, in integer math before
        // the cast: a 1080x2340 screen gives 2340.
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, (float)(Screen.height * 1080 / Screen.width));
    }

    public void onClick_close()
    {
        gameObject.SetActive(false);
    }

    public void onClick_purchase()
    {
        purchaseScroll.SetActive(true);
        withdrawScroll.SetActive(false);
    }

    public void onClick_withdraw()
    {
        purchaseScroll.SetActive(false);
        withdrawScroll.SetActive(true);
    }
}
