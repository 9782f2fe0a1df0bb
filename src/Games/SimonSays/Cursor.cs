/*
 * Moves a pointer for the Simon Says game from keyboard axes or the hand sensor, and turns
 * touching a collider into a game input. Each frame Update places the pointer, then CheckForPress
 * decides whether the touched object counts as pressed. With force enabled, the first press comes
 * from a countdown and later presses need a squeeze. Otherwise the pointer must rest on the object
 * for one second while the Image fill drains. Press maps the object's name to a colour index for
 * the controller, or starts the game or next round, then disables that object's collider.
 */
using UnityEngine;
using UnityEngine.UI;
using Control;

namespace Games.SimonSays
{
    public class Cursor : MonoBehaviour
    {
        [SerializeField] private float _gainMultiplier = 1080f;
        private SimonSaysController _simonSaysController;
        /// <summary>
        /// Countdown in seconds before a press; because it is also written to fillAmount, 1 second
        /// means a full fill and 0 an empty one.
        /// </summary>
        private float _indicatorTimer = MaxIndicatorTimer;
        private const float MaxIndicatorTimer = 1f;
        /// <summary>
        /// Keyboard step in local units per frame, not scaled by frame time: a full axis value of 1
        /// moves the pointer 50 units each frame.
        /// </summary>
        private float _gain = 50f;
        private bool _collision;
        /// <summary>
        /// Last collision entered; it is cleared on exit, so it is null whenever the pointer
        /// touches nothing.
        /// </summary>
        private Collision2D _pressed;
        private bool _keyboardMode;
        private bool _squeezing;
        /// <summary>
        /// In force mode, true means the next press comes from the countdown instead of a squeeze;
        /// it is set false after that timed press.
        /// </summary>
        public bool waiting = true;
        /// <summary>
        /// Set after a squeeze press so a held squeeze does not press again every frame; Update
        /// clears it once the squeeze ends.
        /// </summary>
        private bool _mustRelease;

        void Start()
        {
            _simonSaysController = GameObject.Find("Controller").GetComponent<SimonSaysController>();
            _collision = false;
        }

        void Update()
        {
            if (_keyboardMode)
            {
                var posX = InputHelper.GetAxis("Horizontal");
                var posY = InputHelper.GetAxis("Vertical");
                //this whole part try to move the cursor around when using keyboard mode 
                Vector3 position = transform.localPosition;
                Vector3 vector = new Vector3(posX, posY);
                Vector3 newPos = position + vector * _gain;
                transform.localPosition = newPos;
                //moving the object perhaps can be made in pixels depending of the image size of the monitor
                _squeezing = InputHelper.GetKey(KeyCode.X);
            }
            else
            {
                float cursorPosX = 0;
                float cursorPosY = 0;

                // In joint mode only one axis follows the filtered rotation, chosen by whether the
                // joint is horizontal; the other axis stays at 0.
                if (LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                {
                    if (Trigonometry.IsJointHorizontal(LocationPointer.handMovementScript.jointTypeValue))
                    {
                        cursorPosX = LocationPointer.handMovementScript.filteredRotation * 1920f;
                    }
                    else
                    {
                        cursorPosY = LocationPointer.handMovementScript.filteredRotation * _gainMultiplier;
                    }
                }
                else
                {
                    //this whole part moves the cursor around based on hand sensor
                    Vector2 cursorPos = LocationPointer.handMovementScript.filteredPosition;
                    // Example: a filtered position of (0.5, -0.25) with the default multiplier of
                    // 1080 places the pointer at (540, -270).
                    cursorPosX = cursorPos.x * _gainMultiplier;
                    cursorPosY = cursorPos.y * _gainMultiplier;
                    _squeezing = LocationPointer.handMovementScript.isForcePressed;
                }

                transform.localPosition = new Vector3(cursorPosX, cursorPosY, 0);
            }

            // The press check runs before the release check, so a squeeze that presses this frame
            // keeps _mustRelease set until a later frame without the squeeze.
            CheckForPress();

            if (_mustRelease && !_squeezing)
            {
                _mustRelease = false;
            }
        }

        private void OnCollisionEnter2D(Collision2D col)
        {

            _collision = true;
            _pressed = col; //saves the color cube that has been pressed
        }

        private void OnCollisionExit2D()
        {

            _indicatorTimer = MaxIndicatorTimer;
            GetComponent<Image>().fillAmount = 1f;
            _collision = false;
            _pressed = null;
        }

        private void CheckForPress()
        {
            // While the controller is flashing its sequence nothing can be pressed, and the
            // countdown and fill are held full.
            if (!_simonSaysController.flashing)
            {
                if (LocationPointer.handMovementScript.forceEnabled)
                {
                    if (waiting)
                    {
                        //a collision has been detected. Waiting for the force being used
                        _indicatorTimer -= Time.deltaTime;
                        if (_indicatorTimer <= 0f)
                        {
                            if (_pressed is not null) Press(_pressed);
                            _indicatorTimer = MaxIndicatorTimer;
                            waiting = false;
                        }
                    }
                    else if (_squeezing && _pressed is not null && !_mustRelease)
                    {
                        Press(_pressed);
                        _mustRelease = true;
                    }
                }
                else if (_collision) //should the cube been pressed after a countdown?
                {
                    // Each frame spent touching subtracts the frame time, so the fill drains from
                    // 1 to 0 over one second of contact.
                    _indicatorTimer -= Time.deltaTime;
                    GetComponent<Image>().fillAmount = _indicatorTimer;
                    if (_indicatorTimer <= 0f) //time has past and the press event happens
                    {
                        Press(_pressed);
                        _indicatorTimer = MaxIndicatorTimer;
                        GetComponent<Image>().fillAmount = 1f;
                        // Clearing the flag stops a second countdown on the same contact.
                        _collision = false;
                    }
                }
            }
            else
            {
                _indicatorTimer = MaxIndicatorTimer;
                GetComponent<Image>().fillAmount = 1f;
            }
        }

        private void Press(Collision2D col)
        {
            // The touched object's name selects colour index 0 to 3; any other name acts as the
            // start control.
            switch (col.transform.name)
            {
                case "Green":
                    _simonSaysController.AddToPlayerMemory(0);
                    break;
                case "Red":
                    _simonSaysController.AddToPlayerMemory(1);
                    break;
                case "Yellow":
                    _simonSaysController.AddToPlayerMemory(2);
                    break;
                case "Blue":
                    _simonSaysController.AddToPlayerMemory(3);
                    break;
                default:
                    if (_simonSaysController.betweenSequences)
                    {
                        StartCoroutine(_simonSaysController.StartNextRound());
                    }
                    else
                    {
                        _simonSaysController.StartGame(); //this can be used to start the game or start a next Round
                    }

                    break;
            }

            // The pressed object's collider is turned off, so it cannot be pressed again until it
            // is re-enabled.
            col.transform.GetComponent<CircleCollider2D>().enabled = false;
        }
    }
}
