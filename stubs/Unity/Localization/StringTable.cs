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
            TableCollectionName = collectionName;
            Locale = locale;
            name = collectionName + "_" + locale.Identifier.Code;
            foreach (KeyValuePair<string, string> pair in values)
            {
                entries[pair.Key] = new StringTableEntry(this, pair.Key, pair.Value ?? "");
            }
        }

        internal Locale Locale { get; }

        public string TableCollectionName { get; }

        public LocaleIdentifier LocaleIdentifier => Locale.Identifier;

        /// <summary>The entry of that key, or null when the table has none (as in Unity).</summary>
        public StringTableEntry GetEntry(string key) =>
            key != null && entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;
    }

    public class StringTableEntry
    {
        internal StringTableEntry(StringTable table, string key, string value)
        {
            Table = table;
            Key = key;
            Value = value;
        }

        public StringTable Table { get; }

        public string Key { get; }

        /// <summary>The raw text, placeholders unformatted.</summary>
        public string Value { get; set; }

        public string GetLocalizedString() => Value;

        /// <summary>The text formatted with the arguments ({0}, {1}... as string.Format) in the table locale's culture.</summary>
        public string GetLocalizedString(params object[] args) => GetLocalizedString((IList<object>)args);

        public string GetLocalizedString(IList<object> args) => UnityStandIn.LocalizationTables.Format(Value, Table.Locale, args);
    }
}
