/*
 * Turns the object 3 degrees about the back axis every physics step.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{

    void Start()
    {

    }

    void FixedUpdate()
    {
        gameObject.transform.Rotate(Vector3.back, 3f);
    }
}
