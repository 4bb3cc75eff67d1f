/*
 * Each time the object is enabled, a coroutine waits two seconds and then deactivates it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoHideGameObject : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine("hide");
    }

    IEnumerator hide()
    {
        yield return new WaitForSeconds(2f);
        transform.gameObject.SetActive(false);
    }
}
