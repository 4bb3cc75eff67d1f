/*
 * Turns room-check results from APIManager's static events into changes on the lobby screen. On
 * success, the create and friend checks reset the avatar positions, show the lobby, start its
 * avatar animation and then create the room. The friend check first selects the room named in the
 * reply. On failure they show the coin message and start a coroutine for it, while a failed
 * rematch shows a separate object instead.
 */
using System;
using SimpleJSON;
using Photon.Pun;
using SocketIO;
using UnityEngine;

public class SocketDetector : MonoBehaviour
{
    public SocketIO.SocketIOComponent socketIO;

    private void Awake()
    {
        // An active object named SocketIO must exist when this wakes; otherwise Find returns null
        // and GetComponent throws.
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
    }

    public LobbyScreenController lobbyScreenController;
    public Lobby_btnController lobby_BtnController;

    private void OnEnable()
    {
        // Subscribed on each enable and removed in OnDisable.
        APIManager.onFriendRoomCheckResult += OnFriendRoomCheckResult;
        APIManager.onCreateRoomCheckResult += OnRoomCheckResult;
        APIManager.onRematchRoomCheckResult += OnRematchRoomCheckResult;
    }

    private void OnDisable()
    {
        APIManager.onFriendRoomCheckResult -= OnFriendRoomCheckResult;
        APIManager.onCreateRoomCheckResult -= OnRoomCheckResult;
        APIManager.onRematchRoomCheckResult -= OnRematchRoomCheckResult;
    }

    void OnRoomCheckResult(JSONNode evt)
    {
        JSONNode data = evt["data"];
        Debug.Log("Find result " + data.ToString());
        // The ?? turns a missing status into an empty string so Equals cannot throw; only
        // "success" and "failed" lead anywhere, and other values do nothing.
        if (((string)data["status"] ?? "").Equals("success"))
        {
            Debug.Log("Working");
            lobbyScreenController.OriginPos = lobbyScreenController.AvatarRect.anchoredPosition;
            lobbyScreenController.Pos = lobbyScreenController.AvatarRect.anchoredPosition;
            lobbyScreenController.gameObject.SetActive(true);
            // The coroutine runs on this component, not on the lobby controller, so it stops if
            // this GameObject is deactivated.
            DataManager.Instance.CorutineCheck = StartCoroutine(lobbyScreenController.AvatarAnimate());
            lobbyScreenController.CreateRoom();
        }
        else if (data["status"] == "failed")
        {
            print("notEnough Coins....");
            lobbyScreenController.CoinMsg.SetActive(true);
            StartCoroutine(lobbyScreenController.DisappearCoinMsg());
        }
    }

    void OnFriendRoomCheckResult(JSONNode evt)
    {
        JSONNode data = evt["data"];
        // Any status other than "success", including a missing one, is handled as a failure here.
        if (data["status"] == "success")
        {
            lobbyScreenController.SelectGameRoom((string)data["roomName"]);
            lobbyScreenController.OriginPos = lobbyScreenController.AvatarRect.anchoredPosition;
            lobbyScreenController.Pos = lobbyScreenController.AvatarRect.anchoredPosition;
            lobbyScreenController.gameObject.SetActive(true);
            DataManager.Instance.CorutineCheck = StartCoroutine(lobbyScreenController.AvatarAnimate());
            lobbyScreenController.CreateRoom();
        }
        else
        {
            print("notEnough Coins....");
            lobbyScreenController.CoinMsg.SetActive(true);
            StartCoroutine(lobbyScreenController.DisappearCoinMsg());
        }
    }

    void OnRematchRoomCheckResult(JSONNode evt)
    {
        if (evt["data"]["status"] == "success")
        {
            lobbyScreenController.RematchGame();
        }
        else
        {
            print("notEnough Coins....");
            // Unlike the other failure paths, no coroutine is started alongside this object.
            lobbyScreenController.DontEngoughObj.SetActive(true);
        }
    }
}
