using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The knob on the bar under the board. Dragging it slides the striker along its baseline, as the
/// knob's x is the striker's x, and sends the position to the opponent, whose Striker mirrors it.
/// Striker enables it only on the local player's turn.
/// </summary>
public class BoardBarStriker : MonoBehaviour, IDragHandler
{
	public void OnDrag(PointerEventData eventData)
	{
		RectTransform knob = GetComponent<RectTransform>();
		RectTransform bar = transform.parent as RectTransform;
		// The knob stays inside the bar.
		float limit = (bar.rect.width - knob.rect.width) / 2;
		float x = Mathf.Clamp(bar.InverseTransformPoint(eventData.position).x, -limit, limit);
		knob.anchoredPosition = new Vector2(x, knob.anchoredPosition.y);
		GameManager.Instance.striker.BoardBarStrikerPos(knob.anchoredPosition);

		RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
		SendOptions sendOptions = new SendOptions { Reliability = true };
		PhotonNetwork.RaiseEvent((byte)EventCodes.BoardBarStriker, knob.anchoredPosition, raiseEventOptions, sendOptions);
	}

	/// <summary>
	/// Puts the knob back in the middle of the bar.
	/// </summary>
	public void ResetPosition()
	{
		RectTransform knob = GetComponent<RectTransform>();
		knob.anchoredPosition = new Vector2(0f, knob.anchoredPosition.y);
	}
}
