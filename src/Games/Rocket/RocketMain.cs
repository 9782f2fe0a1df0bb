/*
 * Sets up the rocket minigame and feeds input to the other scripts. Awake registers this object as
 * RocketLocationPointer.mainScript and configures the comet and enemy spawners and the static
 * gameLevel from the scenario difficulty. Each frame, Move turns keyboard axes or the hand tracker
 * into the shared position and squeezing values that the rocket and package scripts read. It also
 * cycles through the rocket prefabs when PlayerController requests a swap, and plays the delivery
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

namespace Games.Rocket
{
    /// <summary>
    /// Klasa odpowiedzialna za główną część minigry związanej z rakietami przemieszczającymi się w przestrzecni kosmicznej. 
    /// </summary>
    public class RocketMain : AbstractGameController
    {   
        public static int gameLevel;

        public GameObject[] rockets;

        private int currentRocket;

        private float _gainMultiplier = 1.5f;

        // to what extent should the plane move away from centre
        [SerializeField] private float _gain = 0.05f;

        // clamps the plane within central position
        [SerializeField] private float _limit = 1.5f;

        //move Vector
        [System.NonSerialized] public Vector3 position = Vector3.zero;

        public int selectedLevel = -1;

        private bool _keyboardMode;

        [System.NonSerialized] public bool forceEnabled;

        [System.NonSerialized] public bool squeezing;

        private void Awake()
        {
            forceEnabled = Control.LocationPointer.handMovementScript.forceEnabled;
            // Registered in Awake, which runs before any Start, so the other scripts find it when
            // they read it.
            RocketLocationPointer.mainScript = this;
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            GameObject ob = GameObject.Find("SpawnControler");

            // Easy spawns no comets or enemies. Medium adds comets every 2 to 10 seconds. Hard
            // also enables enemies and sets level 8, so colored packages stay. Any other value
            // disables both spawners and leaves the static gameLevel as it was.
            switch (difficulty)
            {
                case Difficulty.Easy:
                    ob.GetComponent<CometSpawner>().isEnabled = false;
                    ob.GetComponent<EnemySpawner>().isEnabled = false;
                    gameLevel = 2; //package+fly
                    break;
                case Difficulty.Medium:
                    ob.GetComponent<CometSpawner>().isEnabled = true;
                    ob.GetComponent<CometSpawner>().spawnMin = 2;
                    ob.GetComponent<CometSpawner>().spawnMax = 10;
                    ob.GetComponent<EnemySpawner>().isEnabled = false;
                    gameLevel = 2; //package+fly
                    break;
                case Difficulty.Hard:
                    ob.GetComponent<CometSpawner>().isEnabled = true;
                    ob.GetComponent<CometSpawner>().spawnMin = 2;
                    ob.GetComponent<CometSpawner>().spawnMax = 10;
                    ob.GetComponent<EnemySpawner>().isEnabled = true;
                    gameLevel = 8;
                    break;
                default:
                    ob.GetComponent<CometSpawner>().isEnabled = false;
                    ob.GetComponent<EnemySpawner>().isEnabled = false;
                    break;
            }
        }

        private void Start()
        {
            forceEnabled = Control.LocationPointer.handMovementScript.forceEnabled;
            SetupGameUI();
            selectedLevel = 1;
            currentRocket = 0;

            // The rocket-change platform starts hidden and without collisions.
            GameObject.FindGameObjectWithTag("Platform").GetComponent<Renderer>().enabled = false;
            GameObject.FindGameObjectWithTag("Platform").GetComponent<Collider>().enabled = false;
        }


        private new void Update()
        {
            // Refreshed every frame so the grab mode follows changes on the hand controller.
            forceEnabled = Control.LocationPointer.handMovementScript.forceEnabled;
            Move();
        }

        public void changeRocket()
        {
            currentRocket += 1;
            // The index wraps over the array: with 3 prefabs, successive swaps give 1, 2, 0, 1.
            Instantiate(rockets[currentRocket % rockets.GetLength(0)], new Vector3(0, 0, 0), Quaternion.identity, transform);
        }

        // handle both keyboard and joystick here
        private void Move()
        {

            if (_keyboardMode)
            {


                // The axis is multiplied by 0.05 and then by 25, so a full axis value of 1 gives
                // 1.25, inside the 1.5 limit.
                float moveHorizontal = InputHelper.GetAxis("Horizontal") * _gain;
                float moveVertical = InputHelper.GetAxis("Vertical") * _gain;

                Vector3 temp_pos = Vector3.zero;
                temp_pos.x = moveHorizontal * 25;
                temp_pos.y = moveVertical * 25;

                // Each axis is clamped on its own to plus or minus _limit.
                if (temp_pos.x > _limit)
                {
                    temp_pos.x = _limit;
                }
                else if (temp_pos.x < -_limit)
                {
                    temp_pos.x = -_limit;
                }

                if (temp_pos.y > _limit)
                {
                    temp_pos.y = _limit;
                }
                else if (temp_pos.y < -_limit)
                {
                    temp_pos.y = -_limit;
                }

                position = temp_pos;
                squeezing = InputHelper.GetKey(KeyCode.X);
            }
            else
            {
                float offsetXrel = Control.LocationPointer.handMovementScript.filteredPosition.x;
                float offsetYrel = Control.LocationPointer.handMovementScript.filteredPosition.y;

                // Hand position is scaled by 1.5 with no clamp; PlayerController then scales it by
                // 6 and 3.2.
                position = new Vector3(offsetXrel * _gainMultiplier, offsetYrel * _gainMultiplier, 0);

                squeezing = Control.LocationPointer.handMovementScript.isForcePressed;
            }
        }

        /// <summary>
        /// Needs an AudioSource on this object.
        /// </summary>
        public void PlayHitSound()
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
