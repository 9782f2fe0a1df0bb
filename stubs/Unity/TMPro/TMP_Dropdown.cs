// Stand-in of TMPro.TMP_Dropdown (TextMeshPro's API) for running the scripts under plain .NET.
// Neither the list nor a caption is shown; options, value and onValueChanged behave as in TextMeshPro.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> optionList = new List<OptionData>();
        private int current;
        private DropdownEvent changed = new DropdownEvent();

        /// <summary>The live list.</summary>
        public List<OptionData> options
        {
            get => optionList;
            set => optionList = value ?? new List<OptionData>();
        }

        public DropdownEvent onValueChanged
        {
            get => changed;
            set => changed = value;
        }

        /// <summary>Setting a different value, with options present, clamps it to the options
        /// and fires onValueChanged with the clamped value.</summary>
        public int value
        {
            get => current;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        /// <summary>No caption is shown, so there is nothing to refresh.</summary>
        public void RefreshShownValue()
        {
        }

        public void AddOptions(List<OptionData> options) => optionList.AddRange(options);

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                optionList.Add(new OptionData(option));
            }
        }

        /// <summary>Empties the list and resets value to 0 without firing onValueChanged.</summary>
        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
        }

        private void SetValue(int input, bool notify)
        {
            if (input == current || optionList.Count == 0)
            {
                return;
            }
            current = Mathf.Clamp(input, 0, optionList.Count - 1);
            if (notify)
            {
                changed.Invoke(current);
            }
        }
    }
}
