/*
 * Keeps a button clickable only while the device sensor status check passes, and on click routes
 * to a menu based on the current patient's arm. A Left or Right arm records that side in the
 * shared selectedArm field, then goes to the initialization master menu when the
 * HandInitializationToggle preference equals 1, or otherwise to the next menu the ButtonController
 * already holds. Any other arm value opens the hand picker menu.
 */
using UnityEngine;
using Control;
using Main;

public class InitializationButton : MonoBehaviour
{
    private void Update()
    {
        // This runs every frame, so the button follows sensor changes without needing an event.
        if (LocationPointer.deviceStatus.SensorStatusCheck())
        {
            transform.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
        else
        {
            transform.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
    }
    
    public void OpenCorrectMenu()
    {
        ButtonController _buttonController = this.GetComponent<ButtonController>();
        if(LocationPointer.currentPatient.arm == "Left")
        {
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Left;
            if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
            {
                _buttonController.nextMenu = MenusList.InitializationMaster;
                _buttonController.NextMenu();
            }
            else
            {
                _buttonController.NextMenu();
            }
        }
        else if(LocationPointer.currentPatient.arm == "Right")
        {
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Right;
            if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
            {
                _buttonController.nextMenu = MenusList.InitializationMaster;
                _buttonController.NextMenu();
            }
            else
            {
                _buttonController.NextMenu();
            }
        }
        else
        {
            // Both is an expected value; any other unmatched value is logged but still goes to the
            // hand picker.
            if(LocationPointer.currentPatient.arm != "Both")
            {
                Debug.LogError("Current patient arm was " + LocationPointer.currentPatient.arm + ", which is undefined.");
            }
            _buttonController.nextMenu = MenusList.InitializationHandPicker;
            _buttonController.NextMenu();
        }
    }
}
