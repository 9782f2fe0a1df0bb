/*
 * Tracks four sensors and draws a battery and a signal icon for each; indices 0 to 3 are fed from
 * the master, upper-arm, forearm and pad readings. Awake registers the component in
 * LocationPointer.deviceStatus and seeds each state from ConnectionMonitor. Every LateUpdate reads
 * LocationPointer.dataFromMatlab and the monitor's connection flags, and steps each sensor through
 * a small state machine: NoSignal, then Initializing for one second unless the sensor is already
 * known to be connected, then Active, and back to NoSignal when the MATLAB flag drops.
 * GetAggregateState and SensorStatusCheck summarise only the first three sensors.
 */
using System.Collections.Generic;
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Main {
    /// <summary>
    /// Displays and manages the status of TRUE devices (sensors) in the UI,
    /// including their initialization and active states.
    /// </summary>
    public class DeviceStatus : MonoBehaviour {
        /// <summary>
        /// Represents the distinct states a single sensor can be in.
        /// </summary>
        private enum SensorState {
            NoSignal,
            Initializing,
            Active
        }

        /// <summary>
        /// Represents the overall readiness state of the group of primary movement sensors.
        /// </summary>
        public enum AggregateSensorState {
            AllActive,
            SomeInitializing,
            NotAllOn
        }

        /// <summary>
        /// Duration in seconds for a sensor's initialization phase before it is considered fully active.
        /// </summary>
        private const float InitializationDuration = 1.0f;

        /// <summary>
        /// Indexed by sensor number, so both icon lists need at least four entries or
        /// UpdateSensorState throws.
        /// </summary>
        [SerializeField]
        private List<Image> BatteryIcons;

        [SerializeField]
        private List<Image> SignalIcons;

        /// <summary>
        /// Eight sprites chosen by battery reading in 12-point bands, index 0 for the lowest
        /// readings and 7 for readings above 84 up to 100.
        /// </summary>
        [SerializeField]
        private List<Sprite> battery;

        /// <summary>
        /// Four sprites chosen by RSSI band, index 0 for readings below 170 and 3 for readings
        /// above 205.
        /// </summary>
        [SerializeField]
        private List<Sprite> signal;

        [SerializeField]
        private Sprite noSignal;

        [SerializeField]
        private Sprite loadingSignal;

        [SerializeField]
        private Sprite emptyBattery;

        /// <summary>
        /// Array defaults leave every sensor in NoSignal, the first enum member, until Awake or the
        /// first update changes it.
        /// </summary>
        private SensorState[] _sensorStates = new SensorState[4];

        /// <summary>
        /// A sensor's timer is reset to zero when it enters Initializing and is only read in that
        /// state.
        /// </summary>
        private float[] _initializationTimers = new float[4];

        private void Awake() {
            LocationPointer.deviceStatus = this;
            if (ConnectionMonitor.Instance != null) {
                bool[] initialConnections = ConnectionMonitor.Instance.IsSensorConnected;
                // When the monitor is missing or reports fewer than four flags, every sensor keeps
                // the NoSignal default.
                if (initialConnections.Length >= 4) {
                    for (int i = 0; i < 4; i++) {
                        _sensorStates[i] = initialConnections[i] ? SensorState.Active : SensorState.NoSignal;
                    }
                }
            }
        }

        private void LateUpdate() {
            UpdateDeviceStatus();
        }

        private void UpdateDeviceStatus() {
            DataFromMatlab dataFromMatlab = LocationPointer.dataFromMatlab; // Keep local for error code
            int sensorError = dataFromMatlab.sensorError;
            // Without a monitor an all-false array is used, so every sensor that turns on goes
            // through the one-second initializing phase.
            bool[] knownConnectedStates = ConnectionMonitor.Instance != null ? ConnectionMonitor.Instance.IsSensorConnected : new bool[4];

            // Each body sensor is active for its own set of error codes, and the sets overlap: 16
            // marks sensors 0, 1 and 2 active at once, 20 marks 0 and 1, 24 marks 0 and 2, and 19
            // marks 1 and 2. Any code outside these sets leaves all three inactive.
            UpdateSensorState(0, sensorError == 28 || sensorError == 24 || sensorError == 20 || sensorError == 16, dataFromMatlab.masterSensor, knownConnectedStates[0]);
            UpdateSensorState(1, sensorError == 23 || sensorError == 19 || sensorError == 20 || sensorError == 16, dataFromMatlab.upperArmSensor, knownConnectedStates[1]);
            UpdateSensorState(2, sensorError == 27 || sensorError == 19 || sensorError == 24 || sensorError == 16, dataFromMatlab.forearmSensor, knownConnectedStates[2]);
            // The pad is judged by padStatus alone, and counts as active only when it equals 1.
            UpdateSensorState(3, dataFromMatlab.padStatus == 1f, dataFromMatlab.padSensor, knownConnectedStates[3]);
        }

        /// <summary>
        /// Core logic for updating a single sensor's UI and internal state.
        /// </summary>
        /// <param name="index">Index of the sensor.</param>
        /// <param name="isSensorActiveInMatlab">Whether the sensor is marked 'active' by the MATLAB part.</param>
        /// <param name="sensorData">Data for the sensor.</param>
        private void UpdateSensorState(int index, bool isSensorActiveInMatlab, SensorStatus sensorData, bool isKnownToBeActive) {
            Image batteryIcon = BatteryIcons[index];
            Image signalIcon = SignalIcons[index];

            switch (_sensorStates[index]) {
                case SensorState.NoSignal:
                    if (isSensorActiveInMatlab) {
                        // A sensor the monitor already reports as connected goes straight to
                        // Active and skips the initializing display.
                        if (isKnownToBeActive) {
                            _sensorStates[index] = SensorState.Active;
                            DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                        }
                        else {
                            _sensorStates[index] = SensorState.Initializing;
                            _initializationTimers[index] = 0f;
                            DisplayInitializingStatus(batteryIcon, signalIcon);
                        }
                    }
                    else {
                        DisplayNoSignal(batteryIcon, signalIcon);
                    }
                    break;

                case SensorState.Initializing:
                    // The MATLAB flag is not read in this state; the timer alone moves the sensor
                    // to Active after one second, which is about 60 frames at 60 fps.
                    _initializationTimers[index] += Time.deltaTime;
                    if (_initializationTimers[index] >= InitializationDuration) {
                        _sensorStates[index] = SensorState.Active;
                        DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                    }
                    else {
                        DisplayInitializingStatus(batteryIcon, signalIcon);
                    }
                    break;

                case SensorState.Active:
                    // Only an active sensor drops back to NoSignal here, and a later return of the
                    // flag starts the cycle again from the NoSignal case.
                    if (!isSensorActiveInMatlab) {
                        _sensorStates[index] = SensorState.NoSignal;
                        DisplayNoSignal(batteryIcon, signalIcon);
                    }
                    else {
                        DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                    }
                    break;
            }
        }

        private void DisplayNoSignal(Image batteryIcon, Image signalIcon) {
            batteryIcon.sprite = noSignal;
            batteryIcon.color = new Color32(186, 26, 26, 255);
            // Hiding the signal icon leaves only the battery icon to show the state;
            // DisplaySensorStatus enables it again.
            signalIcon.enabled = false;
        }

        private void DisplayInitializingStatus(Image batteryIcon, Image signalIcon) {
            batteryIcon.sprite = loadingSignal;
            batteryIcon.color = new Color32(7, 17, 22, 255);
            signalIcon.enabled = false;
        }

        private void DisplaySensorStatus(Image batteryIcon, Image signalIcon, SensorStatus sensor) {
            batteryIcon.color = new Color32(7, 17, 22, 255);
            signalIcon.enabled = true;

            // Each band is closed at its upper end, so a reading of 30 selects battery[2] and
            // exactly 12 still selects battery[0].
            if (sensor.batteryStatus <= 12f) {
                batteryIcon.sprite = battery[0];
            }
            else if (sensor.batteryStatus > 12f && sensor.batteryStatus <= 24f) {
                batteryIcon.sprite = battery[1];
            }
            else if (sensor.batteryStatus > 24f && sensor.batteryStatus <= 36f) {
                batteryIcon.sprite = battery[2];
            }
            else if (sensor.batteryStatus > 36f && sensor.batteryStatus <= 48f) {
                batteryIcon.sprite = battery[3];
            }
            else if (sensor.batteryStatus > 48f && sensor.batteryStatus <= 60f) {
                batteryIcon.sprite = battery[4];
            }
            else if (sensor.batteryStatus > 60f && sensor.batteryStatus <= 72f) {
                batteryIcon.sprite = battery[5];
            }
            else if (sensor.batteryStatus > 72f && sensor.batteryStatus <= 84f) {
                batteryIcon.sprite = battery[6];
            }
            else if (sensor.batteryStatus > 84f && sensor.batteryStatus <= 100f) {
                batteryIcon.sprite = battery[7];
            }

            // A reading of 200 falls in the band above 190 up to 205 and selects signal[2].
            if (sensor.rssiStatus < 170f) {
                signalIcon.sprite = this.signal[0];
            }
            else if (sensor.rssiStatus > 170f && sensor.rssiStatus <= 190f) {
                signalIcon.sprite = this.signal[1];
            }
            else if (sensor.rssiStatus > 190f && sensor.rssiStatus <= 205f) {
                signalIcon.sprite = this.signal[2];
            }
            else if (sensor.rssiStatus > 205f) {
                signalIcon.sprite = this.signal[3];
            }
        }

        /// <summary>
        /// Gets the aggregate state of the primary movement sensors (indices 0, 1, 2).
        /// Also considers the initialization phase.
        /// </summary>
        /// <returns>Primary sensors' state: AllActive, SomeInitializing, or NotAllOn.</returns>
        public AggregateSensorState GetAggregateState() {
            bool anyInitializing = false;
            for (int i = 0; i < 3; i++) {
                // NoSignal on any of the first three sensors returns at once, so the states
                // Active, Initializing, NoSignal give NotAllOn rather than SomeInitializing; the
                // pad at index 3 is never checked.
                if (_sensorStates[i] == SensorState.NoSignal) {
                    return AggregateSensorState.NotAllOn;
                }
                if (_sensorStates[i] == SensorState.Initializing) {
                    anyInitializing = true;
                }
            }

            if (anyInitializing) {
                return AggregateSensorState.SomeInitializing;
            }

            return AggregateSensorState.AllActive;
        }

        /// <summary>
        /// (BackwardCompatibility) Returns whether all primary movement sensors are active.
        /// </summary>
        public bool SensorStatusCheck() {
            // SomeInitializing counts as false, so this is true only once every initializing phase
            // among the three sensors has finished.
            return GetAggregateState() == AggregateSensorState.AllActive;
        }
    }
}
