/*
 * Keeps the device-mode button and the joint-mode button in the menu in step with the selected
 * DeviceMode and JointType. Awake registers the instance in LocationPointer, so picker buttons
 * elsewhere can call ChangeGalterioMode and ChangeJointMode on it. Start restores the choice kept
 * in LocationPointer.menuController. Each change writes the choice back to menuController and to
 * LocationPointer.dataToMatlab, relabels the button with a localized string and an icon, and
 * destroys the popup opened by ShowChangeGalterioMode or ShowChangeJointMode. A device-mode change
 * also makes the scenario list recompute which scenario buttons can be clicked.
 */
using System.Collections.Generic;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;

namespace Main
{
    public class BMButtonController : MonoBehaviour
    {
        [SerializeField]
        private GameObject galterioModeButton, jointModeButton;
        [SerializeField]
        private Sprite[] galterioModeIcons;
        [SerializeField]
        private Sprite[] jointModeIcons;
        [SerializeField]
        private GameObject galterioModePopUp;
        [SerializeField]
        private GameObject jointModePopUp;
        [SerializeField]
        private TherapyScenariosList thScenarioList;

        /// <summary>
        /// The last popup opened by either Show method; both Change methods destroy it once a
        /// choice has been applied.
        /// </summary>
        private GameObject insPopUp;

        /// <summary>
        /// Indexed by the switch in ChangeGalterioMode: 0 PadBimanual, 1 PadUnimanual, 2
        /// VerticalBimanual, 3 VerticalUnimanual, 4 SupportSphere, 5 JointMode.
        /// </summary>
        [SerializeField]
        List<LocalizedString> galterioModeLocalizedStrings;
        /// <summary>
        /// Indexed 0 to 6 in the order of ChangeJointMode's switch, from shoulder flexion/extension
        /// to wrist pronation/supination.
        /// </summary>
        [SerializeField]
        List<LocalizedString> jointModeLocalizedStrings;

        /// <summary>
        /// Registering in Awake makes the instance reachable before any Start runs, including this
        /// class's own Start, whose JointMode path calls back through
        /// LocationPointer.bmButtonController.
        /// </summary>
        void Awake()
        {
            LocationPointer.bmButtonController = this;
        }

        void Start()
        {
            // A stored JointMode falls back to shoulder flexion/extension when no joint was
            // stored; ChangeJointMode runs after ChangeGalterioMode because the latter already resets
            // the joint to that default.
            if (LocationPointer.menuController.previousSelectedDeviceMode == DeviceMode.None)
            {
                ChangeGalterioMode(DeviceMode.PadBimanual); // Default to PadBimanual if nothing stored
            }
            else
            {
                // Read before ChangeGalterioMode, because its JointMode branch calls
                // ChangeJointMode(ShoulderFlexionExtension), which overwrites
                // previousSelectedJointType.
                JointType storedJoint = LocationPointer.menuController.previousSelectedJointType;
                ChangeGalterioMode(LocationPointer.menuController.previousSelectedDeviceMode);
                
                if (LocationPointer.menuController.previousSelectedDeviceMode == DeviceMode.JointMode)
                {
                    if (storedJoint == JointType.None)
                    {
                        ChangeJointMode(JointType.ShoulderFlexionExtension); // Default if stored mode is JointMode but no joint
                    }
                    else
                    { 
                        ChangeJointMode(storedJoint);
                    }
                }
            }
        }

        public void ShowChangeGalterioMode()
        {
            insPopUp = Instantiate(galterioModePopUp, gameObject.transform.parent.parent.parent);
        }

        public void ShowChangeJointMode()
        {
            insPopUp = Instantiate(jointModePopUp, gameObject.transform.parent.parent.parent);
        }

        public void ChangeGalterioMode(DeviceMode mode)
        {
            // Stored first so that the next Start, which reads previousSelectedDeviceMode, can
            // restore this choice.
            LocationPointer.menuController.previousSelectedDeviceMode = mode;
            // The button's first child holds the label at child 0 and the icon at child 1.
            Transform text = galterioModeButton.transform.GetChild(0);

            if (mode == DeviceMode.JointMode)
            {
                jointModeButton.SetActive(true);
                // Joint mode narrows the device button from 1100 to 535 wide and moves it from x 0
                // to x -285 while the joint button is made visible; the else branch restores the
                // full width at x 0.
                galterioModeButton.GetComponent<RectTransform>().sizeDelta = new Vector2(535, 80);
                text.localPosition = new Vector3(0, 0, 0);
                galterioModeButton.transform.localPosition = new Vector3(-285, 192, 0);
                text.GetChild(0).GetComponent<TextMeshProUGUI>().text = galterioModeLocalizedStrings[5].GetLocalizedString();
                // Icons are indexed by the DeviceMode integer value, so galterioModeIcons must follow
                // the enum order.
                text.GetChild(1).GetComponent<Image>().sprite = galterioModeIcons[(int)mode];
                // Goes through the registered instance, which is this one once Awake has run;
                // ChangeJointMode also writes the joint to menuController and dataToMatlab.
                LocationPointer.bmButtonController.ChangeJointMode(JointType.ShoulderFlexionExtension);
            }
            else
            {
                jointModeButton.SetActive(false);
                galterioModeButton.GetComponent<RectTransform>().sizeDelta = new Vector2(1100, 80);
                galterioModeButton.transform.localPosition = new Vector3(0, 192, 0);
                
                text.localPosition = new Vector3(0, 0, 0);
                TextMeshProUGUI text1 = text.GetChild(0).GetComponent<TextMeshProUGUI>();
                
                string displayText;
                // Any mode not listed here, such as DeviceMode.None, keeps the label's current
                // text.
                switch(mode)
                {
                    case DeviceMode.VerticalUnimanual:
                        displayText = galterioModeLocalizedStrings[3].GetLocalizedString();
                        break;
                    case DeviceMode.VerticalBimanual:
                        displayText = galterioModeLocalizedStrings[2].GetLocalizedString();
                        break;
                    case DeviceMode.PadUnimanual:
                        displayText = galterioModeLocalizedStrings[1].GetLocalizedString();
                        break;
                    case DeviceMode.PadBimanual:
                        displayText = galterioModeLocalizedStrings[0].GetLocalizedString();
                        break;
                    case DeviceMode.SupportSphere:
                        displayText = galterioModeLocalizedStrings[4].GetLocalizedString();
                        break;
                    default:
                        displayText = text1.text;
                        break;
                }
                text1.text = displayText;
                
                text.GetChild(1).GetComponent<Image>().sprite = galterioModeIcons[(int)mode];
            }
            
            // TherapyScenariosList.SetButtonsActive reads dataToMatlab.deviceMode, so it has to be
            // set before the call below.
            LocationPointer.dataToMatlab.deviceMode = mode;
            thScenarioList.SetButtonsActive();
            Destroy(insPopUp);
        }

        public void ChangeJointMode(JointType mode)
        {
            // Stored so that Start can restore this joint the next time the device mode is
            // JointMode.
            LocationPointer.menuController.previousSelectedJointType = mode;
            Transform text = jointModeButton.transform.GetChild(0);
            TextMeshProUGUI text1 = text.GetChild(0).GetComponent<TextMeshProUGUI>();
                
            string displayText;
            // JointType.None and any other unlisted value keep the label's current text.
            switch(mode)
            {
                case JointType.ShoulderFlexionExtension:
                    displayText = jointModeLocalizedStrings[0].GetLocalizedString();
                    break;
                case JointType.ShoulderAbductionAdduction:
                    displayText = jointModeLocalizedStrings[1].GetLocalizedString();
                    break;
                case JointType.ShoulderInternalExternalRotation:
                    displayText = jointModeLocalizedStrings[2].GetLocalizedString();
                    break;
                case JointType.ElbowFlexionExtension:
                    displayText = jointModeLocalizedStrings[3].GetLocalizedString();
                    break;
                case JointType.WristFlexionExtension:
                    displayText = jointModeLocalizedStrings[4].GetLocalizedString();
                    break;
                case JointType.WristUlnarRadialDeviation:
                    displayText = jointModeLocalizedStrings[5].GetLocalizedString();
                    break;
                case JointType.WristPronationSupination:
                    displayText = jointModeLocalizedStrings[6].GetLocalizedString();
                    break;
                default:
                    displayText = text1.text;
                    break;
            }
            text1.text = displayText;

            LocationPointer.dataToMatlab.jointOfInterest = mode;
            // Joint icons are indexed by the JointType integer value, so jointModeIcons must
            // follow the enum order; this icon sits one level deeper than the label, under child
            // 1.
            text.GetChild(1).GetChild(0).GetComponent<Image>().sprite = jointModeIcons[(int)mode];
            Destroy(insPopUp);
        }
    }
}
