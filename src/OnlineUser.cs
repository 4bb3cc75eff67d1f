/*
 * Shows the players who are online and lets one of them be challenged. OnlineUserList.show reports
 * a page visit, swaps the open button for the panel and asks the server for the list. The reply
 * comes back through makeListOnlinePlayer, which fills the container with one OnlineUserCell per
 * entry or shows the no-record marker. Each cell stores the player's id, name and picture, and its
 * challenge action writes the match settings into the shared managers before loading the betting
 * scene.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class OnlineUserCell : MonoBehaviour
{
    public Text UserName;
    public RawImage Avatar;
    int playerID = 0;
    public void init(JSONNode node)
    {
        // The id arrives as text and is parsed to an integer, so a non-numeric value throws here.
        this.playerID = int.Parse((string)node["id"] ?? "");
        this.UserName.text = (string)node["name"] ?? "";
        DataManager.Instance.updatePicFromAvatar(Avatar, (string)node["image"] ?? "");
    }
    public void clickOnChallenegeAction()
    {
        LudoGameManager.getInstance.GameNumber = 2;
        DataManager.Instance.ChallengMode = true;
        DataManager.Instance.isGameType1 = true;
        DataManager.Instance.FriendMode = false;
        // The id is passed on as a decimal string, so 42 becomes "42".
        DataManager.Instance.requestUserPhone = playerID + "";
        LudoGameManager.getInstance.GameType = 2;
        DataManager.Instance.LeaveRoomCheck = false;
        SceneManager.LoadSceneAsync("PublicTableBet");
    }
}
public class OnlineUserList : MonoBehaviour
{
    public GameObject NoRecord;
    public GameObject container;
    public GameObject Panel;
    public GameObject gameCell;
    public GameObject OnlineBtn;
    public void ClosePanel()
    {
        OnlineBtn.SetActive(true);
        Panel.SetActive(false);
    }
    public void show()
    {
        APIManager.getInstance.VisitPage(7, "Online User");
        OnlineBtn.SetActive(false);
        Panel.SetActive(true);
        getList();
    }
    public void getList()
    {
        try
        {
            // Only objects tagged onlineUserCell are removed, and the catch swallows the error
            // Unity raises when that tag is not defined.
            foreach (GameObject obj in GameObject.FindGameObjectsWithTag("onlineUserCell"))
            {
                Destroy(obj);
            }
        }
        catch (System.Exception)
        {

        }

        WWWForm form = new WWWForm();
        form.AddField("TAG", "ONLINE_LIST");
        form.AddField("user_id", LudoGameManager.getInstance.CurrentUser.ID + "");
        APIManager.getInstance.startRequest(form, makeListOnlinePlayer);
    }
    void makeListOnlinePlayer(JSONNode node)
    {
        // A null reply changes nothing, and any exception, such as one from a missing status, ends
        // the loop with the cells made so far left in place.
        try {
            if (node != null)
            {
                string status = node["status"];
                var data = node["data"];
                if (status.Equals("OK"))
                {
                    if (data.Count > 0)
                    {
                        NoRecord.SetActive(false);

                        for (int i = 0; i < data.Count; i++)
                        {


                            GameObject cell = Instantiate(gameCell);
                            // SetParent keeps the world transform, so scale and position are reset
                            // to local defaults right after.
                            cell.transform.SetParent(container.transform);
                            cell.transform.localScale = new Vector3(1f, 1f, 1f);
                            cell.transform.localPosition = new Vector3(0f, 0f, 0f);
                            cell.GetComponent<OnlineUserCell>().init(data[i]);

                        }
                    }
                    else
                    {
                        NoRecord.SetActive(true);
                    }
                }
                else
                {
                    NoRecord.SetActive(true);
                }
            }
        } catch (System.Exception) { }
      
    }

}
