/*
 * Bobs the camera's local position along a sine and cosine path while the movement state allows
 * it, advancing faster as the rigidbody speeds up. While sprinting, it also tilts the camera
 * through the controller's rotationMod offset.
 */
using UnityEngine;

public class Camera_Bobbing : MonoBehaviour
{
    [SerializeField] private Camera_Controller cc;
    private Movement_Controller mc;
    private Rigidbody rb;

    [HideInInspector] public bool isEnabled = true;

    [SerializeField] private Vector2 amplitude; //an offset of 30 seems fine
    [SerializeField] private float speed; 
    [SerializeField] private float smooth; 
    void Start()
    {
        mc = cc.mc;
        rb = mc.rb;

        enabled = mc.isEnabled;
    }

    void Update()
    {
        if (mc.states[mc.currentState].isBobbingEnabled)
        {
            // The speed factor is half the velocity magnitude, capped at 5; at 4 m/s, for example,
            // the phase advances at 2 times speed per second.
            _time += Time.deltaTime * speed * Mathf.Clamp(rb.velocity.magnitude * 0.5f, 0, 5);
        }
        else
        {
            // Resetting the phase to 0 sets the target to (0, amplitude.y × 0.1), so the camera
            // eases back to that resting height.
            _time = 0;
        }

        transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(
                Mathf.Sin(_time) * amplitude.x * 0.1f,
                Mathf.Abs(Mathf.Cos(_time) * amplitude.y * 0.1f)
            ), Time.deltaTime*smooth);
    }

    private float _time;
    private void LateUpdate()
    {
        if (mc.states[mc.currentState].state == PlayerStateValues.PlayerState.Sprinting)
        {
            cc.rotationMod.x = Mathf.Lerp(cc.rotationMod.x, Mathf.Abs(Mathf.Sin(_time) * 2), Time.deltaTime * smooth);
            cc.rotationMod.y = Mathf.Lerp(cc.rotationMod.y, Mathf.Sin(_time) * 2, Time.deltaTime * smooth);
            cc.rotationMod.z = Mathf.Lerp(cc.rotationMod.z, Mathf.Sin(_time) * 0.1f, Time.deltaTime * smooth);
            return;
        }
    }
}
