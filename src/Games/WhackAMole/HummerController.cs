using System.Collections;
using UnityEngine;
using Control;
using UnityEngine.UI;

namespace Games.WhackAMole
{
    /// <summary>
    /// Drives the hammer cursor. In force mode a squeeze hits the mole under the cursor. Otherwise,
    /// hovering over a mole drains a fill timer, and the hit comes when the timer reaches zero.
    /// </summary>
    public class HummerController : MonoBehaviour
    {
        /// <summary>
        /// Time needed to move the mole indicator to the maximum state (the mole can get hit) for the button mode.
        /// </summary>
        private const float MaxIndicatorTimer = 1f;

        /// <summary>
        /// Speed of the mole indicator move back to 0.
        /// </summary>
        private float _waitSpeed = 5f;

        /// <summary>
        /// Current hit indicator timer
        /// </summary>
        private float _indicatorTimer = MaxIndicatorTimer;

        /// <summary>
        /// A prefab to be instantiated after hit.
        /// </summary>
        public GameObject particle;

        /// <summary>
        /// Mole hit sound audio source..
        /// </summary>
        public AudioSource hitSe;

        /// <summary>
        /// A flag of whether or not to use the isometric velocity to hit moles.
        /// </summary>
        public bool useForce;

        /// <summary>
        /// Cursor indicating where the player's hammer is located.
        /// </summary>
        [SerializeField] private GameObject cursor;

        /// <summary>
        /// Hammer's parent game object.
        /// </summary>
        [SerializeField] private GameObject HummerThing;

        /// <summary>
        /// Moves the hammer.
        /// </summary>
        private void Update()
        {
            if (LocationPointer.handMovementScript.forceEnabled)
            {
                // The squeeze is stored as negative y. The force is scaled into a colour
                // saturation, so a y of -18 gives 0.73 and the cursor turns redder the harder the
                // grip.
                var amount = -LocationPointer.handMovementScript.rawSquezeForce.y *
                             0.73f / 18f;
                var color = Color.HSVToRGB(0, amount, 0.9f);
                cursor.GetComponent<Image>().color = color;

                // The cursor tint updates every frame, but a hit is only tried while the squeeze
                // counts as pressed.
                if (!LocationPointer.handMovementScript.isForcePressed) return;
                if (Camera.main == null) return;

                // The cursor's position is used as a screen point, and only colliders within 100
                // units are found.
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(cursor.transform.position),
                        out var hit, 100)) return;
                var selectedMole = hit.collider.gameObject;

                // The hit effect and the 10 points only happen when the mole accepts the hit.
                if (!selectedMole.GetComponent<MoleController>().Hit()) return;
                StartCoroutine(Hit(selectedMole.transform.position));
                MoleLocationPointer.mainScript.AddScore(10);
            }
            else
            {
                //---------------------------------
                //for keyboard
                if (Camera.main == null) return;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(cursor.transform.position),
                        out var hit, 100))
                {
                    var selectedMole = hit.collider.gameObject;

                    // With _waitSpeed at 5, a full timer of 1 drains to 0 after 0.2 s of steady
                    // hovering.
                    _indicatorTimer -= Time.deltaTime * _waitSpeed;
                    cursor.GetComponent<Image>().fillAmount = _indicatorTimer;
                    if (_indicatorTimer > 0) return;
                    // The timer refills before the hit is tried, so a mole that refuses the hit
                    // still needs a new full dwell.
                    _indicatorTimer = MaxIndicatorTimer;
                    //we are on time limit
                    cursor.GetComponent<Image>().fillAmount = 1f;
                    if (!selectedMole.GetComponent<MoleController>().Hit()) return;
                    StartCoroutine(Hit(selectedMole.transform.position));
                    MoleLocationPointer.mainScript.AddScore(10);
                }
                else
                {
                    // Off a mole the timer refills at 3 per second, so going from 0 back to full
                    // takes about a third of a second before it is clamped at the maximum.
                    _indicatorTimer += Time.deltaTime * 3;
                    cursor.GetComponent<Image>().fillAmount = _indicatorTimer;
                    if (_indicatorTimer < MaxIndicatorTimer) return;
                    _indicatorTimer = MaxIndicatorTimer;
                    //we are on time limit
                    cursor.GetComponent<Image>().fillAmount = 1f;
                }
            }
        }

        /// <summary>
        /// Method that hits the mole.
        /// </summary>
        /// <param name="target">Transform of the mole.</param>
        /// <returns>Coroutine.</returns>
        private IEnumerator Hit(Vector3 target)
        {
            var tr = transform;
            // The hammer snaps to the mole's x and z at height 0.
            tr.position = new Vector3(target.x, 0, target.z);
            Instantiate(particle, tr.position, Quaternion.identity, HummerThing.transform);
            hitSe.Play();
            yield return new WaitForSeconds(.1f);
            // After 0.1 s the hammer moves 1 unit along its local z for six frames, 6 units in
            // total.
            for (var i = 0; i < 6; i++)
            {
                transform.Translate(0, 0, 1);
                yield return null;
            }
        }                              
    }
}
