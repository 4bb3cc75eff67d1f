// The home screens: the older StartScene (coins, messages, transactions, challenges, leaderboard,
// daily spin, refer & earn), the newer LobiScene's online players and share, and the lobby's report,
// tables and coin counters.
using System;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Ravi and Priya log in with the passwords ravi123 and priya123, which the server's data file
    /// must hold; Guest only ever appears as a phone inside requests posted to the server.
    /// </summary>
    const string Ravi = "9876543210", Priya = "9123456780", Guest = "0000000000";

    /// <summary>A backend request as another game sends it: the TAG form posted to the server.</summary>
    void Post(params (string k, string v)[] fields)
    {
        // A new client for each call, blocked on with Result so the test thread waits for the
        // answer; EnsureSuccessStatusCode throws on a non-success status, so a refused request
        // fails the test at once. ToDictionary throws if the same key is passed twice.
        using var http = new HttpClient();
        http.PostAsync(Url, new FormUrlEncodedContent(fields.ToDictionary(f => f.k, f => f.v))).Result.EnsureSuccessStatusCode();
    }

    /// <summary>Waits (in real time, running this game's frames) until the second player printed the text so many times.</summary>
    void Shown(Peer peer, string text, int times)
    {
        // Counts occurrences by splitting: text printed n times leaves n + 1 pieces, so "x A y A"
        // split on "A" gives 3 pieces, which counts as 2. Peer.WaitFor only checks Contains, which
        // is why a repeated message needs this.
        var end = DateTime.UtcNow.AddSeconds(30);
        while (peer.Output.Split(text).Length - 1 < times)
        {
            Assert.True(DateTime.UtcNow < end, "the second player never printed \"" + text + "\" " + times + " times\n" + peer.Output);
            // Steps this game's frames while waiting, so the first player keeps exchanging
            // requests with the server while the second acts.
            Game.Step(1);
        }
    }

    /// <summary>
    /// The direct children of the object at the path, in hierarchy order, inactive ones included;
    /// Find throws if the path resolves to nothing.
    /// </summary>
    static Transform[] Rows(string path) => Find(path).transform.Cast<Transform>().ToArray();

    /// <summary>
    /// Prefers an InputField's text and falls back to a Text component, the same rule GameTest.Text
    /// uses for a whole path.
    /// </summary>
    static string RowText(Transform row, string path) =>
        row.Find(path).GetComponent<InputField>()?.text ?? row.Find(path).GetComponent<Text>().text;

    [Fact]
    public void HomeScreenShowsTheServersCoinsMessagesTransactionsReferBonusAndVersion()
    {
        // The first game_constrains entry gets app_version "1.1", which this test later expects to
        // raise the AppVersionCheck notice.
        Open(null, d => d["settings"]["game_constrains"][0]["app_version"] = "1.1");
        LogIn(Ravi, "ravi123");
        var me = ServerPlayer(Ravi);
        // The lists arrive from the server after the scene starts, so the test waits for the
        // counts the data file gives: one purchase, three received messages and a non-empty coin
        // label.
        Until(() => Rows("Canvas/Transactions/Purchase/Content").Length == 1 && Rows("Canvas/Messages/Received/Content").Length == 3 && Text("Canvas/Start/Coins") != "", "the home lists and coins");
        Assert.Equal(me.Coins.ToString(), Text("Canvas/Start/Coins"));
        Assert.Equal(me.bonus.ToString(), Text("Canvas/Start/BonusCoins"));
        // Coins, bonus and puck on screen must all match the server's record of the same player.
        Assert.Equal(me.puck, DataManager.Instance.EarnedPuck);
        Assert.Equal(new[] { "My deposit has not arrived." }, Rows("Canvas/Messages/Sent/Content").Select(r => RowText(r, "InputField")));
        Assert.Equal(new[] { "Weekend tournament: double prizes on the 5th table!", "It is credited now, sorry for the delay.", "Welcome to the game." },
            Rows("Canvas/Messages/Received/Content").Select(r => RowText(r, "InputField")));
        // The new-message badge on the Messages button counts as part of the home state under
        // test.
        Assert.True(Active("Canvas/Start/MessagesBtn/NewMessage"));
        Assert.Equal(new[] { "WD1001 2024-05-03 18:20:00 100 Success", "WD1002 2024-05-05 12:00:00 45 Pending" },
            Rows("Canvas/Transactions/Withdraw/Content").Select(r => string.Join(" ", RowText(r, "title1/text"), RowText(r, "Date"), RowText(r, "Amount"), RowText(r, "Statue/success"))));
        Assert.Equal("DP2001 300", string.Join(" ", Rows("Canvas/Transactions/Purchase/Content").Select(r => RowText(r, "title1/text") + " " + RowText(r, "Amount"))));
        Until(() => Active("Canvas/Start/AppVersionCheck"), "the new version notice");

        // A refer code typed at registration: the home screen's refer check pays both players once.
        DataManager.Instance.inputedReferCode = ServerPlayer(Priya).myReferCode;
        // Reloading StartScene reruns the home screen's start-up, this time with inputedReferCode
        // set to Priya's code.
        Do("scene StartScene");
        Until(() => Active("Canvas/Start/ReferMessage"), "the refer bonus message");
        // Checks the server's records, not the screen: Ravi's bonus becomes 20 and Priya's 10.
        Assert.Equal((20, 10), (me.bonus, ServerPlayer(Priya).bonus));
    }

    [Fact]
    public void MessageToTheAdminIsListedAgainOnTheNextVisit()
    {
        Open();
        LogIn(Ravi, "ravi123");
        // Asserting right after Send shows the input is cleared and the row is added locally,
        // before any server round trip.
        Do("tap Canvas/Start/MessagesBtn", "type Canvas/Messages/Input Where is my prize?", "tap Canvas/Messages/Send");
        Assert.Equal("", Text("Canvas/Messages/Input"));
        Assert.Equal("Where is my prize?", RowText(Rows("Canvas/Messages/Sent/Content").Last(), "InputField"));
        // Half a second of frames lets the message reach the server; the reloaded scene then lists
        // it from the server's answer, two rows in all.
        Do("wait 0.5", "scene StartScene");
        Until(() => Rows("Canvas/Messages/Sent/Content").Length == 2, "the messages from the server");
        Assert.Equal(new[] { "My deposit has not arrived.", "Where is my prize?" }, Rows("Canvas/Messages/Sent/Content").Select(r => RowText(r, "InputField")));
    }

    [Fact]
    public void ChallengedOnlinePlayerRejectsThenAccepts()
    {
        Open();
        var priya = Second();
        // Priya's login actions are queued on the second process before Ravi logs in, so the two
        // log in side by side.
        priya.Send("type Canvas/LoginPanel/Phone " + Priya, "type Canvas/LoginPanel/Password priya123", "tap Canvas/LoginPanel/LoginBtn");
        LogIn(Ravi, "ravi123");
        // WaitFor is given Game so this player's frames keep running while the peer reaches
        // StartScene.
        priya.WaitFor("[scene] StartScene", Game);
        const string list = "Canvas/Start/ChallengeScreen/Scroll/Viewport/Content";
        // Opens the challenge screen, expects Priya as the only row with her phone shown as ten
        // X's, and picks Room2nd; the screen closing is taken as the challenge being sent.
        void Challenge()
        {
            Do("tap Canvas/Start/ChallengeBtn");
            Until(() => Rows(list).Length == 1, "Priya in the online list");
            Assert.Equal("XXXXXXXXXX", Text(list + "/OnlineUser(Clone)/PhoneNum"));
            Do("tap " + list + "/OnlineUser(Clone)/Challenge", "tap Canvas/Start/ChallengeScreen/PriceSettings/Room2nd");
            Until(() => !Active("Canvas/Start/ChallengeScreen"), "the challenge sent");
        }
        Challenge();
        priya.WaitFor("Challenged you in Rs.20 Room.", Game);
        // After the reject and 4 s, "show" makes the peer print the invitation's state, which the
        // test expects to read inactive.
        priya.Send("tap Canvas/Challenges/ChallengeMessage/Reject", "wait 4", "show Canvas/Challenges/ChallengeMessage");
        Until(() => Active("Canvas/Challenges/RejectResult"), "the reject notice");
        Assert.Equal("Challenge rejected by " + Priya, Text("Canvas/Challenges/RejectResult/Text"));
        priya.WaitFor("ChallengeMessage (inactive)", Game);

        Challenge();
        // The first invitation's text is still in the peer's output, so a plain WaitFor would
        // return at once; a count of 2 waits for the new one.
        Shown(priya, "Challenged you in Rs.20 Room.", 2);
        priya.Send("wait 7", "show Canvas/Challenges/ChallengeMessage");   // past the first invitation's 10 s
        priya.WaitFor("ChallengeMessage (active)", Game);
        priya.Send("tap Canvas/Challenges/ChallengeMessage/Accept");
        Until(() => Active("Canvas/Challenges/AcceptResult"), "the accept notice");
        Assert.Equal("Challenge accepted by " + Priya, Text("Canvas/Challenges/AcceptResult/Text"));
        priya.WaitFor("[scene] LobbyScene", Game);
        // Both players must reach LobbyScene, and this side keeps the chosen room "2nd" with its
        // fee of 20 in challenge mode.
        UntilScene("LobbyScene");
        Assert.True(DataManager.Instance.ChallengMode);
        Assert.Equal(("2nd", 20), (DataManager.Instance.roomName, DataManager.Instance.GameFee));
    }

    /// <summary>The newer login, from LoginScene through the one-time code to LobiScene.</summary>
    void LogInNew(string phone, string password)
    {
        // A tenth of a second of frames runs before the login fields are typed.
        Do("wait 0.1", "type Canvas/LoginScreen/Mobile " + phone, "type Canvas/LoginScreen/Password " + password, "tap Canvas/LoginScreen/Login");
        // Code reads the last six-digit number the server logged as an SMS to this phone, so the
        // wait ends once the server has sent one.
        Until(() => Code(phone) != null, "the login code");
        Do("type Canvas/OTPController/UserOPTPanel/UserPanel " + Code(phone), "tap Canvas/OTPController/UserOPTPanel/Verify");
        UntilScene("LobiScene");
    }

    [Fact]
    public void NewerLobbyListsTheOnlinePlayersAndChallengesOne()
    {
        Open();
        LogInNew(Ravi, "ravi123");
        Do("tap Canvas/Online/OnlineBtn");
        Until(() => Active("Canvas/Online/Panel/NoRecord"), "no player online");
        // The test posts Priya's login itself, so no second process is needed for her to count as
        // online.
        Post(("TAG", "LOGIN_CHECK"), ("phone", Priya), ("logincheck", "1"));   // Priya's game logs in
        Do("tap Canvas/Online/Panel/Refresh");
        Until(() => Rows("Canvas/Online/Panel/Content").Length == 1 && !Active("Canvas/Online/Panel/NoRecord"), "Priya's row");
        // A second refresh followed by a wait must still leave one row, so refreshing replaces the
        // list and does not append to it.
        Do("tap Canvas/Online/Panel/Refresh", "wait 1");
        Assert.Single(Rows("Canvas/Online/Panel/Content"));
        Assert.Equal("Priya", Text("Canvas/Online/Panel/Content/OnlineUserCell(Clone)/UserName"));
        Do("tap Canvas/Online/Panel/Content/OnlineUserCell(Clone)/Challenge");
        UntilScene("PublicTableBet");
        Assert.True(DataManager.Instance.ChallengMode);
        // requestUserPhone ends up holding Priya's server id, not her phone number.
        Assert.Equal(ServerPlayer(Priya).id.ToString(), DataManager.Instance.requestUserPhone);
    }

    /// <summary>
    /// Records a finished match as another game would post it. Leaderboard coins in the asserts
    /// equal the room's prize, fee × 2 × 90 / 100: "3rd" (fee 50) gives 90, "2nd" (20) gives 36,
    /// "9th" (5000) gives 9000 and "1st" (5) gives 9.
    /// </summary>
    void Won(string winnerPhone, string winner, string room, DateTime date) =>
        Post(("TAG", "INSERT_GAMEDATA"), ("gameID", "GR" + winnerPhone), ("roomName", room), ("winner", winner), ("loser", "x"), ("loserID", "9"),
            ("winnerPhone", winnerPhone), ("date", date.ToString("yyyy/MM/dd HH:mm:ss")));

    /// <summary>
    /// Only active rows count, each read as "rank name coins".
    /// </summary>
    static string[] Board(string list) => Rows("Canvas/Leaderboard/" + list).Where(r => r.gameObject.activeSelf)
        .Select(r => string.Join(" ", RowText(r, "No/text"), RowText(r, "UserName"), RowText(r, "Coins/coins"))).ToArray();

    static string Me() => string.Join(" ", new[] { "No", "Name", "Phone", "Coins" }.Select(t => Text("Canvas/Leaderboard/Me/" + t)));

    /// <summary>
    /// Names which of the three list objects is active; each tab is expected to show exactly one.
    /// </summary>
    static string[] ShownLists() => new[] { "Daily", "Weekly", "Monthly" }.Where(l => Active("Canvas/Leaderboard/" + l)).ToArray();

    [Fact]
    public void LeaderboardListsTheDaysWeeksAndMonthsWinnersAndThePlayersOwnRow()
    {
        Open();
        var now = DateTime.Now;
        Won(Priya, "Priya", "3rd", now);
        Won(Ravi, "Ravi", "2nd", now);
        Won(Guest, "Guest", "9th", now.AddDays(-7));    // never this week; this month after the 7th
        // A win a year ago falls in none of the three lists.
        Won(Guest, "Guest", "9th", now.AddYears(-1));
        LogIn(Ravi, "ravi123");
        Do("tap Canvas/Start/LeaderboardBtn");
        Until(() => Text("Canvas/Leaderboard/Me/No") != "", "the leaderboard");
        var twoRows = new[] { "1 Priya 90", "2 Ravi 36" };
        Assert.Equal(twoRows, Board("Daily"));
        Assert.Equal(twoRows, Board("Weekly"));
        // The monthly list is ordered by coins, so Guest's 9000 ranks first whenever that win
        // falls in this month.
        Assert.Equal(now.Day > 7 ? new[] { "1 Guest 9000", "2 Priya 90", "3 Ravi 36" } : twoRows, Board("Monthly"));
        Assert.Equal("2 Ravi 9876543210 36", Me());
        // Only as many WeeklyTop slots are active as there are weekly winners, two here.
        Assert.Equal(new[] { "Priya", "Ravi" }, new[] { 0, 1, 2 }.Where(i => Active($"Canvas/Leaderboard/WeeklyTop/Top{i}")).Select(i => Text($"Canvas/Leaderboard/WeeklyTop/Top{i}/Name")));
        Assert.Equal(new[] { "Daily" }, ShownLists());
        Do("tap Canvas/Leaderboard/MonthlyTab");
        // The monthly tab also switches the prize text and the player's own rank, which is 3 when
        // Guest is in this month's list.
        Assert.Equal(("20% of Earned Coins", now.Day > 7 ? "3" : "2"), (Text("Canvas/Leaderboard/Prices/First"), Text("Canvas/Leaderboard/Me/No")));
        Assert.Equal(new[] { "Monthly" }, ShownLists());

        // Opened again after a new win, the longer list shows the row the shorter one hid.
        Do("tap Canvas/Leaderboard/Close");
        // Guest wins in "1st" today, 9 coins, which is below both existing daily rows.
        Won(Guest, "Guest", "1st", now);
        Do("tap Canvas/Start/LeaderboardBtn");
        // The wait reads the third child directly because rows are reused and hidden, not removed;
        // it ends when that row shows Guest.
        Until(() => RowText(Rows("Canvas/Leaderboard/Daily")[2], "UserName") == "Guest", "the new list");
        Assert.Equal(twoRows.Append("3 Guest 9"), Board("Daily"));
    }

    [Fact]
    public void ReportOnTheOpponentReachesTheServerOnce()
    {
        Open();
        LogIn(Ravi, "ravi123");
        Do("scene LobbyScene");
        // Report reads the opponent and the room from DataManager, so they are set here as a match
        // would leave them.
        DataManager.Instance.OpponentID = "2";       // as the last match left them
        DataManager.Instance.GameRoomID = "GR123456";
        Do("tap Canvas/Lobby/ReportBtn", "tap Canvas/Report/Option0", "tap Canvas/Report/Option1");
        // Tapping Option0 and then Option1 leaves only Option1 checked: the choices exclude one
        // another.
        Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => Active($"Canvas/Report/Option{i}/Check")));
        Do("tap Canvas/Report/Submit", "wait 1");
        Assert.False(Active("Canvas/Report"));
        // The server logs the reporter's name and phone, the opponent id, the room id and the
        // chosen option's text.
        Until(() => ServerLog.ToString().Contains("REPORT by Ravi (9876543210) on 2, match GR123456: Opponent is playing even though it is my turn."), "the report");
        // Opened again, nothing is chosen: submitting just closes it.
        Do("tap Canvas/Lobby/ReportBtn");
        Assert.DoesNotContain(true, new[] { 0, 1, 2 }.Select(i => Active($"Canvas/Report/Option{i}/Check")));
        Do("tap Canvas/Report/Submit", "wait 1");
        Assert.False(Active("Canvas/Report"));
        // Exactly one REPORT line across both submits proves the empty second submit sent nothing.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(ServerLog.ToString(), "REPORT by"));
    }

    [Fact]
    public void DailySpinPaysTheSegmentOnceADay()
    {
        Open();
        LogIn(Ravi, "ravi123");
        var me = ServerPlayer(Ravi);
        int coins = me.Coins;
        Until(() => Active("Canvas/Start/SpinAni"), "the spin invitation");
        Do("tap Canvas/Start/SpinButton");
        string result;
        // A "You can play Spin again." result grants another spin, so the loop spins until any
        // other result.
        do
        {
            Do("tap Canvas/DailySpin/StartButton");
            Until(() => Active("Canvas/DailySpin/SpinResult"), "the spin result");
            result = Text("Canvas/DailySpin/SpinResult/Result");
            Do("tap Canvas/DailySpin/SpinResult/OK");
        } while (result == "You can play Spin again.");
        Assert.False(Active("Canvas/DailySpin"));
        // "You got N ..." puts the amount in the third word; any other final result counts as
        // winning nothing.
        int won = result.StartsWith("You got ") ? int.Parse(result.Split(' ')[2]) : 0;
        // The server stores the spin date as today in yyyy-MM-dd; only after that is the coin
        // total compared.
        Until(() => me.spinDate == DateTime.Now.ToString("yyyy-MM-dd"), "the spin stored");
        Assert.Equal(coins + won, me.Coins);
        Do("tap Canvas/Start/SpinButton");
        // A second tap the same day shows SpinDone instead of the wheel.
        Assert.True(Active("Canvas/Start/SpinDone"));
        Do("scene StartScene");
        Until(() => !Active("Canvas/Start/SpinAni"), "the spin done on the next visit");
    }

    [Fact]
    public void ReferAndEarnSharesTheReferCode()
    {
        Open();
        LogIn(Ravi, "ravi123");
        Do("tap Canvas/Start/ReferBtn");
        Assert.Equal(ServerPlayer(Ravi).myReferCode, Text("Canvas/Refer/Code"));
        // Do returns the concatenated output of its actions, where the share appears as the
        // Android intent calls the game makes; the two spaces before the code are part of the
        // expected text.
        var shown = Do("tap Canvas/Refer/Panel/Refer", "wait 0.1");
        Assert.Contains("putExtra(\"EXTRA_TEXT\", \"Hi", shown);
        Assert.Contains("Your referral code is  " + ServerPlayer(Ravi).myReferCode + "\")", shown);
        Assert.Contains("currentActivity.startActivity(<android.content.Intent.createChooser>)", shown);
    }

    [Fact]
    public void NewerLobbySharesTheReferCodeAndDownloadLink()
    {
        Open();
        LogInNew(Ravi, "ravi123");
        var shown = Do("tap Canvas/Lobi/Refer", "wait 0.1");
        // The newer lobby's share text carries the download link and the code in quotes.
        Assert.Contains("Download Now: https://example.com/carrom.apk. Use Refer Code:- '" + ServerPlayer(Ravi).myReferCode + "'.\")", shown);
        Assert.Contains("startActivity(", shown);
    }

    // ---- rules ----

    [Fact]
    public void ChallengeBroadcastsMeantForAnotherPlayerChangeNothingHere()
    {
        Open();
        LogIn(Ravi, "ravi123");
        var dm = DataManager.Instance;
        string roomID = dm.GameRoomID;
        // Each broadcast is awaited through the game's own log line, so the "nothing changed"
        // asserts run only after it was received.
        void Heard(string line) => Until(() => Game.Log.Contains(line), line);
        Post(("TAG", "REQUEST_CHALLENGE"), ("userName", "Priya"), ("myPhone", Priya), ("requestPhone", Guest), ("roomName", "9th"));
        Heard("requestPHone : " + Guest);
        // The invitation was for Guest, so challengePhone, room and fee keep their defaults of "",
        // "1st" and 5.
        Assert.Equal(("", "1st", 5), (dm.challengePhone, dm.roomName, dm.GameFee));
        Assert.False(Active("Canvas/Challenges/ChallengeMessage"));
        Post(("TAG", "ACCEPT_CHALLENGE"), ("roomID", "11111"), ("phone", Priya), ("senderPhone", Guest));
        Heard("ACCEPT CALLBACK " + Priya);
        // An accept for another pair leaves this player's room id untouched.
        Assert.Equal(roomID, dm.GameRoomID);
        Post(("TAG", "REJECT_CHALLENGE"), ("phone", Priya), ("senderPhone", Guest));
        Heard("REJECTED PHONE : " + Priya);
        Assert.False(Active("Canvas/Challenges/AcceptResult") || Active("Canvas/Challenges/RejectResult"));

        // The same broadcasts meant for this player do change them.
        Post(("TAG", "REQUEST_CHALLENGE"), ("userName", "Guest"), ("myPhone", Guest), ("requestPhone", Ravi), ("roomName", "3rd"));
        // Addressed to Ravi, the same request shows the invitation with the 3rd room's fee of 50.
        Until(() => Active("Canvas/Challenges/ChallengeMessage"), "the invitation");
        Assert.Equal("Challenged you in Rs.50 Room.", Text("Canvas/Challenges/ChallengeMessage/GameFee"));
        Assert.Equal((Guest, "3rd", 50), (dm.challengePhone, dm.roomName, dm.GameFee));
        Post(("TAG", "ACCEPT_CHALLENGE"), ("roomID", "22222"), ("phone", Ravi), ("senderPhone", Guest));
        Until(() => Active("Canvas/Challenges/AcceptResult"), "the accept notice");
        // An accept addressed to Ravi takes its room id, unlike the one at the start.
        Assert.Equal("22222", dm.GameRoomID);
    }

    [Fact]
    public void LeaderboardMasksPhonesShowsAFullListOf50AndRanksAnAbsentPlayerLast()
    {
        Open();
        // Phones are "98765" plus five digits, so i = 49 gives "9876500049"; the first 25 win in
        // "2nd" (36 coins), the rest in "1st" (9 coins).
        for (int i = 0; i < 50; i++) Won("98765" + i.ToString("D5"), "P" + i, i < 25 ? "2nd" : "1st", DateTime.Now);
        Won(Ravi, "Ravi", "9th", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day > 7 ? 1 : 28));   // this month, not this week
        LogIn(Ravi, "ravi123");
        Do("tap Canvas/Start/LeaderboardBtn");
        Until(() => Text("Canvas/Leaderboard/Me/No") != "", "the leaderboard");
        var rows = Rows("Canvas/Leaderboard/Daily");
        // Every one of the 50 rows is active, so the list holds a full 50 with none hidden.
        Assert.All(rows, r => Assert.True(r.gameObject.activeSelf));
        // Ordered by coins, the 9-coin winners fill the second half, and P49 lands in the last row
        // at rank 50.
        Assert.Equal(("50", "P49", "9"), (RowText(rows[49], "No/text"), RowText(rows[49], "UserName"), RowText(rows[49], "Coins/coins")));
        // Ravi has no win today, so his own row ranks him 51st, after the full list, with 0 coins.
        Assert.Equal("51 Ravi 9876543210 0", Me());
        Do("tap Canvas/Leaderboard/MonthlyTab");
        Assert.Equal("1 Ravi 9876543210 9000", Me());
        Do("tap Canvas/Leaderboard/WeeklyTab");
        Assert.Equal("51 Ravi 9876543210 0", Me());
        // Four stars stand for the 4th to 7th digits, as "9876543210" shows "987****210".
        Assert.Equal(("987****049", "987****000"), (RowText(rows[49], "UserName/phone"), Text("Canvas/Leaderboard/WeeklyTop/Top0/Phone")));
    }

    [Fact]
    public void CoinCountersCountTheOpponentsStakeDownAndTheWinningsUp()
    {
        Open();
        Do("scene LobbyScene");
        var counters = new[] { "Canvas/Lobby/Avatar2/coin_2", "Canvas/Lobby/TotalCoins", "Canvas/Lobby/CoinImage" }.Select(Find).ToArray();
        foreach (var room in new[] { "Room0", "Room1", "Room3", "Room4", "Room6" })   // fees 5, 20, 100, 250, 1000: each step size, and 20s up to 450
        {
            Do("tap Canvas/Price/" + room);
            // The counters are switched on for each room, so their counting is expected to start
            // again from the new room's values.
            foreach (var c in counters) c.SetActive(true);
            // The coin image starts fully transparent and only becomes visible after the counting.
            Assert.Equal(0f, counters[2].GetComponent<Image>().color.a);
            string prize = (DataManager.Instance.GameFee * 2 * 90 / 100).ToString();
            // The total counts up to the prize while the opponent's stake counts down to 0.
            Until(() => Text("Canvas/Lobby/TotalCoins/Count") == prize && Text("Canvas/Lobby/Avatar2/coin_2/Count") == "0", room + " counters");
            Do("wait 1.5");
            Assert.Equal((prize, "0"), (Text("Canvas/Lobby/TotalCoins/Count"), Text("Canvas/Lobby/Avatar2/coin_2/Count")));
            Assert.True(counters[2].GetComponent<Image>().color.a > 0, room + " coin image shown");
            // Switching them off lets the next room's pass start them from the beginning.
            foreach (var c in counters) c.SetActive(false);
        }
        // After a game, with a rematch asked for again, the coin image fades in and then out.
        (DataManager.Instance.GameOver, Find("Canvas/Lobby").GetComponent<LobbyScreenController>().receive_RematchClickedAgain) = (true, true);
        counters[2].SetActive(true);
        Do("wait 4");
        Assert.True(counters[2].GetComponent<Image>().color.a <= 0, "the coin image faded out");
    }

    [Fact]
    public void TableFeesFollowTheRoomNames()
    {
        Open();
        Do("scene LobbyScene");
        var fees = new[] { 5, 20, 50, 100, 250, 500, 1000, 2000, 5000 };   // Room0 is "1st" ... Room8 "9th"
        var bonus = new[] { 0, 0, 0, 3, 10, 20, 40, 80, 200 };
        for (int i = 0; i < fees.Length; i++)
        {
            Do("tap Canvas/Price/Room" + i);
            // Entry, bonus and winnings follow the fee: for Room4, 250 gives 250 × 2 × 90 / 100 =
            // 450, and GameRoomNumber holds the fee itself.
            Assert.Equal((fees[i].ToString(), bonus[i].ToString(), (fees[i] * 2 * 90 / 100).ToString(), fees[i], fees[i]),
                (Text("Canvas/Price/Entry"), Text("Canvas/Price/Bonus"), Text("Canvas/Price/Winning"), DataManager.Instance.GameFee, DataManager.Instance.GameRoomNumber));
            // Exactly one Selected marker out of ten is active, the one matching the tapped room.
            Assert.Equal(new[] { i }, Enumerable.Range(0, 10).Where(k => Active("Canvas/Price/Selected" + k)));
        }
        // "10th" has no Room button, and the test expects it to fall back to a fee of 5, winnings
        // of 9 and the tenth marker.
        Find("Canvas/Lobby").GetComponent<LobbyScreenController>().SelectGameRoom("10th");
        Assert.Equal(("5", "9", 5), (Text("Canvas/Price/Entry"), Text("Canvas/Price/Winning"), DataManager.Instance.GameFee));
        Assert.True(Active("Canvas/Price/Selected9"));
    }
}
