/*
 * Fills four optional text labels with the selected patient's name, arm, total play time and
 * most-played scenario. Start loads the localization string table, then branches on the database
 * manager's offline flag. Offline shows localized placeholders. Online reads the current patient
 * from LocationPointer, shows the name and arm at once, and requests that patient's therapy
 * sessions through the connection timeout handler. The reply arrives later as a tab-separated
 * string in ResultHandlerListTherapySessions, which derives the last two labels from it. Each
 * label is null-checked before use, so any of them may be left unassigned in the inspector.
 */
using TMPro;
using UnityEngine;
using Control;
using System.Data.SqlClient;
using UnityEngine.Events;
using System;
using UnityEngine.Localization; // For LocalizedString
using UnityEngine.Localization.Tables; // For StringTableEntry

namespace Main
{
    public class PatientInformation : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI nameSurname;
        [SerializeField] TextMeshProUGUI arm;
        [SerializeField] TextMeshProUGUI totalTime;
        [SerializeField] TextMeshProUGUI mostPlayed;

        /// <summary>
        /// Loaded once in Start and read by every lookup in this class, including the later session
        /// callback, so nothing here may run before Start.
        /// </summary>
        private StringTable _stringTable;

        private void Start()
        {
            // Must come before the mode branch because both setup paths read entries from this
            // table.
            _stringTable = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

            if (DBManager.IsOfflineModeActive)
            {
                SetupForOfflineMode();
            }
            else
            {
                SetupForOnlineMode();
            }
        }

        /// <summary>
        /// Sets up UI for offline mode, using placeholder text from the localization table.
        /// </summary>
        private void SetupForOfflineMode()
        {
            if (nameSurname != null)
            {
                nameSurname.text = _stringTable.GetEntry("Patient_Info_Offline_Name").GetLocalizedString();
            }
            if (arm != null)
            {
                arm.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            }
            if (totalTime != null)
            {
                totalTime.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            }
            if (mostPlayed != null)
            {
                mostPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            }
            Debug.Log("PatientInformation: Offline mode active. Skipping online data fetch.");
        }

        /// <summary>
        /// Sets up UI for online mode, fetching patient data from the server.
        /// </summary>
        private void SetupForOnlineMode()
        {
            // --- Defensive Check: Ensure patient data is available ---
            if (LocationPointer.currentPatient == null)
            {
                // Every label is still filled so the screen never shows stale text from a previous
                // patient; only the name gets localized text, the rest get a dash.
                Debug.LogError("PatientInformation: Online mode, but LocationPointer.currentPatient is null. Cannot display patient info.");
                if (nameSurname != null)
                {
                    nameSurname.text = _stringTable.GetEntry("Patient_Info_Empty_Name").GetLocalizedString();
                }
                // Fallback for other fields if patient is null
                if (arm != null) arm.text = "-";
                if (totalTime != null) totalTime.text = "-";
                if (mostPlayed != null) mostPlayed.text = "-";
                return;
            }

            // Without an ID the session request cannot be made, so name and arm still show what is
            // known while the two session-derived labels show error text.
            if (string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                Debug.LogError("PatientInformation: Online mode, current patient '" + (LocationPointer.currentPatient.nameSurname ?? "NAMELESS") + "' has a null or empty ID. Cannot fetch sessions.");
                if (nameSurname != null)
                {
                    // The localized error name is used only when the name is null; an empty name
                    // is shown as is.
                    nameSurname.text = LocationPointer.currentPatient.nameSurname ?? _stringTable.GetEntry("Patient_Info_Error_Name").GetLocalizedString();
                }
                string armText = "-"; // Default
                if (!string.IsNullOrEmpty(LocationPointer.currentPatient.arm))
                {
                    // The arm value becomes a table key by prefixing it; for example an arm of
                    // "Left" looks up "Arm_Left", and if the table has no such entry the raw
                    // "Left" is shown instead.
                    string armKey = "Arm_" + LocationPointer.currentPatient.arm;
                    StringTableEntry armEntry = _stringTable.GetEntry(armKey);
                    armText = armEntry != null ? armEntry.GetLocalizedString() : LocationPointer.currentPatient.arm; // Fallback to raw value if key not found
                }
                if (arm != null) arm.text = armText;

                if (totalTime != null) totalTime.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                return;
            }
            // --- End Defensive Check ---

            // Display basic patient info
            if (nameSurname != null)
            {
                // From here the name is shown without a null fallback, unlike the missing-ID
                // branch above.
                nameSurname.text = LocationPointer.currentPatient.nameSurname;
            }
            if (arm != null)
            {
                if (string.IsNullOrEmpty(LocationPointer.currentPatient.arm))
                {
                    arm.text = "-";
                }
                else
                {
                    string armKey = "Arm_" + LocationPointer.currentPatient.arm;
                    StringTableEntry armEntry = _stringTable.GetEntry(armKey);
                    arm.text = armEntry != null ? armEntry.GetLocalizedString() : LocationPointer.currentPatient.arm; // Fallback
                }
            }

            // Fetch therapy sessions if DB connection exists
            if (LocationPointer.databaseConnection != null)
            {
                // The reply is delivered asynchronously to ResultHandlerListTherapySessions; until
                // it comes, totalTime and mostPlayed keep whatever text they already had.
                LocationPointer.connectionTimeoutHandler.ListTherapySessions(LocationPointer.currentPatient.id, ResultHandlerListTherapySessions);
            }
            else
            {
                Debug.LogError("PatientInformation: LocationPointer.databaseConnection is null. Cannot fetch therapy sessions.");
            }
        }

        /// <summary>
        /// Turns the raw session string into the two summary labels. Null, empty and
        /// trailing-tab-only replies all show a zero time; a null reply marks most-played with
        /// error text, while an empty one shows a dash.
        /// </summary>
        private void ResultHandlerListTherapySessions(string result)
        {
            // Null result
            if (result == null)
            {
                Debug.LogError("PatientInformation: ResultHandlerListTherapySessions received null result.");
                // The zero time is built as "0", the localized hour unit, " 0" and the localized
                // minute unit, matching the empty-result branches below.
                if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString(); // Default
                if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                return;
            }

            // Each tab-separated piece is one session row; for example "a\tb\t" splits into "a",
            // "b" and a trailing empty string.
            string[] therapySessions = result.Split('\t');

            // Handle empty array or array with a single empty string
            if (therapySessions == null || therapySessions.Length == 0 || (therapySessions.Length == 1 && string.IsNullOrEmpty(therapySessions[0])))
            {
                Debug.Log("PatientInformation Parser: No therapy sessions found or empty result.");
                if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString(); // Default
                if (mostPlayed != null) mostPlayed.text = "-";
                return;
            }
            
            // If result ends with '\t', split can produce an extra empty string at the end.
            // Resize array to remove it if it's just that.
            if (therapySessions.Length > 0 && string.IsNullOrEmpty(therapySessions[therapySessions.Length - 1]))
            {
                // Drops only the single trailing empty piece, so "a\tb\t" leaves the two rows "a"
                // and "b" for the formatters.
                Array.Resize(ref therapySessions, therapySessions.Length - 1);
                if (therapySessions.Length == 0)
                { // Check again if array became empty
                    Debug.Log("PatientInformation Parser: No therapy sessions after trimming empty element.");
                    if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString();
                    if (mostPlayed != null) mostPlayed.text = "-";
                    return;
                }
            }

            if (mostPlayed != null)
            {
                // MostPlayedScenario returns a number that is cast to the TherapyScenarios enum,
                // so its value must match that enum's numbering before it is turned into a
                // localized name.
                TherapyScenarios mostPlayedEnum = (TherapyScenarios)Control.StringFormatter.MostPlayedScenario(therapySessions);
                mostPlayed.text = Control.ScenarioInformation.GetLocalizedScenarioName(mostPlayedEnum);
            }
            if (totalTime != null)
            {
                // The whole formatted duration text comes from StringFormatter, computed over the
                // same trimmed rows.
                totalTime.text = Control.StringFormatter.TotalPlayTime(therapySessions);
            }
        }
    }
}
