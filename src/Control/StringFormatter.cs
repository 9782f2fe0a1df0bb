using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Control {
    /// <summary>
    /// Centralized helper class for formatting strings and localizing text for therapy session results.
    /// </summary>
    /// <remarks>This static class provides methods to convert raw data from web API results into human-readable, localized strings used in the user interface. 
    /// The class supports multiple languages (English, Portuguese, Basque, Castilian) and handles date formatting,
    /// data parsing, and session statistics calculations for rehabilitation therapy applications.
    /// All localized strings are retrieved from the "GalterioLanguagesTable" translation database.</remarks>
    /// <example>
    /// <code>
    /// // Format a date for display
    /// string formattedDate = StringFormatter.DateParser("2024-11-15");
    /// // Returns: "15 Nov 2024" (localized based on current language)
    /// 
    /// // Find most played scenario from session data
    /// string[] sessionData = webRequest.result.Split('\n');
    /// int favoriteScenario = StringFormatter.MostPlayedScenario(sessionData);
    /// 
    /// // Calculate total therapy time
    /// string totalTime = StringFormatter.TotalPlayTime(sessionData);
    /// // Returns: "2 Hours 30 Minutes" (localized)
    /// 
    /// // Format numerical results for display
    /// string formattedScore = StringFormatter.formatFloat(85.7f, "F1");
    /// // Returns: "85.7" (with culture-specific decimal separator)
    /// </code>
    /// </example>
    public static class StringFormatter {

        /// <summary>
        /// Localization string table containing translated UI text for all supported languages.
        /// </summary>
        /// <remarks>The table uses a private getter that retrieves the detailed localization table based on the currently selected language.</remarks>
        private static StringTable _stringTable
            => LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

        /// <summary>
        /// Converts ISO 8601 date strings to human-readable localized format.
        /// </summary>
        /// <param name="dateString">ISO 8601 formatted date string (e.g., "2024-11-15" or "2024-11-15T13:22:22+01.00"), The webResult entries have this format</param>
        /// <returns>
        /// Localized date string in "dd MMM yyyy" format (e.g., "15 Nov 2024"),
        /// "N/A" if input is null/empty, or "Invalid Date" if parsing fails
        /// </returns>
        /// <example>
        /// <code>
        /// string result1 = StringFormatter.DateParser("2024-05-20");
        /// // English: "20 May 2024"
        /// // Portuguese: "20 Mai 2024"
        /// // Basque: "20 Mai 2024"
        /// // Castilian: "20 May 2024"
        /// 
        /// string result2 = StringFormatter.DateParser("");
        /// // Returns: "N/A"
        /// 
        /// string result3 = StringFormatter.DateParser("invalid-date");
        /// // Returns: "Invalid Date"
        /// </code>
        /// </example>
        public static string DateParser(string dateString) {
            // Null, empty and whitespace-only input all return the fixed text "N/A" before any
            // parsing, so the string table is never consulted for them.
            if (string.IsNullOrWhiteSpace(dateString))
                return "N/A";

            // TryParse uses the current thread culture, so a non-ISO string may parse differently
            // per machine; ISO forms like "2024-11-15" parse the same everywhere. An offset suffix
            // is converted to local time, which can shift the day near midnight.
            if (DateTime.TryParse(dateString, out DateTime dt))
                return $"{dt.Day:00} {GetShortMonthString(dt.Month)} {dt.Year}";

            // The fallback text is not localized, unlike the month names.
            return "Invalid Date";
        }

        /// <summary>
        /// Converts month number to localized three-letter month abbreviation.
        /// </summary>
        /// <param name="month">Month number (1-12)</param>
        /// <returns>
        /// Localized three-letter month abbreviation
        /// </returns>
        /// <example>
        /// <code>
        /// string englishJan = StringFormatter.GetShortMonthString(1); // "Jan"
        /// string portugueseMai = StringFormatter.GetShortMonthString(5); // "Mai"
        /// string basqueApr = StringFormatter.GetShortMonthString(4); // "Apr"
        /// string castilianMay = StringFormatter.GetShortMonthString(5); // "May"
        /// </code>
        /// </example>
        public static string GetShortMonthString(int month) {
            // Only 1 to 12 map to table keys; any other number falls through to null and is
            // returned as its digits instead of throwing.
            var key = month switch {
                1 => "Month_Jan",
                2 => "Month_Feb",
                3 => "Month_Mar",
                4 => "Month_Apr",
                5 => "Month_May",
                6 => "Month_Jun",
                7 => "Month_Jul",
                8 => "Month_Aug",
                9 => "Month_Sep",
                10 => "Month_Oct",
                11 => "Month_Nov",
                12 => "Month_Dec",
                _ => null
            };

            if (key == null)
                return month.ToString();

            // GetEntry returns null when the key is missing from the table, so every Month_ key
            // must exist in every locale's table.
            return _stringTable.GetEntry(key).GetLocalizedString();
        }

        /// <summary>
        /// Identifies the most frequently played scenario from session data array.
        /// </summary>
        /// <param name="webResult">Array of pipe-delimited session result strings, each containing scenario ID as first element</param>
        /// <returns>
        /// Scenario ID (int) that was played most frequently, or 0 if array is null/empty
        /// or no valid scenario IDs are found
        /// </returns>
        public static int MostPlayedScenario(string[] webResult) {
            if (webResult == null || webResult.Length == 0)
                return 0;

            var frequencyMap = new Dictionary<int, int>();

            foreach (var line in webResult) {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var values = line.Split('|');
                // Split always yields at least one element, so the length check never fails; lines
                // whose first field is not an integer are skipped rather than counted.
                if (values.Length > 0 && int.TryParse(values[0], out int scenarioId)) {
                    if (frequencyMap.ContainsKey(scenarioId))
                        frequencyMap[scenarioId]++;
                    else
                        frequencyMap[scenarioId] = 1;
                }
            }

            // Reached when every line was blank or unparsable, giving the same 0 as an empty
            // array.
            if (frequencyMap.Count == 0)
                return 0;

            // On a tie the ordering is stable, so the scenario first met in the input wins; for
            // example counts {3:2, 1:2} return 3 if a 3 line came first.
            return frequencyMap.OrderByDescending(kv => kv.Value).First().Key;
        }

        /// <summary>
        /// Returns a localized string stating the total gameplay time in hours and minutes.
        /// </summary>
        /// <param name="webResult">Array of session strings containing duration data in seconds at index 3 of pipe key.</param>
        /// <returns>
        /// Formatted duration string in format:
        /// - Hours: "X Hours Y Minutes" format
        /// - Minutes only: "X Minutes" format
        /// Uses localized strings from the "Hour_String" and "Minute_String" entries
        /// </returns>
        public static string TotalPlayTime(string[] webResult) {
            // Both entries are looked up before the empty check so even the empty result is
            // localized.
            string hourString = _stringTable.GetEntry("Hour_String").GetLocalizedString();
            string minuteString = _stringTable.GetEntry("Minute_String").GetLocalizedString();

            // The empty case reads "0 Hours 0 Minutes", while data totalling under an hour reads
            // only "N Minutes".
            if (webResult == null || webResult.Length == 0)
                return "0 " + hourString + " 0 " + minuteString;


            int totalSeconds = 0;


            foreach (var line in webResult) {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var values = line.Split('|');
                // Duration is the fourth pipe field in seconds; lines with fewer fields or a
                // non-integer there add nothing.
                if (values.Length > 3 && int.TryParse(values[3], out int duration))
                    totalSeconds += duration;

            }

            // Leftover seconds are dropped; for example 9030 s gives TotalHours 2.508, shown as "2
            // Hours 30 Minutes".
            TimeSpan ts = TimeSpan.FromSeconds(totalSeconds);

            // Hours come from TotalHours, so days do not wrap: 90000 s shows "25 Hours 0 Minutes".
            // Sessions under one minute show "0 Minutes".
            if (ts.TotalHours >= 1)
                return $"{(int)ts.TotalHours} {hourString} {ts.Minutes} {minuteString}";
            else
                return $"{ts.Minutes} {minuteString}";
        }

        /// <summary>
        /// Formats a floating-point number using the current localization culture settings.
        /// </summary>
        /// <param name="value">Float value to format</param>
        /// <param name="format">Standard numeric format string (e.g., "F1", "F2", "N0")</param>
        /// <returns>Formatted number string using culture-specific decimal and thousand separators</returns>
        public static string formatFloat(this float value, string format = "F1") {
            // The selected Locale acts as the format provider, so the decimal separator follows
            // the chosen language, for example 85.7 may render as "85,7".
            return value.ToString(format, LocalizationSettings.SelectedLocale);
        }

    }
}
