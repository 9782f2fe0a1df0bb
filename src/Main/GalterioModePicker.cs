/*
 * Applies the inspector-set DeviceMode through the registered BMButtonController, then saves it as
 * an integer in PlayerPrefs.
 */
using Control;
using UnityEngine;

namespace Main
{
    public class GalterioModePicker : MonoBehaviour
    {
        public DeviceMode mode; 
        public void ButtonAction()
        {
            LocationPointer.bmButtonController.ChangeGalterioMode(mode);
            PlayerPrefs.SetInt("LastUsedDeviceMode", (int)mode);
            PlayerPrefs.Save();
        }
    }
}
