using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PhotonConnect : MonoBehaviourPunCallbacks
{

    public GameObject ReconnectPanel;
    public GameObject DisconnectPanel;

    public Text DebugText;
    public Text timerText;

    /// <summary>
    /// Set only by the first instance; any later copy destroys itself in Awake, so this always
    /// points at the surviving object.
    /// </summary>
    public static PhotonConnect Instance {get;private set;}

    public string roomName;
    void Awake()
    {
        //make sure the game always run in the back, and make sure only 1 object for this script always available
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
