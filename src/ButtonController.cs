using UnityEngine;

/// <summary>
/// Settings buttons of the start screen; SetNoti(true) shows the notification switch as off.
/// </summary>
public class ButtonController : MonoBehaviour
{
    public GameObject NotiOff;

    public void SetNoti(bool off)
    {
        NotiOff.SetActive(off);
    }
}
