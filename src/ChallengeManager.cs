using System.Collections.Generic;
using SocketIO;
using UnityEngine;

/// <summary>
/// Challenge screen: after a player is picked, the price settings offer the tables; the picked
/// table is checked against the challenger's coins and the answer goes to SocketReceiver through
/// APIManager.onCreateRoomCheckResult.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    public GameObject priceSettings;

    // Fees by table name, as LobbyScreenController.SelectGameRoom sets them.
    static readonly Dictionary<string, int> fees = new Dictionary<string, int>
    {
        { "1st", 5 }, { "2nd", 20 }, { "3rd", 50 }, { "4th", 100 }, { "5th", 250 },
        { "6th", 500 }, { "7th", 1000 }, { "8th", 2000 }, { "9th", 5000 }
    };

    public void SelectRoom(string roomName)
    {
        int fee;
        DataManager.Instance.roomName = roomName;
        DataManager.Instance.GameFee = fees.TryGetValue(roomName, out fee) ? fee : 5;
        priceSettings.SetActive(false);

        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData.Add("phone", DataManager.Instance.PhoneNumber);
        sendData.Add("roomName", roomName);
        sendData.Add("roomID", "");
        sendData.Add("TAG", "CREATE_ROOM_CHECK");
        APIManager.getInstance.startRequest(new JSONObject(sendData), OnRoomCheckResult);
    }

    void OnRoomCheckResult(SimpleJSON.JSONNode node)
    {
        APIManager.createRoomCheckResult(node);
    }
}
