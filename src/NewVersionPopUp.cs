/*
 * Update screen: on enable it logs a page visit and shows the server's UpdateVersion text, and
 * okay opens the app link saved by saveGameConstraints.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NewVersionPopUp : MonoBehaviour
{
    public string newURL;
    public Text Message;
    void OnEnable() {
        APIManager.getInstance.VisitPage(9, "Game Update");
        Message.text = LudoGameManager.getInstance.GameMessage["UpdateVersion"];
    }
    public void okay() {
          Application.OpenURL(LudoGameManager.getInstance.UpdatedLinkForApp);
    }
}
