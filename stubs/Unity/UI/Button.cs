// Stand-in of UnityEngine.UI.Button and Toggle (Unity's engine API) for running the scripts under plain .NET.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => clicked;
            set => clicked = value;
        }

        /// <summary>A left click on an active, interactable button runs onClick, as in Unity.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            clicked.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (on == value)
            {
                return;
            }
            on = value;
            if (notify)
            {
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
