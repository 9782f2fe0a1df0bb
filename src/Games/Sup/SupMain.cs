/*
 * Controller for a garbage-collecting game. Awake reads the difficulty and routes sounds to the
 * mixer; Start builds the UI, derives the spawn interval from the difficulty and begins a spawn
 * loop that reschedules itself through Invoke. Each frame the sup object follows keyboard axes or
 * the filtered hand position, and the animator receives a direction code from delta_position.
 * Spawned garbage gets a reference to this controller so SupObject can report misses, while
 * SupPlayer reports pickups through UpdateScore; all_objects and missed_objects tally spawns and
 * misses.
 */
using UnityEngine.Audio;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.Sup
{
    public class SupMain : AbstractGameController
    {
        [SerializeField] private float _gainMultiplier = 1f;

        /// <summary>
        /// One flag per spawn sector, index 0 above the centre then clockwise to 7 upper-left, as
        /// the SpawnGarbage cases show; only true entries become active_points.
        /// </summary>
        private bool[] direction = new bool[8] { true, true, true, true, true, true, true, true };

        /// <summary>
        /// Keyboard-mode travel limit in units per second, fed to MoveTowards.
        /// </summary>
        private float MAX_SPEED = 1f;
        private float LEVEL_TIME = 60;
        /// <summary>
        /// No garbage spawns inside the central square where both |X| and |Y| are below this value,
        /// because every sector puts one axis between 0.35 and 1 in magnitude.
        /// </summary>
        private float GARBAGE_GRID = 0.35f;

        [SerializeField] private GameObject garbageHolder;
        public GameObject sup;
        public Animator sup_animatior;
        public SupPlayer player_script;
        public GameObject[] garbage_prefab;
        public GameObject wind_prefab;
        public GameObject wave_prefab;
        public GameObject[] AdvSounds;
        public GameObject[] AdvGraphics;
        [SerializeField] private AudioSource[] gameSounds;
        public AudioMixerGroup mainMixerGroup;
        private Vector3 reference_position, delta_position;
        private int scenario_level = 1;
        private float level_timer;
        private int[] active_points;
        private int current_point;
        float GARBAGE_SPAWN_MIN, GARBAGE_SPAWN_MAX;
        bool spawn_waves, spawn_wind;
        bool _keyboardMode;

        //Results
        int all_objects;
        int missed_objects;

        private void Awake()
        {
            // Read in Awake so it is in place before Start calls InitializeSettings.
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            if (mainMixerGroup != null)
            {
                // Null entries in gameSounds are skipped rather than assigned.
                foreach (var audioSource in gameSounds)
                    if (audioSource != null)
                        audioSource.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the SupMain Inspector.", this);
            }
        }

        private void Start()
        {
            SetupGameUI();
            InitializeSettings();
            SpawnGarbage();
        }

        private void Update()
        {
            MovePlayer();
            AnimatePlayer();
        }

        private void MovePlayer()
        {
            if (_keyboardMode)
            {
                // The target sits one axis step away, so delta_position equals the raw axis input,
                // which AnimatePlayer reads.
                reference_position = sup.transform.position + new Vector3(InputHelper.GetAxis("Horizontal"),
                    InputHelper.GetAxis("Vertical"), 0);
                delta_position = reference_position - sup.transform.position;
                float speed = MAX_SPEED * Time.deltaTime;
                // MoveTowards caps travel per frame at MAX_SPEED * deltaTime; at 60 fps that is
                // about 0.017 units.
                sup.transform.position = Vector3.MoveTowards(sup.transform.position, reference_position, speed);
                return;
            }

            float posX = Control.LocationPointer.handMovementScript.filteredPosition.x;
            float posY = Control.LocationPointer.handMovementScript.filteredPosition.y;

            // Maps the filtered hand position straight to x and y, scaled by _gainMultiplier,
            // keeping z; this path does not touch delta_position.
            sup.transform.position = new Vector3(posX* _gainMultiplier, posY * _gainMultiplier, sup.transform.position.z);
        }

        private void AnimatePlayer()
        {
            // Vertical wins only when strictly larger, so a diagonal (1, 1) counts as horizontal
            // and sets 4, and (0, 0) lands in the horizontal branch and sets 0.
            if (Mathf.Abs(delta_position.y) > Mathf.Abs(delta_position.x))
            {
                if (delta_position.y > 0)
                    sup_animatior.SetInteger("moving", 1); //up
                else if (delta_position.y < 0)
                    sup_animatior.SetInteger("moving", 2); //down
            }
            else
            {
                if (delta_position.x < 0)
                    sup_animatior.SetInteger("moving", 3); //left
                else if (delta_position.x > 0)
                    sup_animatior.SetInteger("moving", 4); //right
                else
                    sup_animatior.SetInteger("moving", 0); //nothing
            }
        }

        private void InitializeSettings()
        {
            // Two passes compact the true indices of direction: the first counts them, the second
            // fills active_points; with all eight true it becomes {0, ..., 7}.
            int k = 0;
            for (int i = 0; i < direction.Length; i++)
                if (direction[i])
                    k++;
            active_points = new int[k];
            k = 0;
            for (int i = 0; i < direction.Length; i++)
                if (direction[i])
                {
                    active_points[k] = i;
                    k++;
                }

            // Any difficulty other than Easy or Medium uses the 0.5 to 2 second range.
            if (difficulty == Difficulty.Easy)
            {
                GARBAGE_SPAWN_MIN = 4f;
                GARBAGE_SPAWN_MAX = 6f;
            }
            else if (difficulty == Difficulty.Medium)
            {
                GARBAGE_SPAWN_MIN = 2f;
                GARBAGE_SPAWN_MAX = 4f;
            }
            else
            {
                GARBAGE_SPAWN_MIN = .5f;
                GARBAGE_SPAWN_MAX = 2f;
            }

            // ChangeLevel clears spawn_waves and spawn_wind, so SpawnWave and SpawnWind do nothing
            // until those flags are set again.
            ChangeLevel();
        }

        private void SpawnGarbage()
        {
            // These defaults cover the whole [-1, 1] square, but each of the eight cases
            // overwrites both.
            float X = Random.Range(-1f, 1f), Y = Random.Range(-1f, 1f);
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length - 1 can be picked.
            current_point = active_points[Random.Range(0, active_points.Length)];
            switch (current_point)
            {
                case 0:
                    X = Random.Range(-GARBAGE_GRID, GARBAGE_GRID);
                    // Mixing a float with an int literal selects the float overload, so
                    // coordinates are continuous and both bounds are inclusive.
                    Y = Random.Range(GARBAGE_GRID, 1);
                    break;
                case 1:
                    X = Random.Range(GARBAGE_GRID, 1);
                    Y = Random.Range(GARBAGE_GRID, 1);
                    break;
                case 2:
                    X = Random.Range(GARBAGE_GRID, 1);
                    Y = Random.Range(-GARBAGE_GRID, GARBAGE_GRID);
                    break;
                case 3:
                    X = Random.Range(GARBAGE_GRID, 1);
                    Y = Random.Range(-1, -GARBAGE_GRID);
                    break;
                case 4:
                    X = Random.Range(-GARBAGE_GRID, GARBAGE_GRID);
                    Y = Random.Range(-1, -GARBAGE_GRID);
                    break;
                case 5:
                    X = Random.Range(-1, -GARBAGE_GRID);
                    Y = Random.Range(-1, -GARBAGE_GRID);
                    break;
                case 6:
                    X = Random.Range(-1, -GARBAGE_GRID);
                    Y = Random.Range(-GARBAGE_GRID, GARBAGE_GRID);
                    break;
                case 7:
                    X = Random.Range(-1, -GARBAGE_GRID);
                    Y = Random.Range(GARBAGE_GRID, 1);
                    break;
            }

            // Spawned at z = 0.5 under garbageHolder with a random prefab and rotation; SupObject
            // then moves it toward z = 0.
            GameObject new_trash = Instantiate(garbage_prefab[Random.Range(0, garbage_prefab.Length)],
                new Vector3(X, Y, 0.5f), Random.rotation, garbageHolder.transform);
            // Assigned right after Instantiate, before the object's Start runs, since
            // SupObject.Start reads mainScript.difficulty.
            new_trash.GetComponent<SupObject>().mainScript = this;

            // Reschedules itself, so spawning continues indefinitely; on Easy a new piece appears
            // every 4 to 6 seconds.
            Invoke(nameof(SpawnGarbage), Random.Range(GARBAGE_SPAWN_MIN, GARBAGE_SPAWN_MAX));

            all_objects++;
        }

        public void UpdateScore()
        {
            // Called by SupPlayer once per collected object, adding 25 points each time.
            player_script.GetHitObjects();
            AddScore(25);
        }

        public void ObjectMissed()
        {
            missed_objects++;
        }

        void SpawnWind()
        {
            // When enabled, spawns the effect at the prefab's own pose under this controller,
            // turns on its sound, and three seconds later empties the baskets on the sup.
            if (spawn_wind)
            {
                GameObject wind = Instantiate(wind_prefab, wind_prefab.transform.position,
                    wind_prefab.transform.rotation, transform);
                wind.GetComponent<AudioSource>().enabled = true;
                Invoke(nameof(ClearObjects), 3f);
            }
        }

        void SpawnWave()
        {
            if (spawn_waves)
            {
                GameObject wave = Instantiate(wave_prefab, wave_prefab.transform.position,
                    wave_prefab.transform.rotation, transform);
                wave.GetComponent<AudioSource>().enabled = true;
                Invoke(nameof(ClearObjects), 3f);
            }
        }

        void ClearObjects()
        {
            player_script.ClearObjectsOnSup();
        }

        /// <summary>
        /// Every LEVEL_TIME (60) seconds of accumulated frame time the timer resets and
        /// scenario_level rises, capped at 4; ChangeLevel runs only when the level actually rises.
        /// </summary>
        void LevelTimerUpdate()
        {
            var changeLevel = false;
            level_timer += Time.deltaTime;
            if (level_timer > LEVEL_TIME)
            {
                level_timer = 0;
                if (scenario_level < 4)
                {
                    scenario_level++;
                    changeLevel = true;
                }
            }

            if (changeLevel)
                ChangeLevel();
        }

        private void ChangeLevel()
        {
            spawn_waves = false;
            spawn_wind = false;
        }
    }
}
