/*
 * Shows the arm power ratio as two opposing bars. The ratio's x value, scaled by 1.2, widens one
 * bar when it is positive and the other when it is negative, with a dead zone around zero where
 * both bars stay empty. Which screen side counts as positive follows the selected arm.
 */
using UnityEngine;
namespace Control.ROM
{
    public class ForceHandler : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _leftBar;

        [SerializeField]
        private RectTransform _rightBar;

        [SerializeField]
        private Color _positiveColor = new Color32(26, 186, 114, 255);

        [SerializeField]
        private Color _negativeColor = new Color32(186, 26, 26, 255);

        private const float DetectableValueTreshold = 0.2f; // ps areas with this value won't be visible

        private const float MaxWidth = 320f;

        private RectTransform _positiveValue;

        private RectTransform _negativeValue;

        private void Awake()
        {
            // With the left arm, the left bar shows positive values; for any other arm the sides
            // swap.
            if(LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                this._positiveValue = this._leftBar;
                this._negativeValue = this._rightBar;
            }
            else
            {
                this._positiveValue = this._rightBar;
                this._negativeValue = this._leftBar;

            }

            this._positiveValue.GetComponent<UnityEngine.UI.Image>().color = this._positiveColor;
            this._negativeValue.GetComponent<UnityEngine.UI.Image>().color = this._negativeColor;
        }

        private void Update()
        {
            if (LocationPointer.handMovementScript == null)
            {
                return;
            }

            // For example, a ratio of 0.5 becomes 0.6, giving a positive bar of (0.6 − 0.2) × 320
            // = 128 and a negative bar of 0.
            float value = this.FilterData(LocationPointer.dataFromMatlab.armPowerRatio.x * 1.2f);
            this._positiveValue.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetPositiveBar(value));
            this._negativeValue.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetNegativeBar(value));

            
        }

        private float FilterData(float powerRatio)
        {
            return powerRatio;
        }


        private static float GetPositiveBar(float powerRatio)
        {
            // Subtracting the 0.2 threshold means scaled values from −0.2 to 0.2 draw nothing on
            // either side.
            return LimitData(powerRatio - DetectableValueTreshold);
        }
        private static float GetNegativeBar(float powerRatio)
        {
            return LimitData(-powerRatio - DetectableValueTreshold);
        }

        /// <summary>
        /// This function gets data in range -1 and 1 and returns it as a bar width between 0 and MaxWidth
        /// </summary>
        /// <param name="value">Value to be limited</param>
        private static float LimitData(float value)
        {
            // Inputs above 1 clamp to full width; with the 0.2 offset, full width is reached at a
            // scaled value of 1.2, which is a raw ratio of 1.
            if (value > 1f) 
            {
                return MaxWidth;
            }
            else if (value < 0) 
            {
                return 0f;
            }
            return value * MaxWidth;
            
        }
    }
}
