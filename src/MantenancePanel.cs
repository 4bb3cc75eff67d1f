/*
 * Shows the server's stop reason on the maintenance screen. While enabled it listens for user
 * verification, and a successful one loads LobiScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MantenancePanel : MonoBehaviour
{
    public Text detail;
    // Use this for initialization
    void Start()
    {
        detail.text = LudoGameManager.getInstance.StopReason;
    }

    void OnEnable() {
        APIManager.getInstance.VisitPage(8, "Maintanance Panel");
        // The handler is added on enable and removed on disable, so a hidden or destroyed panel
        // gets no callbacks.
        GameDelegate.onUserVerificationDone += onUserVerificationDone;
    }

    void OnDisable()
    {
        GameDelegate.onUserVerificationDone -= onUserVerificationDone;
    }

    void onUserVerificationDone(string message, bool status)
    {
        if (status)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LobiScene");
        }
    }
    
}
