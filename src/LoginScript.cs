/*
 * Runs the login screen, where a successful password login is followed by an OTP step before the
 * lobby opens. LoginAction validates the fields, posts a LOGIN form, and an OK response for an
 * active account goes to moveToLobby, which stores the token, marks a login as pending and asks
 * GameDelegate to send an OTP. When GameDelegate reports the OTP verified with a login pending,
 * the token goes to LudoGameManager.RefreshGameServer, and a later onUserVerificationDone with a
 * true status loads the lobby scene. If the OTP is verified with no login pending and the forget
 * panel closed, the LOGIN form is posted again and handled by getResponseAfterOtp.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Realtime;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class LoginScript : MonoBehaviour
{
    [SerializeField] private InputField mobile, password;
    [SerializeField] private GameObject ForgetPanel, OTPController;
    [SerializeField] private GameObject SignUpController;
    private string DeviceID;
    /// <summary>
    /// Set by moveToLobby and cleared by ForgetAction; decides whether a verified OTP refreshes the
    /// server with the token or re-sends the login.
    /// </summary>
    bool attemptToLogin;
    /// <summary>
    /// Token from the last successful login response; empty if the response had none.
    /// </summary>
    string token;
    // Start is called before the first frame update
    void Start()
    {
        ForgetPanel.SetActive(false);
        mobile.text = "";
        password.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ForgetPanel.activeSelf)
            {
                ForgetPanel.SetActive(false);
            }
            else
            {
                // With the forget panel closed, Escape returns to the lobby scene without logging
                // in.
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LobiScene");
            }
        }
    }

    private void OnEnable()
    {
        // Handlers are attached only while this object is enabled, so OTP events arriving while
        // sign-up is shown are not handled here.
        GameDelegate.onVarifyOTP += onVarifyOTP;
        GameDelegate.onUserVerificationDone += onUserVerificationDone;
    }
    private void OnDisable()
    {
        GameDelegate.onVarifyOTP -= onVarifyOTP;
        GameDelegate.onUserVerificationDone -= onUserVerificationDone;
    }

    void onUserVerificationDone(string message, bool status)
    {
        if (status)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LobiScene");
        }
    }

    private void onVarifyOTP()
    {
        Debug.Log("OTP is verify");

        if (attemptToLogin)
        {
            Debug.Log("Refresh Token");
            LudoGameManager.getInstance.RefreshGameServer(token);
        }
        else if (!ForgetPanel.activeSelf)
        {
            // Reached only with no login pending and the forget panel closed; hides the OTP panel
            // and re-posts the same LOGIN form if the fields still validate.
            OTPController.SetActive(false);
            if (ValidateField())
            {
                WWWForm formData = new WWWForm();
                formData.AddField("TAG", "LOGIN");
                formData.AddField("email", mobile.text);
                formData.AddField("password", password.text);
                APIManager.getInstance.startRequest(formData, getResponseAfterOtp);
            }
        }
    }

    /// <summary>
    /// Handles the response the same way as getResponse, so an active account again goes through
    /// moveToLobby and a fresh OTP request.
    /// </summary>
    private void getResponseAfterOtp(SimpleJSON.JSONNode node)
    {
        if (node != null)
        {
            // Only the exact string OK counts as success; any other status shows the server
            // message, or an empty popup if it has none.
            if (((string)node["status"]).Equals("OK"))
            {
                SimpleJSON.JSONNode data = node["data"][0];
                // Only the first element of data is read; an account status of 1 means active, and
                // any other value shows the deactivated notice.
                if (int.Parse(data["status"]) == 1)
                {

                    moveToLobby(data);
                }
                else
                {
                    PopUpController.getInstance.showPopUp("Your account is de-activated. Please contact with admin.");
                }
            }
            else
            {
                PopUpController.getInstance.showPopUp((string)node["message"] ?? "");
            }
        }
    }

    public void LoginAction()
    {
        if (ValidateField())
        {
            WWWForm formData = new WWWForm();
            formData.AddField("TAG", "LOGIN");
            formData.AddField("email", mobile.text);
            formData.AddField("password", password.text);
            APIManager.getInstance.startRequest(formData, getResponse);
        }
    }


    private void getResponse(SimpleJSON.JSONNode node)
    {
        if (node != null)
        {
            if (((string)node["status"]).Equals("OK"))
            {
                SimpleJSON.JSONNode data = node["data"][0];
                if (int.Parse(data["status"]) == 1)
                {
                    moveToLobby(data);
                }
                else
                {
                    PopUpController.getInstance.showPopUp("Your account is de-activated. Please contact with admin.");
                }
            }
            else
            {
                PopUpController.getInstance.showPopUp((string)node["message"] ?? "");
            }
        }
    }


    /// <summary>
    /// Does not load the lobby itself: it keeps the token, marks a login as pending, shows the OTP
    /// panel and requests an OTP for the typed mobile number with the NEW_LOGIN purpose.
    /// </summary>
    void moveToLobby(SimpleJSON.JSONNode data)
    {
        token = (string)data["token"] ?? "";
        attemptToLogin = true;

        Debug.Log("Login with token received");
        OTPController.SetActive(true);
        GameDelegate.sendOTP(mobile.text, "NEW_LOGIN", "Forget Password", "", "");
    }

    public void SignUpAction()
    {
        SignUpController.SetActive(true);
        // Disabling this object also runs OnDisable, which detaches its OTP handlers while sign-up
        // is shown.
        gameObject.SetActive(false);
    }

    public void ForgetAction()
    {
        ForgetPanel.SetActive(true);
        // Clearing the pending login makes a later OTP verification skip the token refresh, and
        // with the forget panel open it skips the re-login as well.
        attemptToLogin = false;
    }

    /// <summary>
    /// Checks lengths only, in order: empty mobile, mobile not exactly 10 characters, empty
    /// password; the first failure shows its popup and returns false. A 9-character entry shows the
    /// 10-digit message, and any 10 characters pass, digits or not.
    /// </summary>
    public bool ValidateField()
    {

        if (mobile.text.Length == 0)
        {
            PopUpController.getInstance.showPopUp("Please enter your mobile number.");
            return false;
        }
        else
        {
            if (mobile.text.Length != 10)
            {
                PopUpController.getInstance.showPopUp("Please enter 10 digit mobile number.");
                return false;
            }
        }
        if (password.GetComponent<InputField>().text.Length == 0)
        {
            PopUpController.getInstance.showPopUp("Please enter password.");
            return false;
        }

        return true;
    }
}
