using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main {
    /// <summary>
    /// Represents a UI button for an assessment, displaying its details and allowing initiation.
    /// </summary>
    public class AssessmentButton : MonoBehaviour {
        /// <summary>
        /// Text component for the assessment's name.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI tName;

        /// <summary>
        /// Text component for the GalteRio mode and joint info.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI galterioMode;

        /// <summary>
        /// RawImage component for the GalteRio mode icon.
        /// </summary>
        [SerializeField]
        private RawImage galterioModeIcon;

        /// <summary>
        /// Button to open assessment info popup.
        /// </summary>
        [SerializeField]
        private Button infoButton;

        /// <summary>
        /// Prefab for the info popup.
        /// </summary>
        [SerializeField]
        private GameObject infoPopupPrefab;

        /// <summary>
        /// Set by SetData; null until then, so the info popup and StartAssessment need SetData to
        /// run first.
        /// </summary>
        private AssessmentSetupData _assessmentData;

        /// <summary>
        /// The listener is added in Awake and removed in OnDestroy, so each instance registers it
        /// once.
        /// </summary>
        private void Awake() {
            if (infoButton != null) {
                // Add listener for info button
                infoButton.onClick.AddListener(HandleInfoClick);
            }
        }

        private void HandleInfoClick() {
            if (infoPopupPrefab != null) {
                // Find the root canvas to parent the popup correctly
                Transform canvasTransform = GetComponentInParent<Canvas>().rootCanvas.transform;
                GameObject popupInstance = Instantiate(infoPopupPrefab, canvasTransform);
                AssessmentInfoPopup popupComponent = popupInstance.GetComponent<AssessmentInfoPopup>();

                if (popupComponent != null) {
                    popupComponent.Setup(_assessmentData);
                }
            }
        }

        /// <summary>
        /// Sets the assessment data and updates the UI.
        /// </summary>
        public void SetData(AssessmentSetupData assessmentData) {
            tName.text = Control.AssessmentInformation.GetLocalizedAssessmentName(assessmentData.assessment);
            galterioMode.text = Control.AssessmentInformation.GetLocalizedGalterioModeText(assessmentData.galterioMode);

            galterioModeIcon.texture = Control.LocationPointer.assessmentInformation.GetAssessmentIcon(assessmentData.assessment);

            _assessmentData = assessmentData;
        }

        /// <summary>
        /// Applies the assessment's device mode and joint of interest.
        /// </summary>
        public void StartAssessment() {
            Debug.LogWarning("Correctly implement StartAssessment.");
            // Writes the assessment's device mode and joint into the shared global data read by
            // other parts.
            Control.LocationPointer.dataToMatlab.deviceMode = _assessmentData.settings.deviceModeValue;
            Control.LocationPointer.dataToMatlab.jointOfInterest = _assessmentData.settings.jointTypeValue;

            Debug.LogError("Implement a different system for loading assessments");
        }

        /// <summary>
        /// Loads the reaching scene without passing assessment data.
        /// </summary>
        public void StartReaching() {
            // Additive load keeps the menu scene loaded under the reaching scene.
            SceneManager.LoadSceneAsync(SceneNames.Reaching, LoadSceneMode.Additive);
        }

        private void OnDestroy() {
            if (infoButton != null) {
                infoButton.onClick.RemoveListener(HandleInfoClick);
            }
        }
    }
}
