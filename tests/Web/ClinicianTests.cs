/*
 * Checks clinician registration and log-in against a store seeded with one clinician. Register is
 * submitted four times: three rejected forms leave the store unchanged, then a valid form creates
 * the row and returns to the starting menu. Log-in gates the submit button by password length and
 * rejects a wrong password. A correct log-in fills DBManager's clinician and institution data,
 * which log-out clears again.
 */
using Control;
using Main;
using Tests.Support;
using TMPro;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Web
{
    /// <summary>Register, and log in / log out, behind a valid licence.</summary>
    public class ClinicianTests : WebTest
    {
        /// <summary>
        /// Every test starts with this one clinician, whose username the registration test reuses
        /// to trigger the existing-user message.
        /// </summary>
        public ClinicianTests()
        {
            WebApiFixture.Seed(new StoreData
            {
                Clinicians = { new ClinicianRow { Username = "jdoe1", Password = "Secret123", Name = "Jane", Surname = "Doe", Title = "Dr.", InstitutionId = 1 } }
            });
        }

        [Fact]
        public void RegisterChecksTheFormAndExistingUserThenCreatesTheClinicianAndGoesBack()
        {
            Register register = App.GoTo<Register>(MenusList.Register);
            // The institution field is already filled before any input.
            Assert.Equal(MenuFixture.InstitutionName, register.institutionField.text);

            // Fills the whole form and clears the feedback so the wait sees only the new reply. It
            // then waits until a message appears or the form is left; an expected empty message
            // means success.
            void Submit(string name, string username, string repeat, string expected)
            {
                register.nameField.text = name;
                register.surnameField.text = "Kos";
                register.usernameField.text = username;
                register.passwordField.text = "Secret456";
                register.repeatPasswordField.text = repeat;
                register.feedback.text = "";
                register.CallRegister();
                MenuFixture.RunUntil(() => register.feedback.text != "" || App.Active != MenusList.Register, expected);
                Assert.Equal(expected, register.feedback.text);
            }

            Submit("", "akos1", "Secret456", "Please fill in all fields.");
            Submit("Ana", "akos1", "Secret457", "Passwords do not match!");
            Submit("Ana", "jdoe1", "Secret456", "This user already exists.");
            // None of the rejected submits added a clinician.
            Assert.Single(Data.Clinicians);

            Submit("Ana", "akos1", "Secret456", "");
            MenuFixture.RunUntil(() => App.Active == MenusList.Starting);
            ClinicianRow row = Data.Clinicians.Find(c => c.Username == "akos1");
            // Title and institution are expected to equal the seeded clinician's values, although
            // the form set neither.
            Assert.Equal(("Ana", "Kos", "Dr.", 1), (row.Name, row.Surname, row.Title, row.InstitutionId));
        }

        [Fact]
        public void LogInChecksLengthAndCredentialsThenOpensPatientsAndLogOutClearsTheClinician()
        {
            LogIn login = App.GoTo<LogIn>(MenusList.Login);
            login.usernameField.text = "jdoe1";
            login.passwordField.text = "Secret1";
            login.VerifyInput();
            // A 7-character password keeps submit disabled, while the 9-character one below
            // enables it.
            Assert.False(login.submitButton.interactable);

            login.passwordField.text = "Wrong1234";
            login.VerifyInput();
            Assert.True(login.submitButton.interactable);
            login.CallLogin();
            MenuFixture.RunUntil(() => login.feedback.text != "", "the login reply");
            Assert.Equal("Invalid username or password.", login.feedback.text);
            // A rejected login leaves DBManager logged out.
            Assert.False(DBManager.loggedIn);

            login.passwordField.text = "Secret123";
            login.CallLogin();
            // Waits for both the menu switch and the institution data, since the asserts below
            // read both.
            MenuFixture.RunUntil(() => App.Active == MenusList.Patients && DBManager.completeInstitutionData != null, "Patients and the institution");
            ClinicianRow row = Data.Clinicians[0];
            Assert.Equal((row.Id.ToString(), "Jane", "Doe", "1", MenuFixture.InstitutionName),
                (DBManager.clinicianID, DBManager.name, DBManager.surname, DBManager.institutionID, DBManager.institution));
            Assert.Equal(("Rehab Clinic North", "Main St 1"), (DBManager.completeInstitutionData.name, DBManager.completeInstitutionData.address));
            ClinicianOverview overview = LocationPointer.clinicianOverview;
            Assert.Equal("Jane Doe", Fields.Get<TextMeshProUGUI>(overview, "nameSurname").text);
            Assert.Equal(MenuFixture.InstitutionName, Fields.Get<TextMeshProUGUI>(overview, "institution").text);

            overview.LogOut();
            MenuFixture.RunUntil(() => App.Active == MenusList.Starting);
            // Uses == so that the component's own equality decides whether it counts as gone after
            // log-out.
            Assert.True(overview == null);
            Assert.False(DBManager.loggedIn);
            Assert.Null(DBManager.institutionID);
        }
    }
}
