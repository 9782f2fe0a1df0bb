// The stand-in's own control surface (not Unity API): where the Localization stand-in reads its string tables,
// one JSON file per table and locale ("<table>.<locale code>.json", an object of key to text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace UnityStandIn
{
    public static class LocalizationTables
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<(string table, string code), StringTable> tables = new Dictionary<(string, string), StringTable>();
        private static string folder = Path.Combine(AppContext.BaseDirectory, "Localization");
        private static List<Locale> locales;

        static LocalizationTables()
        {
            Engine.Resetting += Forget;
        }

        /// <summary>The folder holding the table files; default: "Localization" beside the program.
        /// Setting it forgets the tables and locales read so far.</summary>
        public static string Folder
        {
            get => folder;
            set
            {
                folder = value;
                Forget();
            }
        }

        /// <summary>The table an empty table reference means (the project's default string table).</summary>
        private const string DefaultTable = "GalterioLanguagesTable";

        /// <summary>Code of the locale selected at start and after a reset.</summary>
        internal const string StartupLocale = "en";

        /// <summary>Forgets the tables and locales read so far, so the files are read again on next use.</summary>
        private static void Forget()
        {
            lock (gate)
            {
                tables.Clear();
                locales = null;
            }
        }

        /// <summary>The locales with a table file in the folder (English always), sorted by code.</summary>
        internal static List<Locale> Locales
        {
            get
            {
                lock (gate)
                {
                    if (locales == null)
                    {
                        var codes = new SortedSet<string>(StringComparer.OrdinalIgnoreCase) { StartupLocale };
                        if (Directory.Exists(folder))
                        {
                            foreach (string file in Directory.GetFiles(folder, "*.json"))
                            {
                                string stem = Path.GetFileNameWithoutExtension(file);
                                int dot = stem.LastIndexOf('.');
                                if (dot > 0 && dot < stem.Length - 1)
                                {
                                    codes.Add(stem.Substring(dot + 1));
                                }
                            }
                        }
                        locales = codes.Select(code => new Locale(new LocaleIdentifier(code))).ToList();
                    }
                    return locales;
                }
            }
        }

        internal static string ResolveTable(string tableReference) =>
            string.IsNullOrEmpty(tableReference) ? DefaultTable : tableReference;

        /// <summary>The table of that name for the locale, read from its file once; null when there is no file.</summary>
        internal static StringTable Load(string tableName, Locale locale)
        {
            if (ReferenceEquals(locale, null))
            {
                return null;
            }
            string code = locale.Identifier.Code;
            lock (gate)
            {
                if (tables.TryGetValue((tableName, code), out StringTable cached))
                {
                    return cached;
                }
                StringTable table = null;
                string path = Path.Combine(folder, tableName + "." + code + ".json");
                if (File.Exists(path))
                {
                    var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                    var entries = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path), options);
                    table = new StringTable(tableName, locale, entries ?? new Dictionary<string, string>());
                }
                tables[(tableName, code)] = table;
                return table;
            }
        }

        /// <summary>Smart-string stand-in: string.Format with the arguments in the locale's culture; the text
        /// as it is when there are no arguments or the format fails.</summary>
        internal static string Format(string text, IFormatProvider culture, IList<object> arguments)
        {
            if (text == null || arguments == null || arguments.Count == 0)
            {
                return text;
            }
            try
            {
                return string.Format(culture, text, arguments.ToArray());
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
