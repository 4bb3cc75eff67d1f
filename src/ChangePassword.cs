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

    /// <summary>
    /// Saves the new password (the second field, repeated in the third) with the checks of the
    /// older new-password screen.
    /// </summary>
    public void SaveAction()
    {
        string password = PasswordFields[1].text;
        if (password.Length < 6)
        {
            PopUpController.getInstance.showPopUp("The password needs 6 characters or more.");
            return;
        }
        if (password != PasswordFields[2].text)
        {
            PopUpController.getInstance.showPopUp("The passwords do not match.");
            return;
        }
        WWWForm formData = new WWWForm();
        formData.AddField("TAG", "UPDATE_PASSWORD");
        formData.AddField("phone", LudoGameManager.getInstance.CurrentUser.Mobile);
        formData.AddField("password", password);
        APIManager.getInstance.startRequest(formData, getResponse);
    }

    private void getResponse(SimpleJSON.JSONNode node)
    {
        if (node != null)
        {
            PopUpController.getInstance.showPopUp((string)node["message"] ?? "");
        }
    }
}
