/*
 * Sets the tint of the Image on this same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugColorManager : MonoBehaviour
{
   
    public void changeColor(Color color)
    {
        GetComponent<Image>().color = color;
    }
}
