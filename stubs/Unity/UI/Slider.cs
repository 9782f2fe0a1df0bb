// Stand-in of UnityEngine.UI.Slider and ScrollRect (Unity's engine API) for running the scripts under plain .NET.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private float current;
        private SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged => changed;

        /// <summary>Changing a bound re-clamps the value, firing onValueChanged if that moves it.</summary>
        public float minValue
        {
            get => min;
            set
            {
                if (min != value)
                {
                    min = value;
                    Set(current);
                }
            }
        }

        public float maxValue
        {
            get => max;
            set
            {
                if (max != value)
                {
                    max = value;
                    Set(current);
                }
            }
        }

        /// <summary>Clamped to [minValue, maxValue]; a change fires onValueChanged.</summary>
        public virtual float value
        {
            get => current;
            set => Set(value);
        }

        private void Set(float input)
        {
            float next = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            if (current == next)
            {
                return;
            }
            current = next;
            changed.Invoke(next);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        private float horizontal;
        private float vertical = 1f;

        /// <summary>Stored as set, clamped to [0, 1] (0 is left); no content moves, as there is no layout.</summary>
        public float horizontalNormalizedPosition
        {
            get => horizontal;
            set => horizontal = Mathf.Clamp01(value);
        }

        /// <summary>Stored as set, clamped to [0, 1] (1 is top).</summary>
        public float verticalNormalizedPosition
        {
            get => vertical;
            set => vertical = Mathf.Clamp01(value);
        }
    }
}
