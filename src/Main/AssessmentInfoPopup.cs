/*
 * Fills a popup's single text field with an assessment's localized title followed by its
 * instructions, which are read from a localized text asset whose key comes from
 * AssessmentInformation. AssessmentButton instantiates the prefab under the root canvas and then
 * calls Setup. The close and background-dimmer buttons both destroy the popup, and OnDestroy
 * removes the listeners that Awake added.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Control;

namespace Main {
    /// <summary>
    /// Popup panel showing assessment info and instructions.
    /// </summary>
    public class AssessmentInfoPopup : MonoBehaviour {
        [Header("Localization")]
        [Tooltip("The name of the Asset Table containing your .txt files")]
        private string _assetTableName = "AssessmentInstructionsTable";

        [SerializeField] private TextMeshProUGUI infoText;    //displays the assessment name and instructions

        [SerializeField] private Button closeButton;
        [SerializeField] private Button backgroundDimmerButton;

        private void Awake() {
            if (closeButton != null) {
                closeButton.onClick.AddListener(ClosePopup);
            }
            if (backgroundDimmerButton != null) {
                backgroundDimmerButton.onClick.AddListener(ClosePopup);
            }
        }

        public void Setup(AssessmentSetupData assessmentData) {
            // This string table serves only the two fallback messages; the null-conditional calls
            // let a missing table or entry fall through to the English text after ??.
            var infoTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            string title = Control.AssessmentInformation.GetLocalizedAssessmentName(assessmentData.assessment);
            string assetKey = Control.AssessmentInformation.GetAssetKey(assessmentData.assessment);


            // An empty or null asset key returns before any asset lookup, showing the title and
            // the key-not-found message.
            if (string.IsNullOrEmpty(assetKey)) {
                string key = infoTable?.GetEntry("Popup_Error_Key_Not_Found")?.GetLocalizedString();
                string keyNotFoundMessage = key ?? "Error: Assessment key not found.";
                infoText.text = $"{title}\n\n{keyNotFoundMessage}";
                return;
            }

            var loadingHandle = LocalizationSettings.AssetDatabase.GetLocalizedAssetAsync<UnityEngine.TextAsset>(
                _assetTableName,
                assetKey
            );


            // WaitForCompletion blocks until the asset is loaded, so infoText holds its final text
            // when Setup returns.
            TextAsset loadedAsset = loadingHandle.WaitForCompletion();

            if (loadedAsset != null) {
                infoText.text = $"{title}\n\n{loadedAsset.text}";
            }
            else {
                Debug.LogError($"Failed to load text asset for key: {assetKey} in table: {_assetTableName}");
                string descriptionNotFound = infoTable?.GetEntry("Popup_Description_Not_Found")?.GetLocalizedString();
                var notFound = descriptionNotFound ?? "Description not found.";
                infoText.text = $"{title}\n\n{notFound}";
            }
        }


        private void ClosePopup() {
            Destroy(gameObject);
        }

        private void OnDestroy() {
            if (closeButton != null) {
                closeButton.onClick.RemoveListener(ClosePopup);
            }
            if (backgroundDimmerButton != null) {
                backgroundDimmerButton.onClick.RemoveListener(ClosePopup);
            }
        }
    }
}
