using Control;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Main
{
    /// <summary>
    /// Mode button inside the device-mode popup: forwards the chosen mode and updates the title
    /// text found by the object name "Galterio Mode Name".
    /// </summary>
    public class TPGalterioModePicker : MonoBehaviour
    {
        [SerializeField]
        private PopUpGalterioModeScript popUpGalterioModeScript;
        [SerializeField]
        private DeviceMode mode;

        GameObject tittleMode;
        [SerializeField]
        private List <LocalizedString> galterioModeText;

        // Start is called before the first frame update
        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => { SelectMode(); });
            tittleMode = GameObject.Find("Galterio Mode Name");
        }

        public void SelectMode()
        {
            popUpGalterioModeScript.SelectDeviceMode(mode);
            string galterioMode = "Unknown";
            // galterioModeText must be ordered PadBimanual, PadUnimanual, VerticalBimanual,
            // VerticalUnimanual, SupportSphere, JointMode; any other mode leaves "Unknown".
            switch(mode)
            {
                case DeviceMode.PadBimanual:
                    galterioMode = galterioModeText[0].GetLocalizedString();
                    break;
                case DeviceMode.PadUnimanual:
                    galterioMode = galterioModeText[1].GetLocalizedString();
                    break;
                case DeviceMode.VerticalBimanual:
                    galterioMode = galterioModeText[2].GetLocalizedString();
                    break;
                case DeviceMode.VerticalUnimanual:
                    galterioMode = galterioModeText[3].GetLocalizedString();
                    break;
                case DeviceMode.SupportSphere:
                    galterioMode = galterioModeText[4].GetLocalizedString();
                    break;
                case DeviceMode.JointMode:
                    galterioMode = galterioModeText[5].GetLocalizedString();
                    break;
                    default:
                    break;
            }
            tittleMode.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = galterioMode;
            
        }
    }
}
