/*
 * Defines event-name string constants; note that Redeem has the value "withdraw".
 */
using UnityEngine;
public class MessageController : MonoBehaviour
{
    public const string AppOpen = "app_open";
    public const string Login = "login";
    public const string SignUp = "signup";
    public const string Purchase = "purchase";
    public const string Redeem = "withdraw";
    public const string GameLoss = "game_loss";
    public const string GameWin = "game_win";
}
