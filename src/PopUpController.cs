/*
 * Shows the message popup and the quit prompt by switching their panels on and off, and opens the
 * Android share sheet through one native call. Screens reach it through getInstance, which stays
 * null until the first copy's Awake has run. That copy outlives scene loads, so screens in later
 * scenes keep using its panels.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message popup, quit prompt and the phone's share sheet for the newer screens; one instance is
/// kept across scene loads and any later copy destroys its own object.
/// </summary>
public class PopUpController : MonoBehaviour
{
    private static PopUpController _instance;
    public GameObject PopUp;
    public Text Message;
    public GameObject QuitPopUp;

    private void Awake()
    {
        // A later copy, such as one placed in another scene, destroys its own object and leaves
        // _instance pointing at the first.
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

    public static PopUpController getInstance
    {
        get
        {
            return _instance;
        }
    }

    public void showPopUp(string text)
    {
        Debug.Log("PopUp: " + text);
        Message.text = text;
        PopUp.SetActive(true);
    }

    public void closePopUp()
    {
        PopUp.SetActive(false);
    }

    public void showQuitPopUp()
    {
        QuitPopUp.SetActive(true);
    }

    public void closeQuitPopUp()
    {
        QuitPopUp.SetActive(false);
    }

    public void quitAction()
    {
        Application.Quit();
    }

    public void shareText(string text)
    {
        StartCoroutine(ShareAndroidText(text));
    }

    private IEnumerator ShareAndroidText(string text)
    {
        // After the frame ends, this builds an ACTION_SEND intent that carries the text as its
        // plain-text extra, wraps it in a chooser titled "Share Via" and starts it from Unity's
        // current activity.
        yield return new WaitForEndOfFrame();
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", chooser);
    }
}
