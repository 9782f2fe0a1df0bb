using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

/// <summary>
/// Static helper class that provides compatibility layer between Unity's legacy Input Manager and the new Input System.
/// This class allows existing scripts using Input.GetKey(), Input.GetAxis(), etc. to work with the new Input System package.
/// </summary>
public static class InputHelper
{
    /// <summary>
    /// Dictionary mapping legacy KeyCode values to new Input System Key values.
    /// This is used to translate Input.GetKey(KeyCode.X) calls to the new Input System.
    /// </summary>
    private static readonly Dictionary<KeyCode, Key> KeyMap = new Dictionary<KeyCode, Key>()
    {
        // Alphabet keys
        { KeyCode.A, Key.A },
        { KeyCode.B, Key.B },
        { KeyCode.C, Key.C },
        { KeyCode.D, Key.D },
        { KeyCode.E, Key.E },
        { KeyCode.F, Key.F },
        { KeyCode.G, Key.G },
        { KeyCode.H, Key.H },
        { KeyCode.I, Key.I },
        { KeyCode.J, Key.J },
        { KeyCode.K, Key.K },
        { KeyCode.L, Key.L },
        { KeyCode.M, Key.M },
        { KeyCode.N, Key.N },
        { KeyCode.O, Key.O },
        { KeyCode.P, Key.P },
        { KeyCode.Q, Key.Q },
        { KeyCode.R, Key.R },
        { KeyCode.S, Key.S },
        { KeyCode.T, Key.T },
        { KeyCode.U, Key.U },
        { KeyCode.V, Key.V },
        { KeyCode.W, Key.W },
        { KeyCode.X, Key.X },
        { KeyCode.Y, Key.Y },
        { KeyCode.Z, Key.Z },

        // Number keys (0-9)
        { KeyCode.Alpha0, Key.Digit0 },
        { KeyCode.Alpha1, Key.Digit1 },
        { KeyCode.Alpha2, Key.Digit2 },
        { KeyCode.Alpha3, Key.Digit3 },
        { KeyCode.Alpha4, Key.Digit4 },
        { KeyCode.Alpha5, Key.Digit5 },
        { KeyCode.Alpha6, Key.Digit6 },
        { KeyCode.Alpha7, Key.Digit7 },
        { KeyCode.Alpha8, Key.Digit8 },
        { KeyCode.Alpha9, Key.Digit9 },

        // Numpad keys
        { KeyCode.Keypad0, Key.Numpad0 },
        { KeyCode.Keypad1, Key.Numpad1 },
        { KeyCode.Keypad2, Key.Numpad2 },
        { KeyCode.Keypad3, Key.Numpad3 },
        { KeyCode.Keypad4, Key.Numpad4 },
        { KeyCode.Keypad5, Key.Numpad5 },
        { KeyCode.Keypad6, Key.Numpad6 },
        { KeyCode.Keypad7, Key.Numpad7 },
        { KeyCode.Keypad8, Key.Numpad8 },
        { KeyCode.Keypad9, Key.Numpad9 },
        { KeyCode.KeypadEnter, Key.NumpadEnter },

        // Common keys
        { KeyCode.Space, Key.Space },
        { KeyCode.Return, Key.Enter },
        { KeyCode.Tab, Key.Tab },

        { KeyCode.Escape, Key.Escape },
        { KeyCode.Backspace, Key.Backspace },
        { KeyCode.Delete, Key.Delete },

        // Arrow keys
        { KeyCode.UpArrow, Key.UpArrow },
        { KeyCode.DownArrow, Key.DownArrow },
        { KeyCode.RightArrow, Key.RightArrow },
        { KeyCode.LeftArrow, Key.LeftArrow },

        // Modifier keys
        { KeyCode.LeftShift, Key.LeftShift },
        { KeyCode.RightShift, Key.RightShift },
        { KeyCode.LeftControl, Key.LeftCtrl },
        { KeyCode.RightControl, Key.RightCtrl },
        { KeyCode.LeftAlt, Key.LeftAlt },
        { KeyCode.RightAlt, Key.RightAlt },
    };

    /// <summary>
    /// Gets the value of an Input Axis. Compatible with Input.GetAxis("Horizontal") and Input.GetAxis("Vertical").
    /// Returns values in the range [-1, 1] based on WASD or Arrow Keys.
    /// </summary>
    /// <param name="axisName">The name of the axis ("Horizontal" or "Vertical")</param>
    /// <returns>Axis value between -1 and 1</returns>
    public static float GetAxis(string axisName)
    {
        // With no keyboard, every axis reads 0.
        Keyboard keyboard = Keyboard.current;
        if (keyboard == null)
            return 0f;

        // Names are compared exactly. Any other name, including the mouse axes, returns 0.
        if (axisName == "Horizontal")
        {
            float horizontal = 0f;
            // Arrow and letter keys for one direction do not add up, and opposite directions
            // cancel, so only -1, 0 or 1 is returned, with no ramp over time.
            if (keyboard.leftArrowKey.isPressed || keyboard.aKey.isPressed) horizontal -= 1f;
            if (keyboard.rightArrowKey.isPressed || keyboard.dKey.isPressed) horizontal += 1f;
            return horizontal;
        }
        else if (axisName == "Vertical")
        {
            float vertical = 0f;
            if (keyboard.downArrowKey.isPressed || keyboard.sKey.isPressed) vertical -= 1f;
            if (keyboard.upArrowKey.isPressed || keyboard.wKey.isPressed) vertical += 1f;
            return vertical;
        }

        return 0f;
    }

    /// <summary>
    /// Gets the raw value of an Input Axis. Compatible with Input.GetAxisRaw("Horizontal") and Input.GetAxisRaw("Vertical").
    /// Returns values in the range [-1, 1] based on WASD or Arrow Keys without smoothing.
    /// </summary>
    /// <param name="axisName">The name of the axis ("Horizontal" or "Vertical")</param>
    /// <returns>Axis value between -1 and 1 (raw, unsmoothed)</returns>
    public static float GetAxisRaw(string axisName)
    {
        // For keyboard input, raw and smoothed are the same
        return GetAxis(axisName);
    }

    /// <summary>
    /// Checks if a key is currently being pressed. Compatible with Input.GetKey(KeyCode.X).
    /// </summary>
    /// <param name="key">The Input System Key to check</param>
    /// <returns>True if the key is currently pressed</returns>
    public static bool GetKey(Key key)
    {
        Keyboard keyboard = Keyboard.current;
        // The Key overloads skip KeyMap and so accept any key the keyboard has.
        return keyboard != null && keyboard[key].isPressed;
    }

    /// <summary>
    /// Checks if a key is currently being pressed using KeyCode. Compatible with Input.GetKey(KeyCode.X).
    /// </summary>
    /// <param name="keyCode">The KeyCode to check</param>
    /// <returns>True if the key is currently pressed</returns>
    public static bool GetKey(KeyCode keyCode)
    {
        Keyboard keyboard = Keyboard.current;
        if (keyboard == null)
            return false;

        // Handle modifier keys specially (they map to multiple keys)
        if (keyCode == KeyCode.Return)
            return keyboard.enterKey.isPressed || keyboard.numpadEnterKey.isPressed;

        // Either side answers for either side, so LeftShift reads true while only right Shift is
        // held. The same holds for Control and Alt below.
        if (keyCode == KeyCode.LeftShift || keyCode == KeyCode.RightShift)
            return keyboard.leftShiftKey.isPressed || keyboard.rightShiftKey.isPressed;

        if (keyCode == KeyCode.LeftControl || keyCode == KeyCode.RightControl)
            return keyboard.leftCtrlKey.isPressed || keyboard.rightCtrlKey.isPressed;

        if (keyCode == KeyCode.LeftAlt || keyCode == KeyCode.RightAlt)
            return keyboard.leftAltKey.isPressed || keyboard.rightAltKey.isPressed;

        // Standard key mapping
        if (KeyMap.TryGetValue(keyCode, out Key mappedKey))
            return keyboard[mappedKey].isPressed;

        return false;
    }

    /// <summary>
    /// Checks if a key was pressed this frame. Compatible with Input.GetKeyDown(KeyCode.X).
    /// </summary>
    /// <param name="key">The Input System Key to check</param>
    /// <returns>True if the key was pressed this frame</returns>
    public static bool GetKeyDown(Key key)
    {
        Keyboard keyboard = Keyboard.current;
        return keyboard != null && keyboard[key].wasPressedThisFrame;
    }

    /// <summary>
    /// Checks if a key was pressed this frame using KeyCode. Compatible with Input.GetKeyDown(KeyCode.X).
    /// </summary>
    /// <param name="keyCode">The KeyCode to check</param>
    /// <returns>True if the key was pressed this frame</returns>
    public static bool GetKeyDown(KeyCode keyCode)
    {
        Keyboard keyboard = Keyboard.current;
        if (keyboard == null)
            return false;

        // Handle modifier keys specially (they map to multiple keys)
        if (keyCode == KeyCode.Return)
            return keyboard.enterKey.wasPressedThisFrame || keyboard.numpadEnterKey.wasPressedThisFrame;

        // The sides are merged as in GetKey, so a press on one side reports for both side-specific
        // codes.
        if (keyCode == KeyCode.LeftShift || keyCode == KeyCode.RightShift)
            return keyboard.leftShiftKey.wasPressedThisFrame || keyboard.rightShiftKey.wasPressedThisFrame;

        if (keyCode == KeyCode.LeftControl || keyCode == KeyCode.RightControl)
            return keyboard.leftCtrlKey.wasPressedThisFrame || keyboard.rightCtrlKey.wasPressedThisFrame;

        if (keyCode == KeyCode.LeftAlt || keyCode == KeyCode.RightAlt)
            return keyboard.leftAltKey.wasPressedThisFrame || keyboard.rightAltKey.wasPressedThisFrame;

        // Standard key mapping
        if (KeyMap.TryGetValue(keyCode, out Key mappedKey))
            return keyboard[mappedKey].wasPressedThisFrame;

        return false;
    }

    /// <summary>
    /// Checks if a key was released this frame. Compatible with Input.GetKeyUp(KeyCode.X).
    /// </summary>
    /// <param name="key">The Input System Key to check</param>
    /// <returns>True if the key was released this frame</returns>
    public static bool GetKeyUp(Key key)
    {
        Keyboard keyboard = Keyboard.current;
        return keyboard != null && keyboard[key].wasReleasedThisFrame;
    }

    /// <summary>
    /// Checks if a key was released this frame using KeyCode. Compatible with Input.GetKeyUp(KeyCode.X).
    /// </summary>
    /// <param name="keyCode">The KeyCode to check</param>
    /// <returns>True if the key was released this frame</returns>
    public static bool GetKeyUp(KeyCode keyCode)
    {
        Keyboard keyboard = Keyboard.current;
        if (keyboard == null)
            return false;

        // Handle modifier keys specially (they map to multiple keys)
        if (keyCode == KeyCode.Return)
            return keyboard.enterKey.wasReleasedThisFrame || keyboard.numpadEnterKey.wasReleasedThisFrame;

        // The sides are merged as in GetKey and GetKeyDown, so a release on one side reports for
        // both side-specific codes.
        if (keyCode == KeyCode.LeftShift || keyCode == KeyCode.RightShift)
            return keyboard.leftShiftKey.wasReleasedThisFrame || keyboard.rightShiftKey.wasReleasedThisFrame;

        if (keyCode == KeyCode.LeftControl || keyCode == KeyCode.RightControl)
            return keyboard.leftCtrlKey.wasReleasedThisFrame || keyboard.rightCtrlKey.wasReleasedThisFrame;

        if (keyCode == KeyCode.LeftAlt || keyCode == KeyCode.RightAlt)
            return keyboard.leftAltKey.wasReleasedThisFrame || keyboard.rightAltKey.wasReleasedThisFrame;

        // Standard key mapping
        if (KeyMap.TryGetValue(keyCode, out Key mappedKey))
            return keyboard[mappedKey].wasReleasedThisFrame;

        return false;
    }

    /// <summary>
    /// Gets the current mouse position in screen coordinates. Compatible with Input.mousePosition.
    /// </summary>
    public static Vector3 mousePosition
    {
        get
        {
            Mouse mouse = Mouse.current;
            if (mouse != null)
            {
                // The position is in screen pixels, with z fixed at 0.
                Vector2 pos = mouse.position.ReadValue();
                return new Vector3(pos.x, pos.y, 0f);
            }
            // Without a mouse, the origin is returned.
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Checks if a mouse button is being held. Compatible with Input.GetMouseButton(0/1/2).
    /// </summary>
    /// <param name="button">Mouse button index: 0 = left, 1 = right, 2 = middle</param>
    /// <returns>True if the button is held</returns>
    public static bool GetMouseButton(int button)
    {
        Mouse mouse = Mouse.current;
        if (mouse == null)
            return false;

        // Indices 3 and 4 add the forward and back buttons. Any other index reads false.
        switch (button)
        {
            case 0: return mouse.leftButton.isPressed;
            case 1: return mouse.rightButton.isPressed;
            case 2: return mouse.middleButton.isPressed;
            case 3: return mouse.forwardButton.isPressed;
            case 4: return mouse.backButton.isPressed;
            default: return false;
        }
    }

    /// <summary>
    /// Checks if a mouse button was pressed this frame. Compatible with Input.GetMouseButtonDown(0/1/2).
    /// </summary>
    /// <param name="button">Mouse button index: 0 = left, 1 = right, 2 = middle</param>
    /// <returns>True if the button was pressed this frame</returns>
    public static bool GetMouseButtonDown(int button)
    {
        Mouse mouse = Mouse.current;
        if (mouse == null)
            return false;

        switch (button)
        {
            case 0: return mouse.leftButton.wasPressedThisFrame;
            case 1: return mouse.rightButton.wasPressedThisFrame;
            case 2: return mouse.middleButton.wasPressedThisFrame;
            case 3: return mouse.forwardButton.wasPressedThisFrame;
            case 4: return mouse.backButton.wasPressedThisFrame;
            default: return false;
        }
    }

    /// <summary>
    /// Checks if a mouse button was released this frame. Compatible with Input.GetMouseButtonUp(0/1/2).
    /// </summary>
    /// <param name="button">Mouse button index: 0 = left, 1 = right, 2 = middle</param>
    /// <returns>True if the button was released this frame</returns>
    public static bool GetMouseButtonUp(int button)
    {
        Mouse mouse = Mouse.current;
        if (mouse == null)
            return false;

        switch (button)
        {
            case 0: return mouse.leftButton.wasReleasedThisFrame;
            case 1: return mouse.rightButton.wasReleasedThisFrame;
            case 2: return mouse.middleButton.wasReleasedThisFrame;
            case 3: return mouse.forwardButton.wasReleasedThisFrame;
            case 4: return mouse.backButton.wasReleasedThisFrame;
            default: return false;
        }
    }

    /// <summary>
    /// Checks if any key or mouse button was pressed this frame. Compatible with Input.anyKeyDown.
    /// </summary>
    public static bool anyKeyDown
    {
        get
        {
            Keyboard keyboard = Keyboard.current;
            // Any keyboard key counts, but of the mouse buttons only left, right and middle do.
            if (keyboard != null && keyboard.anyKey.wasPressedThisFrame)
                return true;

            Mouse mouse = Mouse.current;
            if (mouse != null)
            {
                if (mouse.leftButton.wasPressedThisFrame ||
                    mouse.rightButton.wasPressedThisFrame ||
                    mouse.middleButton.wasPressedThisFrame)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the number of active touches. Compatible with Input.touchCount.
    /// </summary>
    public static int touchCount
    {
        get
        {
            Touchscreen touchscreen = Touchscreen.current;
            if (touchscreen == null)
                return 0;

            // Count active touches
            int count = 0;
            // The touches control has fixed slots, so only the slots in progress are counted.
            for (int i = 0; i < touchscreen.touches.Count; i++)
            {
                if (touchscreen.touches[i].isInProgress)
                    count++;
            }
            return count;
        }
    }
}
