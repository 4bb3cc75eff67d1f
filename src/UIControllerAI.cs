/*
 * On Awake, fills the nickname text from DataManager and sets the avatar texture only when FBlogin
 * is true.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIControllerAI : MonoBehaviour
{
    public RawImage myAvatar;
    public Text myNickName;
    private void Awake()
    {
        if (DataManager.Instance.FBlogin)
        {
            myAvatar.texture = DataManager.Instance.MyAvatar;
        }

        myNickName.text = DataManager.Instance.UserName;
    }
}
