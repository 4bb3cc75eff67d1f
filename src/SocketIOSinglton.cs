/*
 * Keeps the first instance alive across scene loads and destroys the whole GameObject of any later
 * duplicate.
 */
using UnityEngine;

public class SocketIOSinglton : MonoBehaviour
{
    public static SocketIOSinglton Instance { get; private set; }

    private void Awake()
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
