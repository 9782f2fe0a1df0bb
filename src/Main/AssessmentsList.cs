using System.Collections.Generic;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main {
    /// <summary>
    /// Filters and displays assessments based on search text.
    /// </summary>
    public class AssessmentsList : MonoBehaviour {
        /// <summary>
        /// Prefab for individual assessment cards.
        /// </summary>
        [SerializeField]
        private GameObject Assessment;

        /// <summary>
        /// Prefab for assessment columns.
        /// </summary>
        [SerializeField]
        private GameObject AssessmentsColumn;

        /// <summary>
        /// Layout group containing assessment columns.
        /// </summary>
        [SerializeField]
        private GameObject verticalAsLayout;

        /// <summary>
        /// Search input field.
        /// </summary>
        [SerializeField]
        private TMP_InputField searchField;
        /// <summary>
        /// -1 means no column exists yet; the first item raises it to 0.
        /// </summary>
        private int _columnCounter = -1;

        /// <summary>
        /// List of instantiated column GameObjects.
        /// </summary>
        private List<GameObject> _column;

        private void Start() {
            LoadAssessments();
        }

        /// <summary>
        /// Loads all assessments, displays them, and adds a listener for the search field.
        /// </summary>
        private void LoadAssessments() {
            // Shows the full list first, then applies any search text already in the field.
            DisplayAssessments(AssessmentInformation.GetAssessments());
            if (searchField != null) {
                // Clears earlier listeners so a repeated load does not filter more than once per
                // keystroke.
                searchField.onValueChanged.RemoveAllListeners();
                searchField.onValueChanged.AddListener((text) => {
                    FilterAssessments();
                });
                if (!string.IsNullOrEmpty(searchField.text)) {
                    FilterAssessments();
                }
            }
            else {
                Debug.LogWarning("AssessmentsList: Search Input Field (TMP_InputField) is not assigned in the Inspector!");
            }
        }

        /// <summary>
        /// Filters the assessments based on the search text and displays the results.
        /// </summary>
        public void FilterAssessments() {
            List<Assessments> assessments = AssessmentInformation.GetAssessments();
            if (assessments == null || searchField == null) {
                Debug.LogWarning("AssessmentsList: Cannot perform search. Data or searchField is null.");
                return;
            }
            // Lowercased and trimmed; an empty search matches every non-blank name because
            // Contains("") is true.
            string searchText = searchField.text.ToLower().Trim();
            List<Assessments> showList = new List<Assessments>();
            foreach (var assessment in assessments) {
                string name = AssessmentInformation.GetLocalizedAssessmentName(assessment); 
                // Assessments whose localized name is blank never show while filtering, even with
                // an empty search.
                if (!string.IsNullOrWhiteSpace(name) && name.ToLower().Contains(searchText)) {
                    showList.Add(assessment);
                }
            }
            DisplayAssessments(showList);
        }

        /// <summary>
        /// Displays the given list of assessments in the UI.
        /// </summary>
        /// <param name="assessmentsToShow">List of assessments to display.</param>
        private void DisplayAssessments(List<Assessments> assessmentsToShow) {
            if (verticalAsLayout != null) {
                foreach (Transform child in verticalAsLayout.transform) {
                    // Destroy is deferred to the end of the frame, so old columns still sit under
                    // the layout while new ones are added.
                    Destroy(child.gameObject);
                }
            }
            _column = new List<GameObject>();
            _columnCounter = -1;

            for (int i = 0; i < assessmentsToShow.Count; i++) {
                // Two cards per column: items 0 and 1 go in column 0, items 2 and 3 in column 1,
                // and so on.
                if (i % 2 == 0) {
                    _columnCounter++;
                    if (AssessmentsColumn != null && verticalAsLayout != null) {
                        _column.Add(Instantiate(AssessmentsColumn, verticalAsLayout.transform));
                    }
                    else {
                        Debug.LogError("AssessmentsList: 'AssessmentsColumn' or 'verticalAsLayout' is not assigned in the Inspector. Cannot create UI columns.");
                        // Stops the build at once; cards already placed remain and the scroll
                        // reset below is skipped.
                        return;
                    }
                }
                if (_columnCounter < 0 || _columnCounter >= _column.Count || _column[_columnCounter] == null) {
                    Debug.LogError($"AssessmentsList: Invalid column index ({_columnCounter}) or column is null when trying to instantiate card for item at index {i}.");
                    continue;
                }

                AssessmentSetupData currentAssessmentData = null;

                try {
                    // Create AssessmentSetupData
                    currentAssessmentData = new AssessmentSetupData(assessmentsToShow[i]);

                    if (Assessment != null && _column[_columnCounter] != null) {
                        GameObject assessment = Instantiate(Assessment, _column[_columnCounter].transform);

                        AssessmentButton assessmentButtonComp = assessment.GetComponent<AssessmentButton>();
                        if (assessmentButtonComp != null) {
                            assessmentButtonComp.SetData(currentAssessmentData);
                        }
                        else {
                            Debug.LogError($"AssessmentsList: 'Assessment' prefab is missing the 'AssessmentButton' component! Cannot set data for card at index {i}.");
                        }
                        // Scene name is captured per card so each listener opens its own scene and
                        // not the last one in the loop.
                        string scenName = AssessmentInformation.GetScene(currentAssessmentData.assessment); 
                        assessment.GetComponent<Button>().onClick.AddListener(() => OpenScene(scenName)); 
                    }
                    else {
                        Debug.LogError("AssessmentsList: 'Assessment' prefab or current column is null. Cannot instantiate card.");
                    }
                }
                catch (System.Exception e) {
                    Debug.LogError($"AssessmentsList: Error processing or instantiating assessment card at index {i} for data \"{assessmentsToShow[i]}\". Exception: {e.Message}");
                    // Drops a column only when its first card failed and left it empty, so the
                    // next item starts a fresh column at the same index.
                    if (_column.Count > 0 && _columnCounter >= 0 && _columnCounter < _column.Count && _column[_columnCounter].transform.childCount == 0 && i % 2 == 0) {
                        // If this was the first item in a new column and it failed, destroy the column too
                        Destroy(_column[_columnCounter]);
                        _column.RemoveAt(_columnCounter);
                        _columnCounter--;
                    }
                }
            }
            // Scroll to top after UI rebuild
            if (verticalAsLayout != null) {
                ScrollRect scrollRect = verticalAsLayout.GetComponentInParent<ScrollRect>();
                if (scrollRect != null) {
                    // Force Unity to update the canvas so the normalized position applies correctly
                    Canvas.ForceUpdateCanvases();
                    scrollRect.verticalNormalizedPosition = 1f;
                }
            }
        }

        /// <summary>
        /// Loads the specified scene.
        /// </summary>
        /// <param name="SceneName">Name of the scene to load.</param>
        private void OpenScene(string SceneName) { 
            // Turns off the menu camera before loading the additive scene over the menu.
            Control.LocationPointer.menuController.EnableCamera(false);
            SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
        }
    }
}
