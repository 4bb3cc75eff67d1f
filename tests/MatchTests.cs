// The matches: practice against the computer (GameScene) and online between two players (LobbyScene's
// table, the Photon room, MultiplayerGameScene), a friend's room by its code, and the lobby after a game.
// Board facts (the example's scenes): the canvas sits at the screen's centre at scale 1, so world units are
// screen pixels; the practice board's centre is (0,-30) and the online board's (0,0) in the canvas.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    const string Ravi = "9876543210", Priya = "9123456780";
    static readonly Vector2 Centre = new Vector2(540, 960);   // the canvas centre on the screen

    static string At(Vector2 screen) => screen.x.ToString(CultureInfo.InvariantCulture) + " " + screen.y.ToString(CultureInfo.InvariantCulture);

    /// <summary>A shot: the pointer pulled from the striker by (dx, dy) screen pixels, then let go.</summary>
    string Shoot(string striker, float dx, float dy)
    {
        Vector2 s = Find(striker).transform.position, p = s - new Vector2(dx, dy);
        return Do("drag " + striker + " " + At(p), "release " + striker + " " + At(p));
    }

    /// <summary>Puts pucks in the pockets (at most two a pocket at once, apart), as a shot would.</summary>
    void Pocket(Transform board, params string[] pucks)
    {
        for (int i = 0; i < pucks.Length; i++)
        {
            if (i > 0 && i % 8 == 0) Game.Step(3);   // the first ones' colliders are off by now
            var pocket = board.Find(new[] { "pool_left", "pool_right", "pool_bottom_left", "pool_bottom_right" }[i % 4]).localPosition;
            var inward = new Vector2(-Mathf.Sign(pocket.x), -Mathf.Sign(pocket.y)) * 40;
            ((RectTransform)board.Find("Pucks/" + pucks[i])).anchoredPosition = (Vector2)pocket + (i / 4 % 2 == 0 ? new Vector2(inward.x, 0) : new Vector2(0, inward.y));
        }
    }

    /// <summary>Runs this player's frames at about the second player's real-time pace until the condition holds.</summary>
    void Live(Func<bool> condition, string what, Peer two = null, double seconds = 60)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what + "\n" + Game.Log + (two == null ? "" : "\n---- second player\n" + two.Output));
            Game.Frame();
            Thread.Sleep(15);
        }
    }

    /// <summary>The second player's `show PATH` answer, "(active) at (x,y)" or "(inactive) at ...", asked
    /// again until it starts with <paramref name="expect"/> (events may still be on the way).</summary>
    string Shows(Peer two, string path, string expect)
    {
        string answer = null;
        Live(() =>
        {
            int from = two.Output.Length;
            two.Send("show " + path);
            var end = DateTime.UtcNow.AddSeconds(5);
            Match m;
            while (!(m = Regex.Match(two.Output.Substring(from), Regex.Escape(path) + @" (\((in)?active\) at \(.*?\))")).Success && DateTime.UtcNow < end)
            {
                Game.Frame();
                Thread.Sleep(15);
            }
            answer = m.Success ? m.Groups[1].Value : null;
            return answer != null && answer.StartsWith(expect);
        }, path + " " + expect + " on the second player's board (last: " + answer + ")", two, 30);
        return answer;
    }

    void Sees(Peer two, string text) => Live(() => two.Output.Contains(text), "the second player to show \"" + text + "\"", two);

    Peer SecondLoggedIn(string phone, string password)
    {
        var two = Second();
        two.Send("type Canvas/LoginPanel/Phone " + phone, "type Canvas/LoginPanel/Password " + password, "tap Canvas/LoginPanel/LoginBtn");
        Sees(two, "[scene] StartScene");
        Thread.Sleep(1000);   // the home screen's answers come in
        return two;
    }

    [Fact]
    public void PracticeShotPocketsKeepsTheTurnThenTheComputerShoots()
    {
        Open();
        UnityEngine.Random.InitState(7);   // the computer's spot on its baseline
        Do("scene GameScene", "wait 0.1");
        var gm = GameManagerAI.Instance;
        var striker = (RectTransform)Find("Canvas/Board/Striker").transform;
        Do("drag Canvas/Bar/striker " + At(Centre + new Vector2(100, -570)));
        Assert.Equal(new Vector2(100, -377), striker.anchoredPosition);
        Do("drag Canvas/Bar/striker " + At(Centre + new Vector2(-400, -570)));
        Assert.Equal(new Vector2(-275, -377), striker.anchoredPosition);   // the knob stays on the bar

        // A black puck lies between the striker and the bottom left pocket: a soft shot pockets it.
        Vector2 toPocket = ((Vector2)Find("Canvas/Board/pool_bottom_left").transform.localPosition - striker.anchoredPosition).normalized;
        ((RectTransform)Find("Canvas/Board/Pucks/puck_b6").transform).anchoredPosition = striker.anchoredPosition + toPocket * 75;
        Shoot("Canvas/Board/Striker", toPocket.x * 60, toPocket.y * 60);
        Assert.True(gm.strikerAI.isReleased);
        Until(() => !gm.strikerAI.isReleased, "the shot to settle");
        Assert.Equal(("1", "0", false), (Text("Canvas/ScoreBlack"), Text("Canvas/ScoreWhite"), Find("Canvas/Board/Pucks/puck_b6").activeSelf));
        Assert.True(Active("Canvas/BlackSelect") && !Active("Canvas/WhiteSelect"), "the player keeps the turn");
        Assert.Equal(new Vector2(0, -377), striker.anchoredPosition);

        // A shot into the near cushion pockets nothing: the computer places, aims and shoots, then the turn is back.
        Shoot("Canvas/Board/Striker", 0, -40);
        Until(() => Active("Canvas/WhiteSelect"), "the computer's turn");
        Assert.Equal(317, striker.anchoredPosition.y);
        Assert.Contains("takes no drag", Do("drag Canvas/Bar/striker " + At(Centre + new Vector2(100, -570))));
        Until(() => Active("Canvas/Board/Striker/arrow"), "the computer's aim");
        Until(() => gm.strikerAI.isReleased, "the computer's shot");
        Until(() => Active("Canvas/BlackSelect"), "the turn back", 60);
        Assert.Equal(-377, striker.anchoredPosition.y);
        Do("tap Canvas/SettingsBtn", "tap Canvas/Settings/Quit");   // practice is opened from LobiScene
        UntilScene("LobiScene");
    }

    [Fact]
    public void ComputerShootsAfterItsSweepMeetsNoWhiteOrRedPuck()
    {
        Open();
        UnityEngine.Random.InitState(7);
        Do("scene GameScene", "wait 0.1");
        foreach (var puck in Enumerable.Range(0, 9).Select(i => "puck_w" + i).Append("puck_red")) Find("Canvas/Board/Pucks/" + puck).SetActive(false);
        Shoot("Canvas/Board/Striker", 0, -40);
        Until(() => Active("Canvas/WhiteSelect"), "the computer's turn");
        Until(() => GameManagerAI.Instance.strikerAI.isReleased, "the computer's shot", 30);
    }

    [Fact]
    public void FriendsRoomIsMadeWithACodeAndJoinedByIt()
    {
        Open();
        LogIn(Ravi, "ravi123");
        Do("wait 1");
        var two = SecondLoggedIn(Priya, "priya123");
        var coins = (ravi: ServerPlayer(Ravi).Coins, priya: ServerPlayer(Priya).Coins);
        // The Friends button of the newer home screen asks for a friend's table; its bet screen is not in src/.
        Do("scene LobiScene", "tap Canvas/Lobi/Friends", "scene LobbyScene", "tap Canvas/Price/Room1", "tap Canvas/Price/Play");
        Live(() => PhotonNetwork.CurrentRoom != null, "the friend's room");
        string code = Text("Canvas/Lobby/Share/RoomID");
        Assert.Matches("^GR[0-9]{6}$", code);
        Assert.Equal(code, PhotonNetwork.CurrentRoom.Name);
        Assert.True(Active("Canvas/Lobby/Share"));

        two.Send("scene LobiScene", "tap Canvas/Lobi/Friends", "scene LobbyScene", "type Canvas/Price/FriendRoom GR000000", "tap Canvas/Price/Join");
        Sees(two, "[popup] You do not have enough coins for this table.");   // what an unknown code gets
        two.Send("type Canvas/Price/FriendRoom " + code, "tap Canvas/Price/Join");
        Live(() => PhotonNetwork.PlayerList.Length == 2, "the friend in the room", two);
        Live(() => Scene == "MultiplayerGameScene" && two.Output.Contains("[scene] MultiplayerGameScene"), "both at the board", two);
        Assert.Equal(code, Text("Canvas/RoomID"));
        Live(() => (ServerPlayer(Ravi).Coins, ServerPlayer(Priya).Coins) == (coins.ravi - 20, coins.priya - 20), "both paying the 2nd table's fee", two);   // the table came with the code
    }

    [Fact]
    public void LobbyAfterALostMatchShowsTheResultAndWantsTheFeeForARematchOrATable()
    {
        Open(null, data => { data["players"][0]["deposit"] = 0; data["players"][0]["winnings"] = 0; });
        LogIn(Ravi, "ravi123");
        int lost = ServerPlayer(Ravi).lose;
        var dm = DataManager.Instance;
        (dm.GameOver, dm.oppWin, dm.OpponentName) = (true, true, "Priya");   // as the lost match left them
        Do("scene LobbyScene");
        Assert.Equal(("Ravi", "Priya"), (Text("Canvas/Lobby/Avatar1/name"), Text("Canvas/Lobby/Avatar2/name")));
        Assert.True(Active("Canvas/Lobby/Avatar2/coin_2/GameOverAni"), "the stake goes to the opponent");
        Until(() => Active("Canvas/Lobby/Winner2"), "the result");
        Until(() => ServerPlayer(Ravi).lose == lost + 1, "the loss counted");
        Do("tap Canvas/Lobby/Rematch");
        Until(() => Active("Canvas/Lobby/NotEnough"), "the rematch refused");
        Assert.False(Active("Canvas/Lobby/MyChat"));
        Do("tap Canvas/Lobby/NotEnough/OK", "tap Canvas/Lobby/Back", "tap Canvas/Price/Play");   // a new table needs the fee too
        Until(() => Active("Canvas/CoinMsg"), "the table refused");
        Assert.True(Active("Canvas/Price") && !Active("Canvas/Lobby/NotEnough"));
    }

    [Fact]
    public void OnlineMatchMirrorsTheBoardPassesTurnsPaysTheWinnerAndRematches()
    {
        Open();
        LogIn(Ravi, "ravi123");
        Do("wait 1");
        var two = SecondLoggedIn(Priya, "priya123");
        var (winnings, wins, losses) = (ServerPlayer(Ravi).winnings, ServerPlayer(Ravi).win, ServerPlayer(Priya).lose);

        Do("scene LobbyScene", "tap Canvas/Price/Room0", "tap Canvas/Price/Play");
        Live(() => PhotonNetwork.CurrentRoom != null, "the room made");
        Assert.True(DataManager.Instance.RoomCreater);
        two.Send("scene LobbyScene", "tap Canvas/Price/Room0", "tap Canvas/Price/Play");
        Live(() => Scene == "MultiplayerGameScene" && two.Output.Contains("[scene] MultiplayerGameScene"), "both at the board", two);
        Live(() => DataManager.Instance.OppPhoneHeight != 0, "the screen sizes", two);
        Assert.Equal("Priya", Text("Canvas/Opponent/Name"));

        // Ravi moves first: his bar's knob moves Priya's striker (her board is turned), his aim shows on hers.
        Do("drag Canvas/Bar/striker " + At(Centre + new Vector2(100, -540)));
        Shows(two, "Canvas/Board/Striker", "(active) at (-100,345)");
        string pointer = At((Vector2)Find("Canvas/Board/Striker").transform.position - new Vector2(0, 200));
        Do("drag Canvas/Board/Striker " + pointer);
        Shows(two, "Canvas/Board/Striker/arrow", "(active)");
        Do("release Canvas/Board/Striker " + pointer);   // the break: her board replays his snapshots
        Live(() => GameManager.Instance.IsWhiteTurn, "the turn to pass to Priya", two);
        var b7 = ((RectTransform)Find("Canvas/Board/Pucks/puck_b7").transform).anchoredPosition;
        Assert.NotEqual(new Vector2(0, -98.7f), b7);
        var mirrored = Regex.Match(Shows(two, "Canvas/Board/Pucks/puck_b7", "(active) at ("), @"^\(active\) at \((.*),(.*)\)");
        Assert.InRange(float.Parse(mirrored.Groups[1].Value, CultureInfo.InvariantCulture), -b7.x - 3, -b7.x + 3);
        Assert.InRange(float.Parse(mirrored.Groups[2].Value, CultureInfo.InvariantCulture), -b7.y - 3, -b7.y + 3);

        // Priya's weak shot down onto her near cushion pockets nothing: the turn comes back.
        two.Send("drag Canvas/Board/Striker 540 655", "release Canvas/Board/Striker 540 655");
        Live(() => !GameManager.Instance.IsWhiteTurn, "the turn back to Ravi", two);

        // The rest of Ravi's match: the red and eight black pucks fall in one shot (the turn stays,
        // the red to cover), then the ninth covers it and wins.
        void Win()
        {
            var board = Find("Canvas/Board").transform;
            Pocket(board, "puck_red", "puck_b0", "puck_b1", "puck_b2", "puck_b3", "puck_b4", "puck_b5", "puck_b6", "puck_b7");
            Do("wait 1");
            Shoot("Canvas/Board/Striker", 0, -40);
            Live(() => !GameManager.Instance.striker.isReleased, "the red pocketed", two);
            Assert.Equal(("8", false), (Text("Canvas/ScoreBlack"), GameManager.Instance.IsWhiteTurn));
            Pocket(board, "puck_b8");
            Do("wait 1");
            Shoot("Canvas/Board/Striker", 0, -40);
            Live(() => Active("Canvas/WinnerScreen"), "the win", two);
        }
        Win();
        GameManager.Instance.OnEvent(new ExitGames.Client.Photon.EventData { Code = 26 });   // she leaves the game he has won
        Assert.Equal("YOU WIN!", Text("Canvas/WinnerScreen/GameWinScreen/WinnerText"));
        Sees(two, "OPPONENT WINS!");
        Live(() => ServerPlayer(Ravi).winnings == winnings + 9, "the win paid", two);

        // Back in the lobby: each sees the result; both ask for a rematch and are at the board again.
        Live(() => Scene == "LobbyScene" && Active("Canvas/Lobby/Winner1"), "the result", two);
        Sees(two, "Your opponent wins.");
        Live(() => (ServerPlayer(Ravi).win, ServerPlayer(Priya).lose) == (wins + 1, losses + 1), "the result counted", two);
        Assert.Equal(winnings + 9, ServerPlayer(Ravi).winnings);   // paid once
        Do("tap Canvas/Lobby/Rematch");
        Live(() => Active("Canvas/Lobby/MyChat"), "the rematch asked", two);
        Sees(two, "[popup] I want to play again !");   // her lobby shows his wish
        two.Send("tap Canvas/Lobby/Rematch");
        Live(() => Scene == "MultiplayerGameScene" && two.Output.Split("[scene] MultiplayerGameScene").Length == 3, "the rematch", two);

        // He wins again; she leaves the lobby ("Can't play right now" on his), and his new 1st table gets a room.
        Do("wait 1");
        Win();
        Live(() => Scene == "LobbyScene" && two.Output.Split("[scene] LobbyScene").Length == 4, "both in the lobby", two);
        two.Send("tap Canvas/Lobby/Back");
        Live(() => Game.Log.Contains("Can't play right now"), "her leaving", two);
        Do("tap Canvas/Lobby/Back", "tap Canvas/Price/Room0", "tap Canvas/Price/Play");
        Live(() => PhotonNetwork.CurrentRoom != null, "a room at the new table", two);
        Assert.DoesNotMatch("NullReferenceException|A roomname is required", Game.Log);
    }
}
