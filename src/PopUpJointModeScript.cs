/*
 * Exposes a settable EditTherapyProgram reference and a SelectDeviceMode entry point that takes a
 * JointType.
 */
using UnityEngine;

public class PopUpJointModeScript : MonoBehaviour
{
    public Main.EditTherapyProgram parentScript { get; set; }

    public void SelectDeviceMode(JointType mode)
    {
    }
}
