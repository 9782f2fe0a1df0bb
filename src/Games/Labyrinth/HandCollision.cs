/*
 * Moves a hand marker each frame to the tracked hand position and runs one labyrinth round from
 * its trigger contacts. Touching the start point hides it and has LabyrinthMain generate a maze.
 * Touching the mid point removes it and reveals the end point. Only after the mid point do walls,
 * scorable path blocks and the end point count. Reaching the end reports whether a wall was hit,
 * then resets the flags, colour and start point for the next round.
 */
using UnityEngine;

namespace Games.Labyrinth
{
    public class HandCollision : MonoBehaviour
    {
        [System.NonSerialized]
        public LabyrinthMain mainScript;//Must be set by the script creating the object

        [SerializeField] private Color _normalColor;
        [SerializeField] private Color _wallHitColor;
        [SerializeField] private GameObject _startPoint;

        /// <summary>
        /// Scales the filtered hand position into world units; a filtered x of 0.5 puts the marker
        /// at x 9.5.
        /// </summary>
        private float _gainMultiplier = 19f;

        /// <summary>
        /// Set by the first wall touched after the mid point; it blocks further wall penalties and
        /// path scoring until the end point resets it.
        /// </summary>
        private bool _wallWasHit;
        private bool _midPointReached;

        private SpriteRenderer spriteRenderer;
        private Vector2 _handPosition;
        private bool _keyboardMode = false;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.color = _normalColor;
        }

        // Update is called once per frame
        void Update()
        {

            if (_keyboardMode)
            {
                _handPosition += new Vector2(InputHelper.GetAxis("Horizontal"), InputHelper.GetAxis("Vertical")) * 0.05f;
                transform.position = new Vector3(_handPosition.x, _handPosition.y, transform.position.z);
                Debug.Log($"X position: {_handPosition.x} Y position: {_handPosition.y}");
                return;
            }


            float xvalue = Control.LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;

            float yvalue = Control.LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;

            // Only y is clamped, to ±11.7; x follows the scaled hand position without a limit.
            if (yvalue > 11.7f)
            {
                yvalue = 11.7f;
            }
            else if (yvalue < -11.7f)
            {
                yvalue = -11.7f;
            }

            transform.position = new Vector3(xvalue, yvalue, transform.position.z);
        }

        private void OnTriggerEnter(Collider other)
        {
            LabyrinthType type = other.GetComponent<LabyrinthType>();
            // mainScript is assigned in LabyrinthMain.Start, so contacts before that are ignored,
            // as are objects lacking a LabyrinthType.
            if (type == null || mainScript == null)
            {
                return;
            }
            if (type.type == LabyrinthTypeEnum.StartPoint)
            {
                _startPoint.SetActive(false);
                mainScript.GenerateLabyrinth();

            }

            //the mid point was detected. Remove it and show the end point
            if (type.type == LabyrinthTypeEnum.MidPoint)
            {
                _midPointReached = true;
                Destroy(other.gameObject);
                mainScript.ShowEndPoint();
            }

            // The end point only counts after the mid point, and it clears _midPointReached, so
            // the wall and path checks later in this call no longer match.
            if (_midPointReached && type.type == LabyrinthTypeEnum.EndPoint)
            {
                mainScript.EndPointReached(_wallWasHit);
                _wallWasHit = false;
                spriteRenderer.color = _normalColor;
                _midPointReached = false;
                _startPoint.SetActive(true);

            }
            //wall was hit. Give a penalty and show that it was hit
            //collided with wall
            if (_midPointReached && !_wallWasHit && type.type == LabyrinthTypeEnum.Wall)
            {
                _wallWasHit = true;
                spriteRenderer.color = _wallHitColor;
                mainScript.WallHit();
            }

            if (_midPointReached && !_wallWasHit && type.type == LabyrinthTypeEnum.ScorablePath)
            {
                mainScript.AddScore(10);
                Destroy(other.gameObject);
            }
        }
    }

}
