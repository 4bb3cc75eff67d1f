/*
 * Collects and verifies a mobile number for users whose stored number is "0000000000". startAction
 * sends MOBILE_EXIST, and a "NOT_OK" reply unlocks the OTP controls and raises
 * GameDelegate.sendOTP. When GameDelegate.onVarifyOTP fires, ServerUpdateInformation posts
 * MOBILE_UPLOAD. An OK reply to that upload refreshes the session through RefreshGameServer and
 * closes the panel. The component is a singleton that survives scene loads, in the same way as
 * LudoGameManager.
 */
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class MobileRegisterManager : MonoBehaviour {
    static MobileRegisterManager _instance = null;
    public OTPContainer otpContainer;
    public InputField MobileNumber;
    public GameObject loading;
    public GameObject VerificationPanel;
    public InputField OTPInput;
    public Button Verify;
    public Button Resend;
    public static MobileRegisterManager getInstance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start() {
        loading.SetActive(false);
    }
    /// <summary>
    /// Returns false after opening the panel for the "0000000000" number, and true when the user
    /// already has a real number so the caller can continue.
    /// </summary>
    public bool Show() {
        if (LudoGameManager.getInstance.CurrentUser.Mobile.Equals("0000000000")) {
            VerificationPanel.SetActive(true);
            APIManager.getInstance.VisitPage(6, "Mobile Register");
            return false;
        }
        Debug.Log("User is Not Google User " + LudoGameManager.getInstance.CurrentUser.Mobile);
        return true;
    }
    public void Close() {
        this.VerificationPanel.SetActive(false);
    }
    void InActiveOTP() {
        OTPInput.interactable=false;
        Verify.interactable=false;
        Resend.interactable=false;
    }
    void ActiveOTP() {
        OTPInput.interactable=true;
        Verify.interactable=true;
        Resend.interactable=true;
    }

    public void startAction(){
        ServerRequest();
    }
 
    public void OnEnable()
    {
        // The OTP field and its buttons stay locked on every enable until getResponse receives
        // "NOT_OK".
        this.InActiveOTP();
        GameDelegate.onVarifyOTP += onVarifyOTP;
    }

    public void OnDisable()
    {
        GameDelegate.onVarifyOTP -= onVarifyOTP;
    }

    void onVarifyOTP() {
        ServerUpdateInformation();
    }

    /// <summary>
    /// On OK the spinner is not hidden here; on an error status or an exception, such as a missing
    /// status field, it is hidden.
    /// </summary>
    void getData(JSONNode node) {

        if (node != null)
        {

            try {
                string status = node["status"];
                if (status.Equals("OK")) {
                    LudoGameManager.getInstance.RefreshGameServer();
                    Close();
                } else {
                    PopUpController.getInstance.showPopUp((string)node["message"]??"");
                    loading.SetActive(false);

                }


            }
            catch (Exception) {
                loading.SetActive(false);
            }

        }
    }

    void ServerUpdateInformation() {
        // The upload runs only while the verification panel is visible and the number field is not
        // empty; otherwise nothing is sent.
        if (VerificationPanel.activeSelf)
        {
            if (MobileNumber.text.Length > 0)
            {
                loading.SetActive(true);
                WWWForm form = new WWWForm();
                form.AddField("TAG", "MOBILE_UPLOAD");
                form.AddField("mobile", MobileNumber.text);
                form.AddField("user_id", LudoGameManager.getInstance.CurrentUser.ID.ToString());
                APIManager.getInstance.startRequest(form, getData);
            }
        }
        else
        {
            Debug.Log("Panel is not showing");
        }
    }

    void getResponse(JSONNode node) {

        if (node != null)
        {

            try
            {
                string status = node["status"];
                // "NOT_OK" is the only status that moves on to sending an OTP; any other status
                // shows the server's message.
                if (status.Equals("NOT_OK"))
                {
                    loading.SetActive(false);
                    ActiveOTP();
                    PopUpController.getInstance.showPopUp("OTP successfully sent on your registered mobile no.");
                    // Makes OTPContainer keep its panel visible after a correct code, because
                    // OTPContainer.OnEnable resets autoHide to true.
                    otpContainer.AutoHideDisable();
                    GameDelegate.sendOTP(MobileNumber.text, "MOBILE_VERIFICATION", "Mobile Verification", "", "");
                }
                else
                {
                    PopUpController.getInstance.showPopUp((string)node["message"] ?? "");
                    loading.SetActive(false);
                }



            }
            catch (Exception)
            {
                loading.SetActive(false);
            }

        }
    }

    /// <summary>
    /// The user ID is sent as text, so it is "-1" when no user is loaded.
    /// </summary>
    void ServerRequest()
    {
        loading.SetActive(true);
        WWWForm form = new WWWForm();
        form.AddField("TAG", "MOBILE_EXIST");
        form.AddField("mobile", MobileNumber.text);
        form.AddField("user_id", LudoGameManager.getInstance.CurrentUser.ID.ToString());
        APIManager.getInstance.startRequest(form, getResponse);
    }
    void Update()
    {

    }
}
