// Accounts and the newer lobby: the older phone login and registration, the newer login with its
// one-time code and session refresh, password reset and code resends, the mobile registration of a
// placeholder account, profile, lobby, WhatsApp groups, maintenance and new-version screens, the
// screen helpers; then the rules of LudoGameManager, LoginScript and the refer code.
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    /// <summary>
    /// This is the mobile of Backend.Players[0], the seeded user with id 1 and password ravi123.
    /// The tests log in with it and then read that player's token, password and loginMark.
    /// </summary>
    const string Ravi = "9876543210";

    /// <summary>The newer login: mobile and password, then the one-time code from the SMS log.</summary>
    void NewLogIn(string mobile, string password, string scene = "LobiScene")
    {
        // (the scene's Start methods, which clear the fields, run on the first frame after Open)
        Do("wait 0.04", "type Canvas/LoginScreen/Mobile " + mobile, "type Canvas/LoginScreen/Password " + password, "tap Canvas/LoginScreen/Login");
        UntilCode(mobile);
        // The code is read from the SMS log by mobile. After Verify, the scene becomes the one
        // passed in: LobiScene by default, or MaintainaceScene or NewGameVersion when the settings
        // stop the player there.
        Do("type Canvas/OTPController/UserOPTPanel/UserPanel " + Code(mobile), "tap Canvas/OTPController/UserOPTPanel/Verify");
        UntilScene(scene);
        // This short wait lets the new scene's Start methods run before the caller inspects its
        // objects.
        Do("wait 0.04");
    }

    /// <summary>Waits for a new code in the SMS log and for its record id to reach the open OTP container
    /// (a code verified before that is refused); returns the code.</summary>
    string UntilCode(string mobile, string previous = null, string container = "Canvas/OTPController")
    {
        // otpRecordID is private, so it is read by reflection. It must be non-null before a code
        // is typed, because a code verified earlier is refused.
        var record = typeof(OTPContainer).GetField("otpRecordID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // The check c != previous makes a resend wait for a code different from the earlier one.
        // Passing null accepts the first code found for that mobile.
        Until(() => Code(mobile) is string c && c != previous && record.GetValue(Find(container).GetComponent<OTPContainer>()) != null, "the code for " + mobile);
        return Code(mobile);
    }

    /// <summary>The newer lobby without the login (the kept managers of LoginScene stay).</summary>
    void Lobby()
    {
        Open();
        // A real mobile is set because the lobby asks the placeholder 0000000000 to register a
        // mobile (PlaceholderAccountRegistersAVerifiedMobile) but not Ravi.
        LudoGameManager.getInstance.CurrentUser.Mobile = Ravi;
        Do("scene LobiScene", "wait 0.04");
    }

    /// <summary>
    /// This gives the popup's message while it is shown and null otherwise, so Popup != null waits
    /// for any popup.
    /// </summary>
    static string Popup => Active("PopUpController/PopUp") ? Text("PopUpController/PopUp/Message") : null;

    /// <summary>
    /// It switches an object on or off directly, so a warning or screen can be shown without going
    /// through the game's buttons.
    /// </summary>
    static void Show(string path, bool on = true) => Find(path).SetActive(on);

    // ---- flows ----

    [Fact]
    public void OlderLoginChecksThePhoneAndThePassword()
    {
        Open();
        // 98765 has only five digits. The warning is checked with Assert right after the tap, so
        // it appears before any server answer.
        Do("type Canvas/LoginPanel/Phone 98765", "type Canvas/LoginPanel/Password ravi123", "tap Canvas/LoginPanel/LoginBtn");
        Assert.True(Active("Canvas/LoginPanel/InvalidPhone"));
        Do("type Canvas/LoginPanel/Phone " + Ravi, "type Canvas/LoginPanel/Password ravi12", "tap Canvas/LoginPanel/LoginBtn");
        // A wrong password is only found by the server, so the test waits for the warning instead
        // of asserting at once.
        Until(() => Active("Canvas/LoginPanel/InvalidInput"), "the wrong-password warning");
        // The refused password is cleared from its field.
        Assert.Equal("", Text("Canvas/LoginPanel/Password"));
        LogIn(Ravi, "ravi123");
        Assert.Equal(("1", "Ravi", Ravi), (DataManager.Instance.UserID, DataManager.Instance.UserName, PlayerPrefs.GetString("phone")));
        Assert.False(PlayerPrefs.HasKey("password"), "no password kept on the device");
        // The older login stamps loginMark on the server. With a recent stamp, a later login is
        // turned away as already logged in (OlderLoginTurnsAwayUnknownBlockedAndLoggedInPhones).
        Assert.NotNull(Server.Backend.Players[0].loginMark);
    }

    [Fact]
    public void NewLoginAsksForTheCodeThenRefreshesTheSession()
    {
        Open();
        Do("tap Canvas/LoginScreen/Login");
        // With both fields empty, the mobile check comes first, and the popup is asserted right
        // after the tap.
        Assert.Equal("Please enter your mobile number.", Popup);
        Do("tap PopUpController/PopUp/OK");
        NewLogIn(Ravi, "ravi123");
        var user = LudoGameManager.getInstance.CurrentUser;
        // The coin value 245 comes from the seeded data for this player.
        Assert.Equal((1, "Ravi", Ravi, 245f), (user.ID, user.Name, user.Mobile, user.Coin));
        // The session token the server holds for the player is what gets stored under TOKEN.
        Assert.Equal(Server.Backend.Players[0].token, PlayerPrefs.GetString("TOKEN"));
        Assert.False(Active("MobileRegisterManager/VerificationPanel"));
    }

    [Fact]
    public void RegistrationChecksTheFormThenMakesTheAccount()
    {
        Open();
        Do("tap Canvas/LoginPanel/CreateAccBtn", "tap Canvas/RegisterPanel/CheckBtn1");
        const string form = "Canvas/RegisterPanel/";
        Do("type " + form + "Email asha@", "type " + form + "Password asha1", "type " + form + "ConfirmPassword asha1",
            "type " + form + "NickName Asha", "type " + form + "PhoneNumber 9123456780", "type " + form + "ReferCode 761075",
            "tap " + form + "RegisterBtn");
        // asha@ is not an accepted address, and asha1 has five characters, one short of the six
        // needed, so both warnings show together.
        Assert.True(Active(form + "InvalidEmail") && Active(form + "InvalidPassword"));
        Do("type " + form + "Email Asha@Example.com", "type " + form + "Password asha12", "type " + form + "ConfirmPassword asha12",
            "tap " + form + "RegisterBtn");
        // 9123456780 already belongs to Backend.Players[1], so the server refuses the registration
        // and the test waits for that answer.
        Until(() => Active(form + "InvalidPhone"), "the taken-phone warning");
        Assert.Equal("This phone number is already registered.", Text(form + "InvalidPhone/Text"));
        Do("type " + form + "PhoneNumber 9000000001", "tap " + form + "RegisterBtn");
        UntilScene("StartScene");
        var p = Server.Backend.Players.Single(x => x.phone == "9000000001");
        // The email is kept with the capitals exactly as typed.
        Assert.Equal(("Asha@Example.com", "asha12", "Asha"), (p.email, p.password, p.nickname));
        Assert.Equal(p.id.ToString(), DataManager.Instance.UserID);
        Assert.False(PlayerPrefs.HasKey("password"), "no password kept on the device");
        Until(() => Active("Canvas/Start/ReferMessage"), "the refer bonus message");
        // Refer code 761075 belongs to user id 1, Ravi (see
        // ReferCodePutsTheUserIdIntoTheBaseCode). Afterwards the new account's bonus is 10 and
        // Ravi's is 20.
        Assert.Equal((10, 20), (p.bonus, Server.Backend.Players[0].bonus));
    }

    [Fact]
    public void ForgottenPasswordGoesFromThePhoneThroughTheCodeToANewPassword()
    {
        Open();
        Do("tap Canvas/LoginPanel/ForgetBtn", "tap Canvas/PhoneInput/Submit");
        // Submitting an empty phone keeps PhoneInput open with its warning. The login panel stays
        // hidden because ForgetBtn replaced it.
        Assert.True(Active("Canvas/PhoneInput/InvalidPhone") && !Active("Canvas/LoginPanel"));
        Do("tap Canvas/PhoneInput/Close", "tap Canvas/LoginPanel/ForgetBtn", "type Canvas/PhoneInput/PhoneNumber 9123456780", "tap Canvas/PhoneInput/Submit");
        Assert.True(Active("Canvas/OTPScreen") && !Active("Canvas/PhoneInput"));
        Do("type Canvas/OTPScreen/OtpCode 000000", "tap Canvas/OTPScreen/Verify");
        // A wrong code keeps the OTP screen open and does not move on to the new password.
        Assert.True(Active("Canvas/OTPScreen/InvalidOtp") && !Active("Canvas/NewPasswordScreen"));
        Do("type Canvas/OTPScreen/OtpCode " + Code("9123456780"), "tap Canvas/OTPScreen/Verify");
        Assert.True(Active("Canvas/NewPasswordScreen") && !Active("Canvas/OTPScreen"));
        const string s = "Canvas/NewPasswordScreen/";
        // pri45 has five characters, so it is refused before the confirmation is compared.
        Do("type " + s + "NewPassword pri45", "type " + s + "NewPasswordConfirm pri45", "tap " + s + "Save");
        Assert.True(Active(s + "InvalidPassword"));
        Do("type " + s + "NewPassword priya456", "type " + s + "NewPasswordConfirm priya457", "tap " + s + "Save");
        Assert.True(Active(s + "InvalidConfirm"));
        Do("type " + s + "NewPasswordConfirm priya456", "tap " + s + "Save");
        Assert.True(Active(s + "Success"));
        UntilScene("StartScene");
        // Players[1] owns 9123456780 and gets the new password. The user is then logged in as id
        // 2.
        Assert.Equal(("priya456", "2"), (Server.Backend.Players[1].password, DataManager.Instance.UserID));
    }

    [Fact]
    public void OlderResendTextsACodeAndCountsDown()
    {
        Open();
        Do("tap Canvas/LoginPanel/ForgetBtn", "type Canvas/PhoneInput/PhoneNumber 9123456780", "tap Canvas/PhoneInput/Submit");
        string first = Code("9123456780");
        Do("tap Canvas/OTPScreen/Resend");
        Assert.NotEqual(first, Code("9123456780"));
        // The older flow keeps the texted code in DataManager.otpCode, and after a resend that is
        // the newest code.
        Assert.Equal(DataManager.Instance.otpCode, Code("9123456780"));
        // Right after Resend the countdown already reads 29. Until Count is hidden, Resend refuses
        // taps, and the test allows up to 31 s for that.
        Assert.Equal("29", Text("Canvas/OTPScreen/Count"));
        Assert.Contains("not interactable", Do("tap Canvas/OTPScreen/Resend"));
        Until(() => !Active("Canvas/OTPScreen/Count"), "the end of the countdown", 31);
        // This check reads the Button's enabled flag, not its interactable state.
        Assert.True(Find("Canvas/OTPScreen/Resend").GetComponent<Button>().enabled);
        Do("tap Canvas/OTPScreen/Close");
        Assert.True(Active("Canvas/LoginPanel") && !Active("Canvas/OTPScreen"));
    }

    [Fact]
    public void NewResendWaitsThirtySecondsAndOnlyTheNewCodeCounts()
    {
        Open();
        Do("wait 0.04", "type Canvas/LoginScreen/Mobile " + Ravi, "type Canvas/LoginScreen/Password ravi123", "tap Canvas/LoginScreen/Login");
        string first = UntilCode(Ravi), panel = "Canvas/OTPController/UserOPTPanel/";
        Assert.Equal("Request new OTP in 30 Sec.", Text(panel + "Timer"));
        // After 29 of the 30 seconds, Resend still refuses taps. Up to 3 more seconds are allowed
        // for the timer text to empty.
        Assert.Contains("not interactable", Do("wait 29", "tap " + panel + "Resend"));
        Until(() => Text(panel + "Timer") == "", "the end of the countdown", 3);
        Do("tap " + panel + "Resend");
        UntilCode(Ravi, first);
        // Once a new code is issued, the first code is refused even though it was valid before.
        Do("type " + panel + "UserPanel " + first, "tap " + panel + "Verify");
        Until(() => Popup != null, "the refusal");
        Assert.Equal("Invalid OTP! Please try again.", Popup);
        Do("type " + panel + "UserPanel " + Code(Ravi), "tap " + panel + "Verify");
        UntilScene("LobiScene");
    }

    [Fact]
    public void PlaceholderAccountRegistersAVerifiedMobile()
    {
        Open();
        // 0000000000 with guest123 is the seeded placeholder account, Backend.Players[2], which
        // gets the mobile registration panel after login.
        NewLogIn("0000000000", "guest123");
        const string panel = "MobileRegisterManager/VerificationPanel/", otp = panel + "OTPContainer/UserOPTPanel/";
        Until(() => Active(panel), "the mobile registration");
        Do("type " + panel + "MobileNumber 9123456780", "tap " + panel + "Send");
        Until(() => Popup != null, "the taken-number popup");
        Assert.Equal("This mobile number is already registered.", Popup);
        // After the refused number, Verify stays non-interactable, because no code request has
        // gone through.
        Assert.Contains("not interactable", Do("tap PopUpController/PopUp/OK", "tap " + otp + "Verify"));
        Do("type " + panel + "MobileNumber 9000000002", "tap " + panel + "Send");
        // The registration panel has its own OTPContainer, so that container's record id is the
        // one waited for.
        UntilCode("9000000002", null, "MobileRegisterManager/VerificationPanel/OTPContainer");
        Do("type " + otp + "UserPanel " + Code("9000000002"), "tap " + otp + "Verify");
        // The user is refreshed from the server after verification, so the new mobile shows up
        // only later.
        Until(() => LudoGameManager.getInstance.CurrentUser.Mobile == "9000000002", "the refreshed user");
        Assert.False(Active(panel));
        Assert.Equal("9000000002", Server.Backend.Players[2].phone);
    }

    [Fact]
    public void ProfileShowsTheUserOpensLinksAndLogsOut()
    {
        Open();
        NewLogIn(Ravi, "ravi123");
        Do("tap Canvas/Lobi/ProfileBtn");
        // The three profile fields show the logged-in user's name, email and mobile, in that
        // order.
        Assert.Equal(new[] { "Ravi", "ravi@example.com", Ravi }, new[] { "RealName", "Email", "Mobile" }.Select(n => Text("Canvas/Profile/" + n)));
        Do("tap Canvas/Profile/Avatars/2");
        // Tapping avatar 2 stores AVTAR-2, spelled as it stands.
        Assert.Equal("AVTAR-2", LudoGameManager.getInstance.CurrentUser.Avatar);
        Assert.Contains("OpenURL: https://example.com/terms", Do("tap Canvas/Profile/Terms"));
        // Opening the terms link also closes the profile.
        Assert.False(Active("Canvas/Profile"));
        Do("tap Canvas/Lobi/ProfileBtn", "tap Canvas/Profile/ChangePassword", "type Canvas/ChangePassword/Old ravi123",
            "tap Canvas/ChangePassword/Close", "tap Canvas/Lobi/ProfileBtn", "tap Canvas/Profile/ChangePassword");
        Assert.True(Active("Canvas/ChangePassword") && !Active("Canvas/Profile"));
        // Text typed into Old before Close is gone when the screen is opened again, and
        // ChangePassword replaces the profile.
        Assert.Equal("", Text("Canvas/ChangePassword/Old"));
        Do("tap Canvas/ChangePassword/Close", "tap Canvas/Lobi/ProfileBtn", "tap Canvas/Profile/Logout");
        UntilScene("LoginScene");
        // Logging out resets the user id to -1 and empties the stored token.
        Assert.Equal((-1, ""), (LudoGameManager.getInstance.CurrentUser.ID, PlayerPrefs.GetString("TOKEN")));
    }

    [Fact]
    public void ChangePasswordChecksTheFieldsThenSavesTheNewPassword()
    {
        Lobby();
        const string panel = "Canvas/ChangePassword/";
        Do("tap Canvas/Lobi/ProfileBtn", "tap Canvas/Profile/ChangePassword", "type " + panel + "New ravi4", "type " + panel + "Confirm ravi4", "tap " + panel + "Save");
        // ravi4 has five characters. This check runs before the two fields are compared and before
        // anything is sent.
        Assert.Equal("The password needs 6 characters or more.", Popup);
        Do("tap PopUpController/PopUp/OK", "type " + panel + "New ravi456", "tap " + panel + "Save");
        // The new password is now ravi456, but the confirmation still holds ravi4.
        Assert.Equal("The passwords do not match.", Popup);
        Do("tap PopUpController/PopUp/OK", "type " + panel + "Confirm ravi456", "tap " + panel + "Save");
        Until(() => Popup != null, "the server's answer");
        Assert.Equal(("Your password is changed.", "ravi456"), (Popup, Server.Backend.Players[0].password));
    }

    [Fact]
    public void LobbyShowsTheNoticeAndEscapeClosesPanelsBeforeQuitting()
    {
        // The delegate edits the loaded data's settings before the game starts, turning the notice
        // on with its text.
        Open(null, d => { d["settings"]["NOTICE"] = "1"; d["settings"]["NOTICE_TEXT"] = "Tournament tonight!"; });
        // With SOUND_ON stored as 1, DataManager.SoundPermission is true after login.
        PlayerPrefs.SetInt("SOUND_ON", 1);
        NewLogIn(Ravi, "ravi123");
        Assert.True(Active("NotificationController/PopUp"));
        Assert.Equal("Tournament tonight!", Text("NotificationController/PopUp/Notice"));
        Assert.True(DataManager.Instance.SoundPermission);
        Do("tap NotificationController/PopUp/Close", "scene LobiScene", "wait 0.1");
        Assert.False(Active("NotificationController/PopUp"));   // once a session
        Assert.Contains("OpenURL: https://example.com/support", Do("tap Canvas/Lobi/Support"));
        // Escape closes the panel opened last first. Profile goes first, leaving Settings, and
        // only with no panel open does the quit popup appear.
        Do("tap Canvas/Lobi/SettingsBtn", "tap Canvas/Lobi/ProfileBtn", "key Escape");
        Assert.True(!Active("Canvas/Profile") && Active("Canvas/Settings"));
        Do("key Escape");
        Assert.False(Active("Canvas/Settings") || Active("PopUpController/QuitPopUp"));
        Do("key Escape");
        Assert.True(Active("PopUpController/QuitPopUp"));
        // No closes the quit popup, Escape opens it again, and Yes quits.
        Do("tap PopUpController/QuitPopUp/No", "key Escape", "tap PopUpController/QuitPopUp/Yes");
        Assert.True(Game.Quit);
    }

    [Fact]
    public void WhatsAppScreenListsTheServersGroups()
    {
        Open();
        NewLogIn(Ravi, "ravi123");
        Do("tap Canvas/Lobi/WhatsAppGroups");
        UntilScene("whatsapp");
        // Unity names an instantiated prefab copy with (Clone). With one group in the data, this
        // path finds that single cell.
        const string cell = "Canvas/WhatsApp/Groups/WhatsAppCell(Clone)/";
        Assert.Equal("Carrom Players", Text(cell + "Title"));
        Assert.Contains("OpenURL: https://chat.whatsapp.com/carrom-players", Do("tap " + cell + "Join"));
        Do("tap Canvas/WhatsApp/Back");
        UntilScene("LobiScene");
    }

    [Fact]
    public void StoppedGameShowsTheMaintenanceReason()
    {
        // Setting game_running to 0 in the first game_constrains entry sends the login to the
        // maintenance scene.
        Open(null, d => d["settings"]["game_constrains"][0]["game_running"] = "0");
        NewLogIn(Ravi, "ravi123", "MaintainaceScene");
        Assert.Equal("The game is under maintenance. Please come back in an hour.", Text("Canvas/Maintenance/Detail"));
        // The user is not saved in this case, so the id stays at -1.
        Assert.Equal(-1, LudoGameManager.getInstance.CurrentUser.ID);
    }

    [Fact]
    public void OlderVersionShowsTheUpdateScreen()
    {
        // Compare VersionGateHoldsOnlyWhenTheUpdateIsForced, where FORCE_UPDATE 0 with app_version
        // 2.0 goes on to the lobby instead.
        Open(null, d => d["settings"]["game_constrains"][0]["app_version"] = "1.1");
        NewLogIn(Ravi, "ravi123", "NewGameVersion");
        Assert.StartsWith("A new version of the game is out.", Text("Canvas/NewVersion/Message"));
        Assert.Contains("OpenURL: https://example.com/carrom.apk", Do("tap Canvas/NewVersion/Update"));
    }

    [Fact]
    public void HomeScreenTabsShowOneListAtATime()
    {
        Open();
        LogIn(Ravi, "ravi123");
        Do("tap Canvas/Start/EquipBtn", "tap Canvas/Equip/StrikersTab");
        // The order is the three lists, then the strikers tab's On and Off images. Only the
        // strikers list and the On image are shown.
        Assert.Equal(new[] { false, true, false, true, false }, new[] { "Pucks", "Strikers", "Boards", "StrikersTab/On", "StrikersTab/Off" }
            .Select(n => Active("Canvas/Equip/" + n)));
        Do("tap Canvas/Equip/Close", "tap Canvas/Start/MessagesBtn", "tap Canvas/Messages/ReceivedTab");
        Assert.True(Active("Canvas/Messages/Received") && !Active("Canvas/Messages/Sent") && Active("Canvas/Messages/SentTab/Off"));
        Do("tap Canvas/Messages/Close", "tap Canvas/Start/TransactionsBtn", "tap Canvas/Transactions/WithdrawTab");
        Assert.True(Active("Canvas/Transactions/Withdraw") && !Active("Canvas/Transactions/Purchase"));
        // The seeded data holds two withdraw transactions for Ravi, and each becomes one row.
        Assert.Equal(2, Find("Canvas/Transactions/Withdraw/Content").transform.childCount);
    }

    [Fact]
    public void TypingHidesTheWarningsAndTabMovesDownTheForm()
    {
        Open();
        // Each tuple names a screen, a warning on it and the field whose typing hides that
        // warning. The screen and warning are switched on directly, then one character is typed.
        foreach (var (screen, warning, field) in new[] { ("OTPScreen", "InvalidOtp", "OtpCode"), ("PhoneInput", "InvalidPhone", "PhoneNumber"),
            ("NewPasswordScreen", "InvalidPassword", "NewPassword"), ("NewPasswordScreen", "InvalidConfirm", "NewPasswordConfirm") })
        {
            Show("Canvas/" + screen);
            Show($"Canvas/{screen}/{warning}");
            Do($"wait 0.1", $"type Canvas/{screen}/{field} 1");
            Assert.False(Active($"Canvas/{screen}/{warning}"), warning);
            Show("Canvas/" + screen, false);
        }
        Do("tap Canvas/LoginPanel/CreateAccBtn", "type Canvas/RegisterPanel/Email a", "key Tab");
        // Tab moves the selection from Email to the next field, Password, and then to
        // ConfirmPassword.
        Assert.Equal("Password", EventSystem.current.currentSelectedGameObject.name);
        Do("key Tab");
        Assert.Equal("ConfirmPassword", EventSystem.current.currentSelectedGameObject.name);
        Show("Canvas/RegisterPanel/InvalidPhone");
        Do("type Canvas/RegisterPanel/PhoneNumber 9");
        Assert.False(Active("Canvas/RegisterPanel/InvalidPhone"));
    }

    // ---- rules ----

    [Fact]
    public void OlderLoginTurnsAwayUnknownBlockedAndLoggedInPhones()
    {
        Open();
        // A blockinfo of 0 blocks an account, and 1, set again below, lets it log in.
        Server.Backend.Players[1].blockinfo = 0;
        // A loginMark of now makes Ravi count as already logged in, so the older login turns him
        // away.
        Server.Backend.Players[0].loginMark = DateTime.UtcNow;
        Do("type Canvas/LoginPanel/Phone 9000000009", "type Canvas/LoginPanel/Password abcdef", "tap Canvas/LoginPanel/LoginBtn");
        Until(() => Active("Canvas/LoginPanel/InvalidPhone"), "the unknown-phone warning");
        Do("type Canvas/LoginPanel/Phone 9123456780", "type Canvas/LoginPanel/Password priya123", "tap Canvas/LoginPanel/LoginBtn");
        Until(() => Active("Canvas/LoginPanel/BlockedMessage"), "the blocked message");
        Assert.Equal("Your account is blocked.", Text("Canvas/LoginPanel/BlockedMessage/Text"));
        Do("type Canvas/LoginPanel/Phone " + Ravi, "type Canvas/LoginPanel/Password ravi123", "tap Canvas/LoginPanel/LoginBtn");
        Until(() => Text("Canvas/LoginPanel/BlockedMessage/Text") == "You are logined already.", "the already-logged-in message");
        // None of the three refusals leaves the login scene.
        Assert.Equal("LoginScene", Scene);
    }

    [Fact]
    public void NewLoginRefusesABadMobileNoPasswordAWrongPasswordAndAWrongCode()
    {
        Open();
        // This wait lets Start clear the fields before anything is typed.
        Do("wait 0.04");
        foreach (var (mobile, password, message) in new[] { ("987654321", "ravi123", "Please enter 10 digit mobile number."),
            (Ravi, "", "Please enter password."), (Ravi, "ravi12", "Wrong password. Please try again.") })
        {
            Do("tap PopUpController/PopUp/OK", "type Canvas/LoginScreen/Mobile " + mobile, "type Canvas/LoginScreen/Password " + password,
                "tap Canvas/LoginScreen/Login");
            // The first two cases are refused by the game itself, and the third only after the
            // server answers. Until covers both kinds.
            Until(() => Popup != null, message);
            Assert.Equal(message, Popup);
        }
        Server.Backend.Players[0].blockinfo = 0;
        // The mobile field still holds Ravi from the last round, so only the password is typed
        // again.
        Do("tap PopUpController/PopUp/OK", "type Canvas/LoginScreen/Password ravi123", "tap Canvas/LoginScreen/Login");
        Until(() => Popup != null, "the de-activated account");
        Assert.Equal("Your account is de-activated. Please contact with admin.", Popup);
        // No code is texted for a de-activated account.
        Assert.Null(Code(Ravi));
        Server.Backend.Players[0].blockinfo = 1;
        Do("tap PopUpController/PopUp/OK", "tap Canvas/LoginScreen/Login");
        UntilCode(Ravi);
        Do("type Canvas/OTPController/UserOPTPanel/UserPanel 000000", "tap Canvas/OTPController/UserOPTPanel/Verify");
        Until(() => Popup != null, "the refusal");
        // A wrong code shows the popup and leaves the player on the login scene.
        Assert.Equal(("Invalid OTP! Please try again.", "LoginScene"), (Popup, Scene));
    }

    [Fact]
    public void SaveUserRefusesABadRecordButKeepsItsToken()
    {
        Open();
        var game = LudoGameManager.getInstance;
        // A record without an id is refused, and its token is not stored.
        Assert.False(game.saveUser(JSON.Parse("{\"name\":\"Nobody\",\"token\":\"t0\"}")));
        Assert.Equal((-1, ""), (game.CurrentUser.ID, PlayerPrefs.GetString("TOKEN")));
        Assert.False(game.saveUser(JSON.Parse("{\"id\":\"7\",\"token\":\"t7\",\"coin\":\"many\"}")));
        // With an id but a coin value that is not a number, the record is still refused. By then
        // the id and token have already been kept, which the assertions confirm.
        Assert.Equal((7, "t7"), (game.CurrentUser.ID, PlayerPrefs.GetString("TOKEN")));
    }

    [Fact]
    public void LogOutReportsOnTheFirstSceneAndGoesBackToLoginElsewhere()
    {
        Open();
        bool? done = null;
        GameDelegate.UserVerificationDone heard = (_, ok) => done = ok;
        // The handler is removed in the finally block so it does not outlive this test.
        GameDelegate.onUserVerificationDone += heard;
        try
        {
            PlayerPrefs.SetString("TOKEN", "stale");
            LudoGameManager.getInstance.RefreshGameServer();
            Until(() => done != null, "the refresh");
            // The stale token fails the refresh. The verification reports false, the TOKEN key is
            // deleted, and the game stays on LoginScene.
            Assert.Equal((false, false, "LoginScene"), (done.Value, PlayerPrefs.HasKey("TOKEN"), Scene));
        }
        finally { GameDelegate.onUserVerificationDone -= heard; }
        LudoGameManager.getInstance.CurrentUser.Mobile = Ravi;
        Do("scene LobiScene", "wait 0.04");
        LudoGameManager.getInstance.isGoogleLogin = true;
        // With isGoogleLogin set, logging out also signs out (the word shows in Do's output) and
        // clears the flag.
        Assert.Contains("signed out", Do("tap Canvas/Lobi/ProfileBtn", "tap Canvas/Profile/Logout"));
        UntilScene("LoginScene");
        Assert.False(LudoGameManager.getInstance.isGoogleLogin);
    }

    [Fact]
    public void VersionGateHoldsOnlyWhenTheUpdateIsForced()
    {
        Open(null, d => { d["settings"]["FORCE_UPDATE"] = "0"; d["settings"]["game_constrains"][0]["app_version"] = "2.0"; });
        bool? done = null;
        GameDelegate.UserVerificationDone heard = (_, ok) => done = ok;
        GameDelegate.onUserVerificationDone += heard;
        try
        {
            // Giving the server player the token t1 makes the refresh with t1 succeed.
            Server.Backend.Players[0].token = "t1";
            LudoGameManager.getInstance.RefreshGameServer("t1");
            UntilScene("LobiScene");   // LoginScript goes on once the refresh is done
            Assert.Equal((true, 1), (done, LudoGameManager.getInstance.CurrentUser.ID));
            // The support link from the settings is stored in PlayerPrefs during the refresh.
            Assert.Equal("https://example.com/support", PlayerPrefs.GetString("SUPPORT_LINK"));
        }
        finally { GameDelegate.onUserVerificationDone -= heard; }
    }

    [Fact]
    public void GameModesSetTheTableFlags()
    {
        Lobby();
        var game = LudoGameManager.getInstance;
        var data = DataManager.Instance;
        foreach (var (button, scene, number, type1, friend) in new[] { ("Lobi/OneOnOne", "PublicTableBet", 0, true, false),
            ("Lobi/WithRed", "PublicTableBet", 1, false, false), ("Lobi/Friends", "PrivateTableBet", 2, true, true),
            ("Loan/PrivateGame", "PrivateTableBet", 2, true, true) })
        {
            // GameNumber is reset before each tap so a value left from the previous round cannot
            // pass the check.
            game.GameNumber = -1;
            Do("tap Canvas/" + button);
            UntilScene(scene);
            // GameNumber 2, the friends and private games, gives GameType 2. The others give 1,
            // and only GameNumber 1 (WithRed) clears isGameType1.
            Assert.Equal((number, type1, friend, number == 2 ? 2 : 1), (game.GameNumber, data.isGameType1, data.FriendMode, game.GameType));
            Do("scene LobiScene");
        }
        Do("tap Canvas/Lobi/Practice");
        UntilScene("GameScene");
        Assert.True(data.AIMode);
    }

    [Fact]
    public void WhatsAppScreenWithoutGroupsSaysSoAndChatStaysShut()
    {
        Lobby();
        // An empty array stands for no groups. The chat button then shows the popup and leaves the
        // player on the whatsapp scene without cells.
        LudoGameManager.getInstance.WhatsApp = JSON.Parse("[]");
        Do("tap Canvas/Lobi/WhatsAppGroups", "tap Canvas/WhatsApp/Chat");
        Assert.Equal(("No WhatsApp group found. please try again later.", "whatsapp"), (Popup, Scene));
        Assert.Equal(0, Find("Canvas/WhatsApp/Groups").transform.childCount);
    }

    [Fact]
    public void ReferCodePutsTheUserIdIntoTheBaseCode()
    {
        Open();
        // The user id is written over base code 764075. An id of 1 to 3 digits replaces from the
        // third digit on (42 gives 76|42|75), 4 digits from the first (2024 gives 2024|75), 5 from
        // the second and 6 replace all. An empty id or one of 7 digits leaves the base.
        foreach (var (id, code) in new[] { ("", "764075"), ("7", "767075"), ("42", "764275"), ("123", "761235"), ("2024", "202475"),
            ("12345", "712345"), ("654321", "654321"), ("1234567", "764075") })
        {
            DataManager.Instance.UserID = id;
            // The code is worked out when StartScene loads, so the scene is reloaded for each id.
            Do("scene StartScene");
            Assert.Equal(code, Text("Canvas/Refer/Code"));
            Assert.Equal(code, DataManager.Instance.myReferCode);
        }
    }
}
