/*
 * Backs one online-user entry: enabling it finds the SocketIO component and wires the challenge
 * button, and a click stores userPhone in DataManager and shows the price settings of the
 * ChallengeManager four parents up.
 */
using UnityEngine;
using SocketIO;
using UnityEngine.UI;

public class online_user : MonoBehaviour {

    public SocketIOComponent socketIO;
    public Button challengeBtn;
    public string userPhone = "";

    private void OnEnable()
    {
        socketIO = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        challengeBtn.onClick.RemoveListener(OnClickChallengeRequest);
        challengeBtn.onClick.AddListener(OnClickChallengeRequest);
    }

    public void OnClickChallengeRequest()
    {
        print("request phone number : " + userPhone);
        DataManager.Instance.requestUserPhone = userPhone;
        transform.parent.parent.parent.parent.GetComponent<ChallengeManager>().priceSettings.SetActive(true);
    }
}
