using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player and session data of the older screens; the first instance is kept across scene loads
/// and any later copy destroys its own object.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager Instance { get; private set; }

    // Account
    public string UserID = "", UserName = "", PhoneNumber = "", myEmail = "", myAvatarUrl = "";
    public string myReferCode = "", inputedReferCode = "", otpCode = "", myMsg = "", adminMsg = "";
    public bool FBlogin, registerCheck, ForgetPasswordCheck, IsUpdatedVersion, NotifyPermission;
    public int BlockInfo, CurrentCoinMy, BonusCoinMy, DepositCoinMy, WithdrawableCoin_My, TotalWin;
    public int spinCheck, withdrawCheck;

    // Items
    public int puckID, strikerID, boardID;
    public string EarnedPuck = "", EarnedStriker = "", EarnedBoard = "";
    public Texture2D MyAvatar, MyPuck, MyStriker, MyBoard;

    // Table and match
    public string roomName = "", GameRoomID = "", myRoomID = "", FriendRoomID = "";
    public int GameFee, GameRoomNumber, WinningCoins, LeftCoins, RightCoins;
    public bool AIMode, FriendMode, ChallengMode, ClickendJoinBtn, LeaveRoomCheck, isGameType1;
    public bool GameOver, iWin, oppWin, RoomCreater, isEnteredNewPlayer, challengeRoomCreated;
    public string challengePhone = "", requestUserPhone = "";
    public Coroutine CorutineCheck;

    // Opponent
    public string OpponentName = "", OpponentID = "", oppAvatarUrl = "";
    public int oppPuckID, oppStrikerID, OppPhoneWidth, OppPhoneHeight, PuckMoveCount;
    public Texture2D OpponentAvatar, oppPuck, oppStriker;

    // Downloaded avatars of the leaderboards and the online list
    public Texture2D[] leaderBoardAvatar1 = new Texture2D[50];
    public Texture2D[] leaderBoardAvatar2 = new Texture2D[50];
    public Texture2D[] leaderBoardAvatar3 = new Texture2D[50];
    public Texture2D[] onlineUserAvatars = new Texture2D[50];

    bool? soundPermission;
    /// <summary>
    /// Follows the stored "Sound" flag ("1" is on) until a screen sets it for the session.
    /// </summary>
    public bool SoundPermission
    {
        get { return soundPermission ?? PlayerPrefs.GetString("Sound") == "1"; }
        set { soundPermission = value; }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// "AVTAR-&lt;name&gt;" loads Resources/Avtar/&lt;name&gt;, a URL is downloaded, anything else shows
    /// the default picture.
    /// </summary>
    public void updatePicFromAvatar(RawImage image, string avatar)
    {
        if (avatar.StartsWith("AVTAR-"))
        {
            image.texture = Resources.Load<Texture2D>("Avtar/" + avatar.Substring(6));
        }
        else if (avatar.StartsWith("http"))
        {
            StartCoroutine(LoadAvatar(image, avatar));
        }
        else
        {
            image.texture = Resources.Load<Texture2D>("images/user-default");
        }
    }

    IEnumerator LoadAvatar(RawImage image, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (image == null) yield break;
        if (!string.IsNullOrEmpty(www.error))
        {
            image.texture = Resources.Load<Texture2D>("images/user-default");
            yield break;
        }
        Texture2D texture = new Texture2D(128, 128, TextureFormat.DXT1, false);
        www.LoadImageIntoTexture(texture);
        image.texture = texture;
    }
}
