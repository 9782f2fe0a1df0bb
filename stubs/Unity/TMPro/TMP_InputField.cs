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
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string content = "";
        private int limit;
        private ContentType kind = ContentType.Standard;
        private bool rich = true;
        private OnChangeEvent changed = new OnChangeEvent();

        /// <summary>Setting a different text fires onValueChanged; characterLimit cuts it, null gives "".</summary>
        public string text
        {
            get => content;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public int characterLimit
        {
            get => limit;
            set => limit = Math.Max(0, value);
        }

        public ContentType contentType
        {
            get => kind;
            set => kind = value;
        }

        public bool richText
        {
            get => rich;
            set => rich = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => changed;
            set => changed = value;
        }

        /// <summary>No caret or selection is modelled, so there is nothing to move.</summary>
        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
        }

        private void SetText(string input, bool notify)
        {
            string next = (input ?? "").Replace("\0", "");
            if (limit > 0 && next.Length > limit)
            {
                next = next.Substring(0, limit);
            }
            if (next == content)
            {
                return;
            }
            content = next;
            if (notify)
            {
                changed.Invoke(content);
            }
        }
    }
}
