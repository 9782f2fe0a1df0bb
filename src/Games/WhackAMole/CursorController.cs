/*
 * Moves the cursor in local space, either from keyboard axes or from the filtered hand position.
 * Keyboard input adds 50 units per frame per full axis. Hand input scales the position by 900 and
 * clamps y to ±500: a filtered position of (0.2, 0.7) gives (180, 630), which is clamped to (180,
 * 500).
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Main;
using Games;
using Control;

namespace Games.WhackAMole {
    public class CursorController : MonoBehaviour
    {
        private bool _keyboardMode = false;
        private float _gainMultiplier = 900f;
        private float _yLimit = 500f;
        private float _gain = 50f;

        void Update(){
            if (_keyboardMode){
                Vector3 temp = transform.localPosition +
                           new Vector3(InputHelper.GetAxis("Horizontal"), InputHelper.GetAxis("Vertical"), 0) * _gain;
		
		        transform.localPosition = temp;
            } else {
                var posFxy = LocationPointer.handMovementScript.filteredPosition;
                float px = posFxy.x * _gainMultiplier;
                float py = posFxy.y * _gainMultiplier;
                if (py > _yLimit){
                    py = _yLimit;
                } else if (py < -_yLimit){
                    py = -_yLimit;
                }
                
                transform.localPosition = new Vector3(px, py, 0f);
            }
        }
    }
}
