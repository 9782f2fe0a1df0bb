/*
 * Shows one entry in the list of therapy programs. SetData fills in its name, mode text and icon,
 * and enables the start button only when the program has scenarios. StartTrainingProgram sends the
 * program's device mode and joint to dataToMatlab, rebuilds its movement settings with the
 * selected arm and both directions, and hands it to the scenario loader, which returns to the
 * program list afterwards. SelectTherapyProgram publishes it as the current program.
 */
using System.Collections.Generic;
using Control;
using Control.ROM;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;

namespace Main
{
    public class TherapyProgramButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tName;
        [SerializeField] private TextMeshProUGUI galterioMode;
        [SerializeField] private Image galterioModeIcon;
        [SerializeField] private Sprite[] galterioIcons;
        [SerializeField] private Button startTherapyProgramButton;

        [SerializeField] private List<LocalizedString> galterioModeText; 

        private TherapyProgram _therapyProgram;

        public void SetData(TherapyProgram therapyProgram)
        {
            tName.text = therapyProgram.tName;

            // An unknown mode id keeps the label's current text instead of showing a fallback
            // name.
            galterioMode.text = therapyProgram.galterioMode switch
            {
                "0" => galterioModeText[0].GetLocalizedString(),
                "1" => galterioModeText[1].GetLocalizedString(),
                "2" => galterioModeText[2].GetLocalizedString(),
                "3" => galterioModeText[3].GetLocalizedString(),
                "4" => galterioModeText[4].GetLocalizedString(),
                "5" => galterioModeText[5].GetLocalizedString(),
                _ => galterioMode.text
            };

            // The icon is indexed by the numeric mode id; an unknown mode id keeps the previous icon.
            if (int.TryParse(therapyProgram.galterioMode, out var modeIndex) && modeIndex >= 0 && modeIndex < galterioIcons.Length)
                galterioModeIcon.sprite = galterioIcons[modeIndex];
            _therapyProgram = therapyProgram;

            // A null or empty scenario list leaves the start button disabled.
            startTherapyProgramButton.interactable = _therapyProgram.scenarios != null && _therapyProgram.scenarios.Count > 0;
        }

        public void StartTrainingProgram()
        {
            // dataToMatlab is filled from the stored settings before they are replaced; the new
            // settings carry the same mode and joint.
            LocationPointer.dataToMatlab.deviceMode = _therapyProgram.settings.deviceModeValue;
            LocationPointer.dataToMatlab.jointOfInterest = _therapyProgram.settings.jointTypeValue;

            _therapyProgram.settings = new MovementSettings(
                _therapyProgram.settings.deviceModeValue,
                LocationPointer.dataToMatlab.selectedArm, 
                MovementDirection.BothDirections,
                _therapyProgram.settings.jointTypeValue);
            LocationPointer.scenarioLoader.menuLoadedOnExit = MenusList.TherapyPrograms;
            LocationPointer.scenarioLoader.SetGames(_therapyProgram); // starts a therapy program
        }

        public void SelectTherapyProgram()
        {
            // Publishes this program as the current one, for example so the edit screen opens on
            // it.
            LocationPointer.currentTherapyProgram = _therapyProgram;
        }
    }
}
