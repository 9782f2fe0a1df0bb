using System;
using System.Collections;
using System.Collections.Generic;
using Control;
using UnityEngine;

namespace Games.Tilt_Table
{
    /// <summary>
    /// Tilts the current table from the keyboard or hand position, pushes the ball with a force
    /// taken from the tilt, and keeps the ball within the table bounds. It works through the tables
    /// picked for the difficulty in a shuffled order.
    /// </summary>
    public class TiltController : AbstractGameController
    {
        [SerializeField] private float _gain = 1.0f;
        [SerializeField] private GameObject[] tables;

        [SerializeField] private GameObject ball;
        [SerializeField] private GameObject outerShell;

        [SerializeField]
        private GameObject _tableThings;
        
        [SerializeField] private AudioClip loseSound;

        [SerializeField] private AudioClip winSound;

        private List<GameObject> _tablesList = new List<GameObject>();
        private GameObject _instaTable;
        private GameObject _instaBall;
        private bool _isRunning;
        private bool _keyboardMode;
        private GameObject _currentLevel;
        /// <summary>
        /// This is the tilt limit in degrees on both x and z. Force and ball travel below are
        /// scaled against it.
        /// </summary>
        private float _maxRotation = 8.0f;
        private float _maxForce = 0.00001f;
        private float _maxBallPosition = 9.6f;

        /// <summary>
        /// This is the world-space spawn. SpawnTable restores it for every table, so a checkpoint
        /// from an earlier level does not carry over.
        /// </summary>
        private Vector3 _startingSpawnPoint = new Vector3(-9.3f, 1.6f, -9.3f);
        private Vector3 _spawnPoint;

        /// <summary>
        /// Called once the game is loaded.
        /// Initializes various stuff.
        /// </summary>
        private void Awake()
        {
            // A static reference lets Ball and Checkpoint reach this controller.
            TiltTableLocationPointer.controller = this;
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            PrepareLevelLists();

            // SetCurrentLevel takes the first list entry, so the list must be filled first.
            SetCurrentLevel();
        }

        /// <summary>
        /// Called once all objects are loaded.
        /// Initializes the game.
        /// </summary>
        private void Start()
        {
            SetupGameUI();
            Instantiate(outerShell, _tableThings.transform);
            SpawnTable();

            _instaBall = Instantiate(ball, _spawnPoint, Quaternion.identity, _tableThings.transform);
            _isRunning = true;
        }

        /// <summary>
        /// Called before rendering each frame.
        /// Calculates positions.
        /// </summary>
        private void Update()
        {
            if (!_isRunning) return;

            // A coroutine is started every frame. It turns gravity off until the end of that
            // frame.
            StartCoroutine(ResetGravity());
            Vector3 rotation;
            if (_keyboardMode)
            {
                // The new tilt is the current tilt minus the axis input times _gain, per frame, so
                // holding a key keeps tilting until the clamp. eulerAngles reports 0 to 360, so a
                // tilt of -2 reads as 358.
                var xRotation = _instaTable.transform.rotation.eulerAngles.x;
                var zRotation = _instaTable.transform.rotation.eulerAngles.z;
                rotation = new Vector3(
                    Trigonometry.GetSignedValueDeg(xRotation - InputHelper.GetAxis("Horizontal") * _gain), 0,
                    Trigonometry.GetSignedValueDeg(zRotation - InputHelper.GetAxis("Vertical") * _gain));
            }
            else
            {
                // Hand mode maps the position directly: a filtered x of 1.0 gives -5 degrees.
                // Values beyond ±1.6 reach the 8 degree clamp.
                rotation = new Vector3(-LocationPointer.handMovementScript.filteredPosition.x * 5, 0,
                    -LocationPointer.handMovementScript.filteredPosition.y * 5);
            }
            
            if (rotation.x > _maxRotation)
            {
                rotation.x = _maxRotation;
            }
            else if (rotation.x < -_maxRotation)
            {
                rotation.x = -_maxRotation;
            }

            if (rotation.z > _maxRotation)
            {
                rotation.z = _maxRotation;
            }
            else if (rotation.z < -_maxRotation)
            {
                rotation.z = -_maxRotation;
            }

            // The table never turns about y.
            _instaTable.transform.rotation = Quaternion.Euler(rotation.x, 0, rotation.z);
            
            // This runs after the new rotation is applied, so the clamp uses this frame's tilt.
            FixBallPosition();
        }
        
        /// <summary>
        /// Called before updating physics.
        /// Adds gravitational force to the ball.
        /// </summary>
        private void FixedUpdate()
        {
            _instaBall.GetComponent<Rigidbody>().AddForce(GetGravitationalForce(_instaTable.transform.rotation));
        }

        /// <summary>
        /// Calculates gravitational force from the angle of the table.
        /// </summary>
        /// <returns>New gravity.</returns>
        private Vector3 GetGravitationalForce(Quaternion rotation)
        {
            // Tilts of ±_maxRotation degrees give forces of ±_maxForce. The axes swap: the table's
            // z tilt drives world x force and its x tilt drives z force. The z angle is negated.
            var gravityZ =
                EllevikMathf.TranslateRange(-Trigonometry.GetSignedValueDeg(rotation.eulerAngles.z), -_maxRotation, _maxRotation,
                    -_maxForce, _maxForce);
            var gravityX = EllevikMathf.TranslateRange(Trigonometry.GetSignedValueDeg(rotation.eulerAngles.x), -_maxRotation,
                _maxRotation, -_maxForce, _maxForce);
            return new Vector3(gravityZ, 0, gravityX);
        }

        /// <summary>
        /// Keeps the ball on the rotating table in place while also permitting
        /// the ball to balance on its center of mass point.
        /// Description: This method locks the ball in a particular position in
        /// the table's frame-of-reference, and that position is forced to
        /// remain near the center of the rotated table.
        /// </summary>
        private void FixBallPosition()
        {
            // Only the table's rotation is used, so the ball is clamped about the world origin in
            // the tilted frame.
            var tableTransform = Matrix4x4.Rotate(_instaTable.transform.rotation);
            var ballMatrix = tableTransform.inverse * _instaBall.transform.localToWorldMatrix;
            var ballPos = ballMatrix.GetPosition();

            if (ballPos.x > _maxBallPosition)
            {
                ballPos.x = _maxBallPosition;
            }
            else if (ballPos.x < -_maxBallPosition)
            {
                ballPos.x = -_maxBallPosition;
            }

            // The ball is held at height 1.6 in the table frame, the same y as the start spawn,
            // unless it is over a hole.
            if (!_instaBall.GetComponent<Ball>().touchedHole)
            {
                ballPos.y = 1.6f;
            }

            if (ballPos.z > _maxBallPosition)
            {
                ballPos.z = _maxBallPosition;
            }
            else if (ballPos.z < -_maxBallPosition)
            {
                ballPos.z = -_maxBallPosition;
            }

            // The clamped values are written back into the translation column before returning to
            // world space.
            ballMatrix.m03 = ballPos.x;
            ballMatrix.m13 = ballPos.y;
            ballMatrix.m23 = ballPos.z;

            var worldMatrix = tableTransform * ballMatrix;
            // Only the position is applied; the ball's rotation is left alone.
            _instaBall.transform.position = worldMatrix.GetPosition();
        }

        /// <summary>
        /// Resets the gravity mid update.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator ResetGravity()
        {
            _instaBall.transform.GetComponent<Rigidbody>().useGravity = false;
            yield return new WaitForEndOfFrame();
            _instaBall.transform.GetComponent<Rigidbody>().useGravity = true;
        }

        /// <summary>
        /// Moves the game to another level.
        /// </summary>
        public void NextLevel()
        {
            // Plays the win clip and swaps in a new table and ball.
            var audioSource = GetComponent<AudioSource>();
            audioSource.clip = winSound;
            audioSource.Play();

            Destroy(_instaBall);
            Destroy(_instaTable);

            // Once every table in the group has been played, a new shuffled round begins.
            if (_tablesList.Count <= 0)
            {
                PrepareLevelLists();
            }

            SetCurrentLevel();
            SpawnTable();

            _instaBall = Instantiate(ball, _spawnPoint, Quaternion.identity, _tableThings.transform);
        }

        /// <summary>
        /// Prepares the list of available tables
        /// </summary>
        private void PrepareLevelLists()
        {
            // get correct sub-group for the table entities based on the selected difficulty
            GameObject[] currentTablesGroup;
            
            switch(difficulty)
            {
                case Difficulty.Easy:
                    // Easy uses tables 0 to 2, Hard uses tables 3 to 5, and Medium uses all of
                    // them, so tables needs at least six entries.
                    currentTablesGroup = new[] { tables[0], tables[1], tables[2] };
                    break;
                
                case Difficulty.Medium:
                    currentTablesGroup = tables;
                    break;
                
                case Difficulty.Hard:
                    currentTablesGroup = new[] { tables[3], tables[4], tables[5] };
                    break;
        
                default:
                    Debug.LogError($"Difficulty {difficulty} is not defined.");
                    currentTablesGroup = new[] { tables[3], tables[4], tables[5] };
                    break;
            }
            
            // random holds indices into currentTablesGroup, and the tables are queued in that
            // order.
            var random = EllevikMathf.NonRepeatingRandomGenerator(currentTablesGroup.Length,
                currentTablesGroup.Length);

            _tablesList = new List<GameObject>();

            for (var i = 0; i < random.Length; i++)
            {
                _tablesList.Add(currentTablesGroup[random[i]]);
            }
        }

        /// <summary>
        /// Sets a level to be spawned on the next spawt instance & removes the level from the tables list.
        /// </summary>
        private void SetCurrentLevel()
        {
            // Takes the next table and removes it from the queue. The queue must not be empty.
            _currentLevel = _tablesList[0];
            _tablesList.RemoveAt(0);
        }

        /// <summary>
        /// Moves the ball back to the starting position.
        /// </summary>
        public void Reset()
        {
            // Plays the lose clip and replaces the ball at the current spawn point, which may be a
            // checkpoint. The table and its tilt are kept.
            var audioSource = GetComponent<AudioSource>();
            audioSource.clip = loseSound;
            audioSource.Play();

            Destroy(_instaBall);

            _instaBall = Instantiate(ball, _spawnPoint, Quaternion.identity, _tableThings.transform);
        }

        /// <summary>
        /// Disables the already fallen ball from making a sound again.
        /// </summary>
        public void DisableBallCollision()
        {
            // Has the same effect as Ball's Dead trigger, but without a respawn.
            _instaBall.GetComponent<Ball>().hasFallen = true;
            _instaBall.GetComponent<SphereCollider>().enabled = false;
        }

        private void SpawnTable()
        {
            _instaTable = Instantiate(_currentLevel, _tableThings.transform);
            _spawnPoint = _startingSpawnPoint;
        }

        public void UpdateSpawnPosition(Vector3 newSpawnPosition)
        {
            _spawnPoint = newSpawnPosition;
        }
    }
}
