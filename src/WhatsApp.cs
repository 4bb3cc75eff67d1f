/*
 * Lists group invite links as tappable cells. Whenever its panel is enabled, WhatsAppScript
 * reports a page visit and rebuilds Container from the group list already held by LudoGameManager,
 * with one WhatsAppCell per entry, or shows a popup when there is nothing to list. Each cell keeps
 * a title and a link, and its join action reports a visit and then opens the link through
 * Application.OpenURL. ServerRequestPurchase builds the same cells from a raw JSON response that
 * has status, data and message fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class WhatsAppCell : MonoBehaviour
{

    [SerializeField]
    Text Title;
    string link = "";

    /// <summary>
    /// The visit is reported before the link is opened; the link stays empty until setInit runs.
    /// </summary>
    public void JoinGroup()
    {
        APIManager.getInstance.VisitPage(17, "Click On Group Join");
        Application.OpenURL(link);
    }

    public void setInit(string title, string link)
    {
        Title.text = title;
        this.link = link;

    }

}
public class WhatsAppScript : MonoBehaviour
{
    public GameObject cellSample;
    public Transform Container;
    public GameObject loading;

    /// <summary>
    /// Runs on every enable; the cells of the earlier opening are cleared first.
    /// </summary>
    void OnEnable()
    {
        APIManager.getInstance.VisitPage(16, "WhatsApp Group List");
        getWhatsAppGroup();
    }

    public void openChat()
    {
        // When ChatOpen is false the button does nothing.
        if (LudoGameManager.getInstance.ChatOpen)
        {
            SceneManager.LoadScene("ChatPanel");
        }

    }

    void getWhatsAppGroup()
    {
        loading.SetActive(false);
        // Destroy takes effect at the end of the frame, so the old cells stay under Container
        // alongside the new ones until then.
        foreach (Transform cell in Container) Destroy(cell.gameObject);
        // A null or malformed list throws and gets the same popup as an empty one.
        try
        {
            JSONNode data = LudoGameManager.getInstance.WhatsApp;
            // Each entry needs name and link fields, and the cells are created in list order.
            if (data.Count > 0)
            {
                for (int i = 0; i < data.Count; i++)
                {


                    JSONNode group = data[i];
                    string name = group["name"];
                    string link = group["link"];
                    GameObject cell = Instantiate(cellSample);
                    // SetParent keeps the world transform, hence the reset of scale and position
                    // that follows.
                    cell.transform.SetParent(Container);
                    cell.transform.localScale = new Vector3(1f, 1f, 1f);
                    cell.transform.localPosition = new Vector3(0f, 0f, 0f);
                    cell.GetComponent<WhatsAppCell>().setInit(name, link);
                }
            }
            else
            {
                PopUpController.getInstance.showPopUp("No WhatsApp group found. please try again later.");
            }
        }
        catch (System.Exception)
        {
            PopUpController.getInstance.showPopUp("No WhatsApp group found. please try again later.");
        }



    }

    public void BackAction()
    {
        SceneManager.LoadSceneAsync("LobiScene");
    }

    /// <summary>
    /// success reports whether the request succeeded; the loading indicator is hidden on every path
    /// except an exception thrown before that line.
    /// </summary>
    void ServerRequestPurchase(bool success, string response)
    {
        if (success)
        {
            try
            {
                loading.SetActive(false);
                JSONNode js = JSON.Parse(response);
                loading.SetActive(false);
                if (js != null)
                {
                    try
                    {
                        string status = js["status"];
                        var data = js["data"];
                        // A status other than OK shows the server's message, while a missing
                        // status throws, and the inner catch swallows it with Container left
                        // unchanged.
                        if (status.Equals("OK"))
                        {
                            // Container is not cleared here, so the new cells are added after any
                            // that are already present.
                            for (int i = 0; i < data.Count; i++)
                            {
                                JSONNode group = data[i];
                                string name = group["name"];
                                string link = group["link"];
                                GameObject cell = Instantiate(cellSample);
                                cell.transform.SetParent(Container);
                                cell.transform.localScale = new Vector3(1f, 1f, 1f);
                                cell.transform.localPosition = new Vector3(0f, 0f, 0f);
                                cell.GetComponent<WhatsAppCell>().setInit(name, link);
                            }
                        }
                        else
                        {
                            PopUpController.getInstance.showPopUp((string)js["message"]);
                        }
                    }
                    catch (System.Exception) { }
                }
            }
            catch (System.Exception) { }
        }
        else
        {
            loading.SetActive(false);
        }
    }


}
