/*
 * Switches the joint mode through the button controller and saves it as the last used joint type.
 */
using UnityEngine;

namespace Main
{
public class JointModePicker : MonoBehaviour
{
    public JointType mode;
    public void ButtonAction()
    {
        Control.LocationPointer.bmButtonController.ChangeJointMode(mode);
        
        PlayerPrefs.SetInt("LastUsedJointType", (int)mode);
        PlayerPrefs.Save();
    }
}
}
