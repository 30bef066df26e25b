/*
 * Turns a left-button mouse drag into a per-frame DeltaTouch scaled by swipeSpeed. The first held
 * frame only records the position, and releasing the button resets both the drag and the delta.
 */
using UnityEngine;

public class InputSwipe : MonoBehaviour
{
    [SerializeField] private float swipeSpeed = 0.1f;

    public Vector2 DeltaTouch { get; private set; }

    private bool isDragging;
    private Vector3 lastMousePosition;

    private void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            isDragging = false;
            DeltaTouch = Vector2.zero;
            return;
        }

        Vector3 mousePosition = Input.mousePosition;
        if (isDragging)
        {
            Vector3 delta = mousePosition - lastMousePosition;
            // The axes swap: a delta of (10, 4) at speed 0.1 gives (0.4, -1).
            DeltaTouch = new Vector2(delta.y, -delta.x) * swipeSpeed;
        }
        else
        {
            DeltaTouch = Vector2.zero;
        }

        isDragging = true;
        lastMousePosition = mousePosition;
    }
}
