/*
 * Keeps the first awakened instance as Instance across scene loads and destroys any later
 * duplicate's game object.
 */
using UnityEngine;

public class FBSingleton : MonoBehaviour
{
    public static FBSingleton Instance { get; private set; }
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
