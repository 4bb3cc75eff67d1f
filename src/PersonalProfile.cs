/*
 * Profile panel that shows CurrentUser's email, mobile number, name and avatar. Its buttons load a
 * scene, open a link that saveGameConstraints saved to PlayerPrefs, open the change-password
 * panel, or log out. Most actions then hide the panel. The change-password button is hidden during
 * Google sessions.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Networking;
using System;
using UnityEngine.SceneManagement;

public class PersonalProfile : MonoBehaviour
{
    public Text RealName;
    public Text Email;
    public Text Mobile;
    public Image Picture;
    public GameObject ChangPasswordPanel;
    public GameObject ChangeBtn;
    public GameObject loading;

    // Use this for initialization
    void Start()
    {
        Email.text = LudoGameManager.getInstance.CurrentUser.Email;
        Mobile.text = LudoGameManager.getInstance.CurrentUser.Mobile;
        RealName.text = LudoGameManager.getInstance.CurrentUser.Name;
        string avtarPath = LudoGameManager.getInstance.CurrentUser.Avatar;
        // An avatar containing "AVTAR" loads the part after the first "-" from Resources/Avtar, so
        // "AVTAR-3" loads "Avtar/3". An empty value loads the default image. Any other non-empty
        // value leaves the sprite as it is.
        if (avtarPath.Length != 0)
        {
            if (avtarPath.Contains("AVTAR"))
            {
                string[] imageStr = avtarPath.Split(new string[] { "-" }, StringSplitOptions.None);
                Picture.sprite = Resources.Load<Sprite>("Avtar/" + imageStr[1]);
            }
        }
        else {
            Picture.sprite = Resources.Load<Sprite>("images/user-default");
        }

    }
    /// <summary>
    /// Runs on every enable, so the button matches the current login type, while Start fills the
    /// texts only once.
    /// </summary>
    void OnEnable()
    {

        if (LudoGameManager.getInstance.isGoogleLogin)
        {
            ChangeBtn.SetActive(false);
        }
        else
        {
            ChangeBtn.SetActive(true);
        }
    }
    void FixedUpdate()
    {
        if (this.loading.activeSelf)
        {
            loading.transform.Rotate(Vector3.back, 5, Space.Self);
        }
    }
    public void closePanel() {
        transform.gameObject.SetActive(false);
    }
    public void showGameHistory() {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameHistory");
        transform.gameObject.SetActive(false);
    }

    public void RedeemCoinAction() {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("RedeemPanel");
        transform.gameObject.SetActive(false);

    }
    public void TransactionAction()
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("TransactionPanel");
        transform.gameObject.SetActive(false);
    }


    public void WinAction()
    {
        // If no refresh has saved the key, GetString returns an empty string and that is what gets
        // opened.
        Application.OpenURL(PlayerPrefs.GetString("HOW_TO_WIN"));
        transform.gameObject.SetActive(false);
    }
    public void TermConditionAction()
    {
        Application.OpenURL(PlayerPrefs.GetString("TERMS_N_CONDITION"));
        transform.gameObject.SetActive(false);
    }
    public void privacyPolicyAction()
    {
        Application.OpenURL(PlayerPrefs.GetString("PRIVACY_POLICY"));
        transform.gameObject.SetActive(false);
    }
    public void AboutUsAction()
    {
        Application.OpenURL(PlayerPrefs.GetString("ABOUT_US"));
        transform.gameObject.SetActive(false);
    }
    /// <summary>
    /// Unlike the other scene actions, this one leaves the panel active.
    /// </summary>
    public void ReferfrndsAction()
    {
        SceneManager.LoadSceneAsync("ShareApp");
    }

    public void ChangePasswordAction() {
        ChangPasswordPanel.SetActive(true);
        // ShowPanel is called only after the change-password panel has been activated.
        ChangPasswordPanel.GetComponent<ChangePassword>().ShowPanel();
        transform.gameObject.SetActive(false);
    }
    public void ComplaintAction()
    {
        Application.OpenURL(PlayerPrefs.GetString("SUPPORT_LINK"));
        transform.gameObject.SetActive(false);
    }
    public void LogoutAction() {
        // logOut loads LoginScene from any scene after the first, so the panel is not hidden here.
        LudoGameManager.getInstance.logOut();
    }
}
