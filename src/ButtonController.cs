using UnityEngine;

/// <summary>
/// Check and switch buttons: SetNoti(true) shows the notification switch of the start screen as
/// off; the registration's terms check button sets RegisterManager.CheckBtn1.
/// </summary>
public class ButtonController : MonoBehaviour
{
    public GameObject NotiOff;
    public RegisterManager registerManager;
    public GameObject CheckMark;

    public void SetNoti(bool off)
    {
        NotiOff.SetActive(off);
    }

    public void onClick_CheckBtn1()
    {
        registerManager.CheckBtn1 = !registerManager.CheckBtn1;
        CheckMark.SetActive(registerManager.CheckBtn1);
    }
}
