/*
 * Starts a new therapy program. Once a patient with an id is selected, it builds an unsaved
 * program with an empty id and a localized default title, stores it as the current program and
 * opens the edit menu. The empty id is what makes the edit screen create the program on its first
 * save instead of updating it.
 */
using Control;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Main
{
    public class NewTherapyPrgoram : MonoBehaviour
    {
        // open a window to ADD a Therapy Program
        public void CallAddTp()
        {
            // Without a selected patient nothing is created or opened.
            if (LocationPointer.currentPatient == null || string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                Debug.LogError("No patient selected. Cannot create a new therapy program.");
                return;
            }
            string patientId = LocationPointer.currentPatient.id;

            var galterioLanguagesTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            // The title comes from the current locale's "New_Program_Title" entry.
            var newProgramTitle = galterioLanguagesTable.GetEntry("New_Program_Title").GetLocalizedString();

            TherapyProgram freshTherapyProgram = new TherapyProgram(
                "",                  // id is empty until the program is saved
                newProgramTitle,           // tName, name for the new TP
                "",                  // galterioMode
                "",                  // random
                "",                  // pause
                "",                  // timeGoal
                "",                  // scenario
                "0",                 // daysLastHit
                "0",
                "0"           // daysLastSession          
            );

            if (LocationPointer.menuController != null)
            {
                // The program is published only when the menu controller exists, because the edit
                // screen reads it when it starts.
                LocationPointer.currentTherapyProgram = freshTherapyProgram;
                LocationPointer.menuController.ButtonNextMenu(MenusList.TherapyEdit);
            }
            else
            {
                Debug.LogError("MenuController not found in LocationPointer! Cannot navigate to edit screen.");
            }
        }
    }
}
