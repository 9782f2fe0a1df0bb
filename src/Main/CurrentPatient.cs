/*
 * Holds the patient chosen in the UI as plain strings that other screens read through
 * LocationPointer.currentPatient, which Awake registers. SelectPatient copies a Patient's fields
 * and builds a display form of the birth date, while ClearPatient blanks the fields. Both first
 * call PatientSessionManager.InvalidateCache, before any field changes. The fields are
 * NonSerialized, so they are filled only by these two calls at run time.
 */
using UnityEngine;
using System;
using Control;

namespace Main
{
    public class CurrentPatient : MonoBehaviour
    {
        [NonSerialized] public string id;
        [NonSerialized] public string nameSurname;
        [NonSerialized] public string dateOfBirthRaw;
        [NonSerialized] public string dateOfBirth;
        [NonSerialized] public string gender;
        [NonSerialized] public string height;
        [NonSerialized] public string injury;
        [NonSerialized] public string arm;
        [NonSerialized] public string notes;

        void Awake()
        {
            // Registers this component as the shared instance; if several exist, the last one to
            // wake replaces the earlier ones.
            LocationPointer.currentPatient = this;
        }

        public void SelectPatient(Patient currentPatient)
        {
            PatientSessionManager.InvalidateCache();
            id = currentPatient.id;
            // Joined with a single space; EditPatient later splits on spaces and takes the last
            // word as the surname.
            nameSurname = currentPatient.name + ' ' + currentPatient.surname;
            // Kept unformatted because EditPatient parses this value back into a DateTime with
            // DateTime.Parse.
            dateOfBirthRaw = currentPatient.date;
            // Expects a year-month-day string such as "1980-03-07"; the split must yield at least
            // three parts or the indexing below throws.
            String[] dateOfBirthArray = currentPatient.date.Split('-');
            switch (dateOfBirthArray[1])
            {
                case "01":
                    dateOfBirthArray[1] = " Jan ";
                    break;
                case "02":
                    dateOfBirthArray[1] = " Feb ";
                    break;
                case "03":
                    dateOfBirthArray[1] = " Mar ";
                    break;
                case "04":
                    dateOfBirthArray[1] = " Apr ";
                    break;
                case "05":
                    dateOfBirthArray[1] = " May ";
                    break;
                case "06":
                    dateOfBirthArray[1] = " Jun ";
                    break;
                case "07":
                    dateOfBirthArray[1] = " Jul ";
                    break;
                case "08":
                    dateOfBirthArray[1] = " Aug ";
                    break;
                case "09":
                    dateOfBirthArray[1] = " Sep ";
                    break;
                case "10":
                    dateOfBirthArray[1] = " Oct ";
                    break;
                case "11":
                    dateOfBirthArray[1] = " Nov ";
                    break;
                case "12":
                    dateOfBirthArray[1] = " Dec ";
                    break;
                default:
                    dateOfBirthArray[1] = dateOfBirthArray[1];
                    break;
            }
            // Reorders to day, month, year: "1980-03-07" becomes "07 Mar 1980". A month outside
            // 01–12 stays numeric with no spaces, so "1980-13-07" gives "07131980".
            dateOfBirth = dateOfBirthArray[2] + dateOfBirthArray[1] + dateOfBirthArray[0];
            gender = currentPatient.gender;
            height = currentPatient.height;
            injury = currentPatient.injury;
            arm = currentPatient.arm;
            notes = currentPatient.notes;
        }

        public void ClearPatient()
        {
            PatientSessionManager.InvalidateCache();
            id = "";
            nameSurname = "";
            dateOfBirthRaw = "";
            dateOfBirth = "";
            gender = "";
            height = "";
            injury = "";
            // Arm resets to "Both" rather than empty, which EditPatient maps to armDropdown index
            // 2.
            arm = "Both";
            notes = "";
        }
    }
}
