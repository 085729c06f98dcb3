/*
 * Drives an owned player's rigidbody. Update reads raw input, casts a ray down to decide whether
 * the player is grounded, picks a state, and stores a speed, drag and move direction taken from
 * orientation. FixedUpdate then pushes along that stored direction and adds extra downward
 * gravity, using whatever values were last written.
 */
using Unity.Netcode;
using UnityEngine;

public class Movement_Controller : NetworkBehaviour
{
    public enum PlayerState { Walking, Sprinting, Airborne, Wallrunning }

    [Header("References")]
    public Rigidbody rb;
    public Transform orientation;
    [SerializeField] private LayerMask groundMask = -1;

    [Header("Variables")]
    [SerializeField] private float walkSpeed = 6;
    [SerializeField] private float sprintSpeed = 10;
    [SerializeField] private float airSpeed = 2;
    [SerializeField] private float groundDrag = 5;
    [SerializeField] private float airDrag = 0.5f;
    [SerializeField] private float jumpForce = 7;
    [SerializeField] private float groundDistance = 1.1f;

    [HideInInspector] public PlayerState state;
    [HideInInspector] public Vector2 moveInput;
    [HideInInspector] public Vector3 moveDir;
    [HideInInspector] public bool useChangeState = true;
    [HideInInspector] public float _speed;
    // Downward acceleration; a negative value pushes up.
    [HideInInspector] public float _gravity = 13.53f;

    // Update is called once per frame
    void Update()
    {
        if (!IsOwner) return;

        // Raw axes, so x is exactly -1, 0 or 1.
        moveInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // While wallrunning, Wallrunning owns the state, speed, drag and direction.
        if (!useChangeState) return;

        // The ray runs 1.1 units down from the player's centre. In the game scene a player at y =
        // 1 over the floor top at y = 0 hits at 1.0 and counts as grounded.
        bool grounded = Physics.Raycast(transform.position, Vector3.down, groundDistance, groundMask);
        if (!grounded) state = PlayerState.Airborne;
        else if (Input.GetKey(KeyCode.LeftShift) && moveInput.y > 0) state = PlayerState.Sprinting;
        else state = PlayerState.Walking;

        // Sprinting gives 10, other grounded states 6 and airborne 2. Sprinting needs ground, Left
        // Shift and forward input.
        _speed = state == PlayerState.Sprinting ? sprintSpeed : grounded ? walkSpeed : airSpeed;
        rb.drag = grounded ? groundDrag : airDrag;
        moveDir = orientation.forward * moveInput.y + orientation.right * moveInput.x;

        if (grounded && Input.GetKeyDown(KeyCode.Space))
        {
            rb.velocity = new Vector3(rb.velocity.x, jumpForce, rb.velocity.z);
        }
    }

    private void FixedUpdate()
    {
        // The push scales with the drag, so the speed settles near _speed.
        rb.AddForce(moveDir * _speed * (rb.drag > 1 ? rb.drag : 1));
        rb.AddForce(Vector3.down * _gravity);
    }
}
