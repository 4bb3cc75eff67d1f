/*
 * Runs the OTP screen's resend countdown and its close buttons. onClick_Resend asks RM.sendSMS for
 * a new code, locks the resend button and starts StartTimer. StartTimer counts the shared count
 * field down once a second and restores the button when the count hits 0 or clickedClose is set.
 * The close handlers restore the button and reset count to 30 directly. They then return to the
 * registration or the login screen, depending on DataManager.ForgetPasswordCheck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OTPManager : MonoBehaviour {

    /// <summary>
    /// Seconds left on the resend countdown; every reset path puts it back to 30.
    /// </summary>
    int count = 30;
    public Transform ResendBtn;
    public GameObject countText;
    public GameObject InvalidOtp, LoginScreen;
    bool clickedClose;
    public RegisterManager RM;
    public GameObject newPasswordScreen;

    public void onClick_Resend()
    {
        print("Status == " + RM.sendSMS());
        InvalidOtp.SetActive(false);
        ResendBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 120);
        ResendBtn.Find("Text").gameObject.SetActive(false);
        countText.SetActive(true);
        ResendBtn.GetComponent<Button>().enabled = false;
        // Cleared so that a close from an earlier countdown does not end this one on its first
        // tick.
        clickedClose = false;
        StartCoroutine(StartTimer());
    }

    /// <summary>
    /// Decrements before the first wait, so the label starts at 29 and reaches 0 after 29
    /// one-second waits.
    /// </summary>
    IEnumerator StartTimer()
    {
        while(true)
        {
            count--;
            countText.GetComponent<Text>().text = "" + count;
            if (count == 0 || clickedClose)
            {
                ResendBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                ResendBtn.GetComponent<Button>().enabled = true;
                countText.SetActive(false);
                ResendBtn.Find("Text").gameObject.SetActive(true);
                count = 30;
                break;
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void onClick_Close()
    {
        clickedClose = true;
        // ForgetPasswordCheck false returns to the registration screen; true clears the flag and
        // returns to the login screen.
        if (DataManager.Instance.ForgetPasswordCheck == false)
        {
            ResendBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            ResendBtn.GetComponent<Button>().enabled = true;
            countText.SetActive(false);
            ResendBtn.Find("Text").gameObject.SetActive(true);
            count = 30;
            this.gameObject.SetActive(false);
            RM.gameObject.SetActive(true);
        }
        else
        {
            DataManager.Instance.ForgetPasswordCheck = false;

            ResendBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            ResendBtn.GetComponent<Button>().enabled = true;
            countText.SetActive(false);
            ResendBtn.Find("Text").gameObject.SetActive(true);
            count = 30;
            this.gameObject.SetActive(false);
            LoginScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the new-password screen for login, resetting the resend button and countdown just as
    /// onClick_Close does.
    /// </summary>
    public void onClick_closePasswordScreen()
    {
        DataManager.Instance.ForgetPasswordCheck = false;
        
        ResendBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        ResendBtn.GetComponent<Button>().enabled = true;
        countText.SetActive(false);
        ResendBtn.Find("Text").gameObject.SetActive(true);
        count = 30;
        LoginScreen.SetActive(true);
        newPasswordScreen.SetActive(false);
    }
}
