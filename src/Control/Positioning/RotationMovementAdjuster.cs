/*
 * Lets the user set a rotational range of motion with two draggable handles. Each frame, the arc
 * between the handles becomes the center offset and half-angle on the shared hand movement script
 * and is stored back as calibration. Handle moves go through CheckMove, which keeps the arc
 * between 20° and 150°. The handles can also be reset symmetrically around a new center or
 * restored from a saved session result.
 */
using TMPro;
using UnityEngine;

namespace Control.Positioning
{

    public class RotationMovementAdjuster : MonoBehaviour
    {
        [SerializeField]
        private ButtonRotation _topButton;

        [SerializeField]
        private ButtonRotation _lowerButton;

        [SerializeField]
        private TextMeshProUGUI _angleText;

        /// <summary>
        /// These are the smallest and largest arcs, in degrees, that a handle may open relative to
        /// the other handle; CheckMove enforces them.
        /// </summary>
        private float _minROMAngle = 20f;

        private float _maxButtonRotationOffset = 150f;

        private void Awake()
        {
            // The flag tells each handle whether it is the top one, which selects the branch
            // CheckMove uses for it.
            this._topButton.SetMainScript(this, true);
            this._lowerButton.SetMainScript(this, false);
        }

        private void Start()
        {
            // Copies the saved half-angle and offset into the movement script before the handles
            // are placed from saved values.
            LocationPointer.handMovementScript.maxHalfAngle = LocationPointer.menuController.ROMRotationMaxHalfAngle;
            LocationPointer.handMovementScript.romAngleOffset = LocationPointer.menuController.ROMRotationMovementIndicatorOffset;
            this.SetInitialRotations();
        }

        private void Update()
        {
            // This is a one-shot request: the handles are re-placed and the flag is cleared so the
            // reset happens once.
            if (LocationPointer.handMovementScript.changeRotationHandlePositions)
            {
                this.SetInitialRotations();
                LocationPointer.handMovementScript.changeRotationHandlePositions = false;
            }
            this.SetCenterIndicator();
        }

        private void SetCenterIndicator()
        {
            float positiveTopAngle = Trigonometry.GetUnsignedValueDeg(Trigonometry.RadiansToDegrees(this.GetTopAngle()));
            float positiveLowerAngle = Trigonometry.GetUnsignedValueDeg(Trigonometry.RadiansToDegrees(this.GetLowerAngle()));

            // we handle when the top is on 0 degrees position
            float signedDifferenceAngle;
            // Measures the arc counterclockwise from the lower handle to the top handle, including
            // across 0°: with top at 30° and lower at 330°, the else branch gives 360 − 300 = 60°.
            if (positiveTopAngle >= positiveLowerAngle)
            {
                signedDifferenceAngle = Trigonometry.GetUnsignedValueDeg(positiveTopAngle - positiveLowerAngle);
            }
            else
            {
                signedDifferenceAngle = 360f - Trigonometry.GetUnsignedValueDeg(positiveLowerAngle - positiveTopAngle);
            }

            float halfAngle = signedDifferenceAngle / 2f;
            // The center is the top angle minus half the arc, 30 − 30 = 0° in that example;
            // 0.017453292 is π/180, so the half-angle is stored in radians.
            LocationPointer.handMovementScript.angleOffset = Trigonometry.GetSignedValueRad(Trigonometry.DegreesToRadians(positiveTopAngle - signedDifferenceAngle / 2f));
            LocationPointer.handMovementScript.maxHalfAngle = halfAngle * 0.017453292f;

            this._angleText.text = StringFormatter.formatFloat(signedDifferenceAngle, "F0") + "°";

            // setting max half angle in the calibration to be the visual part of ROM movement
            LocationPointer.menuController.ROMRotationMaxHalfAngle = LocationPointer.handMovementScript.maxHalfAngle;
        }

        public float CheckMove(float newAngle, bool isTopButton)
        {
            float currentAngle;
            float minAngle;
            float maxAngle;
            if (isTopButton)
            {
                // The top handle's window lies 20° to 150° above the lower handle, so with the
                // lower handle at 0° it allows 20°–150°; the lower handle mirrors this below the
                // top one.
                float otherAngleDeg = Trigonometry.GetCorrectAngleDeg(this._lowerButton.GetComponent<RectTransform>().anchoredPosition);
                minAngle = otherAngleDeg + this._minROMAngle;
                maxAngle = otherAngleDeg + this._maxButtonRotationOffset;
                currentAngle = Trigonometry.GetCorrectAngleDeg(this._topButton.GetComponent<RectTransform>().anchoredPosition);
            }
            else
            {
                float otherAngleDeg = Trigonometry.GetCorrectAngleDeg(this._topButton.GetComponent<RectTransform>().anchoredPosition);
                minAngle = otherAngleDeg - this._maxButtonRotationOffset;
                maxAngle = otherAngleDeg - this._minROMAngle;
                currentAngle = Trigonometry.GetCorrectAngleDeg(this._lowerButton.GetComponent<RectTransform>().anchoredPosition);
            }

            // new calculated angle
            float finalAngle;
            if (EllevikMathf.IsAngleInsideRange(newAngle, minAngle, maxAngle))
            {
                finalAngle = newAngle;
            }
            else
            { 
                // A move outside the window snaps to the nearer bound instead of being refused.
                finalAngle = this.ModifyButtonAngle(currentAngle, minAngle, maxAngle);
            }
            return Trigonometry.GetSignedValueRad(finalAngle * 0.017453292f);
        }

        private float ModifyButtonAngle(float currentAngle, float minAngle, float maxAngle)
        {
            // checking if we can use max angle
            float differenceAngle = Mathf.Abs(currentAngle - maxAngle);
            // Each bound's distance is measured both as plain degrees and in signed form, and the
            // smaller is kept, so a bound across the 0°/360° seam is not judged far away.
            float differenceAngleSigned = Mathf.Abs(Trigonometry.GetSignedValueDeg(currentAngle) - Trigonometry.GetSignedValueDeg(maxAngle));
            float lesserMAxAngle = differenceAngle <= differenceAngleSigned ? differenceAngle : differenceAngleSigned;

            // checking if we can use min angle
            float differenceBelowAngle = Mathf.Abs(currentAngle - minAngle);
            float differenceAngleSignedBelow = Mathf.Abs(Trigonometry.GetSignedValueDeg(currentAngle) - Trigonometry.GetSignedValueDeg(minAngle));
            float lesserMinAngle = differenceBelowAngle <= differenceAngleSignedBelow ? differenceBelowAngle : differenceAngleSignedBelow;

            // With current 170°, max 150° and min 20°, the distances are 20 against 150, so max is
            // returned; ties also go to max.
            if (lesserMAxAngle <= lesserMinAngle)
            {
                return maxAngle;
            }
            else
            {
                return minAngle;
            }
        }


        public void SetCenter()
        {
            // Read before SetROMRotationCenter runs, then raised to at least 20°: a 5° half-angle
            // gives 10°, which is raised to 20°, placing the handles at ±10°.
            float twiceOfMaxHalfAngle = 2 * Trigonometry.RadiansToDegrees(LocationPointer.handMovementScript.maxHalfAngle);
            
            LocationPointer.handMovementScript.SetROMRotationCenter();


            // we set minimal angle if it's smaller than minimal ROM angle
            if (twiceOfMaxHalfAngle < this._minROMAngle)
            {
                twiceOfMaxHalfAngle = this._minROMAngle;
            }

            float halvedAngle = Trigonometry.DegreesToRadians(twiceOfMaxHalfAngle) / 2f;
            this._topButton.SetButtonRotationRad(Trigonometry.FixAngleRad(halvedAngle));
            this._lowerButton.SetButtonRotationRad(Trigonometry.FixAngleRad((-halvedAngle)));
        }

        public void RestoreSettings(SessionResult result)
        {
            LocationPointer.handMovementScript.maxHalfAngle = LocationPointer.menuController.ROMRotationMaxHalfAngle;
            float startingAngle = LocationPointer.handMovementScript.romAngleRotation;

            // first we set the initial buttons
            this.SetCenter();

            // romX is treated as degrees on either side of the stored starting rotation, replacing
            // the positions SetCenter just set.
            this._topButton.SetButtonRotationRad(Trigonometry.FixAngleRad(startingAngle + result.romX * 0.017453292f));
            this._lowerButton.SetButtonRotationRad(Trigonometry.FixAngleRad(startingAngle - result.romX * 0.017453292f));
        }

        private void SetInitialRotations()
        {
            float topRotation = LocationPointer.menuController.ROMRotationTopHandleOffset;
            this._topButton.SetButtonRotationRad(topRotation);
            // The lower handle sits one full arc, twice the saved half-angle, below the top
            // handle.
            this._lowerButton.SetButtonRotationRad(topRotation - 2f * LocationPointer.menuController.ROMRotationMaxHalfAngle);
        }

        public float GetTopAngle()
        {
            return this._topButton.GetZRotation();
        }

        public float GetLowerAngle()
        {
            return this._lowerButton.GetZRotation();
        }
    }

}
