/*
 * Sizes the refer panel and its parent to a 1080-wide, screen-proportioned layout and shares a
 * referral invitation through Android's share sheet. OnClickRefer builds the text with the
 * player's referral code and starts a coroutine that hands it to a chooser intent; RateUs opens a
 * store page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ReferAndEarnManager : MonoBehaviour
{
    void OnEnable()
    {
        this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, Screen.height * 1080 / Screen.width);

        // The parent panel gets the same size, so both stay matched on every enable.
        this.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, Screen.height * 1080 / Screen.width);
    }
    string subject = "SubText";
    string shareText = "";

    public void OnClickRefer()
    {
        // The referral code from DataManager is appended at the end of the message.
        shareText = "Hi 😃 ! Let's play CarromLeague game. Visit http://boardgame.example and download the App. For every friend sign up with your refer code, you both will get 10 Bonus Coins, Your referral code is  " + DataManager.Instance.myReferCode;
        StartCoroutine(ShareAndroidText());
    }

    private IEnumerator ShareAndroidText()
    {
        // The intent is built after the end of the frame, so shareText is already set by OnClickRefer.
        yield return new WaitForEndOfFrame();
        // Builds an ACTION_SEND intent of type text/plain carrying the subject and message, wraps
        // it in a chooser titled Share Via, and starts it from Unity's current Android activity.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", chooser);
    }

    public void OniOSTextSharingClick()
    {

    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=YOUR_ID");
    }
}
