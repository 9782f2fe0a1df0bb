/*
 * Drives a joint model's visual. The joint transform turns about its local Z axis to a given
 * angle, and one of two radial Images fills by angle/360 depending on the angle's sign. Ghost
 * Images and optional text labels mark the largest angles recorded so far. The caller uses
 * DrawAngle every frame, the two ghost setters when a new maximum is held, ResetValues when
 * measuring restarts, and Activate to show or hide the model. Labels start hidden in Awake and
 * appear only after a ghost setter runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assessmnets.ROM
{
    public class AssessmentROMModelJointController : MonoBehaviour
    {
        /// <summary>
        /// X and Y of the joint's local Euler rotation are always taken from here; only Z follows
        /// the drawn angle.
        /// </summary>
        [SerializeField]
        Vector3 _startRotation = Vector3.zero;

        [Header("Joint Settings")]
        [SerializeField]
        Transform _jointTransform;

        /// <summary>
        /// Toggled by Activate together with the status indicator and the first child.
        /// </summary>
        [SerializeField]
        GameObject CircleHolder;
        [SerializeField]
        Image _positiveCircle;
        [SerializeField]
        Image _positiveCircleGhost;
        [SerializeField]
        Image _negativeCircle;
        [SerializeField]
        Image _negativeCircleGhost;

        [SerializeField]
        TextMeshProUGUI _maxPositiveAngleText;
        [SerializeField]
        TextMeshProUGUI _maxNegativeAngleText;

        /// <summary>
        /// Public so the controller can reach the indicator through the model; it may be
        /// unassigned, and Activate checks for null.
        /// </summary>
        public ROMStatusIndicator statusIndicator;

        private void Awake()
        {
            // Both labels stay hidden until a ghost setter shows them, so no maximum is displayed
            // before one is recorded.
            if (_maxPositiveAngleText != null)
            {
                _maxPositiveAngleText.gameObject.SetActive(false);
            }
            if (_maxNegativeAngleText != null)
            {
                _maxNegativeAngleText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draws the angle on the model.
        /// </summary>
        /// <param name="angle">The angle to draw.</param>
        public void DrawAngle(float angle)
        {
            if (_jointTransform == null)
            {
                Debug.LogError("_jointTransform was null.");
                return;
            }

            _jointTransform.localEulerAngles = new Vector3(_startRotation.x, _startRotation.y, angle);
            // A full turn maps to fill 1: 90 degrees gives 0.25, and -45 gives -0.125, which the
            // branches below split by sign.
            float fill = angle / 360;

            // Only one circle is filled at a time, and the other is zeroed, so crossing zero never
            // leaves a stale arc on the opposite side.
            if (fill > 0)
            {
                _positiveCircle.fillAmount = fill;
                _negativeCircle.fillAmount = 0;
            }
            else if (fill < 0)
            {
                _positiveCircle.fillAmount = 0;
                // Negated so the negative circle gets a positive amount: -45 degrees becomes
                // 0.125.
                _negativeCircle.fillAmount = -fill;
            }
            else
            {
                _positiveCircle.fillAmount = 0;
                _negativeCircle.fillAmount = 0;
            }
        }

        /// <summary>
        /// Sets the positive circle ghost.
        /// </summary>
        /// <param name="angle">The angle to set.</param>
        public void SetPositiveCircleGhost(float angle)
        {
            if (_maxPositiveAngleText != null)
            {
                // The angle is printed as given with a degree sign; GenericJointROM passes a
                // positive magnitude for both sides.
                _maxPositiveAngleText.text = string.Format("{0}°", angle);
                _maxPositiveAngleText.gameObject.SetActive(true);
            }

            // 120 degrees gives about 0.333; a negative angle or one above 360 is logged and
            // clamped by GetValidFill.
            _positiveCircleGhost.fillAmount = GetValidFill(angle / 360f);
        }

        /// <summary>
        /// Sets the negative circle ghost.
        /// </summary>
        /// <param name="angle">The angle to set.</param>
        public void SetNegativeCircleGhost(float angle)
        {
            if (_maxNegativeAngleText != null)
            {
                _maxNegativeAngleText.text = string.Format("{0}°", angle);
                _maxNegativeAngleText.gameObject.SetActive(true);
            }

            // Expects a positive magnitude: a negative angle would be logged and clamped to an
            // empty ghost.
            _negativeCircleGhost.fillAmount = GetValidFill(angle / 360f);
        }

        /// <summary>
        /// Leaves values in [0, 1] unchanged; anything else is logged and clamped, so 1.2 becomes 1
        /// and -0.1 becomes 0.
        /// </summary>
        private float GetValidFill(float fill)
        {
            if (fill < 0 || fill > 1)
            {
                Debug.LogError(string.Format("Fill value {0} was outside [ 0, 1 ] range", fill));
                fill = Mathf.Clamp(fill, 0, 1);
            }

            return fill;
        }

        /// <summary>
        /// Resets the values.
        /// </summary>
        public void ResetValues()
        {
            // Clears live and ghost circles alike. The label texts are set to 0° before hiding, so
            // a stale maximum cannot show if they are re-enabled elsewhere.
            _positiveCircle.fillAmount = 0;
            _negativeCircle.fillAmount = 0;
            _positiveCircleGhost.fillAmount = 0;
            _negativeCircleGhost.fillAmount = 0;

            if (_maxPositiveAngleText != null)
            {
                _maxPositiveAngleText.text = string.Format("{0}°", 0);
                _maxPositiveAngleText.gameObject.SetActive(false);
            }
            if (_maxNegativeAngleText != null)
            {
                _maxNegativeAngleText.text = string.Format("{0}°", 0);
                _maxNegativeAngleText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the model as active / inactive.
        /// </summary>
        /// <param name="active">True is model should be active, otherwise - false</param>
        public void Activate(bool active)
        {
            // Activate status bar
            if (statusIndicator != null)
            {
                // Activate toggles the indicator, the circle holder and, when one exists, the
                // first child of this object; any further children keep their state.
                statusIndicator.gameObject.SetActive(active);
            }

            if (CircleHolder != null)
            {
                CircleHolder.SetActive(active);
            }

            // Check if there are any child objects
            if (transform.childCount > 0)
            {
                // Activate the first child object
                transform.GetChild(0).gameObject.SetActive(active);
            }
        }
    }
}
