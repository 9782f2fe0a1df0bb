/*
 * Drives a shop cursor that follows keyboard axes or a filtered hand position, and picks up,
 * carries and drops grocery objects. Each frame, Move updates the position and the squeeze state.
 * Update then grasps or releases, and snaps any held object onto the cursor. When the hand
 * script's forceEnabled flag is on, trigger contacts only record a hovered object and the squeeze
 * decides grasp and release. When it is off, touching a graspable object grabs it and staying
 * inside a UniRelease trigger drops it back under shopItems. Checkout triggers mark the held
 * object as checked out.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Shop
{
    /// <summary>Class <c>Cursor</c> controls the behaviour of the game cursor</summary>
    public class Cursor : MonoBehaviour
    {
        /// <summary>
        /// Parent that released objects are reattached to when force sensing is off.
        /// </summary>
        [SerializeField] private GameObject shopItems;
        public AudioClip grabItem;
        public AudioClip releaseItem;
        /// <summary>
        /// Scales the filtered hand position into the cursor position, so a filtered x of 0.5 puts
        /// the cursor at x = 0.7.
        /// </summary>
        [SerializeField] private float _gainMultiplier = 1.4f;
        /// <summary>
        /// When true, Move reads the keyboard axes and the X key instead of the hand device.
        /// </summary>
        private bool _keyboardMode = false;
        private bool _squeezing = false;
        /// <summary>
        /// _gain scales keyboard axis input, and _limit bounds the keyboard-driven position to ±1.5
        /// on both x and y.
        /// </summary>
        private float _gain = 0.05f;
        private float _limit = 1.5f;
        private bool unimanual = true;

        private GameObject _graspedObject;
        /// <summary>
        /// Graspable object the cursor overlaps in force mode; it is set on trigger enter and
        /// cleared only when that same object exits.
        /// </summary>
        private GameObject _hoveredObject;
        private bool grasped;
        /// <summary>
        /// Object currently carried; while it is non-null, its position is overwritten with the
        /// cursor's every frame.
        /// </summary>
        private GameObject graspedObject;
        /// <summary>
        /// True while the cursor stays inside a UniRelease trigger with force sensing off.
        /// </summary>
        private bool uniRelease;
        private AudioSource audioSource;

        private void Start()
        {
            audioSource = GetComponent<AudioSource>();

            // Without force sensing, release is driven by the UniRelease zone, so the flag starts
            // cleared until OnTriggerStay sets it.
            if (!LocationPointer.handMovementScript.forceEnabled) uniRelease = false;
        }

        private void Update()
        {
            // Move runs first, so the squeeze state and the position used below are this frame's.
            Move();

            // Check grasp status of the cursor
            if (LocationPointer.handMovementScript.forceEnabled)
            {
                // Grasp the item the user is hovering on
                if (_squeezing && graspedObject == null && _hoveredObject != null)
                {
                    // The hovered object becomes the held one, and its rotation is frozen so
                    // physics cannot spin it while it is carried.
                    graspedObject = _hoveredObject;
                    graspedObject.GetComponent<Rigidbody>().freezeRotation = true;
                    graspedObject.GetComponent<ObjectScript>().isGrasped = true;
                    if (audioSource != null && grabItem != null) audioSource.PlayOneShot(grabItem);
                }
                // Release item
                else if (!_squeezing && graspedObject != null)
                {
                    // Hands the item back to physics: non-kinematic with free rotation, it falls
                    // from where the cursor left it.
                    graspedObject.GetComponent<Rigidbody>().isKinematic = false;
                    graspedObject.GetComponent<Rigidbody>().freezeRotation = false;
                    graspedObject.GetComponent<ObjectScript>().isGrasped = false;
                    graspedObject = null;
                    if (audioSource != null && releaseItem != null) audioSource.PlayOneShot(releaseItem);
                }
            }
            else if (grasped && graspedObject != null && uniRelease && unimanual)
            {
                // Release the item if the uni-release flag is active
                graspedObject.GetComponent<Collider>().enabled = true;
                // canBeGrasped is cleared so the same item is not picked up again on the next
                // contact.
                if (unimanual)
                {
                    graspedObject.GetComponent<ObjectScript>().canBeGrasped = false;
                    uniRelease = false;
                }
                graspedObject = null;
                grasped = false;
            }

            // Snaps the held object to the cursor each frame, which overrides any physics motion
            // while it is held.
            if (graspedObject != null)
                graspedObject.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        }

        /// <summary>
        /// Handles the logic for grasping/checking out
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            // In force mode, contact only records a hover target, and the squeeze check in Update
            // decides the grasp.
            if (LocationPointer.handMovementScript.forceEnabled)
            {
                // Grasp hoverable item
                if (graspedObject == null && other.gameObject.tag == "Object" && other.gameObject.GetComponent<ObjectScript>().canBeGrasped)
                    _hoveredObject = other.gameObject;
                // Checkout needs both the grasped flag and a held item; the item is marked
                // onCheckout and the cursor lets go of it without the release sound.
                if (other.gameObject.tag == "Checkout" && grasped && graspedObject != null)
                {
                    graspedObject.GetComponent<ObjectScript>().onCheckout = true;
                    graspedObject.transform.position.Set(-6, 0, 0);
                    graspedObject = null;
                    grasped = false;
                }
            }
            else 
            {
                // Without force sensing, touching a graspable object grabs it at once, but only
                // while nothing is held. Objects tagged Object must carry an ObjectScript, because
                // it is read without a null check.
                if (graspedObject == null && !grasped && other.gameObject.tag == "Object" && other.gameObject.GetComponent<ObjectScript>().canBeGrasped && unimanual)
                {
                    other.GetComponent<Rigidbody>().freezeRotation = true;
                    graspedObject = other.gameObject;
                    other.gameObject.GetComponent<ObjectScript>().isGrasped = true;
                    if (audioSource != null && grabItem != null) audioSource.PlayOneShot(grabItem);
                }
                if (other.gameObject.tag == "Checkout" && grasped && graspedObject != null)
                {
                    graspedObject.GetComponent<ObjectScript>().onCheckout = true;
                    graspedObject.transform.position.Set(-6, 0, 0);
                    graspedObject = null;
                    grasped = false;
                }
            }
        }

        private void OnTriggerStay(Collider other)
        {
            // Staying in a UniRelease trigger arms uniRelease and drops any held object back under
            // shopItems with physics restored.
            if (!LocationPointer.handMovementScript.forceEnabled && other.gameObject.tag == "UniRelease")
            {
                uniRelease = true;
                if (graspedObject != null)
                {
                    graspedObject.transform.SetParent(shopItems.transform);
                    graspedObject.GetComponent<Rigidbody>().isKinematic = false;
                    graspedObject.GetComponent<Rigidbody>().freezeRotation = false;
                    graspedObject.GetComponent<ObjectScript>().isGrasped = false;
                    graspedObject = null;
                    if (audioSource != null && releaseItem != null) audioSource.PlayOneShot(releaseItem);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (LocationPointer.handMovementScript.forceEnabled)
            {
                // The hover is cleared only when the hovered object itself leaves, so exiting
                // other colliders keeps the target.
                if (other.gameObject.Equals(_hoveredObject)) _hoveredObject = null;
            }
            else
            {
                if (other.gameObject.tag == "UniRelease") uniRelease = false;
            }
        }

        /// <summary>
        /// Moves the cursor in the x and y axes
        /// </summary>
        private void Move()
        {
            if (_keyboardMode)
            {
                // The step is axis × gain × deltaTime × 500: a full axis of 1 at 0.016 s per frame
                // moves 1 × 0.05 × 0.016 × 500 = 0.4 units along the cursor's right vector.
                var horizontal = InputHelper.GetAxis("Horizontal") * _gain;
                var vertical = InputHelper.GetAxis("Vertical") * _gain;
                var position = transform.position + transform.right * horizontal * Time.deltaTime * 500.0f +
                               transform.up * vertical * Time.deltaTime * 500.0f;
                // Clamps to the ±_limit square, and keeps z from the current position so the
                // cursor stays on its plane.
                if (position.x > _limit) position.x = _limit;
                else if (position.x < -_limit) position.x = -_limit;
                if (position.y > _limit) position.y = _limit;
                else if (position.y < -_limit) position.y = -_limit;
                transform.position = new Vector3(position.x, position.y, transform.position.z);
                _squeezing = InputHelper.GetKey(KeyCode.X);
            }
            else
            {
                // Hand mode has no clamp; the range comes only from the filtered position times
                // _gainMultiplier.
                var x = LocationPointer.handMovementScript.filteredPosition.x;
                var y = LocationPointer.handMovementScript.filteredPosition.y;
                transform.position = new Vector3(x * _gainMultiplier,
                    y * _gainMultiplier, transform.position.z);
                _squeezing = LocationPointer.handMovementScript.isForcePressed;
            }
        }
    }
}
