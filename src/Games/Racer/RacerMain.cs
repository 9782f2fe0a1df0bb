/*
 * Drives the racer scene's environment through three phases, each LEVEL_TIME seconds long. Phase 1
 * leaves the lighting as set, phase 2 fades daylight down and up with car lights at night, and
 * phase 3 dims the sky and adds rain. Awake publishes itself through RacerLocationPointer and
 * reads the difficulty; Start then builds the UI and hands difficulty and setTime to the spawner.
 * Each frame first advances the phase timer, then runs the current phase's effect from the
 * overlay's seconds value.
 */
using Control;
using UnityEngine;

namespace Games.Racer
{
    public class RacerMain : AbstractGameController
    {
        /// <summary>
        /// Length of each phase in seconds; when it runs out the timer restarts and the phase goes
        /// 1→2→3→1.
        /// </summary>
        private float LEVEL_TIME = 120;
        public GameObject Sun;
        private float daylight = 1f;
        public GameObject Carlights;
        public Material SkyboxMat;
        public GameObject Rain;
        public GameObject Smoke;
        public Skybox SkyboxObj;
        public Material Road;
        private float DAYLIGHT_CHANGING = 60f;
        private float RAIN_CHANGING = 60f;
        private int scenario_level = 1;
        public Texture roadAdvTexture;
        public Texture roadSimpleTexture;
        public RacerSpawnObjects spawn_script;
        private float level_timer = 0;

        private void Awake()
        {
            RacerLocationPointer.mainScript = this;
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            Initialization();
        }

        private void Start()
        {
            SetupGameUI();
            spawn_script.SetDifficultyAndDuration(difficulty, setTime);
            ChangeLevel();
        }

        private void Update()
        {
            LevelTimerUpdate();

            if (scenario_level == 2)
            {
                DaylightChanging();
            }
            else if (scenario_level == 3)
            {
                Raining();
            }
        }

        /// <summary>
        /// Puts the sun, sky tint, car lights and road texture into full daylight before any phase
        /// runs.
        /// </summary>
        private void Initialization()
        {
            Sun.GetComponent<Light>().color = new Color(1f, 1f, 1f, 1f);
            Carlights.SetActive(false);
            SkyboxMat.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f, 1f));
            daylight = 1;

            Road.SetTexture("_MainTex", roadAdvTexture);
            SkyboxObj.enabled = true;
            Smoke.SetActive(true);
            Carlights.GetComponent<AudioSource>().enabled = true;
        }

        private void DaylightChanging()
        {
            // A triangle wave with a 120 s period: at 30 s daylight is 1 − 30/60 = 0.5, and at 90
            // s it is (90 − 60)/60 = 0.5, so it falls from 1 to 0 and then rises back.
            if ((_gameUI.gameOverlay.seconds % (2 * DAYLIGHT_CHANGING)) <= DAYLIGHT_CHANGING)
            {
                daylight = 1 - (_gameUI.gameOverlay.seconds % (2 * DAYLIGHT_CHANGING)) / DAYLIGHT_CHANGING;
            }
            else
            {
                daylight = ((_gameUI.gameOverlay.seconds % (2 * DAYLIGHT_CHANGING)) - DAYLIGHT_CHANGING) / DAYLIGHT_CHANGING;
            }
            if (daylight > 1)
            {
                daylight = 1;
            }
            else if (daylight < 0)
            {
                daylight = 0;
            }
            Sun.GetComponent<Light>().color = new Color(daylight, daylight, daylight, 1f);
            // The sky tint is daylight × 0.6, so full daylight gives 0.6 per channel.
            SkyboxMat.SetColor("_Tint", new Color(daylight / 2f * 1.2f, daylight / 2f * 1.2f, daylight / 2f * 1.2f, 1f));

            if (daylight < 0.5f)
            {
                Carlights.SetActive(true);
            }
            else
            {
                Carlights.SetActive(false);
            }
        }

        private void Raining()
        {
            // Same wave as DaylightChanging but clamped to 0.6..1: at 50 s the raw 0.17 becomes
            // 0.6, which is below 0.7, so rain shows.
            if ((_gameUI.gameOverlay.seconds % (2 * RAIN_CHANGING)) <= RAIN_CHANGING)
            {
                daylight = 1 - (_gameUI.gameOverlay.seconds % (2 * RAIN_CHANGING)) / RAIN_CHANGING;
            }  
            else
            {
                daylight = ((_gameUI.gameOverlay.seconds % (2 * RAIN_CHANGING)) - RAIN_CHANGING) / RAIN_CHANGING;
            }
            if (daylight > 1)
            {
                daylight = 1;
            }
            else if (daylight < 0.6)
            {
                daylight = 0.6f;
            }
            Sun.GetComponent<Light>().color = new Color(daylight, daylight, daylight, 1f);
            SkyboxMat.SetColor("_Tint", new Color(daylight / 2f * 1.2f, daylight / 2f * 1.2f, daylight / 2f * 1.2f, 1f));

            if (daylight < 0.7f)
            {
                Rain.SetActive(true);
            }
            else
            {
                Rain.SetActive(false);
            }
        }

        private void LevelTimerUpdate() {
            level_timer += Time.deltaTime;
            if (level_timer > LEVEL_TIME)
            {
                level_timer = 0f;
                if (scenario_level < 3)
                {
                    scenario_level = scenario_level + 1;
                } else
                {
                    scenario_level = 1;
                }
                ChangeLevel();
            }
        }

        /// <summary>
        /// Only switches car lights and rain off; light and sky colours stay as the last phase left
        /// them.
        /// </summary>
        private void ChangeLevel() {
            Carlights.SetActive(false);
            Rain.SetActive(false);
        }
    }
}
