/*
 * Checks the therapy program list for the patient selected in the constructor. Only that patient's
 * programs appear, with their mode values shown as mode names. A program with no scenarios cannot
 * be started, and search filters by name ignoring case. Deleting a program from its edit form
 * after confirming removes only that row and returns to a list that reloads without it.
 */
using System.Linq;
using Control;
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Web
{
    /// <summary>The therapy program list and search, and deleting a program, for the selected patient.</summary>
    public class TherapyProgramTests : WebTest
    {
        /// <summary>
        /// Every program holds single settings entries, so programs differ only by patient, name,
        /// scenario list and mode.
        /// </summary>
        private static ProgramRow Program(int patient, string name, string scenarios, string mode) => new ProgramRow
        {
            PatientId = patient, Name = name, Scenarios = scenarios, Difficulties = "1", Times = "5", SecondSettings = "-1", Joints = "8",
            GalterioMode = mode, Pause = "1"
        };

        public TherapyProgramTests()
        {
            WebApiFixture.Seed(new StoreData
            {
                Patients = { new PatientRow { Id = 1, InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07" },
                    new PatientRow { Id = 2, InstitutionId = 1, Name = "Luka", Surname = "Kranjc", DateOfBirth = "1970-11-30" } },
                TherapyPrograms = { Program(1, "Morning set", "4", "2"), Program(1, "Joint work", "", "5"), Program(1, "Evening set", "18", "0"),
                    Program(2, "Not hers", "4", "0") }
            });
            // Selecting patient 1 by its string id limits the list to that patient's three
            // programs; "Not hers" belongs to patient 2.
            LocationPointer.currentPatient.SelectPatient(new Patient("1", "Ana", "Novak", "1985-03-07", "Female", "168", "Other", "Left", ""));
        }

        /// <summary>
        /// Fetched anew each time, since searching and deleting change the cards.
        /// </summary>
        private TherapyProgramButton[] Cards() => App.Screen<TherapyProgramList>().GetComponentsInChildren<TherapyProgramButton>();

        [Fact]
        public void ProgramListShowsThePatientsProgramsAndSearchFiltersThem()
        {
            TherapyProgramList list = App.GoTo<TherapyProgramList>(MenusList.TherapyPrograms);
            MenuFixture.RunUntil(() => Cards().Length > 0, "the programs");

            Assert.Equal(new[] { "Morning set", "Joint work", "Evening set" }, Cards().Select(c => Text(c, "tName")));
            // Mode values 2, 5 and 0 are shown as these names.
            Assert.Equal(new[] { "Bimanual Vertical", "Isolated Joint", "Bimanual Pad" }, Cards().Select(c => Text(c, "galterioMode")));
            // The program with an empty scenario list has its start button disabled.
            Assert.Equal(new[] { true, false, true }, Cards().Select(c => Fields.Get<Button>(c, "startTherapyProgramButton").interactable));
            Assert.Equal(2, Fields.Get<GameObject>(list, "verticalTpLayout").transform.childCount);

            // Upper-case "SET" still matches, so search ignores case.
            Fields.Get<TMP_InputField>(list, "searchField").text = "SET";
            list.CallSearch();
            Engine.Step();
            Assert.Equal(new[] { "Morning set", "Evening set" }, Cards().Select(c => Text(c, "tName")));
            Assert.Equal(1, Fields.Get<GameObject>(list, "verticalTpLayout").transform.childCount);
        }

        [Fact]
        public void DeleteProgramAsksForConfirmationThenDeletesItAndGoesBackToTheList()
        {
            App.GoTo<TherapyProgramList>(MenusList.TherapyPrograms);
            MenuFixture.RunUntil(() => Cards().Length == 3, "the programs");
            // Selecting the card sets the program that the edit form opens with.
            Cards()[0].SelectTherapyProgram();
            EditTherapyProgram edit = App.GoTo<EditTherapyProgram>(MenusList.TherapyEdit);
            Assert.Equal("Morning set", Fields.Get<TMP_InputField>(edit, "tittleName").text);
            Assert.Equal("Bimanual Vertical", Text(edit, "tittleMode"));

            edit.ButtonTpDelete();
            MenuFixture.Press(App.Popup<DeleteConfirmationPopup>(), "confirmButton");
            MenuFixture.RunUntil(() => App.Active == MenusList.TherapyPrograms);
            // Only the selected row is removed; the other patient's program stays and the order is
            // kept.
            Assert.Equal(new[] { "Joint work", "Evening set", "Not hers" }, Data.TherapyPrograms.Select(p => p.Name));
            MenuFixture.RunUntil(() => Cards().Length == 2, "the remaining programs");
        }
    }
}
