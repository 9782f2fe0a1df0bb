using UnityEngine;
//***** This class is responsible to control the movement of the hands on the first scenario *****/
namespace Control.Positioning {
    /// <summary>
    /// Class that controls the ROM used on the first patient scene according to the buttons (i.e. 2D movements on screen)
    /// </summary>
    public class ROM2DMovementAdjuster : MonoBehaviour {

        /// <summary>
        /// Minimal value and stick distance
        /// </summary>
        public float MinPosition = 125f;

        /// <summary>
        /// Maximal value and stick distance
        /// </summary>
        public float MaxPositions = 300f;

        /// <summary>
        /// UI object that controls the ROM used
        /// </summary>
        [SerializeField]
        private RectTransform _selectedRomBar;

        [SerializeField]
        private RectTransform _selectedRomSquare;

        /// <summary>
        /// Current value for ROM usded
        /// </summary>
        private int _currentROM;

        void Awake() {
            _currentROM = LocationPointer.menuController.ROMIncrement;
            // Bar height runs from 30 at step 0 to 500 at step 7, about 67.1 per step; the square
            // side runs from 250 to 600 in steps of 50.
            _selectedRomBar.sizeDelta = new Vector2(40, 30f + _currentROM * 470f / 7f);
            _selectedRomSquare.sizeDelta = new Vector2(250 + _currentROM * 50, 250 + _currentROM * 50);
            // The hand script's reach is kept equal to the square width; every place that resizes
            // the square repeats this call.
            LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
        }

        void Start() {
            _selectedRomBar.sizeDelta = new Vector2(40, 30f + _currentROM * 470f / 7f);
            _selectedRomSquare.sizeDelta = new Vector2(250 + _currentROM * 50, 250 + _currentROM * 50);
            // Start writes the step back and reapplies sizes, so the state is right after other
            // Awake calls run.
            LocationPointer.menuController.ROMIncrement = _currentROM;
            LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
        }

        /// <summary>
        /// Getter of the size.
        /// </summary>
        public float GetSize() {
            return _selectedRomSquare.sizeDelta.x;
        }

        /// <summary>
        /// Function that increases the ROM set. 
        /// </summary>
        public void IncreaseROM() {
            AdjustROM(true);
        }

        /// <summary>
        /// Function that decreases the ROM set. 
        /// </summary>
        public void DecreaseROM() {
            AdjustROM(false);
        }
        void OnEnable() {
            // Re-sent on each enable, because another screen may have changed the reach in
            // between.
            LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
        }

        /// <summary>
        /// Method to adjust the ROM on screen, given the increase flag. Creates the square and the bar to use.
        /// </summary>
        /// <param name="increase">Defines increase/decrease</param>
        private void AdjustROM(bool increase) {
            if (increase) {
                // Steps are kept within 0 to 7 so both sizes stay in range.
                if (_currentROM < 7) {
                    _currentROM += 1;
                    _selectedRomBar.sizeDelta = new Vector2(40, 30f + _currentROM * 470f / 7f);
                    _selectedRomSquare.sizeDelta = new Vector2(250 + _currentROM * 50, 250 + _currentROM * 50);
                    LocationPointer.menuController.ROMIncrement = _currentROM;
                    LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
                }
            } else {
                if (_currentROM > 0) {
                    _currentROM -= 1;
                    _selectedRomBar.sizeDelta = new Vector2(40, 30f + _currentROM * 470f / 7f);
                    _selectedRomSquare.sizeDelta = new Vector2(250 + _currentROM * 50, 250 + _currentROM * 50);
                    LocationPointer.menuController.ROMIncrement = _currentROM;
                    LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
                }
            }
        }

        /// <summary>
        /// Restore rom values after new selection.
        /// </summary>
        /// <param name="result">Session Result - saved rom settings <see cref="SessionResult"/>.</param>

        public void RestoreROM(SessionResult result) {
            // The square takes the saved romX and romY directly, while the bar uses the menu step,
            // so the two can disagree.
            _selectedRomSquare.sizeDelta = new Vector2(result.romX, result.romY);
            _currentROM = LocationPointer.menuController.ROMIncrement;
            _selectedRomBar.sizeDelta = new Vector2(40, 30f + _currentROM * 470f / 7f);
            LocationPointer.handMovementScript.UpdateMaxPositionDistance(_selectedRomSquare.sizeDelta.x);
        }
    }
}
