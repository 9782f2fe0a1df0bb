using UnityEngine;
//***** This class is responsible to control the blue ball movement in the scene *****/
namespace Control.Positioning {
    /// <summary>
    /// Provides controls for visual movement of a 2D object carring the kinetic data.
    /// Simplest form of positioning where the mouse is used to move the ball and the z position is controlled by the script.
    /// The user needs to move the sticks in order to move the ball on the x,y axis and manage z position.
    /// </summary>
    public class Player2DMovementController : MonoBehaviour {

        /// <summary>
        /// Component that has the limits of the area to be reached
        /// </summary>
        [SerializeField]
        private ROM2DMovementAdjuster _movementAdjuster;

        RectTransform _rectTransform;

        void Awake() {
            // The cast requires this object to have a RectTransform, so it must sit in a UI
            // canvas.
            _rectTransform = (RectTransform)transform;
        }

        void Update() {
            _rectTransform.localPosition = GetRawPosition();
        }


        /// <summary>
        /// This function gets the values from the joysticks and creates a list with them, regarding the game mode (driect sum or using the buttons as base).
        /// This logic adds both joystick plus the down joystick/button.
        /// </summary>
        /// <returns> Vector3 (x, y, z) - raw positions </returns>
        private Vector3 GetRawPosition() {
            HandMovementScript hand = LocationPointer.handMovementScript;
            // With no hand script the ball sits at the origin.
            if (LocationPointer.handMovementScript == null) return new Vector3();
            float x = 0f, y = 0f;

            switch (LocationPointer.handMovementScript.deviceModeValue) {
                case DeviceMode.VerticalUnimanual:
                case DeviceMode.VerticalBimanual:
                    // Vertical and pad devices share the 3000 scale; the sphere uses 25. Any other
                    // mode keeps x and y at 0.
                    x = hand.rawPosition.x * 3000f;
                    y = hand.rawPosition.y * 3000f;
                    break;
                case DeviceMode.PadUnimanual:
                case DeviceMode.PadBimanual:
                    x = hand.rawPosition.x * 3000f;
                    y = hand.rawPosition.y * 3000f;
                    break;
                case DeviceMode.SupportSphere:
                    x = hand.rawPosition.x * 25f;
                    y = hand.rawPosition.y * 25f;
                    break;
            }
            // Each axis is clamped on its own to plus or minus MaxPositions, so the reachable area
            // is a square, not a circle.
            if (x > _movementAdjuster.MaxPositions) x = _movementAdjuster.MaxPositions;
            else if (x < -_movementAdjuster.MaxPositions) x = -_movementAdjuster.MaxPositions;
            if (y > _movementAdjuster.MaxPositions) y = _movementAdjuster.MaxPositions;
            else if (y < -_movementAdjuster.MaxPositions) y = -_movementAdjuster.MaxPositions;
            // Z is taken from the world position but assigned as local, so it only matches when
            // the parent has no Z offset.
            return new Vector3(x, y, transform.position.z);
        }
    }
}
