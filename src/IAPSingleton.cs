/*
 * Registers the first instance to wake as Instance and keeps it across scene loads; later copies
 * destroy their own game object.
 */
using UnityEngine;

public class IAPSingleton : MonoBehaviour
{
    public static IAPSingleton Instance { get; private set; }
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
