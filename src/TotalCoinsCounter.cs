/*
 * Counts the winnings label up from 0 to DataManager.WinningCoins. OnEnable resets count before
 * game over or after game over with a rematch, and deactivates the object otherwise. In every case
 * it stores WinningCoins as 90% of twice GameFee, then starts CoinCount only if the object is
 * still active. CoinCount adds a fee-tier step every 0.01 s, clamps the count to WinningCoins and
 * stops there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TotalCoinsCounter : MonoBehaviour
{
    float count;
    public Text CoinText;
    public LobbyScreenController LS;
    /// <summary>
    /// True while a count-up is in progress; CoinCount only counts while it is set.
    /// </summary>
    bool isCounting;

    private void OnEnable()
    {
        if(DataManager.Instance.GameOver == false)
        {
            count = 0;
            isCounting = true;
        }
        else if(DataManager.Instance.GameOver == true && LS.receive_RematchClickedAgain == true)
        {
            count = 0;
            isCounting = true;
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        // Set even when the object has just deactivated itself: a fee of 250 gives 250 * 2 * 90 /
        // 100 = 450.
        DataManager.Instance.WinningCoins = DataManager.Instance.GameFee * 2 * 90 / 100;

        // A coroutine cannot be started on an inactive object, so the deactivated case skips it.
        if (this.gameObject.activeSelf)
            StartCoroutine(CoinCount());
    }

    IEnumerator CoinCount()
    {
        if (DataManager.Instance.GameOver == false || (DataManager.Instance.GameOver == true && LS.receive_RematchClickedAgain == true))
        {
            if(isCounting == true)
            {
                while (true)
                {
                    // Steps: 1 for fee 5, 2 for 20 and 50, 20 for 100, 250 and 500, and 200 for
                    // 1000, 2000 and 5000.
                    if (DataManager.Instance.GameFee == 5)
                    {
                        count++;
                    }
                    if (DataManager.Instance.GameFee == 20 || DataManager.Instance.GameFee == 50)
                    {
                        count += 2;
                    }

                    if (DataManager.Instance.GameFee == 100 || DataManager.Instance.GameFee == 250 || DataManager.Instance.GameFee == 500)
                    {
                        count += 20;
                    }

                    if (DataManager.Instance.GameFee == 1000 || DataManager.Instance.GameFee == 2000 || DataManager.Instance.GameFee == 5000)
                    {
                        count += 200;
                    }

                    // Clamping catches a step that overshoots: for fee 250 the count goes from 440
                    // to 460, which is cut to 450 so the stop test below matches.
                    count = Mathf.Min(count, DataManager.Instance.WinningCoins);
                    CoinText.text = "" + count;

                    print("stopcal --- " + DataManager.Instance.WinningCoins);

                    if (count >= DataManager.Instance.WinningCoins)
                    {
                        print("check");
                        isCounting = false;
                        break;
                    }

                    yield return new WaitForSeconds(0.01f);
                }
            }
            
        }
        else
        {
            while (true)
            {
                if (DataManager.Instance.GameFee == 5)
                {
                    count--;
                }
                if (DataManager.Instance.GameFee == 20 || DataManager.Instance.GameFee == 50)
                {
                    count -= 2;
                }

                if (DataManager.Instance.GameFee == 100 || DataManager.Instance.GameFee == 250 || DataManager.Instance.GameFee == 500)
                {
                    count -= 20;
                }

                if (DataManager.Instance.GameFee == 1000 || DataManager.Instance.GameFee == 2000 || DataManager.Instance.GameFee == 5000)
                {
                    count -= 100;
                }

                CoinText.text = "" + count;

                if (count == 0)
                {
                    break;
                }

                yield return new WaitForSeconds(0.01f);
            }
        }
    }
}
