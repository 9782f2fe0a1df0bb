/*
 * A scenario button shows one TherapyScenarios entry with its localized name, category and icon.
 * It decides whether it can be clicked for the current device mode, and on a click it asks its
 * TherapyScenariosList to open the settings picker. SetValues must run first, because it stores
 * the scenario and the parent list that are used later. A click goes through GetLastSession, which
 * fetches the patient's last session for the scenario through connectionTimeoutHandler, or passes
 * null when there is no patient; the result handler then hands that session to the parent.
 */
using Control;
using JetBrains.Annotations;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Main
{
    public class TherapyScenarioButton : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI nameText, categoryText;

        [SerializeField]
        private RawImage gameImage;
        private TherapyScenarios scenario;
        private TherapyScenariosList parentScript;

        public void SetValues(TherapyScenarios scenario, TherapyScenariosList parentScript)
        {
            this.scenario = scenario;
            nameText.text = ScenarioInformation.GetLocalizedScenarioName(scenario);
            categoryText.text = GetLocalizedCategoryText(scenario);
            gameImage.texture = LocationPointer.scenarioInformation.GetScenarioIcon(scenario);
            this.parentScript = parentScript;
        }

        public void ClickButton()
        {
            // Checks interactable again because SetClickable may have disabled the button for the
            // current device mode.
            if (GetComponent<Button>() != null && GetComponent<Button>().interactable)
            {
                GetLastSession(); // Fetches last session and then calls ResultHandlerGetLastTherapySession
            }
            else
            {
                Debug.Log($"Button for {scenario} clicked but it's not interactable or considered valid for current mode.");
            }
        }

        /// <summary>
        /// Offline, only scenarios in allowedOfflineScenarios qualify; online, only scenarios that
        /// IsScenarioGenerallyValid accepts. In both cases JointMode also requires
        /// Is1DGameCompatibleWithJointMode. Example: an offline-allowed scenario that is not
        /// joint-compatible is clickable in PadBimanual but not in JointMode.
        /// </summary>
        public void SetClickable(DeviceMode deviceMode)
        {
            Button tsButton = GetComponent<Button>();
            if (tsButton == null) return;

            bool shouldBeInteractable;

            if (DBManager.IsOfflineModeActive)
            {
                bool isAllowedOffline = false;
                foreach (TherapyScenarios allowedScenario in Control.ScenarioInformation.allowedOfflineScenarios)
                {
                    if (this.scenario == allowedScenario)
                    {
                        isAllowedOffline = true;
                        break;
                    }
                }

                if (isAllowedOffline)
                {
                    if (deviceMode == DeviceMode.JointMode)
                    {
                        shouldBeInteractable = ScenarioInformation.Is1DGameCompatibleWithJointMode(this.scenario);
                    }
                    else
                    {
                        shouldBeInteractable = true; // Otherwise, it's interactable
                    }
                }
                else
                {
                    shouldBeInteractable = false; // Not in allowed list, so not interactable
                }
            }
            else // ONLINE MODE
            {
                if (!ScenarioInformation.IsScenarioGenerallyValid(this.scenario))
                {
                    shouldBeInteractable = false;
                }
                else if (deviceMode == DeviceMode.JointMode)
                {
                    shouldBeInteractable = ScenarioInformation.Is1DGameCompatibleWithJointMode(this.scenario);
                }
                else
                {
                    shouldBeInteractable = true;
                }
            }

            tsButton.interactable = shouldBeInteractable;
        }
        
        /// <summary>
        /// Looks up the category key in the GalterioLanguagesTable string table for the current
        /// locale; if the table or the entry is missing, it logs an error and returns the raw key
        /// for display.
        /// </summary>
        private string GetLocalizedCategoryText(TherapyScenarios scenario)
        {
            StringTable table = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

            string key = ScenarioInformation.GetCategoryKey(scenario);

            if (table != null)
            {
                // Fetch the entry and get the string for the current language
                StringTableEntry entry = table.GetEntry(key);
                if (entry != null)
                {
                    return entry.GetLocalizedString();
                }
                else
                {
                    Debug.LogError($"Localization entry for category key '{key}' not found in GalterioLanguagesTable.");
                    return key; // Fallback to key if entry not found
                }
            }
            else
            {
                Debug.LogError($"String table 'GalterioLanguagesTable' was null when trying to localize category name.");
                return key; // Fallback to key if table not found
            }
        }

        /// <summary>
        /// The query is keyed by the patient id, the scenario, and the device mode, arm and joint
        /// currently held in dataToMatlab, so the last session is looked up for the current setup.
        /// </summary>
        private void GetLastSession()
        {
            if (LocationPointer.currentPatient != null && !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                string pID = LocationPointer.currentPatient.id;
                DeviceMode dMode = LocationPointer.dataToMatlab.deviceMode;
                JointType jType = LocationPointer.dataToMatlab.jointOfInterest;
                SelectedArm sArm = LocationPointer.dataToMatlab.selectedArm;
                LocationPointer.connectionTimeoutHandler.GetLastTherapySession(pID, scenario, dMode, sArm, jType, ResultHandlerGetLastTherapySession);
            }
            else
            {
                // Without a patient, the handler runs at once with null, so the settings picker
                // still opens, without a previous session.
                ResultHandlerGetLastTherapySession(null);
            }
        }

        private void ResultHandlerGetLastTherapySession(SessionResult lastSession)
        {
            parentScript.ScenarioSettingsPick(this.scenario, lastSession);
        }
    }
}
