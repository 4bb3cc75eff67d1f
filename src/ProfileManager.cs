/*
 * Each time the profile view is enabled, fills its labels and avatar from DataManager with the
 * user's name, email, phone, avatar texture, total wins and bonus coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileManager : MonoBehaviour {

    public Text UserName, Email, Phone, WinText, BonusCoinText;
    public RawImage Avatar;

    private void OnEnable()
    {
        UserName.text = DataManager.Instance.UserName;
        Email.text = DataManager.Instance.myEmail;
        Avatar.texture = DataManager.Instance.MyAvatar;
        Phone.text = DataManager.Instance.PhoneNumber;
        WinText.text = "" + DataManager.Instance.TotalWin;
        BonusCoinText.text = "" + DataManager.Instance.BonusCoinMy;
    }
}
