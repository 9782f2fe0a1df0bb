// Stand-in of TMPro.TMP_Dropdown (TextMeshPro's API) for running the scripts under plain .NET.
// The list is never shown; options, value, caption and onValueChanged behave as in TextMeshPro.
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

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> optionList = new List<OptionData>();
        private int current;
        private DropdownEvent changed = new DropdownEvent();

        public TMP_Text captionText { get; set; }

        /// <summary>The live list; assigning it refreshes the caption.</summary>
        public List<OptionData> options
        {
            get => optionList;
            set
            {
                optionList = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => changed;
            set => changed = value;
        }

        /// <summary>Setting a different value, with options present, clamps it to the options, refreshes the caption
        /// and fires onValueChanged with the clamped value.</summary>
        public int value
        {
            get => current;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        public void RefreshShownValue()
        {
            OptionData shown = optionList.Count > 0 && current >= 0 ? optionList[Mathf.Clamp(current, 0, optionList.Count - 1)] : null;
            if (captionText != null)
            {
                captionText.text = shown?.text ?? "";
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            optionList.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                optionList.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        /// <summary>Empties the list and resets value to 0 without firing onValueChanged.</summary>
        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
            RefreshShownValue();
        }

        private void SetValue(int input, bool notify)
        {
            if (input == current || optionList.Count == 0)
            {
                return;
            }
            current = Mathf.Clamp(input, 0, optionList.Count - 1);
            RefreshShownValue();
            if (notify)
            {
                changed.Invoke(current);
            }
        }
    }
}
