// The stand-in's own control surface (not Unity API): sets the state of the Input System devices
// (Keyboard, Mouse, Touchscreen) that the scripts read. Changes show at the start of the next frame.
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityStandIn
{
    /// <summary>
    /// Presses and releases keys and mouse buttons, moves the mouse and starts or ends touches. Safe to call
    /// from any thread. Each change takes effect when the next frame starts: isPressed from then until
    /// the release, wasPressedThisFrame and wasReleasedThisFrame during that one frame.
    /// </summary>
    public static class InputState
    {
        private static readonly object gate = new object();

        internal static readonly Keyboard keyboard = new Keyboard((int)Key.Numpad9);
        internal static readonly Mouse mouse = new Mouse();
        internal static readonly Touchscreen touchscreen = new Touchscreen(10);

        static InputState()
        {
            Loop.FrameStarted += Latch;
            Engine.Resetting += Clear;
        }

        public static void Press(Key key) => SetKey(key, true);

        public static void Release(Key key) => SetKey(key, false);

        /// <summary>Moves the mouse to a position in screen pixels.</summary>
        public static void SetMousePosition(Vector2 position)
        {
            lock (gate)
            {
                mouse.position.Set(position);
            }
        }

        /// <summary>Presses a mouse button: 0 left, 1 right, 2 middle, 3 forward, 4 back.</summary>
        public static void PressMouse(int button) => SetMouse(button, true);

        public static void ReleaseMouse(int button) => SetMouse(button, false);

        /// <summary>Puts a finger down in one of the ten touch slots.</summary>
        public static void BeginTouch(int slot) => SetTouch(slot, true);

        public static void EndTouch(int slot) => SetTouch(slot, false);

        private static void SetKey(Key key, bool down)
        {
            lock (gate)
            {
                keyboard[key].Set(down);
                bool any = false;
                foreach (KeyControl k in keyboard.Keys)
                {
                    any |= k.Down;
                }
                keyboard.anyKey.Set(any);
            }
        }

        private static void SetMouse(int button, bool down)
        {
            ButtonControl[] buttons = mouse.Buttons;
            if (button < 0 || button >= buttons.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(button));
            }
            lock (gate)
            {
                buttons[button].Set(down);
            }
        }

        private static void SetTouch(int slot, bool inProgress)
        {
            lock (gate)
            {
                touchscreen.Slots[slot].Set(inProgress);
            }
        }

        private static void Latch()
        {
            lock (gate)
            {
                foreach (KeyControl key in keyboard.Keys)
                {
                    key.Latch();
                }
                keyboard.anyKey.Latch();
                mouse.position.Latch();
                foreach (ButtonControl button in mouse.Buttons)
                {
                    button.Latch();
                }
                foreach (TouchControl touch in touchscreen.Slots)
                {
                    touch.Latch();
                }
            }
        }

        private static void Clear()
        {
            lock (gate)
            {
                foreach (KeyControl key in keyboard.Keys)
                {
                    key.Clear();
                }
                keyboard.anyKey.Clear();
                mouse.position.Clear();
                foreach (ButtonControl button in mouse.Buttons)
                {
                    button.Clear();
                }
                foreach (TouchControl touch in touchscreen.Slots)
                {
                    touch.Clear();
                }
            }
        }
    }
}
