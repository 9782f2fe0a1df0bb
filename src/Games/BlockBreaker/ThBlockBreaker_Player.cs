/*
 * Moves the block-breaker paddle along x. Start enables the pad for the current difficulty and
 * shrinks the travel limit to fit that pad. Each frame, keyboard mode steps the paddle by the axis
 * within that limit. Otherwise, hand input is scaled onto ±limitX: horizontal rotation in joint
 * mode, or the filtered x position in other modes.
 */
using UnityEngine;

namespace Games.BlockBreaker
{
    public class ThBlockBreaker_Player : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] playerPads;

        private const float gainx = 0.05f;
        private float limitX = 9.6f;

        private Rigidbody2D rigidPlayer;

        private bool _keyboardMode;

        private void Start()
        {
            // The difficulty's integer value indexes playerPads, so the array must follow the
            // enum's order.
            playerPads[(int)ThBlockBreaker_Pointer.mainScript.difficulty].SetActive(true);

            SpriteRenderer spriteRenderer = playerPads[(int)ThBlockBreaker_Pointer.mainScript.difficulty].transform.GetChild(0).GetComponent<SpriteRenderer>();

            // The limit is reduced by half the pad's scaled sprite width plus 0.25. A pad 2 units
            // wide at scale 1 gives 9.6 - 1.25 = 8.35.
            limitX -= spriteRenderer.sprite.bounds.size.x * spriteRenderer.transform.localScale.x / 2 + 0.25f;

            rigidPlayer = GetComponent<Rigidbody2D>();
        }


        private void Update()
        {
            CanPlayerMove();
        }

        private void CanPlayerMove()
        {
            if (_keyboardMode)
            {// Mode keyboard
                float pX = InputHelper.GetAxis("Horizontal") * gainx;

                if (pX > 0 && rigidPlayer.transform.position.x - pX < limitX)
                {//Right
                    // At a full axis value, the paddle moves 0.05 * 500 = 25 units per second.
                    rigidPlayer.transform.position = transform.position + transform.right * (pX) * Time.deltaTime * 500f;
                }
                else if (pX < 0 && rigidPlayer.transform.position.x - pX > -limitX)
                {//Left
                    rigidPlayer.transform.position = transform.position + transform.right * (pX) * Time.deltaTime * 500f;
                }
                Debug.LogWarning("In keyboard mode.");
            }
            else
            {
                float pX;
               
                if(Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                    pX = Control.LocationPointer.handMovementScript.GetHorizontalRotation();
                else
                    pX = Control.LocationPointer.handMovementScript.filteredPosition.x;

                // The input is multiplied by limitX, so an input of 1 places the paddle at the
                // right limit and -1 at the left limit.
                rigidPlayer.transform.position = new Vector3(pX * limitX, rigidPlayer.transform.position.y, rigidPlayer.transform.position.z);
            }
        }
    }
}
