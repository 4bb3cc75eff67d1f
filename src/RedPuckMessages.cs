/*
 * Each time this object is enabled, it shows its first child after half a second and hides it
 * again four seconds after enabling.
 */
using UnityEngine;

public class RedPuckMessages : MonoBehaviour
{
    void OnEnable()
    {
        Invoke("Show_CoverMessages", 0.5f);
        Invoke("Disappear_CoverMessages", 4);
    }

    void Show_CoverMessages()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    void Disappear_CoverMessages()
    {
     
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
