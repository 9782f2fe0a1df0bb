/*
 * Controls the drone player of the Lights game. Each frame it moves the drone to the scaled hand
 * position, with y clamped to ±limitY, or in keyboard mode by the input axes. It tilts the avatar
 * child by the previous frame's x movement and, while y control is on, tints the propellers by
 * distance from y 0. Activate shows the avatar and runs SimpleStart, which starts the hover sound
 * and after 1.3 s asks LightsImageSlicer for the next slice. AllowYmovement must run before y
 * control starts, because it builds the gradient that SetColorGradient evaluates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Lights
{
    public class LightsPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioClip hoveringInTheAirSound;
        [SerializeField]
        private AudioClip firstLiftOffSound;
        [SerializeField]
        private AudioSource audioSourceOne;
        [SerializeField]
        private AudioSource audioSourceTwo;
        [SerializeField]
        private MeshRenderer[] propelerMaterials;
        [SerializeField]
        private LightsImageSlicer imageSlicer;

        /// <summary>
        /// A filtered hand x of 0.5 places the drone at x 4.25.
        /// </summary>
        private float _gainMultiplier = 8.5f;

        /// <summary>
        /// Starts true, is cleared when a start coroutine hands over control, and is set again by
        /// Hide.
        /// </summary>
        public bool setupState { get; set; } = true;
        private Rigidbody2D rigidPlayer;

        private float deltaPosX;
        private float deltaPosY;
        private float gainx = 0.05f;
        private float gainy = 0.05f;
        private float limitX = 9f;
        private float limitY = 5f;

        private bool keyboardMode;

        private bool movePlayerY;
        private bool movePlayerX;

        private float oldXposition;

        /// <summary>
        /// canControlY turns on the propeller tint each frame; yAxisActivated records that
        /// AllowYmovement has run and is what FlyUp copies into canControlY.
        /// </summary>
        private bool canControlY;
        private bool yAxisActivated;

        private GameObject playerAvatar;
        private GameObject simplePlayer;

        /// <summary>
        /// Built by AllowYmovement; scoringLimit is its argument plus one and divides |y| before
        /// the gradient is evaluated.
        /// </summary>
        Gradient gradient = null;
        float scoringLimit;

        private Vector2 oldPosition;
        private int oldTime;
        public CircleCollider2D droneCollider { get { return gameObject.GetComponent<CircleCollider2D>(); } }
        public Vector2 droneVelocity { get; private set; }

        private void Awake()
        {
            audioSourceOne.volume *= 1f;
            audioSourceTwo.volume *= 1f;
            oldXposition = 0;
            // Expects at least three children: index 0 is the avatar that is shown, hidden and
            // tilted, and index 2 is kept as simplePlayer.
            playerAvatar = transform.GetChild(0).gameObject;
            GameObject complexPlayer = transform.GetChild(1).gameObject;
            simplePlayer = transform.GetChild(2).gameObject;

            rigidPlayer = GetComponent<Rigidbody2D>();
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        //This is called by the main
        public void Activate()
        {
            playerAvatar.SetActive(true);
            StartCoroutine(SimpleStart());
        }

        IEnumerator SimpleStart()
        {
            // Unlike FlyUp, this hands over control at once without moving the drone and forces y
            // control on.
            setupState = false;
            canControlY = true;
            yAxisActivated = true;
            audioSourceTwo.loop = true;
            audioSourceTwo.clip = hoveringInTheAirSound;
            audioSourceTwo.Play();
            yield return new WaitForSeconds(1.3f);
            StartCoroutine(imageSlicer.ShowNextSlice());
        }

        /// <summary>
        /// Waits 0.7 s, raises the drone by 0.2 per physics step until y reaches -0.3, and finishes
        /// at y 0. It then hands over control and requests the next slice.
        /// </summary>
        IEnumerator FlyUp()
        {
            yield return new WaitForSeconds(0.7f);
            //quick lift
            while (transform.position.y < -0.3f)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);
                yield return new WaitForFixedUpdate();
            }

            transform.position = new Vector3(transform.position.x, 0.3f, transform.position.z);

            //hover
            while (transform.position.y < 0)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + 0.05f, transform.position.z);
                yield return new WaitForFixedUpdate();
            }

            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            setupState = false;
            canControlY = yAxisActivated;
            StartCoroutine(imageSlicer.ShowNextSlice());
        }

        /// <summary>
        /// Starts the looping hover sound 0.25 s before the lift-off clip ends, so the two sources
        /// overlap briefly.
        /// </summary>
        IEnumerator StartDrone()
        {
            audioSourceOne.clip = firstLiftOffSound;
            audioSourceOne.Play();
            yield return new WaitForSeconds(audioSourceOne.clip.length - 0.25f);
            //sound
            audioSourceTwo.loop = true;
            audioSourceTwo.clip = hoveringInTheAirSound;
            audioSourceTwo.Play();
        }

        // Update is called once per frame
        void Update()
        {
            CanPlayerMove();
        }

        private void CanPlayerMove()
        {
            // Position before this frame's move; it is compared with the value saved last frame,
            // so the tilt reacts to the previous frame's movement.
            float oldx = transform.position.x;
            if (keyboardMode)
            {
                float xvalue = transform.position.x + (InputHelper.GetAxis("Horizontal") * gainx);
                if (canControlY)
                {
                    SetColorGradient();
                }
                float yvalue = transform.position.y + (InputHelper.GetAxis("Vertical") * gainy);

                transform.position = new Vector3(xvalue, yvalue, transform.position.z);
            }
            else
            {
                if (canControlY)
                {
                    SetColorGradient();
                }

                float xvalue = Control.LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;



                float yvalue = Control.LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;

                if (yvalue < -limitY)
                {
                    yvalue = -limitY;
                }
                else if (yvalue > limitY)
                {
                    yvalue = limitY;
                }

                transform.position = new Vector3(xvalue, yvalue, 0);
            }
            // Example: oldXposition 1.0 and oldx 1.2 give deltax 0.2, which tilts the avatar by
            // -1.2° this frame.
            float deltax = oldx - oldXposition;
            oldXposition = oldx;

            RotateDrone(deltax);
        }

        private float BoardMoveX()
        {
            return -1;
        }

        private float BoardMoveY()
        {
            return -1;
        }

        /// <summary>
        /// Applies the deltas flagged by KeyboardMoveX and KeyboardMoveY along the drone's own
        /// axes, scaled by frame time and 250. It then clears the flags so each delta is used once.
        /// </summary>
        private void ExecuteMoveWithKeyboard()
        {
            Vector2 newPos = transform.position;

            bool validMove = false;

            if (movePlayerX)
            {
                newPos += ((Vector2)transform.right * deltaPosX) * Time.deltaTime * 250;
                movePlayerX = false;
                validMove = true;
            }

            if (movePlayerY)
            {
                newPos += ((Vector2)transform.up * deltaPosY) * Time.deltaTime * 250;
                movePlayerY = false;
                validMove = true;
            }

            if (validMove)
            {
                transform.position = newPos;
            }
        }

        /// <summary>
        /// Stores the scaled horizontal axis in deltaPosX and raises movePlayerX when its limitX
        /// test passes; zero input leaves the flag as it was.
        /// </summary>
        private void KeyboardMoveX()
        {
            deltaPosX = InputHelper.GetAxis("Horizontal") * gainx;
            if (deltaPosX > 0)
            {
                if (rigidPlayer.transform.position.x - deltaPosX < limitX)
                {
                    movePlayerX = true;
                }
            }
            else if (deltaPosX < 0)
            {
                if (rigidPlayer.transform.position.x - deltaPosX > -limitX)
                {
                    movePlayerX = true;
                }
            }
        }

        private void KeyboardMoveY()
        {
            deltaPosY = InputHelper.GetAxis("Vertical") * gainy;
            if (deltaPosY > 0)
            {
                if (rigidPlayer.transform.position.y - deltaPosY < limitY)
                {
                    movePlayerY = true;
                }
            }
            else if (deltaPosY < 0)
            {
                if (rigidPlayer.transform.position.y - deltaPosY > -limitY)
                {
                    movePlayerY = true;
                }
            }
            if (canControlY)
            {
                SetColorGradient();
            }
        }

        /// <summary>
        /// Maps |y| / scoringLimit onto the gradient. With AllowYmovement(3), scoringLimit is 4, so
        /// y = ±2 gives 0.5, halfway from green to red. Every propeller material gets the same
        /// colour.
        /// </summary>
        private void SetColorGradient()
        {
            Color currentColor;
            if (rigidPlayer.transform.position.y >= 0)
            {
                currentColor = gradient.Evaluate(rigidPlayer.transform.position.y / scoringLimit);
            }
            else
            {
                currentColor = gradient.Evaluate(-rigidPlayer.transform.position.y / scoringLimit);
            }

            for (int i = 0; i < propelerMaterials.Length; i++)
            {
                propelerMaterials[i].material.color = currentColor;
            }
        }

        public void AllowYmovement(float scoringLimit)
        {
            this.scoringLimit = scoringLimit + 1f;
            gradient = new Gradient();

            // Blend color from green at 0% to red at 100%
            var colors = new GradientColorKey[2];
            colors[0].color = new Color(0.32f, 1f, 0.24f);
            colors[0].time = 0f;
            colors[1].color = new Color(1, 0.2f, 0.15f);
            colors[1].time = 1f;

            // Keep alpha opaque from 0% to 100%
            var alphas = new GradientAlphaKey[2];
            alphas[0].alpha = 1.0f;
            alphas[0].time = 0f;
            alphas[1].alpha = 1.0f;
            alphas[1].time = 1f;

            gradient.SetKeys(colors, alphas);
            yAxisActivated = true;
        }

        /// <summary>
        /// Tilts the avatar 1.2° per frame against the direction of x movement, up to 30°. With no
        /// movement it turns back toward upright in steps of 1.2° or 1.7°. Speeds under 0.05 in
        /// magnitude count as no movement.
        /// </summary>
        private void RotateDrone(float speed)
        {
            if (Mathf.Abs(speed) < 0.05f)
            {
                speed = 0;
            }

            float currentAngle = playerAvatar.transform.rotation.eulerAngles.z;
            // offAxisRoll is the signed tilt: an euler z of 10 gives -10 and 350 gives +10. Moving
            // right rotates by -1.2, which makes it grow toward +30.
            float offAxisRoll = (currentAngle < 180f) ? -currentAngle : 360f - currentAngle;
            float absOffAxisRoll = Mathf.Abs(offAxisRoll);

            bool isNegativeRotation = false;
            bool canRotate = false;
            float rotationAngle = -1.2f;
            if (speed > 0)
            {
                canRotate = true;
            }
            else if (speed < 0)
            {
                isNegativeRotation = true;
                rotationAngle = 1.2f;
                canRotate = true;
            }
            else if (absOffAxisRoll > 1f)
            {
                canRotate = true;
                // Uses larger steps when the tilt is 2° or more. The sign is flipped when the tilt
                // is positive, so the turn always heads back toward 0.
                rotationAngle = (absOffAxisRoll < 2f) ? -1.2f : -1.7f;

                if (offAxisRoll > 0)
                {
                    isNegativeRotation = true;
                    rotationAngle = -rotationAngle;
                }
            }

            if (!canRotate || ((isNegativeRotation && offAxisRoll <= -30f) || (!isNegativeRotation && offAxisRoll >= 30f)))
            {
                return;
            }

            playerAvatar.transform.Rotate(0, 0, rotationAngle);

            //Hard check to correct a problem i found along the way. it is quite tricky eliminating it in some setups so i just add this to 
            //set it to 0 if it gets near.
            if (Mathf.Abs(playerAvatar.transform.rotation.z) < 0.01f)
            {
                // rotation.z above is the quaternion component, the sine of half the angle, so the
                // 0.01 threshold means about 1.15° of tilt.
                playerAvatar.transform.rotation = new Quaternion();
            }
        }

        /// <summary>
        /// Returns the drone to setup state: it stops both audio sources, moves the drone to y -7
        /// while keeping x and z, and hides the avatar.
        /// </summary>
        public void Hide()
        {
            setupState = true;
            audioSourceOne.Stop();
            audioSourceTwo.Stop();
            transform.position = new Vector3(transform.position.x, -7, transform.position.z);
            playerAvatar.SetActive(false);
        }
    }
}
