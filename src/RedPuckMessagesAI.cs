/*
 * Whenever this object is enabled, its first child appears half a second later and is hidden again
 * four seconds after enabling.
 */
using UnityEngine;

public class RedPuckMessagesAI : MonoBehaviour
{
    private void OnEnable()
    {
        Invoke("Show_CoverMessages", 0.5f);
        Invoke("Disappear_CoverMessages", 4f);
    }

    private void Show_CoverMessages()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    private void Disappear_CoverMessages()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
