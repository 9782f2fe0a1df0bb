using UnityEngine;
using UnityEngine.UI;
//***** This class is responsible to the rom/mouse controller *****/
namespace Control.Positioning {
    /// <summary>
    /// Calibration rubric with controls for the ROM and a Start Button
    /// After configuring ROM/Center the user can hit start and the game gui is shown
    /// </summary>
    public class RangeOfMotionSetter : MonoBehaviour {

        /// <summary>
        /// The ROM for X, Y axis, with +-, display on the game menu screen.
        /// </summary>
        [SerializeField]
        private GameObject _positionRomSetter;

        /// <summary>
        /// The ROM/force for Z axis display on the game menu screen.
        /// </summary>
        [SerializeField]
        private GameObject _rotationSetter;

        /// <summary>
        /// UI Back button on scene.
        /// </summary>
        [SerializeField]
        private Button _backButton;

        /// <summary>
        /// UI Forward button on scene.
        /// </summary>
        [SerializeField]
        private Button _forwardButton;

        void Update() {
            // The game audio listener is turned off on every frame while this screen is shown.
            if (gameObject.activeSelf && LocationPointer.scenarioLoader.gameControler != null)
                LocationPointer.scenarioLoader.gameControler.SetAudioListener(false);
        }
        /// <summary>
        /// Sets rom/center to the game menu screen when the object is disabled. (i.e. play button is clicked)
        /// </summary>
        void OnDisable() {
            // Audio is restored only while time is running, so closing this screen from a paused
            // game keeps it silent.
            if (!gameObject.activeSelf && LocationPointer.scenarioLoader.gameControler != null && Time.timeScale != 0f)
                LocationPointer.scenarioLoader.gameControler.SetAudioListener(true);
        }

        /// <summary>
        /// Sets the object to back to the menu after the game has been played
        /// </summary>
        public void SetupObject(UnityEngine.Events.UnityAction backButtonCall, UnityEngine.Events.UnityAction forwardButtonCall) {
            // AddListener stacks up; calling SetupObject twice without UpdateObject would fire
            // each callback twice.
            _backButton.onClick.AddListener(backButtonCall);
            _forwardButton.onClick.AddListener(forwardButtonCall);
            LocationPointer.handMovementScript.UpdateValues();
            // Joint mode shows the rotation setter; every other mode shows the X/Y position
            // setter.
            bool mode = LocationPointer.dataToMatlab.deviceMode == DeviceMode.JointMode;
            _positionRomSetter.SetActive(!mode);
            _rotationSetter.SetActive(mode);
        }

        /// <summary>
        /// Sets the object to back to the menu after the game has been played
        /// </summary>
        public void UpdateObject(UnityEngine.Events.UnityAction backButtonCall, UnityEngine.Events.UnityAction forwardButtonCall) {
            // Clearing first makes sure only the new callbacks remain.
            _backButton.onClick.RemoveAllListeners();
            _forwardButton.onClick.RemoveAllListeners();
            SetupObject(backButtonCall, forwardButtonCall);
        }

        /// <summary>
        /// restore rom display - after a selection, show updated settings
        /// </summary>
        /// <param name="result">Session Result - saved rom settings <see cref="SessionResult"/>.</param>
        public void RestoreLastROM(SessionResult result) {
            if (result == null) {
                return;
            }
            // Device mode 5 selects the rotation restore; every other mode restores position ROM
            // and force.
            if (result.deviceMode == 5) {
                _rotationSetter.GetComponent<RotationMovementAdjuster>().RestoreSettings(result);
            } else {
                _positionRomSetter.GetComponent<ROM2DMovementSetter>().RestoreSettings(result);
            }
        }

        /// <summary>
        /// Closes the application.
        /// </summary>
        public void ButtonQuiot() {
            Application.Quit();
        }
    }
}
