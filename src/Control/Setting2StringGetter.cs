/*
 * Turns a second-setting choice, stored as an integer plus its Setting2 type, into translated text
 * for the current language. GetEntryName picks a key builder by type, and each builder maps the
 * integer to a fixed "Second_Setting_" key. GetLocalizedWord then looks that key up in the
 * GalterioLanguagesTable. Unknown types or values log an error and fall back to a key built from
 * the number, and a missing table or entry returns the key itself, so callers always receive a
 * string.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;


namespace Control
{
    public static class Setting2StringGetter
    {

        public static string GetLocalizedWord(int settingValue, Setting2 settingType) {
            var table = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            string entry = GetEntryName(settingValue, settingType);

            if (table != null) {
                // The entry is looked up once for this check and a second time to read its
                // localized text.
                if (table.GetEntry(entry) != null) {
                    return table.GetEntry(entry).GetLocalizedString();
                } else {
                    Debug.LogError("Entry " + entry + " was null.");
                    return entry;
                }
            } else {
                Debug.LogError("String table GalterioLanguagesTable was null.");
                return entry;
            }
        }

        private static string GetEntryName(int settingValue, Setting2 settingType) {
            switch (settingType) {
                // Disabled ignores settingValue, so every number gives the same key.
                case Setting2.Disabled:
                    return "Second_Setting_Disabled";
                case Setting2.ImageType:
                    return GetImageTypeName(settingValue);
                case Setting2.CardTheme:
                    return GetCardThemeName(settingValue);
                case Setting2.Pattern:
                    return GetPatternName(settingValue);
                // An undefined type with value 7, for example, yields "Second_Setting_7", which
                // GetLocalizedWord then tries to find in the table like any other key.
                default:
                    Debug.LogError(string.Format("Setting {0} is not defined.", settingType));
                    return string.Format("Second_Setting_{0}", settingValue);
            }
        }

        /// <summary>
        /// Six image categories, values 0 to 5. A value of 6 or a negative value reaches the
        /// default and builds a numbered key such as "Second_Setting_6".
        /// </summary>
        private static string GetImageTypeName(int settingValue) {
            switch (settingValue) {
                case 0:
                    return "Second_Setting_Food";
                case 1:
                    return "Second_Setting_Places";
                case 2:
                    return "Second_Setting_Machines";
                case 3:
                    return "Second_Setting_Nature";
                case 4:
                    return "Second_Setting_People";
                case 5:
                    return "Second_Setting_Sports";
                default:
                    Debug.LogError(string.Format("Setting Value {0} is not defined.", settingValue));
                    return string.Format("Second_Setting_{0}", settingValue);
            }
        }

        /// <summary>
        /// Nine card themes, values 0 to 8, with 0 meaning Random and 8 meaning Mix.
        /// </summary>
        private static string GetCardThemeName(int settingValue) {
            switch (settingValue) {
                case 0:
                    return "Second_Setting_Random";
                case 1:
                    return "Second_Setting_Numbers";
                case 2:
                    return "Second_Setting_Colors";
                case 3:
                    return "Second_Setting_Alphabet";
                case 4:
                    return "Second_Setting_Music";
                case 5:
                    return "Second_Setting_Shapes";
                case 6:
                    return "Second_Setting_Traffic";
                case 7:
                    return "Second_Setting_Brands";
                case 8:
                    return "Second_Setting_Mix";
                default:
                    Debug.LogError(string.Format("Setting Value {0} is not defined.", settingValue));
                    return string.Format("Second_Setting_{0}", settingValue);
            }
        }

        /// <summary>
        /// Five movement patterns, values 0 to 4. The two figure-eight variants use keys whose part
        /// after the prefix starts with the digit 8.
        /// </summary>
        private static string GetPatternName(int settingValue) {
            switch (settingValue) {
                case 0:
                    return "Second_Setting_Horizontal";
                case 1:
                    return "Second_Setting_Vertical";
                case 2:
                    return "Second_Setting_Circle";
                case 3:
                    return "Second_Setting_8_Horizontal";
                case 4:
                    return "Second_Setting_8_Vertical";
                default:
                    Debug.LogError(string.Format("Setting Value {0} is not defined.", settingValue));
                    return string.Format("Second_Setting_{0}", settingValue);
            }
        }
    }
}
