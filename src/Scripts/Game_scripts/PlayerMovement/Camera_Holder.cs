/*
 * Follows the target's position plus a fixed offset in each LateUpdate, after movement scripts
 * have run.
 */
using UnityEngine;

public class Camera_Holder : MonoBehaviour
{
    [SerializeField] public Transform target;

    [SerializeField] private Vector3 offset;

    private void LateUpdate()
    {
        transform.position = target.position + offset;
    }
}
