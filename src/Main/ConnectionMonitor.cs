/*
 * Polls the sensor status in Control.LocationPointer.dataFromMatlab each frame. When the Master,
 * Upper Arm or Forearm sensor drops out, it shows a popup on a registered canvas and enters a
 * paused state. One instance persists across scenes, and nothing is checked until a scene's
 * overlay calls RegisterUiCanvas. Each scene load re-arms a one-time initial check. While paused,
 * Update only polls until all three sensors report connected, then ResumeGame hides the popup and
 * resets the state. The pad state is recorded but never raises the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Control;

namespace Main
{
    public class ConnectionMonitor : MonoBehaviour
    {
        public static ConnectionMonitor Instance { get; private set; }
        
        /// <summary>
        /// Refreshed by the checks while not paused. ResumeGame sets every entry to true.
        /// </summary>
        public bool[] IsSensorConnected { get; private set; } = new bool[4]; // 0=Master, 1=Ua, 2=Fa, 3=Pad
        private readonly string[] sensorNames = { "Master", "Upper Arm", "Forearm", "Pad" };
        /// <summary>
        /// States from the previous check, used for edge detection. Starting all true means a
        /// sensor seen disconnected at the first comparison counts as a fresh drop.
        /// </summary>
        private readonly bool[] _lastFrameSensorConnected = new bool[] { true, true, true, true };

        [Header("Assign in Inspector")]
        [SerializeField] private GameObject disconnectionPopupPrefab;
        
        [Header("Scene Management")]
        [SerializeField] private string mainMenuSceneName = "MainMenu";
        
        private Transform _uiCanvasTransform;
        private GameObject _popupInstance;
        private bool _isPausedByConnectionLoss = false;
        private bool _initialCheckPerformed = false;

        private void Awake()
        {
            // The first instance becomes the persistent singleton, and any later copy, such as one
            // in a reloaded scene, destroys itself.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        
        /// <summary>
        /// Clearing the canvas on the main menu stops all checks there until another scene
        /// registers a canvas.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Reset when returning to main menu
            if (scene.name == mainMenuSceneName)
            {
                _uiCanvasTransform = null;
            }
            
            // Reset initial check flag for all scenes
            _initialCheckPerformed = false;
        }

        public void RegisterUiCanvas(Transform canvasTransform)
        {
            _uiCanvasTransform = canvasTransform;
        }

        private void Update()
        {
            // Without a registered canvas, neither the checks nor the pause logic run.
            if (_uiCanvasTransform == null) return;
            
            // Perform initial sensor check once when data becomes available
            if (!_initialCheckPerformed)
            {
                // The flag is set even if the check returned early because no data existed yet, so
                // later drops are caught only by CheckForDisconnection's edge comparison.
                InitialSensorCheck();
                _initialCheckPerformed = true;
            }
            
            if (_isPausedByConnectionLoss)
            {
                CheckForReconnection();
            }
            else
            {
                CheckForDisconnection();
            }
        }

        private void InitialSensorCheck()
        {
            if (Control.LocationPointer.dataFromMatlab == null) return;
            
            // A sensor counts as connected only when sensorError equals one of its four listed
            // codes. For example, 20 marks Master and Upper Arm connected but Forearm
            // disconnected, so the Forearm popup (index 2) is shown.
            var data = Control.LocationPointer.dataFromMatlab;
            
            // Update sensor connection states based on sensor errors
            IsSensorConnected[0] = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16); // Master
            IsSensorConnected[1] = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16); // Upper Arm
            IsSensorConnected[2] = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16); // Forearm
            IsSensorConnected[3] = (data.padStatus == 1); // Pad

            // Initialize last frame states
            for (int i = 0; i < IsSensorConnected.Length; i++)
            {
                // Seeding the previous states here makes CheckForDisconnection react only to later
                // changes. A sensor that is already down is caught by the direct check below
                // instead.
                _lastFrameSensorConnected[i] = IsSensorConnected[i];
            }
            
            // Check Master, Upper Arm, Forearm
            for (int i = 0; i < 3; i++)
            {
                // Only the first failing sensor, in order Master, Upper Arm, Forearm, is reported.
                if (!IsSensorConnected[i])
                {
                    TriggerPauseAndPopup(i, sensorNames[i]);
                    break; // Only show one popup at a time
                }
            }
        }

        private void CheckForDisconnection()
        {
            if (Control.LocationPointer.dataFromMatlab == null) return;
            
            var data = Control.LocationPointer.dataFromMatlab;
            
            // Update sensor connection states based on sensor errors
            IsSensorConnected[0] = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16); // Master
            IsSensorConnected[1] = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16); // Upper Arm
            IsSensorConnected[2] = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16); // Forearm
            IsSensorConnected[3] = (data.padStatus == 1); // Pad

            // Only a connected-to-disconnected transition triggers, so a sensor that stays down
            // does not reopen the popup every frame. Index 3, the pad, is excluded.
            for (int i = 0; i < 3; i++) // Check Master, Ua, Fa
            {
                if (_lastFrameSensorConnected[i] && !IsSensorConnected[i])
                {
                    TriggerPauseAndPopup(i, sensorNames[i]);
                    // Update last frame states and return early
                    for (int j = 0; j < IsSensorConnected.Length; j++)
                    {
                        // The baseline is still updated before returning early, so every state,
                        // including ones after the failing sensor, matches this frame.
                        _lastFrameSensorConnected[j] = IsSensorConnected[j];
                    }
                    return;
                }
            }

            // Update last frame states
            for (int i = 0; i < IsSensorConnected.Length; i++)
            {
                _lastFrameSensorConnected[i] = IsSensorConnected[i];
            }
        }
        
        private void TriggerPauseAndPopup(int sensorIndex, string failedSensorName)
        {
            // This flag switches Update to CheckForReconnection. It is set even when no popup can
            // be shown because the canvas or prefab is missing.
            _isPausedByConnectionLoss = true;

            if (_uiCanvasTransform != null && disconnectionPopupPrefab != null)
            {
                if (_popupInstance == null)
                {
                    // The popup is created once under the canvas and reused on later drops.
                    _popupInstance = Instantiate(disconnectionPopupPrefab, _uiCanvasTransform);
                }
                _popupInstance.SetActive(true);
                
                var popupController = _popupInstance.GetComponent<SensorDisconnectPopup>();
                if (popupController != null)
                {
                    popupController.Show(sensorIndex, failedSensorName);
                }
            }
        }

        private void CheckForReconnection()
        {
            if (Control.LocationPointer.dataFromMatlab == null) return;
            
            var data = Control.LocationPointer.dataFromMatlab;
            
            // Update sensor connection states based on sensor errors
            bool master = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16); // Master
            bool upperArm = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16); // Upper Arm
            bool forearm = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16); // Forearm

            // All three sensors must be connected at once, and the pad is ignored. Among the
            // listed codes only 16 satisfies all three. With 20, for example, Forearm is still
            // false and the pause continues.
            if (master && upperArm && forearm)
            {
                ResumeGame();
            }
        }
        
        /// <summary>
        /// This method is public, so it can end the pause without the sensors being re-read.
        /// </summary>
        public void ResumeGame()
        {
            if (_popupInstance != null)
            {
                _popupInstance.SetActive(false);
            }
            
            _isPausedByConnectionLoss = false;
            
            // Ensure last frame states are in sync with current sensor states after resuming
            for (int i = 0; i < IsSensorConnected.Length; i++)
            {
                // Every entry is forced to true, pad included. The next CheckForDisconnection
                // therefore compares against all-true, and a sensor still down triggers the popup
                // again.
                IsSensorConnected[i] = true; // Force all sensors to be considered connected
                _lastFrameSensorConnected[i] = true; // Also update the last frame state
            }
        }
    }
}
