// Stand-in of UnityEngine.Localization.Tables.StringTable and StringTableEntry (Unity's Localization package)
// for running the scripts under plain .NET; the entries come from the table files (UnityStandIn.LocalizationTables).
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    /// <summary>One table's strings for one locale.</summary>
    public class StringTable : Object
    {
        private readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        internal StringTable(string collectionName, Locale locale, Dictionary<string, string> values)
        {
            name = collectionName + "_" + locale.Identifier.Code;
            foreach (KeyValuePair<string, string> pair in values)
            {
                entries[pair.Key] = new StringTableEntry(pair.Value ?? "");
            }
        }

        /// <summary>The entry of that key, or null when the table has none (as in Unity).</summary>
        public StringTableEntry GetEntry(string key) =>
            key != null && entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;
    }

    public class StringTableEntry
    {
        internal StringTableEntry(string value)
        {
            Value = value;
        }

        /// <summary>The raw text, placeholders unformatted.</summary>
        public string Value { get; set; }

        public string GetLocalizedString() => Value;
    }
}
