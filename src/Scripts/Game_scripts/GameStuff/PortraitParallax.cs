/*
 * Moves the object away from its starting local position as the mouse moves. The tracked mouse
 * offset eases 5% of the way toward the live value each frame, so the motion lags and smooths out.
 */
using UnityEngine;

public class PortraitParallax : MonoBehaviour
{
    [SerializeField] private Vector2 pow;
    private Vector3 pos;
    private float x;
    private float y;
    void Start()
    {
        pos = transform.localPosition;
    }

    void Update()
    {
        float dX = Input.mousePosition.x - Screen.width * 3f / 4f - x;
        x += (dX * 0.05f);
        float dY = Input.mousePosition.y - Screen.width / 2f - y;
        y += dY * 0.05f;

        var newPos = new Vector3(-x, -y, 0);
        newPos.x *= 0.001f * pow.x;
        newPos.y *= 0.0015f * pow.y;
        transform.localPosition = pos - newPos;
    }
}
