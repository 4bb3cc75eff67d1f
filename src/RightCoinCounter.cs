/*
 * Animates a coin-counter label for the fee or the winnings. OnEnable picks the starting value
 * from DataManager.GameOver and LS.receive_RematchClickedAgain. CoinCount then moves count in
 * steps sized by the fee tier and writes each value to CoinText. Before game over, or on a
 * rematch, it counts the fee down to 0. After game over with no rematch it counts up from 0 to
 * GameFee * 1.8, but only when DataManager.oppWin is true. Disappear hides this counter together
 * with LeftCoinCounterObj.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RightCoinCounter : MonoBehaviour {

    float count;
    /// <summary>
    /// Target for the count-up after game over: a fee of 1000 gives 1800.
    /// </summary>
    float WinnerCoins;
    public Text CoinText;
    public LobbyScreenController LS;
    public GameObject LeftCoinCounterObj;
    

    private void OnEnable()
    {
        if(DataManager.Instance.GameOver == false)
        {
            count = DataManager.Instance.GameFee;
        }
        else if (DataManager.Instance.GameOver == true && LS.receive_RematchClickedAgain == true)
        {
            count = DataManager.Instance.GameFee;
        }
        else if(DataManager.Instance.GameOver == true)
        {
            WinnerCoins = DataManager.Instance.GameFee * 1.8f;
            count = 0;
        }

        StartCoroutine(CoinCount());
    }

    IEnumerator CoinCount()
    {
        if (DataManager.Instance.GameOver == false)
        {
            while (true)
            {
                // Step size by fee tier: 1 for fees 5, 20 and 50, 10 for 100, 250 and 500, and 100
                // for 1000, 2000 and 5000. A fee of 250 thus ends at 0 after 25 steps and 24 waits
                // of 0.03 s.
                if (DataManager.Instance.GameFee == 5 || DataManager.Instance.GameFee == 20 || DataManager.Instance.GameFee == 50)
                {
                    count--;
                }

                if (DataManager.Instance.GameFee == 100 || DataManager.Instance.GameFee == 250 || DataManager.Instance.GameFee == 500)
                {
                    count -= 10;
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

                yield return new WaitForSeconds(0.03f);
            }
        }
        else if(DataManager.Instance.GameOver == true)
        {
            if (LS.receive_RematchClickedAgain == true)
            {
                while (true)
                {
                    if (DataManager.Instance.GameFee == 5 || DataManager.Instance.GameFee == 20 || DataManager.Instance.GameFee == 50)
                    {
                        count--;
                    }

                    if (DataManager.Instance.GameFee == 100 || DataManager.Instance.GameFee == 250 || DataManager.Instance.GameFee == 500)
                    {
                        count -= 10;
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

                    yield return new WaitForSeconds(0.03f);
                }
            }
            else if(DataManager.Instance.oppWin == true && LS.receive_RematchClickedAgain == false)
            {
                while (true)
                {
                    if (DataManager.Instance.GameFee == 5 || DataManager.Instance.GameFee == 20 || DataManager.Instance.GameFee == 50)
                    {
                        count++;
                    }

                    if (DataManager.Instance.GameFee == 100 || DataManager.Instance.GameFee == 250 || DataManager.Instance.GameFee == 500)
                    {
                        count += 10;
                    }

                    if (DataManager.Instance.GameFee == 1000 || DataManager.Instance.GameFee == 2000 || DataManager.Instance.GameFee == 5000)
                    {
                        count += 100;
                        print("Add ==" + WinnerCoins);
                    }

                    CoinText.text = "" + count;

                    // Stops on exact equality with WinnerCoins: a fee of 5 reaches 9 after nine
                    // steps of 1, and a fee of 1000 reaches 1800 after eighteen steps of 100.
                    if (count == WinnerCoins)
                    {
                        print("CheckBreak");
                        break;
                    }

                    yield return new WaitForSeconds(0.015f);
                }
            } 
        }
    }

    void Disappear()
    {
        LeftCoinCounterObj.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
