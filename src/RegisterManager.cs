/*
 * Drives the registration, forgot-password and OTP screens: it checks form input, sends tagged
 * JSON requests through APIManager and stores the returned user data in DataManager and
 * PlayerPrefs. Registration runs in two requests: onClick_Register asks the server whether the
 * phone is already used (REGISTER_PHONE_CHECK), and only a reply whose states is not "1" leads on
 * to onClick_Verify, which sends USER_REGISTER. The password-reset path runs
 * onClick_ForgetPassword, onClick_Submit (texts a code via sendSMS), onClick_OtpVerify and then
 * onClick_newPasswordSave, which sends UPDATE_PASSWORD. Update re-checks the form every frame, and
 * onClick_Register reads the passwordCheck value that Update computed on the last frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using UnityEngine.SceneManagement;

public class RegisterManager : MonoBehaviour
{

    public AudioSource audio;
    public GameObject email;
    public GameObject password;
    public GameObject ConfirmPassword;
    public GameObject nickName;
    public GameObject phoneNumber;
    public GameObject referCode;
    public GameObject invalidEmail;
    public GameObject invalidPassword;
    public GameObject invalidConfirm;
    public GameObject invalidName;
    public GameObject invalidPhone;
    public GameObject RegisterBtn;
    public GameObject OTPScreen;
    public GameObject FbScreen;


    /// <summary>
    /// Starts false in Awake and is never set in this class; it must be true both for Update to
    /// enable the register button and for onClick_Register to send its request.
    /// </summary>
    public bool CheckBtn1;

    public SocketIO.SocketIOComponent socketIO;
    public FaceBookManager facebookManager;

    /// <summary>
    /// Copies of the form fields taken in onClick_Register, so the later onClick_Verify sends the
    /// values that were checked, not whatever the fields hold when the server replies.
    /// </summary>
    private string regEmail = "", regPassword = "", regName = "", regPhone = "", regRefer = "";
    public bool emailCheck, passwordCheck;
    public GameObject Invalid_Otp, Success_Otp;

    public GameObject newPasswordScreen, NewPassword, NewPasswordConfirm;
    public GameObject InvalidNewPassword, InvalidNewConfirm;
    public GameObject SuccessObj;


    private string newPasswordText;

    public GameObject PhoneInput;
    public InputField PhoneNumberInput;
    public GameObject InvalidPhoneInput;
    public GameObject LoginScreen;
    /// <summary>
    /// POST target used by sendSMS; it is set outside this class.
    /// </summary>
    public string SmsURL;

    void Awake()
    {
        // GameObject.Find returns null when no object has this exact name, so a missing "SocketIO"
        // or "FaceBookManager" object makes Awake throw a NullReferenceException.
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIO.SocketIOComponent>();

        invalidEmail.SetActive(false);
        invalidPassword.SetActive(false);
        invalidConfirm.SetActive(false);
        invalidName.SetActive(false);
        invalidPhone.SetActive(false);
        OTPScreen.SetActive(false);
        Success_Otp.SetActive(false);
        Invalid_Otp.SetActive(false);

        CheckBtn1 = false;
        emailCheck = false;
        passwordCheck = false;

        email.GetComponent<InputField>().text = "";
        password.GetComponent<InputField>().text = "";
        ConfirmPassword.GetComponent<InputField>().text = "";

        nickName.GetComponent<InputField>().text = "";
        phoneNumber.GetComponent<InputField>().text = "";
        referCode.GetComponent<InputField>().text = "";

        RegisterBtn.GetComponent<Button>().enabled = false;
        RegisterBtn.GetComponent<Image>().color = new Color32(140, 140, 140, 255);
        RegisterBtn.transform.Find("btn").GetComponent<Text>().color = new Color32(140, 140, 140, 255);

        DataManager.Instance.inputedReferCode = "";
        facebookManager = GameObject.Find("FaceBookManager").GetComponent<FaceBookManager>();
        // The handler is added here and removed in OnDestroy, so each Awake must be paired with a
        // destroy; otherwise the event keeps a reference to a destroyed component.
        APIManager.onRegisterUserInfoResult += RegisterUserInfoResult;
    
    }

    void OnDestroy()
    {
        APIManager.onRegisterUserInfoResult -= RegisterUserInfoResult;
    }

    /// <summary>
    /// Handles the UPDATE_PASSWORD reply: it copies id, phone, email and nickname into DataManager
    /// and PlayerPrefs, marks the login type as "Phone" and loads StartScene two seconds later.
    /// </summary>
    public void UpdatePasswordResult(SimpleJSON.JSONNode evt)
    {


        SimpleJSON.JSONNode data = evt["data"];

        DataManager.Instance.UserID = (string)data["id"];            //myuser id
        DataManager.Instance.PhoneNumber = (string)data["phone"];          //ph number
        DataManager.Instance.myEmail = (string)data["email"];         //email
        DataManager.Instance.UserName = (string)data["nickname"];       //nickname

        PlayerPrefs.SetString("id", DataManager.Instance.UserID);
        PlayerPrefs.SetString("phone", DataManager.Instance.PhoneNumber);
        PlayerPrefs.SetString("email", DataManager.Instance.myEmail);
        PlayerPrefs.SetString("nickname", DataManager.Instance.UserName);

        PlayerPrefs.SetString("LoggedType", "Phone");
        PlayerPrefs.Save();

        // Invoke looks the method up by its name, so renaming GotoStartScene silently stops the
        // scene change.
        Invoke("GotoStartScene", 2);
    }



    /// <summary>
    /// Same storage as UpdatePasswordResult, but it also keeps the avatar URL; it is attached to
    /// APIManager.onRegisterUserInfoResult in Awake.
    /// </summary>
    public void RegisterUserInfoResult(SimpleJSON.JSONNode evt)
    {


        SimpleJSON.JSONNode data = evt["data"];

        DataManager.Instance.UserID = (string)data["id"];            //myuser id
        print(" USerID ---- " + DataManager.Instance.UserID);
        DataManager.Instance.PhoneNumber = (string)data["phone"];          //ph number
        DataManager.Instance.myEmail = (string)data["email"];         //email
        DataManager.Instance.UserName = (string)data["nickname"];       //nickname
        DataManager.Instance.myAvatarUrl = (string)data["avatar"];          //avatarimage

        PlayerPrefs.SetString("id", DataManager.Instance.UserID);
        PlayerPrefs.SetString("phone", DataManager.Instance.PhoneNumber);
        PlayerPrefs.SetString("email", DataManager.Instance.myEmail);
        PlayerPrefs.SetString("nickname", DataManager.Instance.UserName);
        PlayerPrefs.SetString("myAvatarUrl", DataManager.Instance.myAvatarUrl);


        PlayerPrefs.SetString("LoggedType", "Phone");
        PlayerPrefs.Save();

        Invoke("GotoStartScene", 2);
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame: the button becomes clickable and white only when all five required
        // fields are non-empty and CheckBtn1 is set; the refer code is optional.
        if (email.GetComponent<InputField>().text != "" && password.GetComponent<InputField>().text != "" && ConfirmPassword.GetComponent<InputField>().text != ""
                && nickName.GetComponent<InputField>().text != "" && phoneNumber.GetComponent<InputField>().text != "" && CheckBtn1)
        {
            RegisterBtn.GetComponent<Button>().enabled = true;
            RegisterBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            RegisterBtn.transform.Find("btn").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            RegisterBtn.GetComponent<Button>().enabled = false;
            RegisterBtn.GetComponent<Image>().color = new Color32(140, 140, 140, 255);
            RegisterBtn.transform.Find("btn").GetComponent<Text>().color = new Color32(140, 140, 140, 255);
        }

        // These blocks hide an error marker as soon as its field has text again; invalidName and
        // invalidPhone are not reset here.
        if (ConfirmPassword.GetComponent<InputField>().text != "")
        {
            invalidConfirm.SetActive(false);
        }

        if (email.GetComponent<InputField>().text != "")
        {
            invalidEmail.SetActive(false);
        }

        if (password.GetComponent<InputField>().text != "")
        {
            invalidPassword.SetActive(false);
        }

        // passwordCheck needs at least six characters and an exact match, so "abc123"/"abc123"
        // passes while "abc12"/"abc12" or "abc123"/"abc124" fails.
        if(password.GetComponent<InputField>().text.Length >= 6 && password.GetComponent<InputField>().text == ConfirmPassword.GetComponent<InputField>().text)
        {
            passwordCheck = true;
        }
        else
        {
            passwordCheck = false;
        }

        if(OTPScreen.transform.Find("OtpCode").GetComponent<InputField>().text != "")
        {
            Invalid_Otp.SetActive(false);
        }

    }

    /// <summary>
    /// Validates the form and sends the phone-uniqueness check. The password branches below only
    /// show markers and clear fields; the go/no-go decision uses passwordCheck from Update's last
    /// frame.
    /// </summary>
    public void onClick_Register()
    {
        if (DataManager.Instance.SoundPermission)
        {
            audio.Play();
        }

        regEmail = email.GetComponent<InputField>().text;
        regPassword = password.GetComponent<InputField>().text;
        regName = nickName.GetComponent<InputField>().text;
        regPhone = phoneNumber.GetComponent<InputField>().text;
        regRefer = referCode.GetComponent<InputField>().text;

        DataManager.Instance.PhoneNumber = regPhone;
        DataManager.Instance.inputedReferCode = regRefer;

        // Worked case "abc"/"abc": this branch clears password, so the next test sees "" against
        // "abc", finds length 0 below 6, hides invalidConfirm, shows invalidPassword and clears
        // both fields.
        if (password.GetComponent<InputField>().text == ConfirmPassword.GetComponent<InputField>().text && password.GetComponent<InputField>().text.Length < 6)
        {
            invalidPassword.SetActive(true);
            password.GetComponent<InputField>().text = "";
        }
        if (password.GetComponent<InputField>().text != ConfirmPassword.GetComponent<InputField>().text)
        {
            // Different passwords are blamed on the first field when it is too short; otherwise
            // only the confirmation is cleared so the user can type it again.
            if (password.GetComponent<InputField>().text.Length < 6)
            {
                invalidConfirm.SetActive(false);
                invalidPassword.SetActive(true);
                password.GetComponent<InputField>().text = "";
                ConfirmPassword.GetComponent<InputField>().text = "";
            }
            else
            {
                invalidConfirm.SetActive(true);
                ConfirmPassword.GetComponent<InputField>().text = "";
            }
        }
        // Case-insensitive format check; a failing address is cleared and emailCheck is set false
        // so the request below is skipped.
        if (!Regex.IsMatch(regEmail, "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
        {
            emailCheck = false;
            invalidEmail.SetActive(true);
            email.GetComponent<InputField>().text = "";
        }
        else
        {
            emailCheck = true;
            print("Correct email");
        }

            if (emailCheck && passwordCheck && CheckBtn1)
        {
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            _dic.Add("phone", regPhone);
            _dic.Add("TAG", "REGISTER_PHONE_CHECK");
            JSONObject json1 = new JSONObject(_dic);

            // The reply arrives later through resultServer, so this method ends before the phone
            // check is done.
            APIManager.getInstance.startRequest(json1, new APIManager.RequestData(resultServer));
        }



    }// End of Onclick register;
    private void resultServer(SimpleJSON.JSONNode node)
    {
        RegisterPhoneCheckResult(node);
    }

    public void RegisterPhoneCheckResult(SimpleJSON.JSONNode evt)
    {
        // A states value of "1" marks the phone as already registered; any other value, a missing
        // one included, continues to registration.
        if (evt["data"]["states"] == "1")                 //  check id exist
        {
            invalidPhone.SetActive(true);
        }
        else
        {
            print("NOTHING SAME PHONE NORMAL -------");
            onClick_Verify();
        }
    }

    /// <summary>
    /// Builds the USER_REGISTER request with the saved form values and fixed starting values for
    /// avatar, flags and items. The join date is local time in "yyyy/MM/dd HH:mm:ss" form.
    /// </summary>
    public void onClick_Verify()
    {

        DataManager.Instance.UserName = nickName.GetComponent<InputField>().text;
        DataManager.Instance.myEmail = regEmail;

        Dictionary<string, string> _dic1 = new Dictionary<string, string>();

        _dic1.Add("email", regEmail);
        _dic1.Add("password", regPassword);
        _dic1.Add("nickname", regName);
        _dic1.Add("phone", regPhone);
        _dic1.Add("avatar", "1");
        _dic1.Add("MsgCheck", "1");
        _dic1.Add("logincheck", "1");
        _dic1.Add("join_date", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        _dic1.Add("puck", "01");
        _dic1.Add("striker", "0");
        _dic1.Add("board", "0");
        _dic1.Add("TAG", "USER_REGISTER");
        JSONObject json = new JSONObject(_dic1);

        APIManager.getInstance.startRequest(json, new APIManager.RequestData(serverResult));

        // These PlayerPrefs writes happen right after the request is started, without waiting for
        // the reply, so the device keeps them even if registration fails; any saved "password" key
        // is deleted.
        PlayerPrefs.SetString("adminMessage", "Null");
        PlayerPrefs.SetString("Sound", "1");
        PlayerPrefs.SetString("Notify", "1");
        PlayerPrefs.SetString("phone", regPhone);
        PlayerPrefs.DeleteKey("password");
        PlayerPrefs.SetString("nickname", regName);
        PlayerPrefs.SetString("email", regEmail);

        PlayerPrefs.SetString("LoggedType", "Phone");
        PlayerPrefs.Save();
        DataManager.Instance.registerCheck = true;
    }

    /// <summary>
    /// Hands the USER_REGISTER reply to APIManager.registerUserInfoResult instead of calling
    /// RegisterUserInfoResult directly.
    /// </summary>
    private void serverResult(SimpleJSON.JSONNode node)
    {
        APIManager.registerUserInfoResult(node);
    }

    private void serverUpdatePasswordResult(SimpleJSON.JSONNode node)
    {
        UpdatePasswordResult(node);
    }

    /// <summary>
    /// Uses the same rule as registration: at least six characters and both fields equal. On
    /// success SuccessObj is shown at once, before the server replies, and the phone stored by
    /// onClick_Submit identifies the account.
    /// </summary>
    public void onClick_newPasswordSave()
    {
        if(NewPassword.GetComponent<InputField>().text == NewPasswordConfirm.GetComponent<InputField>().text && NewPassword.GetComponent<InputField>().text.Length >= 6)
        {
            SuccessObj.SetActive(true);

            print("Should send the user info to the node js server.");
            newPasswordText = NewPassword.GetComponent<InputField>().text;

            Dictionary<string, string> _dic = new Dictionary<string, string>();
            _dic.Add("phone", DataManager.Instance.PhoneNumber);
            _dic.Add("password", newPasswordText);
            _dic.Add("TAG", "UPDATE_PASSWORD");

            JSONObject json1 = new JSONObject(_dic);

            APIManager.getInstance.startRequest(json1, new APIManager.RequestData(serverUpdatePasswordResult));

            return;
        }

        // Failure case: a short password clears both fields, while "abcdefg"/"abcdefh" (long
        // enough but different) clears only the confirmation and shows InvalidNewConfirm.
        if(NewPassword.GetComponent<InputField>().text.Length < 6)
        {
            print("Should");
            InvalidNewPassword.SetActive(true);
            NewPassword.GetComponent<InputField>().text = "";
            NewPasswordConfirm.GetComponent<InputField>().text = "";
        }
        else
        {
            InvalidNewConfirm.SetActive(true);
            NewPasswordConfirm.GetComponent<InputField>().text = "";
        }
    }

    /// <summary>
    /// Sets ForgetPasswordCheck so that a correct OTP later opens the new-password screen;
    /// onClick_PhoneCloseBtn clears the flag again.
    /// </summary>
    public void onClick_ForgetPassword()
    {
        LoginScreen.SetActive(false);
        PhoneInput.SetActive(true);
        DataManager.Instance.ForgetPasswordCheck = true;
    }

    public void onClick_PhoneCloseBtn()
    {
        PhoneInput.SetActive(false);
        LoginScreen.SetActive(true);
        DataManager.Instance.ForgetPasswordCheck = false;
    }

    /// <summary>
    /// sendSMS runs inside the print call, so if it throws, the screens below are not switched and
    /// the phone screen stays open.
    /// </summary>
    public void onClick_Submit()
    {
        if (PhoneNumberInput.text != "")
        {
            DataManager.Instance.PhoneNumber = PhoneNumberInput.text;
            print("Status == " + sendSMS());
            PhoneInput.SetActive(false);
            OTPScreen.SetActive(true);
        }
        else
        {
            InvalidPhoneInput.SetActive(true);
        }
    }

    /// <summary>
    /// Compares the typed code with the one sendSMS stored; a wrong code clears the field and shows
    /// Invalid_Otp until Update sees new text.
    /// </summary>
    public void onClick_OtpVerify()
    {
        InputField otpCode = OTPScreen.transform.Find("OtpCode").GetComponent<InputField>();
        if (otpCode.text != DataManager.Instance.otpCode)
        {
            Invalid_Otp.SetActive(true);
            otpCode.text = "";
            return;
        }
        Success_Otp.SetActive(true);
        OTPScreen.SetActive(false);
        // Without the forgot-password flag a correct code only closes the OTP screen and shows
        // Success_Otp.
        if (DataManager.Instance.ForgetPasswordCheck)
        {
            newPasswordScreen.SetActive(true);
        }
    }

    public void GotoStartScene()
    {
        SceneManager.LoadScene("StartScene");
    }

    /// <summary>
    /// Creates a code, posts it to SmsURL as a form with number, message and sender, and returns
    /// the response body decoded as UTF-8.
    /// </summary>
    public string sendSMS()
    {
        int otpCode;
        using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            byte[] randomBytes = new byte[4];
            rng.GetBytes(randomBytes);
            // Four random bytes form a uint; x % 899999 lies in 0..899998, so the code is
            // 100000..999998 and always has six digits.
            otpCode = 100000 + (int)(System.BitConverter.ToUInt32(randomBytes, 0) % 899999u);
        }

        try
        {
            var encodedMessage = WebSocketSharp.Net.HttpUtility.UrlEncode("Your Carrom League OTPCode is " + otpCode);
            print("myphonenumber = " + DataManager.Instance.PhoneNumber);
            using (var webClient = new WebClient())
            {
                var values = new NameValueCollection();
                values.Add("apikey", "YOUR_TEXTLOCAL_API_KEY");
                values.Add("numbers", DataManager.Instance.PhoneNumber);

                values.Add("message", encodedMessage);

                values.Add("sender", "CRMLGE");

                var response = webClient.UploadValues(SmsURL, values);
                // The code is stored only after UploadValues returns, so a failed send leaves the
                // previous DataManager.otpCode in place.
                DataManager.Instance.otpCode = otpCode.ToString();
                return Encoding.UTF8.GetString(response);
            }
        }
        catch (System.Exception ex)
        {
            // Failures are passed on to the caller; onClick_Submit does not catch them.
            throw ex;
        }
    }

    public void onClick_close()
    {
        // Hides the object this component sits on and shows the login screen.
        this.gameObject.SetActive(false);
        LoginScreen.SetActive(true);
    }

    /// <summary>
    /// Hides the duplicate-phone marker shown by RegisterPhoneCheckResult; Update never clears that
    /// one.
    /// </summary>
    public void DisappearInvalid()
    {
        if (invalidPhone.activeSelf)
        {
            invalidPhone.SetActive(false);
        }
    }
}
