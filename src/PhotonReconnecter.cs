/*
 * Recovers a dropped Photon session by polling device reachability once a second after a
 * disconnect. While the network is down it shows the reconnect panel and a countdown. When the
 * network returns it reconnects and rejoins the room named in PhotonConnect.Instance.roomName. If
 * the countdown runs out first, it clears the disconnected flag and loads StartScene.
 */
using UnityEngine;
using Photon.Pun;
using Photon;
using UnityEngine.SceneManagement;
using Photon.Realtime;

public class PhotonReconnecter : MonoBehaviourPunCallbacks
{

    /// <summary>
    /// Seconds left before giving up; reset to 60 on expiry and whenever the network is reachable
    /// again.
    /// </summary>
    int timer = 60;

    public override void OnDisconnected(DisconnectCause cause){


        CheckIfInternetIsBackOn();

    }

    public void CheckIfInternetIsBackOn(){

        if(Application.internetReachability == NetworkReachability.NotReachable){

            //when internet is disconnect, it will open the panel for reconnection
            PhotonConnect.Instance.ReconnectPanel.SetActive (true);       

            Singelton<GameManager>.Instance.isPlayerDisconnected = true; 

            // Starting at 60, the first poll shows 59, and the sixtieth poll, about a minute
            // later, reaches 0.
            timer--;

            PhotonConnect.Instance.DebugText.text = timer.ToString ();

            if (timer == 0){
                
                timer = 60;

                Singelton<GameManager>.Instance.isPlayerDisconnected = false;

                PhotonConnect.Instance.ReconnectPanel.SetActive (false);

                SceneManager.LoadScene("StartScene");
                
            }

            // Re-schedules itself, so polling continues until reachability returns.
            Invoke("CheckIfInternetIsBackOn", 1f);



        }else{

            timer = 60;

            ReconnectPhoton();

        }
    }

    void ReconnectPhoton (){

        PhotonNetwork.SendRate = 60;
        PhotonNetwork.SerializationRate = 30;
        PhotonNetwork.ConnectUsingSettings();

    }

    public override void OnConnectedToMaster()
    {
        // The room name stored in PhotonConnect decides which room is rejoined.
        PhotonNetwork.JoinRoom(PhotonConnect.Instance.roomName,null);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        PhotonConnect.Instance.DebugText.text = "OnJoinRoom Failed. --------- ";
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("Room is full...");
        Singelton<GameManager>.Instance.isReEnterRoom = true;
        // isReEnterRoom tells GameManager this join is a return to an existing game.
        Singelton<GameManager>.Instance.isPlayerDisconnected = false;
    }
}
