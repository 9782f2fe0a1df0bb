/*
 * Moves an on-screen cursor from the hand tracker or the keyboard and lets the player tend
 * vegetables by pointing at them. A ray from the cursor finds a VegetableObject and shows its
 * state icon. Then either a squeeze or a one-second dwell advances the vegetable and scores 15
 * points through ControllerObject. Interaction pauses while ControllerObject's sequences set
 * showingAnimation, and on frames after the camera moved.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.Garden {
    public class PlayerController : MonoBehaviour {
        [System.NonSerialized] public ControllerObject controller;
        [SerializeField] private GameObject cursor;
        [SerializeField] private Image indicator;
        [SerializeField] private Sprite[] indicatorSprites;
        [SerializeField] private GameObject camera;

        /// <summary>
        /// Scales the tracker's filtered position into cursor local units.
        /// </summary>
        private float _gainMultiplier = 980f;
        private const float MaxIndicatorTimer = 1f;
        /// <summary>
        /// Dwell countdown in seconds, also used as the cursor image's fill amount, where 1 is
        /// full.
        /// </summary>
        private float _indicatorTimer = MaxIndicatorTimer;

        private bool _keyboard;
        private bool _squeezing;
        /// <summary>
        /// Set once a squeeze has acted, so holding the squeeze acts only once. MoveCursor clears
        /// it on release.
        /// </summary>
        private bool _mustRelease;
        
        private float gain = 30f;
        public bool showingAnimation;

        private void Update() {
            MoveCursor();

            if (Camera.main == null) {
                return;
            }

            HandleInteractionWithPlants();
        }

        private void MoveCursor() {
            float x, y;

            if (_keyboard) {
                // Keyboard input moves the cursor relative to where it is, by 30 units per frame
                // at full axis.
                x = cursor.transform.localPosition.x + InputHelper.GetAxis("Horizontal") * gain;
                y = cursor.transform.localPosition.y + InputHelper.GetAxis("Vertical") * gain;
                _squeezing = InputHelper.GetKey(KeyCode.X);
            } else {
                Vector2 vector = Control.LocationPointer.handMovementScript.filteredPosition;
                x = vector.x * _gainMultiplier;
                y = vector.y * _gainMultiplier;

                // Only y is clamped. For example, a filtered y of 0.7 gives 686, which is limited
                // to 550, while x has no limit.
                if (y < -550) {
                    y = -550;
                }

                if (y > 550) {
                    y = 550;
                }

                _squeezing = Control.LocationPointer.handMovementScript.isForcePressed;
            }

            if (!_squeezing) {
                _mustRelease = false;
            }

            cursor.transform.localPosition = new Vector3(x, y, 0);
        }

        private void HandleInteractionWithPlants() {
            // hasChanged is cleared here, so interaction pauses only on frames that follow a
            // camera movement.
            if (showingAnimation || camera.transform.hasChanged) {
                camera.transform.hasChanged = false;
                indicator.gameObject.SetActive(false);
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(cursor.transform.position);

            // The ray reaches 50 units. Vegetables already at their bed's phase have their
            // colliders disabled by GardenObject, so the ray passes through them.
            if (Physics.Raycast(ray, out RaycastHit raycastHit, 50)) {
                if (raycastHit.collider.gameObject.GetComponent<VegetableObject>()) {
                    VegetableObject vegetableObject = raycastHit.collider.gameObject.GetComponent<VegetableObject>();
                    indicator.gameObject.SetActive(true);
                    // currentState, 0 to 4, selects the icon.
                    indicator.sprite = indicatorSprites[vegetableObject.currentState];

                    // With force input, each squeeze gives exactly one action.
                    if (Control.LocationPointer.handMovementScript.forceEnabled) {
                        if (!_squeezing || _mustRelease) {
                            return;
                        }

                        _mustRelease = true;
                    } else {
                        // In dwell mode, keeping the ray on a vegetable for one second acts once
                        // and restarts the countdown.
                        _indicatorTimer -= Time.deltaTime;
                        cursor.GetComponent<Image>().fillAmount = _indicatorTimer;

                        if (_indicatorTimer > 0) {
                            return;
                        }

                        _indicatorTimer = MaxIndicatorTimer;
                        cursor.GetComponent<Image>().fillAmount = MaxIndicatorTimer;
                    }
                    
                    // Scored before UpdateVegetable, which does nothing if the vegetable is
                    // already at its phase.
                    controller.AddScore(15);
                    vegetableObject.UpdateVegetable();
                } else {
                    indicator.gameObject.SetActive(false);
                    // Off a vegetable the countdown refills three times faster. For example, from
                    // 0.4 it is back at 1 in 0.2 seconds.
                    _indicatorTimer += Time.deltaTime * 3;
                    cursor.GetComponent<Image>().fillAmount = _indicatorTimer;

                    if (_indicatorTimer < MaxIndicatorTimer) {
                        return;
                    }

                    _indicatorTimer = MaxIndicatorTimer;
                    cursor.GetComponent<Image>().fillAmount = MaxIndicatorTimer;
                }
            } else {
                indicator.gameObject.SetActive(false);
                // Same refill when the ray hits nothing at all.
                _indicatorTimer += Time.deltaTime * 3;
                cursor.GetComponent<Image>().fillAmount = _indicatorTimer;

                if (_indicatorTimer < MaxIndicatorTimer) {
                    return;
                }

                _indicatorTimer = MaxIndicatorTimer;
                cursor.GetComponent<Image>().fillAmount = MaxIndicatorTimer;
            }
        }
    }
}
