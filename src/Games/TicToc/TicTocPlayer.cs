/*
 * Moves the player paddle horizontally every frame, keeping y and z: in keyboard mode from the
 * clamped horizontal axis, otherwise from the hand-tracking device's rotation or filtered
 * position.
 */
using UnityEngine;

namespace Games.TicToc
{
    public class TicTocPlayer : MonoBehaviour
    {
        [SerializeField] private float _gainMultiplier = 0.9f;
        [SerializeField] private float gainx = .01f, limitX = .87f;

        bool keyboardMode = false;

        // Update is called once per frame
        void Update()
        {
            MovePlayer();
        }

        private void MovePlayer()
        {
            if (keyboardMode)
            {
                float gh = InputHelper.GetAxis("Horizontal");
                gh *= gainx;
                // Speed is axis * gainx * 500 units per second along transform.right; full
                // deflection with the default gainx gives 0.01 * 500 = 5 units per second.
                Vector3 dest = transform.position + transform.right * gh * Time.deltaTime * 500;
                // Only x is clamped, to ±0.87 with the default limitX.
                if (dest.x > limitX)
                    dest.x = limitX;
                else if (dest.x < -limitX)
                    dest.x = -limitX;
                transform.position = dest;
            }
            else
            {
                float posX;
                if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                {
                    // Joint mode uses the horizontal rotation, negated for elbow flexion/extension
                    // and wrist ulnar/radial deviation so those joints move the paddle in the
                    // opposite sense.
                    posX = Control.LocationPointer.handMovementScript.GetHorizontalRotation();
                    var jointType = Control.LocationPointer.handMovementScript.jointTypeValue;
                    if (jointType == JointType.ElbowFlexionExtension ||
                        jointType == JointType.WristUlnarRadialDeviation)
                        posX = -posX;
                }
                else
                    posX = Control.LocationPointer.handMovementScript.filteredPosition.x;

                // This path applies no limitX clamp; for example posX 1 gives x = 0.9 with the
                // default gain.
                transform.position = new Vector3(posX * _gainMultiplier, transform.position.y, transform.position.z);
            }
        }
    }
}
