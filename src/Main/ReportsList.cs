/*
 * Builds a grid of report buttons for the current patient, one per therapy scenario or one per
 * assessment type, and a dropdown picks between those two modes. Start makes sure the patient's
 * session availability is known, waiting on PatientSessionManager.CheckSessions when the cached
 * check is for another patient. SetupDropdownAndLoad then fills the dropdown with only the modes
 * that have sessions and restores the last chosen mode from PlayerPrefs. ChangeReportMode takes
 * the session list from the cache or from connectionTimeoutHandler and tags each request with an
 * increasing ID so that callbacks from superseded requests are dropped. The result handlers clear
 * the layout and place buttons three per column.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System;
using System.Data;
using Control;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using StringTable = UnityEngine.Localization.Tables.StringTable;
using TMPro;


namespace Main
{
    public class ReportsList : MonoBehaviour
    {
        /// <summary>
        /// Button prefab; one instance is created per scenario or assessment type and parented to a
        /// column.
        /// </summary>
        [SerializeField] private GameObject _report;
        /// <summary>
        /// Column prefab holding up to three report buttons; columns are parented to
        /// _verticalReportsLayout.
        /// </summary>
        [SerializeField] private GameObject _reportColumn;
        /// <summary>
        /// Parent of all columns; every child is destroyed by ClearExistingUI before a new result
        /// is laid out.
        /// </summary>
        [SerializeField] private GameObject _verticalReportsLayout;
        [SerializeField] private GameObject loading;
        /// <summary>
        /// Index of the column currently being filled. It starts at -1 and is incremented before
        /// each new column is added, so the first column is index 0 and the counter stays equal to
        /// _column.Count - 1.
        /// </summary>
        private int _columnCounter = -1;
        /// <summary>
        /// Columns created by the most recent result handler; replaced with a new list on every
        /// refresh.
        /// </summary>
        private List<GameObject> _column;
        [SerializeField]
        GameObject _reportFeedback;

        /// <summary>
        /// Option index i of this dropdown corresponds to _availableModes[i], so both lists must be
        /// rebuilt together.
        /// </summary>
        [SerializeField] private TMP_Dropdown reportMode;

        public enum ReportMode
        {
            Therapy,
            Assessment
        }
        /// <summary>
        /// The result handlers compare their own mode against this value and do nothing if the user
        /// has switched modes since the request was made.
        /// </summary>
        private ReportMode _currentSelectedMode = ReportMode.Therapy;

        
        /// <summary>
        /// Filled by SetupDropdownAndLoad in the fixed order Therapy, then Assessment, holding only
        /// modes the patient has sessions for.
        /// </summary>
        private List<ReportMode> _availableModes = new List<ReportMode>();
        /// <summary>
        /// The mode is stored as its enum integer, Therapy being 0 and Assessment 1, so reordering
        /// the enum would change what a saved value means.
        /// </summary>
        private const string REPORT_MODE_PREF_KEY = "LastSelectedReportMode";

        /// <summary>
        /// Incremented by every ChangeReportMode call; each callback captures the value current at
        /// its call and applies its result only if no newer call has happened. For example, request
        /// 3 for therapy is still pending when the user switches and request 4 starts, so when 3
        /// returns 3 != 4 and it is ignored.
        /// </summary>
        private int _currentRequestID = 0;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps an inactive list from reacting to
        /// locale changes.
        /// </summary>
        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
        }

        private void OnLocaleChanged(Locale newLocale)
        {
            UpdateDropdownLabels();
        }

        /// <summary>
        /// Rewrites option texts in place rather than rebuilding the options, so the selected index
        /// and the attached listener stay as they are; the loop is bounded by both lists in case
        /// their counts differ.
        /// </summary>
        private void UpdateDropdownLabels()
        {
            if (reportMode == null || _availableModes == null || _availableModes.Count == 0)
                return;

            // Update existing options in-place
            for (int i = 0; i < _availableModes.Count && i < reportMode.options.Count; i++)
            {
                reportMode.options[i].text = GetModeTitle(_availableModes[i]);
            }
            
            // Changing an option's text does not update the caption that is already shown, so it
            // is refreshed explicitly.
            reportMode.RefreshShownValue();
        }

        /// <summary>
        /// Looks up the mode's key in the string table and falls back to the enum name, such as
        /// "Therapy", when the table or the entry cannot be found.
        /// </summary>
        private string GetModeTitle(ReportMode mode)
        {
            UnityEngine.Localization.Tables.StringTable table = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            string key = mode == ReportMode.Therapy ? "Button_Therapy" : "Button_Assessment";
            return table?.GetEntry(key)?.GetLocalizedString() ?? mode.ToString();
        }

        /// <summary>
        /// Handle of the pending delayed loading display. It is stopped before a new one starts and
        /// when results arrive, so the indicator does not appear after the data is already shown.
        /// </summary>
        private Coroutine _loadingCoroutine;

        private void Start()
        {
            // Disable localization component on dropdown if attached to avoid interference
            if (reportMode != null)
            {
                // Dropdown labels are set by GetModeTitle and refreshed through OnLocaleChanged
                // instead.
                LocalizeCustomDropdown locDrop = reportMode.GetComponent<LocalizeCustomDropdown>();
                if (locDrop != null) locDrop.enabled = false;
            }

            // Without a patient the session check is skipped; ChangeReportMode later returns early
            // because there is no patient to query.
            if(LocationPointer.currentPatient != null && !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                // The cached session check is reused only when it belongs to this same patient.
                if(PatientSessionManager.HasCheckedSessions && PatientSessionManager.CachedPatientId == LocationPointer.currentPatient.id)
                {
                    SetupDropdownAndLoad();
                }
                else 
                {
                    if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);
                    _loadingCoroutine = StartCoroutine(ShowLoadingDelayed());
                    // The callback's hasTherapy argument is not used; SetupDropdownAndLoad reads
                    // both availability flags from PatientSessionManager itself.
                    PatientSessionManager.CheckSessions(LocationPointer.currentPatient.id, (hasTherapy) => 
                    {
                        if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);
                        if (loading != null) loading.SetActive(false);
                        SetupDropdownAndLoad();
                    });
                }
            }
            else 
            {
                SetupDropdownAndLoad();
            }
        }

        private void SetupDropdownAndLoad()
        {
            _availableModes.Clear();
            if(PatientSessionManager.HasTherapySessions == true)
            {
                _availableModes.Add(ReportMode.Therapy);
            }
            if(PatientSessionManager.HasAssessmentSessions == true)
            {
                _availableModes.Add(ReportMode.Assessment);
            }

            // With no modes available, the grid is emptied, the dropdown is hidden and no request
            // is made.
            if (_availableModes.Count == 0)
            {
                ClearExistingUI();
                if (reportMode != null)
                {
                    reportMode.onValueChanged.RemoveAllListeners();
                    reportMode.ClearOptions();
                    reportMode.gameObject.SetActive(false);
                }
                return;
            }

            if (reportMode != null)
            {
                reportMode.gameObject.SetActive(true);
                // Listeners are removed before ClearOptions and AddOptions so rebuilding the
                // options cannot fire OnDropdownValueChanged partway through.
                reportMode.onValueChanged.RemoveAllListeners();
                reportMode.ClearOptions();

                // Add available options
                List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
                foreach(ReportMode mode in _availableModes)
                {
                    options.Add(new TMP_Dropdown.OptionData(GetModeTitle(mode)));
                }
                reportMode.AddOptions(options);

                // Restore saved preference
                ReportMode savedMode = (ReportMode)PlayerPrefs.GetInt(REPORT_MODE_PREF_KEY, (int)ReportMode.Therapy);
                // Maps the saved mode to its position among the available modes. If Assessment (1)
                // was saved and both modes exist, the index is 1. If Therapy was saved but only
                // Assessment exists, IndexOf returns -1 and the first available mode is used
                // instead.
                int savedIndex = _availableModes.IndexOf(savedMode);
                if (savedIndex < 0) savedIndex = 0;

                // Set to saved index
                reportMode.SetValueWithoutNotify(savedIndex);
                reportMode.RefreshShownValue(); // Force visual update without triggering events
                _currentSelectedMode = _availableModes[savedIndex];

                // Save this as the current preference (ensures consistency)
                SaveReportModePreference();

                // The listener is attached last, so only user changes made after setup trigger
                // reloads.
                reportMode.onValueChanged.AddListener(OnDropdownValueChanged);
            }

            // Runs even when there is no dropdown; ChangeReportMode then uses _currentSelectedMode
            // as it stands.
            ChangeReportMode();
        }

        private void OnDropdownValueChanged(int index)
        {
            // Indexes outside _availableModes are ignored and leave the mode and preference
            // unchanged.
            if (index >= 0 && index < _availableModes.Count)
            {
                _currentSelectedMode = _availableModes[index];
                SaveReportModePreference();
                ChangeReportMode();
            }
        }

        private void SaveReportModePreference()
        {
            PlayerPrefs.SetInt(REPORT_MODE_PREF_KEY, (int)_currentSelectedMode);
            // Writes the preference to storage at once instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Children are deactivated before Destroy because Destroy takes effect only at the end of
        /// the frame. Layout groups skip inactive children, so the immediate layout rebuild that
        /// follows ignores the old buttons.
        /// </summary>
        private void ClearExistingUI()
        {
            if (_verticalReportsLayout != null)
            {
                foreach (Transform child in _verticalReportsLayout.transform)
                {
                    child.gameObject.SetActive(false);
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// The indicator is shown only if loading takes longer than 0.2 seconds of scaled time,
        /// which avoids a flicker on fast or cached loads.
        /// </summary>
        private IEnumerator ShowLoadingDelayed()
        {
            yield return new WaitForSeconds(0.2f);
            if (loading != null) loading.SetActive(true);
        }

        public void ChangeReportMode()
        {
            if (_availableModes.Count == 0) return;
            if (LocationPointer.currentPatient == null) return;

            // A valid dropdown value takes priority over the stored mode.
            if (reportMode != null && reportMode.value >= 0 && reportMode.value < _availableModes.Count)
            {
                _currentSelectedMode = _availableModes[reportMode.value];
            }

            _currentRequestID++;
            int requestID = _currentRequestID;
            // Captured so that this call's branch does not change if _currentSelectedMode is
            // changed by a later call.
            ReportMode localMode = _currentSelectedMode;

            if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);
            _loadingCoroutine = StartCoroutine(ShowLoadingDelayed());
            _columnCounter = -1;

            if (localMode == ReportMode.Therapy)
            {
                // Cached results are used only for the same patient. The handler then runs
                // synchronously, so the ID check here always passes.
                if (PatientSessionManager.CachedPatientId == LocationPointer.currentPatient.id && PatientSessionManager.CachedTherapyResult != null)
                {
                    if (requestID == _currentRequestID)
                        ResultHandlerListTherapySessions(PatientSessionManager.CachedTherapyResult);
                }
                else
                {
                    LocationPointer.connectionTimeoutHandler.ListTherapySessions(
                        LocationPointer.currentPatient.id,
                        (string result) =>
                        {
                            // Responses that arrive after a newer ChangeReportMode call are
                            // discarded here.
                            if (requestID == _currentRequestID)
                                ResultHandlerListTherapySessions(result);
                        }
                    );
                }
            }
            else // Assessment
            {
                if (PatientSessionManager.CachedPatientId == LocationPointer.currentPatient.id && PatientSessionManager.CachedAssessmentResult != null)
                {
                    if (requestID == _currentRequestID)
                        ResultHandlerListAssessmentSessions(PatientSessionManager.CachedAssessmentResult);
                }
                else
                {
                    LocationPointer.connectionTimeoutHandler.ListAssessmentSessions(
                        LocationPointer.currentPatient.id,
                        (string result) =>
                        {
                            if (requestID == _currentRequestID)
                                ResultHandlerListAssessmentSessions(result);
                        }
                    );
                }
            }
        }

        private void ResultHandlerListAssessmentSessions(string webResult)
        {
            // Does nothing if the mode has changed since the request, leaving the UI to the newer
            // request.
            if (_currentSelectedMode != ReportMode.Assessment) return;

            if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);
            if (loading != null) loading.SetActive(false);
            ClearExistingUI();

            _column = new List<GameObject>();
            _columnCounter = -1;

            // An empty response or one beginning with "Error" leaves the grid cleared and the
            // loader hidden, with no buttons.
            if (string.IsNullOrWhiteSpace(webResult) || webResult.StartsWith("Error"))
            {
                Debug.LogWarning($"ResultHandlerListAssessmentSessions: No assessments to parse. Response: {webResult}");
                return;
            }

            // PHASE 1: Group assessments by type
            Dictionary<Assessments, List<TimestampedRawSession>> sessionsByType =
                AssessmentReportBuilder.GroupSessionsByType(webResult);

            // Buttons follow the dictionary's enumeration order; assessment types are not sorted.
            List<KeyValuePair<Assessments, List<TimestampedRawSession>>> entryList =
                sessionsByType.ToList();

            // PHASE 2: Generate report buttons (lazy - no immediate building)
            for (int i = 0; i < entryList.Count; i++)
            {
                // Every third entry starts a new column: entries 0–2 go to column 0 and entries
                // 3–5 to column 1, so 7 entries produce 3 columns.
                if (i % 3 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(_reportColumn, _verticalReportsLayout.transform));
                }

                if (_columnCounter >= 0 && _columnCounter < _column.Count)
                {
                    var (assessmentType, sessions) = entryList[i];

                    // Use most recent session time for display
                    string displayDate = sessions.Max(s => s.date).ToString("yyyy-MM-dd HH:mm:ss");

                    // Create button with lazy building function
                    GameObject reportGO = Instantiate(_report, _column[_columnCounter].transform);
                    // assessmentType and sessions are declared inside the loop, so each closure
                    // captures its own group, and the report is built only when the closure is
                    // invoked.
                    ReportButton reportButton = reportGO.GetComponent<ReportButton>();

                    // Pass closure that captures this assessment type's sessions
                    // Building is deferred until the report is requested
                    reportButton.SetData(
                        assessmentType,
                        displayDate,
                        () => AssessmentReportBuilder.BuildReport(assessmentType, sessions)
                    );
                }
            }

            if (_verticalReportsLayout != null)
            {
                // Forces sizes to be computed in this frame so the new columns are laid out
                // immediately.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalReportsLayout.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// The response is a list of tab-separated records, each made of pipe-separated fields.
        /// Scenarios are grouped, split into six categories, and sorted by how many records each
        /// has.
        /// </summary>
        private void ResultHandlerListTherapySessions(string result)
        {
            if (_currentSelectedMode != ReportMode.Therapy) return;

            string[] data = result.Split('\t');
            // A trailing tab leaves an empty last element, which is removed; for example "a\tb\t"
            // splits to ["a","b",""] and becomes ["a","b"]. An empty response splits to [""] and
            // becomes zero records, which then ends at the warning below.
            if(data.Length > 0 && string.IsNullOrEmpty(data[data.Length -1]))
            {
                Array.Resize(ref data, data.Length -1);
            }
            if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);
            if (loading != null) loading.SetActive(false);
            ClearExistingUI();
            _columnCounter = -1;
            if (data == null || data.Length == 0) { Debug.LogWarning("Parser received null or empty data."); return; }
            _column = new List<GameObject>();

            // First pass: marks which scenario indexes 0–49 appear at the start of a record.
            // Indexes outside that range, and records whose first field is not an integer, are
            // ignored.
            bool[] hasData = new bool[50];
            foreach (string line in data)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                string[] parts = line.Split('|');
                if (parts.Length > 0 && int.TryParse(parts[0], out int scenarioIndex) &&
                    scenarioIndex >= 0 && scenarioIndex < hasData.Length) hasData[scenarioIndex] = true;
            }

            List<List<Report>> reportObjectsList = new List<List<Report>>();
            List<string> reportDatesList = new List<string>();
            List<int> reportSortValues = new List<int>(); // Number of entries per scenario, used for sorting
            // Scenarios are visited in index order, and one report set is built for each index
            // that was marked.
            foreach (var item in hasData.Select((value, i) => new { i, value }))
            {
                if (item.value)
                {
                    List<string> localDates0 = new List<string>(); List<string> localDates1 = new List<string>(); List<string> localDates2 = new List<string>();
                    List<string> localDates3 = new List<string>(); List<string> localDates4 = new List<string>(); List<string> localDates5 = new List<string>();

                    List<int> localDifficulty0 = new List<int>(); List<int> localDifficulty1 = new List<int>(); List<int> localDifficulty2 = new List<int>();
                    List<int> localDifficulty3 = new List<int>(); List<int> localDifficulty4 = new List<int>(); List<int> localDifficulty5 = new List<int>();

                    List<int> localScore0 = new List<int>(); List<int> localScore1 = new List<int>(); List<int> localScore2 = new List<int>();
                    List<int> localScore3 = new List<int>(); List<int> localScore4 = new List<int>(); List<int> localScore5 = new List<int>();

                    // After the loop, localDate holds the date of the last matching record in
                    // response order, which is not necessarily the latest date. The "2001-01-01"
                    // default remains only when none of the scenario's records passes every check
                    // below.
                    string localDate = "2001-01-01"; int localCount = 0;

                    foreach (string line in data)
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        string[] parts = line.Split('|');
                        // Fields used: 0 scenario index, 1 date, 2 difficulty, 4 score, 5 a category
                        // 0–5; lines that are short or fail to parse are skipped.
                        if (parts.Length >= 6 &&
                           int.TryParse(parts[0], out int dIndex) && item.i == dIndex &&
                           int.TryParse(parts[2], out int lDifficulty) &&
                           int.TryParse(parts[4], out int lScore))
                        {
                            // A category outside "0"–"5" still updates localDate and localCount
                            // but adds to none of the six lists.
                            switch (parts[5])
                            {
                                case "0": localDates0.Add(parts[1]); localDifficulty0.Add(lDifficulty); localScore0.Add(lScore); break;
                                case "1": localDates1.Add(parts[1]); localDifficulty1.Add(lDifficulty); localScore1.Add(lScore); break;
                                case "2": localDates2.Add(parts[1]); localDifficulty2.Add(lDifficulty); localScore2.Add(lScore); break;
                                case "3": localDates3.Add(parts[1]); localDifficulty3.Add(lDifficulty); localScore3.Add(lScore); break;
                                case "4": localDates4.Add(parts[1]); localDifficulty4.Add(lDifficulty); localScore4.Add(lScore); break;
                                case "5": localDates5.Add(parts[1]); localDifficulty5.Add(lDifficulty); localScore5.Add(lScore); break;
                            }
                            localDate = parts[1];
                            localCount++;
                        }
                    }

                    // Six reports are always created, one per category 0–5, even when a category
                    // has no records.
                    List<Report> reportSet = new List<Report>
                            {
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 0, localDates0, localDifficulty0, localScore0),
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 1, localDates1, localDifficulty1, localScore1),
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 2, localDates2, localDifficulty2, localScore2),
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 3, localDates3, localDifficulty3, localScore3),
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 4, localDates4, localDifficulty4, localScore4),
                                new Report(((TherapyScenarios)item.i).ToString(), "Therapy", 5, localDates5, localDifficulty5, localScore5),
                            };
                    reportObjectsList.Add(reportSet); reportDatesList.Add(localDate); reportSortValues.Add(localCount);
                }
            }

            // Scenario positions are sorted by record count, highest first. OrderByDescending
            // keeps equal counts in their original order, so counts [4, 9, 4] give the order [1,
            // 0, 2].
            int[] sortOrder = reportSortValues.Select((value, index) => new { value, index })
                                    .OrderByDescending(x => x.value)
                                    .Select(x => x.index).ToArray();

            var sortedReportsArray = sortOrder.Select(i => reportObjectsList[i]).ToArray();
            var sortedDatesArray = sortOrder.Select(i => reportDatesList[i]).ToArray();

            for (int i = 0; i < sortedReportsArray.Length; i++)
            {
                // Uses the same three-per-column layout as the assessment list.
                if (i % 3 == 0) { _columnCounter++; _column.Add(Instantiate(_reportColumn, _verticalReportsLayout.transform)); }
                if (_columnCounter >= 0 && _columnCounter < _column.Count)
                {
                    GameObject reportGO = Instantiate(_report, _column[_columnCounter].transform);
                    reportGO.GetComponent<ReportButton>().SetData(sortedReportsArray[i], sortedDatesArray[i]);
                }
            }
            if (_verticalReportsLayout != null) { LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalReportsLayout.GetComponent<RectTransform>()); }
        }
    }
}
