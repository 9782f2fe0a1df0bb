using UnityEngine;
using UnityEngine.EventSystems;

// This script is to be used for two UI Buttons - min and max bottom and top handles
namespace Control.Positioning {
    /// <summary>
    /// This script is attached to two prefab objects that needs to be linked to the main RotationMovementAdjuster componet
    /// These are the UI Buttonsattached to the orange bottom and top handles.
    /// Using the Drag methods they give the ability to move the handles and updaye main component values
    /// </summary>
    public class ButtonRotation : MonoBehaviour, IDragHandler, IBeginDragHandler {
        [SerializeField] private RectTransform _stickTransform; // The stick to calculate Z angle rotation. Have to use the stick since the parent may be moving to compute correct positions.
        private RectTransform _parentTransform; // Parent to calculate movement
        private RectTransform _rectTransform; // Self

        private RotationMovementAdjuster _mainController; // Controller
        private float _buttonMagnitude; // Distance between the center of the stick and the center of the button

        private Vector2 _offset = Vector2.zero; // Offset to center the handle regardless of the point of contact

        private bool _isTopButton; // Identify if it is the top button or bottom botton

        void Awake() {
            _parentTransform = (RectTransform)transform.parent;        
            _rectTransform = (RectTransform)transform;
            // The handle's distance from its parent is read once at start and kept as the radius
            // for every later move.
            _buttonMagnitude = _rectTransform.localPosition.magnitude;
        }

        /// <summary>
        /// Returns the stick rotation in Radian.
        /// </summary>
        public float GetZRotation() {
            // Wrapped to minus pi to pi so it can be compared with signed sphere angles.
            return Trigonometry.GetSignedValueRad(_stickTransform.rotation.eulerAngles.z * Mathf.Deg2Rad); // Get also negative values because need to compare with the sphere angle
        }

        /// <summary>
        /// Handles movement within the available ROM of the button allowed positions which has degree lower than >= 180 (bottom button) and <= 180 (top button)
        /// Secondly the points on screen will be mapped to canvas, where the origin is located on the center (0, 0), where the script to be placed needs to be as canvas child (not parent) in order to have proper mouse position in local rect. 
        /// For usability section, the points on screen are not intercepted, where only rotations (min -> backOrange <=> frontOrange -> max) located in range maximum / minimum, which can be seen when trying to hit the button between 30 and 150, these will be ignored.
        /// Additionally, it is part of the rule to ignore values being entered on top of the one where the ball rests, so a next desired value in range needs to be greater or lower than the current position to be updated.
        /// </summary>
        private void HandleMovement(Vector2 anchoredMousePosition) {
            // The pointer angle goes to the controller in degrees from 0 to 360; the returned
            // angle is used as radians below.
            float angle = _mainController.CheckMove(Trigonometry.GetUnsignedValueDeg(Trigonometry.GetCorrectAngle(anchoredMousePosition) * Mathf.Rad2Deg), _isTopButton); // Invokes the controller to get the accepted value or current value
            _rectTransform.localPosition = new Vector2(_buttonMagnitude * Mathf.Cos(angle), _buttonMagnitude * Mathf.Sin(angle)); // Translate the handle by the accepted angle using distance
            // A duration of 0 with ignored time scale makes the turn happen at once, even while
            // the game is paused.
            _stickTransform.LeanRotateZ(angle * Mathf.Rad2Deg, 0).setIgnoreTimeScale(true); // Rotate the stick by the accepted angle

            // Persisting the value on the zone adjuster for the top button
            if (_isTopButton) LocationPointer.menuController.ROMRotationTopHandleOffset = angle;
        }



        /// <summary>
        /// This function provides the ability for using a transliteration (for instance using mouse down held) on a button, given the MonoBehavior as shown https://docs.unity3d.com/ScriptReference/EventSystems.IBeginDragHandler.html
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) {
            Vector2 localPointerPosition;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition)) {
                // Keeping the grab offset stops the handle from jumping to where it was touched.
                _offset = localPointerPosition - _rectTransform.anchoredPosition; // For centralize the button on mouse return simply  mousePosition, however this center the handle (which is further away from the center, where the center of the stick is) for smoking of user interactions.
            }
        }

        /// <summary>
        /// This function provides the ability for using a transliteration (for instance using mouse down held) on a button, given the MonoBehavior as shown https://docs.unity3d.com/ScriptReference/EventSystems.IDragHandler.html
        /// </summary>
        public void OnDrag(PointerEventData eventData) {
            Vector2 localPointerPosition;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition)) {
                // Positions outside the parent plane are dropped and the handle stays still.
                HandleMovement(localPointerPosition - _offset);
            }
        }

        /// <summary>
        /// Sets the main controller for the button.
        /// </summary>
        /// <param name="mainController"> Received script instance as <see cref="RotationMovementAdjuster">RotationMovementAdjuster</see>.  </param>
        /// <param name="isTopButton"> A flag indicating for the top/bottom button. </param>
        public void SetMainScript(RotationMovementAdjuster mainController, bool isTopButton) {
            _mainController = mainController;
            _isTopButton = isTopButton;
        }

        /// <summary>
        /// Sets handle and stick positions by the accepted angle.
        /// </summary>
        /// <param name="newAngle"> angle value in rad <see cref="RotationMovementAdjuster">RotationMovementAdjuster</see>.  </param>
        public void SetButtonRotationRad(float newAngle) {
            _rectTransform.localPosition = new Vector2(_buttonMagnitude * Mathf.Cos(newAngle), _buttonMagnitude * Mathf.Sin(newAngle));
            _stickTransform.LeanRotateZ(newAngle * Mathf.Rad2Deg, 0).setIgnoreTimeScale(true); // Rotate the stick by the accepted angle
        }
    }
}
