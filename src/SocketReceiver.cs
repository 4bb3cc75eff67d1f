/*
 * Drives the challenge handshake between two players through APIManager requests and the static
 * events it exposes, with the shared state kept on DataManager. The challenger sends
 * REQUEST_CHALLENGE after a successful room check; the target sees a popup for ten seconds. Accept
 * sends ACCEPT_ROOM_CHECK, whose success picks a room ID, sends ACCEPT_CHALLENGE and loads the
 * lobby. The challenger then adopts that room ID and follows after five seconds, while Reject
 * sends REJECT_CHALLENGE and the challenger sees a brief notice. Handlers are added in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SocketIO;
using System;
using System.Collections.Generic;
public class SocketReceiver : MonoBehaviour
{
    public static SocketReceiver Instance { get; private set; }     

    public SocketIOComponent socketIO;
    public GameObject challengeMessage;
    public GameObject acceptResultMessage;
    public GameObject rejectResultMessage;

    public GameObject DontEnoughObj;
    public GameObject ChallengeObj;

    /// <summary>
    /// Each child carries an online_user component with a userPhone and a SentObj child marking a
    /// challenge already sent.
    /// </summary>
    public Transform onlineUser_Trans;

    public Button AcceptButton;
    public Button RejectButton;

    public Text requestUserName;     
    public Text requestGameFee;
    public Text requestButtonGameFee;

    void Awake()
    {
        // Clears the challenge flags whenever this component loads, so an earlier challenge does
        // not carry into the next game.
        DataManager.Instance.ChallengMode = false;
        DataManager.Instance.challengeRoomCreated = false;
        acceptResultMessage.SetActive(false);
        rejectResultMessage.SetActive(false);
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        AcceptButton.onClick.AddListener(() => SendToServerAcceptChallenge());     
        RejectButton.onClick.AddListener(() => SendToServerReject());     
    }

    void Start()
    {
        // The APIManager events are static, so a handler left attached would keep calling into
        // this component after its scene is gone; OnDestroy removes each one.
        APIManager.onCreateRoomCheckResult += OnRoomCheckResult;
        APIManager.onRequestChallengeResult += RequestChallengeResult;
        APIManager.onAcceptChallengeResult += AcceptChallengeResult;
        APIManager.onAcceptCheckResult += OnAcceptCheckResult;
        APIManager.onRejectChallengeResult += RejectChallengeResult;
    }

    private void OnDestroy()
    {
        APIManager.onRejectChallengeResult -= RejectChallengeResult;
        APIManager.onCreateRoomCheckResult -= OnRoomCheckResult;
        APIManager.onRequestChallengeResult -= RequestChallengeResult;
        APIManager.onAcceptChallengeResult -= AcceptChallengeResult;
        APIManager.onAcceptCheckResult -= OnAcceptCheckResult;
    }

    void OnRoomCheckResult(SimpleJSON.JSONNode evt)     
    {
        var data = evt["data"];
        print("data: " + (string)data["status"]);
        // Only success and failed are handled; any other status does nothing.
        if (data["status"] == "success")
        {
            // Sends the player's name and phone, the target's phone stored in requestUserPhone,
            // and the room name; the reply goes to OnRequestChallengeResponse.
            Dictionary<string, string> sendData = new Dictionary<string, string>();             
            sendData.Add("userName", DataManager.Instance.UserName);                            
            sendData.Add("myPhone", DataManager.Instance.PhoneNumber);
            sendData.Add("requestPhone", DataManager.Instance.requestUserPhone);             
            sendData.Add("roomName", DataManager.Instance.roomName);
            sendData.Add("TAG", "REQUEST_CHALLENGE");
            JSONObject jsonData = new JSONObject(sendData);
            APIManager.getInstance.startRequest(jsonData, OnRequestChallengeResponse);
            
            ChallengeObj.SetActive(false);
            // Marks the first online row whose phone matches the target as sent, then stops.
            for (int i = 0; i < onlineUser_Trans.childCount; i++)
            {
                if (onlineUser_Trans.GetChild(i).GetComponent<online_user>().userPhone == DataManager.Instance.requestUserPhone)
                {
                    onlineUser_Trans.GetChild(i).Find("SentObj").gameObject.SetActive(true);
                    return;
                }
            }
        }
        else if (data["status"] == "failed")
        {
            // A failed check shows DontEnoughObj instead of sending the challenge.
            DontEnoughObj.SetActive(true);
        }
    }

    private void OnRequestChallengeResponse(SimpleJSON.JSONNode node)
    {
        APIManager.requestChallengeResult(node);
    }

    void OnAcceptCheckResult(SimpleJSON.JSONNode evt)
    {
        var data = evt["data"];
        if (data["status"] == "success")
        {
            challengeMessage.SetActive(false);

            // Random.Range with int bounds excludes the maximum, so the room ID is a number from
            // 12345 to 54320 as text; the accepting side chooses it and sends it to the
            // challenger.
            DataManager.Instance.GameRoomID = UnityEngine.Random.Range(12345, 54321).ToString();

            Dictionary<string, string> senderData = new Dictionary<string, string>();             
            senderData.Add("roomID", DataManager.Instance.GameRoomID);           
            // phone is the challenger's number saved from the popup, and senderPhone is this
            // player's, shown in the challenger's notice.
            senderData.Add("phone", DataManager.Instance.challengePhone);           
            senderData.Add("senderPhone", DataManager.Instance.PhoneNumber);
            senderData.Add("TAG", "ACCEPT_CHALLENGE");
            JSONObject jsonData = new JSONObject(senderData);
            APIManager.getInstance.startRequest(jsonData, OnAcceptChallengeResponse);

            DataManager.Instance.ChallengMode = true;
            // The lobby loads at once, without waiting for the ACCEPT_CHALLENGE reply.
            GotoLobbyScene();
        }
        else if (data["status"] == "failed")
        {
            DontEnoughObj.SetActive(true);
        }
    }

    private void OnAcceptChallengeResponse(SimpleJSON.JSONNode node)
    {
        APIManager.acceptChallengeResult(node);
    }

    /// <summary>
    /// Only a challenge meant for this phone stores the sender's phone, room name and fee.
    /// Int32.Parse throws if gameFee is missing or not a number.
    /// </summary>
    void RequestChallengeResult             (SimpleJSON.JSONNode evt)     
    {
        var data = evt["data"];
        print("received ChallengeServerData");
        string _username = (string)data["userName"];                                     
        string _requestphone = (string)data["requestPhone"];            
        string recievedGameFee = (string)data["gameFee"];        
        print("requestPHone : " + _requestphone);
        print("challengePhone : " + (string)data["myPhone"]);
        print("challengeMessageStatus : " + challengeMessage.activeSelf.ToString());

        // While a popup is already showing, further challenges are dropped rather than queued.
        if (challengeMessage.activeSelf == true)
        {
            return;
        }

        if (_requestphone == DataManager.Instance.PhoneNumber)
        {
            DataManager.Instance.challengePhone = (string)data["myPhone"];
            DataManager.Instance.roomName = (string)data["roomName"];
            DataManager.Instance.GameFee = Int32.Parse(recievedGameFee);
            requestUserName.text = _username;
            requestGameFee.text = "Challenged you in Rs." + recievedGameFee + " Room.";
            requestButtonGameFee.text = "PLAY Rs." + recievedGameFee;
            challengeMessage.SetActive(true);
            // Cancelling first restarts the ten-second timer instead of stacking a second call.
            CancelInvoke("DisappearChallengeMessage");
            Invoke("DisappearChallengeMessage", 10f);
        }
    }

    void AcceptChallengeResult(SimpleJSON.JSONNode evt)     
    {
        var data = evt["data"];
        string sendertPhoneNumber = (string)data["senderPhone"];            
        string acceptPhonenumber = (string)data["phone"];
        print("ACCEPT CALLBACK " + acceptPhonenumber + "   " + DataManager.Instance.GameRoomID);
        // Only the challenger, whose number the accepting player sent as phone, goes on.
        if (acceptPhonenumber != DataManager.Instance.PhoneNumber)
        {
            return;
        }
        // Adopts the accepting player's room ID so both players join the same room.
        DataManager.Instance.GameRoomID = (string)data["roomID"];            

        acceptResultMessage.transform.GetChild(1).GetComponent<Text>().text = "Challenge accepted by " + sendertPhoneNumber;
        acceptResultMessage.SetActive(true);
        // The notice hides and the lobby loads at the same five-second mark.
        Invoke("DisappearChallengeMessage", 5f);

        DataManager.Instance.ChallengMode = true;
        // Only here is challengeRoomCreated set to true.
        DataManager.Instance.challengeRoomCreated = true;
        Invoke("GotoLobbyScene", 5f);
    }

    void RejectChallengeResult(SimpleJSON.JSONNode evt)     
    {
        var data = evt["data"];
        string PhoneNumber = (string)data["phone"];     
        string senderPhoneNumber = (string)data["senderPhone"];         
        print("REJECTED PHONE : " + PhoneNumber);
        // Only the challenger, whose phone the rejecting player sent as phone, shows the notice.
        if (PhoneNumber != DataManager.Instance.PhoneNumber)
        {
            return;
        }

        rejectResultMessage.transform.GetChild(1).GetComponent<Text>().text = "Challenge rejected by " + senderPhoneNumber;
        rejectResultMessage.SetActive(true);
        Invoke("DisappearChallengeMessage", 2f);
        

    }

    /// <summary>
    /// Shared timer target for the challenge popup and both result notices; it hides whichever are
    /// visible, so one timer can close a panel another handler opened.
    /// </summary>
    void DisappearChallengeMessage()
    {
        if (challengeMessage.activeSelf == true)
        {
            challengeMessage.SetActive(false);
        }
        if (acceptResultMessage.activeSelf == true)
        {
            acceptResultMessage.SetActive(false);
        }
        if (rejectResultMessage.activeSelf == true)
        {
            rejectResultMessage.SetActive(false);
        }
    }

    // 초대 OK를 서버로 전송
    void SendToServerAcceptChallenge()
    {
        Dictionary<string, string> senderData = new Dictionary<string, string>();            
        senderData.Add("phone", DataManager.Instance.PhoneNumber);
        // Sends this player's phone with the room name from the received challenge; the reply is
        // passed to APIManager.acceptCheckResult.
        senderData.Add("roomName", DataManager.Instance.roomName);          
        senderData.Add("TAG", "ACCEPT_ROOM_CHECK");
        JSONObject jsonData = new JSONObject(senderData);
        APIManager.getInstance.startRequest(jsonData, OnAcceptCheckResponse);
    }

    private void OnAcceptCheckResponse(SimpleJSON.JSONNode node)
    {
        APIManager.acceptCheckResult(node);
    }

    // 초대 Reject를 서버로 전송
    void SendToServerReject()
    {
        Dictionary<string, string> senderData = new Dictionary<string, string>();           
        // phone is the challenger's number saved by RequestChallengeResult; senderPhone names the
        // player who rejects.
        senderData.Add("phone", DataManager.Instance.challengePhone);            
        senderData.Add("senderPhone", DataManager.Instance.PhoneNumber);
        senderData.Add("TAG", "REJECT_CHALLENGE");
        JSONObject jsonData = new JSONObject(senderData);
        APIManager.getInstance.startRequest(jsonData, OnRejectChallengeResponse);
    }

    private void OnRejectChallengeResponse(SimpleJSON.JSONNode node)
    {
        APIManager.rejectChallengeResult(node);
    }

    void GotoLobbyScene()
    {
        // Loaded by name, so LobbyScene must be in the build's scene list.
        SceneManager.LoadScene("LobbyScene");
    }

}
