/*
 * Runs the striker in an online two-player board game. On the local player's turn, OnDrag turns
 * the pointer into a clamped pull vector, draws the aim and streams it over Photon, and OnEndDrag
 * launches the striker if the pull is long enough. On the other device, OnEvent mirrors the drag
 * state, bar position, aim and release. It also queues puck position snapshots, which
 * showOpponentPucks replays, rescaled to the local screen, once the announced count has arrived.
 * Pocket triggers, placement checks and collision sounds are handled locally, and OnEnable and
 * OnDisable attach the event handler only while the striker is active.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using ExitGames.Client.Photon;
using UnityEngine.UI;

/// <summary>
/// Codes are sent as bytes. Because isDrag is 1, the members after it take 2 through 6, and
/// timerstart stands apart at 8.
/// </summary>
enum EventCodes
{
	timerstart = 8,
	isDrag = 1,
	BoardBarStrikerPos,
	isOnDown,
	Release,
	BoardBarStriker,
	Final
}


public class Striker : MonoBehaviour, IDragHandler, IEndDragHandler, IOnEventCallback
{
	/// <summary>
	/// Set true when a shot is released, locally in OnEndDrag or through a received Release event.
	/// While true, drags, bar moves and mirrored bar positions no longer move the striker.
	/// </summary>
	public bool isReleased = false;
	public bool IsStrikerMoving = false;
	/// <summary>
	/// Baseline body values, applied by ResetPosition and restored by PoolCoroutine after the heavy
	/// pocket damping.
	/// </summary>
	public float mass = 10.0f;
	public float drag = 5.0f;
	public bool checkBool;
	public bool isDrag;
	public bool isPlacedOnValidPos = true;
	/// <summary>
	/// While true, Update glides the striker toward poolPosition. PoolCoroutine clears it 0.5
	/// seconds after a pocket trigger.
	/// </summary>
	private bool isPooled = false;

    //General
    public GameObject arrow;
	public GameObject line;
	public GameObject dotWhiteParent;
	public GameObject dotBlackParent;
	public GameObject effect;
	public GameObject poolPosition;
	public GameObject boardBarStriker;
	/// <summary>
	/// Vector from the pointer to the striker in parent-rect units, clamped to length 200. Its
	/// length, compared with StrikerCancelLimitation, decides whether releasing the drag shoots or
	/// cancels.
	/// </summary>
	public Vector2 pullCoordinates;
	Vector2 initialPosition;
	Vector2 positionBeforeRelease;
	Vector2 impactPosition;
	Vector2 strikeDistance;
	Vector2 lastPosition;
	Vector2 Arrow_InitialPos;
	Vector2 line_InitialPos;
	Vector2 line_InitialSizeDelta;
	/// <summary>
	/// Multiplier from pull length to launch velocity in OnEndDrag.
	/// </summary>
	public float speedStriker;
	public float StrikerCancelLimitation;
	/// <summary>
	/// Starts at 5 and counts down every frame while isReleased is true.
	/// ResetElapsedTimeSlowStriker puts it back to 5.
	/// </summary>
	float elapsedTimeSlowStriker;
	public CircleCollider2D cc;
	public RectTransform powerCircle;
	public RawImage image;

	//Components
	RectTransform rectTransform;
	Rigidbody2D rb;
	Animator Anim;
	AudioSource audioData;

	//Scripts
	public StrikerEffectController StrikerEffectControl;
	public RawImage myStriker;
	public Text DebugText;

	//MultiPlayer
	private ArrayList multiplayerDataArray = new ArrayList();
	private Vector2[] multiplayerStrikerData = new Vector2[2];

	/// <summary>
	/// Last aim received from the opponent, unpacked in OnEvent and drawn mirrored by
	/// Show_ReceivedStrikerArrow.
	/// </summary>
	public Vector2 Received_pullCoordinates;
	Vector2 Received_arrowPos;
	Vector2 Received_linePos;
	Vector2 Received_linesizeDelta;
	Vector3 Received_arrowEuler;
	Vector3 Received_lineEuler;
	Vector2 Received_powerCircle;
	public bool Received_isRelease;
	/// <summary>
	/// Number of snapshots the sender announced. Playback starts only when counterFixPositionMulti
	/// matches it.
	/// </summary>
	int Received_PuckMoveCount;
	/// <summary>
	/// Count of Final snapshots received since the last timerstart event.
	/// </summary>
	int counterFixPositionMulti = 0;
	public bool startPuckMove;
	bool canCount = false;
	/// <summary>
	/// Cycles 0 to 19 once canCount is set. A snapshot is applied only on the frame it equals 1, so
	/// playback advances one snapshot per 20 Update calls.
	/// </summary>
	public int fixedCounter = 0;
	/// <summary>
	/// Raised when the snapshot queue runs dry after playback.
	/// </summary>
	public bool TurnChange = false;
	public bool startStrikerMirrorMove = false;
	#region------------------------------- UNITY FUNCTIONS -------------------------------

	/// <summary>
	/// Announces this device's screen size to the other players, reliably, so their copy can
	/// rescale replayed puck positions. It then caches components and the starting layout of the
	/// striker, arrow and line, which InitializeStriker restores later. ResetPosition runs last
	/// because it reads rb, cc, image and initialPosition set above.
	/// </summary>
	void Awake()
	{
		RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers =ReceiverGroup.Others };
		SendOptions sendOptions = new SendOptions { Reliability =true };
		PhotonNetwork.RaiseEvent((byte)EventCodesMirror.ScreenWidth, Screen.width, raiseEventOptions, sendOptions);
		PhotonNetwork.RaiseEvent((byte)EventCodesMirror.ScreenHeight, Screen.height, raiseEventOptions, sendOptions);
		startPuckMove = false;
		isPlacedOnValidPos = true;
		isReleased = false;
		rectTransform = GetComponent<RectTransform>();
		pullCoordinates = new Vector2(0f, 0f);
		rb = GetComponent<Rigidbody2D>();
		Anim = transform.Find("StrikerImage").gameObject.GetComponent<Animator>();
		elapsedTimeSlowStriker = 5f;
		initialPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
		lastPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
		cc = GetComponent<CircleCollider2D>();
		image = transform.Find("StrikerImage").GetComponent<RawImage>();
		Arrow_InitialPos = transform.Find("arrow").GetComponent<RectTransform>().anchoredPosition;
		line_InitialPos = transform.Find("line").GetComponent<RectTransform>().anchoredPosition;
		line_InitialSizeDelta = transform.Find("line").GetComponent<RectTransform>().sizeDelta;
		canCount = false;
		multiplayerDataArray.Clear();
		ResetPosition();
		
	}

	void Update()
	{
		// The glow effect is hidden during a drag and shown on the local player's turn until the
		// shot is released.
		if (isDrag)
		{
            effect.SetActive(false);
			
		}
		else
		{
			// RoomCreater differing from IsWhiteTurn means it is the local player's turn: the
			// creator shoots on non-white turns and the joiner on white turns.
			if ((DataManager.Instance.RoomCreater && !GameManager.Instance.IsWhiteTurn) ||
				(!DataManager.Instance.RoomCreater && GameManager.Instance.IsWhiteTurn))
			{
				if (!isReleased)
				{
					effect.SetActive(true);
				}
			}
		}

		if (isReleased)
		{
			this.elapsedTimeSlowStriker -= Time.deltaTime;
		}

		if (poolPosition != null && isPooled)
		{
			if (rectTransform.transform.position != poolPosition.transform.position)
			{
				// Moves at most 5 world units per frame toward the pocket marker until the
				// positions coincide.
				rectTransform.transform.position = Vector3.MoveTowards(rectTransform.transform.position, poolPosition.transform.position, 5f);
			}
		}

		// Called every frame, but it does nothing unless startPuckMove is set.
		showOpponentPucks();
	}

	public void ResetElapsedTimeSlowStriker()
	{
		this.elapsedTimeSlowStriker = 5f;
	}
	#endregion

	/// <summary>
	/// Re-enables the effect, clears the drag flag and returns the arrow and line to the layout
	/// captured in Awake, with the power circle collapsed to zero size.
	/// </summary>
	private void InitializeStriker()
	{
        effect.SetActive(true);
		if (isDrag)
		{
			isDrag = false;
		}

		transform.Find("arrow").GetComponent<RectTransform>().anchoredPosition = Arrow_InitialPos;
		transform.Find("line").GetComponent<RectTransform>().anchoredPosition = line_InitialPos;
		transform.Find("line").GetComponent<RectTransform>().sizeDelta = line_InitialSizeDelta;
		powerCircle.sizeDelta = new Vector2(0f, 0f);
	}

	public void ResetPosition()
	{
		// The collider stays a trigger while the striker is being placed, so overlapping pucks
		// fire OnTriggerEnter2D and OnTriggerExit2D and update isPlaceable. A release switches it
		// to solid.
		cc.isTrigger = true;
        effect.SetActive(true);
        rb.velocity = new Vector2(0f, 0f);
		rb.drag =drag;
		rb.mass = mass;
		cc.enabled = true;
		var tempColor = image.color;
		tempColor.a = 1.0f;
		image.color = tempColor;

		// Plays the foul sound on every reset, including the first one from Awake, whenever sound
		// is permitted.
		if(DataManager.Instance.SoundPermission)
		{
			GameManager.Instance.GameplayAudio[(int)GameplayAudioList.FoulSoundEffect].Play();
		}
		
		// This test and the next are exact complements, so exactly one Set_StrikerBarPos call
		// runs.
		if ((DataManager.Instance.RoomCreater && !GameManager.Instance.IsWhiteTurn) ||
		(!DataManager.Instance.RoomCreater && GameManager.Instance.IsWhiteTurn))
		{
			Set_StrikerBarPos(true);
		}
		if ((DataManager.Instance.RoomCreater && GameManager.Instance.IsWhiteTurn) ||
		(!DataManager.Instance.RoomCreater &&!GameManager.Instance.IsWhiteTurn))
		{
			Set_StrikerBarPos(false);
		}
	}

	/// <summary>
	/// On the local turn, places the striker at y -345, enables the bar control at full opacity and
	/// shows the player's own striker texture. Otherwise it places it at y 345, disables the bar
	/// and dims it to alpha 100 of 255, and shows the opponent's texture. x always comes from the
	/// Awake position.
	/// </summary>
	private void Set_StrikerBarPos(bool myTurn)
	{
		if (myTurn)
		{
			rectTransform.anchoredPosition = new Vector2(initialPosition.x,-345);
			boardBarStriker.GetComponent<BoardBarStriker>().enabled = true;
			boardBarStriker.GetComponent<RawImage>().color = new Color32(255, 255, 255, 255);
			boardBarStriker.transform.parent.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
			myStriker.texture = DataManager.Instance.MyStriker;
		}
		else
		{
			rectTransform.anchoredPosition = new Vector2(initialPosition.x, 345);
			boardBarStriker.GetComponent<BoardBarStriker>().enabled = false;
			boardBarStriker.GetComponent<RawImage>().color = new Color32(255, 255, 255, 100);
			boardBarStriker.transform.parent.GetComponent<Image>().color = new Color32(255, 255, 255, 100);
			myStriker.texture = DataManager.Instance.oppStriker;
		}
		InitializeStriker();
	}

	/// <summary>
	/// Moves only horizontally and is ignored once the shot has been released.
	/// </summary>
	public void BoardBarStrikerPos(Vector2 pos)
	{
		if (!isReleased)
		{
			rectTransform.anchoredPosition = new Vector2(pos.x, rectTransform.anchoredPosition.y);
		}
	}



	#region------------------------------- EVENTS -------------------------------
	/// <summary>
	/// Dispatches on the event code with separate if checks, so every branch whose code matches
	/// runs.
	/// </summary>
	public void OnEvent(EventData photonEvent)
	{
		byte eventCode = photonEvent.Code;
		Debug.Log("  eventcode -----------  : " + eventCode);

		#region PuckIsDragging
		if (eventCode == (byte)EventCodes.isDrag)
		{
			isDrag = (bool)photonEvent.CustomData;
		}
		#endregion

		#region isOnup
		// OnEndDrag sends false under this code, so it clears the mirrored drag flag.
		if (eventCode == (byte)EventCodes.isOnDown)
		{
			isDrag = (bool)photonEvent.CustomData;
		}
		#endregion

		#region Release
		// Mirrors the release by making the collider solid, starting the striker sound and setting
		// isReleased. No velocity is applied here.
		if (eventCode == (byte)EventCodes.Release)
		{
			CheckStrikerMoving();
		}
		#endregion

		// Payload layout from OnDrag: elements 0 to 4 are the pull, arrow position, line position,
		// line size and power circle size. Element 5 is the line's Euler angles with z dropped by
		// the Vector2 conversion, and element 6 carries that z in its x.
		if (eventCode == (byte)EventCodesMirror.Aim)
		{
			Vector2[] aim = (Vector2[])photonEvent.CustomData;
			Received_pullCoordinates = aim[0];
			Received_arrowPos = aim[1];
			Received_linePos = aim[2];
			Received_linesizeDelta = aim[3];
			Received_powerCircle = aim[4];
			Received_lineEuler = new Vector3(aim[5].x, aim[5].y, aim[6].x);
			Show_ReceivedStrikerArrow();
		}

		#region BoardBarStriker
		if (eventCode == (byte)EventCodes.BoardBarStriker)
		{
			Vector2 currentStrikerPosition = (Vector2)photonEvent.CustomData;
			if (!isReleased)
			{
				// x is negated so the sender's horizontal position appears mirrored on this
				// device, which places its own striker at the opposite y.
				rectTransform.anchoredPosition = new Vector2(-currentStrikerPosition.x, rectTransform.anchoredPosition.y);
			}
		}
		#endregion

		#region MULTIPLAYER_PUCK_POSITION_RECEIVE
		if (eventCode == (byte)EventCodes.Final)
		{
			print("Sender Pucks Position DataReceived ----------------------------------");
			// Each snapshot is queued in arrival order, and the counter records how many are
			// waiting.
			multiplayerDataArray.Add((Vector2[])photonEvent.CustomData);
			counterFixPositionMulti++;
		}
		#endregion


		#region MULTIPLAYER_MOVING_PUCK
		if (eventCode == (byte)EventCodesMirror.PuckMoveCount)
		{
			Received_PuckMoveCount = (int)photonEvent.CustomData;
			// Starts playback only when every announced snapshot is here. For example, three Final
			// events followed by a count of 3 starts it, while a count of 4 leaves this branch
			// doing nothing.
			if (counterFixPositionMulti == Received_PuckMoveCount)
			{
				if(DataManager.Instance.SoundPermission)
				{
					GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Play();
				}
				Debug.LogError("OppResolution ==>  (" + DataManager.Instance.OppPhoneWidth + " ," + DataManager.Instance.OppPhoneHeight+" )");
				 startPuckMove = true;
                canCount = true;
			}
		}
		#endregion


		#region FIXED_COUNTER
		// Resets the received-snapshot count so the next turn's announcement is compared from
		// zero.
		if (eventCode == (byte)EventCodes.timerstart)
		{
			counterFixPositionMulti = 0;
		}
		#endregion
	}


    /// <summary>
    /// Replays the opponent's shot once their screen size is known. Every frame it hides the aim
    /// visuals. When fixedCounter is 1 it takes the oldest snapshot and writes each puck's position
    /// and velocity. When the queue is empty it stops the strike sound, ends playback and raises
    /// TurnChange.
    /// </summary>
    void showOpponentPucks()
	{
        if (startPuckMove)
        {
            if (DataManager.Instance.OppPhoneWidth != 0 && DataManager.Instance.OppPhoneHeight != 0)
            {
                GameManager.Instance.RedPuck.transform.GetChild(0).gameObject.SetActive(false);
                arrow.SetActive(false);
                line.SetActive(false);
                dotWhiteParent.SetActive(false);
                dotBlackParent.SetActive(false);
                powerCircle.sizeDelta = new Vector2(0f, 0f);
                if (fixedCounter == 1)
				{
					if (multiplayerDataArray.Count > 0)
					{
						Vector2[] receivedPositionArray = (Vector2[])multiplayerDataArray[0];
						multiplayerDataArray.RemoveAt(0);
						PuckManager pm = GameObject.Find("PuckManager").GetComponent<PuckManager>();
						// A snapshot holds pairs of position and velocity for each puck, so pair n
						// goes to pm.pucks[n]. An odd trailing element is skipped, and an empty
						// array changes nothing.
						for (int index = 0; index <= receivedPositionArray.Length - 2; index = index + 2)
						{
							// Positions are applied only when RoomCreater equals isWhiteTurn.
							if ((DataManager.Instance.RoomCreater && GameManager.Instance.isWhiteTurn) || (!DataManager.Instance.RoomCreater && !GameManager.Instance.isWhiteTurn))
							{
								float oppScreenWidth = DataManager.Instance.OppPhoneWidth;
								float oppScreenHeight = DataManager.Instance.OppPhoneHeight;
								float screenWidth = Screen.width;
								float screenHeight = Screen.height;
								// Let k = screenWidth / oppScreenWidth. The formula simplifies to
								// x' = screenWidth - k·x and y' = (screenHeight +
								// k·oppScreenHeight)/2 - k·y, which flips both axes and centres
								// the opponent's scaled height vertically. For a 1080×1920 sender
								// and a 720×1600 receiver, k = 2/3 and y' = 1440 - 2y/3, so x =
								// 270 maps to 540.
								pm.pucks[index / 2].transform.position = new Vector2(-(receivedPositionArray[index].x * screenWidth) / oppScreenWidth + screenWidth, -(receivedPositionArray[index].y * screenHeight) / oppScreenHeight * screenWidth / oppScreenWidth * oppScreenHeight / screenHeight + (screenHeight + screenWidth / oppScreenWidth * oppScreenHeight) / 2);
								// Velocity is flipped to match the mirrored positions and scaled
								// by the same width ratio k.
								pm.pucks[index / 2].GetComponent<Rigidbody2D>().velocity = -receivedPositionArray[index + 1] * screenWidth / oppScreenWidth;
							}
						}
					}
					else
                    {
                        GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Stop();
						multiplayerDataArray.Clear();
						startPuckMove = false;
						TurnChange = true;

                    }
                }
				// Counting begins only after a PuckMoveCount match sets canCount.
				if (canCount) 
				{
					fixedCounter++;
                   
				}
                // Wrapping 20 back to 0 means the next frame sees 0, the frame after sees 1, and
                // so consumes the next snapshot.
                if (fixedCounter > 19)
                {
                    fixedCounter = 0;
                }
            }
        }
	}

	/// <summary>
	/// The isReleased guard makes a repeated Release event do nothing.
	/// </summary>
	void CheckStrikerMoving()
	{
		if (!isReleased)
		{
			effect.SetActive(false);
			cc.isTrigger = false;
			audioData = GetComponent<AudioSource>();
			audioData.Play(0);
			IsStrikerMoving = true;
            isReleased = true;
        }
	}

	#endregion

	/// <summary>
	/// Draws the opponent's aim mirrored. Arrow and line positions are negated on both axes, and
	/// the arrow is flipped 180 degrees about y. Its z angle is atan(-py/px), with 180 added when
	/// px &gt; 0. For example, pull (-100, 100) gives atan(1) = 45 degrees with no extra 180.
	/// </summary>
	private void Show_ReceivedStrikerArrow()
	{
		if (isPlacedOnValidPos)
		{
			arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(-Received_arrowPos.x, -Received_arrowPos.y);
			line.GetComponent<RectTransform>().anchoredPosition = new Vector2(-Received_linePos.x, -Received_linePos.y);
			line.GetComponent<RectTransform>().sizeDelta = Received_linesizeDelta;
			float reverse_Received_arrowAngle = 0f;
			if (Received_pullCoordinates.x > 0)
			{
				reverse_Received_arrowAngle = 180f;
			}

			powerCircle.sizeDelta = Received_powerCircle;
			// The pull magnitude cancels inside the atan, so only the ratio of y to x sets the
			// angle.
			arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 180f, Mathf.Atan(-Received_pullCoordinates.y / Received_pullCoordinates.magnitude / (Received_pullCoordinates.x / Received_pullCoordinates.magnitude)) * 180 / Mathf.PI + reverse_Received_arrowAngle);
			line.GetComponent<RectTransform>().eulerAngles = new Vector3(Received_lineEuler.x, -Received_lineEuler.y, Received_lineEuler.z);
			// Uses the same length threshold as OnDrag, so both screens show or hide the aim
			// visuals together.
			if (Received_pullCoordinates.magnitude >= StrikerCancelLimitation)
			{
				powerCircle.gameObject.SetActive(true);
				arrow.SetActive(true);
				line.SetActive(true);
				dotWhiteParent.SetActive(true);
				dotBlackParent.SetActive(true);
				effect.SetActive(true);
			}
			else
			{
				powerCircle.gameObject.SetActive(false);
				arrow.SetActive(false);
				line.SetActive(false);
				dotWhiteParent.SetActive(false);
				dotBlackParent.SetActive(false);
                effect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// While the striker or a replay is moving and speed is under 500, adds 0.12 drag each physics
	/// step so the motion dies out. It also fades the strike sound by 0.02 per step and stops it
	/// once the volume goes below zero, about 50 steps from full volume.
	/// </summary>
	void FixedUpdate()
	{
		if (IsStrikerMoving || startPuckMove)
		{
			if (rb.velocity.Equals(Vector3.zero))
			{
				IsStrikerMoving = false;
			}
			else
			{
				if (rb.velocity.magnitude < 500f)
				{
					rb.drag = rb.drag + 0.12f;
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume -= 0.02f;
                        if (GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume < 0)
                        {
                            GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Stop();

                        }
                    }
					
				}

			}

		}
	}

	/// <summary>
	/// Runs only on the local turn with the striker on a valid spot. It sends the drag flag on
	/// every drag event and resets DataManager's PuckMoveCount.
	/// </summary>
	public void OnDrag(PointerEventData eventData)//This is Where We Pull
	{
		if (isPlacedOnValidPos && (!DataManager.Instance.RoomCreater&&GameManager.Instance.IsWhiteTurn||DataManager.Instance.RoomCreater&&!GameManager.Instance.IsWhiteTurn))
		{
			isDrag = true;
			
			DataManager.Instance.PuckMoveCount = 0;
			checkBool = false;
			//sending event to server from onDrag
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
			SendOptions sendOptions = new SendOptions { Reliability = true };
			PhotonNetwork.RaiseEvent((byte)EventCodes.isDrag, isDrag, raiseEventOptions, sendOptions);
			if (!isReleased)
			{
				var rt = rectTransform.parent as RectTransform;

				if (!rt)
					rt = rectTransform;
				// Converts the pointer from screen pixels to the parent rect's local units,
				// measured from its centre. The parent is used because the striker's
				// anchoredPosition lives in that space.
				var localRatio = new Vector2(rt.rect.width / Screen.width, rt.rect.height / Screen.height);
				var mousePos = new Vector2(eventData.position.x * localRatio.x - rt.rect.width / 2, eventData.position.y * localRatio.y - rt.rect.height / 2);
				// Pull points from the pointer to the striker, which is the direction of the shot.
				// For example, striker (0, -345) and pointer (30, -505) give pull (-30, 160) with
				// length about 162.8, which is under the 200 clamp.
				float pullCoordinatesX = rectTransform.anchoredPosition.x - mousePos.x;
				float pullCoordinatesY = rectTransform.anchoredPosition.y - mousePos.y;
				pullCoordinates = new Vector2(pullCoordinatesX, pullCoordinatesY);
				pullCoordinates = Vector2.ClampMagnitude(pullCoordinates, 200f);
				// The arrow sits at 1.2 × pull and the line's centre at 0.7 × pull, with the line
				// as long as the pull. In the example that puts them at (-36, 192) and (-21, 112).
				// The power circle diameter becomes 2.5 × length, about 407.
				arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x+pullCoordinates.x/5, pullCoordinates.y+pullCoordinates.y/5);
				line.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x / 2 + pullCoordinates.x / 5, pullCoordinates.y / 2 + pullCoordinates.y / 5);
				line.GetComponent<RectTransform>().sizeDelta = new Vector2(pullCoordinates.magnitude, this.line.GetComponent<RectTransform>().sizeDelta.y);
				float reverseArrowAngle = 0f;
				if (pullCoordinates.x > 0)
				{
					reverseArrowAngle = 180f;
				}
				powerCircle.sizeDelta = new Vector2(pullCoordinates.magnitude * 2.5f, pullCoordinates.magnitude * 2.5f);


				arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, Mathf.Atan(pullCoordinates.y / pullCoordinates.magnitude / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + reverseArrowAngle);
				line.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, (Mathf.Atan(pullCoordinates.y / pullCoordinates.magnitude / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + reverseArrowAngle));
				Vector3 lineEuler = line.GetComponent<RectTransform>().eulerAngles;
				// The full aim is sent reliably on every drag event. The z angle travels
				// separately in element 6 because the Vector3-to-Vector2 conversion drops it.
				PhotonNetwork.RaiseEvent((byte)EventCodesMirror.Aim, new Vector2[] { pullCoordinates, arrow.GetComponent<RectTransform>().anchoredPosition, line.GetComponent<RectTransform>().anchoredPosition,
					line.GetComponent<RectTransform>().sizeDelta, powerCircle.sizeDelta, lineEuler, new Vector2(lineEuler.z, 0f) }, raiseEventOptions, sendOptions);
				if (pullCoordinates.magnitude >= StrikerCancelLimitation)
				{
					powerCircle.gameObject.SetActive(true);
					arrow.SetActive(true);
					line.SetActive(true);
					dotWhiteParent.SetActive(true);
					dotBlackParent.SetActive(true);
					effect.SetActive(true);
				}
				else
				{
					powerCircle.gameObject.SetActive(false);
					arrow.SetActive(false);
					line.SetActive(false);
					dotWhiteParent.SetActive(false);
					dotBlackParent.SetActive(false);
                    effect.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Sends the end of the drag and hides the power circle. If the pull reaches
	/// StrikerCancelLimitation and no shot is out yet, it tells the opponent to release, makes the
	/// collider solid and launches. A shorter pull cancels and just re-shows the effect.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		if (isPlacedOnValidPos && (!DataManager.Instance.RoomCreater && GameManager.Instance.IsWhiteTurn || DataManager.Instance.RoomCreater && !GameManager.Instance.IsWhiteTurn))
		{

			if(DataManager.Instance.SoundPermission && pullCoordinates.magnitude >= StrikerCancelLimitation)
			{
				GameManager.Instance.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Play();
			}

			//sending event to server 
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
			SendOptions sendOptions = new SendOptions { Reliability = true };
			isDrag = false;
			PhotonNetwork.RaiseEvent((byte)EventCodes.isOnDown, isDrag, raiseEventOptions, sendOptions);
			powerCircle.gameObject.SetActive(false);
			if (pullCoordinates.magnitude >= StrikerCancelLimitation)
			{
				if (!isReleased)
				{
					//sending event Release to owner 
					PhotonNetwork.RaiseEvent((byte)EventCodes.Release, null, raiseEventOptions, sendOptions);
					cc.isTrigger = false;
					audioData = GetComponent<AudioSource>();
					audioData.Play(0);
					positionBeforeRelease = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
					// Launch velocity is pull × speedStriker, scaled by the world scale so UI
					// units turn into physics speed. For example, speedStriker 5 at scale 0.5
					// turns pull (-30, 160) into (-75, 400).
					rb.velocity = new Vector2(pullCoordinates.x * speedStriker, pullCoordinates.y * speedStriker) * transform.lossyScale.x;
					IsStrikerMoving = true;
					isReleased = true;
					GameManager.Instance.RedPuck.transform.GetChild(0).gameObject.SetActive(false);
					arrow.SetActive(false);
					line.SetActive(false);
					dotWhiteParent.SetActive(false);
					dotBlackParent.SetActive(false);
                }
			}
			else
			{
                effect.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Side triggers raise drag to 30 and set mass to 5. Any trigger tagged with the pool_ prefix
	/// sets StrikerCheck. Each of the four pocket tags disables the collider, damps the body
	/// heavily, sets the matching foul marker as the glide target, plays the hide animation, shows
	/// the foul screen and starts PoolCoroutine.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.tag == "left_trigger" || col.gameObject.tag == "right_trigger")
		{
			rb.drag = 30f;
			rb.mass = 5f;
		}
		if (col.gameObject.tag.StartsWith("pool_"))
			GameManager.Instance.StrikerCheck = true;

		switch (col.gameObject.tag)
		{
			case "pool_left":
				Debug.Log("Striker pool_left");
				cc.enabled = false;
				rb.drag = 100f;
				rb.mass = 20f;
				poolPosition = GameObject.Find("foul_top_left");
				isPooled = true;
				Anim.SetTrigger("Hide");
				GameManager.Instance.foulScreen.SetActive(true);
				GameManager.Instance.DelayFoulMessage();
				StartCoroutine(PoolCoroutine());
				break;

			case "pool_right":
				Debug.Log("Striker pool_right");
				cc.enabled = false;
				rb.drag = 100f;
				rb.mass = 20f;
				poolPosition = GameObject.Find("foul_top_right");
				isPooled = true;
				Anim.SetTrigger("Hide");
				GameManager.Instance.foulScreen.SetActive(true);
				GameManager.Instance.DelayFoulMessage();
				StartCoroutine(PoolCoroutine());
				break;

			case "pool_bottom_left":
				Debug.Log("Striker pool_bottom_left");
				cc.enabled = false;
				rb.drag = 100f;
				rb.mass = 20f;
				poolPosition = GameObject.Find("foul_bottom_left");
				isPooled = true;
				Anim.SetTrigger("Hide");
				GameManager.Instance.foulScreen.SetActive(true);
				GameManager.Instance.DelayFoulMessage();
				StartCoroutine(PoolCoroutine());
				break;

			case "pool_bottom_right":
				Debug.Log("Striker pool_bottom_right");
				cc.enabled = false;
				rb.drag = 100f;
				rb.mass = 20f;
				poolPosition = GameObject.Find("foul_bottom_right");
				isPooled = true;
				Anim.SetTrigger("Hide");
				GameManager.Instance.foulScreen.SetActive(true);
				GameManager.Instance.DelayFoulMessage();
				StartCoroutine(PoolCoroutine());
				break;
		}
		// While the collider is a trigger during placement, touching a puck marks the spot as not
		// placeable, and leaving one marks it placeable again.
		if(col.tag =="puck")
		{
			StrikerEffectControl.isPlaceable = false;
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "puck")
		{
			StrikerEffectControl.isPlaceable = true;
		}
	}

	/// <summary>
	/// Fires only for solid contacts, which happen after a release has turned the trigger off, and
	/// plays the puck or wall sound.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.tag == "puck")
		{
            if (DataManager.Instance.SoundPermission)
            {
                GameManager.Instance.GameplayAudio[(int)GameplayAudioList.PuckCoilisionSoundEffect].Play();
            }
			
		}
		if (collision.gameObject.tag == "wall")
		{
			if(DataManager.Instance.SoundPermission)
			{
				GameManager.Instance.GameplayAudio[(int)GameplayAudioList.WallCoilisionSoundEffect].Play();
			}
			
		}
	}

	/// <summary>
	/// After 0.5 seconds, restores the baseline drag and mass and ends the glide. The collider
	/// stays disabled until ResetPosition turns it back on.
	/// </summary>
	public IEnumerator PoolCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		rb.drag = drag;
		rb.mass = mass;
		isPooled = false;
	}

	#region------------------------ Network Event Functions ------------------------
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps one handler attached while the object
	/// is active and none while it is disabled.
	/// </summary>
	public void OnEnable()
	{
		PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
	}
	public void OnDisable()
	{
		PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
	}
	#endregion
}
