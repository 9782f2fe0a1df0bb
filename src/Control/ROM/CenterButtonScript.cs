/*
 * Centers on click: in joint mode it calls SetCenterROMFromGameUI, and in every other device mode
 * it calls SetCenter on the shared hand movement script.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Control.ROM
{
    public class CenterButtonScript : MonoBehaviour
    {
        public void ClickCenter()
        {
            if(LocationPointer.handMovementScript.deviceModeValue != DeviceMode.JointMode)
            {
                LocationPointer.handMovementScript.SetCenter();
            }
            else
            {
                LocationPointer.handMovementScript.SetCenterROMFromGameUI();
            }
        }
    }
}
