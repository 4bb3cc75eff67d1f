/*
 * Handles one puck on the board. Each puck registers its starting spot in a static table that all
 * pucks share. Entering a pocket trigger scores on the GameManagerAI singleton, glides the puck
 * toward that pocket's marker and hides it after 0.9 seconds. ReturnToBoard later puts a hidden
 * puck back on the lowest-priority start spot that no other puck covers, and Reset restores the
 * physics and look that pocketing changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PucksAI : MonoBehaviour
{
    private Rigidbody2D Rg;
    private Animator Anim;
    private Collider2D collider;

    private RectTransform rectTransform;

    [SerializeField]
    private StartPosition startPosition;

    /// <summary>
    /// Two puck centres closer than this overlap; IsPositionFree compares against it in anchored UI
    /// units.
    /// </summary>
    private const float DIAMETER = 55.5f;

    public float poolSpeed;

    public bool isMoving;

    private bool isPooled;

    private GameObject poolPosition;

    [SerializeField]
    private Image image, shadow;

    public AudioManagerAI AMI;

    [System.Serializable]
    public struct StartPosition
    {
        public int priority;
        public Vector2 position;
    }

    void Start()
    {
        Rg = gameObject.GetComponent<Rigidbody2D>();
        Anim = gameObject.GetComponent<Animator>();
        rectTransform = GetComponent<RectTransform>();
        collider = GetComponent<Collider2D>();
        // The spot's position comes from where the puck sits at startup, so only the priority
        // comes from the inspector.
        startPosition.position = rectTransform.anchoredPosition;
        // Dictionary.Add throws if the same puck registers twice before the table is cleared.
        startPositions.Add(this, startPosition);
        poolPosition = null;
        Rg.mass = onFieldMass;
        Rg.drag = onFieldDrag;
    }

    void OnDestroy()
    {
        // The spots go with the board, so the next board lists its own in order.
        startPositions.Clear();
    }

    [SerializeField]
    private float onFieldMass = 30f, onFieldDrag = 1.45f;

    /// <summary>
    /// Static, so ReturnToBoard can see every registered puck's start spot and current position.
    /// </summary>
    private static Dictionary<PucksAI, StartPosition> startPositions = new Dictionary<PucksAI, StartPosition>();

    /// <summary>
    /// Try to Return puck to board.
    /// </summary>
    public void ReturnToBoard()
    {
        // Only spots with a priority below 10 can be chosen, and each accepted spot lowers this
        // bar. The loop therefore ends on the free spot with the smallest priority, whatever the
        // dictionary's order; free spots of priority 5 then 2 move the puck twice and leave it at
        // the priority-2 spot.
        int priority = 10;
        
        Debug.Log("Will Try to Spawn Puck");
        foreach (var spot in startPositions)
        {
            // Every other registered puck, including inactive ones at their last position, must be
            // at least a diameter away; this puck is skipped so its own position does not block a
            // spot.
            if (startPositions.Keys.All(other => other == this || IsPositionFree(other, spot.Value.position)) && spot.Value.priority < priority)
            {
                priority = spot.Value.priority;
                gameObject.SetActive(true);
                rectTransform.anchoredPosition = spot.Value.position;

                Debug.Log("Spawned Puck");
            }
        }

        // Reset runs even when no spot was free, and in that case the puck's active state is left
        // as it was.
        Reset();
    }

    /// <summary>
    /// A spot is free of a puck that sits at least one diameter from it; ReturnToBoard asks this of
    /// every other puck. For example, a puck 30 right and 40 up is 50 away, which is below 55.5, so
    /// the spot is not free.
    /// </summary>
    private static bool IsPositionFree(PucksAI other, Vector2 position)
    {
        return Mathf.Sqrt(Mathf.Pow(position.x - other.rectTransform.anchoredPosition.x, 2) + Mathf.Pow(position.y - other.rectTransform.anchoredPosition.y, 2)) >= DIAMETER;
    }

    /// <summary>
    /// Undoes what pocketing changed: re-enables the collider, restores field drag and mass,
    /// rebinds then stops the animator, and makes the image and shadow white and visible again.
    /// </summary>
    public void Reset()
    {
        collider.enabled = true;
        Anim.Rebind(); Anim.enabled = false;
        Rg.drag = onFieldDrag; Rg.mass = onFieldMass;
        GetComponent<Puck>().ResetPuckMovement();
        image.color = Color.white; shadow.color = Color.white;
        shadow.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Any tag starting with "pool_" scores before the pocket-specific branches below. The red
        // puck adds no score, only its flag and the image for the side whose turn it is.
        if (col.gameObject.tag.StartsWith("pool_"))
        {
            GameManagerAI gm = Singelton<GameManagerAI>.Instance;
            string color = GetComponent<Puck>().color;
            if (color == "white") { gm.scoreWhite++; gm.WhitePuckCheck = true; }
            if (color == "black") { gm.scoreBlack++; gm.BlackPuckCheck = true; }
            if (color == "red") { gm.RedPuckCheck = true; (gm.IsWhiteTurn ? gm.RedPuck_Image2 : gm.RedPuck_Image1).SetActive(true); }
            gm.hasScored = true;
        }
        if (col.gameObject.tag == "pool_left")
        {
            // With the collider off and drag at 100, the board physics barely moves the puck while
            // Update slides it to the pocket marker.
            collider.enabled = false;
            Rg.drag = 100; Rg.mass = 20;
            poolPosition = GameObject.Find("pool_left_position");
            isPooled = true;
            StartCoroutine(Pool());
        }

        if (col.gameObject.tag == "pool_right")
        {
            collider.enabled = false;
            Rg.drag = 100; Rg.mass = 20;
            poolPosition = GameObject.Find("pool_right_position");
            isPooled = true;
            StartCoroutine(Pool());
        }

        if (col.gameObject.tag == "pool_bottom_left")
        {
            collider.enabled = false;
            Rg.drag = 100; Rg.mass = 20;
            poolPosition = GameObject.Find("pool_bottom_left_position");
            isPooled = true;
            StartCoroutine(Pool());
        }

        if (col.gameObject.tag == "pool_bottom_right")
        {
            gameObject.GetComponent<CircleCollider2D>().enabled = false;
            Rg.drag = 100; Rg.mass = 20;
            poolPosition = GameObject.Find("pool_bottom_right_position");
            isPooled = true;
            StartCoroutine(Pool());
        }

    }

    private void Update()
    {
        if (poolPosition != null && isPooled == true)
        {
            // While pooled, the puck moves at most poolSpeed units per frame toward the marker, so
            // the glide speed depends on the frame rate.
            if (rectTransform.position != poolPosition.transform.position)
            {
                rectTransform.position = Vector3.MoveTowards(rectTransform.position, poolPosition.transform.position, poolSpeed);
            }
        }

        // Speeds under 20 are snapped to zero, so isMoving below is true only at speeds of 20 or
        // more.
        if (GetComponent<Rigidbody2D>().velocity.magnitude < 20)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        }

        if (GetComponent<Rigidbody2D>().velocity.magnitude > 1)
        {
            isMoving = true;
        }
        else
        {
            isMoving = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "puck")
        {
            // GameplayAudio entry 16 plays on contact with another puck, and only when DataManager
            // allows sound.
            if (DataManager.Instance.SoundPermission)
            {
                AMI.GameplayAudio[16].Play();
            }
        }
    }

    public IEnumerator Pool()
    {
        // The delay gives Update time to glide the puck in; clearing isPooled afterwards stops the
        // glide once ReturnToBoard reactivates the puck.
        yield return new WaitForSeconds(0.9f);
        this.gameObject.SetActive(false);
        isPooled = false;
    }
}
