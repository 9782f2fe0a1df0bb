/*
 * Edit form for the patient held in LocationPointer.currentPatient. Start fills the inputs from
 * that instance, splitting the stored full name and mapping the stored gender, injury and arm
 * strings to dropdown indices, while a coroutine sets the birth date after the end of the frame.
 * CallPatientEdit validates the form, builds a Patient with the same id and passes it to
 * connectionTimeoutHandler.UpdatePatient. CallPatientDelete shows a confirmation popup whose
 * callback requests deletion of that id. Both result handlers treat the string "0" as success and
 * return to the Patients menu; any other result is only logged.
 */
using System;
using System.Collections;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using System.Linq;

namespace Main
{
    public class EditPatient : MonoBehaviour
    {
        public TMP_InputField nameField;
        public TMP_InputField surnameField;
        public DateDropdown dateField;
        public TMP_Dropdown genderDropdown;
        public TMP_InputField heightField;
        public TMP_Dropdown injuryDropdown;
        public TMP_Dropdown armDropdown;
        public TMP_InputField notesField;

        [SerializeField] private TextMeshProUGUI feedback;
        [SerializeField] private GameObject confirmDeletePatientPopUpPrefab;

        [SerializeField] private LocalizedString fillFieldsError;
        [SerializeField] private LocalizedString heightError;

        void Start()
        {
            // The last space-separated word becomes the surname and the rest is rejoined as the
            // name, so "First Middle Last" gives name "First Middle" and surname "Last"; a single
            // word goes wholly into the name field.
            String[] name = LocationPointer.currentPatient.nameSurname.Split(' ');
            if (name.Length > 1)
            {
                surnameField.text = name[name.Length - 1];
                nameField.text = string.Join(" ", name.Take(name.Length - 1).ToArray());
            }
            else
            {
                nameField.text = LocationPointer.currentPatient.nameSurname;
                surnameField.text = "";
            }
            // The date dropdown is filled only after the end of this frame; see
            // InitializeDateDropdownAfterDelay.
            StartCoroutine(InitializeDateDropdownAfterDelay());
            // An unrecognised gender string leaves the dropdown on whatever option it already
            // shows.
            switch (LocationPointer.currentPatient.gender)
            {
                case "Male":
                    genderDropdown.value = 0;
                    break;
                case "Female":
                    genderDropdown.value = 1;
                    break;
                case "Other":
                    genderDropdown.value = 2;
                    break;
                default:
                    break;
            }
            heightField.text = LocationPointer.currentPatient.height;
            // Unlike gender and arm, any unrecognised injury string falls back to index 6, the
            // same as "Other".
            switch (LocationPointer.currentPatient.injury)
            {
                case "Cerebrovascular Accident (CVA)":
                    injuryDropdown.value = 0;
                    break;
                case "Traumatic brain injury (TBI)":
                    injuryDropdown.value = 1;
                    break;
                case "Spinal cord injury (SCI)":
                    injuryDropdown.value = 2;
                    break;
                case "Amyotrophic lateral sclerosis (ALS)":
                    injuryDropdown.value = 3;
                    break;
                case "Multiple sclerosis (MS)":
                    injuryDropdown.value = 4;
                    break;
                case "General traumatic injury":
                    injuryDropdown.value = 5;
                    break;
                case "Other":
                    injuryDropdown.value = 6;
                    break;
                default:
                    injuryDropdown.value = 6;
                    break;
            }
            switch (LocationPointer.currentPatient.arm)
            {
                case "Left":
                    armDropdown.value = 0;
                    break;
                case "Right":
                    armDropdown.value = 1;
                    break;
                case "Both":
                    armDropdown.value = 2;
                    break;
                default:
                    break;
            }
            notesField.text = LocationPointer.currentPatient.notes;
        }

        private IEnumerator InitializeDateDropdownAfterDelay()
        {
            yield return new WaitForEndOfFrame();
            // Parses the raw string kept by CurrentPatient.SelectPatient; an empty or malformed
            // value makes DateTime.Parse throw, which ends the coroutine before SetDate runs.
            DateTime date = DateTime.Parse(LocationPointer.currentPatient.dateOfBirthRaw);
            dateField.SetDate(date);
        }

        public void CallPatientEdit()
        {
            // Only name, surname and height are required; notes may be left empty.
            if (string.IsNullOrEmpty(nameField.text) || string.IsNullOrEmpty(surnameField.text) || string.IsNullOrEmpty(heightField.text))
            {
                feedback.text = fillFieldsError.GetLocalizedString();
                return;
            }
            int h = 0;
            // A non-numeric height leaves h at 0 after TryParse, so it fails the 50–250 check
            // below; "abc" and "300" both show heightError, while "170" passes.
            Int32.TryParse(heightField.text, out h);
            if (h < 50 || h > 250)
            {
                feedback.text = heightError.GetLocalizedString();
                return;
            }
            // Keeps the current patient's id so the existing record is targeted. The date is
            // written back as "yyyy-MM-dd", and each dropdown choice comes from
            // DefaultLocaleOfSelected on its LocalizeCustomDropdown component.
            Patient newPatient = new Patient(LocationPointer.currentPatient.id, nameField.text, surnameField.text, dateField.GetSelectedDateTime().ToString("yyyy-MM-dd"), genderDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), heightField.text, injuryDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), armDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), notesField.text);
            // The outcome is delivered by calling ResultHandlerUpdatePatient with a result string.
            LocationPointer.connectionTimeoutHandler.UpdatePatient(newPatient, ResultHandlerUpdatePatient);
        }

        void ResultHandlerUpdatePatient(string result)
        {
            // Only the exact string "0" counts as success; anything else is logged and the form
            // stays open without any feedback text.
            if (result == "0")
            {
                Debug.Log("Patient edited successfully!");
                LocationPointer.menuController.ButtonNextMenu(MenusList.Patients);
                return;
            }
            Debug.Log(result);
        }

        public void CallPatientDelete()
        {
            if (confirmDeletePatientPopUpPrefab != null)
            {
                // The popup is parented to this object's parent; ConfirmDeletePatient is handed to
                // it as the callback, so nothing is deleted at this point.
                DeleteConfirmationPopup popup = Instantiate(confirmDeletePatientPopUpPrefab, transform.parent).GetComponent<DeleteConfirmationPopup>();
                if (popup != null)
                {
                    popup.Initialize(ConfirmDeletePatient);
                }
                else
                {
                    Debug.LogError("ConfirmDeletePatientPopUpPrefab does not have a DeleteConfirmationPopup script attached!");
                }
            }
            else
            {
                Debug.LogError("confirmDeletePatientPopUpPrefab is not assigned in the Inspector!");
            }
        }

        public void ConfirmDeletePatient()
        {
            // Uses the id of the shared current patient, not anything read from the form fields.
            LocationPointer.connectionTimeoutHandler.DeletePatient(LocationPointer.currentPatient.id, ResultHandlerDeletePatient);
        }

        void ResultHandlerDeletePatient(string result)
        {
            // Same rule as for updates: exactly "0" returns to the Patients menu, other results
            // are only logged.
            if (result == "0")
            {
                Debug.Log("Patient deleted successfully!");
                LocationPointer.menuController.ButtonNextMenu(MenusList.Patients);
                return;
            }
            Debug.Log(result);
        }
    }
}
