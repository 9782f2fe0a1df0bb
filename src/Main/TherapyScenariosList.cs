/*
 * Builds the grid of therapy scenario buttons, four per column, from the implemented scenarios
 * sorted by localized name, and keeps the buttons in _scenarioButtonsList so their clickability
 * can be recomputed. Start builds the grid, writes PadBimanual and ElbowFlexionExtension into
 * LocationPointer.dataToMatlab, and applies clickability for that mode. BMButtonController calls
 * SetButtonsActive after a device-mode change, and a scenario button calls ScenarioSettingsPick to
 * open the settings popup. CallSearch rebuilds the grid with only the scenarios whose localized
 * name contains the search text.
 */
using Control;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class TherapyScenariosList : MonoBehaviour
    {
        [SerializeField]
        private GameObject therapyScenario, therapyScenarioColumn;
        [SerializeField]
        private GameObject verticalTsLayout;
        [SerializeField]
        private GameObject settingsPickerPopUp;

        [SerializeField]
        private TMP_InputField searchField;
        private List<GameObject> _column;

        //List of all buttons in the panel, is saved in order to change its selectables depending on the number of devices
        List<TherapyScenarioButton> _scenarioButtonsList = new List<TherapyScenarioButton>();
        private int _columnCounter = -1;

        // Start is called before the first frame update
        void Start()
        {
            GetTpList();
            SetDeviceMode();
            SetJointType();
        }

        private void GetTpList()
        {
            _column = new List<GameObject>();
            _columnCounter = -1;
            _scenarioButtonsList = new List<TherapyScenarioButton>();

            List<TherapyScenarios> scenarios = Control.ScenarioInformation.GetImplementedScenarios();
            // The sort is ordinal and ignores case on the localized names, so the order follows
            // the active language.
            scenarios.Sort((a, b) => string.Compare(Control.ScenarioInformation.GetLocalizedScenarioName(a), Control.ScenarioInformation.GetLocalizedScenarioName(b), StringComparison.OrdinalIgnoreCase));

            for (int i = 0; i < scenarios.Count; i++)
            {

                // Four buttons per column: for example, ten scenarios give columns of 4, 4 and 2.
                if (i % 4 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(therapyScenarioColumn, verticalTsLayout.transform));
                }
                var scenarioButton = Instantiate(therapyScenario, _column[_columnCounter].transform).GetComponent<TherapyScenarioButton>();
                scenarioButton.SetValues(scenarios[i], this);

                _scenarioButtonsList.Add(scenarioButton);
            }
        }

        private void SetDeviceMode()
        {
            // Overwrites any device mode that BMButtonController.Start has written; which value
            // remains depends on which Start runs last.
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadBimanual;
            SetButtonsActive();
        }

        private void SetJointType()
        {
            const JointType jointType = JointType.ElbowFlexionExtension;
            //make sure jointType actually exsist
            if (!Enum.IsDefined(typeof(JointType), jointType))
            {
                Debug.LogError(string.Format("jointType {0} is not defined.", jointType));
            }
            else
            {
                //make sure jointType is not none
                if (jointType == JointType.None)
                {
                    Debug.LogError("jointType is NONE.");
                }
            }

            // The checks above only log; the joint is assigned in every case.
            LocationPointer.dataToMatlab.jointOfInterest = jointType;
        }
        public void ScenarioSettingsPick(TherapyScenarios scenario, SessionResult lastSession)
        {
            // The popup prefab must carry GameSettingsPicker on its third child (index 2);
            // lastSession is null when no patient is selected.
            GameSettingsPicker gsp = Instantiate(settingsPickerPopUp, gameObject.transform).transform.GetChild(2).GetComponent<GameSettingsPicker>();
            gsp.Initialize(scenario, lastSession);
        }

        public void SetButtonsActive()
        {
            // Holds only the buttons from the latest build or search, so buttons removed from view
            // are not updated.
            foreach (TherapyScenarioButton buttons in _scenarioButtonsList)
            {
                buttons.SetClickable(LocationPointer.dataToMatlab.deviceMode);
            }
        }

        public void CallSearch()
        {
            foreach (Transform child in verticalTsLayout.transform)
            {
                Destroy(child.gameObject);
            }

            _column = new List<GameObject>();
            _columnCounter = -1;
            int i = 0;

            // Replaced so that later SetButtonsActive calls reach only the buttons this search
            // creates.
            _scenarioButtonsList = new List<TherapyScenarioButton>();

            List<TherapyScenarios> scenarios = Control.ScenarioInformation.GetImplementedScenarios(); 
            scenarios.Sort((a, b) => string.Compare(Control.ScenarioInformation.GetLocalizedScenarioName(a), Control.ScenarioInformation.GetLocalizedScenarioName(b), StringComparison.OrdinalIgnoreCase));
            // An empty search text matches every scenario, because IndexOf returns 0 for an empty
            // string.
            string searchText = searchField.text; 

            for (int idx = 0; idx < scenarios.Count; idx++)
            {
                TherapyScenarios currentScenarioEnum = scenarios[idx];
                string localizedName = Control.ScenarioInformation.GetLocalizedScenarioName(currentScenarioEnum);
                Debug.Log("Searching '" + searchText + "' in '" + localizedName + "'");
                if (localizedName.IndexOf(searchText, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // i counts matches only, so columns fill four at a time no matter how many
                    // scenarios are filtered out.
                    if (i % 4f == 0)
                    {
                        _columnCounter++; 
                        _column.Add(Instantiate(therapyScenarioColumn, verticalTsLayout.transform));
                    }
                    
                    var scenarioButton = Instantiate(therapyScenario, _column[_columnCounter].transform).GetComponent<TherapyScenarioButton>();
                    scenarioButton.SetValues(currentScenarioEnum, this);
                    
                    // Applied to each button here because the new buttons did not exist when
                    // SetButtonsActive last ran.
                    scenarioButton.SetClickable(LocationPointer.dataToMatlab.deviceMode);
                    
                    _scenarioButtonsList.Add(scenarioButton);
                    i++; 
                }
            }
        }
    }
}
