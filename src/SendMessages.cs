/*
 * Posts a user's chat message. The text is saved to DataManager, echoed locally as a sent bubble
 * under SendTransform, and sent to the server as a SEND_MESSAGES request with no result handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
public class SendMessages : MonoBehaviour
{
    public InputField text;
    public GameObject sentObj;
    public Transform SendTransform;
    public SocketIOComponent socketIO;

    // Start is called before the first frame update
    void Start()
    {
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
    }

    public void onClick_Send()
    {
        // An empty submission only closes the panel and sends nothing.
        if(text.text == "")
        {
            gameObject.SetActive(false);
        }
        else
        {
            DataManager.Instance.myMsg = text.text;

            print("textLegth == " + text.text.Length);
            GameObject sentObject = Instantiate(sentObj, SendTransform);
            sentObject.transform.Find("InputField").GetComponent<InputField>().text = text.text;
            sentObject.transform.Find("Date").GetComponent<Text>().text = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The input is cleared only after the bubble has copied its text.
            text.text = "";

            Dictionary<string, string> data = new Dictionary<string, string>();

            data.Add("nickname", DataManager.Instance.UserName);
            data.Add("phone", DataManager.Instance.PhoneNumber);
            data.Add("date", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            data.Add("messages", DataManager.Instance.myMsg);
            // adminMsgCheck 0, adminMessages "Null" and status 0 mark a message with no admin
            // reply yet; StartSceneManager.OnMessageResult skips rows whose adminMessages is
            // "Null".
            data.Add("adminMsgCheck", "0");
            data.Add("adminMessages", "Null");
            data.Add("status","0");
            data.Add("TAG", "SEND_MESSAGES");

            JSONObject request = new JSONObject(data);
            APIManager.getInstance.startRequest(request, null);
        }
    }

    public void onClick_close()
    {
        text.text = "";
        gameObject.SetActive(false);
    }
}
