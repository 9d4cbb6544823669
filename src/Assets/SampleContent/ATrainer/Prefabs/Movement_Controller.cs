/*
 * Runs rigidbody movement for the owning client only. Update picks a state index each frame
 * (ground walk or sprint, airborne, or wallrunning) from a ground raycast and wall raycasts, and
 * adjusts drag and a custom gravity value. Jumps reach Jumps through an input callback.
 * FixedUpdate applies the moveDir that MovementDirectionCalculation stores in the current state
 * entry, plus gravity, a ground spring and a pull toward the wall while wallrunning. Entries are
 * picked by fixed index: 0 or 1 on ground, 2 in air, 3 on a wall. Switches read each entry's state
 * field.
 */
using Unity.Netcode;
using UnityEngine;
using static PlayerStateValues;

public class Movement_Controller : NetworkBehaviour
{
    [HideInInspector] public bool isEnabled = true;


    [Header("References")]
    public Transform orientation;

    public PlayerStateValues[] states;
    public int currentState;
    [HideInInspector] public Rigidbody rb;

    [Header("Ground detection")]
    [SerializeField] private LayerMask layerMask;
    [HideInInspector] public bool isGrounded;
    private RaycastHit groundHit;

    [Header("Wallrun")]
    [SerializeField] private LayerMask wallrunMask;
    [SerializeField] private float maxWallDistance;
    [SerializeField] private float targetWallrunHeight;
    [SerializeField] private float startWallrunGrav;
    [SerializeField] private float cooldownTime;
    private float cooldownTimer;
    private float jumpTimer;
    [HideInInspector] public int wallRayIndex;
    private RaycastHit wallHit;
    [HideInInspector] public Vector3 wForward;

    [Header("Misc")]
    [SerializeField] public SpringVars springVars;
    private InputActions inputActions;
    public float gravity;
    private float _gravity;

    /// <summary>
    /// Tuning for Spring: frequency scales the height error and dampening scales vertical velocity.
    /// </summary>
    [System.Serializable] public struct SpringVars
    {
        public float frequency;
        public float dampening;
    }

    void IsGrounded()
    {
        // The ray starts at the centre and reaches localScale.y plus 0.2 down; touching ground
        // refills the single air jump.
        isGrounded = Physics.Raycast(transform.position, Vector3.down, out groundHit, transform.localScale.y + 0.2f, layerMask);
        if (isGrounded)
            airJumpCounter = 1;
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        inputActions = UserSettings.input;
    }

    void Start()
    {
        // Non-owners disable the component and never subscribe to the jump input.
        isEnabled = IsOwner;
        if (!isEnabled)
        {
            enabled = isEnabled;
            return;
        }

        inputActions.UserKeybinds.Jump.performed += Jumps;
    }

    public override void OnDestroy()
    {
        inputActions.UserKeybinds.Jump.performed -= Jumps;
        base.OnDestroy();
    }

    public void Init(Vector3 pos)
    {
        transform.position = pos;
        // The string must match the method name; the rigidbody stays kinematic for 0.1 s after
        // being placed.
        Invoke("RemoveKineticRB", 0.1f);
    }
    void RemoveKineticRB()
    {
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.isKinematic = false;
    }



    private int airJumpCounter;
    /// <summary>
    /// Airborne jumps consume airJumpCounter, which is refilled on ground and while wallrunning,
    /// and reset _gravity so the accumulated ramp doesn't cut the jump short. On a wall, a jump
    /// works only once jumpTimer, set to 0.05 s at wallrun start, has run out. Ground states jump
    /// on every press.
    /// </summary>
    void Jumps(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        switch(states[currentState].state)
        {
            case PlayerState.Airborne:
                {
                    if (airJumpCounter == 0)
                        break;
                    airJumpCounter--;
                    rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z);
                    _gravity = gravity;
                }
                break;
            case PlayerState.Wallrunning:
                {
                    if (jumpTimer < 0)
                    {
                        Debug.Log("Jumping");
                        StopWallrun(true);
                    }
                }
                break;
            default:
                rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z);
                break;
        }
    }

    void Update()
    {
        IsGrounded();

        // Both timers count down without a floor, and a negative value means elapsed.
        cooldownTimer -= Time.deltaTime;
        jumpTimer -= Time.deltaTime;


        if (isGrounded)
        {
            // Sprint needs the sprint key held and full forward input (exactly 1); anything else
            // walks.
            if (inputActions.UserKeybinds.Sprint.IsPressed() && inputActions.UserKeybinds.Vertical.ReadValue<float>() == 1) { currentState = 1; }
            else { currentState = 0; }
            _gravity = gravity;
            rb.drag = states[currentState].drag;
        }
        else
        {
            // CheckForWalls may run up to three times here, each call overwriting wallHit, and the
            // 15-unit impulse toward the wall uses the last hit.
            if (currentState != (int)PlayerState.Wallrunning && CheckForWalls())
            {
                Debug.Log("Test");

                CheckForWalls();

                currentState = 3;
                StartWallrun();
                rb.AddForce(-wallHit.normal * 15, ForceMode.Impulse);
            }
            else if (currentState == (int)PlayerState.Wallrunning)
            {
                Wallrun();
                rb.drag = states[currentState].drag;


                // A failing check also covers a positive cooldownTimer, which makes CheckForWalls
                // return false.
                if (!CheckForWalls())
                {
                    StopWallrun(false);
                    currentState = 2;
                }
            }
            else
            {
                currentState = 2;
                rb.drag = 0;
            }
        }

        // Gravity grows by 3 per second in every state until some path resets it.
        _gravity += Time.deltaTime * 3;
    }

    /// <summary>
    /// Returns false while the cooldown runs. Otherwise it casts three rays to the left (opposite
    /// orientation.right) at -35, 0 and 35 degrees about Y, then three to the right, each
    /// maxWallDistance plus 0.5 long. The first hit is stored in wallHit, and wallRayIndex is set
    /// to 0 for left and 1 for right.
    /// </summary>
    bool CheckForWalls()
    {
        if (cooldownTimer > 0)
            return false;

        for (int a = -35; a <= 35; a += 35)
        {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, a, 0) * (orientation.right * -1), out wallHit, maxWallDistance + 0.5f, wallrunMask))
            {
                wallRayIndex = 0;

                return true;
            }
            else { Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, a, 0) * (orientation.right * -1), Color.blue); }
        }
        for (int a = -35; a <= 35; a += 35)
        {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, a, 0) * orientation.right, out wallHit, maxWallDistance + 0.5f, wallrunMask))
            {
                wallRayIndex = 1;
                return true;
            }
            else { Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, a, 0) * orientation.right, Color.blue); }
        }

        return false;
    }


    // le wallrun

    void StartWallrun()
    {
        // The cross product of the wall normal and up is a horizontal vector along the wall; it is
        // flipped to face the same way as the orientation.
        wForward = Vector3.Cross(wallHit.normal, Vector3.up);

        // The near-ground ray reaches targetWallrunHeight plus 1 down; when it hits, the method
        // returns before startWallrunGrav is applied.
        bool groundedCheck = Physics.Raycast(transform.position, Vector3.down, targetWallrunHeight + 1, layerMask);
        jumpTimer = 0.05f;

        if (Vector3.Dot(orientation.forward, wForward) < 0)
            wForward *= -1;

        if (Vector3.Dot(wForward, orientation.forward) > 0)
            rb.velocity = wForward * rb.velocity.magnitude * 0.75f;
        else
            rb.velocity = -wForward * rb.velocity.magnitude * 0.75f;

        if (groundedCheck)
        {
            if (rb.velocity.y > 3)
            {
                rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z);
                _gravity = -gravity * 2;
            }
            return;
        }

        if (rb.velocity.y > 3)
        {
            rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z);
            _gravity = -gravity;
        }
        else if (rb.velocity.y < -3)
        {
            rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -5, -3), rb.velocity.z);
            _gravity = -gravity * 2;
        }

        // When the near-ground ray misses, _gravity leaves this method as startWallrunGrav and
        // then ramps up in Update.
        _gravity = startWallrunGrav;
    }

    void Wallrun()
    {
        // Looking back along the wall flips wForward, so turning around reverses the run.
        airJumpCounter = 1;

        if (Vector3.Dot(orientation.forward, wForward) < 0)
            wForward *= -1;

        if (jumpTimer < 0)
        {
            float horizontal = inputActions.UserKeybinds.Horizontal.ReadValue<float>();
            // Pressing away from the wall detaches after jumpTimer expires: right for a left wall
            // (index 0), left for a right wall.
            if (wallRayIndex == 0 ? horizontal == 1 : horizontal == -1)
            {
                StopWallrun(false);
                rb.AddForce(wallHit.normal * 2f, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// A jump-off sets a short cooldown and replaces vertical velocity with jump strength both away
    /// from the wall and upward, using the entry chosen just above. A plain detach sets seven times
    /// the cooldown; for example 0.2 becomes 1.4 s.
    /// </summary>
    void StopWallrun(bool jumpOff)
    {
        _gravity = gravity;

        if (isGrounded)
            currentState = 1;
        else
            currentState = 2;
        if (jumpOff)
        {
            cooldownTimer = cooldownTime;
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z) + wallHit.normal * states[currentState].jump + Vector3.up * states[currentState].jump;
        }
        else
            cooldownTimer = cooldownTime * 7;
    }

    void Spring()
    {
        if (!isGrounded) return;

        Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, transform.localScale.y + 0.5f, layerMask);
        // Target height is one unit above the hit point. Example: frequency 100, dampening 10, 0.1
        // below target and still gives a force of 10. Only positive results push, so the spring
        // never pulls down.
        float springDir = ((hit.point.y + 1 - transform.position.y) * springVars.frequency) - (rb.velocity.y * springVars.dampening);

        if (springDir > 0)
            rb.AddForce(Vector3.up * springDir);
    }

    /// <summary>
    /// In the air, moveDir is already a velocity change from AirMovement. Other states scale it by
    /// speed as a force, and gravity is added either way.
    /// </summary>
    private void FixedUpdate()
    {
        Spring();

        if (states[currentState].state == PlayerState.Airborne)
        {
            rb.AddForce(states[currentState].moveDir, ForceMode.VelocityChange);
            rb.AddForce(Vector3.down * _gravity);
        }
        else
            rb.AddForce(states[currentState].moveDir * states[currentState].speed + (Vector3.down * _gravity));

        if (states[currentState].state == PlayerState.Wallrunning && cooldownTimer < 0)
            rb.AddForce(-wallHit.normal * 10);
    }
}

#region stand alone refs
/// <summary>
/// Per-state tuning: drag sets rb.drag on ground and on walls and serves as the air speed cap in
/// AirMovement, and jump sets jump strength.
/// </summary>
[System.Serializable] public struct PlayerStateValues
{
    [System.Serializable]
    public enum PlayerState
    {
        Airborne,
        Walking,
        Sprinting,
        Wallrunning
    }

    public PlayerState state;
    [HideInInspector] public Vector3 moveDir;
    public bool isBobbingEnabled;
    public float speed;
    public float drag;
    public float jump;

    /// <summary>
    /// Prints the entry as the name of its state value.
    /// </summary>
    public override string ToString() => System.Enum.GetName(typeof(PlayerState), this.state);
}
#endregion
