/*
 * Drives the lobby screen, where each game button sets mode flags on the shared DataManager and
 * LudoGameManager singletons and then loads the scene for that mode. On enable it reports a page
 * visit, copies the stored SOUND_ON preference into the sound permission, checks notifications and
 * subscribes PlayWithFrnds to the private-game event, which OnDisable removes again. Escape closes
 * the first open panel in profile, settings, change-password order, or shows the quit popup when
 * none is open. Other handlers share a referral message or open support and group chat links.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class LobiScript : MonoBehaviour
{

    public GameObject profilePanel;
    public GameObject SettingPanel;
    public GameObject ChangePasswordPanel;
    public void openWhatsAppGroup()
    {
        SceneManager.LoadScene("whatsapp");
    }
    private void OnEnable()
    {
        // Runs each time the lobby becomes active, so page id 4 is reported on every return to it,
        // not only on first load.
        APIManager.getInstance.VisitPage(4, "Home Page");
        // Only a stored value of exactly 1 turns sound on; a missing key reads as 0, so sound
        // starts off.
        if (PlayerPrefs.GetInt("SOUND_ON") == 1)
        {
            DataManager.Instance.SoundPermission = true;
        }
        else
        {
            DataManager.Instance.SoundPermission = false;
        }
        APIManager.getInstance.checkNotification();
        // Subscribing here and unsubscribing in OnDisable keeps the handler from firing while the
        // lobby is inactive or being added twice on re-enable.
        LoanManagement.onOpenPrivateGame += PlayWithFrnds;
    }

    private void OnDisable()
    {
        LoanManagement.onOpenPrivateGame -= PlayWithFrnds;
    }

    // Start is called before the first frame update
    void Start()
    {
        Application.runInBackground = true;
        profilePanel.SetActive(false);
        SettingPanel.SetActive(false);
        ChangePasswordPanel.SetActive(false);
        MobileRegisterManager.getInstance.Show();
    }

    public void ReferfrndsAction()
    {
        // The amount 1200 is fixed text; only the download URL from stored prefs and the current
        // user's referral code vary.
        string messageBody = "I won " + 1200 + "/- Rs. yesterday in WelviNor Carrom - Real Money Carrom Game. You can also win cash prices daily by playing Carrom. "
                + "Come join me. Download Now: " + PlayerPrefs.GetString("APP_DOWNLOAD_URL")
                + ". Use Refer Code:- '" + LudoGameManager.getInstance.CurrentUser.RefralCode + "'.";

        PopUpController.getInstance.shareText(messageBody);
    }
    // Update is called once per frame
    void Update()
    {
        // Only one panel closes per key press, checked in profile, settings, change-password
        // order; the quit popup appears only when all three are closed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (profilePanel.activeSelf)
            {
                profilePanel.SetActive(false);
            }
            else if (SettingPanel.activeSelf)
            {
                SettingPanel.SetActive(false);
            }
            else if (ChangePasswordPanel.activeSelf)
            {
                ChangePasswordPanel.SetActive(false);
            }
            else
            {
                PopUpController.getInstance.showQuitPopUp();
            }
        }
    }
    /// <summary>
    /// Waits one second, then starts the async load of PaymentPage; it does nothing unless started
    /// as a coroutine.
    /// </summary>
    IEnumerator LoadPaymentPage()
    {        
        yield return new WaitForSeconds(1);
        SceneManager.LoadSceneAsync("PaymentPage");
    }

   

    /// <summary>
    /// Public game setup: game number 0, type 1, isGameType1 true, friend and challenge modes off,
    /// then the public bet table scene.
    /// </summary>
    public void one_on_one()
    {
        DataManager.Instance.LeaveRoomCheck = false;
        DataManager.Instance.FriendMode = false;
        DataManager.Instance.isGameType1 = true;
        LudoGameManager.getInstance.GameNumber = 0;
        DataManager.Instance.ChallengMode = false;
        LudoGameManager.getInstance.GameType = 1;
        SceneManager.LoadSceneAsync("PublicTableBet");
    }


    /// <summary>
    /// GameNumber and GameType are not set here, so they keep their previous values; AIMode is set
    /// after LoadScene, which only takes effect on the next frame.
    /// </summary>
    public void PracticeGame()
    {
        DataManager.Instance.isGameType1 = true;
        DataManager.Instance.FriendMode = false;
        DataManager.Instance.LeaveRoomCheck = false;
        DataManager.Instance.ChallengMode = false;
        SceneManager.LoadScene("GameScene");
        DataManager.Instance.AIMode = true;
    }
    /// <summary>
    /// Differs from one_on_one only in GameNumber 1 and isGameType1 false; both use GameType 1 and
    /// the public bet scene.
    /// </summary>
    public void GameWithRed()
    {
        LudoGameManager.getInstance.GameNumber = 1;
        DataManager.Instance.isGameType1 = false;
        DataManager.Instance.LeaveRoomCheck = false;
        DataManager.Instance.FriendMode = false;
        DataManager.Instance.ChallengMode = false;
        LudoGameManager.getInstance.GameType = 1;
        SceneManager.LoadSceneAsync("PublicTableBet");
    }

    /// <summary>
    /// Called both by a button and by LoanManagement.onOpenPrivateGame; selects game number 2, type
    /// 2 and friend mode, then the private bet scene.
    /// </summary>
    public void PlayWithFrnds()
    {
        LudoGameManager.getInstance.GameNumber = 2;
        DataManager.Instance.isGameType1 = true;
        DataManager.Instance.FriendMode = true;
        DataManager.Instance.ChallengMode = false;
        LudoGameManager.getInstance.GameType = 2;
        DataManager.Instance.LeaveRoomCheck = false;
        SceneManager.LoadSceneAsync("PrivateTableBet");
    }

    public void openWhatApp()
    {
        // A missing SUPPORT_LINK key reads as an empty string, which falls back to the fixed chat
        // link.
        if (PlayerPrefs.GetString("SUPPORT_LINK").Length > 0)
        {
            Application.OpenURL(PlayerPrefs.GetString("SUPPORT_LINK"));
        }
        else
        {
            Application.OpenURL("https://wa.me/910000000000");
        }
    }

    public void JoinGroupWhatApp()
    {
        Application.OpenURL("https://chat.whatsapp.com/ExampleGroupInvite000");
    }
}
