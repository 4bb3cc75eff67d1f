// Stand-ins for the phone services the scripts name: Android notifications, the ad manager, Google sign-in,
// Facebook, Firebase messaging. They print what they are asked and change nothing else.
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    // Stands for the notification asset's example behaviour that schedules a reminder.
    public class NotificationExample : MonoBehaviour
    {
        public void ScheduleCustom() => Debug.Log("Notification: custom notification scheduled");
    }

    // Stands for the asset's notification manager.
    public static class NotificationManager
    {
        public static void GetNotificationCallback() => Debug.Log("Notification: no notification opened the app");
    }
}

namespace Google
{
    // Stands for the Google sign-in plugin.
    public class GoogleSignIn
    {
        public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();
        public void SignOut() => Debug.Log("Google sign-in: signed out");
    }
}

namespace Firebase.Messaging
{
    // Stands for Firebase Cloud Messaging; the scripts only import the namespace.
    public static class FirebaseMessaging { }
}

namespace Facebook.Unity
{
    // Stands for the Facebook SDK; the scripts only import the namespace.
    public static class FB { }
}

// Stands for the game's Facebook login manager; the scripts only look it up in the scene.
public class FaceBookManager : MonoBehaviour { }

// Stands for the AdMob ad manager kept in LoginScene; it prints the interstitial it is asked to show.
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    void Awake()
    {
        if (instance == null) instance = this;
    }

    public void interstitial_Admob() => Debug.Log("Ads: interstitial shown");
}
