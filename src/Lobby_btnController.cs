using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Price screen of the lobby: the entry, bonus and winning amounts of the picked table, and the
/// play and join buttons. Joining a friend's room sends the code the player typed.
/// </summary>
public class Lobby_btnController : MonoBehaviour
{
    public Text EntryCointext;
    public Text BonusCoinsText;
    public Text WinningCointext;
    public InputField FriendRoomInput;
    public LobbyScreenController lobbyScreenController;

    public void OnClick_playButton()
    {
        DataManager.Instance.ClickendJoinBtn = false;
        lobbyScreenController.OnClick_playButton();
    }

    public void OnClick_joinButton()
    {
        DataManager.Instance.FriendRoomID = FriendRoomInput.text.Trim();
        DataManager.Instance.ClickendJoinBtn = true;
        lobbyScreenController.OnClick_joinButton();
    }
}
