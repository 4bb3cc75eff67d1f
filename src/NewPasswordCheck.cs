/*
 * Each frame, hides the invalid-password and invalid-confirmation warnings once the new-password
 * or confirmation InputField holds any text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewPasswordCheck : MonoBehaviour {

    public GameObject InvalidPassword, InvalidConfirm, NewPassword, NewPasswordConfirm;

	void Update () {
		if(NewPassword.GetComponent<InputField>().text != "")
        {
            InvalidPassword.SetActive(false);
        }

        if (NewPasswordConfirm.GetComponent<InputField>().text != "")
        {
            InvalidConfirm.SetActive(false);
        }
	}
}
