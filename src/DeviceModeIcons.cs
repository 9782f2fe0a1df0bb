/*
 * Shows one icon for the current device mode, polled every frame from LocalizeCustomDropdown's
 * neighbour LocationPointer.dataToMatlab. In joint mode the joint-type image is shown, with a
 * sprite chosen by the joint of interest. Otherwise the device-mode image is shown, with a sprite
 * chosen by the mode. Each frame one of the two images is activated and the other deactivated.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

public class DeviceModeIcons : MonoBehaviour
{
    [SerializeField] private Image _deviceModeIcon;
    [SerializeField] private Image _jointTypeIcon;
    /// <summary>
    /// Sprites are picked by fixed index, so the inspector order must follow the case order in
    /// Update. At least five device-mode sprites and seven joint-type sprites are needed.
    /// </summary>
    [SerializeField] private Sprite[] _deviceModeIcons;
    [SerializeField] private Sprite[] _jointTypeIcons;

    private void Update()
    {
        if (LocationPointer.dataToMatlab.deviceMode == DeviceMode.JointMode)
        {
            _jointTypeIcon.gameObject.SetActive(true);
            _deviceModeIcon.gameObject.SetActive(false);
            // A joint type without a case here leaves the previously set sprite in place, while
            // the joint image is still shown.
            switch (LocationPointer.dataToMatlab.jointOfInterest)
            {
                case JointType.ShoulderFlexionExtension:
                    _jointTypeIcon.sprite = _jointTypeIcons[0];
                    break;
                case JointType.ShoulderAbductionAdduction:
                    _jointTypeIcon.sprite = _jointTypeIcons[1];
                    break;
                case JointType.ShoulderInternalExternalRotation:
                    _jointTypeIcon.sprite = _jointTypeIcons[2];
                    break;
                case JointType.ElbowFlexionExtension:
                    _jointTypeIcon.sprite = _jointTypeIcons[3];
                    break;
                case JointType.WristPronationSupination:
                    _jointTypeIcon.sprite = _jointTypeIcons[4];
                    break;
                case JointType.WristUlnarRadialDeviation:
                    _jointTypeIcon.sprite = _jointTypeIcons[5];
                    break;
                case JointType.WristFlexionExtension:
                    _jointTypeIcon.sprite = _jointTypeIcons[6];
                    break;
            }
        }
        
        else
        {
            _jointTypeIcon.gameObject.SetActive(false);
            _deviceModeIcon.gameObject.SetActive(true);
            // This branch is reached for every mode other than JointMode. A mode without a case
            // keeps the previous sprite.
            switch(LocationPointer.dataToMatlab.deviceMode)
            {
            case DeviceMode.PadBimanual:
                _deviceModeIcon.sprite = _deviceModeIcons[0];
                break;
            case DeviceMode.PadUnimanual:
                _deviceModeIcon.sprite = _deviceModeIcons[1];
                break;
            case DeviceMode.VerticalBimanual:
                _deviceModeIcon.sprite = _deviceModeIcons[2];
                break;
            case DeviceMode.VerticalUnimanual:
                _deviceModeIcon.sprite = _deviceModeIcons[3];
                break;
            case DeviceMode.SupportSphere:
                _deviceModeIcon.sprite = _deviceModeIcons[4];
                break;
            }
        }
    }
}
