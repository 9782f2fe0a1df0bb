/*
 * Covers the patient screens against a seeded store. The list shows only one institution's
 * patients and filters them by search; the new-patient form validates height before creating a
 * row. The edit form loads the selected patient and saves changes, and delete goes through a
 * confirmation popup. Dropdown values are zero-based indexes: the asserts tie gender 1 to Female,
 * arm 0 and 1 to Left and Right, and injury 0 and 4 to the two injuries named.
 */
using System;
using System.Linq;
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Web
{
    /// <summary>Patient list and search, new patient, edit patient, delete patient.</summary>
    public class PatientTests : WebTest
    {
        /// <summary>
        /// All rows share these details, so tests differ only in institution and name.
        /// </summary>
        private static PatientRow Row(int institution, string name, string surname) => new PatientRow
        {
            InstitutionId = institution, Name = name, Surname = surname, DateOfBirth = "1985-03-07", Gender = "Female", Height = "168",
            Injury = "Cerebrovascular Accident (CVA)", Arm = "Left", Notes = "first visit"
        };

        /// <summary>
        /// Queried afresh on every call because the buttons change after loading and searching.
        /// </summary>
        private PatientButton[] Buttons() => App.Screen<PatientList>().GetComponentsInChildren<PatientButton>();

        /// <summary>Opens the patient list, selects the first patient and opens the edit form.</summary>
        private EditPatient EditFirstPatient()
        {
            WebApiFixture.Seed(new StoreData { Patients = { Row(1, "Ana", "Novak") } });
            App.GoTo<PatientList>(MenusList.Patients);
            MenuFixture.RunUntil(() => Buttons().Length == 1, "the patient");
            // Selecting sets the patient that the edit form loads.
            Buttons()[0].SelectPatient();
            return App.GoTo<EditPatient>(MenusList.EditPatient);
        }

        [Fact]
        public void PatientListShowsTheInstitutionsPatientsAndSearchFiltersThem()
        {
            // The institution 2 patient is seeded to show that it is left out of the list.
            WebApiFixture.Seed(new StoreData
            {
                Patients = { Row(1, "Ana", "Novak"), Row(1, "Luka", "Kranjc"), Row(1, "Mia", "Novak"), Row(1, "Eva", "Zupan"), Row(2, "Ivo", "Other") }
            });
            PatientList list = App.GoTo<PatientList>(MenusList.Patients);
            MenuFixture.RunUntil(() => Buttons().Length > 0, "the patients");

            Assert.Equal(new[] { "Ana Novak", "Luka Kranjc", "Mia Novak", "Eva Zupan" }, Buttons().Select(b => Text(b, "nameSurname")));
            // The stored date 1985-03-07 is shown as 07 Mar 1985.
            Assert.Equal(("07 Mar 1985", "A"), (Text(Buttons()[0], "dateOfBirth"), Text(Buttons()[0], "anagram")));
            Assert.Equal(2, Fields.Get<GameObject>(list, "verticalPatientsLayout").transform.childCount);
            Assert.False(Fields.Get<GameObject>(list, "_noPatientsText").activeSelf);

            Fields.Get<TMP_InputField>(list, "searchField").text = "novak";
            // "novak" matches the capitalised surnames, so the search ignores case.
            list.CallSearch();
            // One frame lets the search replace the buttons.
            Engine.Step();
            Assert.Equal(new[] { "Ana Novak", "Mia Novak" }, Buttons().Select(b => Text(b, "nameSurname")));
        }

        [Fact]
        public void NewPatientRejectsAHeightOutOfRangeThenCreatesThePatient()
        {
            NewPatient form = App.GoTo<NewPatient>(MenusList.NewPatient);
            form.nameField.text = "Ana";
            form.surnameField.text = "Novak";
            form.dateField.yearDropdown.value = form.dateField.yearDropdown.options.FindIndex(o => o.text == "1985");
            // Month index 2 and day index 6 give March and the 7th, saved as 1985-03-07.
            form.dateField.monthDropdown.value = 2;
            form.dateField.dayDropdown.value = 6;
            form.genderDropdown.value = 1;
            form.armDropdown.value = 1;
            form.notesField.text = "first visit";
            // 251 is rejected, and the message is there at once, with no wait for a reply.
            form.heightField.text = "251";
            form.CallAddPatient();
            Assert.Equal("Please enter a valid height.", Text(form, "feedback"));

            form.heightField.text = "168";
            form.CallAddPatient();
            MenuFixture.RunUntil(() => App.Active == MenusList.Patients);
            PatientRow p = Assert.Single(Data.Patients);
            // Injury was left at its first entry and saved as the CVA text; arm index 1 saves
            // Right.
            Assert.Equal(("Ana", "Novak", "1985-03-07", "Female", "168", "Cerebrovascular Accident (CVA)", "Right", "first visit", 1),
                (p.Name, p.Surname, p.DateOfBirth, p.Gender, p.Height, p.Injury, p.Arm, p.Notes, p.InstitutionId));
        }

        [Fact]
        public void EditPatientShowsTheSelectedPatientAndSavesTheChanges()
        {
            EditPatient form = EditFirstPatient();
            Assert.Equal(("Ana", "Novak", "168", "first visit"), (form.nameField.text, form.surnameField.text, form.heightField.text, form.notesField.text));
            Assert.Equal((1, 0, 0), (form.genderDropdown.value, form.injuryDropdown.value, form.armDropdown.value));
            // The date dropdowns show the stored date.
            Assert.Equal(new DateTime(1985, 3, 7), form.dateField.GetSelectedDateTime());

            form.heightField.text = "171";
            // Index 4 is saved as the multiple sclerosis text.
            form.injuryDropdown.value = 4;
            form.CallPatientEdit();
            MenuFixture.RunUntil(() => App.Active == MenusList.Patients);
            PatientRow p = Assert.Single(Data.Patients);
            Assert.Equal(("Ana", "Novak", "1985-03-07", "Female", "171", "Multiple sclerosis (MS)", "Left"),
                (p.Name, p.Surname, p.DateOfBirth, p.Gender, p.Height, p.Injury, p.Arm));
        }

        [Fact]
        public void DeletePatientAsksForConfirmationThenDeletesAndShowsTheEmptyList()
        {
            EditPatient form = EditFirstPatient();
            form.CallPatientDelete();
            MenuFixture.Press(App.Popup<DeleteConfirmationPopup>(), "cancelButton");
            // Five frames let the cancelled popup close before checking.
            Engine.Step(5);
            Assert.Null(App.Popup<DeleteConfirmationPopup>());
            // Cancel keeps the patient.
            Assert.Single(Data.Patients);

            form.CallPatientDelete();
            MenuFixture.Press(App.Popup<DeleteConfirmationPopup>(), "confirmButton");
            MenuFixture.RunUntil(() => App.Active == MenusList.Patients);
            Assert.Empty(Data.Patients);
            // After deletion, the list reloads with no patients and shows its empty text.
            MenuFixture.RunUntil(() => Fields.Get<GameObject>(App.Screen<PatientList>(), "_noPatientsText").activeSelf, "the empty list");
            Assert.Null(App.Popup<DeleteConfirmationPopup>());
        }
    }
}
