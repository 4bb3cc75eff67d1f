// The turn rules of both boards: GameManagerAI.NewTurn (practice, GameScene) and GameManager.NewTurn
// (online, MultiplayerGameScene, played as the room's maker: black, moving first), and where
// Pucks.ReturnToBoard puts a puck back. Pucks are pocketed for real (put on a pocket, the physics
// does the rest); NewTurn is called as the board calls it once a shot has settled.
using UnityEngine;
using Xunit;

public class TurnRuleTests : GameTest
{
    dynamic gm;     // GameManagerAI or GameManager: the rules read the same fields
    bool online;
    Transform board;

    void Board(bool online, bool logIn = false)
    {
        this.online = online;
        Open();
        if (logIn) LogIn("9876543210", "ravi123");
        DataManager.Instance.RoomCreater = online;
        Do("scene " + (online ? "MultiplayerGameScene" : "GameScene"), "wait 0.1");
        gm = online ? GameManager.Instance : GameManagerAI.Instance;
        board = Find("Canvas/Board").transform;
    }

    bool MyTurn => online ? Active("Canvas/MyTimer") && !Active("Canvas/OppTimer") : Active("Canvas/BlackSelect") && !Active("Canvas/WhiteSelect");

    Transform Puck(string name) => board.Find("Pucks/" + name) ?? board.Find(name);

    /// <summary>Puts pucks (or the striker) on the pockets, one a pocket, and lets them fall.</summary>
    void Pocket(params string[] names)
    {
        for (int i = 0; i < names.Length; i++)
            Puck(names[i]).position = board.Find(new[] { "pool_left", "pool_right", "pool_bottom_left", "pool_bottom_right" }[i]).position;
        Do("wait 1");
    }

    /// <summary>The turn ends. The practice striker's computer turn is cut short too: its placement would
    /// otherwise come 2 s later, on whoever's turn it is then.</summary>
    void NewTurn()
    {
        gm.NewTurn();
        if (!online) { GameManagerAI.Instance.strikerAI.CancelInvoke(); GameManagerAI.Instance.strikerAI.StopAllCoroutines(); }
        Do("wait 0.04");
    }

    [Theory, InlineData(false), InlineData(true)]
    public void OwnPuckKeepsTheTurnAnOpponentsPuckOrThePocketedStrikerPassesIt(bool online)
    {
        Board(online);
        Pocket("puck_b0");
        NewTurn();
        Assert.True(MyTurn, "own puck: the turn stays");
        Pocket("puck_w0");
        NewTurn();
        Assert.False(MyTurn, "the opponent's puck: the turn passes");
        Assert.Equal(("1", "1"), (Text("Canvas/ScoreBlack"), Text("Canvas/ScoreWhite")));
        Pocket("puck_w1", "Striker");
        if (online) Assert.True(Active("Canvas/FoulScreen"));
        NewTurn();
        Assert.True(MyTurn, "the opponent's striker fell with his puck: the turn passes");
        Assert.Equal("2", Text("Canvas/ScoreWhite"));
        Assert.True(Find("Canvas/Board/Striker").GetComponent<CircleCollider2D>().enabled, "the striker is back");
    }

    [Theory, InlineData(false), InlineData(true)]
    public void PocketedRedMustBeCoveredByTheNextShotOrItComesBack(bool online)
    {
        Board(online);
        Pocket("puck_red");
        Assert.True(Active("Canvas/RedPuck_Image1"));
        NewTurn();
        Assert.True(MyTurn, "the red pocketed: the turn stays to cover it");
        NewTurn();                                        // the next shot pockets nothing
        Assert.False(MyTurn);
        Assert.False(Active("Canvas/RedPuck_Image1"));
        Assert.True(Puck("puck_red").gameObject.activeSelf, "the red is back on the board");
        Assert.InRange(((Vector2)Puck("puck_red").localPosition - new Vector2(0, online ? 0 : -30)).magnitude, 0, 40);   // in the middle

        NewTurn();
        Pocket("puck_red");
        NewTurn();
        Pocket("puck_b0");
        NewTurn();
        Do("wait 0.6");
        Assert.True(Active("Canvas/RedPuck_Image1/CoveredMsg"), "the red covered");
        Assert.True(MyTurn);
        Assert.False(Puck("puck_red").gameObject.activeSelf);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void NinthPuckComesBackWhileTheRedIsOnTheBoardAndWinsOnceItIsCovered(bool online)
    {
        Board(online, logIn: true);
        int winnings = Server.Backend.Players[0].winnings;
        for (int i = 0; i < 8; i++) Puck("puck_b" + i).gameObject.SetActive(false);
        gm.scoreBlack = 8;                                // as the earlier shots left it
        Pocket("puck_b8");
        NewTurn();
        Assert.Equal("8", Text("Canvas/ScoreBlack"));
        Assert.True(Puck("puck_b0").gameObject.activeSelf, "a black puck is back on the board");
        Assert.False(MyTurn, "the ninth before the red is a foul");
        NewTurn();
        Assert.True(Active("Canvas/Board/Pucks/puck_red/Effect"), "the red glows for the player at eight");

        Pocket("puck_red");
        NewTurn();
        Pocket("puck_b0");
        NewTurn();
        Assert.True(Active("Canvas/WinnerScreen"));
        Assert.Equal(online ? "YOU WIN!" : "You Win!", Text("Canvas/WinnerScreen/GameWinScreen/WinnerText"));
        UntilScene(online ? "LobbyScene" : "LobiScene");
        if (online) Until(() => Server.Backend.Players[0].winnings == winnings + 9, "the win paid");
    }

    [Fact]
    public void ReturnedPuckTakesTheFirstFreeStartSpot()
    {
        Board(true);
        Do("scene MultiplayerGameScene", "wait 0.1");   // a new game's board: the spots of the one before went with it
        board = Find("Canvas/Board").transform;
        Pocket("puck_b3");
        var b3 = Puck("puck_b3");
        Assert.False(b3.gameObject.activeSelf);
        b3.GetComponent<Pucks>().ReturnToBoard();
        Assert.True(b3.gameObject.activeSelf && b3.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(new Vector2(85.5f, 49.4f), ((RectTransform)b3).anchoredPosition);   // its own spot, the only free one

        ((RectTransform)Puck("puck_w0")).anchoredPosition = new Vector2(250, 250);        // knocked off its spot
        Pocket("puck_b8");
        Puck("puck_b8").GetComponent<Pucks>().ReturnToBoard();
        Assert.Equal(new Vector2(57, 0), ((RectTransform)Puck("puck_b8")).anchoredPosition);   // w0's spot comes first
        Pocket("puck_b7");
        Puck("puck_b7").GetComponent<Pucks>().ReturnToBoard();
        Assert.Equal(new Vector2(0, -98.7f), ((RectTransform)Puck("puck_b7")).anchoredPosition);   // b8 stands on w0's spot
    }
}
