/*
 * Runs a rescue round as a two-state loop over the helicopter cursor. In state 0 the player flies
 * back to the helipad, which scores 5 and, after a delay, places a swimmer at a random active
 * point. In state 1 the player must hover over that swimmer before its sink timer runs out. Each
 * frame the cursor follows either the keyboard axes or the filtered hand position, and SarHeli's
 * collision code drives both state checks. A 30-second level timer raises scenario_level up to 5,
 * and ChangeLevel turns the shark, whale and cloud spawners on or off; each spawner re-invokes
 * itself while its flag stays set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Control;
using UnityEngine;

namespace Games.Sar
{
    public class SarMain : AbstractGameController
    {
        [SerializeField] private GameObject camera;
        public GameObject cursor;
        private SarHeli heliScript;
        public GameObject heli_blade;
        public GameObject centerPoint;
        public GameObject[] swimmerPoints;
        public GameObject swimmer;
        public GameObject swimmerShowPrefab;
        public GameObject sharkPrefab;
        public GameObject whalePrefab;
        public GameObject cloudPrefab;
        public GameObject[] AdvSounds;
        public GameObject[] AdvGraphics;
        private float _gainMultiplier = 1.3f;
        private bool spawn_sharks = false;
        private bool spawn_whales = false;
        private bool spawn_clouds = false;
        /// <summary>
        /// Each true entry makes its index a possible swimmer point; InitializeSettings turns these
        /// into active_points.
        /// </summary>
        private bool[] direction = { true, true, true, true, true, true, true, true };

        private int[] active_points;
        private int current_point = 0;

        /// <summary>
        /// 0 means flying back to the helipad; 1 means a swimmer is out or about to appear.
        /// </summary>
        private int game_state = 0;
        private float swimmerSpawnDelay = 1f;
        private float swimmerSinkTime = 12f;
        /// <summary>
        /// Counts down only in state 1; ShowSwimmer, SwimmerReached and SwimmerSank reset it to
        /// swimmerSinkTime.
        /// </summary>
        private float remainingSinkTime = 12f;
        private int[] moves;
        private int current_index = 0;
        private float level_timer = 0f;
        private float LEVEL_TIME = 30f;
        [SerializeField] private float _gainx = 0.05f;
        [SerializeField] private float _gainy = 0.05f;

        private int scenario_level = 1;
        [SerializeField] private AudioSource[] gameSounds;
        [SerializeField] private AudioClip swimmerReachedSound;
        [SerializeField] private AudioClip swimmerSankSound;
        [SerializeField] private AudioClip hellipadReachedSound;
        [SerializeField] private GameObject centerPointDisplay;

        private bool _keyboardMode = false;

        //Scoring
        float reactionTime = 0.2f;
        float bFactor = 0.4f;
        /// <summary>
        /// Start overwrites this with the sum of the two collider radii before any score is
        /// computed.
        /// </summary>
        float realWidth = 1.7f;
        float idealTime;
        float startPlayerTime;
        List<float> scores;

        float volume_sounds = 1f;

        void Awake()
        {
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            scores = new List<float>();

            for (int i = 0; i < gameSounds.Length; i++)
            {
                // With volume_sounds at 1, each source drops to a tenth of its inspector volume,
                // e.g. 0.8 becomes 0.08.
                gameSounds[i].volume *= (volume_sounds / 10f);
            }

            swimmer.GetComponent<Animator>().enabled = false;
        }

        // Use this for initialization
        void Start()
        {
            SetupGameUI();

            //Áno, každá z premenných je od 1 po 4, poprehadzoval som poradie hodnôt + neskoršie premenné nepoužité s tutorialmi (==0 nie je ešte zapojené)
            scenario_level = UnityEngine.Random.Range(1, 5);

            heliScript = cursor.GetComponent<SarHeli>();
            CircleCollider2D cursor_collider = heliScript.transform.GetComponent<CircleCollider2D>();
            float heli_radius = cursor_collider.radius * heliScript.transform.lossyScale.x;
            CircleCollider2D swimmer_collider = swimmer.transform.GetComponent<CircleCollider2D>();
            float swimmer_radius = swimmer_collider.radius * swimmer.transform.lossyScale.x;

            // Target width for the scoring formula: the centre-to-centre distance at which the two
            // circles first touch, using world radii from the x scale.
            realWidth = heli_radius + swimmer_radius;

            InitializeSettings();

            // Called last so that the spawners for the randomly picked starting level begin at
            // once.
            ChangeLevel();
        }

        // Update is called once per frame
        void Update()
        {
            HandleMovement();
            HandleGameStates();
            LevelTimerUpdate();

            _gameUI.UpdateScore(score);
        }

        private void HandleMovement() 
        {
            if (_keyboardMode)
            {
                // Keyboard mode adds axis times gain to the current position each frame, while
                // hand mode below sets an absolute position.
                var x = cursor.transform.position.x + InputHelper.GetAxis("Horizontal") * _gainx;
                var y = cursor.transform.position.y + InputHelper.GetAxis("Vertical") *_gainy;
                cursor.transform.position = new Vector3(x, y, cursor.transform.position.z);
            }
            else
            {
                var x = LocationPointer.handMovementScript.filteredPosition.x;
                var y = LocationPointer.handMovementScript.filteredPosition.y;
                // The hand position is scaled by 1.3, so a hand offset of 2 puts the cursor at
                // 2.6; z is kept.
                cursor.transform.position = new Vector3(x * _gainMultiplier, y * _gainMultiplier, cursor.transform.position.z);
            }

            heli_blade.transform.Rotate(0, 0, Time.deltaTime * 600);
        }

        private void HandleGameStates() 
        {
            if (game_state == 0)
            {
                ReturningToPad();
            }
            else
            {
                MovingToSwimmer();
            }
        }

        void MovingToSwimmer()
        {

            // The speed check is skipped here in keyboard mode, but SarHeli itself only sets code
            // 1 while heliVelocity is at most 0.05.
            if (heliScript.GetCollision() == 1 && (_keyboardMode || heliScript.heliVelocity.magnitude <= 0.05f))
            {
                SwimmerReached();
                game_state = 0;
            }

            // The timer also runs during the spawn delay, but ShowSwimmer resets it when the
            // swimmer appears. The delay plus 0.5 s must stay below swimmerSinkTime, or the
            // swimmer sinks before it shows; on Hard that is 1 s against 4 s.
            remainingSinkTime -= Time.deltaTime;
            if (remainingSinkTime < 0)
            {
                SwimmerSank();
            }
        }

        void ReturningToPad()
        {
            // State 1 is set in the same frame, so the pad is not scored again while the
            // SetSwimmer coroutine waits.
            if (heliScript.GetCollision() == 0)
            {
                centerPointDisplay.SetActive(false);
                // volume_sounds / 20 gives 0.05 for this clip, half of the 0.1 used for the other
                // clips.
                AudioSource.PlayClipAtPoint(hellipadReachedSound, camera.transform.position, 1f * volume_sounds / 20f);
                score += 5;
                StartCoroutine(SetSwimmer());
                game_state = 1;
            }
        }
        void InitializeSettings()
        {
            int num_directions = 0;
            for (int i = 0; i < direction.Length; i++)
            {
                if (direction[i] == true)
                    num_directions++;
            }

            // Two passes: the first counts the true entries to size the array, and the second
            // stores their indices. With all eight true, active_points is {0,…,7}.
            active_points = new int[num_directions];
            num_directions = 0;

            for (int i = 0; i < direction.Length; i++)
            {
                if (direction[i] == true)
                {
                    active_points[num_directions] = i;
                    num_directions++;
                }
            }

            // Easy waits 1.5 s before a swimmer appears and lets it float for 12 s, Medium 1 s and
            // 8 s, and any other value 0.5 s and 4 s.
            if (difficulty == Difficulty.Easy)
            {
                swimmerSpawnDelay = 1.5f;
                swimmerSinkTime = 12;
            }
            else if (difficulty == Difficulty.Medium)
            {
                swimmerSpawnDelay = 1;
                swimmerSinkTime = 8;
            }
            else
            {
                swimmerSpawnDelay = 0.5f;
                swimmerSinkTime = 4;
            }

            game_state = 0;

        }

        IEnumerator SetSwimmer()
        {
            yield return new WaitForSeconds(swimmerSpawnDelay);

            // Moves the single swimmer object to one of the active indices, so swimmerPoints needs
            // an entry for every index in active_points.
            current_point = active_points[UnityEngine.Random.Range(0, active_points.Length)];
            swimmer.transform.position = swimmerPoints[current_point].transform.position;
            Instantiate(swimmerShowPrefab, swimmer.transform.position, swimmerShowPrefab.transform.rotation, transform); 
            Invoke("ShowSwimmer", 0.5f);
        }

        void ShowSwimmer()
        {
            remainingSinkTime = swimmerSinkTime;

            swimmer.SetActive(true);
            CalculateIdealTime(swimmer.transform.position);
        }

        void SwimmerReached()
        {
            CalculateScore();
            swimmer.SetActive(false);
            centerPointDisplay.SetActive(true);
            AudioSource.PlayClipAtPoint(swimmerReachedSound, camera.transform.position, 1f * (volume_sounds / 10f));
            current_point = 0;

            // The bonus depends on the time left. On Medium (8 s), a reach after 2 s leaves 6 and
            // scores 25, while a reach after 3 s leaves exactly 5 and scores 10. On Hard (4 s), it
            // is always 10.
            if (remainingSinkTime > 5)
                score += 25;
            else
                score += 10;
            remainingSinkTime = swimmerSinkTime;
        }

        void SwimmerSank()
        {
            //Scoring
            scores.Add(0f);
            float sum = 0f;
            foreach (float sc in scores)
            {
                sum += sc;
            }
            // A sunk swimmer records a zero ratio and earns no points, and state 0 sends the
            // player back to the pad.
            swimmer.SetActive(false);
            centerPointDisplay.SetActive(true);
            AudioSource.PlayClipAtPoint(swimmerSankSound, camera.transform.position, 1f * (volume_sounds / 10f));
            game_state = 0;
            current_point = 0;
            remainingSinkTime = swimmerSinkTime;
        }

        void CalculateIdealTime(Vector3 swimmerPosition)
        {
            //Scoring
            float dist = Mathf.Sqrt(Mathf.Pow(swimmerPosition.x - heliScript.transform.position.x, 2) + Mathf.Pow(swimmerPosition.y - heliScript.transform.position.y, 2));
            // Ideal time is reaction time plus bFactor times log2(distance / width + 1), with
            // distance taken from the helicopter's position when the swimmer appears. For dist 3.4
            // and realWidth 1.7, log2(3) ≈ 1.585 gives 0.2 + 0.4·1.585 ≈ 0.83 s.
            idealTime = reactionTime + (bFactor) * Mathf.Log((dist / realWidth + 1), 2);
            startPlayerTime = Time.time;
        }

        void CalculateScore()
        {
            //Scoring
            float playerNeeded = Time.time - startPlayerTime;
            // The ratio of ideal to actual time is capped at 1. A reach taking 1.66 s against an
            // ideal of 0.83 s records 0.5, and anything faster than ideal records 1.
            float rawScore = idealTime / playerNeeded;
            if(rawScore > 1f)
            {
                rawScore = 1f;
            }
            scores.Add(rawScore);
            float sum = 0f;
            foreach (float sc in scores)
            {
                sum += sc;
            }
        }

        void SpawnShark()
        {
            if (spawn_sharks)
            {
                // Random.Range(0, 2) on integers returns 0 or 1, so 2·r−1 is −1 or +1: sharks
                // appear 1.3–2.5 units left or right of centre and 5.5 above or below.
                float shark_x = UnityEngine.Random.Range(1.3f, 2.5f) * (2 * UnityEngine.Random.Range(0, 2) - 1);
                float shark_y = (5.5f ) * (2 * UnityEngine.Random.Range(0, 2) - 1);
                Instantiate(sharkPrefab, new Vector3(shark_x, shark_y, 0), sharkPrefab.transform.rotation, transform);
                // Reschedules itself every 10–30 s; clearing spawn_sharks ends the chain at its
                // next call.
                Invoke("SpawnShark", UnityEngine.Random.Range(10f, 30f));
            }

        }
        void SpawnWhale()
        {
            if (spawn_whales)
            {
                float whale_x = (5.5f) * (2 * UnityEngine.Random.Range(0, 2) - 1);
                float whale_y = UnityEngine.Random.Range(0.9f, 2f) * (2 * UnityEngine.Random.Range(0, 2) - 1);
                Instantiate(whalePrefab, new Vector3(whale_x, whale_y, 0), whalePrefab.transform.rotation, transform);
                Invoke("SpawnWhale", UnityEngine.Random.Range(15f, 50f));
            }
        }

        void SpawnCloud()
        {
            if (spawn_clouds)
            {
                float cloud_x = UnityEngine.Random.Range(0f, 2.5f) * (2 * UnityEngine.Random.Range(0, 2) - 1);
                float cloud_y = 3.5f;
                Instantiate(cloudPrefab, new Vector3(cloud_x, cloud_y, 0), whalePrefab.transform.rotation, transform);
                Invoke("SpawnCloud", UnityEngine.Random.Range(1f, 15f));
            }
        }

        void LevelTimerUpdate()
        {
            bool change = false;

            level_timer += Time.deltaTime;
            // Every 30 s the level rises by one until it reaches 5; after that the timer keeps
            // wrapping but nothing changes.
            if (level_timer > LEVEL_TIME)
            {
                level_timer = 0;
                if (scenario_level < 5)
                {
                    scenario_level += 1;
                    change = true;
                }
            }
            if (change)
                ChangeLevel();

        }

        /// <summary>
        /// Each level sets all three flags, so a spawner left out of the new level stops at its
        /// next scheduled call, and each spawner in the level is called once to start its chain.
        /// </summary>
        void ChangeLevel()
        {
            if (scenario_level == 1)
            {
                spawn_sharks = false;
                spawn_whales = false;
                spawn_clouds = false;
            }
            else if (scenario_level == 2)
            {
                spawn_sharks = true;
                spawn_whales = false;
                spawn_clouds = false;
                SpawnShark();
            }
            else if (scenario_level == 3)
            {
                spawn_sharks = false;
                spawn_whales = true;
                spawn_clouds = false;
                SpawnWhale();
            }
            else if (scenario_level == 4)
            {
                spawn_sharks = false;
                spawn_whales = false;
                spawn_clouds = true;
                SpawnCloud();
            }
            else if (scenario_level == 5)
            {
                spawn_sharks = true;
                spawn_whales = true;
                spawn_clouds = true;
                SpawnShark();
                SpawnWhale();
                SpawnCloud();
            }
        }
    }
}
