/*
 * Form that creates a new patient record. CallAddPatient checks the required fields and the 50–250
 * height range, disables the add button, shows a progress text, and sends a Patient with id "-1"
 * together with DBManager.institutionID through connectionTimeoutHandler.CreatePatient.
 * ResultHandlerCreatePatient re-enables the button and either returns to the Patients menu when
 * the result is "0" or shows the returned text as feedback.
 */
using System;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Main
{
    public class NewPatient : MonoBehaviour
    {
        public TMP_InputField nameField;
        public TMP_InputField surnameField;
        public DateDropdown dateField;
        public TMP_Dropdown genderDropdown;
        public TMP_InputField heightField;
        public TMP_Dropdown injuryDropdown;
        public TMP_Dropdown armDropdown;
        public TMP_InputField notesField;
        public Button addPatientButton;

        [SerializeField] private TextMeshProUGUI feedback;

        [SerializeField] private LocalizedString fillFieldsError;
        [SerializeField] private LocalizedString heightError;
        [SerializeField] private LocalizedString createPatientText;

        public void CallAddPatient()
        {
            if (string.IsNullOrEmpty(nameField.text) || string.IsNullOrEmpty(surnameField.text) || string.IsNullOrEmpty(heightField.text))
            {
                feedback.text = fillFieldsError.GetLocalizedString();
                return;
            }
            int h = 0;
            // A non-numeric height leaves h at 0, so it fails the range check like an out-of-range
            // value: "170" passes, while "49" and "251" fail.
            Int32.TryParse(heightField.text, out h);
            if (h < 50 || h > 250)
            {
                feedback.text = heightError.GetLocalizedString();
                return;
            }
            // Disabled before sending so the form cannot be submitted again until
            // ResultHandlerCreatePatient re-enables it.
            addPatientButton.interactable = false;
            feedback.text = createPatientText.GetLocalizedString();
            // A fixed id of "-1" is sent instead of an existing id; the other values are gathered
            // the same way as in EditPatient.
            Patient newPatient = new Patient("-1", nameField.text, surnameField.text, dateField.GetSelectedDateTime().ToString("yyyy-MM-dd"), genderDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), heightField.text, injuryDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), armDropdown.GetComponent<LocalizeCustomDropdown>().DefaultLocaleOfSelected(), notesField.text);
            LocationPointer.connectionTimeoutHandler.CreatePatient(newPatient, DBManager.institutionID, ResultHandlerCreatePatient);
        }

        void ResultHandlerCreatePatient(string resultText)
        {
            addPatientButton.interactable = true;
            if (resultText == "0")
            {
                LocationPointer.menuController.ButtonNextMenu(MenusList.Patients);
                return;
            }
            // Unlike EditPatient, a failure result is shown to the user as-is instead of only
            // being logged.
            feedback.text = resultText;
        }
    }
}
