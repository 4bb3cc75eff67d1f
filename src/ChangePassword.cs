using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Change-password panel of the profile; it opens with empty fields.
/// </summary>
public class ChangePassword : MonoBehaviour
{
    public InputField[] PasswordFields;

    public void ShowPanel()
    {
        gameObject.SetActive(true);
        foreach (InputField field in PasswordFields)
        {
            field.text = "";
        }
    }
}
