/*
 * Empty component with no members, attachable to a GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
public class IAPManager : MonoBehaviour
{
}
