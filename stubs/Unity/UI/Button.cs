// Stand-in of UnityEngine.UI.Button and Toggle (Unity's engine API) for running the scripts under plain .NET.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => clicked;
    }

    /// <summary>Nothing listens to a toggle's changes here, so isOn is plain state.</summary>
    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
