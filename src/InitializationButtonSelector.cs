/*
 * Handles the two hand picker choices. Each one stores the chosen side in the shared selectedArm
 * field, then advances through the sibling ButtonController. The target is switched to the
 * initialization master menu only when the HandInitializationToggle preference equals 1.
 */
using UnityEngine;
using Control;
using Main;

public class InitializationButtonSelector : MonoBehaviour
{
    public void SelectLeftHand()
    {
        LocationPointer.dataToMatlab.selectedArm = SelectedArm.Left;
        // An unset preference reads as 0, so the controller's preset next menu is used.
        if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
        {
            GetComponent<ButtonController>().nextMenu = MenusList.InitializationMaster;
            GetComponent<ButtonController>().NextMenu();
        }
        else
        {
            GetComponent<ButtonController>().NextMenu();
        }
    }
    public void SelectRightHand()
    {
        LocationPointer.dataToMatlab.selectedArm = SelectedArm.Right;
        if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
        {
            GetComponent<ButtonController>().nextMenu = MenusList.InitializationMaster;
            GetComponent<ButtonController>().NextMenu();
        }
        else
        {
            GetComponent<ButtonController>().NextMenu();
        }
    }
}
