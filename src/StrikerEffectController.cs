using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// What StrikerEffectControllerAI is for StrikerAI: each frame, copies isPlaceable onto the striker
/// and colours it yellow with the Effect at scale 1.2 when valid, red at scale 1.1 when not.
/// </summary>
public class StrikerEffectController : MonoBehaviour
{
    public Striker striker;
    public bool isPlaceable = true;
    void Update()
    {
        Transform effect = striker.transform.Find("Effect");
        if (isPlaceable)
        {
            striker.isPlacedOnValidPos = true;
            striker.image.color = Color.white;
            effect.GetComponent<Image>().color = new Color32(232, 255, 0, 255);
            // Colours the Effect children with indexes 1 to 4. Child 0 is left as it is.
            for (int i = 1; i < 5; i++)
            {
                effect.GetChild(i).GetComponent<Image>().color = new Color32(232, 255, 0, 255);
            }
            effect.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            striker.isPlacedOnValidPos = false;
            striker.image.color = new Color32(250, 100, 100, 255);
            effect.GetComponent<Image>().color = Color.red;
            for (int i = 1; i < 5; i++)
            {
                effect.GetChild(i).GetComponent<Image>().color = Color.red;
            }
            effect.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
    }
}
