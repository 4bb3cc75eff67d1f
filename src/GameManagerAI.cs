/*
 * Runs turns, fouls, red-puck covering and the win check for a board game played against the
 * computer. FixedUpdate drives everything: while the striker is unreleased it counts a 20-second
 * turn clock, and once the striker is released and the striker and every puck have stopped, it
 * calls NewTurn. NewTurn reads the public pocket flags, decides foul, cover or win, and clears
 * them. ShouldRepeatTurn then decides whether the turn passes. Respawns take inactive pucks from
 * the board's allPucks array and put them back near the centre.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turn controller for the computer-opponent mode. A turn change only flips isWhiteTurn, and the
/// win text treats white as the opponent and black as the player.
/// </summary>
public class GameManagerAI : Singelton<GameManagerAI>
{
    public bool isWhiteTurn;
    public int scoreBlack;
    public int scoreWhite;
    public Text scoreBlackText;
    public Text scoreWhiteText;
    public GameObject imageBlackSelect;
    public GameObject imageWhiteSelect;
    public StrikerAI strikerAI;
    public BoardBarStrikerAI boardBarStrikerAI;
    public GameObject pucks;

    public GameObject puckBlack;
    public GameObject puckWhite;
    private float stopElapsedTime = 0f;

    public bool hasScored;
    public bool hasFouled;
    /// <summary>
    /// Seconds the current shot has waited. It restarts at zero whenever the striker is released or
    /// the turn times out at 20.
    /// </summary>
    private float turnChangeTimer;

    public static Action<bool> onRoundEnd;
    private BoardManagerAI board;
    public GameObject winnerScreen;
    /// <summary>
    /// Pocket flags for the last shot. This class only reads and clears them, so they must be set
    /// before NewTurn runs for that shot.
    /// </summary>
    public bool WhitePuckCheck;
    public bool BlackPuckCheck;
    public bool StrikerCheck;
    public bool RedPuckCheck;
    /// <summary>
    /// True while a pocketed red waits to be covered by the shooter's next own pot. SpawnRedPuck
    /// only returns the red to the board while this is true.
    /// </summary>
    public bool RedPuckCover;
    public AudioManagerAI AMI;
    public GameObject Background;
    public GameObject virBackground;
    float height;
    public GameObject RedPuck_Image1;
    public GameObject RedPuck_Image2;
    
    public GameObject RedPuck;
    /// <summary>
    /// Once true, FixedUpdate, HighlightAvatar and everything in NewTurn after the sound stop do
    /// nothing.
    /// </summary>
    bool GameOver;
    public GameObject Settings;
    bool clickCheck;
    /// <summary>
    /// Assign through this property when the turn changes so onRoundEnd fires, even if the value is
    /// unchanged. Writing isWhiteTurn directly raises nothing.
    /// </summary>
    public bool IsWhiteTurn
    {
        get
        {
            return isWhiteTurn;
        }
        set
        {
            isWhiteTurn = value;

            if (onRoundEnd != null)
                onRoundEnd(isWhiteTurn);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        Settings.SetActive(false);
        GameOver = false;
        // Black always opens, and going through the property fires onRoundEnd at startup.
        IsWhiteTurn = false;
        HighlightAvatar();
        // The board is looked up by the object name "Board". Both spawn methods read its allPucks
        // array.
        board = GameObject.Find("Board").GetComponent<BoardManagerAI>();
        winnerScreen.SetActive(false);

        // Sound permission is read once here to decide whether the cover-message audio on both
        // red-puck images can play.
        if (DataManager.Instance.SoundPermission)
        {
            RedPuck_Image1.transform.Find("CoverMsg").
                  GetComponent<AudioSource>().enabled = true;
            RedPuck_Image2.transform.Find("CoverMsg").
                  GetComponent<AudioSource>().enabled = true;
        }
        else
        {
            RedPuck_Image1.transform.Find("CoverMsg").
                GetComponent<AudioSource>().enabled = false;
            RedPuck_Image2.transform.Find("CoverMsg").
                GetComponent<AudioSource>().enabled = false;
        }





    }
    void Awake()
    {
        // Scales the screen height to a 1080-wide canvas. Both Screen values are ints, so the
        // division truncates before the float is stored: a 1170×2532 screen gives 2532·1080/1170 =
        // 2337.2, stored as 2337.
        height = Screen.height * 1080 / Screen.width;
        Background.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, height);
        virBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, height);

        WhitePuckCheck = false;
        BlackPuckCheck = false;
        StrikerCheck = false;
        RedPuckCheck = false;
        RedPuckCover = false;
    }

    void FixedUpdate()
    {
        if(GameOver)
            return;

        // DoTurn checks before its first yield, so a due NewTurn runs synchronously inside this
        // StartCoroutine call.
        StartCoroutine(DoTurn());
        // Score labels are rewritten on every physics step, not only when a score changes.
        UpdateScores();

        // The turn clock only runs while the striker waits to be shot.
        if (!strikerAI.isReleased)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so this adds physics
            // time.
            turnChangeTimer += Time.deltaTime;

            if (IsWhiteTurn)
            {
                // The ring fills over 20 seconds: after 5 s the fill is 5/20 = 0.25.
                imageWhiteSelect.GetComponent<Image>().fillAmount = turnChangeTimer / 20f;
            }
            else
            {
                imageBlackSelect.GetComponent<Image>().fillAmount = turnChangeTimer / 20f;
            }

            // A time-out ends the turn without any foul or scoring checks. The turn flips through
            // the property, and the pocket flags are left as they are.
            if (turnChangeTimer >= 20f)
            {
                turnChangeTimer = 0;
                boardBarStrikerAI.ResetPosition();
                strikerAI.isReleased = false;
                print("TimeOut!");
                IsWhiteTurn = !IsWhiteTurn;
                strikerAI.ResetPosition();

                // Shows the red puck's first child when the side about to shoot has 8 and the red
                // is still on the board. It hides that child when it is the other side's turn and
                // only the other side has 8.
                if (scoreBlack == 8 && IsWhiteTurn == false && RedPuck.activeSelf == true)
                {
                    print("******* Black");
                    RedPuck.transform.GetChild(0).gameObject.SetActive(true);
                }
                else if (scoreBlack == 8 && scoreWhite != 8 && IsWhiteTurn == true && RedPuck.activeSelf == true)
                {
                    RedPuck.transform.GetChild(0).gameObject.SetActive(false);
                }

                if (scoreWhite == 8 && IsWhiteTurn == true && RedPuck.activeSelf == true)
                {
                    print("******* White");
                    RedPuck.transform.GetChild(0).gameObject.SetActive(true);

                }
                else if (scoreWhite == 8 && scoreBlack != 8 && IsWhiteTurn == false && RedPuck.activeSelf == true)
                {
                    RedPuck.transform.GetChild(0).gameObject.SetActive(false);
                }

                HighlightAvatar();

                strikerAI.ResetElapsedTimeSlowStriker();
                ResetPuckMovement();
            }
        }
        else
        {
            // Once the striker is released, the clock restarts from zero for the next turn.
            turnChangeTimer = 0;
        }
    }

    /// <summary>
    /// Shows only the current side's ring at full fill. On the next step FixedUpdate overwrites the
    /// fill with the clock fraction.
    /// </summary>
    private void HighlightAvatar()
    {
        if(GameOver)
            return;
        
        if (IsWhiteTurn)
        {
            imageWhiteSelect.GetComponent<Image>().fillAmount = 1;
            imageWhiteSelect.SetActive(true);
            imageBlackSelect.SetActive(false);
        }
        else
        {
            imageBlackSelect.GetComponent<Image>().fillAmount = 1;
            imageBlackSelect.SetActive(true);
            imageWhiteSelect.SetActive(false);
        }
    }

    void UpdateScores()
    {
        scoreBlackText.text = "" + scoreBlack;
        scoreWhiteText.text = "" + scoreWhite;
    }

    IEnumerator DoTurn()
    {
        // Needs both a released striker and a full stop. NewTurn sets isReleased back to false, so
        // it runs once per shot.
        if (strikerAI.isReleased && AllMovmentStopped() == true)
        {
            print("Stoped All, NewTurn();");
            NewTurn();
        }
        yield return null;
    }

    public void NewTurn()
    {
        // The strike sound is stopped here, before the GameOver check, so it is silenced even
        // after the game has ended.
        if (DataManager.Instance.SoundPermission)
        {
            AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].volume = 0.5f;
            AMI.GameplayAudio[(int)GameplayAudioList.RedPuckStrikeSoundEffect].Stop();
        }
        
        if (GameOver)
            return;



        //Player Black  Black Puck and Striker
        if (isWhiteTurn == true && WhitePuckCheck == true && StrikerCheck == true || isWhiteTurn == true && BlackPuckCheck == true && StrikerCheck == true)
        {
            // White's turn, with the striker pocketed together with a puck of either colour. This
            // is always a foul, and both puck flags and the striker flag are cleared.
            print("5");
            hasFouled = true;
            if (WhitePuckCheck == true)
            {
                WhitePuckCheck = false;
            }
            if (BlackPuckCheck == true)
            {
                BlackPuckCheck = false;
            }
            StrikerCheck = false;

            // SpawnRedPuck only searches while RedPuckCover is true, so it must be called before
            // the flag is cleared.
            if (RedPuckCover == true)
            {
                print("19");
                RedPuck_Image2.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;


            }
        }
        //Player White Black Puck and Striker
        else if (isWhiteTurn == false && BlackPuckCheck == true && StrikerCheck == true || isWhiteTurn == false && WhitePuckCheck == true && StrikerCheck == true)
        {

            // The same striker-with-puck foul handling, for black's turn.
            print("6");

            hasFouled = true;

            if (WhitePuckCheck == true)
            {
                WhitePuckCheck = false;
            }
            if (BlackPuckCheck == true)
            {
                BlackPuckCheck = false;
            }
            StrikerCheck = false;

            if (RedPuckCover == true)
            {
                print("20");
                RedPuck_Image2.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }
        //Player White Puck Black Striker
        else if (isWhiteTurn == true && WhitePuckCheck == true)
        {
            // White's turn and a white puck pocketed without the striker: a legal pot, so no foul.
            print("7");
            WhitePuckCheck = false;

            hasFouled = false;

            // Pocketing the last white (score 9) while the red is still on the board is refused.
            // The score drops back to 8, one white puck returns and the shot counts as a foul, so
            // the win check below sees 8 and skips.
            if (scoreWhite == 9 && RedPuck.activeSelf == true)
            {
                print("You should pool the Red First");
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                WhitePuckCheck = false;
            }
            // With the red already gone, a score of 9 ends the game, and the lobby scene loads one
            // second later through Invoke.
            if (scoreWhite == 9 && RedPuck.activeSelf == false)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[18].Play();
                }
                
                print("White Player Win");
                winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "Opponent Wins!";
                winnerScreen.gameObject.SetActive(true);
                WhitePuckCheck = false;
                GameOver = true;
                Invoke("GoStartScene", 1f);
            }

            // This pot covers the red pocketed on the previous shot. The red stays off the board,
            // and the message on the second image shows at 0.5 s and hides at 3 s.
            if (RedPuckCover == true)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[11].Play();
                }
                print("11");
                Invoke("ShowCoveredMessages_2", 0.5f);
                Invoke("DisappearCoveredMessages_2", 3);
                
                RedPuckCover = false;
                RedPuckCheck = false;


            }
        }
        //Player Black Puck Black Striker
        else if (isWhiteTurn == false && BlackPuckCheck == true)
        {
            // Black's turn, mirrored. Its cover message hides at 4 s, and no sound plays for it.
            print("8");
            BlackPuckCheck = false;
            hasFouled = false;

            if (scoreBlack == 9 && RedPuck.activeSelf == true)
            {
                print("You should pool the Red First");
                scoreBlack--;
                SpawnRewardPuck(false);
                hasFouled = true;
                BlackPuckCheck = false;
            }
            if (scoreBlack == 9 && RedPuck.activeSelf == false)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[17].Play();
                }
                print("Black Player Win");
                winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "You Win!";
                winnerScreen.gameObject.SetActive(true);
                BlackPuckCheck = false;
                GameOver = true;
                Invoke("GoStartScene", 1f);
            }

            if (RedPuckCover == true)
            {
                Invoke("ShowCoveredMessages_1", 0.5f);
                Invoke("DisappearCoveredMessages_1", 4);
                print("12");
                RedPuckCover = false;
                RedPuckCheck = false;
            }
            
        } 
        //Player Black Black Puck and White Striker
        else if (isWhiteTurn == true && WhitePuckCheck == false && BlackPuckCheck == true)
        {
            // White's turn but a black puck went in: a foul, and the point still stands for black.
            print("9");
            hasFouled = true;
            BlackPuckCheck = false;
            // If that was black's last puck while the red remains, each side loses a point and
            // gets one puck back: scores of 9 and 5 become 8 and 4.
            if (scoreBlack == 9 && RedPuck.activeSelf == true)
            {
                scoreBlack--;
                SpawnRewardPuck(false);
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                BlackPuckCheck = false;
            }
            if (scoreBlack == 9 && RedPuck.activeSelf == false)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[17].Play();
                }
                print("Black Player Win");
                winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "You Win!";
                winnerScreen.gameObject.SetActive(true);
                BlackPuckCheck = false;
                GameOver = true;
                Invoke("GoStartScene", 1f);
            }

            // A red waiting for white's cover is lost to this foul, so it returns to the board.
            if (RedPuckCover == true)
            {
                print("13");
                hasFouled = true;
                RedPuck_Image2.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }

            
        }
        //Player White White Puck and Black Striker
        else if (isWhiteTurn == false && WhitePuckCheck == true && BlackPuckCheck == false)
        {
            // The mirror case: black's turn with a white puck pocketed, a foul that counts toward
            // white.
            print("10");
            hasFouled = true;
            WhitePuckCheck = false;
            if (scoreWhite == 9 && RedPuck.activeSelf == true)
            {
                scoreBlack--;
                SpawnRewardPuck(false);
                scoreWhite--;
                SpawnRewardPuck(true);
                hasFouled = true;
                WhitePuckCheck = false;
            }
            if (scoreWhite == 9 && RedPuck.activeSelf == false)
            {
                if (DataManager.Instance.SoundPermission)
                {
                    AMI.GameplayAudio[18].Play();
                }
                print("White Player Win");
                winnerScreen.transform.Find("GameWinScreen").Find("WinnerText").GetComponent<Text>().text = "Opponent Wins!";
                winnerScreen.gameObject.SetActive(true);
                WhitePuckCheck = false;
                GameOver = true;
                Invoke("GoStartScene", 1f);
            }

            if (RedPuckCover == true)
            {
                print("14");
                hasFouled = true;
                RedPuck_Image1.SetActive(false);
                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }

            
        }
        else
        {
            // No puck flagged. The striker flag survives only when the red also went in, so the
            // red-and-striker branch below can still see it.
            print("15");
            WhitePuckCheck = false;
            BlackPuckCheck = false;



            if (RedPuckCheck == false && StrikerCheck == true)
            {
                StrikerCheck = false;
            }

            // Missing the cover shot sends the red back: the shooting side's red image is hidden
            // and the red respawns.
            if (RedPuckCover == true)
            {
                print("14");
                hasFouled = true;
                if (isWhiteTurn == true)
                {
                    RedPuck_Image2.SetActive(false);
                }
                else
                {
                    RedPuck_Image1.SetActive(false);
                }

                SpawnRedPuck();
                RedPuckCover = false;
                RedPuckCheck = false;
            }
        }

        //Player White RedPuck and Black Striker
        if (isWhiteTurn == true && RedPuckCheck == true && StrikerCheck == true)
        {
            // Red pocketed with the striker is a foul. RedPuckCover is raised only so SpawnRedPuck
            // will place the red, then cleared with the other flags.
            print("1");
            hasFouled = true;
            RedPuckCover = true;
            SpawnRedPuck();
            RedPuck_Image2.SetActive(false);
            StrikerCheck = false;
            RedPuckCheck = false;
            RedPuckCover = false;
        }
        //Player Black RedPuck and White Striker
        else if (isWhiteTurn == false && RedPuckCheck == true && StrikerCheck == true)
        {
            print("2");
            hasFouled = true;
            RedPuckCover = true;
            RedPuck_Image1.SetActive(false);
            SpawnRedPuck();
            StrikerCheck = false;
            RedPuckCheck = false;
            RedPuckCover = false;
        }
        //Player White Red Puck
        else if (isWhiteTurn == true && RedPuckCheck==true && StrikerCheck ==false)
        {
            // Red pocketed cleanly: no foul. RedPuckCover stays set, so the shooter's next shot
            // decides whether the red is covered or returned.
            print("3");
            RedPuckCheck = false;
            RedPuckCover = true;
            hasFouled = false;
        }
        //Player Black RedPuck
        else if (isWhiteTurn == false && RedPuckCheck==true && StrikerCheck == false)
        {
            print("4");
            hasFouled = false;
            RedPuckCover = true;
            RedPuckCheck = false;
        }

        // The turn passes unless ShouldRepeatTurn reports a scoring shot without a foul.
        if (!ShouldRepeatTurn())
        {
            print("New Turn");
            IsWhiteTurn = !IsWhiteTurn;
        }

        // Resets run only after the turn is decided, so HighlightAvatar and the red hint below
        // read the side that shoots next.
        boardBarStrikerAI.ResetPosition();
        strikerAI.ResetPosition();
        strikerAI.isReleased = false;

        strikerAI.ResetElapsedTimeSlowStriker();
        ResetPuckMovement();
        HighlightAvatar();

        // The same 8-point red hint as on time-out, now for the side that shoots next.
        if (scoreBlack == 8 && IsWhiteTurn == false && RedPuck.activeSelf == true)
        {
            print("******* Black");
            RedPuck.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (scoreBlack == 8 && scoreWhite != 8 && IsWhiteTurn == true && RedPuck.activeSelf == true)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(false);
        }

        if (scoreWhite == 8 && IsWhiteTurn == true && RedPuck.activeSelf == true)
        {
            print("******* White");
            RedPuck.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (scoreWhite == 8 && scoreBlack != 8 && IsWhiteTurn == false && RedPuck.activeSelf == true)
        {
            RedPuck.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Invoke calls this by its name string, so renaming it stops the scene change.
    /// </summary>
    public void GoStartScene()
    {
        SceneManager.LoadScene("LobiScene");
    }
    /// <summary>
    /// Child index 1 of each red-puck image is the cover message. The Show and Disappear pairs are
    /// started only through Invoke with delays.
    /// </summary>
    void ShowCoveredMessages_1()
    {
        RedPuck_Image1.transform.GetChild(1).gameObject.SetActive(true);
    }
    void DisappearCoveredMessages_1()
    {
        RedPuck_Image1.transform.GetChild(1).gameObject.SetActive(false);
    }
    void ShowCoveredMessages_2()
    {
        RedPuck_Image2.transform.GetChild(1).gameObject.SetActive(true);
    }
    void DisappearCoveredMessages_2()
    {
        RedPuck_Image2.transform.GetChild(1).gameObject.SetActive(false);
    }

    /// <summary>
    /// A foul always passes the turn and discards the scored flag; otherwise a score keeps the
    /// turn. Both flags are consumed, so each shot is judged once.
    /// </summary>
    private bool ShouldRepeatTurn()
    {
        

        if (hasFouled)
        {
            print("Fouled!");
            hasScored = false;
            hasFouled = false;
            return false;
        }

        if (hasScored)
        {
            print("hasScored ==" + hasScored);
            hasScored = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loops over every child of pucks, inactive ones included, and halts each through its Puck
    /// component.
    /// </summary>
    private void ResetPuckMovement()
    {
        for (int i = 0; i < pucks.transform.childCount; i++)
        {
            pucks.transform.GetChild(i).gameObject.GetComponent<Puck>().ResetPuckMovement();
        }
    }

    /// <summary>
    /// Any nonzero striker speed, or any puck reporting isMoving, counts as motion.
    /// </summary>
    public bool AllMovmentStopped()
    {
        if (strikerAI.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > 0)
            return false;

        for (int i = 0; i < pucks.transform.childCount; i++)
        {
            if (pucks.transform.GetChild(i).gameObject.GetComponent<PucksAI>().isMoving == true)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first inactive puck of the requested colour in allPucks to a point near (0,
    /// -30), jittered by up to 0.1 on each axis. If no such puck is inactive, only the sound plays.
    /// </summary>
    public void SpawnRewardPuck(bool isWhite)
    {
        Vector2 newPos = new Vector2(0, -30);
        newPos.x += UnityEngine.Random.Range(-0.1f, 0.1f);
        newPos.y += UnityEngine.Random.Range(-0.1f, 0.1f);
        Debug.Log("Will Spawn Puck");
        if (DataManager.Instance.SoundPermission)
        {
            AMI.GameplayAudio[14].Play();
        }
        
        if (isWhite)
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (board.allPucks[i].activeSelf == false && board.allPucks[i].GetComponent<Puck>().color == "white")
                {

                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = newPos;
                    board.allPucks[i].SetActive(true);
                    board.allPucks[i].GetComponent<PucksAI>().Reset();
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (board.allPucks[i].activeSelf == false && board.allPucks[i].GetComponent<Puck>().color == "black")
                {

                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = newPos;
                    board.allPucks[i].SetActive(true);
                    board.allPucks[i].GetComponent<PucksAI>().Reset();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Places the red the same way as SpawnRewardPuck, and it also marks the striker released.
    /// Inside NewTurn this is cleared again afterwards.
    /// </summary>
    public void SpawnRedPuck()
    {
        if (DataManager.Instance.SoundPermission)
        {
            AMI.GameplayAudio[12].Play();
        }
        

        Vector2 newPos = new Vector2(0, -30);
        newPos.x += UnityEngine.Random.Range(-0.1f, 0.1f);
        newPos.y += UnityEngine.Random.Range(-0.1f, 0.1f);
        strikerAI.isReleased = true;
        Debug.Log("Spawn RedPuck");
        if (RedPuckCover == true)
        {
            for (int i = 0; i < board.allPucks.Length; i++)
            {
                if (board.allPucks[i].activeSelf == false && board.allPucks[i].GetComponent<Puck>().color == "red")
                {

                    board.allPucks[i].GetComponent<RectTransform>().anchoredPosition = newPos;
                    board.allPucks[i].SetActive(true);
                    board.allPucks[i].GetComponent<PucksAI>().Reset();
                    return;
                }
            }
        }

    }

    private Vector2 FindPuckPosition()
    {
        bool posOk = false;
        Vector2 pos =  new Vector2(0,0);

        while (!posOk)
        {
            int randomX = UnityEngine.Random.Range(-410, 410);
            int randomY = UnityEngine.Random.Range(-300, 330);
            int i = 0;
            for (i = 0; i < pucks.transform.childCount; i++)
            {
                Vector2 puckPos = pucks.transform.GetChild(
                    i).gameObject.GetComponent<RectTransform>().anchoredPosition;
                pos = new Vector2(randomX, randomY);
                float dist = (pos - puckPos).magnitude;
                if (dist < 60f)
                {
                    break;
                }
            }

            if(i == pucks.transform.childCount)
            {
                posOk = true;
            }
        }
        return pos;
    }

    /// <summary>
    /// A puck counts as potted when it is inactive in the hierarchy. With no children this returns
    /// true.
    /// </summary>
    public bool IsAllPucksPotted()
    {
        bool allPotted = true;
        foreach (Transform t in pucks.transform)
        {

            if (t.gameObject.activeInHierarchy)
                allPotted = false;
        }

        return allPotted;
    }

    public void ShowWinnerScreen()
    {
        winnerScreen.SetActive(true);
    }

    /// <summary>
    /// Toggles the settings panel. The close button only hides it.
    /// </summary>
    public void onClickSettings()
    {
        if (!Settings.activeSelf)
        {
            Settings.SetActive(true);
        }
        else if (Settings.activeSelf)
        {
            Settings.SetActive(false);
        }
    }
    public void onClickCloseBtn()
    {
        Settings.SetActive(false);
    }

}
