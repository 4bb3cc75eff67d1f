/*
 * Runs the phone-and-password login screen. onClick_LoginButton turns away phones under 10
 * characters and otherwise sends a USER_LOGIN request through APIManager, with serverDetail as the
 * callback. OnLoginResult handles the LOGIN_RESULT socket event the same way. Both read a numeric
 * states code: 1 goes on to the session and block checks, 3 shows the invalid-phone message, and
 * any other value shows the invalid-input message. On states 1 with logincheck 0 they send
 * LOGIN_CHECK; then, if blockinfo is 1, they copy the profile into DataManager and PlayerPrefs and
 * load StartScene.
 */
using System.Collections.Generic;
using UnityEngine;
using SocketIO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoginManager : MonoBehaviour {
    public InputField Phone, Password;
    /// <summary>
    /// Screens and popups switched by the login flow; BlockedMessage also carries the
    /// already-logged-in text.
    /// </summary>
    public GameObject RegisterScreen, invalidInput, LoginBtn, SuccessLoginScreen, BlockedMessage, InvalidPhone, InvalidCreate, PasswordScreen;
    public AudioSource audio;
    /// <summary>
    /// Canvas height that keeps a 1080-unit width at the device's aspect ratio; set in Awake.
    /// </summary>
    float height;
    public SocketIOComponent socketIO;

	public void Awake () {
        // Finds the SocketIO object by name; Start relies on this being set, since Awake runs
        // first.
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        // Screen.height and Screen.width are ints, so this divides as integers before storing: a
        // 720x1600 screen gives 1600*1080/720 = 2400.
        height = Screen.height * 1080 / Screen.width;
        transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, height);
        PasswordScreen.SetActive(false);
        SuccessLoginScreen.SetActive(false);
        BlockedMessage.SetActive(false);
    }

    void Start()
    {
        // Paired with the Off in OnDestroy, so the handler does not stay registered on the shared
        // socket after this object is destroyed.
        socketIO.On("LOGIN_RESULT", OnLoginResult);
    }

    void OnDestroy()
    {
        socketIO.Off("LOGIN_RESULT", OnLoginResult);
    }

    /// <summary>
    /// Handler for LOGIN_RESULT. The payload is flattened to string pairs, so a missing key throws
    /// in the indexer, and int.Parse throws on a non-numeric states, logincheck or blockinfo value.
    /// </summary>
    public void OnLoginResult(SocketIOEvent evt)
    {
        Dictionary<string, string> res = evt.data.ToDictionary();
        
        print("LoginSuccess === " + int.Parse(res["states"]));

        if (int.Parse(res["states"]) == 1)
        {
            // logincheck 1 means the account already has a session: both fields are cleared and
            // the blocked popup is reused, with its text replaced.
            if (int.Parse(res["logincheck"]) == 1)
            {
                
                print("You are logined already.");
                Phone.text = "";
                Password.text = "";
                BlockedMessage.transform.GetChild(0).GetComponent<Text>().text = "You are logined already.";
                BlockedMessage.SetActive(true);   
            }
            else
            {
                // Sends LOGIN_CHECK with logincheck 1 for this phone and no callback; it goes out
                // before blockinfo is read, so it is sent even when the account is then shown as
                // blocked.
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("logincheck", "1");
                data.Add("phone", res["phone"]);
                data.Add("TAG", "LOGIN_CHECK");
                JSONObject request = new JSONObject(data);

                APIManager.getInstance.startRequest(request, null);
                print("You are send loginCheck socket.");

                int blockinfo = int.Parse(res["blockinfo"]);
                // Only blockinfo 1 lets the login finish; any other value clears the password and
                // shows the blocked popup.
                if (blockinfo == 1)
                {
                    DataManager.Instance.UserID = res["id"];
                    DataManager.Instance.UserName = res["nickname"];
                    DataManager.Instance.myEmail = res["email"];
                    DataManager.Instance.PhoneNumber = res["phone"];
                    DataManager.Instance.myAvatarUrl = res["avatar"];

                    // Removes any saved password and stores the profile fields with LoggedType
                    // Phone; Save writes them out before the scene change below.
                    PlayerPrefs.DeleteKey("password");
                    PlayerPrefs.SetString("nickname", DataManager.Instance.UserName);
                    PlayerPrefs.SetString("id", DataManager.Instance.UserID);
                    PlayerPrefs.SetString("myAvatarUrl", DataManager.Instance.myAvatarUrl);
                    PlayerPrefs.SetString("blockinfo", blockinfo.ToString());
                    PlayerPrefs.SetString("phone", DataManager.Instance.PhoneNumber);
                    PlayerPrefs.SetString("email", DataManager.Instance.myEmail);
                    PlayerPrefs.SetString("LoggedType", "Phone");
                    PlayerPrefs.Save();

                    print("POINT --- 5 : " + PlayerPrefs.GetString("LoggedType"));
                    
                    // When fb_check is 1, DataManager's UserName becomes fb_name after the
                    // nickname has already been written to PlayerPrefs, so the two then differ.
                    if (res["fb_check"] == "1")
                    {
                        DataManager.Instance.FBlogin = true;
                        DataManager.Instance.UserName = res["fb_name"];
                    }
                    else 
                    {
                        DataManager.Instance.FBlogin = false;
                    }

                    Phone.text = "";
                    Password.text = "";
                    SuccessLoginScreen.SetActive(true);
                    SceneManager.LoadScene("StartScene");
                }
                else
                {
                    Password.text = "";
                    BlockedMessage.SetActive(true);
                }
            }  
        }
        else if (int.Parse(res["states"]) == 3)
        {
            InvalidPhone.SetActive(true);
            Phone.text = "";
        }
        else
        {
            print("Success === " + int.Parse(res["states"]));
            invalidInput.SetActive(true);
            Password.text = "";
        }
    }

    /// <summary>
    /// Polls both fields every frame. Typing a password hides the blocked and invalid-input popups,
    /// and typing a phone hides InvalidPhone. The login button is enabled in full white only while
    /// both fields hold text; otherwise it is disabled and tinted grey 140. Because the error paths
    /// clear Password, an error also greys the button again.
    /// </summary>
    void Update()
    {
        if(Password.text != "")
        {
            if (BlockedMessage.activeSelf)
            {
                BlockedMessage.SetActive(false);
            }

            if (invalidInput.activeSelf)
            {
                invalidInput.SetActive(false);
            }
        }

        if (Phone.text != "")
        {
            InvalidPhone.SetActive(false);
        }

        if (Phone.text != "" && Password.text != "")
        {
            LoginBtn.GetComponent<Button>().enabled = true;
            LoginBtn.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            LoginBtn.transform.Find("Text").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            LoginBtn.GetComponent<Button>().enabled = false;
            LoginBtn.GetComponent<Image>().color = new Color32(140, 140, 140, 255);
            LoginBtn.transform.Find("Text").GetComponent<Text>().color = new Color32(140, 140, 140, 255);
        }
    }

    /// <summary>
    /// Plays the click sound only when DataManager allows sound. A phone under 10 characters, such
    /// as the 9-character 987654321, is cleared and flagged with no request sent; otherwise phone
    /// and password go out as USER_LOGIN, and the reply goes to serverDetail.
    /// </summary>
    public void onClick_LoginButton()
    {
        if (DataManager.Instance.SoundPermission)
        {
            audio.Play();
        }

        if (Phone.text.Length < 10)
        {
            Phone.text = "";
            InvalidPhone.SetActive(true);
        }
        else
        {
            string phone = Phone.text;
            string password = Password.text;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("phone", phone);
            data.Add("password", password);
            data.Add("TAG", "USER_LOGIN");

            JSONObject request = new JSONObject(data);

            APIManager.getInstance.startRequest(request, new APIManager.RequestData(serverDetail));
        }
    }

    /// <summary>
    /// APIManager callback for USER_LOGIN. It reads the data child of the reply and repeats
    /// OnLoginResult's handling of states, logincheck and blockinfo, except that LOGIN_CHECK is
    /// sent here with serverUpdate as its callback.
    /// </summary>
    void serverDetail(SimpleJSON.JSONNode res)
    {
        SimpleJSON.JSONNode result = res["data"];

        print("LoginSuccess === " + int.Parse(result["states"]));

        if (int.Parse(result["states"]) == 1)
        {
            if (int.Parse(result["logincheck"]) == 1)
            {

                print("You are logined already.");
                Phone.text = "";
                Password.text = "";
                BlockedMessage.transform.GetChild(0).GetComponent<Text>().text = "You are logined already.";
                BlockedMessage.SetActive(true);
            }
            else
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("logincheck", "1");
                data.Add("phone", result["phone"]);
                data.Add("TAG", "LOGIN_CHECK");
                JSONObject request = new JSONObject(data);
                APIManager.getInstance.startRequest(request, new APIManager.RequestData(serverUpdate));
                print("You are send loginCheck socket.");

                int blockinfo = int.Parse(result["blockinfo"]);
                if (blockinfo == 1)
                {
                    DataManager.Instance.UserID = result["id"];
                    DataManager.Instance.UserName = result["nickname"];
                    DataManager.Instance.myEmail = result["email"];
                    DataManager.Instance.PhoneNumber = result["phone"];
                    DataManager.Instance.myAvatarUrl = result["avatar"];

                    PlayerPrefs.DeleteKey("password");
                    PlayerPrefs.SetString("nickname", DataManager.Instance.UserName);
                    PlayerPrefs.SetString("id", DataManager.Instance.UserID);
                    PlayerPrefs.SetString("myAvatarUrl", DataManager.Instance.myAvatarUrl);
                    PlayerPrefs.SetString("blockinfo", blockinfo.ToString());
                    PlayerPrefs.SetString("phone", DataManager.Instance.PhoneNumber);
                    PlayerPrefs.SetString("email", DataManager.Instance.myEmail);
                    PlayerPrefs.SetString("LoggedType", "Phone");
                    PlayerPrefs.Save();

                    print("POINT --- 5 : " + PlayerPrefs.GetString("LoggedType"));

                    if (result["fb_check"] == "1")
                    {
                        DataManager.Instance.FBlogin = true;
                        DataManager.Instance.UserName = result["fb_name"];
                    }
                    else
                    {
                        DataManager.Instance.FBlogin = false;
                    }

                    Phone.text = "";
                    Password.text = "";
                    SuccessLoginScreen.SetActive(true);
                    SceneManager.LoadScene("StartScene");
                }
                else
                {
                    Password.text = "";
                    BlockedMessage.SetActive(true);
                }
            }
        }
        else if (int.Parse(result["states"]) == 3)
        {
            InvalidPhone.SetActive(true);
            Phone.text = "";
        }
        else
        {
            print("Success === " + int.Parse(result["states"]));
            invalidInput.SetActive(true);
            Password.text = "";
        }
    }

    /// <summary>
    /// Callback for the LOGIN_CHECK request; its reply is ignored.
    /// </summary>
    public void serverUpdate(SimpleJSON.JSONNode node)
    {
    }

    /// <summary>
    /// Switches to the registration screen. Deactivating this object stops Update polling, but the
    /// LOGIN_RESULT subscription stays until OnDestroy.
    /// </summary>
    public void onClick_CreateAccBtn()
    {
        if (DataManager.Instance.SoundPermission)
        {
            audio.Play();
        }

        RegisterScreen.SetActive(true);
        this.gameObject.SetActive(false);
    }
}
