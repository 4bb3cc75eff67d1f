/*
 * Requests and checks one-time codes. onOpenOTPContainer stores the mobile number, type,
 * description, extra value and data, then CreateOtp posts an OTP request and starts a 30-second
 * countdown that locks the resend button. saveOtpRecord keeps the record id from the reply, and
 * UserAction sends that id with the typed code as VERIFY_OTP. When getOtpNumber gets OK it raises
 * GameDelegate.doneOTP and hides the panel, unless AutoHideDisable was called since the last
 * enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
public class OTPContainer : MonoBehaviour
{
    public GameObject UserOPTPanel;
    private GameObject UserPanel;
    private String userMobile;
    private String data;
    private String otpRecordID;
    String otp_type;
    String description;
    String xtraa;
    private bool autoHide=true;
    /// <summary>
    /// Seconds left before resend is allowed; CreateOtp resets it to 30.
    /// </summary>
    private int time = 30;
    public Button resendButton;
    public Text Timer;
    // Use this for initialization
    void Start()
    {
        // Looked up by name only once, here; UserAction reads the code from this object's
        // InputField.
        UserPanel = GameObject.Find("UserPanel");
        UserOPTPanel.SetActive(true);
    }

    public void closePanel() {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs once a second. Starting at 30, the first call shows 30 and leaves 29, and the call at
    /// 29 seconds shows 1 and leaves 0. The call at 30 seconds cancels the timer, clears the text
    /// and enables resend, so the "0 Sec." text is replaced at once.
    /// </summary>
    private void UpdateTimer()
    {
        Timer.text = "Request new OTP in " + time.ToString() + " Sec.";
        if (time > 0)
        {
            time--;
        }
        else
        {
            CancelInvoke("UpdateTimer");
            Timer.text = "";
            resendButton.interactable = true;
        }
    }

    public void AutoHideDisable() {
        autoHide = false;
    }
    public void OnEnable()
    {
        // Every enable restores auto-hide, so AutoHideDisable only has effect when it is called
        // after the panel is enabled.
        autoHide = true;
        GameDelegate.onOpenOTPContainer += onOpenOTPContainer;
    }

    public void OnDisable()
    {
        GameDelegate.onOpenOTPContainer -= onOpenOTPContainer;
    }

    void CreateOtp() {
        Debug.Log("Create OTP");
        // Clearing the old id means a verify sent before the new reply arrives carries an empty
        // record value.
        this.otpRecordID = null;
        WWWForm form = new WWWForm();
        form.AddField("TAG", "OTP");
        form.AddField("mobile", userMobile);
        form.AddField("type", otp_type);
        form.AddField("description", description);
        form.AddField("paytm", xtraa);
        form.AddField("data", data);
        APIManager.getInstance.startRequest(form, saveOtpRecord);
        // Cancelling first keeps a resend from running two countdowns at the same time.
        CancelInvoke("UpdateTimer");
        time = 30;
        resendButton.interactable = false;
        this.InvokeRepeating("UpdateTimer",0f,1f);
    }

    void saveOtpRecord(JSONNode node) {
        // Only an OK reply updates the record id; any other reply leaves it null.
        if (node != null && ((string)node["status"]).Equals("OK"))
        {
            otpRecordID = node["data"][0];
        }
    }

    public void resend_user_otp()
    {
        CreateOtp();
    }

    void onOpenOTPContainer(string user,string type,string description,string xtraa,string data)
    {
        this.userMobile = user;
        this.otp_type = type;
        this.description = description;
        this.xtraa = xtraa;
        this.data = data;
        CreateOtp();
        UserOPTPanel.SetActive(true);
    }

    public void UserAction()
    {
        WWWForm form = new WWWForm();
        form.AddField("TAG", "VERIFY_OTP");
        form.AddField("record", this.otpRecordID ?? "");
        form.AddField("otp", UserPanel.GetComponent<InputField>().text);
        APIManager.getInstance.startRequest(form,getOtpNumber);
    }
    void getOtpNumber(JSONNode node)
    {
        if (node != null)
        {
            if(((string)node["status"]).Equals("OK"))
            {
                GameDelegate.doneOTP();
                if (autoHide)
                {
                    UserOPTPanel.SetActive(false);
                }
                
            }
            else
            {
                PopUpController.getInstance.showPopUp("Invalid OTP! Please try again.");
            }
        }
    }

}
