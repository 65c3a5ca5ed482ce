/*
 * Runs one round of the two-player race and acts as a singleton that PlayerControl reports
 * finish-line contacts to. Awake fills any unset UI references by looking up objects by name, and
 * Start caches each player's body, controller and collider. Each frame it advances a day counter
 * and ends the game after day 30. It also ends the game when an unfinished player leaves the
 * camera view, and it plays an alert when the rich player pulls far ahead. When a player finishes,
 * it compares both coin counts to decide between a win, a reset of the other player, or a retry
 * message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public GameObject PoorGuyMessage;
    public GameObject RichGuyMessage;


    /// <summary>
    /// The first GameManager to wake keeps this slot. Any later one destroys only its own
    /// component, not its GameObject.
    /// </summary>
    public static GameManager instance;
    
    public GameObject RichGuy;
    Rigidbody2D RichGuyBody;
    PlayerControl RichGuyControl;
    Collider2D RichGuyCollider;

    public GameObject PoorGuy;
    Rigidbody2D PoorGuyBody;
    PlayerControl PoorGuyControl;
    Collider2D PoorGuyCollider;

    public float SecondsPerDay = 2;

    public Text TimerText;

    /// <summary>
    /// Level time of the last distance alert. Start sets it to -1000, so the first far event always
    /// passes the interval check: at t = 3 s the gap is 1003 s, which is more than 10.
    /// </summary>
    float LastDistanceFeedback;

    public float RichGuyFarTrigger = 12;
    public float RichGuyNearTrigger = 1;

    public float DistanceFeedbackInterval = 10;

    public float force;

    public Canvas Hud;
    public Canvas GameOver;
    public Text GameOverMessage;
    public Canvas Won;

    public Canvas mainmenu;

    public GameObject MainCameraObject;
    Camera MainCamera;
    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        } else
        {
            Destroy(this);
        }


        // Each of these lookups runs only when the field was left unassigned. It depends on a
        // scene object with that exact name, and for most of them that object must also carry the
        // expected component.
        if (PoorGuyMessage == null)
        {
            PoorGuyMessage = GameObject.Find("PoorMessageBanner");
        }

        if (RichGuyMessage == null)
        {
            RichGuyMessage = GameObject.Find("RichMessageBanner");
        }

        if (TimerText == null)
        {
            TimerText = GameObject.Find("Timer").GetComponent<Text>();
        }

        if (Hud == null)
        {
            Hud = GameObject.Find("HUD").GetComponent<Canvas>();
        }

        if (GameOver == null)
        {
            GameOver = GameObject.Find("GameOver").GetComponent<Canvas>();
        }

        if (GameOverMessage == null)
        {
            GameOverMessage = GameObject.Find("GameOverMessage").GetComponent<Text>();
        }

        if (Won == null)
        {
            Won = GameObject.Find("Won").GetComponent<Canvas>();
        }
    }
    void Start()
    {
        RichGuyBody = RichGuy.GetComponent<Rigidbody2D>();
        RichGuyControl = RichGuy.GetComponent<PlayerControl>();
        RichGuyCollider = RichGuy.GetComponent<Collider2D>();

        PoorGuyBody = PoorGuy.GetComponent<Rigidbody2D>();
        PoorGuyControl = PoorGuy.GetComponent<PlayerControl>();
        PoorGuyCollider = PoorGuy.GetComponent<Collider2D>();


        PoorGuyMessage.SetActive(false);
        RichGuyMessage.SetActive(false);

        MainCamera = MainCameraObject.GetComponent<Camera>();


        GameOver.gameObject.SetActive(false);
        Won.gameObject.SetActive(false);


        // Shows day 1 until the first Update overwrites it.
        TimerText.text = "Day of month: 1";

        LastDistanceFeedback = -1000;
    }

    // Update is called once per frame
    void Update()
    {
        // With SecondsPerDay = 2, the value at 45 s is 22.5 and is shown as "Day of month: 23".
        // After 60 s it passes 30, and EndGame is then called every frame, which does nothing once
        // the HUD is hidden.
        float days = Time.timeSinceLevelLoad / SecondsPerDay;

        if (days > 30)
        {
            EndGame("End of the month. Everybody needs to pay his rent or loan in time.");
        } else
        {
            TimerText.text = "Day of month: " + Mathf.CeilToInt(days);
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }

        
    }

    private void LateUpdate()
    {
        // The visibility and distance checks run only after the first second of level time.
        if (Time.timeSinceLevelLoad > 1.0)
        {
           
            // camera can see both
            Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(MainCamera); 
            bool RichGuyCanBeSeen = GeometryUtility.TestPlanesAABB(cameraPlanes, RichGuyCollider.bounds);
            bool PoorGuyCanBeSeen = GeometryUtility.TestPlanesAABB(cameraPlanes, PoorGuyCollider.bounds);
            // A player who has finished is exempt, so the camera may leave that player behind
            // without ending the game.
            if ((!RichGuyControl.finished && !RichGuyCanBeSeen) || (!PoorGuyControl.finished && !PoorGuyCanBeSeen))
            {
                EndGame("Riots in the streets! Don't let society drift apart.");
            }


            // get a feedback that he's too far
            float distance = RichGuyBody.transform.position.x - PoorGuyBody.transform.position.x;

            // The gap is signed, so the alert fires only when the rich player is ahead. For
            // example, x = 20 against x = 5 gives 15, which is over 12, so the alert plays, and
            // then at most once every DistanceFeedbackInterval seconds while the gap stays.
            if (distance > RichGuyFarTrigger)
            {
                float timeSinceLastCheck = Time.timeSinceLevelLoad - LastDistanceFeedback;

                if (timeSinceLastCheck > DistanceFeedbackInterval)
                {
                    OnRichGuyFar();
                    LastDistanceFeedback = Time.timeSinceLevelLoad;
                }
            }         
        }
    }

   

    void OnRichGuyFar()
    {
        // This needs an AudioSource on the same GameObject.
        AudioSource alertSound = GetComponent<AudioSource>();
        alertSound.Play();
    }

    void OnRichGuyNear()
    {

    }


    private void FixedUpdate()
    {
     
    }

    public void ResetGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void OnPlayerFinished(GameObject player)
    {
        // Both coin totals are checked first, so whichever player arrives second with both quotas
        // met triggers the win.
        if(RichGuyControl.HasEnoughCoins() && PoorGuyControl.HasEnoughCoins())
        {
            WinGame();
        }
       else if (player == RichGuy)
        {
            if (RichGuyControl.HasEnoughCoins())
            {
                // The player who lags behind is moved back to the spawn point recorded in
                // PlayerControl.Awake, and the camera is pulled back so both players can be seen
                // again.
                PoorGuyBody.transform.position = PoorGuyControl.spawnPosition;
                this.ResetCamera();
                PoorGuyTimeoutMessage("You need to work harder! Get more coins!");
                RichGuyTimeoutMessage("That was easy!");
            } else
            {
                RichGuyTimeoutMessage("You need to work harder! Get more coins!");
            }
            
        }
       else if (player == PoorGuy)
        {
            if (PoorGuyControl.HasEnoughCoins())
            {
                RichGuyBody.transform.position = RichGuyControl.spawnPosition;
                this.ResetCamera();
                RichGuyTimeoutMessage("You need to work harder! Get more coins!");
                PoorGuyTimeoutMessage("That was hard enough!");
               
            } else
            {
                PoorGuyTimeoutMessage("You need to work harder! Get more coins!");
            }
        }


      
    }

    /// <summary>
    /// Only x is set to 0, while y and z are kept. Follower then keeps lerping from this point
    /// toward the players.
    /// </summary>
    void ResetCamera()
    {
        Transform camTransform = MainCameraObject.transform;
        Vector3 cameraPosition = camTransform.position;
        cameraPosition.x = 0;
        camTransform.position = cameraPosition;
    }

    void RichGuyTimeoutMessage(string message)
    {
        // message
        RichGuyMessage.SetActive(true);
        // The banner's first child must hold the Text. StartTimeout hides the banner after its
        // Timeout, and a new message restarts that countdown.
        RichGuyMessage.transform.GetChild(0).GetComponent<Text>().text= message;
        RichGuyMessage.GetComponent<CloseTimeout>().StartTimeout();
    }
    void PoorGuyTimeoutMessage(string message)
    {
        PoorGuyMessage.SetActive(true);
        PoorGuyMessage.transform.GetChild(0).GetComponent<Text>().text = message;
        PoorGuyMessage.GetComponent<CloseTimeout>().StartTimeout();
    }

    public void EndGame(string message)
    {
        // The HUD is hidden once the game is won or lost, and that first end stays on screen.
        if (!Hud.gameObject.activeSelf)
        {
            return;
        }
        // disable hud and change to gameover
        Hud.gameObject.SetActive(false);
        GameOver.gameObject.SetActive(true);
        GameOverMessage.text = message;
        // Deactivating the players stops their FixedUpdate, so no further input is applied to
        // them.
        PoorGuy.SetActive(false);
        RichGuy.SetActive(false);
    }

    public void WinGame()
    {
        // WinGame hides the HUD, so any later EndGame call, such as the day-30 timeout, returns
        // early and the win screen stays.
        Won.gameObject.SetActive(true);
        Hud.gameObject.SetActive(false);
        PoorGuy.SetActive(false);
        RichGuy.SetActive(false);
    }
}
