/*
 * Hides the invalid-OTP warning each frame once this object's InputField holds text.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtpCheck : MonoBehaviour {

    public GameObject InvalidOtp;

    private void Update()
    {
        if(GetComponent<InputField>().text != "")
        {
            InvalidOtp.SetActive(false);
        }
    }
}
