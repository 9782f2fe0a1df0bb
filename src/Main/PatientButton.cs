/*
 * One entry in a patient list: SetData fills the labels from a Patient and keeps a reference to
 * it, and SelectPatient makes that patient the shared current one. The birth date is shown as day,
 * localized month, year, with month names read from the GalterioLanguagesTable string table, and
 * the initial label shows the first letter of the name. Selecting resets
 * dataToMatlab.initializationStatus to 0 before handing the patient to
 * CurrentPatient.SelectPatient.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Control;

namespace Main
{
    public class PatientButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameSurname;
        [SerializeField] private TextMeshProUGUI dateOfBirth;
        [SerializeField] private TextMeshProUGUI anagram;
        private Patient _currentPatient;

        public void SetData(Patient patient)
        {
            // Fetched once per call; each month case below reads one entry from this table by its
            // Month_ key.
            StringTable stringTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            this.nameSurname.text = patient.name + ' ' + patient.surname;
            // Same year-month-day split as in CurrentPatient; fewer than three dash-separated
            // parts makes the indexing throw.
            String[] dateOfBirthArray = patient.date.Split('-');
            switch (dateOfBirthArray[1])
            {
                case "01":
                    // The localized month name is padded with a space on each side, so the
                    // concatenation below reads as "07", the name, then "1980".
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Jan").GetLocalizedString() + ' ';
                    break;
                case "02":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Feb").GetLocalizedString() + ' ';
                    break;
                case "03":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Mar").GetLocalizedString() + ' ';
                    break;
                case "04":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Apr").GetLocalizedString() + ' ';
                    break;
                case "05":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_May").GetLocalizedString() + ' ';
                    break;
                case "06":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Jun").GetLocalizedString() + ' ';
                    break;
                case "07":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Jul").GetLocalizedString() + ' ';
                    break;
                case "08":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Aug").GetLocalizedString() + ' ';
                    break;
                case "09":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Sep").GetLocalizedString() + ' ';
                    break;
                case "10":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Oct").GetLocalizedString() + ' ';
                    break;
                case "11":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Nov").GetLocalizedString() + ' ';
                    break;
                case "12":
                    dateOfBirthArray[1] = ' ' + stringTable.GetEntry("Month_Dec").GetLocalizedString() + ' ';
                    break;
                default:
                    dateOfBirthArray[1] = dateOfBirthArray[1];
                    break;
            }
            // Day first, then month, then year; an unrecognised month stays numeric with no spaces
            // around it.
            this.dateOfBirth.text = dateOfBirthArray[2] + dateOfBirthArray[1] + dateOfBirthArray[0];
            // Substring(0, 1) needs a non-empty name; an empty name throws
            // ArgumentOutOfRangeException.
            this.anagram.text = patient.name.Substring(0, 1);
            // Kept so that SelectPatient hands over the exact Patient this button displays.
            this._currentPatient = patient;
        }

        public void SelectPatient()
        {
            // Reset before switching patients, so InitializationStatusText and MainCards treat the
            // system as not fully initialized until the status reaches 2.0 again.
            LocationPointer.dataToMatlab.initializationStatus = 0.0f;
            LocationPointer.currentPatient.SelectPatient(this._currentPatient);
        }
    }
}
