using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Photon event codes of the mirrored board, kept apart from EventCodes. PuckMoveCount is the code
/// GameManager sends the snapshot count with; the screen sizes and the aim take codes no other event uses.
/// </summary>
enum EventCodesMirror
{
	PuckMoveCount = 7,
	ScreenWidth = 15,
	ScreenHeight,
	Aim
}

/// <summary>
/// Holds the striker at index 0 and the 19 pucks after it. While the local player's shot is
/// moving, every 20th physics step sends the opponent a snapshot of them, which Striker replays on
/// that side. It also stores the opponent's screen size.
/// </summary>
public class PuckManager : MonoBehaviour
{
	public GameObject[] pucks = new GameObject[20];
	int step;
	bool sizeAnswered;

	void FixedUpdate()
	{
		Striker striker = GameManager.Instance.striker;
		bool myTurn = (DataManager.Instance.RoomCreater && !GameManager.Instance.IsWhiteTurn) ||
			(!DataManager.Instance.RoomCreater && GameManager.Instance.IsWhiteTurn);
		// checkBool is set once GameManager has sent the snapshot count, so nothing follows it.
		if (!myTurn || !striker.isReleased || striker.checkBool)
		{
			step = 0;
			return;
		}
		if (step++ % 20 != 0)
			return;

		// Position, then velocity, for each entry, as Striker.showOpponentPucks reads them.
		Vector2[] snapshot = new Vector2[pucks.Length * 2];
		for (int i = 0; i < pucks.Length; i++)
		{
			snapshot[2 * i] = pucks[i].transform.position;
			snapshot[2 * i + 1] = pucks[i].GetComponent<Rigidbody2D>().velocity;
		}
		DataManager.Instance.PuckMoveCount++;
		RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
		SendOptions sendOptions = new SendOptions { Reliability = true };
		PhotonNetwork.RaiseEvent((byte)EventCodes.Final, snapshot, raiseEventOptions, sendOptions);
	}

	void OnEvent(EventData photonEvent)
	{
		if (photonEvent.Code == (byte)EventCodesMirror.ScreenWidth)
		{
			DataManager.Instance.OppPhoneWidth = (int)photonEvent.CustomData;
		}
		if (photonEvent.Code == (byte)EventCodesMirror.ScreenHeight)
		{
			DataManager.Instance.OppPhoneHeight = (int)photonEvent.CustomData;
			// Striker sends the size once on waking; if the opponent's board loaded first, that
			// size went out before this board listened, so this side answers with its own once.
			if (!sizeAnswered)
			{
				sizeAnswered = true;
				RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
				SendOptions sendOptions = new SendOptions { Reliability = true };
				PhotonNetwork.RaiseEvent((byte)EventCodesMirror.ScreenWidth, Screen.width, raiseEventOptions, sendOptions);
				PhotonNetwork.RaiseEvent((byte)EventCodesMirror.ScreenHeight, Screen.height, raiseEventOptions, sendOptions);
			}
		}
	}

	void OnEnable()
	{
		PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
	}
	void OnDisable()
	{
		PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
	}
}
