/*
 * Registers a new clinician from a form. CallRegister requires the name, surname, username and
 * password fields, and the repeat field plus matching passwords when that field is assigned, then
 * shows the loading indicator and sends a Clinician with the institution ID to the connection
 * timeout handler. The reply reaches ResultHandlerCreateClinician; EndLoading is also passed to
 * the handler as a second callback. A reply of "0" goes back to the previous menu, and other
 * replies are matched against server message text to pick a localized error. Pressing Return
 * submits the form.
 */
using UnityEngine.UI;
using UnityEngine;
using Control;
using TMPro;
using UnityEngine.Networking;
using System;
using UnityEngine.Localization; // Added for LocalizedString
using UnityEngine.Localization.Tables; // Added for AssetTable etc. (might not be strictly needed here if just using LocalizedString)

namespace Main
{
    public class Register : MonoBehaviour
    {
        public TMP_InputField nameField;
        public TMP_InputField surnameField;
        public TMP_Dropdown titleDropdown;
        public TMP_InputField usernameField;
        public TMP_InputField passwordField;
        public TMP_InputField repeatPasswordField;
        public TMP_InputField institutionField;
        public Button submitButton;
        public TextMeshProUGUI feedback;

        public LocalizedString fillAllFields;
        public LocalizedString passwordsDoNotMatch;
        public LocalizedString userAlreadyExists;
        public LocalizedString serverRegistrationError;

        public GameObject loadingIndicator;




        private void Start()
        {
            // Prefilled from DBManager.institution; this text goes into the Clinician, while the
            // request itself carries DBManager.institutionID.
            institutionField.text = DBManager.institution;
        }

        public void CallRegister()
        {
            // The repeat field is optional; when it is unassigned only the other four fields are
            // required.
            if (nameField.text == "" || surnameField.text == "" || usernameField.text == "" || passwordField.text == "" || (repeatPasswordField != null && repeatPasswordField.text == ""))
            {
                feedback.text = fillAllFields.GetLocalizedString();
                return;
            }

            if (repeatPasswordField != null && passwordField.text != repeatPasswordField.text)
            {
                // Uses fixed English text when the localized message is unassigned or empty.
                feedback.text = passwordsDoNotMatch != null && !passwordsDoNotMatch.IsEmpty ? passwordsDoNotMatch.GetLocalizedString() : "Passwords do not match!";
                return;
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(true);
                // BeginSequence(true) runs on the LoadingTextController that sits on the same
                // indicator object.
                loadingIndicator.GetComponent<LoadingTextController>().BeginSequence(true);
            }

            // The title is the label of the dropdown's currently selected option.
            Clinician newUser = new Clinician(
                "-1", // ActorID will be set by DB
                nameField.text,
                surnameField.text,
                titleDropdown.options[titleDropdown.value].text,
                institutionField.text,
                usernameField.text,
                passwordField.text
            );

            LocationPointer.connectionTimeoutHandler.CreateClinician(newUser, DBManager.institutionID, ResultHandlerCreateClinician, EndLoading);
        }


        /// <summary>
        /// EndLoading runs first, so the indicator hides and the external loading context closes
        /// whatever the reply is.
        /// </summary>
        void ResultHandlerCreateClinician(string result)
        {
            EndLoading();

            if (result == "0")
            {
                Debug.Log("User created successfully!");
                LocationPointer.menuController.ButtonPrevousMenu(false); // Consistent navigation
            }
            else if (result == null)
            {
                feedback.text = serverRegistrationError.GetLocalizedString();
                Debug.LogError("Unhandled PHP Registration Error: Null result");
            }
            else
            {
                // Replies are matched by substring against server message text, so any other
                // wording falls through to the generic error and is logged.
                if (result.Contains("User already exists!"))
                {
                    feedback.text = userAlreadyExists.GetLocalizedString();
                }
                else if (result.Contains("Username, password, and institution ID are required")) // Matches PHP error for missing fields
                {
                    feedback.text = fillAllFields.GetLocalizedString();
                }
                else
                {
                    feedback.text = serverRegistrationError.GetLocalizedString();
                    Debug.LogError("Unhandled PHP Registration Error: " + result);
                }
            }
        }

        /// <summary>
        /// Hides the indicator if one is assigned and tells the timeout handler that the loading it
        /// was waiting on has finished.
        /// </summary>
        void EndLoading()
        {
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(false);
            }

            // Signal that the external loading is finished.
            LocationPointer.connectionTimeoutHandler.EndExternalLoadingContext();
        }

        private void Update()
        {
            // Return fires the submit button's onClick listeners exactly as a click would.
            if (InputHelper.GetKeyDown(KeyCode.Return)) { submitButton.onClick.Invoke(); }
        }
    }
}
