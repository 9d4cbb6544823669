/*
 * Each frame, reads the horizontal and vertical input axes and writes a movement direction into
 * the current state entry of the sibling Movement_Controller, whose FixedUpdate then turns it into
 * force. The direction is relative to the controller's orientation transform. Airborne states pass
 * through AirMovement, which returns a capped velocity change. Wallrunning instead follows the
 * wall-aligned wForward vector computed by the controller.
 */
using UnityEngine;

[RequireComponent(typeof(Movement_Controller))]
public class MovementDirectionCalculation : MonoBehaviour
{
    [HideInInspector] public InputActions inputActions;
    [HideInInspector] public Movement_Controller mc;
    Transform orientation;

    void Start()
    {
        mc = GetComponent<Movement_Controller>();
        orientation = mc.orientation;

        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();

        // The component mirrors the controller's isEnabled flag when it starts, so a disabled
        // controller also leaves this Update switched off.
        enabled = mc.isEnabled;
    }


    void Update()
    {
        // movement direction
        Vector2 move = new Vector2(inputActions.UserKeybinds.Horizontal.ReadValue<float>(), inputActions.UserKeybinds.Vertical.ReadValue<float>());

        switch(mc.states[mc.currentState].state)
        {
            case PlayerStateValues.PlayerState.Airborne: mc.states[mc.currentState].moveDir = AirMovement((orientation.forward * move.y + orientation.right * move.x).normalized); break;
            case PlayerStateValues.PlayerState.Sprinting: mc.states[mc.currentState].moveDir = (orientation.forward * move.y + orientation.right * move.x).normalized; break;
            // With no forward or back input, move.y is 0 and is replaced by 1, so the player keeps
            // running along the wall; holding back (-1) reverses along wForward.
            case PlayerStateValues.PlayerState.Wallrunning: mc.states[mc.currentState].moveDir = ((move.y == 0 ? 1f : move.y) * mc.wForward); break;
            default: mc.states[mc.currentState].moveDir = (orientation.forward * move.y + orientation.right * move.x).normalized; break;
        }
    }

    /// <summary>
    /// Projects the current velocity onto the wished direction and treats the state's drag as a
    /// speed cap along it, returning a velocity change that only fills the gap to that cap.
    /// Example: cap 10, speed 20, projected 4 in the same direction gives magnitude 6; projected 4
    /// opposite gives 14. Zero input projects to zero, counts as not the same direction, and yields
    /// a zero vector.
    /// </summary>
    private Vector3 AirMovement(Vector3 vector3)
    {
        Vector3 projectedVelocity = Vector3.Project(mc.rb.velocity, vector3);
        bool notSameDirection = Vector3.Dot(vector3, projectedVelocity) <= 0;

        if (projectedVelocity.magnitude < mc.states[mc.currentState].drag || notSameDirection)
        {
            Vector3 vel = vector3.normalized * mc.states[mc.currentState].speed;
            if (!notSameDirection)
            {
                vel = Vector3.ClampMagnitude(vel, mc.states[mc.currentState].drag - projectedVelocity.magnitude);
            }
            else
            {

                vel = Vector3.ClampMagnitude(vel, mc.states[mc.currentState].drag + projectedVelocity.magnitude);
            }
            return vel;
        }
        return Vector3.zero;
    }
}
