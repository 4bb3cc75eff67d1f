/*
 * Fades this object's Image in and out depending on the game state. Before game over, or after
 * game over with a rematch, OnEnable makes the Image transparent and calls BrightColor after 1.5
 * s. After game over without a rematch, the Image starts opaque and the call comes after 0.5 s.
 * BrightColor starts ControlColor, which fades in while fadeInPending is set and then fades out
 * whenever GameOver is true, so the rematch case fades in and back out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TotalCoinEffect : MonoBehaviour {

    /// <summary>
    /// Set only by the fade-in branches of OnEnable and cleared when alpha reaches 1.
    /// </summary>
    bool fadeInPending;
    Color color;
    public LobbyScreenController LS;

    private void OnEnable()
    {
        if (DataManager.Instance.GameOver == false)
        {
            transform.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            color = transform.GetComponent<Image>().color;
            fadeInPending = true;
            // Invoke finds the method by its name string, so renaming BrightColor breaks this call
            // without a compile error.
            Invoke("BrightColor", 1.5f);
        }
        else if (DataManager.Instance.GameOver == true && LS.receive_RematchClickedAgain == true)
        {
            transform.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            color = transform.GetComponent<Image>().color;
            fadeInPending = true;
            Invoke("BrightColor", 1.5f);
        }
        else if(DataManager.Instance.GameOver == true)
        {
            transform.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            color = transform.GetComponent<Image>().color;
            Invoke("BrightColor", 0.5f);
        }
    }

    void BrightColor()
    {
        StartCoroutine(ControlColor());
    }

    IEnumerator ControlColor()
    {
        if (DataManager.Instance.GameOver == false)
        {
            if (fadeInPending == true)
            {
                while (true)
                {
                    // Alpha goes 0, 0.5, 1.0: two steps with one 0.25 s wait between them.
                    color.a += 0.5f;
                    transform.GetComponent<Image>().color = color;
                    if (transform.GetComponent<Image>().color.a >= 1)
                    {
                        fadeInPending = false;
                        break;
                    }
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
        else if (DataManager.Instance.GameOver == true && LS.receive_RematchClickedAgain == true)
        {
            if (fadeInPending == true)
            {
                while (true)
                {
                    color.a += 0.5f;
                    transform.GetComponent<Image>().color = color;
                    if (transform.GetComponent<Image>().color.a >= 1)
                    {
                        fadeInPending = false;
                        break;
                    }
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }

        
        if (DataManager.Instance.GameOver == true)
        {
            while (true)
            {
                // From 1 the alpha goes 0.7, 0.4, 0.1 and then about -0.2, which ends the loop
                // after four steps.
                color.a -= 0.3f;
                transform.GetComponent<Image>().color = color;
                if (transform.GetComponent<Image>().color.a <= 0)
                {
                    break;
                }
                yield return new WaitForSeconds(0.25f);
            }
        }
    }
}
