// Stand-in of the controls of UnityEngine.InputSystem.Controls (Unity's Input System package) for running the scripts under plain .NET.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// A button. Changes set through UnityStandIn.InputState become visible at the start of the next frame:
    /// isPressed then holds until a release, and wasPressedThisFrame/wasReleasedThisFrame hold for that frame only.
    /// </summary>
    public class ButtonControl
    {
        private bool down;
        private bool pressEvent;
        private bool releaseEvent;
        private bool pressed;
        private bool pressedThisFrame;
        private bool releasedThisFrame;

        public bool isPressed => pressed;

        public bool wasPressedThisFrame => pressedThisFrame;

        public bool wasReleasedThisFrame => releasedThisFrame;

        internal bool Down => down;

        /// <summary>Records a press or release; a press and release before the same frame give both edges.</summary>
        internal void Set(bool value)
        {
            if (value == down)
            {
                return;
            }
            down = value;
            if (value)
            {
                pressEvent = true;
            }
            else
            {
                releaseEvent = true;
            }
        }

        internal void Latch()
        {
            pressed = down;
            pressedThisFrame = pressEvent;
            releasedThisFrame = releaseEvent;
            pressEvent = false;
            releaseEvent = false;
        }

        internal void Clear()
        {
            down = pressEvent = releaseEvent = false;
            pressed = pressedThisFrame = releasedThisFrame = false;
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    /// <summary>Pressed while any key is held; pressed this frame when the first key goes down.</summary>
    public class AnyKeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        private Vector2 pending;
        private Vector2 current;

        public Vector2 ReadValue() => current;

        internal void Set(Vector2 value) => pending = value;

        internal void Latch() => current = pending;

        internal void Clear() => pending = current = Vector2.zero;
    }

    /// <summary>One touch slot of a touchscreen.</summary>
    public class TouchControl
    {
        private bool pending;
        private bool current;

        public bool isInProgress => current;

        internal void Set(bool inProgress) => pending = inProgress;

        internal void Latch() => current = pending;

        internal void Clear() => pending = current = false;
    }
}
