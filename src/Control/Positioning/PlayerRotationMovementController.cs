using UnityEngine;

namespace Control.Positioning {
    /// <summary>
    /// Handles visual rotation of the connected 2D object / throughout the game, controlling its orientation based on the hand movement in joint mode.
    ///
    /// The script overrides the object settings, on update method.
    /// Since the main control on rotation is over the joystick, the script needs to control the GameObject  
    /// </summary>
    public class PlayerRotationMovementController : MonoBehaviour {

        /// <summary>
        /// Looked up lazily on first use in joint mode.
        /// </summary>
        RectTransform _rectTransform;
        private void Update() {
            SetRotation();
        }

        /// <summary>
        /// This function sets the rotation of the object using local values from hand movement on update.
        /// </summary>
        private void SetRotation() {
            HandMovementScript hand = LocationPointer.handMovementScript;
            if (hand != null && hand.deviceModeValue == DeviceMode.JointMode) {
                if (_rectTransform == null)
                    _rectTransform = GetComponent<RectTransform>();
                float angle = Trigonometry.RadiansToDegrees(hand.romAngleRotation);
                // The angle is applied at once each frame, and only in joint mode; in other modes
                // the last rotation is kept.
                _rectTransform.LeanRotateZ(Trigonometry.GetUnsignedValueDeg(angle), 0).setIgnoreTimeScale(true);
            }
        }
    }
}
