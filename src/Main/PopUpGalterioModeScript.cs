/*
 * Passes the mode picked in the popup to the EditTherapyProgram that created it and set
 * parentScript.
 */
using UnityEngine;
using UnityEngine.UI;

using Control;

namespace Main
{
    // window for select GalteRio's mode
    public class PopUpGalterioModeScript: MonoBehaviour
    {
        public EditTherapyProgram parentScript { get; set; }
        public void SelectDeviceMode(DeviceMode mode)
        {
            parentScript.SelectDeviceMode(mode);
        }
    }

}
