/*
 * Moves the drone from either keyboard axes or hand-tracking data, and samples its velocity ten
 * times per second for FogSegment to read. On Start, after half a second, it plays a lift-off
 * sound followed by a looping hover. In parallel it climbs to z = -6 and only then asks the
 * spawner for the first fog slice. After AllowXmovement, horizontal control is enabled and the
 * propellers and circles are recoloured by the drone's distance from x = 0. Hide and Activate stop
 * and restart this sequence between rounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Fog
{
    public class FogPlayer : MonoBehaviour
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
        private SpriteRenderer[] circlesRenderer;

        [SerializeField]
        private FogSpawner fogSpawner;

        private Rigidbody2D rigidPlayer;

        private GameObject playerAvatar;

        private GameObject simplePlayerAvatar;

        private bool _keyboardMode;

        /// <summary>
        /// Device mode multiplies device positions by these gains to get world coordinates, so a
        /// filtered x of 0.5 places the drone at x = 4.6.
        /// </summary>
        private float _xGainModifier = 9.2f;

        private float _yGainModifier = 5f;

        /// <summary>
        /// In keyboard mode a full axis value moves the drone 0.1 units per Update, so its speed
        /// depends on frame rate.
        /// </summary>
        private float _keyboardGain = 0.1f;

        /// <summary>
        /// Stays false until AllowXmovement runs; until then device input leaves x unchanged and no
        /// gradient colouring happens.
        /// </summary>
        private bool canControllX;

        private Gradient propelerGradient;

        private Gradient circleGradient;

        /// <summary>
        /// The distance from x = 0 at which both gradients reach their end colour.
        /// </summary>
        private float scoringLimit;

        /// <summary>
        /// The position and tenth-of-a-second tick from the previous velocity sample.
        /// </summary>
        private Vector2 oldPosition;

        private int oldTime;

        /// <summary>
        /// Looked up with GetComponent on every read rather than cached.
        /// </summary>
        public CircleCollider2D droneCollider
        {
            get
            {
                return this.GetComponent<CircleCollider2D>();
            }
        }

        public Vector2 droneVelocity
        {
            get;
            private set;
        }

        private void Awake()
        {
            this.audioSourceOne.volume *= 1f;
            this.audioSourceTwo.volume *= 1f;
            // The child order is expected to be: 0 the full avatar, 1 an object that is only
            // switched on, 2 the simple avatar, which starts hidden.
            this.playerAvatar = this.transform.GetChild(0).gameObject;
            GameObject gameObject = this.transform.GetChild(1).gameObject;
            this.simplePlayerAvatar = this.transform.GetChild(2).gameObject;
            this.playerAvatar.SetActive(true);
            gameObject.SetActive(true);
            this.simplePlayerAvatar.SetActive(false);
            this.rigidPlayer = this.GetComponent<Rigidbody2D>();
        }

        private void Start()
        {
            this.StartCoroutine(this.Activate());
        }

        /// <summary>
        /// Waits one second, then lowers z by 0.1 each physics step until it passes -6. Starting
        /// from z = -1, that takes about 50 steps.
        /// </summary>
        private IEnumerator FlyUp()
        {
            yield return new WaitForSeconds(1f);

            while (this.transform.position.z > -6f)
            {
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
                yield return new WaitForFixedUpdate();
            }

            // Snaps to exactly -6 to remove the last step's overshoot before the first slice is
            // requested with no extra delay.
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -6f);
            this.StartCoroutine(this.fogSpawner.ShowNextSlice(0f));
        }

        /// <summary>
        /// Circles are drawn at sorting order 0 during lift-off and raised to 5 a quarter second
        /// before the lift-off clip ends. The looping hover sound then starts on the second source,
        /// so the two clips briefly overlap.
        /// </summary>
        private IEnumerator StartDrone()
        {
            for (int i = 0; i < this.circlesRenderer.Length; i++)
            {
                this.circlesRenderer[i].sortingOrder = 0;
            }

            this.audioSourceOne.clip = this.firstLiftOffSound;
            this.audioSourceOne.Play();

            yield return new WaitForSeconds(this.audioSourceOne.clip.length - 0.25f);

            for (int i = 0; i < this.circlesRenderer.Length; i++)
            {
                this.circlesRenderer[i].sortingOrder = 5;
            }

            this.audioSourceTwo.loop = true;
            this.audioSourceTwo.clip = this.hoveringInTheAirSound;
            this.audioSourceTwo.Play();
        }

        private void Update()
        {
            this.CanPlayerMove();
            // Velocity in units per second over each tenth of a second of game time: short enough
            // to follow the drone, long enough that repeated device positions between frames do
            // not read as standing still.
            int time = (int)(Time.time * 10f);
            if (time != this.oldTime)
            {
                // If a slow frame moves the tick from 12 to 14, the displacement is divided by 0.2
                // s, so 0.01 units of movement gives 0.05 units per second.
                this.droneVelocity = ((Vector2)this.transform.position - this.oldPosition) / ((time - this.oldTime) / 10f);
                this.oldPosition = this.transform.position;
                this.oldTime = time;
            }
        }

        /// <summary>
        /// Applies movement every frame. Keyboard mode adds axis input to the current position.
        /// Device mode sets the position outright from the hand data, so it does not accumulate.
        /// </summary>
        private void CanPlayerMove()
        {
            if (this._keyboardMode)
            {
                float x = this.transform.position.x + InputHelper.GetAxis("Horizontal") * this._keyboardGain;

                // The gradient is evaluated before the new position is written, so the colours
                // reflect the previous frame's x.
                if (canControllX)
                {
                    this.SetColorGradient();
                }

                float y = this.transform.position.y + InputHelper.GetAxis("Vertical") * this._keyboardGain;

                this.transform.position = new Vector3(x, y, this.transform.position.z);
            }
            else
            {
                float y = this.MoveY();
                float x = canControllX ? this.MoveX() : this.transform.position.x;
                this.transform.position = new Vector3(x, y, this.transform.position.z);
            }
        }

        private float MoveX()
        {
            float x = Control.LocationPointer.handMovementScript.filteredPosition.x;

            if (canControllX)
            {
                this.SetColorGradient();
            }

            return x * this._xGainModifier;
        }

        private float MoveY()
        {
            float y = 0;

            // In joint mode the vertical axis comes from a rotation reading instead of the
            // filtered position.
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
            {
                y = Control.LocationPointer.handMovementScript.GetVerticalRotation();
            }
            else
            {
                y = Control.LocationPointer.handMovementScript.filteredPosition.y;
            }

            return y * this._yGainModifier;
        }

        /// <summary>
        /// Builds two green-to-red gradients and enables horizontal control. The limit is widened
        /// by 1.5, so passing 3 means the red end is reached at |x| = 4.5. Propeller colours stay
        /// opaque, while circle alpha rises from 0.37 to 0.6.
        /// </summary>
        public void AllowXmovement(float scoringLimit)
        {
            this.scoringLimit = scoringLimit + 1.5f;

            this.propelerGradient = new Gradient();
            GradientColorKey[] colorKeysP = new GradientColorKey[2];

            colorKeysP[0].color = new Color(0.32f, 1f, 0.24f);
            colorKeysP[0].time = 0f;

            colorKeysP[1].color = new Color(1f, 0.2f, 0.15f);
            colorKeysP[1].time = 1f;

            GradientAlphaKey[] alphaKeysP = new GradientAlphaKey[2];
            alphaKeysP[0].alpha = 1f;
            alphaKeysP[0].time = 0f;

            alphaKeysP[1].alpha = 1f;
            alphaKeysP[1].time = 1f;

            this.propelerGradient.SetKeys(colorKeysP, alphaKeysP);

            this.circleGradient = new Gradient();
            GradientColorKey[] colorKeysC = new GradientColorKey[2];

            colorKeysC[0].color = new Color(0.32f, 1f, 0.24f);
            colorKeysC[0].time = 0f;

            colorKeysC[1].color = new Color(1f, 0.2f, 0.15f);
            colorKeysC[1].time = 1f;

            GradientAlphaKey[] alphaKeysC = new GradientAlphaKey[2];
            alphaKeysC[0].alpha = 0.37f;
            alphaKeysC[0].time = 0f;

            alphaKeysC[1].alpha = 0.6f;
            alphaKeysC[1].time = 1f;

            this.circleGradient.SetKeys(colorKeysC, alphaKeysC);

            this.canControllX = true;
        }

        private void SetColorGradient()
        {
            // The gradient position is |x| / scoringLimit; with a limit of 4.5, both x = 2.25 and
            // x = -2.25 give 0.5, the halfway colour.
            float currentLimit = this.rigidPlayer.transform.position.x / this.scoringLimit;
            Color colorP;
            Color colorC;

            if (this.rigidPlayer.transform.position.x < 0)
            {
                colorP = this.propelerGradient.Evaluate(-currentLimit);
                colorC = this.circleGradient.Evaluate(-currentLimit);
            }
            else
            {
                colorP = this.propelerGradient.Evaluate(currentLimit);
                colorC = this.circleGradient.Evaluate(currentLimit);
            }

            for (int i = 0; i < this.propelerMaterials.Length; i++)
            {
                this.propelerMaterials[i].material.color = colorP;
            }

            for (int i = 0; i < this.circlesRenderer.Length; i++)
            {
                this.circlesRenderer[i].material.color = colorC;
            }
        }

        /// <summary>
        /// Only sound, avatars and depth change here; Update keeps applying input, and z = -1 is
        /// where the next FlyUp climbs from.
        /// </summary>
        public void Hide()
        {
            this.audioSourceOne.Stop();
            this.audioSourceTwo.Stop();
            this.playerAvatar.SetActive(false);
            this.simplePlayerAvatar.SetActive(false);
            this.transform.position = new Vector3(
                this.transform.position.x,
                this.transform.position.y,
                -1f);
        }

        /// <summary>
        /// A coroutine that must be started with StartCoroutine. Each run starts a FlyUp, and each
        /// finished FlyUp requests one more slice from the spawner.
        /// </summary>
        public IEnumerator Activate()
        {
            yield return new WaitForSeconds(0.5f);

            this.playerAvatar.SetActive(true);
            this.simplePlayerAvatar.SetActive(false);

            this.StartCoroutine(this.StartDrone());
            this.StartCoroutine(this.FlyUp());
        }
    }
}
