using UnityEngine;

/// <summary>
/// Turns the touch (the mouse in the editor) into gesture events. Each event's list holds the
/// pointer id at [0] and the screen position (Vector2) at [1].
/// </summary>
public class MySwipe : MonoBehaviour
{
    public delegate void OnGesture(object[] list);
    public static event OnGesture GestureTouchBegin;
    public static event OnGesture GestureTouchMove;
    public static event OnGesture GestureTouchEnd;

    Vector2 lastPosition;

    void Update()
    {
        Vector2 position = Input.mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            lastPosition = position;
            Raise(GestureTouchBegin, position);
        }
        else if (Input.GetMouseButton(0) && position != lastPosition)
        {
            lastPosition = position;
            Raise(GestureTouchMove, position);
        }

        if (Input.GetMouseButtonUp(0))
        {
            Raise(GestureTouchEnd, position);
        }
    }

    void Raise(OnGesture gesture, Vector2 position)
    {
        if (gesture != null)
            gesture(new object[] { 0, position });
    }
}
