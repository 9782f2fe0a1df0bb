/*
 * Shows the hold progress for a joint model. GenericJointROM calls StartHolding when a hold
 * begins, UpdateValue every frame with its progress, ShowSetIndicator with a full ring when the
 * hold completes, and ResetIndicators when movement breaks the hold; Awake starts in the hidden
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    public class ROMStatusIndicator : MonoBehaviour
    {
        [SerializeField]
        private GameObject _holdIndicator;

        [SerializeField]
        private GameObject _setIndicator;

        [SerializeField]
        private Image _loadingImage;

        private void Awake()
        {
            ResetIndicators();
        }

        public void StartHolding()
        {
            // The ring's fill is not reset here; the next UpdateValue sets it, to 0 during the
            // fill delay.
            _holdIndicator.SetActive(true);
            _setIndicator.SetActive(false);
            _loadingImage.gameObject.SetActive(true);
        }

        public void ShowSetIndicator()
        {
            _holdIndicator.SetActive(false);
            _setIndicator.SetActive(true);
            _loadingImage.gameObject.SetActive(true);
            _loadingImage.fillAmount = 1;
        }

        public void ResetIndicators()
        {
            _holdIndicator.SetActive(false);
            _setIndicator.SetActive(false);
            _loadingImage.gameObject.SetActive(false);
            _loadingImage.fillAmount = 0;
        }

        /// <summary>
        /// Update the indicator's fill amount.
        /// </summary>
        /// <param name="fill"></param>
        public void UpdateValue(float fill)
        {
            // Out-of-range values are logged and clamped, so 1.2 fills to 1 and -0.3 to 0.
            if (fill > 1)
            {
                Debug.LogError(string.Format("Fill value {0} is more than 1", fill));
                fill = 1;
            }
            else if (fill < 0)
            {
                Debug.LogError(string.Format("Fill value {0} is less than 0", fill));
                fill = 0;
            }

            _loadingImage.fillAmount = fill;
        }
    }
}
