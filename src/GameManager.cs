/*
 * Runs a two-player networked game of pucks, a striker and a red puck. It tracks whose turn it is,
 * the scores, fouls and the red-puck cover state, and it runs a 20-second turn timer. Each physics
 * step checks whether a strike has ended, meaning the striker was released and all motion stopped.
 * NewTurn then turns the pocket flags into fouls, repeat turns, respawns or a win screen before it
 * flips IsWhiteTurn. Photon events carry turn endings and timeouts between the clients. After a
 * reconnect they also carry the master's puck positions, active states, scores and turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using SocketIO;


/// <summary>
/// Sides are fixed per client: the room creator plays black and the joining client plays white.
/// That is why so many conditions pair RoomCreater with isWhiteTurn to tell the local player's turn
/// from the opponent's.
/// </summary>
public class GameManager : Singelton<GameManager>, IOnEventCallback
{
    /// <summary>
    /// Backing field for IsWhiteTurn. Writing this field directly, rather than through the
    /// property, does not raise onRoundEnd.
    /// </summary>
    public bool isWhiteTurn;
    /// <summary>
    /// Puck counts per colour. NewTurn compares them with 9 to end the game, and
    /// RedPuck_YellowEffect compares them with 8. NewTurn lowers them when a ninth puck is pocketed
    /// while the red is still on the board.
    /// </summary>
    public int scoreBlack;
    public int scoreWhite;
    public Text scoreBlackText;
    public Text scoreWhiteText;
    /// <summary>
    /// Fill images for the turn timer. Update_Timer fills the mover's image as turnChangeTimer /
    /// 20, and HighlightAvatar shows only the image for the side to move.
    /// </summary>
    public GameObject myTimer;
    public GameObject oppTimer;

    public Striker striker;
    public BoardBarStriker boardBarStriker;
    public GameObject pucks;
    public GameObject puckBlack;
    public GameObject puckWhite;


    float stopElapsedTime;

    /// <summary>
    /// ShouldRepeatTurn reads and clears this flag; when it is set without a foul, the same side
    /// keeps the turn.
    /// </summary>
    public bool hasScored;
    /// <summary>
    /// Set by NewTurn for fouls. While it is true, ShouldRepeatTurn passes the turn even if
    /// hasScored is also set.
    /// </summary>
    public bool hasFouled;


    public GameObject StartStrikerMsg;
    public GameObject StartCoverMsg;

    public GameObject Background;
    public GameObject virBackground;
    public GameObject bg_board;

    /// <summary>
    /// Seconds the mover has spent without releasing the striker. It returns to zero on release, on
    /// timeout at 20 and on reconnect.
    /// </summary>
    float turnChangeTimer;
    /// <summary>
    /// Raised with the new value each time the IsWhiteTurn setter runs, even when the value does
    /// not change.
    /// </summary>
    public static Action<bool> onRoundEnd;
    BoardManagerAI board;
    public GameObject winnerScreen;
    public GameObject foulScreen;

    /// <summary>
    /// Clips are addressed by index: 11 for a covered red, 12 for a red respawn, 14 for a
    /// reward-puck respawn, 17 for a local win and 18 for a local loss, plus the GameplayAudioList
    /// entry that NewTurn uses.
    /// </summary>
    public AudioSource[] GameplayAudio = new AudioSource[20];

    /// <summary>
    /// Pocket flags that NewTurn reads and clears at the end of each strike. RedPuckCover is the
    /// exception: it outlives one NewTurn after the red is pocketed alone, until the next NewTurn
    /// decides whether the red was covered.
    /// </summary>
    public bool WhitePuckCheck;
    public bool BlackPuckCheck;
    public bool StrikerCheck;
    public bool RedPuckCheck;
    public bool RedPuckCover;
    /// <summary>
    /// Seconds left for a disconnected opponent to return. Only the master counts it down, and the
    /// join event resets it to 60.
    /// </summary>
    public float reconnectTimer = 60f;

    public Text myNameText;
    public Text oppNameText;
    public bool startStrikerMirrorMove;
    public int TotalCoins;
    public Text GameRoomID;

    public SocketIOComponent socketIO;

    /// <summary>
    /// Set from event 10 when the other client's turn timer expired. FixedUpdate acts on it only
    /// during the opponent's turn.
    /// </summary>
    bool Receive_TimeOut;
    float height;

    public Transform ChatTextObj_You;
    public Transform ChatTextObj_Opp;
    public RawImage MyAvatarImage;
    public RawImage OppAvatarImage;
    public RawImage MyStikerImg;
    public bool TimeOutCheck;
    /// <summary>
    /// Red-puck indicators. Because the creator plays black, Image1 is the local player's indicator
    /// and Image2 the opponent's on both clients. Child 1 of each is toggled by the covered-message
    /// methods.
    /// </summary>
    public GameObject RedPuck_Image1;
    public GameObject RedPuck_Image2;
    public GameObject RedPuck;
    public Text DebugText;
    /// <summary>
    /// Set by event 26 so that the leave event which follows is not treated as a disconnect.
    /// </summary>
    public bool OppLeaveRoomCheck;
    public bool isConnected;
    public bool isPlayerDisconnected;
    public bool isReEnterRoom;
    /// <summary>
    /// Latches DecideAndDisplay_Winner so that a second call does nothing.
    /// </summary>
    bool winnerDecided;
    public bool soundCheck;
    public PuckManager PM;

    /// <summary>
    /// Snapshot buffers for the reconnect sync. Entry i - 1 holds PM.pucks[i], so PM.pucks may hold
    /// at most 20 entries, and entry 0 is never sent.
    /// </summary>
    Vector2[] send_pucks_pos = new Vector2[19];
    Vector2[] receive_pucks_pos = new Vector2[19];
    bool[] send_pucks_status = new bool[19];
    bool[] receive_pucks_status = new bool[19];
    int[] send_pucks_countInfo = new int[2];
    int[] receive_pucks_countInfo = new int[2];

    public bool isMovingPucks;

    /// <summary>
    /// The setter always invokes onRoundEnd after storing the value, so listeners hear every
    /// assignment, including a repeat of the same side.
    /// </summary>
    public bool IsWhiteTurn
    {
        get
        {
            return isWhiteTurn;
        }
        set
        {
            isWhiteTurn = value;
            if (onRoundEnd != null)
            {
                onRoundEnd(isWhiteTurn);
            }
        }
    }

    /// <summary>
    /// Clears the pocket flags before the first turn and schedules the intro messages. The striker
    /// message shows from 0 to 4 seconds and the cover message from 2 to 4 seconds.
    /// </summary>
    private void Awake()
    {
        WhitePuckCheck = false;
        BlackPuckCheck = false;
        StrikerCheck = false;
        RedPuckCheck = false;
        RedPuckCover = false;
        MyStikerImg.texture = DataManager.Instance.MyStriker;
        MyAvatarImage.texture = DataManager.Instance.MyAvatar;
        // Invoke looks methods up by their string name, so renaming any Invoke target in this
        // class breaks the call without a compile error.
        Invoke("AppearStrikerMsg", 0f);
        Invoke("DisappearStrikerMsg", 4f);

        Invoke("AppearPuckMsg", 2f);
        Invoke("DisappearPuckMsg", 4f);
    }

    /// <summary>
    /// Resets the coin results, sizes both backgrounds for a 1080-wide layout and subscribes
    /// OnEvent. OnDisable removes the same handler, so enables and disables must stay paired to
    /// avoid double delivery.
    /// </summary>
    public void OnEnable()
    {
        DataManager.Instance.LeftCoins = 0;
        DataManager.Instance.RightCoins = 0;
        // Screen sizes are ints, so this is integer math. For example, a 720 x 1600 screen gives
        // 1600 * 1080 / 720 = 2400, the height that keeps the screen's aspect ratio at width 1080.
        height = Screen.height * 1080 / Screen.width;
        Background.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, height);
        virBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, height);
        myNameText.text = DataManager.Instance.UserName;
        oppNameText.text = DataManager.Instance.OpponentName;
        PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
    }
    /// <summary>
    /// Finds the SocketIO object and mirrors the view for the joining client. It then reports
    /// UPDATE_INFO to the server, clears the game-over flags, applies the sound setting and gives
    /// the first turn to black.
    /// </summary>
    void Start()
    {
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();

        // For the joining client, the two score labels swap places and the board art turns 180
        // degrees. That is why Reposition_ReceivedPucks mirrors the positions it receives.
        if (!DataManager.Instance.RoomCreater)
        {
            Vector3 temp;
            temp = scoreBlackText.transform.position;
            scoreBlackText.transform.position = scoreWhiteText.transform.position;
            scoreWhiteText.transform.position = temp;
            bg_board.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(0, 0, 180f);
        }

        GameRoomID.text = DataManager.Instance.GameRoomID;

        // No callback is passed, so the server's reply to UPDATE_INFO is not handled here.
        var request = new Dictionary<string, string>();
        request.Add("phone", DataManager.Instance.PhoneNumber);
        request.Add("roomName", DataManager.Instance.roomName);
        request.Add("TAG", "UPDATE_INFO");
        JSONObject data = new JSONObject(request);
        APIManager.getInstance.startRequest(data, null);
        DataManager.Instance.GameOver = false;
        DataManager.Instance.iWin = false;
        DataManager.Instance.oppWin = false;
        winnerScreen.SetActive(false);
        // Needs a child named CoverMsg with an AudioSource under both red indicators, and an
        // AudioSource on every chat child. A missing one makes Find or GetComponent return null,
        // and this loop throws.
        if (DataManager.Instance.SoundPermission)
        {
            RedPuck_Image1.transform.Find("CoverMsg").GetComponent<AudioSource>().enabled = true;
            RedPuck_Image2.transform.Find("CoverMsg").GetComponent<AudioSource>().enabled = true;
            for (int i = 0; i < ChatTextObj_You.childCount; i++)
            {
                ChatTextObj_You.GetChild(i).GetComponent<AudioSource>().enabled = true;
            }
            for (int i = 0; i < ChatTextObj_Opp.childCount; i++)
            {
                ChatTextObj_Opp.GetChild(i).GetComponent<AudioSource>().enabled = true;
            }
        }
        else
        {
            RedPuck_Image1.transform.Find("CoverMsg").GetComponent<AudioSource>().enabled = false;
            RedPuck_Image2.transform.Find("CoverMsg").GetComponent<AudioSource>().enabled = false;
            for (int i = 0; i < ChatTextObj_You.childCount; i++)
            {
                ChatTextObj_You.GetChild(i).GetComponent<AudioSource>().enabled = false;
            }
            for (int i = 0; i < ChatTextObj_Opp.childCount; i++)
            {
                ChatTextObj_Opp.GetChild(i).GetComponent<AudioSource>().enabled = false;
            }
        }
        // Black, the creator's side, moves first. The setter fires onRoundEnd before
        // HighlightAvatar shows the matching timer.
        IsWhiteTurn = false;
        HighlightAvatar();
        // SpawnRewardPuck and SpawnRedPuck read board.allPucks, so they depend on this lookup
        // having run.
        board = GameObject.Find("Board").GetComponent<BoardManagerAI>();
    }
    /// <summary>
    /// Each code is tested by its own if, so an event runs only the block for its code. Codes 9 and
    /// 10 are raised by this class on the other client. 254 and 255 are Photon's leave and join
    /// events. 22 to 25 form the master's reconnect snapshot.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        byte eventCode = photonEvent.Code;
        if (eventCode == 10)//TimeOutCheck
        {
            Receive_TimeOut = (bool)photonEvent.CustomData;
        }
        if (eventCode == 9) //SendNewTurn
        {
            NewTurn();
        }
        // The opponent left the room. If event 26 came first, its flag is consumed here and the
        // game has already ended. Otherwise the disconnect panel opens, and the reconnect
        // countdown starts on the master.
        if (eventCode == 254)
        {
            DebugText.text = "DisConnected .... ";
            if (OppLeaveRoomCheck)
            {
                OppLeaveRoomCheck = false;
                return;
            }
            isPlayerDisconnected = true;
            PhotonConnect.Instance.DisconnectPanel.SetActive(true);
        }
        // On the master, the opponent has joined again. The turn state is reset, a pocketed or
        // pending red goes back to the centre spot, and the whole board is sent before both sides
        // start a fresh turn.
        if (PhotonNetwork.IsMasterClient && eventCode == 255)
        {
            DebugText.text = "Connected .... ";
            reconnectTimer = 60;
            isPlayerDisconnected = false;
            PhotonConnect.Instance.DisconnectPanel.SetActive(false);
            RaiseEventOptions reliable_sender = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
            SendOptions sendOptions = new SendOptions { Reliability = true };
            TimeOutCheck = false;
            Receive_TimeOut = false;
            hasScored = false;
            WhitePuckCheck = false;
            BlackPuckCheck = false;
            isConnected = true;
            // A red that was pocketed or awaiting cover is restored with the same mass and drag
            // that ReActive_pucks_status applies, so the red matches on both boards after the
            // sync.
            if (RedPuckCover || RedPuckCheck)
            {
                RedPuckCheck = false;
                RedPuckCover = false;
                RedPuck.GetComponent<RectTransform>().anchoredPosition = new Vector2(8, -28);
                RedPuck.GetComponent<CircleCollider2D>().enabled = true;
                RedPuck.GetComponent<Rigidbody2D>().mass = 9f;
                RedPuck.GetComponent<Rigidbody2D>().drag = 2.5f;
                RedPuck.GetComponent<Animator>().enabled = false;
                RedPuck.SetActive(true);
                RedPuck_Image1.SetActive(false);
                RedPuck_Image2.SetActive(false);
            }
            // Reliable events on one channel arrive in send order. The receiver therefore lays out
            // the pucks, their active states and the scores before event 23 runs its NewTurn.
            Get_all_puckPos_my();
            Get_all_puckStatue_Master();
            PhotonNetwork.RaiseEvent(22, send_pucks_pos, reliable_sender, sendOptions);
            PhotonNetwork.RaiseEvent(24, send_pucks_status, reliable_sender, sendOptions);
            int[] countInfo = new int[2];
            countInfo[0] = scoreBlack;
            countInfo[1] = scoreWhite;
            PhotonNetwork.RaiseEvent(25, countInfo, reliable_sender, sendOptions);
            bool[] turnInfo = new bool[2];
            turnInfo[0] = IsWhiteTurn;
            turnInfo[1] = StrikerCheck;
            PhotonNetwork.RaiseEvent(23, turnInfo, reliable_sender, sendOptions);
            StrikerCheck = false;
            // Both timer images are emptied here and in the event 23 handler, so the new turn
            // starts from a zero fill on both clients.
            turnChangeTimer = 0f;
            myTimer.GetComponent<Image>().fillAmount = 0;
            oppTimer.GetComponent<Image>().fillAmount = 0;
            // The receiver also calls NewTurn on event 23, so both clients advance from the turn
            // value sent in turnInfo.
            NewTurn();
        }
        // Positions arrive in the master's screen space and are converted to this screen before
        // the reconnect panel closes.
        if (eventCode == 22)  // Master sends his all pucks positions
        {
            receive_pucks_pos = (Vector2[])photonEvent.CustomData;
            Reposition_ReceivedPucks();
            PhotonConnect.Instance.ReconnectPanel.SetActive(false);

        }
        if (eventCode == 24 && !PhotonNetwork.IsMasterClient)  //Master sends his all pucks Status
        {
            receive_pucks_status = (bool[])photonEvent.CustomData;
            ReActive_pucks_status();

        }
        // StrikerCheck is taken from the message but cleared a few lines later, so only the turn
        // value carries over. The other resets match what the master did before it sent the event.
        if (!PhotonNetwork.IsMasterClient && eventCode == 23)   // From Master
        {
            isConnected = true;
            bool[] turnInfo = (bool[])photonEvent.CustomData;
            IsWhiteTurn = turnInfo[0];
            StrikerCheck = turnInfo[1];
            TimeOutCheck = false;
            Receive_TimeOut = false;
            StrikerCheck = false;
            RedPuckCheck = false;
            RedPuckCover = false;
            WhitePuckCheck = false;
            BlackPuckCheck = false;
            hasScored = false;
            // With the red back on the board, both red indicators are hidden.
            if (RedPuck.activeSelf)
            {
                RedPuck_Image1.SetActive(false);
                RedPuck_Image2.SetActive(false);
            }
            turnChangeTimer = 0f;
            myTimer.GetComponent<Image>().fillAmount = 0;
            oppTimer.GetComponent<Image>().fillAmount = 0;
            NewTurn();
        }

        // Scores come straight from the master, so any local count on this client is replaced.
        if (eventCode == 25 && !PhotonNetwork.IsMasterClient)  //countInfo
        {
            int[] countInfo = (int[])photonEvent.CustomData;
            scoreBlack = countInfo[0];
            scoreWhite = countInfo[1];
            UpdateScores();

        }
        // The opponent left on purpose, so the local player wins at once. OppLeaveRoomCheck then
        // quiets the leave event that follows.
        if (eventCode == 26) //leave room
        {
            OppLeaveRoomCheck = true;
            DecideAndDisplay_Winner();

        }
      
    }
    void Delay_PhotonSendEvent()
    {
        RaiseEventOptions reliable_sender = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };
    }
    /// <summary>
    /// Maps the master's world positions onto this screen with one scale, s = W / x, taken from the
    /// two widths. It mirrors both axes about the centre, matching the board turned 180 degrees.
    /// The y term simplifies to (H + y * s) / 2 - py * s. Example: master 1080 x 2400, this screen
    /// 1080 x 1920, s = 1. A puck at (200, 1200) lands at (880, 960), the centre height here.
    /// OppPhoneWidth and OppPhoneHeight must be nonzero.
    /// </summary>
    void Reposition_ReceivedPucks()
    {
        float x = DataManager.Instance.OppPhoneWidth;
        float y = DataManager.Instance.OppPhoneHeight;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        for (int i = 1; i < PM.pucks.Length; i++)
        {
            PM.pucks[i].transform.position = new Vector2(-(receive_pucks_pos[i - 1].x * screenWidth/x) + screenWidth,
                -(receive_pucks_pos[i - 1].y * screenHeight / y) * screenWidth / x * y / screenHeight + (screenHeight + screenWidth / x*y )/2);
        }
    }
    /// <summary>
    /// Entry i - 1 of the received states drives PM.pucks[i]. A puck active on the master gets its
    /// collider on, animator off, mass 9, drag 2.5 and gravity scale 0.15 before it is shown. An
    /// inactive one is only hidden.
    /// </summary>
    void ReActive_pucks_status()
    {
        for (int i = 1; i < PM.pucks.Length; i++)
        {
            if (receive_pucks_status[i - 1])
            {
                PM.pucks[i].transform.GetComponent<CircleCollider2D>().enabled = true;
                PM.pucks[i].transform.GetComponent<Animator>().enabled = false;
                PM.pucks[i].transform.GetComponent<Rigidbody2D>().mass = 9f;
                PM.pucks[i].transform.GetComponent<Rigidbody2D>().drag = 2.5f;
                PM.pucks[i].transform.GetComponent<Rigidbody2D>().gravityScale = .15f;
            }
            PM.pucks[i].transform.gameObject.SetActive(receive_pucks_status[i-1]);
        }
    }
    // Update is called once per frame

    private void Update()
    {
        // Runs every frame, even while FixedUpdate is paused by a disconnect, so the countdown and
        // the timeout win keep working.
        CountDown_DisconnectTimer();
        Decide_Winner();

    }
    /// <summary>
    /// Ends the game in the local player's favour once the opponent has stayed disconnected for the
    /// full reconnect time. Through CountDown_DisconnectTimer, only the master's timer can reach
    /// zero.
    /// </summary>
    void Decide_Winner()
    {
        if (isPlayerDisconnected && reconnectTimer <= 0f)
        {
            PhotonConnect.Instance.DisconnectPanel.SetActive(false);
            DecideAndDisplay_Winner();
        }
    }
    /// <summary>
    /// The label shows whole seconds by truncation, so 59.7 displays as 59.
    /// </summary>
    void CountDown_DisconnectTimer()
    {
        if (isPlayerDisconnected && reconnectTimer > 0f && PhotonNetwork.IsMasterClient)
        {
            reconnectTimer -= Time.deltaTime;
            PhotonConnect.Instance.timerText.text = ((int)reconnectTimer).ToString();
        }
    }
    /// <summary>
    /// Copies the world positions of PM.pucks[1..] into send_pucks_pos[0..]. The Vector2 conversion
    /// drops z.
    /// </summary>
    void Get_all_puckPos_my()
    {
        for (int i = 1; i < PM.pucks.Length; i++)
        {
            send_pucks_pos[i - 1] = PM.pucks[i].transform.position;
        }
    }
    /// <summary>
    /// Records whether each of PM.pucks[1..] is active, index-aligned with send_pucks_pos.
    /// </summary>
    void Get_all_puckStatue_Master()
    {
        for (int i = 1; i < PM.pucks.Length; i++)
        {
            send_pucks_status[i - 1] = PM.pucks[i].transform.gameObject.activeSelf;
        }
    }
    /// <summary>
    /// Shows only the timer of the side to move. White's timer is oppTimer on the creator and
    /// myTimer on the joiner, and black's is the reverse. It also zeroes oppTimer's fill on white
    /// turns and myTimer's fill on black turns.
    /// </summary>
    void HighlightAvatar()
    {
        if (IsWhiteTurn)
        {
            oppTimer.GetComponent<Image>().fillAmount = 0;
            if (DataManager.Instance.RoomCreater)
            {
                oppTimer.SetActive(true);
                myTimer.SetActive(false);
            }
            else
            {
                myTimer.SetActive(true);
                oppTimer.SetActive(false);
            }
        }
        else
        {
            myTimer.GetComponent<Image>().fillAmount = 0;
            if (DataManager.Instance.RoomCreater)
            {
                myTimer.SetActive(true);
                oppTimer.SetActive(false);
            }
            else
            {
                oppTimer.SetActive(true);
                myTimer.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Declares the local player the winner when the opponent leaves or fails to reconnect in time.
    /// It plays clip 17, sends INCREASE for this phone and room, sets iWin and GameOver, and loads
    /// the lobby one second later. Because of winnerDecided and GameOver, later calls return at
    /// once.
    /// </summary>
    public void DecideAndDisplay_Winner()
    {
        if (winnerDecided || DataManager.Instance.GameOver)
            return;
        winnerDecided = true;
        if (DataManager.Instance.SoundPermission)
        {
            GameplayAudio[17].Play();
        }
        winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "YOU WIN!";
        var request = new Dictionary<string, string>();
        request.Add("phone", DataManager.Instance.PhoneNumber);
        request.Add("roomName", DataManager.Instance.roomName);
        request.Add("TAG", "INCREASE");
        JSONObject data = new JSONObject(request);
        APIManager.getInstance.startRequest(data, null);
        DataManager.Instance.iWin = true;
        Invoke("GoLobbyScene", 1f);
        winnerScreen.gameObject.SetActive(true);
        DataManager.Instance.GameOver = true;
        if (DataManager.Instance.ChallengMode)
            DataManager.Instance.ChallengMode = false;
    }
    /// <summary>
    /// With the creator on black, the first test is true on the opponent's turn and the second on
    /// the local player's turn. The opponent's turn is closed here only once striker.TurnChange is
    /// set. The local turn goes to DoTurn on every step.
    /// </summary>
    void AfterStrikeTurnChange()
    {
        if ((DataManager.Instance.RoomCreater && isWhiteTurn) || (!DataManager.Instance.RoomCreater && !isWhiteTurn))
        {
            if (striker.TurnChange)
            {
                DoTurn();
            }
        }
        if ((DataManager.Instance.RoomCreater && !isWhiteTurn) || (!DataManager.Instance.RoomCreater && isWhiteTurn))
        {
            DoTurn();
        }
    }
    /// <summary>
    /// Stops when the game is over or the opponent is disconnected, which also freezes the turn
    /// timer. Otherwise it checks for the end of a strike, refreshes the score labels, runs the
    /// turn timer and settles timeouts.
    /// </summary>
    void FixedUpdate()
    {
        if (DataManager.Instance.GameOver)
            return;
        if (isPlayerDisconnected)
            return;
        AfterStrikeTurnChange();
        UpdateScores();
        // TimeOutCheck stays true from the moment the timer expires until a branch below clears
        // it, so the timer does not run in between.
        if (!TimeOutCheck)
            Update_Timer();
        // A local timeout on the local player's turn ends the turn here. Update_Timer has already
        // sent event 10, so the other client ends the turn too. On the opponent's turn, the flag
        // waits for that client's event.
        if (TimeOutCheck)
        {
            turnChangeTimer = 0;
            if ((DataManager.Instance.RoomCreater && IsWhiteTurn == false) ||
                (!DataManager.Instance.RoomCreater && IsWhiteTurn == true))
            {
                Debug.Log("changed Turn by myself");
                NewTurn();
                TimeOutCheck = false;
                Receive_TimeOut = false;
            }
        }

        // Receive_TimeOut stays set until it is the opponent's turn. Then the turn ends, and both
        // timeout flags clear.
        if (Receive_TimeOut)
        {
            if ((!DataManager.Instance.RoomCreater && IsWhiteTurn == false) ||
                (DataManager.Instance.RoomCreater && IsWhiteTurn == true))
            {
                Debug.Log("Changed Turn By Received Info");
                turnChangeTimer = 0f;
                NewTurn();
                Receive_TimeOut = false;
                TimeOutCheck = false;
            }
        }
        // Raises soundCheck while any child of pucks is moving, and AllMovmentStopped clears it.
        // Each child needs a Pucks component.
        for (int i = 0; i < pucks.transform.childCount; i++)
        {
            if (pucks.transform.GetChild(i).gameObject.GetComponent<Pucks>().isMoving)
            {
                if (!soundCheck)
                    soundCheck = true;
            }
        }
    }
    /// <summary>
    /// While the striker is held, the timer grows and the mover's image fills as elapsed / 20; 5
    /// seconds gives 0.25. At 20 seconds the striker and board bar reset and TimeOutCheck is
    /// raised. Once the striker is released, the count returns to 0.
    /// </summary>
    void Update_Timer()
    {
        if (!(striker.isReleased))
        {
            turnChangeTimer += Time.deltaTime;
            if (IsWhiteTurn)
            {
                if (DataManager.Instance.RoomCreater)
                {
                    oppTimer.GetComponent<Image>().fillAmount = turnChangeTimer / 20;
                }
                else
                {
                    myTimer.GetComponent<Image>().fillAmount = turnChangeTimer / 20;
                }
            }

            else
            {
                if (DataManager.Instance.RoomCreater)
                {
                    myTimer.GetComponent<Image>().fillAmount = turnChangeTimer / 20;
                }
                else
                {
                    oppTimer.GetComponent<Image>().fillAmount = turnChangeTimer / 20;
                }
            }

            if (turnChangeTimer >= 20)
            {
                print("TimeOut!");
                turnChangeTimer = 0;
                boardBarStriker.ResetPosition();
                striker.isReleased = false;
                TimeOutCheck = true;
                // Only the client whose own turn timed out sends event 10, so the other client's
                // expiry does not send a second message.
                if ((DataManager.Instance.RoomCreater && IsWhiteTurn == false) ||
                (!DataManager.Instance.RoomCreater && IsWhiteTurn == true))
                {
                    RaiseEventOptions reliable_sender = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                    SendOptions sendOptions = new SendOptions { Reliability = true };
                    PhotonNetwork.RaiseEvent(10, TimeOutCheck, reliable_sender, sendOptions);

                }
                RedPuck_YellowEffect();
                striker.ResetElapsedTimeSlowStriker();
                ResetPuckMovement();
            }
        }
        else
        {
            turnChangeTimer = 0;
        }
    }
    void UpdateScores()
    {
        scoreBlackText.text = scoreBlack.ToString();
        scoreWhiteText .text = scoreWhite.ToString();
    }
    /// <summary>
    /// Acts only after the striker is released and nothing on the board moves. On the opponent's
    /// turn, this client closes the turn: it sends event 9, whose receiver calls NewTurn, and calls
    /// NewTurn itself. On its own turn, it sends the puck move count and a timer start once,
    /// guarded by striker.checkBool.
    /// </summary>
    void DoTurn()
    {
        if ((striker.isReleased))
        {
            print("striker Is Released ------------------");

            if (AllMovmentStopped())
            {
                RaiseEventOptions reliable_sender = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                SendOptions sendOptions = new SendOptions { Reliability = true };
                if ((DataManager.Instance.RoomCreater && isWhiteTurn) ||
                    (!DataManager.Instance.RoomCreater && !isWhiteTurn))
                {
                    print("Moving Pucks Stoped All, NewTurn();");
                    PhotonNetwork.RaiseEvent(9, null, reliable_sender, sendOptions);

                    // Clearing TurnChange stops AfterStrikeTurnChange from calling DoTurn for the
                    // opponent's turn until TurnChange is set again.
                    striker.TurnChange = false;
                    NewTurn();
                }
                else
                {
                    if (!striker.checkBool)
                    {
                        striker.checkBool = true;
                        PhotonNetwork.RaiseEvent((byte)EventCodesMirror.PuckMoveCount, DataManager.Instance.PuckMoveCount, reliable_sender, sendOptions);
                        PhotonNetwork.RaiseEvent((byte)EventCodes.timerstart, null, reliable_sender, sendOptions);
                    }
                }

            }
        }
    }
    /// <summary>
    /// Settles the strike that just ended from the pocket flags, then passes or keeps the turn and
    /// resets the striker. The checks run in order: striker pocketed with a puck, own colour
    /// pocketed, only the other colour pocketed, nothing pocketed. A separate red-puck check
    /// follows. hasFouled and hasScored then decide ShouldRepeatTurn.
    /// </summary>
    public void NewTurn()
    {
        if (DataManager.Instance.SoundPermission)
        {
            GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume = .5f;
            GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Stop();
        }

        // The striker went in with a puck of either colour on white's turn, which is a foul. The
        // flags clear, and no puck is returned here. A pending red cover is lost: the mover's
        // indicator hides and the red respawns.
        if ((((isWhiteTurn && WhitePuckCheck) && (StrikerCheck)) || ((isWhiteTurn && BlackPuckCheck) && (StrikerCheck))))
        {
            hasFouled = true;
            if (WhitePuckCheck) {
                WhitePuckCheck = false; // This works when puck pocketed after striker is released
            }
            if (BlackPuckCheck) {
                BlackPuckCheck = false;  // works when puck is pocketed after striker is released 
            }
            StrikerCheck = false;
            if (RedPuckCover)
            {
                if (DataManager.Instance.RoomCreater)
                    RedPuck_Image2.SetActive(false);
                else
                    RedPuck_Image1.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }
        else if ((((!isWhiteTurn && BlackPuckCheck) && (StrikerCheck)) || ((!isWhiteTurn && WhitePuckCheck) && (StrikerCheck))))
        {
            hasFouled = true;
            if (WhitePuckCheck) {
                WhitePuckCheck = false; // works when puck pocketed after striker is released 
            }
            if (BlackPuckCheck) {
                BlackPuckCheck = false;  // works when puck pocketed after striker is released  
            }
            StrikerCheck = false;
            if (RedPuckCover)
            {
                if (DataManager.Instance.RoomCreater)
                    RedPuck_Image1.SetActive(false);
                else
                    RedPuck_Image2.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }
        else if ((IsWhiteTurn) && WhitePuckCheck)
        {
            WhitePuckCheck = false;
            hasFouled = false;
            if (scoreWhite == 9 && RedPuck.activeSelf)
            {
                print("You should pool the Red First");
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                WhitePuckCheck = false;
            }
            // A ninth white pot with the red gone means white wins. The creator plays black, so on
            // the creator this reads as a loss and sets RightCoins to WinningCoins. On the joiner
            // it sends INCREASE and sets iWin.
            if (scoreWhite == 9 && !RedPuck.activeSelf)
            {
                print("White Player Win");
                if (DataManager.Instance.RoomCreater)
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[18].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "OPPONENT WINS!";
                    DataManager.Instance.RightCoins = DataManager.Instance.WinningCoins;
                    DataManager.Instance.oppWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                else
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[17].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "YOU WIN!";
                    var request = new Dictionary<string, string>();
                    request.Add("phone", DataManager.Instance.PhoneNumber);
                    request.Add("roomName", DataManager.Instance.roomName);
                    request.Add("TAG", "INCREASE");
                    JSONObject data = new JSONObject(request);
                    APIManager.getInstance.startRequest(data, null);
                    DataManager.Instance.iWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                winnerScreen.gameObject.SetActive(true);
                WhitePuckCheck = false;
                DataManager.Instance.GameOver = true;
                if (DataManager.Instance.ChallengMode)
                    DataManager.Instance.ChallengMode = false;
            }
            // This own-colour pot confirms a cover left pending by the previous strike. It plays
            // clip 11 and shows the mover's covered message from 0.5 to 4 seconds.
            if (RedPuckCover)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    GameplayAudio[11].Play();
                }
                if (DataManager.Instance.RoomCreater)
                {
                    Invoke("ShowCoveredMessages_2", .5f);
                    Invoke("DisappearCoveredMessages_2", 4f);
                }
                else
                {
                    Invoke("ShowCoveredMessages_1", .5f);
                    Invoke("DisappearCoveredMessages_1", 4f);
                }
                RedPuckCover = false;
                RedPuckCheck = false;

            }
        }
        else if ((!IsWhiteTurn) && BlackPuckCheck)
        {
            BlackPuckCheck = false;
            hasFouled = false;
            if (scoreBlack == 9 && RedPuck.activeSelf)
            {
                print("You should pool the Red First");
                scoreBlack--;
                SpawnRewardPuck(false);
                hasFouled = true;
                BlackPuckCheck = false;
            }
            if (scoreBlack == 9 && !RedPuck.activeSelf)
            {
                print("Black Player Win");
                if (DataManager.Instance.RoomCreater)
                {
                    if(DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[17].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "YOU WIN!";
                    var request = new Dictionary<string, string>();
                    request.Add("phone", DataManager.Instance.PhoneNumber);
                    request.Add("roomName", DataManager.Instance.roomName);
                    request.Add("TAG", "INCREASE");
                    JSONObject data = new JSONObject(request);
                    APIManager.getInstance.startRequest(data, null);
                    DataManager.Instance.iWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                else
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[18].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "OPPONENT WINS!";
                    DataManager.Instance.RightCoins = DataManager.Instance.WinningCoins;
                    DataManager.Instance.oppWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                winnerScreen.gameObject.SetActive(true);
                BlackPuckCheck = false;
                DataManager.Instance.GameOver = true; 
                if (DataManager.Instance.ChallengMode)
                    DataManager.Instance.ChallengMode = false;
            }
            if (RedPuckCover)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    GameplayAudio[11].Play();
                }
                if (DataManager.Instance.RoomCreater)
                {
                    Invoke("ShowCoveredMessages_1", .5f);
                    Invoke("DisappearCoveredMessages_1", 4f);


                }
                else
                {
                    Invoke("ShowCoveredMessages_2", .5f);
                    Invoke("DisappearCoveredMessages_2", 4f);
                }
                RedPuckCover = false;
                RedPuckCheck = false;

            }
        }
        else if ((IsWhiteTurn) && (!WhitePuckCheck && BlackPuckCheck))
        {
            hasFouled = true;
            BlackPuckCheck = false;
            if (scoreBlack == 9 && RedPuck.activeSelf)
            {
                print("You should pool the Red First");
                scoreBlack--; 
                SpawnRewardPuck(false);
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                BlackPuckCheck = false;
                
            }

            // With the red gone, black's ninth puck wins the game for black, even though it fell
            // on white's turn.
            if (scoreBlack == 9 && !RedPuck.activeSelf)
            {
                print("Black Player Win");
                if (DataManager.Instance.RoomCreater)
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[17].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "YOU WIN!";
                    var request = new Dictionary<string, string>();
                    request.Add("phone", DataManager.Instance.PhoneNumber);
                    request.Add("roomName", DataManager.Instance.roomName);
                    request.Add("TAG", "INCREASE");
                    JSONObject data = new JSONObject(request);
                    APIManager.getInstance.startRequest(data, null);
                    DataManager.Instance.iWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                else
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[18].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "OPPONENT WINS!";
                    DataManager.Instance.RightCoins = DataManager.Instance.WinningCoins;
                    DataManager.Instance.oppWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                winnerScreen.gameObject.SetActive(true);
                BlackPuckCheck = false;
                DataManager.Instance.GameOver = true;
                if (DataManager.Instance.ChallengMode)
                    DataManager.Instance.ChallengMode = false;
            }
            // The foul loses any pending cover, so the mover's red indicator hides and the red
            // respawns.
            if (RedPuckCover)
            {
                hasFouled = true;
                if (DataManager.Instance.RoomCreater)
                    RedPuck_Image2.SetActive(false);
                else
                    RedPuck_Image1.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }
        else if ((!IsWhiteTurn) && (!BlackPuckCheck && WhitePuckCheck))
        {
            hasFouled = true;
            WhitePuckCheck = false;
            if (scoreWhite == 9 && RedPuck.activeSelf)
            {
                print("You should pool the Red First");
                scoreBlack--; 
                SpawnRewardPuck(false);
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                WhitePuckCheck = false;
            }
            if (scoreWhite == 9 && !RedPuck.activeSelf)
            {
                print("White Player Win");
                if (DataManager.Instance.RoomCreater)
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[18].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "OPPONENT WINS!";
                    DataManager.Instance.RightCoins = DataManager.Instance.WinningCoins;
                    DataManager.Instance.oppWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                else
                {
                    if (DataManager.Instance.SoundPermission)
                    {
                        GameplayAudio[17].Play();
                    }
                    winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "YOU WIN!";
                    var request = new Dictionary<string, string>();
                    request.Add("phone", DataManager.Instance.PhoneNumber);
                    request.Add("roomName", DataManager.Instance.roomName);
                    request.Add("TAG", "INCREASE");
                    JSONObject data = new JSONObject(request);
                    APIManager.getInstance.startRequest(data, null);
                    DataManager.Instance.iWin = true;
                    Invoke("GoLobbyScene", 1f);
                }
                winnerScreen.gameObject.SetActive(true);
                WhitePuckCheck = false;
                DataManager.Instance.GameOver = true;
                if (DataManager.Instance.ChallengMode)
                    DataManager.Instance.ChallengMode = false;
            }
            if (RedPuckCover)
            {
                print("14");
                hasFouled = true;
                if (DataManager.Instance.RoomCreater)
                    RedPuck_Image1.SetActive(false);
                else
                    RedPuck_Image2.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }
        else
        {
            WhitePuckCheck = false;
            BlackPuckCheck = false;
            if (!RedPuckCheck && StrikerCheck)
            {
                StrikerCheck = false;
            }
            if (RedPuckCover)
            {
                hasFouled = true;
                if (IsWhiteTurn)
                {
                    if (DataManager.Instance.RoomCreater)
                        RedPuck_Image2.SetActive(false);
                    else
                        RedPuck_Image1.SetActive(false);
                }
                else
                {
                    if (DataManager.Instance.RoomCreater)
                        RedPuck_Image1.SetActive(false);
                    else
                        RedPuck_Image2.SetActive(false);
                }
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;

            }
        }
        // The red went in with the striker, which is a foul. RedPuckCover is set first because
        // SpawnRedPuck respawns the red only while that flag is true. All red flags are cleared
        // afterwards.
        if ((IsWhiteTurn && RedPuckCheck) && (StrikerCheck))
        {
            hasFouled = true;
            RedPuckCover = true;
            SpawnRedPuck();
            if (DataManager.Instance.RoomCreater)
                RedPuck_Image2.SetActive(false);
            else
                RedPuck_Image1.SetActive(false);
            StrikerCheck = false;
            RedPuckCheck = false;
            RedPuckCover = false;
        }
        else if ((!IsWhiteTurn && RedPuckCheck) && (StrikerCheck))
        {
            hasFouled = true;
            RedPuckCover = true;
            if (DataManager.Instance.RoomCreater)
                RedPuck_Image1.SetActive(false);
            else
                RedPuck_Image2.SetActive(false);
            SpawnRedPuck();
            StrikerCheck = false;
            RedPuckCheck = false;
            RedPuckCover = false;
        }
        else if (IsWhiteTurn && RedPuckCheck && !StrikerCheck) {
                RedPuckCheck = false;
                RedPuckCover = true;
            hasFouled = false;
        }
        else if (!IsWhiteTurn && RedPuckCheck && !StrikerCheck) {
            hasFouled = false;
                RedPuckCover = true;
                RedPuckCheck = false;
            }
        
        // Only a flip runs the setter here, so onRoundEnd fires when the turn changes hands and
        // not on a repeat turn.
        if (!ShouldRepeatTurn())
        {
            IsWhiteTurn = !IsWhiteTurn;
        }
        // These resets run after the turn decision, so HighlightAvatar and RedPuck_YellowEffect
        // see the new side to move. Setting isReleased back to false also undoes the value
        // SpawnRedPuck set.
        boardBarStriker.ResetPosition();
        striker.ResetPosition();
        striker.isReleased = false;
        striker.ResetElapsedTimeSlowStriker();
        ResetPuckMovement();
        HighlightAvatar();
        RedPuck_YellowEffect();
    }

    /// <summary>
    /// Lights child 0 of the red when the side to move has 8 and the red is on the board. It turns
    /// the light off when the other side moves, unless that side also has 8. Example: black 8,
    /// white 5 gives on for black's turn and off for white's. The white tests run last, so they
    /// decide when both apply.
    /// </summary>
    void RedPuck_YellowEffect()
    {
        if (scoreBlack == 8 && IsWhiteTurn == false && RedPuck.activeSelf)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (scoreBlack == 8 && scoreWhite != 8 && IsWhiteTurn == true && RedPuck.activeSelf)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(false);
        }
        if (scoreWhite == 8 && IsWhiteTurn == true && RedPuck.activeSelf)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (scoreWhite == 8 && scoreBlack != 8 && IsWhiteTurn == false && RedPuck.activeSelf)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// A foul consumes both flags. Example: hasScored and hasFouled both true returns false and
    /// clears both, so the turn passes.
    /// </summary>
    bool ShouldRepeatTurn()
    {
        if (hasFouled)
        {
            print("Fouled!");
            hasScored = false;
            hasFouled = false;
            return false;
        }
        if (hasScored)
        {
            print("hasScored ==" + hasScored.ToString());
            hasScored = false;
            return true;
        }
        return false;
    }


    /// <summary>
    /// Calls Puck.ResetPuckMovement on every child of pucks, so each child also needs a Puck
    /// component.
    /// </summary>
    void ResetPuckMovement()
    {
        for (int i = 0; i < pucks.transform.childCount; i++)
        {
            pucks.transform.GetChild(i).gameObject.GetComponent<Puck>().ResetPuckMovement();
        }
    }
    /// <summary>
    /// The striker's speed must be exactly zero. The loop returns false at the first moving puck,
    /// with isMovingPucks set. Each still puck before it clears isMovingPucks and soundCheck. With
    /// no puck children, the result is true once the striker is still.
    /// </summary>
    public bool AllMovmentStopped()
    {
        if (striker.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > 0)
        {
            return false;
        }
        for (int i = 0; i < pucks.transform.childCount; i++)
        {
            if (pucks.transform.GetChild(i).gameObject.GetComponent<Pucks>().isMoving)
            {
                isMovingPucks = true;
                return false;
            }
            isMovingPucks = false;
            soundCheck = false;
        }
        return true;
    }
    /// <summary>
    /// Reactivates the first inactive puck of the requested colour in board.allPucks, resetting it
    /// first. It is placed at the centre spot (8, -28), shifted by up to 0.1 each way. If no such
    /// puck is inactive, nothing is placed, though clip 14 still plays.
    /// </summary>
    public void SpawnRewardPuck(bool isWhite)
    {
        Vector2 position = new Vector2(8, -28);
        position.x += UnityEngine.Random.Range(-0.1f, 0.1f);
        position.y += UnityEngine.Random.Range(-0.1f, 0.1f);
        Debug.Log("Will Spawn Puck");
        if (DataManager.Instance.SoundPermission)
        {
            GameplayAudio[14].Play();
        }
        if (isWhite)
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (!(board.allPucks[i].activeSelf) && board.allPucks[i].GetComponent<Puck>().color == "white")
                {
                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = position;
                    board.allPucks[i].GetComponent<Pucks>().Reset();
                    board.allPucks[i].SetActive(true);
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (!(board.allPucks[i].activeSelf) && board.allPucks[i].GetComponent<Puck>().color == "black")
                {
                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = position;
                    board.allPucks[i].GetComponent<Pucks>().Reset();
                    board.allPucks[i].SetActive(true);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Puts the first inactive red from board.allPucks back at the shifted centre spot, but only
    /// while RedPuckCover is true, so callers set that flag beforehand. It always sets
    /// striker.isReleased, which NewTurn clears at its end.
    /// </summary>
    public void SpawnRedPuck()
    {
        if (DataManager.Instance.SoundPermission)
        {
            GameplayAudio[12].Play();
        }
        Vector2 position = new Vector2(8, -28);
        position.x += UnityEngine.Random.Range(-0.1f, 0.1f);
        position.y += UnityEngine.Random.Range(-0.1f, 0.1f);
        striker.isReleased = true;
        Debug.Log("Spawn RedPuck");
        if (RedPuckCover)
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (!(board.allPucks[i].activeSelf) && board.allPucks[i].GetComponent<Puck>().color == "red")
                {
                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = position;
                    board.allPucks[i].SetActive(true);
                    board.allPucks[i].GetComponent<Pucks>().Reset();
                    return;

                }
            }
        }
    }

    /// <summary>
    /// True when no child of pucks is active in the hierarchy, including when pucks has no
    /// children.
    /// </summary>
    public bool IsAllPucksPotted()
    {
        bool allPotted = true;
        foreach (Transform child in pucks.transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                allPotted = false;
            }
        }
        return allPotted;
    }

    public void ShowWinnerScreen()
    {
        winnerScreen.SetActive(true);
    }
    void AppearPuckMsg()
    {
        StartCoverMsg.SetActive(true);
    }
    void AppearStrikerMsg()
    {
        StartStrikerMsg.SetActive(true);
    }
    void DisappearStrikerMsg()
    {
        StartStrikerMsg.SetActive(false);
    }
    void DisappearPuckMsg()
    {
        StartCoverMsg.SetActive(false);
    }
    /// <summary>
    /// Scheduled one second after a result so the winner screen shows before the scene changes.
    /// </summary>
    void GoLobbyScene()
    {
        SceneManager.LoadScene("LobbyScene");
    }
    /// <summary>
    /// NewTurn schedules these show and hide pairs for the covered message on the mover's red
    /// indicator.
    /// </summary>
    void ShowCoveredMessages_1()
    {
        RedPuck_Image1.transform.GetChild(1).gameObject.SetActive(true);
    }
    void DisappearCoveredMessages_1()
    {
        RedPuck_Image1.transform.GetChild(1).gameObject.SetActive(false);
    }
    void ShowCoveredMessages_2()
    {
        RedPuck_Image2.transform.GetChild(1).gameObject.SetActive(true);
    }
    void DisappearCoveredMessages_2()
    {
        RedPuck_Image2.transform.GetChild(1).gameObject.SetActive(false);
    }
    void DisappearFoulMessage()
    {
        foulScreen.SetActive(false);
    }
    /// <summary>
    /// Hides the foul screen two seconds later; showing it is left to the caller.
    /// </summary>
    public void DelayFoulMessage()
    {
        Invoke("DisappearFoulMessage", 2f);
    }
    /// <summary>
    /// Matches the subscription in OnEnable, so a disabled manager stops receiving events.
    /// </summary>
    public void OnDisable()
    {
        PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
    }
}
