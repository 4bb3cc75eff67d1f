using System;
using System.Collections;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// Client of the game's backend: every request is a form POST to URL whose JSON answer goes to the
/// caller's callback (null when the request fails). Also carries the result events the screens
/// listen to. Lives in LoginScene; the first instance is kept across scene loads.
/// </summary>
public class APIManager : MonoBehaviour
{
    private static APIManager _instance;
    public string URL = "";
    /// <summary>
    /// Set when the server's FCM value differs from the stored one; the next request resends it.
    /// </summary>
    public bool updateFCM;

    public delegate void RequestData(JSONNode node);

    public static event Action<JSONNode> onCreateRoomCheckResult, onFriendRoomCheckResult, onRematchRoomCheckResult;
    public static event Action<JSONNode> onRequestChallengeResult, onAcceptChallengeResult, onAcceptCheckResult, onRejectChallengeResult;
    public static event Action<JSONNode> onRegisterUserInfoResult;

    public static APIManager getInstance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// The challenge broadcasts of the socket reach the same events as the HTTP answers, wrapped
    /// the same way ({"data": ...}), so the challenged player hears of them.
    /// </summary>
    private void Start()
    {
        GameObject socket = GameObject.Find("SocketIO");
        if (_instance != this || socket == null) return;
        SocketIOComponent socketIO = socket.GetComponent<SocketIOComponent>();
        socketIO.On("REQUEST_CHALLENGE", evt => requestChallengeResult(Wrap(evt)));
        socketIO.On("ACCEPT_CHALLENGE", evt => acceptChallengeResult(Wrap(evt)));
        socketIO.On("REJECT_CHALLENGE", evt => rejectChallengeResult(Wrap(evt)));
    }

    static JSONNode Wrap(SocketIOEvent evt)
    {
        return JSON.Parse("{\"data\":" + evt.data.ToString() + "}");
    }

    /// <summary>
    /// Sends the stored session token (PlayerPrefs "TOKEN") with the form.
    /// </summary>
    public void startRequest(WWWForm form, RequestData callback)
    {
        form.AddField("token", PlayerPrefs.GetString("TOKEN"));
        if (updateFCM)
        {
            form.AddField("fcm", PlayerPrefs.GetString("FCM_TOKEN"));
            updateFCM = false;
        }
        StartCoroutine(Post(form, callback));
    }

    public void startRequestWithOutToken(WWWForm form, RequestData callback)
    {
        StartCoroutine(Post(form, callback));
    }

    /// <summary>
    /// The older screens build their requests as a JSONObject; its keys go as form fields.
    /// </summary>
    public void startRequest(JSONObject json, RequestData callback)
    {
        WWWForm form = new WWWForm();
        foreach (var field in json.ToDictionary())
        {
            form.AddField(field.Key, field.Value);
        }
        startRequest(form, callback);
    }

    IEnumerator Post(WWWForm form, RequestData callback)
    {
        WWW www = new WWW(URL, form);
        yield return www;
        JSONNode node = null;
        if (string.IsNullOrEmpty(www.error))
        {
            node = JSON.Parse(www.text);
        }
        else
        {
            Debug.Log("Request failed: " + www.error);
        }
        if (callback != null)
        {
            callback(node);
        }
    }

    public void VisitPage(int pageID, string pageName)
    {
        WWWForm form = new WWWForm();
        form.AddField("TAG", "VISIT_PAGE");
        form.AddField("page_id", pageID.ToString());
        form.AddField("page_name", pageName);
        startRequest(form, null);
    }

    /// <summary>
    /// Shows the server's notice once a session.
    /// </summary>
    public void checkNotification()
    {
        LudoGameManager game = LudoGameManager.getInstance;
        if (game.Notice && !game.showNotice)
        {
            game.showNotice = true;
            NotificationController.getInstance.ShowNotice(game.NoticeText);
        }
    }

    public static void createRoomCheckResult(JSONNode node) { if (onCreateRoomCheckResult != null) onCreateRoomCheckResult(node); }
    public static void friendRoomCheckResult(JSONNode node) { if (onFriendRoomCheckResult != null) onFriendRoomCheckResult(node); }
    public static void rematchRoomCheckResult(JSONNode node) { if (onRematchRoomCheckResult != null) onRematchRoomCheckResult(node); }
    public static void requestChallengeResult(JSONNode node) { if (onRequestChallengeResult != null) onRequestChallengeResult(node); }
    public static void acceptChallengeResult(JSONNode node) { if (onAcceptChallengeResult != null) onAcceptChallengeResult(node); }
    public static void acceptCheckResult(JSONNode node) { if (onAcceptCheckResult != null) onAcceptCheckResult(node); }
    public static void rejectChallengeResult(JSONNode node) { if (onRejectChallengeResult != null) onRejectChallengeResult(node); }
    public static void registerUserInfoResult(JSONNode node) { if (onRegisterUserInfoResult != null) onRegisterUserInfoResult(node); }
}
