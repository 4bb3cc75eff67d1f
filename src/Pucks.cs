/*
 * Places pieces on the board from a shared table of start spots, sinks them when they hit a pocket
 * trigger, and restores them afterwards. Start records the priority and current position of each
 * instance in the static startPositions. ReturnToBoard picks a free spot from that table and calls
 * Reset, which restores physics, visuals and the Puck movement state. OnTriggerEnter2D scores on
 * the GameManager singleton by the Puck color. For the four named pool tags it also disables
 * collision, makes Update drift the piece toward the matching foul object, and runs Pool, which
 * hides the piece.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



    public class Pucks : MonoBehaviour
{
    private Rigidbody2D Rg;
    private Animator Anim;
    private Collider2D collider;
    private RectTransform rectTransform;
    [SerializeField]
    private StartPosition startPosition;
    [SerializeField]
    private float onFieldMass = 30;
    [SerializeField]
    private float onFieldDrag = 1.45f;
    /// <summary>
    /// Minimum distance between centres, in anchored units, for IsPositionFree to treat a start
    /// spot as unoccupied.
    /// </summary>
    private const float DIAMETER = 55.5f;
    /// <summary>
    /// Shared by every Pucks instance, so each one can check every registered start spot; entries
    /// are added in Start and cleared when the board's pucks are destroyed.
    /// </summary>
    private static Dictionary<Pucks, StartPosition> startPositions = new Dictionary<Pucks, StartPosition>();
    public float poolSpeed;
    public bool isMoving;
    private bool isPooled;
    private GameObject poolPosition;
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private Image shadow;
    private bool Soundcheck;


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

        // The priority comes from the inspector, but the spot is wherever the piece sits when
        // Start runs, so the scene layout defines the start spots.
        startPosition.position = rectTransform.anchoredPosition;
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
    /// <summary>
    /// Picks the free start spot (no other puck within one diameter) with the lowest priority below
    /// 10; later spots only win with a strictly lower value. If no spot is free the puck stays
    /// inactive, yet Reset still runs.
    /// </summary>
    public void ReturnToBoard()
    {
        int posPriority = 10;
        Debug.Log("Will Try to Spawn Puck");
        foreach(KeyValuePair<Pucks,StartPosition> spot in startPositions)
        {
            // A spot qualifies only if every other registered piece is at least DIAMETER from it,
            // and hidden pieces count at their last position. If spots with priority 3 and then 1
            // are both free, the piece is placed at the priority-3 spot and then moved to the
            // priority-1 spot.
            if (startPositions.Keys.All(other => other == this || IsPositionFree(other, spot.Value.position)) && spot.Value.priority < posPriority)
            {
                posPriority = spot.Value.priority;
                gameObject.SetActive(true);
                rectTransform.anchoredPosition = spot.Value.position;
                Debug.Log("Spawned Puck");
            }
        }
        Reset();
        
    }

    private static bool IsPositionFree(Pucks other, Vector2 position)
    {
        // Euclidean distance. A spot at (0,0) and a piece at (30,40) are 50 apart, which is less
        // than 55.5, so the spot counts as taken.
        return Mathf.Sqrt((position.x - other.rectTransform.anchoredPosition.x) * (position.x - other.rectTransform.anchoredPosition.x) + (position.y - other.rectTransform.anchoredPosition.y) * (position.y - other.rectTransform.anchoredPosition.y)) >= DIAMETER;
    }
    public void Reset()
    {
        collider.enabled = true;
        Anim.Rebind();
        Anim.enabled = false;
        // Undoes the drag of 100 and mass of 20 that are set when the piece enters a pocket.
        Rg.drag = onFieldDrag;
        Rg.mass = onFieldMass;
        GetComponent<Puck>().ResetPuckMovement();
        image.color = Color.white;
        shadow.color = Color.white;
        shadow.enabled = true;
    }


    private void OnTriggerEnter2D(Collider2D col)
    {
        
        // Every tag that starts with pool_ scores, including tags that none of the four branches
        // below handle.
        if (col.gameObject.tag.StartsWith("pool_"))
        {
            GameManager gm = Singelton<GameManager>.Instance;
            string color = GetComponent<Puck>().color;
            if (color == "white") { gm.scoreWhite++; gm.WhitePuckCheck = true; }
            if (color == "black") { gm.scoreBlack++; gm.BlackPuckCheck = true; }
            // The red piece shows one of two images, chosen by whether IsWhiteTurn equals the
            // room-creator flag.
            if (color == "red") { gm.RedPuckCheck = true; (gm.IsWhiteTurn == DataManager.Instance.RoomCreater ? gm.RedPuck_Image2 : gm.RedPuck_Image1).SetActive(true); }
            gm.hasScored = true;
        }
        if (col.gameObject.tag == "pool_left")
        {
            collider.enabled = false;
            // The high drag stops the body so that MoveTowards in Update can carry it to the foul
            // spot without physics pushing back.
            Rg.drag = 100;
            Rg.mass = 20;
            poolPosition = GameObject.Find("foul_top_left");
            isPooled = true;
            StartCoroutine(Pool());

        }
        if (col.gameObject.tag == "pool_right")
        {
            collider.enabled = false;
            Rg.drag = 100;
            Rg.mass = 20;
            poolPosition = GameObject.Find("foul_top_right");
            isPooled = true;
            StartCoroutine(Pool());

        }

        if (col.gameObject.tag == "pool_bottom_left")
        {
            collider.enabled = false;
            Rg.drag = 100;
            Rg.mass = 20;
            poolPosition = GameObject.Find("foul_bottom_left");
            isPooled = true;
            StartCoroutine(Pool());

        }
        if (col.gameObject.tag == "pool_bottom_right")
        {
            gameObject.GetComponent<CircleCollider2D>().enabled = false;
            Rg.drag = 100;
            Rg.mass = 20;
            poolPosition = GameObject.Find("foul_bottom_right");
            isPooled = true;
            StartCoroutine(Pool());

        }

    }
    private void OnCollisionEnter2D(Collision2D collision)

    {
            
            
            // Plays gameplay sound 16 when this piece hits another object tagged puck, and only if
            // sound is permitted.
            if (collision.gameObject.tag == "puck" && DataManager.Instance.SoundPermission)
            {
                Singelton<GameManager>.Instance.GameplayAudio[16].Play();
            }

        
        



    }

   

    void Update()
    {
        if (poolPosition != null && isPooled && transform.position != poolPosition.transform.position)
        {
            // MoveTowards advances at most poolSpeed units per frame, so the drift is tied to the
            // frame rate.
            transform.position = Vector3.MoveTowards(transform.position, poolPosition.transform.position, poolSpeed);

        }

        // Speeds below 20 snap to zero so that isMoving becomes false. For example, a magnitude of
        // 15 becomes 0.
        if (GetComponent<Rigidbody2D>().velocity.magnitude < 20) GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        if (GetComponent<Rigidbody2D>().velocity.magnitude > 0) isMoving = true;
        else isMoving = false;


    }
    public IEnumerator Pool()
    {
        // After 0.9 seconds the piece is hidden and isPooled is cleared, which ends the drift.
        // ReturnToBoard can reactivate it later.
        yield return new WaitForSeconds(0.9f);
        gameObject.SetActive(false);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        isPooled = false;
    }

}
