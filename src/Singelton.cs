/*
 * Gives subclasses a T found in the scene on first access and cached while it exists.
 */
using UnityEngine;

public class Singelton<T> : MonoBehaviour where T:MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
