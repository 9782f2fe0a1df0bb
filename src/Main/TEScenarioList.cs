/*
 * Builds the scenario picker. It lays out implemented scenarios as buttons, three per column, and
 * either adds the chosen one to the parent EditTherapyProgram or closes the window. CallSearch
 * rebuilds the grid with only those scenarios whose localized name contains the search text. The
 * mode given to SetCurrentDeviceMode decides which buttons are clickable, both for buttons already
 * built and for those built later.
 */
using System.Collections.Generic;
using TMPro;
using Control;
using UnityEngine;

namespace Main
{
    public class TEScenarioList : MonoBehaviour
    {
        [SerializeField] private GameObject therapyScenario;
        [SerializeField] private GameObject therapyScenarioColumn;
        [SerializeField] private GameObject verticalTsLayout;
        [SerializeField] private TMP_InputField searchField;

        /// <summary>
        /// Holds the enum's zero value until SetCurrentDeviceMode runs. EditTherapyProgram calls it
        /// right after instantiating the picker, before Start builds the buttons.
        /// </summary>
        private DeviceMode currentDeviceMode;
        /// <summary>
        /// Index of the column that receives new buttons; -1 means no column exists yet.
        /// </summary>
        private int _columnCounter = -1;
        private List<GameObject> _column;
        private List<TEScenarioButton> _scenarioButtonsList;

        // Start is called before the first frame update
        void Start()
        {
            GetTpList();
        }

        public void SetCurrentDeviceMode(DeviceMode mode)
        {
            currentDeviceMode = mode;
            // Before Start has run the list is null, and the stored mode is applied when the
            // buttons are built.
            if (_scenarioButtonsList != null && _scenarioButtonsList.Count > 0)
            {
                foreach (var button in _scenarioButtonsList)
                {
                    button.SetClickable(currentDeviceMode);
                }
            }
        }

        private void GetTpList()
        {
            _column = new List<GameObject>();
            _columnCounter = -1;
            _scenarioButtonsList = new List<TEScenarioButton>();

            var implementedScenarios = ScenarioInformation.GetImplementedScenarios();

            for (int i = 0; i < implementedScenarios.Count; i++)
            {
                // A new column starts at every third button, so 7 scenarios give three columns
                // holding 3, 3 and 1.
                if (i % 3 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(therapyScenarioColumn, verticalTsLayout.transform));
                }

                TEScenarioButton newScenarioButton = Instantiate(therapyScenario, _column[_columnCounter].transform).GetComponent<TEScenarioButton>();
                newScenarioButton.SetValues(implementedScenarios[i], this);
                newScenarioButton.SetClickable(currentDeviceMode); 
                _scenarioButtonsList.Add(newScenarioButton);
            }
        }

        public void StartScenario(TherapyScenarios scenario)
        {
            // The picker is instantiated inside the editor's hierarchy, so the parent lookup finds
            // the EditTherapyProgram that opened it.
            gameObject.GetComponentInParent<EditTherapyProgram>().AddGame(scenario);
            // close the window
            Destroy(transform.parent.gameObject);
        }

        public void ButtonCloseAdding()
        {
            // close the window
            Destroy(transform.parent.gameObject);
        }

        /// <summary>
        /// Rebuilds the grid from scratch for the search text. The match is a case-insensitive
        /// ordinal substring test, so an empty search shows every implemented scenario.
        /// </summary>
        public void CallSearch()
        {

            foreach (Transform child in verticalTsLayout.transform)
            {
                Destroy(child.gameObject);
            }
            _column = new List<GameObject>();
            _columnCounter = -1;
            int itemCounter = 0;
            _scenarioButtonsList = new List<TEScenarioButton>();

            var implementedScenarios = ScenarioInformation.GetImplementedScenarios();
            var searchQuery = searchField.text;

            foreach (var scenario in implementedScenarios)
            {
                var localizedName = ScenarioInformation.GetLocalizedScenarioName(scenario);

                if (localizedName.IndexOf(searchQuery, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Columns are counted by matches, not by position in the full list, so results
                    // fill three per column without gaps.
                    if (itemCounter % 3 == 0)
                    {
                        _columnCounter++;
                        _column.Add(Instantiate(therapyScenarioColumn, verticalTsLayout.transform));
                    }

                    TEScenarioButton newScenarioButton = Instantiate(therapyScenario, _column[_columnCounter].transform).GetComponent<TEScenarioButton>();

                    newScenarioButton.SetValues(scenario, this);
                    newScenarioButton.SetClickable(currentDeviceMode);
                    _scenarioButtonsList.Add(newScenarioButton);
                    itemCounter++;
                }
            }
        }
    }
}
