/*
 * Places the hand display at the market cursor's x and z, scaled by 0.9, while keeping its own
 * height. Each frame it activates the hand model that fits the device mode: both hands for
 * bimanual modes, otherwise the left or right hand for the selected arm.
 */
using UnityEngine;

namespace Games.Marketplace
{
    public class CursorShow : MonoBehaviour
    {
        [SerializeField] private GameObject _rightHand;
        [SerializeField] private GameObject _leftHand;
        [SerializeField] private GameObject _bothHands;

        public GameObject cursorMarket;

        private float scaling = 0.9f;
        
        private void Update()
        {
            SetHands();
            // For example, a cursor at x 10 puts the display at x 9.
            transform.position = new Vector3(cursorMarket.transform.position.x * scaling, transform.position.y, cursorMarket.transform.position.z * scaling);
        }

        private void SetHands()
        {
            var deviceMode = Control.LocationPointer.handMovementScript.deviceModeValue;
            if (deviceMode == DeviceMode.PadBimanual || deviceMode == DeviceMode.VerticalBimanual)
            {
                _bothHands.SetActive(true);
            }
            else
            {
                if (Control.LocationPointer.handMovementScript.selectedArmValue == SelectedArm.Left)
                {
                    _leftHand.SetActive(true);
                }
                else
                {
                    _rightHand.SetActive(true);
                }
            }
        }
    }
}
