// Stand-in of UnityEngine.InputSystem.Keyboard, Mouse and Touchscreen (Unity's Input System package) for running the scripts under plain .NET.
using System;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>The keyboard; always present here, with no key pressed.</summary>
    public class Keyboard
    {
        private readonly KeyControl[] keys;

        internal Keyboard(int keyCount)
        {
            keys = new KeyControl[keyCount];
            for (int i = 0; i < keyCount; i++)
            {
                keys[i] = new KeyControl();
            }
        }

        /// <summary>
        /// There is one control for each Key value up to Key.Numpad9, so indexing any key above it
        /// throws ArgumentOutOfRangeException here. Unity's Keyboard.current has a control for
        /// every key and is null when no keyboard is connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard((int)Key.Numpad9);

        public KeyControl this[Key key]
        {
            get
            {
                int index = (int)key - 1;
                if (index < 0 || index >= keys.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(key));
                }
                return keys[index];
            }
        }

        public AnyKeyControl anyKey { get; } = new AnyKeyControl();

        public KeyControl enterKey => this[Key.Enter];

        public KeyControl numpadEnterKey => this[Key.NumpadEnter];

        public KeyControl aKey => this[Key.A];

        public KeyControl dKey => this[Key.D];

        public KeyControl sKey => this[Key.S];

        public KeyControl wKey => this[Key.W];

        public KeyControl leftArrowKey => this[Key.LeftArrow];

        public KeyControl rightArrowKey => this[Key.RightArrow];

        public KeyControl upArrowKey => this[Key.UpArrow];

        public KeyControl downArrowKey => this[Key.DownArrow];

        public KeyControl leftShiftKey => this[Key.LeftShift];

        public KeyControl rightShiftKey => this[Key.RightShift];

        public KeyControl leftCtrlKey => this[Key.LeftCtrl];

        public KeyControl rightCtrlKey => this[Key.RightCtrl];

        public KeyControl leftAltKey => this[Key.LeftAlt];

        public KeyControl rightAltKey => this[Key.RightAlt];
    }

    /// <summary>The mouse; always present here, at rest.</summary>
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        /// <summary>Position in screen pixels.</summary>
        public Vector2Control position { get; } = new Vector2Control();

        public ButtonControl leftButton { get; } = new ButtonControl();

        public ButtonControl rightButton { get; } = new ButtonControl();

        public ButtonControl middleButton { get; } = new ButtonControl();

        public ButtonControl forwardButton { get; } = new ButtonControl();

        public ButtonControl backButton { get; } = new ButtonControl();
    }

    /// <summary>The touchscreen, with Unity's ten touch slots; always present here, with no touch.</summary>
    public class Touchscreen
    {
        private readonly TouchControl[] slots;

        internal Touchscreen(int slotCount)
        {
            slots = new TouchControl[slotCount];
            for (int i = 0; i < slotCount; i++)
            {
                slots[i] = new TouchControl();
            }
        }

        /// <summary>
        /// Unity's Touchscreen.current is null on a machine with no touchscreen, but here it never
        /// is.
        /// </summary>
        public static Touchscreen current { get; } = new Touchscreen(10);

        public ReadOnlyArray<TouchControl> touches => new ReadOnlyArray<TouchControl>(slots);
    }
}
