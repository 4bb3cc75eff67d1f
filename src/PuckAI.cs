/*
 * Holds the motion state of a single puck and caches the striker, body, collider and RectTransform
 * in Start, where the collider is turned off. ResetPuckMovement stops the puck and restores the
 * same timer values Start sets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PuckAI : MonoBehaviour
{
    public string color;
    public bool isMoving;
    public Striker striker;

    bool collisionLock;

    CircleCollider2D cc;
    Rigidbody2D rb;
    float elapsedMovingTime;
    float elapsedStartTime;
    public Vector2 instantVelocity;
    Vector2 lastVelocity;
    Vector2 lastPosition;
    float distanceTraveled;
    float elapsedLastVelocityTime;
    float elapsedTimeStop;
    float elapsedTimeSlowStriker;
    float burstMultiplier;
    public bool canBurst;
    RectTransform rectTransform;


    private void Start()
    {
        striker = GameObject.Find("Striker").GetComponent<Striker>();
        rb = GetComponent<Rigidbody2D>();
        Debug.Log("===== " + rb);
        cc = GetComponent<CircleCollider2D>();
        cc.enabled = false;
        elapsedMovingTime = 1;
        elapsedStartTime = 0;
        elapsedTimeSlowStriker = 5;
        rectTransform = GetComponent<RectTransform>();
    }

    public void ResetPuckMovement()
    {
       // Skipped when the sibling Puck component is disabled. rb is assigned in Start, so this
       // relies on Start having run.
       if(GetComponent<Puck>().enabled == false)
            return;

        elapsedMovingTime = 1;
        elapsedStartTime = 0;
        elapsedTimeSlowStriker = 5;
        rb.velocity = new Vector2(0, 0);
        lastVelocity = new Vector2(0, 0);
        instantVelocity = new Vector2(0, 0);
        collisionLock = false;
    }

}
