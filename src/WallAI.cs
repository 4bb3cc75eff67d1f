/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
using Photon.Pun;
using UnityEngine;

public class WallAI : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }

}
