/*
 * Moves a UI cursor from keyboard axes or the tracked hand and throws snowballs along the camera
 * ray through that cursor. With force input enabled, each squeeze throws once and the hand must
 * open before the next throw. Arrow prompts ask the player to squeeze or release after a quiet
 * spell. Without force input, a throw fires every 1.2 s. Awake registers the instance in
 * SnowballLocationPointer so EnemySnowball can reach EnemyBallHit.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Snowball
{
    public class PlayerScript : MonoBehaviour
    {
        /// <summary>
        /// Scales device position into cursor units. It is also the horizontal cursor range that
        /// shoot maps onto the screen, so the two uses must match.
        /// </summary>
        private float _gainMultiplier = 940f;
        /// <summary>
        /// Clamps the cursor's y in device mode. It is also the vertical range used when mapping to
        /// the screen.
        /// </summary>
        private float _limitY = 500;
        private float _gain = 60f;
        [SerializeField]
        private GameObject _cursor;
        private bool _keyboardMode = false;
        public GameObject snowball;
        public GameObject snowballHitParticle;

        public Texture2D crosshairImage;
        private float snowballForce = 1500;
        private float lastShot;
        private float delayBetweenShoots = 1.2f;

        public Texture2D squeezeGreenL;
        public Texture2D squeezeGreenR;
        public Texture2D squeezeRedL;
        public Texture2D squeezeRedR;

        private bool _squeezing = false;
        private bool _mustRelease = false;
        private bool _oldSqueezing = false;

        private Vector2 currentScreenPosition = new Vector2(0, 0);

        private float _forceIndicatorTimer;

        public AudioClip snowball_throw_sound;

        public GameObject soundEmitterPrefab;

        void Awake()
        {
            SnowballLocationPointer.playerScript = this;
        }

        // Use this for initialization
        void Start()
        {
            lastShot = Time.time;
            _forceIndicatorTimer = Time.time;
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing moves or fires while the game is paused through timeScale.
            if (Time.timeScale == 0f)
            {
                return;
            }

            Move();

            if (LocationPointer.handMovementScript.forceEnabled)
            {
                // The non-short-circuit & gives the same result here. This is true only on the
                // frame the hand opens.
                if(!_squeezing & _oldSqueezing)//hand was opened 
                {
                    _cursor.GetComponent<CursorScript>().HideArrows();
                    _forceIndicatorTimer = Time.time;
                }

                // _mustRelease blocks further throws until Move sees the hand open and clears it.
                if (_squeezing && !_mustRelease) //hand was not squeezed
                {
                    _cursor.GetComponent<CursorScript>().HideArrows();
                    _forceIndicatorTimer = Time.time;
                    shoot();
                    _mustRelease = true;
                }

                // Prompts appear after 2.4 s with no squeeze or release. For example, if the hand
                // opens at t=10 and nothing else happens, squeeze arrows show just after t=12.4.
                // The timer then restarts, so the prompt is refreshed every 2.4 s.
                if (Time.time - delayBetweenShoots * 2 > _forceIndicatorTimer)
                {
                    _forceIndicatorTimer = Time.time;
                    if (_squeezing)
                    {
                        _cursor.GetComponent<CursorScript>().ShowReleaseArrows();
                    }
                    else
                    {
                        _cursor.GetComponent<CursorScript>().ShowSqueezeArrows();
                    }
                }
            }
            else
            {
                // Automatic fire for when force input is disabled, at most one throw per 1.2 s.
                if (Time.time - delayBetweenShoots > lastShot)
                {
                    lastShot = Time.time;
                    shoot();
                }
            }
        }

        void Move()
        {
            // Saved before the new state is read, so Update can spot the frame on which the hand
            // opened.
            _oldSqueezing = _squeezing;

            if (_keyboardMode)
            {
                // Keyboard mode adds 60 units per frame at full axis input and never clamps.
                float x = currentScreenPosition.x + InputHelper.GetAxis("Horizontal") * _gain;
                float y = currentScreenPosition.y + InputHelper.GetAxis("Vertical") * _gain;

                currentScreenPosition.x = x;
                currentScreenPosition.y = y;

                _squeezing = InputHelper.GetKey(KeyCode.X);
            }
            else
            {
                // Device mode is absolute. x is scaled but not clamped, and y is clamped to ±500.
                float x = LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;
                float y = LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;

                if (y > _limitY)
                {
                    y = _limitY;
                }
                else if (y < -_limitY)
                {
                    y = -_limitY;
                }

                currentScreenPosition.x = x;
                currentScreenPosition.y = y;
                
                _squeezing = LocationPointer.handMovementScript.isForcePressed;
            }

            _cursor.GetComponent<RectTransform>().anchoredPosition = currentScreenPosition;

            if (!_squeezing)
            {
                _mustRelease = false;
            }
        }

        void shoot()
        {

            if (soundEmitterPrefab != null && snowball_throw_sound != null)
            {
                Instantiate(soundEmitterPrefab, transform.position, Quaternion.identity)
                    .GetComponent<SoundEmitterScript>().PlaySound(snowball_throw_sound);
            }

            // The cursor ranges -940..940 and -500..500 are translated into screen pixels,
            // 0..Screen.width and 0..Screen.height.
            float x = EllevikMathf.TranslateRange(currentScreenPosition.x, -_gainMultiplier, _gainMultiplier, 0, Screen.width);
            float y = EllevikMathf.TranslateRange(currentScreenPosition.y, -_limitY, _limitY, 0, Screen.height);
            Ray shootRay = Camera.main.ScreenPointToRay(new Vector3(x, y, 0));
            Vector3 aim = shootRay.direction;

            // The snowball spawns 3 units along the aim and 0.4 up, so it starts in front of the
            // player.
            GameObject snowballObject = Instantiate(snowball, transform.position + aim * 3f + new Vector3(0f, 0.4f, 0f), Quaternion.identity);
            snowballObject.GetComponent<Rigidbody>().AddForce(aim * snowballForce);
        }

        public void EnemyBallHit()
        {
            // The effect is placed at the prefab's own stored position raised by 2, not at the
            // player or the snowball.
            Instantiate(snowballHitParticle, snowballHitParticle.transform.position + new Vector3(0f, 2f, 0f), snowballHitParticle.transform.rotation);
        }
    }
}
