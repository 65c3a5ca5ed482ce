/*
 * Moves a 2D character through physics forces. In each FixedUpdate it probes for the floor with
 * rays, then applies a jump impulse and a horizontal force read from the shared input axes.
 * Trigger contacts count collected coins and report finish-line touches to GameManager.instance.
 * Once finished is set, FixedUpdate returns early and the character gets no more input forces.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerControl : MonoBehaviour
{
    private Rigidbody2D body;

    public float jumpHeight;
    public float groundSpeed;
    public float airSpeed;
    public float maxSpeed;
    
    int floorMask;
    public float rayLength;
    public bool isOnGround;

    public Text CointCountText;

    public int Coins;
    public int CoinsToCollect;

    public BoxCollider2D finishLine;
    public bool finished;

    GameManager gameManager;

    public Vector2 spawnPosition;

    float lastJump;
    public float jumpCooldown;
    void Awake()
    {
        body = gameObject.GetComponent<Rigidbody2D>();
        floorMask = LayerMask.GetMask("Floor");

        // The starting position is stored here so that GameManager can teleport this player back
        // to it.
        spawnPosition = body.transform.position;
        Debug.Log(spawnPosition.x);

        if (CointCountText == null) { 
            // The coin label is found by name, so an object named "RichGuy" uses
            // "RichGuyCoinCount".
            CointCountText = GameObject.Find(gameObject.name + "CoinCount").GetComponent<Text>(); 
        }
    }

    private void Start()
    {
        CointCountText.text = Coins.ToString() + " / " + CoinsToCollect.ToString();
        lastJump = Time.timeSinceLevelLoad;
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    public bool HasEnoughCoins()
    {
        return Coins >= CoinsToCollect;
    }

   Ray2D[] rays = new Ray2D[3];
    private bool checkOnGround()
    {
        isOnGround = false;

        Collider2D col = GetComponent<Collider2D>();
        Bounds bounds = col.bounds;

        // The three rays start at the center and at both horizontal edges, so the character still
        // counts as grounded when only one edge rests on a ledge.
        rays[0] = new Ray2D(new Vector2(transform.position.x, transform.position.y) + col.offset, Vector3.down);
        rays[2] = new Ray2D(new Vector2(bounds.max.x, transform.position.y) + col.offset, Vector3.down);
        rays[1] = new Ray2D(new Vector2(bounds.min.x,transform.position.y) + col.offset, Vector3.down);

        for (int i = 0; i < rays.Length; i++)
        {
            // rayLength is set a little over the half-height, so the ray reaches past the collider's
            // bottom across the physics contact gap. Only the "Floor" layer counts.
            if (Physics2D.Raycast(rays[i].origin, rays[i].direction, rayLength, floorMask))
            {
                isOnGround = true;
            }
        }
        
        return isOnGround;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        
        Debug.Log(gameObject.name + " " + other.gameObject.name);

        if (other.gameObject.tag == "Coin")
        {
            Coins = Coins + 1;
            CointCountText.text = Coins.ToString() + " / " + CoinsToCollect.ToString();
            Destroy(other.gameObject);
        }
        if (other.gameObject.tag == "FinishLine")
        {
            
            // finished is set only when the quota is met, but GameManager is told in either case
            // so it can show a retry message.
            if (Coins >= CoinsToCollect)
            {
                finished = true;
            }
            GameManager.instance.OnPlayerFinished(gameObject);
            
        }
    }

    /// <summary>
    /// Start sets lastJump, so even the first jump waits for the cooldown. With jumpCooldown = 0.5
    /// and a jump at 3.2 s, the next jump can come at 3.7 s at the earliest.
    /// </summary>
    void Jump(bool onGround)
    {
        if (!onGround)
        {
            return;
        }

        if ((Time.timeSinceLevelLoad - lastJump) < jumpCooldown)
        {
            return;
        }

        Vector2 jumpForce = Vector3.zero;

        if (Input.GetButton("Jump"))
        {
            AudioSource jumpSound = GetComponent<AudioSource>();
            if(jumpSound != null)
            {
                jumpSound.Play();
            }
            lastJump = Time.timeSinceLevelLoad;
            jumpForce.y = jumpForce.y + jumpHeight;
        }

        body.AddForce(jumpForce, ForceMode2D.Impulse);
    }

    void Move(bool onGround)
    {
        Vector2 currentSpeed = body.velocity;

        // The cap compares the full velocity magnitude, so a fast fall also blocks horizontal
        // steering until the speed drops to maxSpeed or below.
        if(currentSpeed.magnitude > maxSpeed)
        {
            return;
        }


        Vector2 moveForce = Vector3.zero;

        if (onGround)
        {
            moveForce.x = moveForce.x + groundSpeed * Input.GetAxisRaw("Horizontal");
        }
        else
        {
            moveForce.x = moveForce.x + airSpeed * Input.GetAxisRaw("Horizontal");
        }


        body.AddForce(moveForce, ForceMode2D.Force);
    }

    void Drag()
    {
        Vector2 drag = body.velocity;
        drag.y = 0;
        drag.x = drag.x * 0.1f;
        body.AddForce(drag, ForceMode2D.Force); 
    }

    private void FixedUpdate()
    {
        if (finished)
        {
            return;
        }
        // The ground check runs first, since both Jump and Move use its result.
        bool onGround = checkOnGround();
        Jump(onGround);
        Move(onGround);
    }
}
