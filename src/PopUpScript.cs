using UnityEngine;

public class PopUpScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Destroys the popup, so it cannot be shown again; hidePopUp keeps it for reuse.
    /// </summary>
    public void removePopUp()
    {
        Destroy(transform.gameObject);
    }
    public void hidePopUp()
    {
        transform.gameObject.SetActive(false);
    }
    /// <summary>
    /// Has no effect in the editor.
    /// </summary>
    public void quitApplication()
    {
        Application.Quit();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
