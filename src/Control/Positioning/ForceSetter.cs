using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Control.Positioning {
    /// <summary>
    /// Handles the visual control layer which represents the force movement required to play a game.
    /// By default, when the script is awake it syncronizes its values with HandMovementScript values.
    /// 
    /// The top of the ball is for Z axis control - moving up/down.
    /// The bottom of ball controls the orientation of the thumb - which correlates with flexion / extension value
    /// </summary>
    public class ForceSetter : MonoBehaviour {


        /// <summary>
        /// The UI object that will increment/decrement according to the gauge chosen.
        /// </summary>
        [SerializeField] private RectTransform _blueForce;

        /// <summary>
        /// The UI object that will increment/decrement according to the gauge chosen.
        /// </summary>

        [SerializeField] private RectTransform _whiteIndicator;

        // Mininum position of the white control.
        private float _minWhitePosition = -230f;

        // Maximum position of the white control.
        private float _maxWhitePosition = 200f;

        // Minimum size of the blue control.
        private float _minForceDisplay = 30f;

        // Maximum size of the blue control.
        private float _maxForceDisplay = 500f;

        // Number of increments available on this gauge. Used capped.
        private int _increments = 7;

        // The distance between white indicator positions (values between 1 and 7).
        private float _incrementValue;

        // The current increment value (values between 1 and 7). Used capped.
        private int _currentIncrement = 1;

        // The pure force increment already updated on the hand movement script (no calcs).
        private float _rawForceIncrement = 2.4f;

        /// <summary>
        /// Color that represents an enabled BLUE.
        /// </summary>
        private Color _enabledColor = new Color(0.2980392f, 0.7529412f, 0.945098f, 1);

        /// <summary>
        /// Color that represents a disabled BLUE.
        /// </summary>
        private Color _disabledColor = new Color(0.298f, 0.753f, 0.945f, 0.38f);

        // Hand movement script instance.
        private HandMovementScript _handMovementScript;

        /// <summary>
        /// Awake reads the stored increment before any checks, so the value is kept for all modes,
        /// even when force is turned off.
        /// </summary>
        void Awake() {
            // The difference between the max and the min position on the white indicator
            _incrementValue = (_maxWhitePosition - _minWhitePosition) / _increments;
            // _incrementValue is (200 - -230) / 7, about 61.43 units per step, so step 7 puts the
            // indicator at 200.
            _currentIncrement = LocationPointer.menuController.forceIncrement;
            if (LocationPointer.handMovementScript == null || !ScenarioHasForceFunctionality())
                return;
            if (LocationPointer.handMovementScript.deviceModeValue == DeviceMode.VerticalBimanual) {

                // Force only applies on the vertical bimanual device; increment 0 turns it off.
                LocationPointer.handMovementScript.forceEnabled = _currentIncrement > 0;
                _whiteIndicator.localPosition = new Vector2(_whiteIndicator.localPosition.x, _minWhitePosition + _currentIncrement * _incrementValue);
                // The threshold is the step times 2.4, for example step 3 gives 7.2.
                LocationPointer.handMovementScript.forceTreshold = _currentIncrement * _rawForceIncrement;
            } else {
                // Any other device mode, or a scenario without force, leaves force disabled here;
                // Update below keeps it disabled in those cases.
                LocationPointer.handMovementScript.forceEnabled = false;
            }
        }

        /// <summary>
        /// This flag is used to control whether or not forceControlIsEnable needs to be checked.
        /// Needed to avoid the case where we would not begine the game.
        /// </summary>
        bool ScenarioHasForceFunctionality() {
            // Force is offered only for scenarios listed below; an undefined game counts as having
            // none.
            if (LocationPointer.scenarioLoader == null || !LocationPointer.scenarioLoader.IsGameDefined())
                return false;
            switch (LocationPointer.scenarioLoader.GetCurrentGame()) {
                case TherapyScenarios.Garden:
                case TherapyScenarios.FruitPicker:
                case TherapyScenarios.SlidePuzzle:
                case TherapyScenarios.SimonSays:
                case TherapyScenarios.Match3:
                case TherapyScenarios.Memory:
                case TherapyScenarios.Snowball:
                case TherapyScenarios.Puzzle:
                case TherapyScenarios.Marketplace:
                case TherapyScenarios.RocketDelivery:
                case TherapyScenarios.Shop:
                case TherapyScenarios.ReachAndMatch:
                case TherapyScenarios.WhackAMole:
                    return true;
            }
            return false;
        }

        void Start() {
            _handMovementScript = LocationPointer.handMovementScript;
            // Joint mode uses rotation instead, so the whole gauge hides itself there.
            bool state = _handMovementScript.deviceModeValue != DeviceMode.JointMode;
            gameObject.SetActive(state);
            LocationPointer.handMovementScript.forceTreshold = _currentIncrement * _rawForceIncrement;
        }
        void Update() {
            // Set every frame from the increment, keeping the mode-based rule chosen in Awake.
            LocationPointer.handMovementScript.forceEnabled = _currentIncrement > 0
                && LocationPointer.handMovementScript.deviceModeValue == DeviceMode.VerticalBimanual
                && ScenarioHasForceFunctionality();
            HandleSquezeForce();
            // The gauge color is changed only when force is in use, and stays dim when the
            // increment is 0 or the scenario has no force.
            if (LocationPointer.dataToMatlab.IsForceUsed()) {
                if (_currentIncrement > 0 && ScenarioHasForceFunctionality()) {
                    _blueForce.GetComponent<Image>().color = _enabledColor;
                } else {
                    _blueForce.GetComponent<Image>().color = _disabledColor;
                }
            }
        }

        /// <summary>
        /// Adjusts the UI sliders for rendering the ui in gameplay.
        /// </summary>
        private void HandleSquezeForce() {
            // The negated squeeze y input is mapped from 0 to 18 onto 30 to 500 units of bar
            // height, for example 9 gives 265; the value is then clamped so readings out of range
            // never overflow the bar.
            float value = (-LocationPointer.handMovementScript.rawSquezeForce.y).TranslateRange(0, 18, _minForceDisplay, _maxForceDisplay);
            if (value < _minForceDisplay) value = _minForceDisplay;
            else if (value > _maxForceDisplay) value = _maxForceDisplay;
            _blueForce.sizeDelta = new Vector2(_blueForce.sizeDelta.x, value); // thumb flexion + extension
        }
        /// <summary>
        /// Raise the white indicator (when player raises +).
        /// </summary>
        public void RaiseWhiteLine() {
            // Steps stop at 7, the top of the gauge.
            if (_currentIncrement < _increments) {
                _currentIncrement += 1;
                _whiteIndicator.localPosition = new Vector2(_whiteIndicator.localPosition.x, _minWhitePosition + _currentIncrement * _incrementValue);
                LocationPointer.handMovementScript.forceTreshold = _currentIncrement * _rawForceIncrement;
                // The step is written back to the menu controller so the next ForceSetter starts
                // from it.
                LocationPointer.menuController.forceIncrement = _currentIncrement;
            }
        }
        /// <summary>
        /// Lower the white indicator (when player lowers -).
        /// </summary>
        public void LowerWhiteLine() {
            // Step 0 is allowed and means force is off.
            if (_currentIncrement > 0) {
                _currentIncrement -= 1;
                _whiteIndicator.localPosition = new Vector2(_whiteIndicator.localPosition.x, _minWhitePosition + _currentIncrement * _incrementValue);
                LocationPointer.handMovementScript.forceTreshold = _currentIncrement * _rawForceIncrement;
                LocationPointer.menuController.forceIncrement = _currentIncrement;
            }
        }

        /// <summary>
        /// Restore force values based on a raw force value given.
        /// </summary>
        /// <param name="value"> the value saved by the previous user </param>
        public void RestoreForce(float value) {
            LocationPointer.handMovementScript.forceTreshold = value;
            // This inverse matches the forward rule of step times 2.4; for example 7.2 restores
            // step 3.
            _currentIncrement = Mathf.RoundToInt(value / _rawForceIncrement);
            _whiteIndicator.localPosition = new Vector2(_whiteIndicator.localPosition.x, _minWhitePosition + _currentIncrement * _incrementValue);
        }
    }
}
