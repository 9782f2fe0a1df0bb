// Stand-in of UnityEngine.Localization.Settings (LocalizationSettings, LocalizedStringDatabase, LocalizedAssetDatabase,
// ILocalesProvider; Unity's Localization package) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityStandIn;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings : Object
    {
        private static readonly LocalizationSettings instance = new LocalizationSettings();
        private static readonly LocalizedStringDatabase stringDatabase = new LocalizedStringDatabase();
        private static readonly LocalizedAssetDatabase assetDatabase = new LocalizedAssetDatabase();
        private static readonly LocalesProvider localesProvider = new LocalesProvider();
        private static Locale selected;

        static LocalizationSettings()
        {
            Engine.Resetting += () =>
            {
                selected = null;
                SelectedLocaleChanged = null;
            };
        }

        private LocalizationSettings()
        {
            name = "LocalizationSettings";
        }

        /// <summary>Raised with the new locale when SelectedLocale changes.</summary>
        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalizedStringDatabase StringDatabase => stringDatabase;

        public static LocalizedAssetDatabase AssetDatabase => assetDatabase;

        public static ILocalesProvider AvailableLocales => localesProvider;

        /// <summary>Already done: the tables load on first use.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation =>
            new AsyncOperationHandle<LocalizationSettings>(instance);

        /// <summary>English until set; back to English on UnityStandIn.Engine.Reset.</summary>
        public static Locale SelectedLocale
        {
            get
            {
                List<Locale> locales = LocalizationTables.Locales;
                Locale current = selected;
                // An unset locale, or one whose file has left the folder, becomes English here;
                // Unity picks its start locale through its startup selectors.
                if (ReferenceEquals(current, null) || !locales.Contains(current))
                {
                    current = localesProvider.GetLocale(LocalizationTables.StartupLocale);
                    selected = current;
                }
                return current;
            }
            set
            {
                Locale previous = SelectedLocale;
                selected = value;
                Locale current = SelectedLocale;
                if (!ReferenceEquals(previous, current))
                {
                    SelectedLocaleChanged?.Invoke(current);
                }
            }
        }
    }

    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }

        Locale GetLocale(LocaleIdentifier id);
    }

    internal sealed class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales => LocalizationTables.Locales;

        public Locale GetLocale(LocaleIdentifier id) => Locales.Find(locale => locale.Identifier.Equals(id));
    }

    public class LocalizedStringDatabase
    {
        internal LocalizedStringDatabase()
        {
        }

        /// <summary>The table for the locale (the selected one by default); null when it has no file.</summary>
        public StringTable GetTable(string tableReference, Locale locale = null) =>
            LocalizationTables.Load(LocalizationTables.ResolveTable(tableReference), locale ?? LocalizationSettings.SelectedLocale);

        public string GetLocalizedString(string tableReference, string tableEntryReference, Locale locale = null, params object[] arguments) =>
            GetLocalizedString(tableReference, tableEntryReference, (IList<object>)arguments, locale);

        /// <summary>The entry's text formatted with the arguments; falls back to the English table, then to
        /// Unity's "No translation found" message.</summary>
        public string GetLocalizedString(string tableReference, string tableEntryReference, IList<object> arguments, Locale locale = null)
        {
            string tableName = LocalizationTables.ResolveTable(tableReference);
            locale = locale ?? LocalizationSettings.SelectedLocale;
            StringTableEntry entry = LocalizationTables.Load(tableName, locale)?.GetEntry(tableEntryReference);
            if (entry == null)
            {
                // A missing entry always falls back to the English table here, not through the
                // locale's fallback settings as in Unity.
                Locale english = LocalizationSettings.AvailableLocales.GetLocale(LocalizationTables.StartupLocale);
                entry = LocalizationTables.Load(tableName, english)?.GetEntry(tableEntryReference);
            }
            if (entry == null)
            {
                return $"No translation found for '{tableEntryReference}' in {tableName}";
            }
            return LocalizationTables.Format(entry.Value, locale, arguments);
        }
    }

    public class LocalizedAssetDatabase
    {
        internal LocalizedAssetDatabase()
        {
        }

        /// <summary>No asset tables ship with the scripts: the handle is done, with a null result.</summary>
        public AsyncOperationHandle<TObject> GetLocalizedAssetAsync<TObject>(string tableReference, string tableEntryReference, Locale locale = null)
            where TObject : Object =>
            new AsyncOperationHandle<TObject>(null);
    }
}
