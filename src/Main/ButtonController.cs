using System.Collections;
using UnityEngine;
using Control;

namespace Main {
    /// <summary>
    /// Menu navigation button with a one-second lock against repeated presses.
    /// </summary>
    public class ButtonController : MonoBehaviour {
        public MenusList nextMenu;
        private bool _buttonStatus = true;

        /// <summary>
        /// Transitions to the next menu if the button is enabled.
        /// </summary>
        public void NextMenu() {
            // Offline Logic
            // If we are trying to go to Therapy Programs, but DBManager says we are Offline...
            if (nextMenu == MenusList.TherapyPrograms && DBManager.IsOfflineModeActive) {
                // Redirect to Therapy Scenarios
                nextMenu = MenusList.TherapyScenarios;
            }

            // Presses during the one-second lock are ignored, though the offline redirect above
            // still runs.
            if (_buttonStatus) {
                LocationPointer.menuController.ButtonNextMenu(nextMenu);
                StartCoroutine(DisableButton());
            }
        }

        /// <summary>
        /// Temporarily disables the button for 1 second.
        /// </summary>
        private IEnumerator DisableButton() {
            _buttonStatus = false;
            yield return new WaitForSeconds(1);
            _buttonStatus = true;
        }

        /// <summary>
        /// Changes the patient by going back to the previous menu.
        /// </summary>
        public void ChangePatient() { 
            LocationPointer.menuController.ButtonPrevousMenu(false);
        }
    }
}
