// Stand-in of the controls of UnityEngine.InputSystem.Controls (Unity's Input System package) for running the scripts under plain .NET.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button. Nothing sets input here, so it is never pressed.</summary>
    public class ButtonControl
    {
        public bool isPressed => false;

        public bool wasPressedThisFrame => false;

        public bool wasReleasedThisFrame => false;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class AnyKeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => Vector2.zero;
    }

    /// <summary>One touch slot of a touchscreen.</summary>
    public class TouchControl
    {
        public bool isInProgress => false;
    }
}
