using UnityEngine;
using UnityEngine.UI;
//***** This class is responsible to the control of the movement / rom adjuster *****/
namespace Control.Positioning {
    /// <summary>
    /// The visual control for the adjusting the 2D movement - ROM, Center, Force for X, Y, Z axis values.
    /// </summary>
    public class ROM2DMovementSetter : MonoBehaviour {
        /// <summary>
        /// Component that has the limits of the area to be reached
        /// </summary>
        [SerializeField]
        private ROM2DMovementAdjuster _movementAdjuster;

        /// <summary>
        /// Force increase button.
        /// </summary>
        [SerializeField] Button _forceIncrease;

        /// <summary>
        /// Force decrease button.
        /// </summary>
        [SerializeField] Button _forceDecrease;

        /// <summary>
        /// Background image of the 7 forces to increment.
        /// </summary>
        [SerializeField] GameObject _forceBar;

        /// <summary>
        /// The visual control layer which represents the force movement required to play a game.
        /// </summary>
        [SerializeField] private ForceSetter _force;

        /// <summary>
        /// Blue bar that controls which of the 7 forces that have to chose.
        /// </summary>
        [SerializeField] private Image _selectedForce;

        /// <summary>
        /// This method enables to bypass the force adjust functionality if need to
        /// </summary>
        void OnEnable() {
            // When force is off or the scenario does not use it, the controls are greyed with the
            // same faded blue that ForceSetter uses.
            if (!LocationPointer.dataToMatlab.IsForceUsed() || !ScenarioHasForceFunctionality()) {
                _force.enabled = false;
                _selectedForce.enabled = false;
                _forceIncrease.interactable = false;
                _forceDecrease.interactable = false;
                Color color = new Color(0.298f, 0.753f, 0.945f, 0.38f);
                _forceBar.GetComponent<Image>().color = color;
                // The first child of the bar is dimmed too, so that child must exist and have an
                // Image.
                _forceBar.transform.GetChild(0).GetComponent<Image>().color = color;
            }
        }

        /// <summary>
        /// This flag is used to control whether or not forceControlIsEnable needs to be checked.
        /// Needed to avoid the case where we would not begine the game.
        /// </summary>
        bool ScenarioHasForceFunctionality() {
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

        /// <summary>
        /// Resets HandMovementScript avoiding game gets played without calibration
        /// </summary>
        public void Center() {
            if (LocationPointer.handMovementScript != null) {
                LocationPointer.handMovementScript.SetCenter();
            }
        }

        /// <summary>
        /// Restore settings based on session result
        /// </summary>
        /// <param name="result">Session Result - saved rom settings <see cref="SessionResult"/>.</param>
        public void RestoreSettings(SessionResult result) {
            // ROM is restored before force, and these two steps do not depend on each other.
            _movementAdjuster.RestoreROM(result);
            _force.RestoreForce(result.force);
        }
    }
}
