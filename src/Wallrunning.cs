/*
 * Lets an airborne player run along walls on either side. Each frame Update casts left then right
 * from the player. If the cooldown has expired and the player is airborne, a hit takes control of
 * Movement_Controller's state, speed, drag and gravity. While the run lasts, Wallrun steers
 * movement along the wall, and FixedUpdate presses the body into it. StopWallrun hands control
 * back and starts a cooldown that decides when the next run may begin.
 */
using UnityEngine;

[RequireComponent(typeof(Movement_Controller))]
public class Wallrunning : MonoBehaviour
{
    [SerializeField] private float maxWallDistance;
    [SerializeField] private float cooldownTime = 1;
    private float _cooldownTimer;
    [SerializeField] private LayerMask layerMask;
    
    [SerializeField] private float minHeight;
    [SerializeField] private float targetHeight;
    [SerializeField] private float initImpulse = 5;
    
    [Header("Forces")]
    [SerializeField] private Vector2 jumpOffImpulse;

    private float _jumpTimer;

    [SerializeField] private float wallrunSpeed;
    [SerializeField] private float wallrunDrag;

    [Header("Gravity")]
    [SerializeField] private float gravityAccel;
    [SerializeField] private float startGrav;
    /// <summary>
    /// Index 0 holds the left-side hit and index 1 the right-side hit, and left chooses between
    /// them.
    /// </summary>
    private RaycastHit[] mainHit = new RaycastHit[2];
    private float startHeight;
    [HideInInspector] public bool left = false;
    private Movement_Controller mc;
    private Rigidbody rb;
    private Transform orientation;
    private bool on = false;
    
    void Start()
    {
        mc = GetComponent<Movement_Controller>();
        rb = mc.rb;
        orientation = mc.orientation;
    }

    void Update()
    {
        _cooldownTimer -= Time.deltaTime;
        _jumpTimer -= Time.deltaTime;
        
        int i = -1;
        // The conditions are checked in order, so the left cast runs first. Once it starts a run
        // the state is no longer Airborne, and the right side cannot start a second one in the
        // same frame.
        for (int direction = -1; direction <= 1; direction += 2)
        {
            i += 1;
            
            if (_cooldownTimer < 0 && 
                Physics.Raycast(transform.position, orientation.right * direction, out mainHit[i], maxWallDistance + 0.5f, layerMask) 
                && mc.state == Movement_Controller.PlayerState.Airborne)
            {
                left = i == 0 ? true : false;
                
                StartWallrun();   
            }
        }
        
        on = mc.state == Movement_Controller.PlayerState.Wallrunning;

        if (on)
        {
            Wallrun();
        }
    }

    private void FixedUpdate()
    {
        if (on)
        {
            // This pushes with 100 units of force against the wall normal each physics step so the
            // player stays on the wall.
            rb.AddForce(left ? mainHit[0].normal * -100 : mainHit[1].normal * -100);
        }
    }

    void StartWallrun()
    {
        RaycastHit minHitHeight;
        // This looks for ground within targetHeight + 1 below the player, and the result picks the
        // gravity profile further down.
        bool min = Physics.Raycast(transform.position, Vector3.down, out minHitHeight, targetHeight + 1, layerMask);
        _jumpTimer = 0.1f;
        mc.useChangeState = false;
        mc.state = Movement_Controller.PlayerState.Wallrunning;
        
        // Crossing the wall normal with up gives a direction along the wall, which is then flipped
        // to agree with where the player faces.
        Vector3 disp = Vector3.Cross(left ? mainHit[0].normal : mainHit[1].normal, Vector3.up);
        
        // V finds same direction as player (vector3.dot <-negative? flip)
        if (Vector3.Dot(orientation.forward, disp) < 0)
        {
            disp *= -1;
        }
        
        // After the flip the dot product is never negative, so the -disp branches run only when it
        // is exactly zero. Here a horizontal speed of 16 becomes 8 along the wall, and vertical
        // speed is dropped.
        if (rb.velocity.magnitude > 13f || Mathf.Abs(rb.velocity.y) > 4) // clamping speed to avoid insane runs up walls
        {
            // dampens speed by 50%
            Debug.Log("dampened");
            
            if (Vector3.Dot(disp, orientation.forward) > 0)
            {
                rb.velocity = disp * new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude * 0.5f;
            }
            else
            {
                rb.velocity = -disp * new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude * 0.5f;
            }
        }
        else if (Vector3.Dot(disp, orientation.forward) > 0) 
        {
            // This keeps the full speed but turns all of it, vertical included, along the wall.
            rb.velocity = disp * rb.velocity.magnitude;
        }
        else
        {
            rb.velocity = -disp * rb.velocity.magnitude;
        }

        
        mc._speed = wallrunSpeed;
        rb.drag = wallrunDrag;
        
        startHeight = transform.position.y - minHitHeight.point.y;
        on = false;
        
        Debug.DrawLine(transform.position + Vector3.up * 2, (left ? -mainHit[0].normal : -mainHit[1].normal) + transform.position + Vector3.up * 2, Color.red, 20);
        // With no wall at head height, gravity is set to -12.56. Otherwise vertical speed is set
        // to four times the gap to targetHeight, clamped to 2–10. For example, ground at 0,
        // targetHeight 3 and player at 1.5 give 6.
        if (min)
        {
            if (!Physics.Raycast(this.transform.position + Vector3.up * 1.5f, left ? -mainHit[0].normal : -mainHit[1].normal, 1, layerMask))
            {
                mc._gravity = -12.56f;
            }
            else
            {
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp((minHitHeight.point.y + targetHeight - transform.position.y) * 4f, 2, 10), rb.velocity.z);
                if (Physics.Raycast(transform.position, Vector3.down, 1f + (minHeight * 2)))
                {
                    rb.velocity += Vector3.up * (((minHitHeight.point.y + targetHeight) - transform.position.y) * 2);
                    Debug.Log(rb.velocity);
                    mc._gravity = -6.28f;
                }
                else mc._gravity = -3.14f;
            }
        }
        else mc._gravity = startGrav;
    }

    /// <summary>
    /// Runs every frame while the state is Wallrunning. It steers the player along the wall,
    /// changes gravity over time, handles jump and pull-away exits, and ends the run when no wall
    /// is left.
    /// </summary>
    void Wallrun()
    {
        Vector3 disp = Vector3.Cross(left ? mainHit[0].normal : mainHit[1].normal, Vector3.up);
        if (Vector3.Dot(orientation.forward, disp) < 0)
        {
            disp *= -1;
        }
        
        mc._gravity += Time.deltaTime * gravityAccel;
        // With no forward or back input the player still runs forward along the wall, and back
        // input reverses the direction.
        mc.moveDir = (mc.moveInput.y == 0 ? 1 : mc.moveInput.y) * disp;
        
        // The 0.1 s grace from StartWallrun stops the jump press that reached the wall from ending
        // the run at once.
        if (_jumpTimer < 0)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                StopWallrun(true);
            }
            else if (left ? mc.moveInput.x == 1 : mc.moveInput.x == -1)
            {
                rb.AddForce(left ? mainHit[0].normal : mainHit[1].normal, ForceMode.Impulse);
                StopWallrun(false);
            }
        }
        
        
        bool hitSomething = false;
        int i = -1;
        for (int direction = -1; direction <= 1; direction += 2)
        {
            i += 1;
            // Refreshing both hits each frame keeps the normals used by FixedUpdate and
            // StopWallrun current on angled walls.
            if (Physics.Raycast(transform.position, orientation.right * direction, out mainHit[i], maxWallDistance + 0.5f, layerMask))
            {
                hitSomething = true;
            }
        }
        
        
        // Ground close below ends the run after the grace period, even while a wall is still hit.
        if (Physics.Raycast(transform.position, Vector3.down, 1 + minHeight) && _jumpTimer < 0)
        {
            hitSomething = false;
        }
        
        if (!hitSomething)
        {
            StopWallrun(false);
        }
    }

    void StopWallrun(bool jumpedOff)
    {
        mc.useChangeState = true;
        mc.state = Movement_Controller.PlayerState.Airborne;
        
        mc._gravity = 13.53f;

        if (jumpedOff)
        {
            // The jump keeps the horizontal velocity, drops the vertical part, then adds
            // jumpOffImpulse.x along the normal and jumpOffImpulse.y upward.
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z) + (left ? mainHit[0].normal : mainHit[1].normal) * jumpOffImpulse.x + Vector3.up * jumpOffImpulse.y;
            _cooldownTimer = cooldownTime;
        }
        else
        {
            // Leaving without a jump waits five times longer, for example 5 s when cooldownTime is
            // 1.
            _cooldownTimer = cooldownTime * 5;
            on = false;
        }
    }
}
