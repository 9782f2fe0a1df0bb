/*
 * Seeds the web store with two patients and three sessions, all belonging to the first patient.
 * The test then selects each patient on the list and checks both LocationPointer.currentPatient
 * and what PatientInformation shows on Main.
 */
using System.Linq;
using Control;
using Main;
using Tests.Support;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Menus
{
    /// <summary>Selecting a patient on the list and reading their information on Main.</summary>
    public class PatientInformationTests : WebTest
    {
        /// <summary>
        /// TimePlayed and SetTime both take the given seconds. Institution and difficulty are fixed
        /// at 1.
        /// </summary>
        private static TherapySessionRow Session(int patient, TherapyScenarios scenario, string date, int seconds) => new TherapySessionRow
        {
            PatientId = patient, InstitutionId = 1, ScenarioId = (int)scenario, DateTime = date, TimePlayed = seconds, SetTime = seconds, Difficulty = 1
        };

        /// <summary>Selects the patient's tile on the list, as its button does, and opens Main.</summary>
        private PatientInformation Select(string name)
        {
            // On the second call the app is on Main, so back is pressed once, and the call waits
            // until Patients is active.
            if (App.Active != MenusList.Patients)
            {
                App.Menu.ButtonPrevousMenu();
                MenuFixture.RunUntil(() => App.Active == MenusList.Patients);
            }
            // The wait expects exactly the two seeded tiles. Single then throws if no tile, or
            // more than one, shows the name.
            MenuFixture.RunUntil(() => App.Screen<PatientList>().GetComponentsInChildren<PatientButton>().Length == 2, "the patients");
            App.Screen<PatientList>().GetComponentsInChildren<PatientButton>()
                .Single(b => Text(b, "nameSurname") == name).SelectPatient();
            PatientInformation info = App.GoTo<PatientInformation>(MenusList.Main);
            // The loading popup disappearing marks the end of the session fetch, so the texts are
            // final.
            MenuFixture.RunUntil(() => App.Popup<LoadingTextController>() == null, "the sessions");
            return info;
        }

        [Fact]
        public void SelectedPatientShowsNameArmMostPlayedGameAndTotalTime()
        {
            WebApiFixture.Seed(new StoreData
            {
                Patients =
                {
                    new PatientRow { Id = 1, InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07", Arm = "Left" },
                    new PatientRow { Id = 2, InstitutionId = 1, Name = "Luka", Surname = "Kranjc", DateOfBirth = "1970-11-30", Arm = "Right" }
                },
                TherapySessions =
                {
                    Session(1, TherapyScenarios.Racer, "2025-03-01 09:00:00", 1200), Session(1, TherapyScenarios.Memory, "2025-03-02 09:00:00", 600),
                    Session(1, TherapyScenarios.Memory, "2025-03-03 09:00:00", 3300)
                }
            });
            App.GoTo<PatientList>(MenusList.Patients);
            // The arm initialized for the previous patient.
            LocationPointer.dataToMatlab.initializationStatus = 2f;

            PatientInformation info = Select("Ana Novak");
            Assert.Equal(("1", "Ana Novak", "1985-03-07", "Left"), (LocationPointer.currentPatient.id, LocationPointer.currentPatient.nameSurname,
                LocationPointer.currentPatient.dateOfBirthRaw, LocationPointer.currentPatient.arm));
            // Selecting a patient resets the initialization status that was set for the previous
            // one.
            Assert.Equal(0f, LocationPointer.dataToMatlab.initializationStatus);
            // Total time is 1200 + 600 + 3300 = 5100 s, which is 1 h 25 min. Memory's two sessions
            // total 3900 s, against Racer's 1200 s.
            Assert.Equal(("Ana Novak", "Left", "Memory", "1 h 25 min"),
                (Text(info, "nameSurname"), Text(info, "arm"), Text(info, "mostPlayed"), Text(info, "totalTime")));

            // A patient who has not played yet.
            info = Select("Luka Kranjc");
            // With no sessions, the texts show "-" and "0h 0min", written without the spaces used
            // in "1 h 25 min".
            Assert.Equal(("Luka Kranjc", "Right", "-", "0h 0min"),
                (Text(info, "nameSurname"), Text(info, "arm"), Text(info, "mostPlayed"), Text(info, "totalTime")));
            Assert.Empty(Logs.Errors);
        }
    }
}
