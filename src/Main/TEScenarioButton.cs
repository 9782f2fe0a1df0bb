/*
 * One entry in the scenario picker. It shows a scenario's localized name, category and icon, and
 * on click asks its TEScenarioList to add that scenario. Its Button is enabled or disabled per
 * device mode. SetValues must run before SetClickable, because clickability is decided from the
 * stored scenario.
 */
using Control;
using Games;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace Main
{
    public class TEScenarioButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI categoryText;
        [SerializeField] private RawImage gameImage;

        private TherapyScenarios scenario;
        private TEScenarioList parentScript;

        public void SetValues(TherapyScenarios scenario, TEScenarioList parentScript)
        {
            this.scenario = scenario;
            nameText.text = ScenarioInformation.GetLocalizedScenarioName(scenario);
            categoryText.text = GetLocalizedCategoryText(scenario);
            gameImage.texture = LocationPointer.scenarioInformation.GetScenarioIcon(scenario);
            this.parentScript = parentScript;
        }

        // click on the button with the name of a TS
        public void ClickButton()
        {
            // Checked again on click, so a scenario that is not implemented is never added, even
            // if its button stayed enabled.
            if (ScenarioInformation.IsImplemented(scenario))
            {
                parentScript.StartScenario(scenario);
            }
        }

        /// <summary>
        /// A scenario that is not implemented is always disabled. In JointMode only scenarios
        /// compatible with it stay enabled, Coloring needs VerticalBimanual, and everything else is
        /// enabled. For example, Coloring under PadBimanual is disabled.
        /// </summary>
        public void SetClickable(DeviceMode deviceMode)
        {
            var button = GetComponent<Button>();
            // Without a Button on this object, clickability is left as it is.
            if (button == null) return;

            if (!ScenarioInformation.IsImplemented(scenario))
            {
                button.interactable = false;
                return;
            }

            bool isInteractable;

            if (deviceMode == DeviceMode.JointMode)
            {
                isInteractable = ScenarioInformation.Is1DGameCompatibleWithJointMode(scenario);
            }
            else if (scenario == TherapyScenarios.Coloring)
            {
                isInteractable = (deviceMode == DeviceMode.VerticalBimanual);
            }
            else
            {
                isInteractable = true;
            }
            button.interactable = isInteractable;
        }

        /// <summary>
        /// Looks up the scenario's category key in the string table. If the table or the entry is
        /// missing, it logs an error and shows the raw key instead.
        /// </summary>
        private string GetLocalizedCategoryText(TherapyScenarios scenario)
        {
            var galterioLanguagesTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            var categoryKey = ScenarioInformation.GetCategoryKey(scenario);

            if (galterioLanguagesTable != null)
            {
                var entry = galterioLanguagesTable.GetEntry(categoryKey);
                if (entry != null)
                {
                    return entry.GetLocalizedString();
                }
                else
                {
                    Debug.LogError($"Localization entry for category key '{categoryKey}' not found in GalterioLanguagesTable (TEScenarioButton).");
                    return categoryKey;
                }
            }
            else
            {
                Debug.LogError($"String table 'GalterioLanguagesTable' was null (TEScenarioButton).");
                return categoryKey;
            }
        }

    }
}
