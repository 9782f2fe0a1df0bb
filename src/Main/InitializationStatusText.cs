/*
 * Rewrites a device status label and its background colour every frame from the aggregate sensor
 * state in LocationPointer.deviceStatus. When all sensors are active it also checks whether
 * dataToMatlab.initializationStatus equals 2 and which arm was selected. The box turns red when
 * the initialized arm is the opposite of the current patient's arm setting. Text comes from
 * localized strings and colours are fixed RGBA values.
 */
using UnityEngine;
using UnityEngine.Localization;
using TMPro;
using Control;

namespace Main
{
    public class InitializationStatusText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private UnityEngine.UI.Image _textBox;
        [SerializeField] private LocalizedString Device_Status_Off;
        [SerializeField] private LocalizedString Device_Status_Sync;
        [SerializeField] private LocalizedString Device_Status_Initialized_Right;
        [SerializeField] private LocalizedString Device_Status_Initialized_Left;
        [SerializeField] private LocalizedString Device_Status_Initialized;
        [SerializeField] private LocalizedString Device_Status_Not_Initialized;

        void Update()
        {
            // Any state other than the three handled cases leaves the text and colour as they were
            // on the previous frame.
            switch (LocationPointer.deviceStatus.GetAggregateState())
            {
                case DeviceStatus.AggregateSensorState.NotAllOn:
                    _text.text = Device_Status_Off.GetLocalizedString();
                    _textBox.color = new Color32(186, 26, 26, 255); // Red
                    break;
                case DeviceStatus.AggregateSensorState.SomeInitializing:
                    _text.text = Device_Status_Sync.GetLocalizedString();
                    _textBox.color = new Color32(86, 96, 102, 255); // Dark Grey
                    break;
                case DeviceStatus.AggregateSensorState.AllActive:
                    // Exact float comparison: only a status of exactly 2.0 counts as initialized;
                    // any other value shows the not-initialized text in grey.
                    if (LocationPointer.dataToMatlab.initializationStatus == 2.0f)
                    {
                        if (LocationPointer.dataToMatlab.selectedArm == SelectedArm.Right)
                        {
                            _text.text = Device_Status_Initialized_Right.GetLocalizedString();
                            // Red only when the patient's arm is "Left" while the right arm is
                            // initialized; a patient set to "Right" or "Both" gets grey.
                            _textBox.color = LocationPointer.currentPatient.arm == "Left" ? new Color32(186, 26, 26, 255) : new Color32(86, 96, 102, 255);
                        }
                        else if (LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
                        {
                            _text.text = Device_Status_Initialized_Left.GetLocalizedString();
                            // Mirror of the right-arm case: red only when the patient's arm is
                            // "Right".
                            _textBox.color = LocationPointer.currentPatient.arm == "Right" ? new Color32(186, 26, 26, 255) : new Color32(86, 96, 102, 255);
                        }
                        else
                        {
                            // A selected arm that is neither Right nor Left shows the generic
                            // initialized text in grey.
                            _textBox.color = new Color32(86, 96, 102, 255);
                            _text.text = Device_Status_Initialized.GetLocalizedString();
                        }
                    }
                    else
                    {
                        _textBox.color = new Color32(86, 96, 102, 255);
                        _text.text = Device_Status_Not_Initialized.GetLocalizedString();
                    }
                    break;
            }
        }
    }
}
