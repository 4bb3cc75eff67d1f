/*
 * Holds a puck's color and movement state, and caches its physics components in Start. Pucks.Reset
 * calls ResetPuckMovement to stop the puck and restore the same timer values that Start sets.
 */
using UnityEngine;

public class Puck : MonoBehaviour
{
    public string color;

    public bool isMoving;
    public Striker striker;

    private bool collisionLock;
    private CircleCollider2D cc;
    private Rigidbody2D rb;
    private float elapsedMovingTime;
    private float elapsedStartTime;


    public Vector2 instantVelocity;
    private Vector2 lastVelocity;
    private Vector2 lastPosition;
    private float distanceTraveled;

    private float elapsedLastVelocityTime;
    private float elapsedTimeStop;
    private float elapsedTimeSlowStriker;
    private float burstMultiplier;
    public bool canBurst;

    private RectTransform rectTransform;
    
    

    // Start is called before the first frame update
    void Start()
    {
        striker = GameObject.Find("Striker").GetComponent<Striker>();

        rb = GetComponent<Rigidbody2D>();
        Debug.Log("===== "+rb);
        cc = GetComponent<CircleCollider2D>();
        // These starting values match the ones ResetPuckMovement restores, so a puck that has been
        // reset starts from the state it had right after Start.
        elapsedMovingTime = 1;
        elapsedStartTime = 0;
        elapsedTimeSlowStriker = 5;
        rectTransform = GetComponent<RectTransform>();


    }

    public void ResetPuckMovement()
    {
        // Returns early when this Puck component is disabled, which leaves the velocity, timers
        // and collisionLock unchanged.
        if (!GetComponent<Puck>().enabled) return;
        
        elapsedMovingTime = 1;
        elapsedStartTime = 0;
        elapsedTimeSlowStriker = 5;
        rb.velocity = new Vector2(0, 0);
        // Clearing the stored velocities as well keeps stale motion values from the last shot out
        // of the next one.
        lastVelocity = new Vector2(0, 0);
        instantVelocity = new Vector2(0, 0);

        collisionLock = false;
    }

    
}
