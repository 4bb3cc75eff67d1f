/*
 * Keeps one persistent session object that holds the signed-in user and the settings the server
 * sends back, and other scripts read them through getInstance. RefreshGameServer posts a USER_INFO
 * request through APIManager, and ServerRequest handles the reply in order. It first runs
 * saveGameConstraints, which may switch to the maintenance or update scene. It then fills
 * CurrentUser through saveUser, copies many fields into the properties, and finally raises
 * GameDelegate.refreshDone. A bad status, a failed user parse or a failed constraints parse calls
 * logOut, which clears the token and user and either loads LoginScene or reports the refresh as
 * failed.
 */
using Firebase.Messaging;
using Google;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting;

public class LudoGameManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake to run; any later copy of this component destroys its own GameObject,
    /// so at most one instance stays registered.
    /// </summary>
    static LudoGameManager _instance = null;
    public string gameVersion
    {
        get;
        set;
    }

    public int GameNumber
    {
        get;
        set;
    }
    public bool GameRunning
    {
        get;
        set;
    }
    public int Userlimit
    {
        get;
        set;
    }
    public int ClaimCounter
    {
        get;
        set;
    }
    public int BonusNumber
    {
        get;
        set;
    }
    public int NumberOfVideo
    {
        get;
        set;
    }
    public int VideoReward
    {
        get;
        set;
    }
    public string VideoRewardMsg
    {
        get;
        set;
    }
    public User CurrentUser
    {
        get;
        set;
    }
    public bool ChatOpen
    {
        get;
        set;
    }
    public bool WhatAppOpen
    {
        get;
        set;
    }
    public bool isChallenge
    {
        get;
        set;
    }
    public string StopReason
    {
        get;
        set;
    }
    public string AdImage
    {
        get;
        set;
    }
    public string AdURL
    {
        get;
        set;
    }
    public string UpdatedLinkForApp
    {
        get;
        set;
    }

    public string FCM_ID
    {
        get;
        set;
    }

    public string ReferralText
    {
        get;
        set;
    }
    public string LoanMessage
    {
        get;
        set;
    }
    public bool Ad_Running
    {
        get;
        set;
    }
    public bool EnableLoan
    {
        get;
        set;
    }
    public string WelComeMessage
    {
        get;
        set;
    }
    public JSONNode WhatsApp
    {
        get;
        set;
    }
    public JSONNode BonusType
    {
        get;
        set;
    }
    public JSONNode BonusRules
    {
        get;
        set;
    }
    public JSONNode Ad_Data
    {
        get;
        set;
    }
    public JSONNode GamePrice
    {
        get;
        set;
    }
    public string NoticeText
    {
        get;
        set;
    }
    public string WarRules
    {
        get;
        set;
    }
    public string FreeGameRules
    {
        get;
        set;
    }
    public bool showNotice
    {
        get;
        set;
    }
    public bool Notice
    {
        get;
        set;
    }
    public string RoomID
    {
        get;
        set;
    }
    public string FreeGameLabel
    {
        get;
        set;
    }
    public string Bonus_Description {
        get;
        set;
    }

    public string BonusRewardMsg
    {
        get;
        set;
    }

    public string GameReminderMsg
    {
        get;
        set;
    }

    public string PrivateGameMessage
    {
        get;
        set;
    }

    public bool GameStart
    {
        get;
        set;
    }

    public JSONNode Refer_Page
    {
        get;
        set;
    }

    public JSONNode Payment_Price {
        get;
        set;
    }

    public JSONNode BonusTransaction
    {
        get;
        set;
    }
    public JSONNode RedeemOption {
        get;
        set;
    }
    public bool ShowGameReminder
    {
        get;
        set;
    }
    public bool ShowVideoAd
    {
        get;
        set;
    }

    public bool LoanReminder {
        get;
        set;
    }
    public bool BonusPopUp {
        get;
        set;
    }

    public bool StartUpLoanPopUp {
        get;
        set;
    }

    public bool GameReminderPopUp
    {
        get;
        set;
    }

    public bool isGoogleLogin {
        get;
        set;
    }
    public int ForceUpdate
    {
        get;
        set;
    }

    public int GameType {
        get;
        set;
    }
    public List<AdClass> AdArray {
        get;
        set;
    }

    public JSONNode Feature
    {
        get;
        set;
    }

    public JSONNode GameMessage {
        get;
        set;
    }

    public int MinimumRedeem {
        get;
        set;
    }

    public bool BlackNotice
    {
        get;
        set;
    }

    public bool RedNotice
    {
        get;
        set;
    }

    public string BlackRules { get; set; }

    public string RedRules
    {
        get;
        set;
    }

    /// <summary>
    /// Returns null until an instance has run Awake.
    /// </summary>
    public static LudoGameManager getInstance
	{
		get
		{
            return _instance;
		}
	}

    /// <summary>
    /// Copies one user JSON object into CurrentUser and returns false if any read or parse throws,
    /// for example a non-numeric id, coin or counter. Fields assigned before the failing line keep
    /// their new values, and ServerRequest responds to false by logging out. The flags are set by
    /// comparing with 1, so first_payment "1" gives PaidUser true and "0" gives false.
    /// </summary>
    public bool saveUser(JSONNode data) {
        Debug.Log("Saving user " + (string)data["id"]);
        try {
            string user_id = data["id"];
            string name = data["name"];
            string email = data["email"];
            string image = data["image"];
            string password = data["password"];
            string coin = data["coin"];
            string bonus = data["bonus"];
            string r_code = data["r_code"];
            string mobile = data["mobile"];
            string game_counter = data["game_counter"];
            string depositCoin = data["deposit_coin"];
            string firstPayment = data["first_payment"];
            string isGoogleUser = data["is_google_user"];
            this.CurrentUser.ID = int.Parse(user_id);
            // A null token is stored as an empty string, so the TOKEN key is always written once
            // the id has parsed.
            string token = (string)data["token"]??"";
            PlayerPrefs.SetString("TOKEN", token);
            this.CurrentUser.Name = name;
            this.CurrentUser.Mobile = mobile;
            this.CurrentUser.Password = password;
            // InvariantCulture makes "12.5" parse as twelve and a half even on devices whose
            // locale uses a comma as the decimal separator.
            this.CurrentUser.Coin = float.Parse(coin, System.Globalization.CultureInfo.InvariantCulture);
            this.CurrentUser.RefralCode = r_code;
            this.CurrentUser.Email = email;
            this.CurrentUser.Avatar = image;
            this.CurrentUser.GameCounter = int.Parse(game_counter);
            this.CurrentUser.Bonus = int.Parse(bonus);
            this.CurrentUser.PaidUser = int.Parse(firstPayment) == 1;
            this.CurrentUser.GoogleUser = int.Parse(isGoogleUser) == 1;
            this.CurrentUser.DepositCoin = float.Parse(depositCoin, System.Globalization.CultureInfo.InvariantCulture);
            string fcm = (string)data["fcm"]??"";

            // When the fcm value the server holds differs from the FCM_TOKEN saved on the device,
            // APIManager's updateFCM flag is raised.
            if (!fcm.Equals(PlayerPrefs.GetString("FCM_TOKEN")))
            {
                APIManager.getInstance.updateFCM = true;
            }
        } catch(Exception e) {

            return false;
        }
        return true;
    }
    /// <summary>
    /// CurrentUser is created here with ID -1, so saveUser always has an object to fill.
    /// ShowGameReminder and LoanReminder start true and BonusPopUp starts false until a refresh
    /// changes them.
    /// </summary>
    void Awake() {
        if (_instance != null && _instance != this) {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        showNotice = false;
        ShowGameReminder = true;
        isGoogleLogin = false;
        LoanReminder = true;
        BonusPopUp = false;
        AdArray = new List<AdClass>();
        FCM_ID = "";
        CurrentUser = new User();
        DontDestroyOnLoad(this.gameObject);
    }
    /// <summary>
    /// Sends the token saved by saveUser through startRequest; if no token has been saved,
    /// GetString returns an empty string.
    /// </summary>
    public void RefreshGameServer() {
        WWWForm form = new WWWForm ();
        form.AddField("TAG", "USER_INFO");
        string token = PlayerPrefs.GetString("TOKEN");
        form.AddField("token", token);
        APIManager.getInstance.startRequest (form, ServerRequest);
    }

    /// <summary>
    /// Sends a token supplied by the caller through startRequestWithOutToken. Both overloads
    /// deliver the reply to ServerRequest.
    /// </summary>
    public void RefreshGameServer(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("TAG", "USER_INFO");
        form.AddField("token", token);
        APIManager.getInstance.startRequestWithOutToken(form, ServerRequest);
    }

    /// <summary>
    /// A null reply is ignored. Any status other than "OK" logs out. The constraints result decides
    /// what happens next: 0 continues, 2 (parse failure) logs out, and 1 (a scene switch has
    /// already started) stops without logging out. The parses after saveUser are not inside a try,
    /// so a missing numeric field throws out of this callback after the user has already been
    /// saved.
    /// </summary>
    void ServerRequest(JSONNode node) {
        if (node != null) {
            string status = node ["status"];
            if (status.Equals ("OK")) {
                JSONNode  data = node["data"];
                JSONNode game_constraints = data["game_constrains"];
                this.Feature = data["feature"];
                GameMessage = data["GAME_MESSAGE"];
                // ForceUpdate must be set before saveGameConstraints runs, because its version
                // check reads it.
                ForceUpdate = int.Parse((string)data["FORCE_UPDATE"]??"");
                int status1 = saveGameConstraints(game_constraints[0]);
                if (status1 == 0) {
                    JSONNode user = data ["user"];
                    bool userSave = saveUser(user[0]);
                    if (userSave) {
                        WarRules = (string)data["WAR_RULES"]??"";
                        FreeGameRules=(string)data["FREE_GAME_RULES"]??"";
                        FreeGameLabel = (string)data["FREE_GAME_LABEL"] ?? "";
                        // A null value becomes "" and int.Parse("") throws, so NOTICE must be
                        // present. A value of 1 gives true; any other integer gives false.
                        Notice = int.Parse((string)data["NOTICE"]??"") == 1;
                        NoticeText = (string)data["NOTICE_TEXT"]??"";
                        // Limits and video-ad settings come from the GAME_PROPERTY object, and
                        // each one must be numeric for the parse to succeed.
                        ClaimCounter = int.Parse((string)data["GAME_PROPERTY"]["max_game"] ?? "");
                        BonusNumber = int.Parse((string)data["GAME_PROPERTY"]["bonus_to_coin"] ?? "");
                        NumberOfVideo = int.Parse((string)data["GAME_PROPERTY"]["max_video"]??"");
                        VideoReward = int.Parse((string)data["GAME_PROPERTY"]["video_reward"]??"");
                        VideoRewardMsg = (string)data["GAME_PROPERTY"]["video_reward_claim"]??"";
                        ShowVideoAd = int.Parse((string)data["GAME_PROPERTY"]["video_ad"]??"") == 1;
                        // Only the first entry of the user's ACCOUNT array is used; updateAccount
                        // ignores its own failures.
                        JSONNode acc = user[0]["ACCOUNT"];
                        updateAccount(acc[0]);
                        JSONNode MyTokenAcc = data["TWO_TOKEN_ACCOUNT"];
                        BonusType = data["bonus_type"];
                        BonusRules = data["bonus_rule"];
                        BonusTransaction = user[0]["bonus_transaction"];

                        // Rank and loan are read from the user's statics object, not by saveUser.
                        this.CurrentUser.rank = int.Parse((string)user[0]["statics"]["rank"] ?? "");
                        this.CurrentUser.loan = int.Parse((string)user[0]["statics"]["loan"] ?? "");
                        Bonus_Description = data["bonus_description"];
                        BonusRewardMsg = data["BONUS_REWARD"];
                        LoanMessage = data["LOAN_MESSAGE"];
                        PrivateGameMessage = data["PRIVATE_BUTTON_MESSAGE"];
                        GameReminderMsg = data["GAME_REMINDER_MSG"];
                        EnableLoan = int.Parse(data["ENABLE_LOAN"]) == 1;
                        StartUpLoanPopUp = int.Parse(data["STARTUP_LOAN_POPUP"]) == 1;
                        GameReminderPopUp = int.Parse(data["GAME_REMINDER_POPUP"]) == 1;
                        GamePrice = data["Game_Price"];
                        RedeemOption = data["REDEEM"];
                        Payment_Price = data["Payment_Price"];
                        ReferralText = data["ReferralText"];
                        BlackNotice = int.Parse(data["BLACK_NOTICE"]) == 1;
                        RedNotice = int.Parse(data["RED_NOTICE"]) == 1;
                        BlackRules = data["BLACK_NOTICE_TEXT"];
                        RedRules = data["RED_NOTICE_TEXT"];
                        Ad_Data = data["ads"];
                        Ad_Running = (int.Parse(Ad_Data["status"]) == 1);
                        // Once BonusPopUp is true, later refreshes leave it alone, so the server
                        // can only switch it on here; only Awake resets it to false.
                        if (!BonusPopUp)
                        {
                            BonusPopUp = int.Parse(data["show_bonus_popup"])==1;
                        }
                        updateTwoPegAccount(MyTokenAcc[0]);
                        WhatsApp = data["whatsApp"];
                        Refer_Page = data["refer_page"];
                        PlayerPrefs.SetString("SPLASH", (string)data["splash_message"]??"");
                        // Reports success; the failure path goes through logOut instead.
                        GameDelegate.refreshDone("Move To Lobby", true);
                    } else {
                        logOut();
                    }
                } else if (status1 == 2) {
                    logOut();
                }
            } else {
                logOut();
            }
        }
    }

    /// <summary>
    /// Deletes TOKEN first, so a later parameterless RefreshGameServer sends an empty token. Google
    /// sign-out runs only for Google sessions, and any exception from it is swallowed so the
    /// finally block still chooses the next step.
    /// </summary>
    public void logOut() {

        Debug.Log("Logout section");
        PlayerPrefs.DeleteKey("TOKEN");
        CurrentUser.LogOut();
        try
        {
            if (this.isGoogleLogin)
            {
                GoogleSignIn.DefaultInstance.SignOut();
                this.isGoogleLogin = false;
            }
        }
        catch (Exception e) {

        }
        finally
        {
            // In any scene after the first in the build list, the user is sent to LoginScene. In
            // scene 0 the failure is reported through refreshDone with false.
            if (SceneManager.GetActiveScene().buildIndex > 0)
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LoginScene");
            }
            else
            {
                GameDelegate.refreshDone("Move To Lobby", false);
            }
        }
    }

    void updateTwoPegAccount(JSONNode data) {
    }
    /// <summary>
    /// Returns 0 when play may continue, 1 after a scene load for maintenance or a new version, and
    /// 2 when an exception was caught, for example "game_running" not being numeric.
    /// </summary>
    int saveGameConstraints(JSONNode data1) {
        try
        {
            this.GameRunning = int.Parse(data1["game_running"]) == 1;
            this.isChallenge = int.Parse(data1["challenge"]) == 1;
            this.MinimumRedeem = int.Parse((string)data1["minimum_redeem"]??"");
            this.ChatOpen = int.Parse(data1["custom_chat"]) == 1;
            this.WhatAppOpen = int.Parse(data1["what_app"]) == 1;
            this.WelComeMessage = (string)data1["welcome_message"] ?? "";
            UpdatedLinkForApp = (string)data1["app_url"]??"";
            this.StopReason = (string)data1["stop_reason"] ?? "";
            this.AdImage = (string)data1["ads"] ?? "";
            this.AdURL = (string)data1["ad_link"] ?? "";
            // The version check only applies when ForceUpdate is non-zero; versions are compared
            // as written, so "1.10" and "1.1" differ.
            if (((string)data1["app_version"] == Application.version) || ForceUpdate == 0)
            {
                // When GameRunning is false the maintenance scene loads, and MantenancePanel
                // displays StopReason there.
                if (this.GameRunning)
                {
                    // These links are saved to PlayerPrefs, and PersonalProfile later opens them
                    // by the same key names.
                    PlayerPrefs.SetString("PRIVACY_POLICY", (string)data1["privacy_policy"]??"");
                    PlayerPrefs.SetString("HOW_TO_WIN", (string)data1["howtowin"] ?? "");
                    PlayerPrefs.SetString("TERMS_N_CONDITION", (string)data1["termscondition"] ?? "");
                    PlayerPrefs.SetString("ABOUT_US", (string)data1["about_us"] ?? "");
                    PlayerPrefs.SetString("REFERRAL_COIN_FOR_OLD_PLAYER", (string)data1["referral_coin_old_user"] ?? "");
                    PlayerPrefs.SetString("APP_DOWNLOAD_URL", (string)data1["app_url"] ?? "");
                    PlayerPrefs.SetString("SUPPORT_LINK", (string)data1["support_link"] ?? "");
                    return 0;
                }
                else
                {
                    SceneManager.LoadScene("MaintainaceScene");
                    return 1;
                }
            }
            else
            {
                SceneManager.LoadScene("NewGameVersion");
                return 1;
            }
        }
        catch (Exception e) {
        }
        // Reached only through the catch block; every successful path has already returned 0 or 1.
        return 2;
    }
    /// <summary>
    /// Stores the account's mobile number as the Paytm number. Exceptions are discarded, so a
    /// missing account does not stop the refresh.
    /// </summary>
    private void updateAccount(JSONNode data) {
        try
        {
            this.CurrentUser.paytmMobileNumber = (string)data["mobile"] ?? "";
        }
        catch (Exception e)
        {
        }
    }
}

/// <summary>
/// Plain data holder for the signed-in user; an ID of -1 means no user is loaded.
/// </summary>
public class User
{
    public int ID;
    public float Coin;
    public int Bonus;
    public float DepositCoin;
    public int GameCounter;
    public int rank;
    public string Name;
    public string Mobile;
    public string Password;
    public string Email;
    public string RefralCode;
    public string Avatar;
    public bool GoogleUser;
    public JSONNode GameHistory {
        get;
        set;
    }
    public JSONNode RedeemHistory {
        get;
        set;
    }
    public JSONNode PaymentHistory {
        get;
        set;
    }
    public int loan;
    public User() {
        this.ID = -1;
    }
    public bool PaidUser;
    public string paytmMobileNumber;
    /// <summary>
    /// Resets identity, balance and counters. DepositCoin, PaidUser, rank, loan, paytmMobileNumber
    /// and the history nodes are not reset here.
    /// </summary>
    public void LogOut() {
        this.ID = -1;
        this.Coin = 0;
        this.Name = "";
        this.Mobile = "";
        this.Password = "";
        this.Email = "";
        this.RefralCode = "";
        this.Avatar = "";
        this.GameCounter = 0;
        this.Bonus = 0;
        this.GoogleUser = false;
    }
}
