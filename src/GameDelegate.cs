/// <summary>
/// Game-wide events of the newer screens: the session refresh, the one-time-code flow and the
/// avatar pick.
/// </summary>
public class GameDelegate
{
    public delegate void UserVerificationDone(string message, bool status);
    public delegate void VarifyOTP();
    public delegate void OpenOTPContainer(string user, string type, string description, string xtraa, string data);

    public static event UserVerificationDone onUserVerificationDone;
    public static event VarifyOTP onVarifyOTP;
    public static event OpenOTPContainer onOpenOTPContainer;

    /// <summary>
    /// Raised when the game-server refresh ends; status is true when the session is ready.
    /// </summary>
    public static void refreshDone(string message, bool status)
    {
        if (onUserVerificationDone != null) onUserVerificationDone(message, status);
    }

    /// <summary>
    /// Raised once the server accepts a one-time code.
    /// </summary>
    public static void doneOTP()
    {
        if (onVarifyOTP != null) onVarifyOTP();
    }

    /// <summary>
    /// Asks the open OTP container to request a code for the mobile.
    /// </summary>
    public static void sendOTP(string user, string type, string description, string xtraa, string data)
    {
        if (onOpenOTPContainer != null) onOpenOTPContainer(user, type, description, xtraa, data);
    }

    /// <summary>
    /// The picked built-in avatar becomes the current user's, in the "AVTAR-&lt;name&gt;" form that
    /// PersonalProfile reads.
    /// </summary>
    public static void selectAvtarName(string name)
    {
        LudoGameManager.getInstance.CurrentUser.Avatar = "AVTAR-" + name;
    }
}
