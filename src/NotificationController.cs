/*
 * Keeps one popup notice object alive across scene loads: the first instance becomes the shared
 * one, and any later copy destroys its own object in Awake.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class NotificationController : MonoBehaviour
{


    private static NotificationController _instance;
    public Text Notice;
    public GameObject PopUp;


    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public void closeAction()
    {
        PopUp.SetActive(false);
    }
    public void ShowNotice(string msg)
    {
        this.Notice.text = msg;
        PopUp.SetActive(true);

    }

    /// <summary>
    /// Null until some instance has run Awake; a destroyed duplicate never replaces the stored one.
    /// </summary>
    public static NotificationController getInstance
    {
        get
        {
            return _instance;
        }
    }





}
