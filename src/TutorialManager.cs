/*
 * Loops a coroutine every 0.1 seconds that pulses this object's scale in a 20-tick, two-second
 * cycle.
 */
using System.Collections;


using UnityEngine;

using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    private int count;

    private float scale;

    private void Start()
    {
        StartCoroutine(PowerCircle());
    }

    private IEnumerator PowerCircle()
    {
        while (true)
        {
            if (count > 19)
            {
                count = 0;
                scale = 0f;
            }
            // From count 10 to 19, scale is reset to 1 and then raised to 1.1 each tick, so it
            // holds at 1.1 after growing from 0.1 to 1.0.
            if (count > 9)
            {
                scale = 1f;
            }
            count++;
            scale += 0.1f;
            gameObject.transform.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1f);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
