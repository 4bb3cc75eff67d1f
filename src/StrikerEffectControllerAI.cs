/*
 * Every frame, copies isPlaceable into the striker's isPlacedOnValidPos and tints the striker to
 * match: a white image with a yellow-green Effect at scale 1.2 when placeable, and a reddish image
 * with a red Effect at scale 1.1 when not. StrikerAI flips isPlaceable from its puck trigger enter
 * and exit events.
 */
using UnityEngine;
using UnityEngine.UI;
public class StrikerEffectControllerAI : MonoBehaviour
{
    public StrikerAI strikerAI;
    public bool isPlaceable = true;
    void Update()
    {
        if (isPlaceable)
        {
            strikerAI.isPlacedOnValidPos = true;
            strikerAI.transform.Find("StrikerImage").GetComponent<Image>().color = Color.white;
            strikerAI.transform.Find("Effect").GetComponent<Image>().color = new Color32(232, 255, 0, 255);
            // Recolours Effect children 1 to 4; child 0 keeps its own colour.
            for (int i = 1; i < 5; i++)
            {
                strikerAI.transform.Find("Effect").GetChild(i).GetComponent<Image>().color = new Color32(232, 255, 0, 255);
            }
            strikerAI.transform.Find("Effect").GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            strikerAI.isPlacedOnValidPos = false;
            print("PuckTriggerCheck === True");
            strikerAI.transform.Find("StrikerImage").GetComponent<Image>().color = new Color32(250, 100, 100, 255);
            strikerAI.transform.Find("Effect").GetComponent<Image>().color = Color.red;
            for (int i = 1; i < 5; i++)
            {
                strikerAI.transform.Find("Effect").GetChild(i).GetComponent<Image>().color = Color.red;
            }
            strikerAI.transform.Find("Effect").GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
    }
}
