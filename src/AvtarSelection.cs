using UnityEngine;
using UnityEngine.UI;

public class AvtarSelection : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// The button's GameObject name is used as the avatar name, so buttons must be named to match
    /// the avatars.
    /// </summary>
    public void ClickOnAvtar(Button btn)
    {
        
        GameDelegate.selectAvtarName(btn.name);
    }
}
