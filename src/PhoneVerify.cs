/*
 * Hides the invalid-phone warning each frame once the PhoneNumber field holds text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhoneVerify : MonoBehaviour {

    public GameObject InvalidPhone;
    public InputField PhoneNumber;

    void Update () {
		if(PhoneNumber.text != "")
        {
            InvalidPhone.SetActive(false);
        }
	}
}
