/*
 * Runs a tracking game. A target sweeps a pattern built from sine and cosine, and the player
 * steers a cursor onto it with the tracked hand, a joint rotation or the keyboard. Once per second
 * the distance between them is scored. The pattern and background sprite come from setting2, or
 * from the joint's axis in joint mode, and difficulty sets the target's speed. A coroutine
 * reverses the speed gradually at random intervals, and every 20 seconds the level rises, up to 5,
 * showing more background viruses. Once FinishGame sets game_finished, the target, scoring and
 * level timer stop, while cursor movement and speed changes keep running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Games.GermBuster {
    public class GermBusterMain : AbstractGameController {
        public GameObject target;
        private SpriteRenderer target_spr;
        public Sprite[] target_sprites;
        public GameObject cursor;
        private SpriteRenderer cursor_spr;
        public Sprite[] cursor_sprites;
        public GameObject backsphere;
        private SpriteRenderer backsphere_spr;
        public Sprite[] backsphere_sprites;
        public GameObject backViruses;
        public GameObject[] backVirus;

        public GameObject VirusParticlePrefab;
        public GameObject VirusParticleFinalPrefab;

        private AudioSource audio1;
        [SerializeField] public AudioClip laser_short;
        [SerializeField] public AudioClip laser_long;
        [SerializeField] public AudioClip target_win;
        [SerializeField] public AudioClip success_simple;

        public AudioMixerGroup mainMixerGroup;

        private void Awake() {
            // Read here because InitializeSettings in Start and MoveTarget every frame depend on
            // both values.
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            setting2 = Control.LocationPointer.scenarioLoader.GetCurrentSetting2();

            backsphere_spr = backsphere.GetComponentInChildren<SpriteRenderer>();
            target_spr = target.GetComponentInChildren<SpriteRenderer>();
            cursor_spr = cursor.GetComponentInChildren<SpriteRenderer>();

            // Reuses an existing AudioSource or adds one, so the laser sounds have a source to
            // play through.
            audio1 = GetComponent<AudioSource>();
            if (audio1 == null) {
                audio1 = gameObject.AddComponent<AudioSource>();
            }

            audio1.playOnAwake = false;

            if (mainMixerGroup != null) {
                audio1.outputAudioMixerGroup = mainMixerGroup;
            } else {
                Debug.LogWarning("Main Mixer Group not assigned in the GermBusterMain Inspector.", this);
            }
        }

        private void Start() {
            SetupGameUI();

            // The level starts at _pattern_setting, which is 1, so ChangeLevel hides all four
            // background viruses.
            _scenario_level = _pattern_setting;

            InitializeSettings();

            ChangeLevel();
        }

        private void InitializeSettings() {
            SetPatternSprite();
            SetSpeed();

            target_spr.sprite = target_sprites[1];
            cursor_spr.sprite = cursor_sprites[1];

            backViruses.SetActive(true);
        }

        private void SetPatternSprite() {
            // In joint mode the joint's axis picks the horizontal sprite (0) or the vertical one
            // (1), matching the axis MoveTarget uses, and setting2 is ignored.
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode) {
                if (Control.Trigonometry.IsJointHorizontal(Control.LocationPointer.handMovementScript.
                        jointTypeValue)) {
                    backsphere_spr.sprite = backsphere_sprites[0];
                } else {
                    backsphere_spr.sprite = backsphere_sprites[1];
                }

                return;
            }

            // Outside joint mode setting2 selects sprite 0 to 4, and other values fall back to
            // sprite 0.
            switch (setting2) {
                case 0:
                    backsphere_spr.sprite = backsphere_sprites[0];
                    break;
                case 1:
                    backsphere_spr.sprite = backsphere_sprites[1];
                    break;
                case 2:
                    backsphere_spr.sprite = backsphere_sprites[2];
                    break;
                case 3:
                    backsphere_spr.sprite = backsphere_sprites[3];
                    break;
                case 4:
                    backsphere_spr.sprite = backsphere_sprites[4];
                    break;
                default:
                    backsphere_spr.sprite = backsphere_sprites[0];
                    break;
            }
        }

        private void SetSpeed() {
            // Sets how fast the target moves, and unlisted difficulties behave as Easy.
            switch (difficulty) {
                case Difficulty.Easy:
                    _setSpeed = 0.3f;
                    break;
                case Difficulty.Medium:
                    _setSpeed = 0.6f;
                    break;
                case Difficulty.Hard:
                    _setSpeed = 1f;
                    break;
                default:
                    _setSpeed = 0.3f;
                    break;
            }

            int randomDirection = Random.Range(0, 2) == 0 ? 1 : -1;

            // Example: Medium and randomDirection -1 give -0.6, and SpeedChanger then ramps toward
            // +0.6.
            _targetSpeed = _setSpeed * randomDirection;

            // Start runs this coroutine up to its first wait, so _speedIsChanging is already true
            // when Update first calls HandleSpeedChange.
            StartCoroutine(SpeedChanger());
        }

        /// <summary>
        /// Scales hand or joint input into world units, so a filtered x of 0.5 places the cursor at
        /// 0.65.
        /// </summary>
        private float _gainMultiplier = 1.3f;
        /// <summary>
        /// Seconds per level in LevelTimerUpdate.
        /// </summary>
        private float LEVEL_TIME = 20f;

        private float _setSpeed = 1f;
        private float _targetSpeed = 1f;
        /// <summary>
        /// Ramp step applied every 0.025 seconds. Going from -0.6 to +0.6 takes 120 steps, so at
        /// least 3 seconds.
        /// </summary>
        private float _speedChange = 0.01f;

        /// <summary>
        /// Cursor point compared with the target in ScoringUpdate.
        /// </summary>
        private Vector3 currentPosition = new Vector3(0.0f, 0.0f, 0.0f);
        private Vector3 targetPosition = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Keyboard cursor speed in world units per second.
        /// </summary>
        private float cursor_max_speed = 3;

        private void Update() {
            if (keyboardMode) {
                KeyboardMovement();
            } else {
                Movement();
            }

            // After FinishGame the target stops and no further score or level changes happen.
            if (!game_finished) {
                MoveTarget();
                RotateTarget();

                // Distance is sampled once per second rather than every frame, so max_score grows
                // by 6 per second of play.
                _scoringTimer += Time.deltaTime;
                if (_scoringTimer > 1.0f) {
                    _scoringTimer = 0.0f;
                    ScoringUpdate();
                }

                LevelTimerUpdate();
            }

            HandleSpeedChange();
        }

        private void HandleSpeedChange() {
            if (_speedIsChanging) {
                return;
            }

            // Checks begin _minimalTimeDelay after a ramp ends. Random.Range(0, 6) gives 0 to 5,
            // so each check has a 1 in 6 chance to reverse, and otherwise retries after
            // _additionalTimeDelay.
            if (Time.time > _nextTimeChange) {
                if (Random.Range(0, 6) == 0) {
                    StartCoroutine(SpeedChanger());
                } else {
                    _nextTimeChange = Time.time + _additionalTimeDelay;
                }
            }
        }

        /// <summary>
        /// Pause after a ramp before a reversal can be rolled, while _additionalTimeDelay is the
        /// wait between failed rolls.
        /// </summary>
        [SerializeField] private float _minimalTimeDelay = 15f;
        [SerializeField] private float _additionalTimeDelay = 5f;

        private IEnumerator SpeedChanger() {
            _speedIsChanging = true;

            // The goal's sign is flipped first, so each run reverses direction, and the loop then
            // steps _currentSpeed toward it.
            _targetSpeed = -_targetSpeed;

            if (_targetSpeed < 0.0f) {
                while (_currentSpeed > _targetSpeed) {
                    _currentSpeed -= _speedChange;
                    yield return new WaitForSeconds(0.025f);
                }
            } else {
                while (_currentSpeed < _targetSpeed) {
                    _currentSpeed += _speedChange;
                    yield return new WaitForSeconds(0.025f);
                }
            }

            // The loops can overshoot by up to one step, so the speed is snapped to the exact
            // goal.
            _currentSpeed = _targetSpeed;

            _nextTimeChange = Time.time + _minimalTimeDelay;

            _speedIsChanging = false;
        }

        private void FinishGame() {
            // Play the laser_long sound through the script's AudioSource
            if (audio1 != null && laser_long != null) {
                audio1.PlayOneShot(laser_long);
            }

            // The final burst spawns at the target's last position, just before the target is
            // hidden.
            SpawnFinalVirusParticle();
            target.SetActive(false);
            game_finished = true;
        }

        private void RotateTarget() {
            if (rotate_target_time > 0.0f) {
                // Spin rate is 250 degrees per second times the time left, so a one-second spin
                // starts at 250, slows to 0 and turns about 125 degrees in all.
                target.transform.Rotate(Vector3.forward * 250.0f * rotate_target_time * Time.deltaTime);
                rotate_target_time -= Time.deltaTime;
            }
        }

        private float _moveTimer;

        private float rotate_target_time = 0;

        private void MoveTarget() {
            // _moveTimer is the pattern's phase. At speed 1 it grows by 0.375 per second, so a
            // full period of 2π takes about 16.8 seconds, and a negative speed runs the pattern
            // backwards.
            _moveTimer += _currentSpeed * 0.375f * Time.deltaTime;

            // Joint mode moves the target along the joint's single axis only.
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode) {
                if (Control.Trigonometry.IsJointHorizontal(Control.LocationPointer.handMovementScript.
                        jointTypeValue)) {
                    targetPosition = new Vector3(Mathf.Sin(_moveTimer), 0f, 0f);
                } else {
                    targetPosition = new Vector3(0f, Mathf.Sin(_moveTimer), 0f);
                }
            } else {
                switch (setting2) {
                    case 0:
                        // Coordinates stay within -1 to 1. Cases 0 and 1 sweep a line, 2 and the
                        // default a circle, and 3 and 4 trace figure-eight curves with one axis at
                        // double frequency.
                        targetPosition = new Vector3(Mathf.Sin(_moveTimer), 0.0f, 0.0f);
                        break;
                    case 1:
                        targetPosition = new Vector3(0.0f, Mathf.Sin(_moveTimer), 0.0f);
                        break;
                    case 2:
                        targetPosition = new Vector3(Mathf.Cos(_moveTimer), Mathf.Sin(_moveTimer), 0.0f);
                        break;
                    case 3:
                        targetPosition = new Vector3(Mathf.Cos(_moveTimer), Mathf.Sin(_moveTimer * 2), 0.0f);
                        break;
                    case 4:
                        targetPosition = new Vector3(Mathf.Sin(_moveTimer * 2), Mathf.Cos(_moveTimer), 0.0f);
                        break;
                    default:
                        targetPosition = new Vector3(Mathf.Cos(_moveTimer), Mathf.Sin(_moveTimer), 0.0f);
                        break;
                }
            }

            target.transform.position = targetPosition;
        }

        private void KeyboardMovement() {
            var keyboardMovement = new Vector3(
                InputHelper.GetAxis("Horizontal"),
                InputHelper.GetAxis("Vertical"),
                0f
            );

            // The goal point is one axis step away, and MoveTowards limits travel to 3 units per
            // second. currentPosition keeps this goal, not the cursor's actual position.
            currentPosition = cursor.transform.position + keyboardMovement;

            float speed = cursor_max_speed * Time.deltaTime;
            cursor.transform.position = Vector3.MoveTowards(cursor.transform.position, currentPosition, speed);
        }

        private void Movement() {
            float x = 0;
            float y = 0;

            // Joint mode drives one axis from the joint rotation and keeps the other at 0,
            // matching the target's single-axis path.
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode) {
                if (Control.Trigonometry.IsJointHorizontal(Control.LocationPointer.handMovementScript.
                        jointTypeValue)) {
                    x = Control.LocationPointer.handMovementScript.GetHorizontalRotation();
                    y = 0;
                } else {
                    x = 0;
                    y = Control.LocationPointer.handMovementScript.GetVerticalRotation();
                }
            } else {
                x = Control.LocationPointer.handMovementScript.filteredPosition.x;
                y = Control.LocationPointer.handMovementScript.filteredPosition.y;
            }

            cursor.transform.position = new Vector3(x * _gainMultiplier, y * _gainMultiplier,
                cursor.transform.position.z);

            // Stored for ScoringUpdate.
            currentPosition = cursor.transform.position;
        }

        private void SpawnVirusParticle() {
            Instantiate(VirusParticlePrefab, target.transform.position, VirusParticlePrefab.transform.rotation,
                transform);
        }

        private void SpawnFinalVirusParticle() {
            Instantiate(VirusParticleFinalPrefab, target.transform.position, VirusParticleFinalPrefab.transform.rotation,
                transform);
        }

        private void ScoringUpdate() {
            // Example: a cursor at (0.1, 0.15) and a target at (0, 0) are about 0.18 apart, which
            // is under 0.2 and earns 10 points.
            float diffx = currentPosition.x - targetPosition.x;
            float diffy = currentPosition.y - targetPosition.y;
            float distance = Mathf.Sqrt(diffx * diffx + diffy * diffy);

            bool hit = false;

            // Under 0.2 earns 10 points, a one-second spin and a particle, and under 0.25 earns 5
            // points and a half-second spin. Under 0.35 earns 1 point without the laser sound.
            if (distance < 0.2f) {
                AddScore(10);

                rotate_target_time = 1f;
                SpawnVirusParticle();
                hit = true;
            } else if (distance < 0.25f) {
                AddScore(5);

                rotate_target_time = 0.5f;
                hit = true;
            } else if (distance < 0.35f) {
                AddScore(1);

                current_score += 2;
            }

            if (hit) {
                // Play the laser_short sound through the script's AudioSource
                if (audio1 != null && laser_short != null) {
                    audio1.PlayOneShot(laser_short);
                }
            }

            // Grows by 6 on every sample, whatever the distance.
            max_score += 6;
        }

        private float _levelTimer;

        private void LevelTimerUpdate() {
            bool change = false;

            _levelTimer += Time.deltaTime;

            // Each 20 seconds raises the level by one until it reaches 5. After that the timer
            // keeps resetting with no effect.
            if (_levelTimer > LEVEL_TIME) {
                _levelTimer = 0.0f;

                if (_scenario_level < 5) {
                    _scenario_level += 1;
                    change = true;
                }
            }

            if (change) {
                ChangeLevel();
            }
        }

        /// <summary>
        /// Level n shows the first n-1 background viruses, so backVirus needs four entries. Other
        /// values leave them unchanged.
        /// </summary>
        private void ChangeLevel() {
            if (_scenario_level == 1) {
                backVirus[0].SetActive(false);
                backVirus[1].SetActive(false);
                backVirus[2].SetActive(false);
                backVirus[3].SetActive(false);
            } else if (_scenario_level == 2) {
                backVirus[0].SetActive(true);
                backVirus[1].SetActive(false);
                backVirus[2].SetActive(false);
                backVirus[3].SetActive(false);
            } else if (_scenario_level == 3) {
                backVirus[0].SetActive(true);
                backVirus[1].SetActive(true);
                backVirus[2].SetActive(false);
                backVirus[3].SetActive(false);
            } else if (_scenario_level == 4) {
                backVirus[0].SetActive(true);
                backVirus[1].SetActive(true);
                backVirus[2].SetActive(true);
                backVirus[3].SetActive(false);
            } else if (_scenario_level == 5) {
                backVirus[0].SetActive(true);
                backVirus[1].SetActive(true);
                backVirus[2].SetActive(true);
                backVirus[3].SetActive(true);
            }
        }

        /// <summary>
        /// Starting level, copied into _scenario_level in Start.
        /// </summary>
        private int _pattern_setting = 1;
        private int _scenario_level = 1;
        private float _scoringTimer;
        private float _currentSpeed;

        private int current_score = 0;
        private int max_score = 0;

        private bool _speedIsChanging = false;

        private bool game_finished = false;

        private bool keyboardMode = false;

        private float _nextTimeChange;
    }
}
