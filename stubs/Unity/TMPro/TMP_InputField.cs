// Stand-in of TMPro.TMP_InputField (TextMeshPro's API) for running the scripts under plain .NET.
// No keyboard editing: text is set by code or a test; a change fires onValueChanged, as in TextMeshPro.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Password
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string content = "";
        private int limit;
        private OnChangeEvent changed = new OnChangeEvent();

        /// <summary>Setting a different text fires onValueChanged; characterLimit cuts it, null gives "".</summary>
        public string text
        {
            get => content;
            set
            {
                string next = (value ?? "").Replace("\0", "");
                if (limit > 0 && next.Length > limit)
                {
                    next = next.Substring(0, limit);
                }
                if (next == content)
                {
                    return;
                }
                content = next;
                changed.Invoke(content);
            }
        }

        public int characterLimit
        {
            get => limit;
            set => limit = Math.Max(0, value);
        }

        public ContentType contentType { get; set; } = ContentType.Standard;

        public bool richText { get; set; } = true;

        public OnChangeEvent onValueChanged => changed;

        /// <summary>No label is drawn, so there is nothing to refresh.</summary>
        public void ForceLabelUpdate()
        {
        }

        /// <summary>No caret or selection is modelled, so there is nothing to move.</summary>
        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
        }
    }
}
