/*
 * Runs the striker for both sides of a board game against a computer opponent. ResetPosition sets
 * up each turn from the game manager's IsWhiteTurn. On the player's turn the striker sits at y
 * -377, and OnDrag and OnEndDrag aim and fire it. On the other turn it sits at y 317:
 * AIStrikerMove slides it to a random x, IncreaseArrowPos sweeps an aim through AIstrikerForceDir,
 * and AIMove fires it. Both paths share pullCoordinates and the arrow, line and power-circle
 * visuals, and set isReleased on launch; FixedUpdate then bleeds speed, while the trigger handlers
 * track puck overlaps during placement and pool entry after a shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class StrikerAI : MonoBehaviour, IDragHandler,IEndDragHandler
{
    public AudioManagerAI AMI;
    /// <summary>
    /// Set true when AIMove or OnEndDrag launches the striker. From then on, OnDrag,
    /// AIstrikerForceDir and MirrorBarStriker no longer move or aim it, and Update counts
    /// elapsedTimeSlowStriker down.
    /// </summary>
    public bool isReleased;
    public bool isFallPool;
    public GameObject arrow;
    public GameObject line;
    public GameObject dotWhiteParent;
    public GameObject dotBlackParent;
    public bool isDrag;
    /// <summary>
    /// While this is true and poolPosition is set, Update pulls the striker onto that pool marker;
    /// PoolCoroutine clears it after 0.5 s.
    /// </summary>
    private bool isPooled;
    private GameObject poolPosition;
    [SerializeField]
    private LayerMask layerToIgnore;
    private RectTransform rectTransform;
    /// <summary>
    /// Pull vector in the striker's anchored UI units, clamped to length 200. Launch velocity is
    /// this times speedStriker for the player or 20 for the AI, then times the world scale.
    /// </summary>
    public Vector2 pullCoordinates;
    private Rigidbody2D rb;
    private Animator Anim;
    private float elapsedTimeSlowStriker;
    private Vector2 initialPosition;
    private Vector2 positionBeforeRelease;
    private Vector2 impactPosition;
    private Vector2 strikeDistance;
    private Vector2 lastPosition;
    private float distanceTraveled;
    public float mass = 10;
    public float drag = 5;
    public CircleCollider2D cc;
    public RectTransform powerCircle;
    public float speedStriker;
    public GameObject effect;
    /// <summary>
    /// Pulls shorter than this hide the aim visuals, and releasing one fires nothing.
    /// </summary>
    public float StrikerCancelLimitation;
    public Image image;
    private BoardBarStrikerAI barStriker;
    public StrikerEffectControllerAI StrikerEffectControllerAI;
    /// <summary>
    /// Overwritten every frame by StrikerEffectControllerAI from its isPlaceable; while false,
    /// aiming and firing return at once.
    /// </summary>
    public bool isPlacedOnValidPos;
    /// <summary>
    /// Sweep value for the AI aim; InitializeStriker resets it to -200, and IncreaseArrowPos moves
    /// it in steps of 2.
    /// </summary>
    private float value_X = -200f;
    private Vector3 CircleRenderPos = new Vector3(0f, 0f, 0f);
    private AudioSource audioData;
    public GameObject boardBarStrikerAI;
    private float value_Y = 0;
    /// <summary>
    /// Sweep phase flags: x turns back once it reaches 190, and y turns down at 190 and back up at
    /// -190.
    /// </summary>
    private bool sweepXReturning = false;
    private bool sweepYDescending = false;
    private bool sweepYReturning = false;
    public GameObject dot1;
    public GameObject dot10;
    private Ray ray;
    public GameObject Circle;
    public LineRenderer lineRenderer;
    public LineRenderer lineRenderer2;
    public LineRenderer lineRenderer3;
    /// <summary>
    /// Target x for the AI slide, an integer in -275..274, since Unity's integer Random.Range
    /// excludes the maximum.
    /// </summary>
    private int RandomPosX;
    private float slideX = 0;
    private bool AIstrikerStoped;
    private Vector2 line_InitialSizeDelta;

    void Start()
    {       
        isPlacedOnValidPos = true;
        isReleased = false;
        isFallPool = false;
        rectTransform = GetComponent<RectTransform>();
        pullCoordinates = new Vector2(0, 0);
        rb = GetComponent<Rigidbody2D>();
        Anim = transform.Find("StrikerImage").gameObject.GetComponent<Animator>();
        // Five-second countdown, run down in Update only while the striker is released.
        elapsedTimeSlowStriker = 5f;
        // Scene position at start; ResetPosition keeps its x and replaces y with the side's
        // baseline.
        initialPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
        lastPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
        cc = GetComponent<CircleCollider2D>();
        image = GetComponent<Image>();
        barStriker = GameObject.Find("striker").GetComponent<BoardBarStrikerAI>();
        // Kept so InitializeStriker can restore the line's length after aiming has stretched it.
        line_InitialSizeDelta = transform.Find("line").GetComponent<RectTransform>().sizeDelta;
        print("line_InitialSizeDelta = "+ line_InitialSizeDelta);
        // Runs last because it uses cc, image, rb and the line size captured above.
        ResetPosition();
    }
    private void Awake()
    {
    }
 
    void Update()
    {

        // The glow effect hides while aiming and shows again when idle and not yet released; after
        // release it keeps whatever state it had.
        if (isDrag)
        {
            effect.SetActive(false);
        }
        else
        {
            if (!isReleased)
            {
                effect.SetActive(true);
            }
        }

        // Adds this frame's anchored-space displacement. lastPosition is updated only afterwards,
        // so each frame measures just its own movement.
        distanceTraveled += new Vector2(rectTransform.anchoredPosition.x - lastPosition.x, rectTransform.anchoredPosition.y - lastPosition.y).magnitude;

        if (isReleased)
        {
            elapsedTimeSlowStriker -= Time.deltaTime;
            SlowStriker();
        }

        lastPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);

        if (poolPosition != null && isPooled)
        {
            // MoveTowards steps at most 2 world units per frame, so the striker glides onto the
            // pool marker instead of jumping.
            if (gameObject.transform.position != poolPosition.transform.position)
            {
                gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, poolPosition.transform.position, 2f);
            }
        }

    }
    public void ResetElapsedTimeSlowStriker()
    {
        elapsedTimeSlowStriker = 5f;
    }
    /// <summary>
    /// Sets up a turn: trigger mode on, velocity zero, drag and mass back to the inspector values,
    /// distance cleared, collider re-enabled after a pool fall, and image fully opaque. The side
    /// then decides the baseline and who aims.
    /// </summary>
    public void ResetPosition()
    {
        // As a trigger, the striker passes through pucks while being placed, so OnTriggerEnter2D
        // and OnTriggerExit2D can flag overlaps instead of pushing the pucks.
        cc.isTrigger = true;
        effect.SetActive(true);

        rb.velocity = new Vector2(0, 0);
        rb.drag = drag;
        rb.mass = mass;
        distanceTraveled = 0;
        cc.enabled = true;
        Color alphaColor = image.color;
       
        alphaColor.a = 1f;        
        image.color = alphaColor;
        
        
        // Player's turn: baseline y -377, with the board bar enabled and opaque so the player can
        // position the striker.
        if (!Singelton<GameManagerAI>.Instance.IsWhiteTurn)
        {

            if (DataManager.Instance.SoundPermission)
            {
                AMI.GameplayAudio[(int)GameplayAudioList.FoulSoundEffect].Play();
            }
            print("Black POS =" + initialPosition.y);
            rectTransform.anchoredPosition = new Vector2(initialPosition.x, -377);
            boardBarStrikerAI.GetComponent<BoardBarStrikerAI>().enabled = true;
            boardBarStrikerAI.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            boardBarStrikerAI.transform.parent.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            InitializeStriker();
        }
        else
        {
            if (DataManager.Instance.SoundPermission)
            {
                AMI.GameplayAudio[(int)GameplayAudioList.FoulSoundEffect].Play();
            }
            
            // Computer's turn: baseline y 317, with the bar disabled and dimmed to alpha 100 of
            // 255 so the player cannot move it.
            rectTransform.anchoredPosition = new Vector2(initialPosition.x, 317);

            boardBarStrikerAI.GetComponent<BoardBarStrikerAI>().enabled = false;
            boardBarStrikerAI.GetComponent<Image>().color = new Color32(255, 255, 255, 100);
            boardBarStrikerAI.transform.parent.GetComponent<Image>().color = new Color32(255, 255, 255, 100);
            InitializeStriker();
            // The slide starts after 2 s; the sweep coroutine starts now but idles each frame
            // until the slide sets AIstrikerStoped.
            Invoke("AIStrikerMove", 2f);
            StartCoroutine(IncreaseArrowPos());
            print("SSSSSSSSSSSSSSSSSSS");
        }
    }
    /// <summary>
    /// Sweeps the AI aim every frame once the striker has stopped. A circle the striker's radius is
    /// cast from dot1, away from dot10. The loop ends, and a shot is scheduled for 1 s later, when
    /// the cast first meets a white or red puck, or else when the sweep is over, along its last aim.
    /// </summary>
    IEnumerator IncreaseArrowPos()
    {
        while (true)
        {
            if (AIstrikerStoped)
            {
               
                Vector3 directionA = dot1.transform.position - dot10.transform.position;
                directionA = directionA.normalized;
                ray.origin = dot1.transform.position;
                // -directionA is dot10 minus dot1, normalized, so the cast runs from dot1 toward
                // dot10, out to 10000 units.
                ray.direction = -directionA * 1000;
                // The radius comes from the striker's own collider, so the cast traces the path
                // the striker's body would sweep.
                RaycastHit2D hitCast = Physics2D.CircleCast(ray.origin, transform.GetComponent<CircleCollider2D>().radius, ray.direction, 10000);
                lineRenderer.SetPosition(0, transform.position);                
                lineRenderer.SetPosition(1, hitCast.point);
                
                
                // x climbs by 2 from -200. At 190 the return flag flips, and the next block takes
                // it back to 188 in the same frame, so 200 is never reached; exact float equality
                // holds because every step is an even whole number. x then falls to -200, taking
                // roughly 195 frames up and 194 down.
                if (value_X < 200 && sweepXReturning==false)
                {
                    value_X += 2f;
                    if (value_X == 190)
                    {
                        sweepXReturning = true;
                    }
                }

                if (value_X > -200 && sweepXReturning)
                {
                    value_X -= 2f;
                }

                // y runs from 0 up to 190, down to -190 and back up to 0, where it stays; each
                // peak is undone within its frame, as with x.
                if (value_Y < 200 && sweepYDescending==false)
                {
                    value_Y += 2;
                    if (value_Y == 190)
                    {
                        sweepYDescending = true;
                    }
                }

                if (value_Y > -200 && sweepYDescending && sweepYReturning==false)
                {
                    value_Y -= 2;
                    if (value_Y <= -190)
                    {
                        sweepYReturning = true;
                    }
                }

                if (value_Y < 0 && sweepYReturning )
                {
                    value_Y += 2;
                }

                // The sweep value is passed as a drag position; AIstrikerForceDir negates it, so
                // the pull points the opposite way.
                AIstrikerForceDir(new Vector2(value_X, value_Y));           
                
                if (hitCast.collider!=null)
                {
                    // && binds tighter than ||, so this matches a collider whose name contains
                    // "puck" and whose Puck color is either white or red.
                    if (hitCast.collider.name.Contains("puck") && hitCast.collider.gameObject.GetComponent<Puck>().color == "white" || hitCast.collider.name.Contains("puck") && hitCast.collider.gameObject.GetComponent<Puck>().color == "red")
                    {
                        print("hitcolider =="+ hitCast.collider.name);
                        // Fires after 1 s with whatever pull the last sweep step left; break ends
                        // the coroutine, so the shot is scheduled once.
                        Invoke("AIMove",1f);
                        break;
                    }                    
                }
                // Fallback when the sweep finishes without meeting a target: fire along the final
                // aim.
                if (sweepXReturning && value_X <= -200)
                {
                    Invoke("AIMove", 1f);
                    break;
                }
            }
            yield return null;                    
        }
    }
    /// <summary>
    /// Computer-side counterpart of OnDrag: it takes the pull from the given vector instead of the
    /// pointer and draws the same arrow, line and power circle. Setting isDrag hides the glow
    /// effect through Update.
    /// </summary>
    public void AIstrikerForceDir(Vector2 position)
    {
        if (!isPlacedOnValidPos)
        {
            return;
        }
        isDrag = true;
        if (!isReleased)
        {
            pullCoordinates = -position;
            // For example, position (-150, -150) gives pull (150, 150), length about 212, which is
            // clamped to about (141.4, 141.4).
            pullCoordinates = Vector2.ClampMagnitude(pullCoordinates, 200);

            // The arrow sits at 1.2 times the pull; the line's centre sits at 0.7 times it, with
            // length equal to the pull's magnitude.
            arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x + pullCoordinates.x / 5, pullCoordinates.y + pullCoordinates.y / 5);
            line.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x / 2 + pullCoordinates.x / 5, pullCoordinates.y / 2 + pullCoordinates.y / 5);
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(pullCoordinates.magnitude, line.GetComponent<RectTransform>().sizeDelta.y);

            // Atan of y/x only spans -90..90 degrees, so 180 is added for positive x to reach the
            // other half; pull (200, 0) gives 180 and (-200, 0) gives 0.
            float zRotation = 0;
            if (pullCoordinates.x > 0)
            {
                zRotation = 180;
            }

            // Circle diameter is 2.5 times the pull length; for example, 200 gives 500.
            powerCircle.sizeDelta = new Vector2(pullCoordinates.magnitude * 2.5f, pullCoordinates.magnitude * 2.5f);
            arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Mathf.Atan((pullCoordinates.y / pullCoordinates.magnitude) / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + zRotation);
            line.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Mathf.Atan((pullCoordinates.y / pullCoordinates.magnitude) / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + zRotation);

            if (pullCoordinates.magnitude >= StrikerCancelLimitation)
            {
                powerCircle.gameObject.SetActive(true);
                arrow.SetActive(true);
                line.SetActive(true);

                dotWhiteParent.SetActive(true);
                dotBlackParent.SetActive(true);

            }
            else
            {
                powerCircle.gameObject.SetActive(false);
                arrow.SetActive(false);
                line.SetActive(false);
                dotWhiteParent.SetActive(false);
                dotBlackParent.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Fires the AI shot like OnEndDrag, but with a fixed factor of 20 instead of speedStriker.
    /// </summary>
    public void AIMove()
    {

        if (!isPlacedOnValidPos)
        {
            return;
        }

        isDrag = false;
        powerCircle.gameObject.SetActive(false);

        if (DataManager.Instance.SoundPermission)
        {
            if(pullCoordinates.magnitude >= StrikerCancelLimitation)
            AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Play();
        }

        // A pull below the limit cancels the shot: nothing launches and isReleased stays false.
        if (pullCoordinates.magnitude < StrikerCancelLimitation)
        {
            return;
        }


        if (!isReleased)
        {
            // Trigger is turned off so the striker now collides physically and OnCollisionEnter2D
            // fires.
            cc.isTrigger = false;
            audioData = GetComponent<AudioSource>();
            audioData.Play(0);

            positionBeforeRelease = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
            // For example, pull (200, 0) gives (4000, 0) before scaling; lossyScale.x turns UI
            // units into world units.
            rb.velocity = new Vector2(pullCoordinates.x * 20, pullCoordinates.y * 20) * transform.lossyScale.x;
            IsStrikerMoving = true;
            Singelton<GameManagerAI>.Instance.RedPuck.transform.GetChild(0).gameObject.SetActive(false);
            isReleased = true;
            arrow.SetActive(false);
            line.SetActive(false);
            dotWhiteParent.SetActive(false);
            dotBlackParent.SetActive(false);
        }

    }

  

    /// <summary>
    /// The slide counter restarts at 0, so the slide begins from x 0 whatever the striker's current
    /// x.
    /// </summary>
    private void AIStrikerMove()
    {
        RandomPosX = Random.Range(-275, 275);
        print("RandomPosX = "+RandomPosX);
        slideX = 0;
        StartCoroutine(MoveAIradomPos());
    }

    IEnumerator MoveAIradomPos()
    {
       
        while (true)
        {
          
            // Moves 3 units per frame toward the target. The stop frame does not write a position,
            // so the striker rests one step short: target -100 stops when slideX reaches -102 and
            // leaves it at -99. While a puck overlaps, isPlaceable is false and the slide carries
            // on past the target.
            if (RandomPosX < 0)
            {
                slideX -= 3;
                if (slideX <= RandomPosX && StrikerEffectControllerAI.isPlaceable)
                {
                    AMI.GameplayAudio[1].Play();
                    AIstrikerStoped = true;
                    break;
                }
                else
                {
                    GetComponent<RectTransform>().anchoredPosition = new Vector2(slideX, 317);
                }
            }
            if(RandomPosX > 0)
            {
                slideX += 3;
               
                if (slideX > RandomPosX && StrikerEffectControllerAI.isPlaceable)
                {
                    AMI.GameplayAudio[1].Play();
                    AIstrikerStoped = true;
                    break;
                }
                else
                {
                    GetComponent<RectTransform>().anchoredPosition = new Vector2(slideX, 317);
                }                
            }
            // A target of 0 stops at once, without moving and without checking isPlaceable.
            if (RandomPosX == 0)
            {
                AIstrikerStoped = true;
                break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Clears the sweep state, the stop flag and the pull, and restores the aim visuals;
    /// IncreaseArrowPos reads these fields, so this must run before each sweep.
    /// </summary>
    private void InitializeStriker()
    {
        value_X = -200;
        value_Y = 0;
        sweepXReturning = false;
        sweepYDescending = false;
        sweepYReturning = false;
        AIstrikerStoped = false;
        pullCoordinates = new Vector2(0, 0);
        effect.SetActive(true);

        if (isDrag)
        {
            isDrag = false;
          
        }

        transform.Find("arrow").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        transform.Find("line").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        transform.Find("line").GetComponent<RectTransform>().sizeDelta = line_InitialSizeDelta;
        powerCircle.sizeDelta = new Vector2(0, 0);


    }

    private void SlowStriker()
    {
    }

   



    /// <summary>
    /// Copies only the x of pos, and only before release; y stays on the turn's baseline.
    /// </summary>
    public void MirrorBarStriker(Vector2 pos)
    {
        if (!isReleased)
        {
            rectTransform.anchoredPosition = new Vector2(pos.x, rectTransform.anchoredPosition.y);
        }

    }
    /// <summary>
    /// Set on launch and cleared once the body's velocity compares equal to zero.
    /// </summary>
    private bool IsStrikerMoving = false;
    void FixedUpdate()
    {
        if (IsStrikerMoving)
        {
            if (rb.velocity.Equals(Vector3.zero))
            {
                IsStrikerMoving = false;
                return;
            }

            // Below 500 units/s, drag grows by 0.08 each physics step (a drag of 5 becomes 5.8
            // after 10 steps), and the strike sound's volume drops 0.01 per step until it stops
            // below 0.
            if (rb.velocity.magnitude < 500f)
            {
                print("check!");
                rb.drag = rb.drag + 0.08f;
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume -= 0.01f;

                    if (AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume < 0)
                        AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Stop();
                }
                
            }
               
        }
 

    }
    public void OnDrag(PointerEventData eventData)
    {
        // Only the player aims, on turns where IsWhiteTurn is false.
        if (!isPlacedOnValidPos || Singelton<GameManagerAI>.Instance.IsWhiteTurn)
        {
            return;
        }
        isDrag = true;
        if (!isReleased)
        {
            RectTransform pArea = transform.parent as RectTransform;
           
            if (!pArea)
            {
                pArea = rectTransform;
            }

            // Maps the pointer's screen position to the parent's rect size, then subtracts half
            // that size so that (0, 0) is the parent's centre; on a 1080-wide screen and parent,
            // pointer x 540 becomes 0.
            Vector2 uiScale = new Vector2(pArea.rect.width / Screen.width, pArea.rect.height / Screen.height);
            Vector2 position = new Vector2(eventData.position.x * uiScale.x - pArea.rect.width / 2, (eventData.position.y * uiScale.y - pArea.rect.height / 2));
           
            // The pull runs from the pointer to the striker, so dragging below it aims upward:
            // striker (0, -377) and pointer (0, -500) give (0, 123).
            float x = rectTransform.anchoredPosition.x - position.x;
            float y = rectTransform.anchoredPosition.y - position.y;
            pullCoordinates = new Vector2(x, y);
            pullCoordinates = Vector2.ClampMagnitude(pullCoordinates, 200);

            Debug.Log("pullCoordinates " + pullCoordinates);

            // Same arrow, line and circle layout as AIstrikerForceDir.
            arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x + pullCoordinates.x / 5, pullCoordinates.y + pullCoordinates.y / 5);
            line.GetComponent<RectTransform>().anchoredPosition = new Vector2(pullCoordinates.x / 2 + pullCoordinates.x / 5, pullCoordinates.y / 2 + pullCoordinates.y / 5);
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(pullCoordinates.magnitude, line.GetComponent<RectTransform>().sizeDelta.y);

            float zRotation = 0;
            if (pullCoordinates.x > 0)
            {
                zRotation = 180;
            }

            powerCircle.sizeDelta = new Vector2(pullCoordinates.magnitude * 2.5f, pullCoordinates.magnitude * 2.5f);
            arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Mathf.Atan((pullCoordinates.y / pullCoordinates.magnitude) / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + zRotation);
            line.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, Mathf.Atan((pullCoordinates.y / pullCoordinates.magnitude) / (pullCoordinates.x / pullCoordinates.magnitude)) * 180 / Mathf.PI + zRotation);

            if (pullCoordinates.magnitude >= StrikerCancelLimitation)
            {
                powerCircle.gameObject.SetActive(true);
                arrow.SetActive(true);
                line.SetActive(true);

                dotWhiteParent.SetActive(true);
                dotBlackParent.SetActive(true);

            }
            else
            {
                powerCircle.gameObject.SetActive(false);
                arrow.SetActive(false);
                line.SetActive(false);
                dotWhiteParent.SetActive(false);
                dotBlackParent.SetActive(false);
            }


        }


    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isPlacedOnValidPos || Singelton<GameManagerAI>.Instance.IsWhiteTurn)
        {
            return;
        }
        if (DataManager.Instance.SoundPermission)
        {
            if (pullCoordinates.magnitude >= StrikerCancelLimitation)
                AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Play();
        }
        // Clearing isDrag lets Update show the effect again if the shot is cancelled.
        isDrag = false;
        powerCircle.gameObject.SetActive(false);

       
        if (pullCoordinates.magnitude < StrikerCancelLimitation)
        {
            return;
        }
      
       

        if (!isReleased)
        {
            cc.isTrigger = false;
            audioData = GetComponent<AudioSource>();
            audioData.Play(0);

            positionBeforeRelease = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y);
            rb.velocity = new Vector2(pullCoordinates.x * speedStriker, pullCoordinates.y * speedStriker) * transform.lossyScale.x;
            IsStrikerMoving = true;
            Singelton<GameManagerAI>.Instance.RedPuck.transform.GetChild(0).gameObject.SetActive(false);
            isReleased = true;
            arrow.SetActive(false);
            line.SetActive(false);
            dotWhiteParent.SetActive(false);
            dotBlackParent.SetActive(false);
        }
    }
    /// <summary>
    /// Finds colliders within 0.35 world units that are outside layerToIgnore; when none are left,
    /// it switches the striker to solid collisions.
    /// </summary>
    private void CheckForOverLayInHouse()
    {
        if (Physics2D.OverlapCircleAll(transform.position, 0.35f, ~layerToIgnore).Length == 0)
        {

            AdjustingComplete();
        }
    }
    private void AdjustingComplete()
    {
        cc.isTrigger = false;

    }
    /// <summary>
    /// Only plays sounds; pucks and walls are told apart by tag.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "puck")
        {

            if (DataManager.Instance.SoundPermission)
            {
                AMI.GameplayAudio[(int)GameplayAudioList.PuckCoilisionSoundEffect].Play();
            }
        }
        if (collision.gameObject.tag == "wall")
        {
            if (DataManager.Instance.SoundPermission)
            {
                print("WallCheck!!!");
                AMI.GameplayAudio[(int)GameplayAudioList.WallCoilisionSoundEffect].Play();
            }
        }

    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        // Side triggers brake the striker hard with drag 30 and mass 5.
        if (col.gameObject.tag == "left_trigger" || col.gameObject.tag == "right_trigger")
        {
            Debug.Log("left_trigger  &  right_trigger");
            rb.drag = 30;
            rb.mass = 5;
        }
        // Any tag beginning with pool_ sets the game manager's StrikerCheck, including all four
        // cases below.
        if (col.gameObject.tag.StartsWith("pool_"))
            Singelton<GameManagerAI>.Instance.StrikerCheck = true;
        // The four pool cases differ only in which marker they find, named after the tag plus
        // _position. Each disables the collider, brakes the body, lets Update pull it onto the
        // marker, plays the Hide animation and starts PoolCoroutine.
        switch (col.gameObject.tag)
        {
            case ("pool_left"):
                Debug.Log("Striker pool_left");
                cc.enabled = false;
                rb.drag = 100;
                rb.mass = 20;
                isFallPool = true;
                poolPosition = GameObject.Find("pool_left_position");
                isPooled = true;
                Anim.SetTrigger("Hide");
                StartCoroutine(PoolCoroutine());
                break;
            case ("pool_right"):
                Debug.Log("Striker pool_right");
                cc.enabled = false;
                rb.drag = 100;
                rb.mass = 20;
                isFallPool = true;
                poolPosition = GameObject.Find("pool_right_position");
                isPooled = true;
                Anim.SetTrigger("Hide");
                StartCoroutine(PoolCoroutine());
                break;
            case ("pool_bottom_left"):
                Debug.Log("Striker pool_bottom_left");
                cc.enabled = false;
                rb.drag = 100;
                rb.mass = 20;
                isFallPool = true;
                poolPosition = GameObject.Find("pool_bottom_left_position");
                isPooled = true;
                Anim.SetTrigger("Hide");
                StartCoroutine(PoolCoroutine());
                break;
            case ("pool_bottom_right"):
                Debug.Log("Striker pool_bottom_right");
                cc.enabled = false;
                rb.drag = 100;
                rb.mass = 20;
                isFallPool = true;
                poolPosition = GameObject.Find("pool_bottom_right_position");
                isPooled = true;
                Anim.SetTrigger("Hide");
                StartCoroutine(PoolCoroutine());
                break;
        }

        // Puck overlaps during placement mark the spot as not placeable; OnTriggerExit2D sets it
        // back.
        if (col.tag == "puck")
        {
            Debug.Log("Triggered!");
            StrikerEffectControllerAI.isPlaceable = false;
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {

        if (other.tag == "puck")
        {
            Debug.Log("Triggered!Exit");
            StrikerEffectControllerAI.isPlaceable = true;
        }
    }
 
    /// <summary>
    /// After 0.5 s, restores the inspector drag and mass and ends the pull toward the marker; the
    /// collider stays disabled until ResetPosition re-enables it.
    /// </summary>
    public IEnumerator PoolCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        rb.drag = drag;
        rb.mass = mass;
        isFallPool = false;
        isPooled = false;
        print("check1");
    }

   
}
