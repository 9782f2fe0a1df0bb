// Stand-in of UnityEngine.Localization.LocalizedString (Unity's Localization package) for running the scripts under plain .NET.
using System;

namespace UnityEngine.Localization
{
    /// <summary>A reference to one entry of a string table; an empty table reference means the default table.</summary>
    [Serializable]
    public class LocalizedString
    {
        private string m_TableReference = "";
        private string m_TableEntryReference = "";
        private Locale m_LocaleOverride;

        public LocalizedString()
        {
        }

        public LocalizedString(string tableReference, string tableEntryReference)
        {
            m_TableReference = tableReference ?? "";
            m_TableEntryReference = tableEntryReference ?? "";
        }

        public string TableEntryReference
        {
            get => m_TableEntryReference;
            set => m_TableEntryReference = value ?? "";
        }

        /// <summary>Used instead of the selected locale when set.</summary>
        public Locale LocaleOverride
        {
            get => m_LocaleOverride;
            set => m_LocaleOverride = value;
        }

        /// <summary>True when the table or the entry reference is unset.</summary>
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference) || string.IsNullOrEmpty(m_TableEntryReference);

        public string GetLocalizedString() => GetLocalizedString((object[])null);

        public string GetLocalizedString(params object[] arguments) =>
            Settings.LocalizationSettings.StringDatabase.GetLocalizedString(m_TableReference, m_TableEntryReference, arguments, m_LocaleOverride);

        public override string ToString() => $"[{m_TableReference}]{m_TableEntryReference}";
    }
}
