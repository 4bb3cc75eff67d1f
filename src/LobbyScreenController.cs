/*
 * Drives the lobby screen of a two-player Photon match. It picks a table and fee, asks the backend
 * whether a room may be created or joined, connects to Photon and creates or joins a room, then
 * loads the gameplay scene once two players are present. After a game it is shown again with
 * GameOver set in the shared DataManager, reports the result to the backend and runs a rematch
 * handshake over Photon events. Most state lives in DataManager.Instance, which carries room
 * names, IDs, fees and mode flags between scenes and across Photon callbacks. Photon events 11 to
 * 14 carry player data, the room ID and the two rematch steps, so the sender and OnEvent must
 * agree on each payload's shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Firebase.Messaging;
using Photon.Pun;
using Photon.Realtime;
using SimpleJSON;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Being a MonoBehaviourPunCallbacks, it is registered for Photon callbacks while enabled, which is
/// how the connection callbacks and OnEvent reach it.
/// </summary>
public class LobbyScreenController :  MonoBehaviourPunCallbacks, IOnEventCallback
{
    //SocketIO Object
    public SocketIOComponent socketIO;

    /// <summary>
    /// Friend-mode room code built by GetRoomID. The creating client uses it as the Photon room
    /// name in OnConnectedToMaster and shows it in CreateRoom.
    /// </summary>
    public string RoomID = "";
    public GameObject Avatar_1, Avatar_2, coin_Image, totalCoins, AvatarAnimation, GameOverAni_L, GameOverAni_R, winner1, winner2, RematchButton, PriceSettingScreen, 
     MyChat, OpponentChat, LoyaltyPopUp, CoinMsg, ShareObj, backButtonObj;
    public AudioSource audioSrc, RematchAudio;
    public RawImage myAvatar, oppAvatar;

    public Text LoyaltyCoins;
    public Text ShowRoomIDText, DebugText;
    /// <summary>
    /// One-shot guards: soundCheck lets StopAvatarAni turn on the coin objects once, while
    /// oppDataSendCheck and roomIDSendCheck keep Update from raising events 11 and 12 on every
    /// frame while the room is full.
    /// </summary>
    bool disconnected;
    bool soundCheck, oppDataSendCheck, roomIDSendCheck;

    public RectTransform AvatarRect;
    /// <summary>
    /// Pos is the scrolling position that AvatarAnimate advances, and OriginPos is where it wraps
    /// back to.
    /// </summary>
    public Vector3 OriginPos,Pos;
    public Lobby_btnController lobby_BtnController;
    public GameObject DontEngoughObj;
    /// <summary>
    /// Highlight objects, one per table. SelectGameRoom hides all of them and then shows one, and
    /// its default case uses index 9, so the array needs at least ten entries.
    /// </summary>
    public GameObject[] roomlist;
    /// <summary>
    /// Rematch handshake flags: isPlayAgain and RematchClickAgain are what this client sent as
    /// events 13 and 14. The receive_ pair is what the opponent sent, except that
    /// receive_RematchClickedAgain is also set locally when this client completes the handshake.
    /// </summary>
    public bool isPlayAgain;
    public bool RematchClickAgain;
    public bool receive_isPlayAgain;
    public bool receive_RematchClickedAgain;

    private void Awake()
    {
        //******** SocketIO Initialize ********
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();

        myAvatar.texture = DataManager.Instance.MyAvatar;
        soundCheck = oppDataSendCheck = roomIDSendCheck = false;

        // Challenge mode skips the play button: the room check request goes out at once and the
        // waiting animation starts.
        if (DataManager.Instance.ChallengMode)
        {
            print("gameFee : " + DataManager.Instance.GameFee);
            OnClick_playButton();
            StartCoroutine(AvatarAnimate());
        }

        // The flag is cleared first so this runs only once per return; the scrolling image goes
        // back to its start position and the Photon connection is dropped.
        if (DataManager.Instance.LeaveRoomCheck)
        {
            DataManager.Instance.LeaveRoomCheck = false;
            
            AvatarAnimation.transform.Find("Viewport").Find("Content").Find("Image").GetComponent<RectTransform>().anchoredPosition = new Vector2(11f, 6);
            AvatarAnimation.SetActive(true);
            PhotonNetwork.Disconnect();
        }

        // Audio on the waiting animation, the coin and both winner badges follows the sound
        // setting each time the screen wakes.
        if (DataManager.Instance.SoundPermission)
        {
            transform.Find("Avatar2").Find("AvatarAnimation").GetComponent<AudioSource>().enabled = true;
            Avatar_1.transform.Find("coin_1").GetComponent<AudioSource>().enabled = true;
            winner1.GetComponent<AudioSource>().enabled = true;
            winner2.GetComponent<AudioSource>().enabled = true;
        }
        else
        {
            transform.Find("Avatar2").Find("AvatarAnimation").GetComponent<AudioSource>().enabled = false;
            Avatar_1.transform.Find("coin_1").GetComponent<AudioSource>().enabled = false;
            winner1.GetComponent<AudioSource>().enabled = false;
            winner2.GetComponent<AudioSource>().enabled = false;
        }

        // The state reset runs before the result display, so the game-over branch starts with both
        // chat bubbles hidden and the rematch flags cleared.
        Initialize_State();
        Display_GameOverResult();
    }

    /// <summary>
    /// Clears the rematch handshake and the chat bubbles. CreateRoom calls it again before each new
    /// connection, so flags from a previous match do not carry over.
    /// </summary>
    void Initialize_State()
    {
        MyChat.SetActive(false);
        OpponentChat.SetActive(false);
        isPlayAgain = false;
        RematchClickAgain = false;
        receive_isPlayAgain = false;
        receive_RematchClickedAgain = false;
        disconnected = false;


        backButtonObj.SetActive(true);
    }
    /// <summary>
    /// Shows the end-of-match screen only when GameOver is set. The winner reports a win and
    /// inserts the game record, while the loser reports only a loss, so the record is written by
    /// the winning client alone. Requests pass a null callback, so their replies are not handled
    /// here. After three seconds, ShowWinner1 or ShowWinner2 swaps the coin display for the
    /// matching winner badge.
    /// </summary>
    void Display_GameOverResult()
    {
        if (DataManager.Instance.GameOver)
        {
            print("GAME OVER ");
            Avatar_1.transform.Find("name").GetComponent<Text>().text = DataManager.Instance.UserName; 
            Avatar_2.transform.Find("name").GetComponent<Text>().text = DataManager.Instance.OpponentName;
            // Fixed result-screen positions with the entrance animations disabled, so the avatars
            // stay in place instead of replaying their slide-in.
            Avatar_1.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(-258, 116, 0);
            Avatar_2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(282, 116, 0);
            AvatarAnimation.SetActive(false);
            Avatar_1.GetComponent<Animation>().enabled = false;
            Avatar_2.GetComponent<Animation>().enabled = false;

            if (DataManager.Instance.iWin)
            {
                Dictionary<string, string> param = new Dictionary<string, string>
                {
                    { "phone", DataManager.Instance.PhoneNumber },
                    { "roomname", DataManager.Instance.roomName },
                    { "TAG", "UPDATE_WININFO" }
                };
                JSONObject jsonObj = new JSONObject(param);

                APIManager.getInstance.startRequest(jsonObj, null);

                // The date uses local time with a four-digit year and a 24-hour clock, so 3 pm is
                // written with an hour of 15.
                Dictionary<string, string> gameInfo = new Dictionary<string, string>
                {
                    { "gameID", DataManager.Instance.GameRoomID },
                    { "roomName", DataManager.Instance.roomName },
                    { "winner", DataManager.Instance.UserName },
                    { "loser", DataManager.Instance.OpponentName },
                    { "loserID", DataManager.Instance.OpponentID },
                    { "winnerPhone", DataManager.Instance.PhoneNumber },
                    { "date", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") },
                    { "TAG", "INSERT_GAMEDATA" }
                };
                JSONObject gameInfoReq = new JSONObject(gameInfo);

                APIManager.getInstance.startRequest(gameInfoReq, null);
                
                Avatar_1.transform.Find("coin_1").Find("CoinLeftAni").gameObject.SetActive(false);
                Avatar_2.transform.Find("coin_2").Find("CoinRightAni").gameObject.SetActive(false);
                Avatar_1.transform.Find("coin_1").Find("GameOverAni").gameObject.SetActive(true);

                Avatar_1.transform.Find("coin_1").gameObject.SetActive(true);
                Avatar_2.transform.Find("coin_2").gameObject.SetActive(true);

                // Invoke takes the method name as a string, so renaming ShowWinner1 or ShowWinner2
                // breaks these calls without a compile error.
                Invoke("ShowWinner1", 3f);
            }
            else
            {
                Dictionary<string, string> param = new Dictionary<string, string>
                {
                    { "phone", DataManager.Instance.PhoneNumber },
                    { "TAG", "UPDATE_LOSEINFO" }
                };
                JSONObject jsonObj = new JSONObject(param);

                APIManager.getInstance.startRequest(jsonObj, null);

                Avatar_1.transform.Find("coin_1").Find("CoinLeftAni").gameObject.SetActive(false);
                Avatar_2.transform.Find("coin_2").Find("CoinRightAni").gameObject.SetActive(false);
                Avatar_2.transform.Find("coin_2").Find("GameOverAni").gameObject.SetActive(true);

                Avatar_1.transform.Find("coin_1").gameObject.SetActive(true);
                Avatar_2.transform.Find("coin_2").gameObject.SetActive(true);

                Invoke("ShowWinner2", 3f);
            }
            coin_Image.SetActive(true);
            totalCoins.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the avatars for a new search. They move to their start positions with Animation
    /// enabled, the coin animations come back on, the game-over animations and winner badges are
    /// hidden, and the scrolling placeholder stands in for the opponent.
    /// </summary>
    void Display_Avatar()
    {
        Avatar_1.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(-791, 116, 0);
        Avatar_2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(810, 116, 0);
        Avatar_1.GetComponent<Animation>().enabled = true;
        Avatar_2.GetComponent<Animation>().enabled = true;

        Avatar_1.transform.Find("coin_1").Find("CoinLeftAni").gameObject.SetActive(true);
        Avatar_2.transform.Find("coin_2").Find("CoinRightAni").gameObject.SetActive(true);
        Avatar_1.transform.Find("coin_1").Find("GameOverAni").gameObject.SetActive(false);
        Avatar_2.transform.Find("coin_2").Find("GameOverAni").gameObject.SetActive(false);
        winner1.SetActive(false);
        winner2.SetActive(false);
        Avatar_1.transform.Find("name").GetComponent<Text>().text = DataManager.Instance.UserName;

        AvatarAnimation.SetActive(true);
    }

    /// <summary>
    /// Maps a table name to its entry fee, bonus and winning amount, stores the fee as both
    /// GameRoomNumber and GameFee, and highlights the matching roomlist entry. GameRoomNumber is
    /// the tbl value that random matchmaking filters on. Each winning figure is 1.8 times the fee,
    /// so an entry of 250 gives 450. An unknown name, including null, falls to the 5-coin table but
    /// highlights roomlist[9], not roomlist[0].
    /// </summary>
    public void SelectGameRoom(string roomName)
    {
        print("roomName : "+roomName);
        DataManager.Instance.roomName = roomName;
        for (int i = 0; i < roomlist.Length; i++)
            roomlist[i].SetActive(false);
        switch (roomName)
        {
            case "1st":
                RefreshPriceUI("5", "0", "9");
                roomlist[0].SetActive(true);
                DataManager.Instance.GameRoomNumber = 5;
                DataManager.Instance.GameFee = 5;
                break;

            case "2nd":
                RefreshPriceUI("20", "0", "36");
                roomlist[1].SetActive(true);
                DataManager.Instance.GameRoomNumber = 20;
                DataManager.Instance.GameFee = 20;
                break;

            case "3rd":
                RefreshPriceUI("50", "0", "90");
                roomlist[2].SetActive(true);
                DataManager.Instance.GameRoomNumber = 50;
                DataManager.Instance.GameFee = 50;
                break;

            case "4th":
                RefreshPriceUI("100", "3", "180");
                roomlist[3].SetActive(true);
                DataManager.Instance.GameRoomNumber = 100;
                DataManager.Instance.GameFee = 100;
                break;

            case "5th":
                RefreshPriceUI("250", "10", "450");
                DataManager.Instance.GameRoomNumber = 250;
                DataManager.Instance.GameFee = 250;
                roomlist[4].SetActive(true);
                break;

            case "6th":
                RefreshPriceUI("500", "20", "900");
                DataManager.Instance.GameRoomNumber = 500;
                DataManager.Instance.GameFee = 500;
                roomlist[5].SetActive(true);
                break;

            case "7th":
                RefreshPriceUI("1000", "40", "1800");
                DataManager.Instance.GameRoomNumber = 1000;
                DataManager.Instance.GameFee = 1000;
                roomlist[6].SetActive(true);
                break;

            case "8th":
                RefreshPriceUI("2000", "80", "3600");
                DataManager.Instance.GameRoomNumber = 2000;
                DataManager.Instance.GameFee = 2000;
                roomlist[7].SetActive(true);
                break;

            case "9th":
                RefreshPriceUI("5000", "200", "9000");
                DataManager.Instance.GameRoomNumber = 5000;
                DataManager.Instance.GameFee = 5000;
                roomlist[8].SetActive(true);
                break;

            default:
                RefreshPriceUI("5", "0", "9");
                DataManager.Instance.GameRoomNumber = 5;
                DataManager.Instance.GameFee = 5;
                roomlist[9].SetActive(true);

                break;
        }
    }
    /// <summary>
    /// Writes the three amounts as text into the button controller's labels. These are display
    /// strings only; the caller sets the numeric fee separately.
    /// </summary>
    private void RefreshPriceUI(string fee, string bonusFee, string wining)
    {
        lobby_BtnController.EntryCointext.text = fee;
        lobby_BtnController.BonusCoinsText.text = bonusFee;
        lobby_BtnController.WinningCointext.text = wining;
    }
    /// <summary>
    /// Sends a CREATE_ROOM_CHECK request to the backend, and the reply goes to serverResultRoom. In
    /// friend mode a fresh room code is generated first, so the request's roomID field carries the
    /// new code and not an older one.
    /// </summary>
    public void OnClick_playButton()
    {
        if (DataManager.Instance.SoundPermission)
        {
            audioSrc.Play();
        }
        if (DataManager.Instance.FriendMode) {
            GetRoomID();
        }

        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "phone", DataManager.Instance.PhoneNumber },
            { "roomName", DataManager.Instance.roomName },
            { "roomID", DataManager.Instance.GameRoomID },
            { "TAG", "CREATE_ROOM_CHECK" }
        };
        JSONObject jsonObj = new JSONObject(param);

        APIManager.getInstance.startRequest(jsonObj, new APIManager.RequestData(serverResultRoom));
    }
    /// <summary>
    /// Sends FriendRoomID with FRIEND_ROOM_CHECK, and the reply is handed to serverResult.
    /// </summary>
    public void OnClick_joinButton()
    {
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "phone", DataManager.Instance.PhoneNumber },
            { "roomID", DataManager.Instance.FriendRoomID },
            { "TAG", "FRIEND_ROOM_CHECK" }
        };
        JSONObject jsonObj = new JSONObject(param);

        APIManager.getInstance.startRequest(jsonObj, new APIManager.RequestData(serverResult));
    }

    /// <summary>
    /// These reply handlers only forward the JSON node to the static APIManager handlers, which
    /// hold the response logic.
    /// </summary>
    void serverResultRoom(JSONNode node)
    {
        APIManager.createRoomCheckResult(node);
    }
    
    void serverResult(JSONNode node)
    {
        APIManager.friendRoomCheckResult(node);
    }

    /// <summary>
    /// Starts a Photon session for a new match: it resets state and avatars, sets the send rates,
    /// connects, and clears the previous win flags. ConnectUsingSettings is asynchronous, so
    /// creating or joining the room happens later in OnConnectedToMaster. In friend mode before a
    /// game, the creator sees the room code and the share panel, while a joiner sees the logo
    /// instead.
    /// </summary>
    public void  CreateRoom()
    {
        print("Please Wait while other player joining....");
        Initialize_State();
        Display_Avatar();

        // Photon sends up to 60 packets a second and serializes observed views 30 times a second.
        PhotonNetwork.SendRate = 60;
        PhotonNetwork.SerializationRate = 30;
        PhotonNetwork.ConnectUsingSettings();
        DataManager.Instance.iWin = DataManager.Instance.oppWin = false;
        // The rematch button goes back to its hidden start position and is turned off.
        RematchButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1204f);
        RematchButton.SetActive(false);

        if (DataManager.Instance.FriendMode  && !DataManager.Instance.GameOver)
        {
            if (!DataManager.Instance.ClickendJoinBtn)
            {
                ShowRoomIDText.text = RoomID;
                DataManager.Instance.myRoomID = RoomID;
                transform.Find("Logo").gameObject.SetActive(false);
                ShareObj.SetActive(true);
            }
            else
            {
                transform.Find("Logo").gameObject.SetActive(true);
                ShareObj.SetActive(false);
            }
        }
        else
            ShareObj.SetActive(false);
    }

    /// <summary>
    /// Scrolls the placeholder avatar strip while waiting for an opponent. Every 0.1 s, Pos.y grows
    /// by 150, and once the position passes 1455 it snaps back to OriginPos. With OriginPos.y at 0
    /// the sequence runs 150, 300 … 1350, 1500, then resets. The loop ends only when
    /// isEnteredNewPlayer is set, and the flag is cleared here so the next wait starts clean.
    /// </summary>
    public IEnumerator AvatarAnimate()
    {
        while (true)
        {
            if (DataManager.Instance.isEnteredNewPlayer)
            {
                DataManager.Instance.isEnteredNewPlayer = false;
                AvatarAnimation.SetActive(false);
                break;
            }
            Pos.y += 150f;
            AvatarRect.anchoredPosition = Pos;
            if (AvatarRect.anchoredPosition.y > 1455f)
            {
                AvatarRect.anchoredPosition = OriginPos;
                Pos.y = OriginPos.y;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Hides the coin message 1.5 s after it starts. It must be run through StartCoroutine, because
    /// calling an iterator method directly executes none of its body.
    /// </summary>
    public IEnumerator DisappearCoinMsg()
    {
        yield return new WaitForSeconds(1.5f);
        CoinMsg.SetActive(false);
    }
    /// <summary>
    /// Builds a friend room code from the current time: the milliseconds since 1970 as text, then
    /// six characters starting at index 6. For a timestamp string of 1234567890123.5 the slice is
    /// 789012, giving GR789012. The code is stored both in RoomID and in DataManager.GameRoomID.
    /// </summary>
    private void GetRoomID()
    {
        System.DateTime start = new System.DateTime(1970, 1, 1);
        System.TimeSpan diff = System.DateTime.Now - start;
        string timestamp = diff.TotalMilliseconds.ToString();
        RoomID = "GR" + timestamp.Substring(6, 6);
        DataManager.Instance.GameRoomID = RoomID;

    }
    /// <summary>
    /// Runs three seconds after the result screen opens. It hides both coin stacks and the coin
    /// total, then shows the first player's badge; ShowWinner2 does the same with the opponent's
    /// badge.
    /// </summary>
    private void ShowWinner1()
    {
        Avatar_1.transform.Find("coin_1").gameObject.SetActive(false);
        Avatar_2.transform.Find("coin_2").gameObject.SetActive(false);
        coin_Image.SetActive(false);
        totalCoins.SetActive(false);
        winner1.SetActive(true);
    }
    private void ShowWinner2()
    {
        Avatar_1.transform.Find("coin_1").gameObject.SetActive(false);
        Avatar_2.transform.Find("coin_2").gameObject.SetActive(false);
        coin_Image.SetActive(false);
        totalCoins.SetActive(false);
        winner2.SetActive(true);
    }
    /// <summary>
    /// Decides how to enter a room once connected. Challenge mode alternates on
    /// challengeRoomCreated: a connection with the flag unset creates a two-player room named
    /// GameRoomID and sets the flag, and the next one clears it and joins that name. Random mode
    /// joins a room whose tbl matches GameRoomNumber and whose isAvailable is true, and passing 0
    /// as max players leaves room size unfiltered. Friend mode creates a room named RoomID, or
    /// joins FriendRoomID when the join button was used and then clears that flag.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN.");
        if (!DataManager.Instance.FriendMode)
        {
             if (DataManager.Instance.ChallengMode)
            { 
                if (!DataManager.Instance.challengeRoomCreated)
                {
                    print("*********************");
                    DataManager.Instance.challengeRoomCreated = true;
                    PhotonNetwork.CreateRoom(DataManager.Instance.GameRoomID, new RoomOptions { MaxPlayers = 2 });    
                }
                else {
                    print("----------------------");
                    DataManager.Instance.challengeRoomCreated = false;
                    PhotonNetwork.JoinRoom(DataManager.Instance.GameRoomID);    
                }
            }
            else
            {
                var expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "tbl", DataManager.Instance.GameRoomNumber }, { "isAvailable", true } };
                PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 0);
            }
        }
        else
        {
            if (!DataManager.Instance.ClickendJoinBtn)
            {
                print("FriendMode!!!");
                PhotonNetwork.CreateRoom(RoomID, new RoomOptions { MaxPlayers = 2 });
            }
            else
            {
                print("FriendMode");
                PhotonNetwork.JoinRoom(DataManager.Instance.FriendRoomID);
                DataManager.Instance.ClickendJoinBtn = false;
            }
        }
    }
    /// <summary>
    /// Random matching found no room, so this client creates one. The same two properties are
    /// listed in CustomRoomPropertiesForLobby, which is what lets another client's JoinRandomRoom
    /// filter match this room. A null name lets the Photon server assign one. Friend mode never
    /// joins randomly, so it is excluded here.
    /// </summary>
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        if (!DataManager.Instance.FriendMode)
        {
            print("Pun CreateRoom()");
            
            var roomOps = new RoomOptions { CustomRoomPropertiesForLobby = new[] { "tbl", "isAvailable" }, CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "tbl", DataManager.Instance.GameRoomNumber }, { "isAvailable", true } }, MaxPlayers = 2, IsVisible = true };
            PhotonNetwork.CreateRoom(null, roomOps);
        }
    }
    /// <summary>
    /// Marks this client as the room creator. Outside friend mode it also draws a new GameRoomID.
    /// Random.Range with ints excludes the upper bound, so the number runs from 123456 to 987653
    /// and always has six digits, for example GR500000.
    /// </summary>
    public override void OnCreatedRoom()
    {
        DataManager.Instance.RoomCreater = true;     
        DebugText.text = "You created the GameRoom!!!";   

        if (!DataManager.Instance.FriendMode) {
            DataManager.Instance.GameRoomID = "GR" + UnityEngine.Random.Range(123456,987654).ToString();
        }
        DebugText.text = DataManager.Instance.GameRoomID;
    }
    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room.");
    }

    /// <summary>
    /// The scene name must match a scene included in the build.
    /// </summary>
    void GotoGameplayScene()
    {
        print("GO TO GAMEPLAYSCENE");
        SceneManager.LoadScene("MultiplayerGameScene");
    }

    /// <summary>
    /// Polled every frame. Before a match, a room holding two players triggers the data exchange:
    /// each client raises event 11 once with its own details, the master client raises event 12
    /// once with GameRoomID, and the avatar stop and the scene load are scheduled 4 s and 7 s
    /// later. After a match, two players means the rematch flags are checked, and a lone player
    /// means the opponent left, so the bubble says so and Photon disconnects.
    /// </summary>
    void Update()
    {
        if (!DataManager.Instance.GameOver)
        {
            if (PhotonNetwork.PlayerList.Length == 2)
           {
                print("GameRoom is fulled as 2 players. Go to GameScene.");
                PhotonConnect.Instance.roomName = PhotonNetwork.CurrentRoom.Name;
                if (!oppDataSendCheck)
                {
                    // The field order is the contract read by OnEvent code 11: puck ID, striker
                    // ID, avatar URL, name, user ID, room name. The first two must stay numeric,
                    // because the receiver parses them as ints.
                    string[] data = { DataManager.Instance.puckID.ToString(), DataManager.Instance.strikerID.ToString(), DataManager.Instance.myAvatarUrl, DataManager.Instance.UserName, DataManager.Instance.UserID, DataManager.Instance.roomName};
                    PhotonNetwork.RaiseEvent(11, data, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });

                    oppDataSendCheck = true;
                }
                if (PhotonNetwork.IsMasterClient && !roomIDSendCheck)
                {  
                    // Only the master sends its room ID, so the other client ends up with the
                    // master's GameRoomID even if it generated its own.
                    PhotonNetwork.RaiseEvent(12, DataManager.Instance.GameRoomID, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions{ Reliability = true } );
                    roomIDSendCheck = true;
                }
                if (!PhotonNetwork.IsMasterClient)
                {  
                    DebugText.text = "You joined GameRoom!!!";
                }
                Avatar_2.transform.Find("name").GetComponent<Text>().text = DataManager.Instance.OpponentName;
                Invoke("StopAvatarAni", 4f);
                Invoke("GotoGameplayScene", 7f);
            }
        }
        else
        {
            if (PhotonNetwork.PlayerList.Length == 2)
            {
                Avatar_2.GetComponent<RawImage>().texture = DataManager.Instance.OpponentAvatar;

                // The opponent asked for a rematch with event 13, and the bubble shows that
                // request.
                if (receive_isPlayAgain)
                {
                    print("*2");
                    OpponentChat.transform.Find("Text").GetComponent<Text>().text = "I want to play again !";
                    OpponentChat.SetActive(true);
                }
                // This flag is set either by event 14 or by this client's own RematchGame, so both
                // sides reach InitializeAnimation.
                if (receive_RematchClickedAgain)
                {
                    print("*4");
                    InitializeAnimation();
                }
            }
            if (PhotonNetwork.PlayerList.Length == 1)
            {
                print("*6");
                Avatar_2.GetComponent<RawImage>().texture = DataManager.Instance.OpponentAvatar;
                OpponentChat.transform.Find("Text").GetComponent<Text>().text = "Can't play right now !";
                OpponentChat.SetActive(true);

                PhotonNetwork.Disconnect();
                disconnected = true;
            }
        }
    }

    /// <summary>
    /// Ends the waiting animation by setting isEnteredNewPlayer, which the AvatarAnimate loop
    /// checks on its next tick. The soundCheck guard turns on the coin objects only the first time.
    /// The coin total is shown and the back button is hidden, so the player cannot leave once the
    /// match is starting.
    /// </summary>
    void StopAvatarAni()
    {
        DataManager.Instance.isEnteredNewPlayer = true;
        if (soundCheck == false)
        {
            soundCheck = true;
            Avatar_1.transform.Find("coin_1").gameObject.SetActive(true);
            Avatar_2.transform.Find("coin_2").gameObject.SetActive(true);
        }
        coin_Image.SetActive(true);
        totalCoins.SetActive(true);
        backButtonObj.SetActive(false);
    }

    /// <summary>
    /// Downloads the opponent's avatar from oppAvatarUrl. The texture is stored in DataManager
    /// before the image is loaded into it, and because it is the same object, the stored reference
    /// ends up holding the downloaded image.
    /// </summary>
    IEnumerator LoadFromUrl()
    {       
        var www = new WWW(DataManager.Instance.oppAvatarUrl);
        Texture2D avatarTexture = new Texture2D(128, 128, TextureFormat.DXT1, false);
        yield return www;

        DataManager.Instance.OpponentAvatar = avatarTexture;
        www.LoadImageIntoTexture(avatarTexture);
        www.Dispose();
        Avatar_2.GetComponent<RawImage>().texture = DataManager.Instance.OpponentAvatar;
    }
    /// <summary>
    /// A rematch starts with a server check, and its reply goes through rematchRoomCheckResult.
    /// </summary>
    public void onClickRematchButton()
    {
        SendRematchCheck();
    }
    /// <summary>
    /// One step of the two-step rematch handshake. If the opponent has already asked
    /// (receive_isPlayAgain), this answers with event 14 and also sets the local flag, so Update
    /// starts the new match on this side too. Otherwise it sends event 13 as the first request and
    /// waits for the opponent's answer.
    /// </summary>
    public void RematchGame()
    {
        MyChat.transform.Find("Text").GetComponent<Text>().text = "I want to play again !";
        MyChat.SetActive(true);
        if (DataManager.Instance.SoundPermission)
            RematchAudio.Play();

        if (receive_isPlayAgain) { 
            print("*3");
            RematchClickAgain = true;
            PhotonNetwork.RaiseEvent(14, RematchClickAgain, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions{ Reliability = true } );
            receive_RematchClickedAgain = true;
        }
        else 
        { 
            isPlayAgain = true;
            PhotonNetwork.RaiseEvent(13, isPlayAgain, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions{ Reliability = true } );
        }
    }
    /// <summary>
    /// Leaves the lobby. It clears the creator flag, stops the coroutine kept in
    /// DataManager.CorutineCheck, shows an interstitial ad when leaving a result screen, then tears
    /// down the Photon session.
    /// </summary>
    public void onClickBackButton()
    {
        DataManager.Instance.RoomCreater = false;
        StopCoroutine(DataManager.Instance.CorutineCheck);
        if (DataManager.Instance.SoundPermission) {
            audioSrc.Play();
        }
        if (DataManager.Instance.GameOver){
            AdsManager.instance.interstitial_Admob();
        }

        DisconnectPhoton();
    }
    /// <summary>
    /// Sends REMATCH_ROOM_CHECK with the current room name and GameRoomID, and the server's reply
    /// is passed on to APIManager.
    /// </summary>
    public void SendRematchCheck()
    {
        if (DataManager.Instance.SoundPermission) {
            audioSrc.Play();
        }
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "phone", DataManager.Instance.PhoneNumber },
            { "roomName", DataManager.Instance.roomName },
            { "roomID", DataManager.Instance.GameRoomID },
            { "TAG", "REMATCH_ROOM_CHECK" }
        };
        JSONObject jsonObj = new JSONObject(param);

        APIManager.getInstance.startRequest(jsonObj, new APIManager.RequestData(rematchRoomCheckResult));
    }

    void rematchRoomCheckResult(JSONNode node)
    {
        APIManager.rematchRoomCheckResult(node);
    }

    /// <summary>
    /// Returns to the price setting screen. It disconnects Photon, clears the game result and the
    /// opponent's details so a new search starts clean, and deactivates this screen's object; the
    /// lines after that still run, because deactivation does not stop the current method. The
    /// scrolling image is put back at its start, and the opponent's avatar reverts to the Avatar1
    /// texture from Resources.
    /// </summary>
    void DisconnectPhoton()
    {
        print("I leave on the photonNetwork. BYEBYE!!!!!!!!!");
        AvatarAnimation.transform.Find("Viewport").Find("Content").Find("Image").GetComponent<RectTransform>().anchoredPosition = new Vector2(11f, 6);

        PhotonNetwork.Disconnect();

        DataManager.Instance.GameOver = false;
        DataManager.Instance.iWin = DataManager.Instance.oppWin = false;
        DataManager.Instance.isEnteredNewPlayer = false;

        PriceSettingScreen.SetActive(true);
        AvatarAnimation.SetActive(true);
        this.gameObject.SetActive(false);

        DataManager.Instance.OpponentName = "";
        Avatar_2.transform.Find("name").GetComponent<Text>().text = "";
       
        DataManager.Instance.oppAvatarUrl = null;
        DataManager.Instance.OpponentAvatar = Resources.Load<Texture2D>("Avatar1");
    }
    /// <summary>
    /// Receives events raised by the other client, and any other code is ignored. Code 11 unpacks
    /// the player data in the order Update sends it, and int.Parse throws if the first two fields
    /// are not numbers. The received room name goes through SelectGameRoom, so the fee labels and
    /// GameFee follow it, and the avatar is fetched only when its URL contains http. Code 12 sets
    /// the shared GameRoomID, and codes 13 and 14 set the rematch flags that Update polls.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        byte eventCode = photonEvent.Code;

        if (eventCode == 11)
        {
            string[] data = (string[])photonEvent.CustomData;
            DataManager.Instance.oppPuckID = System.Int32.Parse(data[0]);
            DataManager.Instance.oppStrikerID = System.Int32.Parse(data[1]);
            DataManager.Instance.oppAvatarUrl = data[2];
            DataManager.Instance.OpponentName = data[3];
            DataManager.Instance.OpponentID = data[4];
            DataManager.Instance.roomName = data[5];
            SelectGameRoom(DataManager.Instance.roomName);
            if (DataManager.Instance.oppAvatarUrl.Contains("http"))
                StartCoroutine(LoadFromUrl());
            print("******* Received Opponent All Data ********");
        }
        if (eventCode == 12)
        {
            DataManager.Instance.GameRoomID = (string)photonEvent.CustomData;
        }
        if (eventCode == 13)
        {
            print("*1");
            receive_isPlayAgain =(bool) photonEvent.CustomData;
        }
        if(eventCode == 14)
        {
            receive_RematchClickedAgain = (bool) photonEvent.CustomData;
        }
    }

    /// <summary>
    /// Resets the screen for a rematch: it hides both bubbles, puts the rematch button away,
    /// restarts the avatar and coin animations and hides the winner badges. It then schedules the
    /// gameplay scene, with the master client waiting 4 s and the other client 5 s.
    /// </summary>
    void InitializeAnimation()
    {
        print("*5");
        backButtonObj.SetActive(false);
        OpponentChat.SetActive(false);
        MyChat.SetActive(false);

        OpponentChat.transform.Find("Text").GetComponent<Text>().text = "I want to play again !";
        MyChat.transform.Find("Text").GetComponent<Text>().text = "I want to play again !";

        RematchButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1204f);
        RematchButton.SetActive(false);

        Avatar_1.GetComponent<Animation>().enabled = true;
        Avatar_2.GetComponent<Animation>().enabled = true;

        Avatar_1.transform.Find("coin_1").Find("CoinLeftAni").gameObject.SetActive(true);
        Avatar_2.transform.Find("coin_2").Find("CoinRightAni").gameObject.SetActive(true);
        Avatar_1.transform.Find("coin_1").Find("GameOverAni").gameObject.SetActive(false);
        Avatar_2.transform.Find("coin_2").Find("GameOverAni").gameObject.SetActive(false);
        Avatar_1.transform.Find("coin_1").gameObject.SetActive(true);
        Avatar_2.transform.Find("coin_2").gameObject.SetActive(true);

        totalCoins.SetActive(true);
        coin_Image.SetActive(true);

        winner1.SetActive(false);
        winner2.SetActive(false);

        if (PhotonNetwork.IsMasterClient)
            Invoke("GotoGameplayScene",4f);
        else
            Invoke("GotoGameplayScene", 5f);

    }
}
