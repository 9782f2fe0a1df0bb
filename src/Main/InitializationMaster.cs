/*
 * Disables the button, sets initializationStatus to 1 for three seconds, then sets it to 2 and
 * moves to the main menu.
 */
using Control;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class InitializationMaster : MonoBehaviour
    {
        [SerializeField] private Button initializationButton;
        public void InitializeButtonClick()
        {
            StartCoroutine(InitializationCoroutine());
        }
        private IEnumerator InitializationCoroutine()
        {
            initializationButton.interactable = false;
            // Status 1 lasts for the three-second wait before changing to 2.
            LocationPointer.dataToMatlab.initializationStatus = 1;
            yield return new WaitForSeconds(3f);
            LocationPointer.dataToMatlab.initializationStatus = 2;
            initializationButton.interactable = false;
            LocationPointer.menuController.ButtonNextMenu(MenusList.Main);
        }
    }
}
