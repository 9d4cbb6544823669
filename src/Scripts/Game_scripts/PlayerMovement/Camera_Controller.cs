/*
 * Turns accumulated mouse movement into the camera's rotation each frame, clamps the pitch, and
 * adds roll from wall-running or sideways velocity. It also adds any offset other scripts place in
 * rotationMod and widens the field of view with speed. The body's orientation transform receives
 * only the yaw. When the movement controller is not enabled, this script, its camera and its audio
 * listener are switched off.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class Camera_Controller : MonoBehaviour
{
    [HideInInspector] public InputActions inputActions;
    public Camera camera;
    public Movement_Controller mc;
    private Rigidbody rb;
    private Transform orientation;

    [HideInInspector] public Vector2 mouseInput;

    [HideInInspector] public Vector3 rotationMod;

    [HideInInspector] private Vector3 rotation;


    void Start()
    {
        enabled = mc.isEnabled;

        rb = mc.rb;

        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();

        orientation = mc.orientation;

        enabled = mc.isEnabled;

        if(mc.isEnabled)
            Cursor.lockState = CursorLockMode.Locked;
        else
        {
            GetComponentInChildren<AudioListener>().enabled = false;
            camera.enabled = false;
        }
    }
    void Update()
    {
        var localVelocity = transform.InverseTransformVector(rb.velocity);
        mouseInput = inputActions.UserKeybinds.MouseDelta.ReadValue<Vector2>() * UserSettings.singleton.sensitivity * 0.1f;

        rotation.y += mouseInput.x;
        rotation.x -= mouseInput.y;

        // Pitch is limited to straight up or straight down so the view cannot flip over.
        rotation.x = Mathf.Clamp(rotation.x, -90, 90);

        // Roll
        if (mc.states[mc.currentState].state == PlayerStateValues.PlayerState.Wallrunning)
            rotation.z = Mathf.Lerp(rotation.z, (mc.wallRayIndex == 0 ? -15 : 15), Time.deltaTime * 5);
        else
            rotation.z = Mathf.Lerp(rotation.z, Mathf.Clamp(-localVelocity.x, -0.5f, 0.5f), Time.deltaTime*(rb.velocity.magnitude * 0.4f));

        // FOV
        camera.fieldOfView = (UserSettings.singleton.fieldOfView + Mathf.Clamp(rb.velocity.magnitude * 0.5f, 0, 5));

        // rotationMod is added after clamping, so the sprint tilt written by Camera_Bobbing is not
        // limited by the pitch clamp.
        transform.rotation = Quaternion.Euler(rotation + rotationMod);
        orientation.rotation = Quaternion.Euler(new Vector3(0, rotation.y, 0));
    }
}
