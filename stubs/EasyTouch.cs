// Stand-in for the EasyTouch virtual joystick: EasyJoystick and the MovingJoystick event data.
// A move sends On_JoystickMove(MovingJoystick) and its end On_JoystickMoveEnd to the receiver.
using UnityEngine;

public class MovingJoystick
{
    public Vector2 joystickAxis;
}

public class EasyJoystick : MonoBehaviour
{
    public enum JoystickAnchor { None, UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public bool visible = true;
    public JoystickAnchor JoyAnchor = JoystickAnchor.LowerRight;
    public GameObject receiverGameObject;

    /// <summary>A touch moving the stick; false while it is hidden.</summary>
    public bool Move(Vector2 axis)
    {
        if (!visible || !gameObject.activeInHierarchy) return false;
        receiverGameObject.SendMessage("On_JoystickMove", new MovingJoystick { joystickAxis = axis }, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public bool MoveEnd()
    {
        if (!visible || !gameObject.activeInHierarchy) return false;
        receiverGameObject.SendMessage("On_JoystickMoveEnd", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
