 /*
  * Resizes the parent RectTransform to 1080 wide with screen-matching height, then spins this
  * object in 5-degree steps every 0.01 seconds.
  */
 using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Waitting_Rotate : MonoBehaviour {

	float height;

    void OnEnable()
    {
		height = Screen.height* 1080 / Screen.width;

		print("height=="+height);
		transform.parent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1080, height);
        StartCoroutine("WaitAndRotate");

    }
	float Count=3;

	int angle;
    IEnumerator WaitAndRotate()
    {
        while (true)
        {
            // Falling 0.001 per step from 3, the spin ends after about 3000 steps; resetting to 10
            // lengthens later runs.
            Count -= 0.001f;
            angle -= 5;
            if (Count < 0)
            {
                Count = 10;
                break;
            }
            transform.rotation = Quaternion.Euler(0, 0, angle);
            yield return new WaitForSeconds(0.01f);

        }
    }
}
