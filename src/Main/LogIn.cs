/*
 * Login form for clinicians. CallLogin checks that both fields are filled, wraps them in a
 * Clinician and passes it to connectionTimeoutHandler.AuthenticateClinician, whose callback
 * receives null on success or an error message. On success it requests institution data for
 * DBManager.institutionID, switches to the Patients menu and instantiates the clinician overview,
 * storing it in LocationPointer. VerifyInput gates the submit button on minimum lengths, and
 * Update lets the Return key trigger that button.
 */
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Main
{
    public class LogIn : MonoBehaviour
    {
        public TMP_InputField usernameField;
        public TMP_InputField passwordField;
        public Button submitButton;
        public TextMeshProUGUI feedback;

        public GameObject clinicianOverview;

        public LocalizedString fillAllFields;
        public LocalizedString invalidCredentials;
        public LocalizedString serverConnectionError;

        public void CallLogin()
        {
            if (usernameField.text == "" || passwordField.text == "")
            {
                feedback.text = fillAllFields.GetLocalizedString();
                return;
            }
            Clinician c = new Clinician();
            c.username = usernameField.text;
            c.password = passwordField.text;

            LocationPointer.connectionTimeoutHandler.AuthenticateClinician(c, ResultHandlerAuthenticateClinician);
        }

        void ResultHandlerAuthenticateClinician(string errorMessage)
        {
            // Null means success; any non-null string, even an empty one, is handled as an error.
            if (errorMessage == null)
            {
                // The institution request does not hold up the flow: the menu switch below happens
                // straight away, and its result only produces a warning if it is null.
                LocationPointer.connectionTimeoutHandler.GetInstitutionInformation(DBManager.institutionID, ResultHandlerGetInstitutionInformation); // Fetch the correct instution for later use

                LocationPointer.menuController.ButtonNextMenu(MenusList.Patients);
                LocationPointer.clinicianOverview = Instantiate(this.clinicianOverview, this.transform.parent).GetComponent<ClinicianOverview>();
            }
            else
            {
                // Errors are recognised by substring of the server message; unmatched text shows
                // the generic connection error and is logged.
                if (errorMessage.Contains("Invalid username or password"))
                {
                    feedback.text = invalidCredentials.GetLocalizedString();
                }
                else if (errorMessage.Contains("Username and password are required"))
                {
                    feedback.text = fillAllFields.GetLocalizedString();
                }
                else
                {
                    feedback.text = serverConnectionError.GetLocalizedString();
                    Debug.LogError("Unhandled PHP Error: " + errorMessage);
                }
            }
        }

        void ResultHandlerGetInstitutionInformation(Institution institution)
        {
            if (institution == null)
            {
                Debug.LogWarning("Something went wrong getting institution data.");
            }
        }

        public void VerifyInput()
        {
            // Enabled only when the username has at least 5 characters and the password at least
            // 8; a 4-character username keeps the button disabled.
            submitButton.interactable = usernameField.text.Length >= 5 && passwordField.text.Length >= 8;
        }

        void Update()
        {
            if (InputHelper.GetKeyDown(KeyCode.Return))
            {
                // Pressing Return runs the same onClick listeners as clicking the submit button.
                submitButton.onClick.Invoke();
            }
        }
    }
}
