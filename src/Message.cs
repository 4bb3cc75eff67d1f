/*
 * Holds the fixed text shown in validation and status popups, so screens share the same wording.
 */
using UnityEngine;

/// <summary>
/// Has no state. Each member is a const reached as Message.NAME, and the compiler copies its value
/// into every place that uses it.
/// </summary>
public class Message {
    public const string ENTER_MOBILE = "Please enter your mobile number.";
    public const string INVALID_MOBILE = "Please enter 10 digit mobile number.";
    public const string ENTER_PASSWORD = "Please enter password.";
    public const string INVALID_EMAIL = "Please enter a valid email address.";
    public const string ENTER_EMAIL = "Enter Email Id ";
    public const string ENTER_NAME = "Enter Player Name";
    public const string ENTER_CONFIRM_PASSWORD = "Enter confirm password";
    public const string PASSWORD_MISMATCH = "Password did not match";
    public const string INACTIVE_ACCOUNT = "Your account is de-activated. Please contact with admin.";
    public const string DROP_MESSAGE = "Do you want to drop the Game?";
    public const string ENTER_TABLE_CODE= "Please enter table code.";
    public const string ENTER_REDEEM_COIN = "Please enter coins you want to redeem.";
    /// <summary>
    /// Shown when a redeem is attempted before any payment has been made.
    /// </summary>
    public const string MAKE_FIRST_PAYMENT = "Please make at least 1 payment to redeem coins. You can redeem any amount after first payment.";
    public const string NOT_ENOUGH_COIN = "You do not have enough coins to redeem.";
    public const string ENTER_PAYTM_NUMBER = "Enter paytm registered 10 digit mobile number.";
    public const string REDEEM_PROCESSED = "Your redeem request is successful and will be processed witin 48 hours.";
}
