/*
 * Drives the lobby screen after login. Awake fixes default room settings, builds the player's
 * refer code and applies the saved notification choice, then fires tagged APIManager requests
 * whose handlers fill DataManager and the UI. Admin messages gathered by OnMessageResult and
 * OnAdminMsgCheck meet in the shared DateList and MessageByDate collections, and only
 * OnAdminMsgCheck renders them, newest first. The challenge screen requests online users on demand
 * and lists them with masked phone numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using ExitGames.Client.Photon;
using Facebook.Unity;
using Firebase.Messaging;
using Photon.Pun;
using Photon.Realtime;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartSceneManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Timestamps of admin messages, kept as a list for sorting; each one is a key into
    /// MessageByDate, so the two must be added to together.
    /// </summary>
    private List<DateTime> DateList = new List<DateTime>();
    private Dictionary<DateTime, string> MessageByDate = new Dictionary<DateTime, string>();
    public SocketIOComponent socketIO;
    public Text coins;
    public Text EquipMyCoins;

    public Text coins_profile;
    public Text bonusCoins;
    public Text bonusCoins_equip;
    public Text bonusCoins_profile;
    public GameObject BlockObj;
    public RawImage ProfileBtnImg;
    public GameObject News;
    public GameObject Tutorial;
    public GameObject AppVersionCheck;
    public GameObject MessageRegisterEventObj;
    public ButtonController BtnController;
    private bool NotifyClickCheck = false;

    public Text referCodeText;
    public GameObject MessageRefer;

    // two transforms for transaction history
    public GameObject WithdrawalObj;
    public Transform WithdrawalTrs;
    public GameObject DepositObj;
    public Transform DepositTrs;

    // two transforms for messages
    public Transform parentTransform1;
    public Transform parentTransform2;
    public GameObject sentObj;
    public GameObject receiveObj;

    /// <summary>
    /// Unread-message badge and its animation, switched on by the message handlers when an admin
    /// message is found.
    /// </summary>
    public GameObject checkPic;
    public GameObject messageAnimation;
    public Assets.SimpleAndroidNotifications.NotificationExample notification;

    public Text Debugtext;

    public GameObject spinAniObj;
    public GameObject Messages;
    public GameObject DailySpinObj;
    public GameObject onlineUserPrefab;
    public Transform challengTrs;
    public GameObject noPlayerText;

    void Awake()
    {
        // Fixed defaults for the game fee, room number and room name, set every time the lobby
        // loads.
        DataManager.Instance.GameFee = 5;
        DataManager.Instance.GameRoomNumber = 5;
        DataManager.Instance.roomName = "1st";

        // Must run before the requests below, since the message, transaction, refer and version
        // requests all send DataManager.myReferCode.
        GenerateReferCode();
        checkPic.SetActive(false);
        messageAnimation.GetComponent<Animation>().enabled = false;

        // A saved "1" allows notifications and "0" forbids them, and SetNoti gets the opposite
        // flag; any other value, including a missing key, leaves both the permission and the
        // button untouched.
        if(PlayerPrefs.GetString("Notify") == "1")
        {
            print("NotifyCheck --------------------11111111");
            DataManager.Instance.NotifyPermission = true;
            BtnController.SetNoti(false);
        }
        else if(PlayerPrefs.GetString("Notify") == "0")
        {
            print("NotifyCheck --------------------000000000");
            DataManager.Instance.NotifyPermission = false;
            BtnController.SetNoti(true);
        }
        Assets.SimpleAndroidNotifications.NotificationManager.GetNotificationCallback();
       
        // Only URLs containing "http" are fetched; otherwise the profile button keeps its current
        // image.
        if (DataManager.Instance.myAvatarUrl.Contains("http"))
        {
            print("myAVatarURL : " + DataManager.Instance.myAvatarUrl);
            StartCoroutine(LoadAvatarFromUrl());
        }

        // For ReferCode, Show the tutorial when you got the confirm message
        if (DataManager.Instance.registerCheck)
        {
            Tutorial.SetActive(true);
            MessageRegisterEventObj.SetActive(true);
            // Cleared so the tutorial shows once per registration, not on every return to the
            // lobby.
            DataManager.Instance.registerCheck = false;
        }

        BlockObj.SetActive(false);
        // Set to 1 so the block panel stays hidden until OnLoginResult reads blockinfo; only 0
        // from the server shows BlockObj.
        DataManager.Instance.BlockInfo = 1;
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        print("USERID ---- " + DataManager.Instance.UserID);
        GetUpdatedUserInfo();

        // Replies go to the named handlers. OnMessageResult and OnAdminMsgCheck share DateList and
        // MessageByDate, and admin replies gathered by OnMessageResult are rendered only if it
        // runs before OnAdminMsgCheck.
        checkMessage();
        checkAdminMessage();
        transactionHistory();
        updateReferCode();
        referCheck();
        getVersion();
    }

    private void checkMessage()
    {
        // Uses the same five-key payload as the admin message, transaction, refer-code and version
        // requests, differing only in TAG.
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "CHECK_MESSAGES");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnMessageResult);
    }

    private void checkAdminMessage()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "CHECK_ADMIN_MESSAGE");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnAdminMsgCheck);
    }

    private void transactionHistory()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();

        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "TRANSACTION_HISTORY");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, transactionResult);
    }

    /// <summary>
    /// Splits the TRANSACTION_HISTORY reply into the data.withdrawal and data.deposit arrays and
    /// rebuilds each list from them.
    /// </summary>
    private void transactionResult(SimpleJSON.JSONNode node)
    {
        SimpleJSON.JSONNode Withdrawal = node["data"]["withdrawal"];
        SimpleJSON.JSONNode Deposit = node["data"]["deposit"];
        OnWithdrawalResult(Withdrawal);
        OnDepositResult(Deposit);
    }

    private void updateReferCode()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        

        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "UPDATE_REFERCODE");
        JSONObject jsonData = new JSONObject(sendData);
        // No handler is passed, so nothing here reads the reply.
        APIManager.getInstance.startRequest(jsonData, null);
    }

    private void referCheck()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "REFER_CHECK");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnReferResult);
    }
    private void getVersion()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("myReferCode", DataManager.Instance.myReferCode);
        sendData.Add("refercode", DataManager.Instance.inputedReferCode);
        sendData.Add("TAG", "GET_VERSION");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnSetVersion);
    }

    private void Delay_PhotonDisconnect()
    {
        PhotonNetwork.Disconnect();
    }
    private void OnSetVersion(SimpleJSON.JSONNode evt)
    {
        SimpleJSON.JSONNode data = evt["data"];
        print("AppVersion : " + (string)data["apk_version"]);
        // This is an exact string match against apk_version, so any difference, older or newer,
        // shows the AppVersionCheck panel.
        if (Application.version == (string)data["apk_version"])
        {
            DataManager.Instance.IsUpdatedVersion = true;
        }
        else
        {
            DataManager.Instance.IsUpdatedVersion = false;
        }
        if(!DataManager.Instance.IsUpdatedVersion)
        {
            AppVersionCheck.SetActive(true);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator LoadAvatarFromUrl()
    {
        WWW www = new WWW(DataManager.Instance.myAvatarUrl);
        // The 128x128 DXT1 texture is a placeholder; LoadImageIntoTexture replaces its size and
        // format with those of the downloaded image.
        Texture2D avatarTexture = new Texture2D(128, 128, TextureFormat.DXT1, false);

        yield return www;
        // Stored before loading; because it is the same object, DataManager.MyAvatar shows the
        // image once LoadImageIntoTexture fills it.
        DataManager.Instance.MyAvatar = avatarTexture;
        www.LoadImageIntoTexture(avatarTexture);
        www.Dispose();
        ProfileBtnImg.texture = DataManager.Instance.MyAvatar;
    }

    /// <summary>
    /// Builds a six-character refer code by overwriting part of a fixed string with the user ID,
    /// for IDs of one to six characters. For example, ID "12" replaces "40" to give "761275", ID
    /// "123" replaces "407" to give "761235", and ID "1234" replaces "7640" to give "123475". A
    /// six-character ID becomes the whole code, and an empty or longer ID leaves the fixed string
    /// unchanged.
    /// </summary>
    private void GenerateReferCode()
    {
        string tempCode = "764075";
        switch (DataManager.Instance.UserID.Length)
        {
            case 0:
                Debug.Log("NO USER ID.");
                break;
            case 1:
                tempCode = tempCode.Replace("4", DataManager.Instance.UserID);
                break;
            case 2:
                tempCode = tempCode.Replace("40", DataManager.Instance.UserID);
                break;
            case 3:
                tempCode = tempCode.Replace("407", DataManager.Instance.UserID);
                break;
            case 4:
                tempCode = tempCode.Replace("7640", DataManager.Instance.UserID);
                break;
            case 5:
                tempCode = tempCode.Replace("64075", DataManager.Instance.UserID);
                break;
            case 6:
                tempCode = tempCode.Replace("764075", DataManager.Instance.UserID);
                break;
        }
        DataManager.Instance.myReferCode = tempCode;
        referCodeText.text = DataManager.Instance.myReferCode;
        Debug.Log("My ReferCode ---    :  "+tempCode);

    }

    /// <summary>
    /// Requests profile numbers and equipped items; the replies go to OnLoginResult and
    /// OnItemResult.
    /// </summary>
    private void GetUpdatedUserInfo()
    {
        RequestUserInfo();
        RequestItemInfo();
    }

    private void RequestUserInfo()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("TAG", "USER_INFO_GET");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnLoginResult);
    }
    private void RequestItemInfo()
    {
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("id", DataManager.Instance.UserID);
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("TAG", "ITEM_INFO_GET");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnItemResult);
    }

    void Start()
    {

    }

    void OnReferResult(SimpleJSON.JSONNode evt)
    {
        // A states value of 1 grants 10 bonus coins locally and shows MessageRefer, but the coin
        // labels are not refreshed here. A later OnLoginResult overwrites BonusCoinMy with the
        // server's bonusCoins, and a non-numeric states value throws from int.Parse.
        if(int.Parse((string)evt["data"]["states"]) == 1)
        {
            print("You got ReferCode, So you can get the 10 Bonus!");
            DataManager.Instance.BonusCoinMy += 10;
            MessageRefer.SetActive(true);
        }
    }

    public void OnWithdrawalResult(SimpleJSON.JSONNode jsonData)
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed and GetChild(i)
        // stays valid while the old rows are cleared.
        for (int i = 0; i < WithdrawalTrs.childCount; i++)
        {
            Destroy(WithdrawalTrs.GetChild(i).gameObject);
        }

        // One row per entry. Dates are parsed by Convert.ToDateTime under the current culture and
        // shown as yyyy-MM-dd HH:mm:ss, so an unparseable date throws and stops the remaining
        // rows.
        for (int i = 0; i < jsonData.Count; i++)
        {
            SimpleJSON.JSONNode entry = jsonData[i];

            GameObject cellObj = Instantiate(WithdrawalObj, WithdrawalTrs);

            cellObj.transform.Find("title1").Find("text").GetComponent<Text>().text = (string)entry["orderID"];
            DateTime tempDate = Convert.ToDateTime((string)entry["date"]);
            cellObj.transform.Find("Date").GetComponent<Text>().text = tempDate.ToString("yyyy-MM-dd HH:mm:ss");
            cellObj.transform.Find("Amount").GetComponent<Text>().text = (string)entry["amount"];
            cellObj.transform.Find("Statue").Find("success").GetComponent<Text>().text = (string)entry["status"];
        }
    }
    public void OnDepositResult(SimpleJSON.JSONNode jsonData)
    {
        for (int i = 0; i < DepositTrs.childCount; i++)
        {
            Destroy(DepositTrs.GetChild(i).gameObject);
        }

        for (int i = 0; i < jsonData.Count; i++)
        {
            SimpleJSON.JSONNode entry = jsonData[i];

            GameObject cellObj = Instantiate(DepositObj, DepositTrs);

            cellObj.transform.Find("title1").Find("text").GetComponent<Text>().text = (string)entry["orderID"];
            // Deposits read their date from depDate and have no status column, unlike withdrawals.
            DateTime tempDate = Convert.ToDateTime((string)entry["depDate"]);
            cellObj.transform.Find("Date").GetComponent<Text>().text = tempDate.ToString("yyyy-MM-dd HH:mm:ss");
            cellObj.transform.Find("Amount").GetComponent<Text>().text = (string)entry["amount"];
        }
    }

    public void OnMessageResult(SimpleJSON.JSONNode evt)
    {
        SimpleJSON.JSONNode data = evt["data"];

        for (int i = 0; i < data.Count; i++)
        {
            SimpleJSON.JSONNode row = data[i];

            // Rows with non-empty messages are the player's own messages, shown under
            // parentTransform1 as sent bubbles.
            if (row["messages"] != "")
            {
                

                GameObject cellObj = Instantiate(sentObj, parentTransform1);

                cellObj.transform.Find("InputField").GetComponent<InputField>().text = (string)row["messages"];
                DateTime tempDate = Convert.ToDateTime((string)row["createdate"]);
                cellObj.transform.Find("Date").GetComponent<Text>().text = tempDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // "Null" is the placeholder SendMessages stores when no admin reply exists. Any other
            // value is queued in the shared collections for OnAdminMsgCheck to render, and it
            // lights the badge.
            if (row["adminMessages"] != "Null")
            {
                DateTime date = Convert.ToDateTime((string)row["createdate"]);
                while (MessageByDate.ContainsKey(date)) date = date.AddTicks(1);
                MessageByDate.Add(date, (string)row["adminMessages"]);
                DateList.Add(date);
                checkPic.SetActive(true);
                messageAnimation.GetComponent<Animation>().enabled = true;
            }
        }
    }

    public void OnAdminMsgCheck(SimpleJSON.JSONNode evt)
    {
        SimpleJSON.JSONNode data = evt["data"];
        for(int i=0;i<data.Count;i++)
        {
            SimpleJSON.JSONNode row = data[i];
            // Rows with an empty adminMsg are skipped entirely.
            if(row["adminMsg"] != "")
            {
                DateTime date = Convert.ToDateTime((string)row["createdate"]);
                while (MessageByDate.ContainsKey(date)) date = date.AddTicks(1);
                MessageByDate.Add(date, (string)row["adminMsg"]);
                DateList.Add(date);
                // Only the first row is compared with the copy kept in PlayerPrefs, so the badge
                // and notification fire when that row's text differs from the one last seen.
                if (i == 0)
                {
                    // A stored "Null" is replaced here, which makes the next comparison equal and
                    // prevents a second notification. A key never set returns an empty string, so
                    // that case is caught by the next comparison instead.
                    if (PlayerPrefs.GetString("adminMessage") == "Null")
                    {
                        print("firstCheck ---- ");
                        checkPic.SetActive(true);
                        messageAnimation.GetComponent<Animation>().enabled = true;
                        PlayerPrefs.SetString("adminMessage", (string)row["adminMsg"]);
                        print("First PlayerPrefs.AdminMessage ---  " + PlayerPrefs.GetString("adminMessage"));
                        DataManager.Instance.adminMsg = (string)row["adminMsg"];
                        if(DataManager.Instance.NotifyPermission)
                        {
                            notification.ScheduleCustom();
                        }
                    }
                    if (PlayerPrefs.GetString("adminMessage") != (string)row["adminMsg"])
                    {
                        checkPic.SetActive(true);
                        messageAnimation.GetComponent<Animation>().enabled = true;
                        PlayerPrefs.SetString("adminMessage", (string)row["adminMsg"]);
                        print("PlayerPrefs.AdminMessage ---  " + PlayerPrefs.GetString("adminMessage"));
                        DataManager.Instance.adminMsg = (string)row["adminMsg"];
                        print("ADMINMESSAGE CHECK ---- " + DataManager.Instance.adminMsg);

                        if (DataManager.Instance.NotifyPermission)
                        {
                            notification.ScheduleCustom();
                        }
                    }
                }    
            }
        }

        // Sorting by date and then by time of day, both descending, puts the newest message first;
        // this includes entries added earlier by OnMessageResult.
        DateList = DateList.OrderByDescending(x => x.Date).ThenByDescending(x => x.TimeOfDay).ToList();

        foreach (DateTime date in DateList)
        {
            string message = MessageByDate[date];

            // Turns the escaped backslash-r backslash-n text from the server into real line
            // breaks.
            if(message.Contains("\\r\\n"))
            {
                message = message.Replace("\\r\\n", "\r\n");
            }
            
            GameObject cellObj = Instantiate(receiveObj, parentTransform2);
            cellObj.transform.Find("InputField").GetComponent<InputField>().text = message;
            cellObj.transform.Find("Date").GetComponent<Text>().text = date.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public void OnItemResult(SimpleJSON.JSONNode evt)
    {
        SimpleJSON.JSONNode data = evt["data"];
        DataManager.Instance.EarnedPuck = (string)data["puck"];
        DataManager.Instance.EarnedStriker = (string)data["striker"];
        DataManager.Instance.EarnedBoard = (string)data["board"];
    }

    public void OnLoginResult(SimpleJSON.JSONNode evt)
    {
        SimpleJSON.JSONNode data = evt["data"];
        // Every field goes through int.Parse, so a missing or non-numeric value throws and leaves
        // the later fields and labels unchanged.
        DataManager.Instance.CurrentCoinMy = int.Parse((string)data["coins"]);
        DataManager.Instance.WithdrawableCoin_My = int.Parse((string)data["withdrawable_coin"]);
        DataManager.Instance.DepositCoinMy = int.Parse((string)data["deposited_coin"]);
        DataManager.Instance.BonusCoinMy = int.Parse((string)data["bonusCoins"]);
        DataManager.Instance.BlockInfo = int.Parse((string)data["blockinfo"]);

        DataManager.Instance.puckID = int.Parse((string)data["puck_id"]);
        DataManager.Instance.strikerID = int.Parse((string)data["striker_id"]);
        DataManager.Instance.boardID = int.Parse((string)data["board_id"]);

        DataManager.Instance.TotalWin = int.Parse((string)data["win_count"]);

        DataManager.Instance.spinCheck = int.Parse((string)data["spin_check"]);
        DataManager.Instance.withdrawCheck = int.Parse((string)data["withdrawCheck"]);

        bonusCoins.text = DataManager.Instance.BonusCoinMy.ToString();
        bonusCoins_equip.text = DataManager.Instance.BonusCoinMy.ToString();
        bonusCoins_profile.text = DataManager.Instance.BonusCoinMy.ToString();

        coins.text = DataManager.Instance.CurrentCoinMy.ToString();
        coins_profile.text = DataManager.Instance.CurrentCoinMy.ToString();
        EquipMyCoins.text = DataManager.Instance.CurrentCoinMy.ToString();

        // Only an explicit 0 shows the block panel, whose OK button quits the app.
        if (DataManager.Instance.BlockInfo == 0) BlockObj.SetActive(true);

        SpinButtonController();


        // Equipped item IDs map to textures under Resources, so puck_id 3 loads pucks/3; a missing
        // asset gives null.
        string strPuck = "pucks/" + DataManager.Instance.puckID.ToString();
        string strStriker = "strikers/" + DataManager.Instance.strikerID.ToString();
        string strBoard = "boards/" + DataManager.Instance.boardID.ToString();

        DataManager.Instance.MyPuck = Resources.Load<Texture2D>(strPuck);
        DataManager.Instance.MyStriker = Resources.Load<Texture2D>(strStriker);
        DataManager.Instance.MyBoard = Resources.Load<Texture2D>(strBoard);
    }

    /// <summary>
    /// spinCheck 1 hides the highlight object and stops the SpinButton animator, 0 shows and starts
    /// them, and any other value leaves both as they are.
    /// </summary>
    public void SpinButtonController()
    {
        if (DataManager.Instance.spinCheck == 1)
        {
            spinAniObj.SetActive(false);
            spinAniObj.transform.parent.Find("SpinButton").GetComponent<Animator>().enabled = false;
        }
        else if (DataManager.Instance.spinCheck == 0)
        {
            spinAniObj.SetActive(true);
            spinAniObj.transform.parent.Find("SpinButton").GetComponent<Animator>().enabled = true;
        }
    }
    public void OnClick_SpinButton()
    {
        // With spinCheck 1 the button opens Messages instead of DailySpinObj; other values besides
        // 0 open nothing.
        if (DataManager.Instance.spinCheck == 1)
        {
            DailySpinObj.SetActive(false);
            Messages.SetActive(true);
        }
        else if (DataManager.Instance.spinCheck == 0)
        {
            DailySpinObj.SetActive(true);
            Messages.SetActive(false);
        }
    }
    public void onClick_BlockOK()
    {
        BlockObj.SetActive(false);
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }

    public void onClick_ChallengeButton()
    {
        print("Challenge_Socket have Sent to server");
        transform.Find("ChallengeScreen").gameObject.SetActive(true);

        // Old rows are cleared before each request, so the list shows only the latest reply.
        for (int i = 0; i < challengTrs.childCount; i++)
        {
            Destroy(challengTrs.GetChild(i).gameObject);
        }
        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("TAG", "GET_ONLINE_USER");
        JSONObject jsonData = new JSONObject(sendData);
        APIManager.getInstance.startRequest(jsonData, OnChallengeResult);

    }
    private void OnChallengeResult(SimpleJSON.JSONNode evt)
    {
        print("Challenge_Socket Received");

        SimpleJSON.JSONNode jsonData = evt["data"]["userdata"];
        for (int i = 0; i < jsonData.Count; i++)
        {
            SimpleJSON.JSONNode user = jsonData[i];

            GameObject obj = Instantiate(onlineUserPrefab, challengTrs);
            
            obj.GetComponent<online_user>().userPhone = (string)user["phone"];
            // Only the phone number is passed to online_user; the visible label is always masked.
            obj.transform.Find("PhoneNum").GetComponent<Text>().text = "XXXXXXXXXX";
        }
        // The placeholder text shows when the list has no rows.
        if(challengTrs.childCount == 0)
        {
            noPlayerText.SetActive(true);
        }
        else
        {
            noPlayerText.SetActive(false);
        }
    }
    IEnumerator LoadAvatarFromUrl(string paramURL,int index)
    {
        Debug.Log("index --- " + index);
        WWW www = new WWW(paramURL);
        Texture2D avatarTexture = new Texture2D(128, 128, TextureFormat.DXT1, false);

        yield return www;
        // The index must match the row order under challengTrs, since the same index selects both
        // the avatar slot and the child whose Avatar image is set.
        DataManager.Instance.onlineUserAvatars[index] = avatarTexture;
        challengTrs.GetChild(index).Find("Avatar").GetComponent<RawImage>().texture = DataManager.Instance.onlineUserAvatars[index];
        www.LoadImageIntoTexture(avatarTexture);
    }
}
