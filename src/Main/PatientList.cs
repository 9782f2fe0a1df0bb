/*
 * Shows the institution's patients as buttons, three per column. Start waits half a second, then
 * asks the connection timeout handler for the patient list; the callback keeps the list and builds
 * the grid. CallSearch destroys the grid and rebuilds it from the kept list, keeping only patients
 * whose name or surname contains the search text, ignoring case. Both builders reset the column
 * list and counter, so each rebuild starts from an empty first column.
 */
using System.Collections.Generic;
using UnityEngine;
using Control;
using System.Data.SqlClient;
using TMPro;

namespace Main
{
    public class PatientList : MonoBehaviour
    {
        [SerializeField] GameObject patient;
        [SerializeField] GameObject patientColumn;
        [SerializeField] GameObject _noPatientsText;
        [SerializeField] GameObject verticalPatientsLayout;
        [SerializeField] TMP_InputField searchField;
        [SerializeField] GameObject loading;

        /// <summary>
        /// Index into _column of the column being filled; starting at -1 lets the first patient's
        /// new-column step move it to 0.
        /// </summary>
        int _columnCounter = -1;

        List<GameObject> _column;
        List<Patient> currentPatientList;

        private void Start()
        {
            // Invoke finds the method by its string name, so renaming FillPatients would stop this
            // call without a compile error.
            Invoke("FillPatients", 0.5f);
        }


        private void FillPatients()
        {
            _ = DBManager.clinicianID;

            LocationPointer.connectionTimeoutHandler.ListPatients(
                        DBManager.institutionID,
                        ResultHandlerListPatients,
                        "APPROVAL_KEY_PLACEHOLDER" // approval key
                    );
        }
        private void ResultHandlerListPatients(List<Patient> patientList)
        {
            loading.SetActive(false);


            // Kept so CallSearch can filter locally without another request; CallSearch reads it,
            // so it needs this callback to have run first.
            currentPatientList = patientList;

            _column = new List<GameObject>();
            _columnCounter = -1;

            for (int i = 0; i < patientList.Count; i++)
            {
                // A new column opens on every third patient; for 7 patients, indexes 0, 3 and 6
                // open columns holding 3, 3 and 1 buttons.
                if (i % 3 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(patientColumn, verticalPatientsLayout.transform));
                }

                GameObject newPatient = Instantiate(patient, _column[_columnCounter].transform);
                newPatient.GetComponent<PatientButton>().SetData(patientList[i]);
            }

            _noPatientsText.SetActive(patientList.Count <= 0);
        }

        public void CallSearch()
        {
            // Unity's Destroy takes effect at the end of the frame, so the children can be walked
            // safely while destroying them.
            foreach (Transform item in verticalPatientsLayout.transform)
            {
                GameObject.Destroy(item.gameObject);
            }


            _column = new List<GameObject>();
            _columnCounter = -1;
            // Counts matches only, so columns are grouped by matched patients rather than by
            // positions in the full list.
            int i = 0;

            for (int j = 0; j < currentPatientList.Count; j++)
            {
                // case insensitive compare
                if (currentPatientList[j].name.IndexOf(searchField.text, System.StringComparison.OrdinalIgnoreCase) >= 0
                    || currentPatientList[j].surname.IndexOf(searchField.text, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (i % 3 == 0)
                    {
                        _columnCounter++;
                        _column.Add(Instantiate(patientColumn, verticalPatientsLayout.transform));
                    }

                    GameObject newPatient = Instantiate(patient, _column[_columnCounter].transform);
                    newPatient.GetComponent<PatientButton>().SetData(currentPatientList[j]);
                    i++;
                }
            }

            // This depends on the full list's size, not on how many patients matched the search.
            _noPatientsText.SetActive(currentPatientList.Count <= 0);

        }
    }
}
