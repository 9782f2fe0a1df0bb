/*
 * Runs therapy sessions as a queue of games: SetGame queues one game, and SetGames(TherapyProgram)
 * queues a cloned program, shuffled when it is marked random; both send the movement settings to
 * dataToMatlab before loading the first game. NextGame pops the head of the queue, unloads the
 * previous game scene, updates the joint in JointMode and loads the next scene additively; an
 * empty queue ends the program. A HandMovementScript is kept available, reusing the registered one
 * or instantiating the prefab, and session results are built from the current game, the movement
 * settings and that script's ROM values. EndProgram unloads the scene, destroys the movement
 * object and returns to menuLoadedOnExit.
 */
using Control.ROM;
using Games;
using Main;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Control
{
    public class ScenarioLoader : MonoBehaviour
    {
        /// <summary>
        /// Menu that ClearData opens when a program finishes.
        /// </summary>
        [NonSerialized] public MenusList menuLoadedOnExit = MenusList.TherapyPrograms;

        [NonSerialized] public AbstractGameController gameControler;
        [SerializeField] GameObject _movementObjectPrefab;

        /// <summary>
        /// Reset to false whenever a new game list is set.
        /// </summary>
        [NonSerialized] public bool isROMSet;
        [NonSerialized] public bool isInTherapyProgram;
        /// <summary>
        /// Pause flag copied from a therapy program; starts true.
        /// </summary>
        [NonSerialized] public bool pause = true;

        private MovementSettings _movementSettings;
        private HandMovementScript _handMovement;

        /// <summary>
        /// Games still to play; NextGame moves the head into _currentGame, so this holds only the
        /// remaining ones.
        /// </summary>
        private List<GameElement> _games;
        private GameElement _currentGame;
        /// <summary>
        /// True until the first NextGame of a list, so no scene is unloaded before one has loaded.
        /// </summary>
        private bool _isFirstGame;

        private GameObject _handMovementObject;

        private void Awake()
        {
            // Registers itself in LocationPointer so other components can reach it.
            LocationPointer.scenarioLoader = this;
        }

        private void Start()
        {
            // Makes sure a movement object exists from the start, before any game is chosen.
            SetMovementObject();
        }

        public int GetGamesCount()
        {
            // Games left in the queue, 0 when no list is set.
            return _games == null ? 0 : _games.Count;
        }

        /// <summary>
        /// Plays one game outside a therapy program, using the device mode, arm and joint already
        /// in dataToMatlab and both movement directions.
        /// </summary>
        public void SetGame(GameElement game)
        {
            isInTherapyProgram = false;
            DataToMatlab currentDataToMatlab = LocationPointer.dataToMatlab;
            MovementSettings movementSettings = new(currentDataToMatlab.deviceMode, currentDataToMatlab.selectedArm, MovementDirection.BothDirections, currentDataToMatlab.jointOfInterest);
            List<GameElement> games = new() { game };
            SetGames(games, movementSettings);
        }

        public void SetGames(TherapyProgram therapyProgram)
        {
            isInTherapyProgram = true;
            // Works on a clone: shuffling replaces the clone's list, and pause and settings come
            // from the clone.
            TherapyProgram program = therapyProgram.Clone();
            if (program.random)
            {
                program.scenarios = RandomiseGames(program.scenarios);
            }
            pause = program.pause;
            SetGames(program.scenarios, program.settings);
        }

        /// <summary>
        /// Resets queue and settings, destroys the movement object, then shows the menu camera and
        /// opens menuLoadedOnExit.
        /// </summary>
        private void ClearData()
        {
            _games = null;
            _movementSettings = null;
            _isFirstGame = false;
            _currentGame = null;
            isInTherapyProgram = false;
            DestroyMovementObject();

            LocationPointer.menuController.EnableCamera(true);
            LocationPointer.menuController.ButtonNextMenu(menuLoadedOnExit);
        }

        #region Used for testing purposes
        private void StartDemoProgram()
        {
            Debug.Log("StartDemoProgram is only used for testing");
            SelectedArm selectedArm = LocationPointer.dataToMatlab.selectedArm;
            MovementSettings movementSettings = new(DeviceMode.VerticalBimanual, selectedArm, MovementDirection.BothDirections, JointType.WristUlnarRadialDeviation);
            GameElement match3 = new(TherapyScenarios.Match3, 30, Difficulty.Easy, JointType.WristPronationSupination, 0);
            GameElement blockBreakerHard = new(TherapyScenarios.BlockBreaker, 60, Difficulty.Medium, JointType.WristPronationSupination, 0);

            List<GameElement> games = new() { match3, blockBreakerHard };
            SetGames(games, movementSettings);
        }
        #endregion

        /// <summary>
        /// Sets up movement for an assessment without queueing games or loading a scene.
        /// </summary>
        public void SetAssessment()
        {
            DataToMatlab currentDataToMatlab = LocationPointer.dataToMatlab;
            MovementSettings movementSettings = new(currentDataToMatlab.deviceMode, currentDataToMatlab.selectedArm, MovementDirection.BothDirections, currentDataToMatlab.jointOfInterest);

            _movementSettings = movementSettings;
            LocationPointer.dataToMatlab.SetMovement(_movementSettings);

            SetMovementObject();
        }

        public void SaveScenarioResult(int score, int level, int elapsedTime, int setTime)
        {
            SessionResult sessionResult = PrepareSessionResult(score, level, elapsedTime, setTime);
            LocationPointer.connectionTimeoutHandler.CreateTherapySession(sessionResult, LocationPointer.menuController.transform);
        }

        /// <summary>
        /// Needs a current game, movement settings and _handMovement. secondSetting is -1 when the
        /// scenario has no second setting; ROM is maxHalfAngle (radians) in JointMode, else the
        /// selected ROM square, used for both axes. The timestamp is local time.
        /// </summary>
        private SessionResult PrepareSessionResult(int score, int level, int elapsedTime, int setTime)
        {
            string patientID = LocationPointer.currentPatient.id;
            string clinicianID = DBManager.clinicianID;
            string sessionDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            int scenario = (int)_currentGame.scenario;
            int difficulty = (int)_currentGame.difficulty;
            int deviceMode = (int)_movementSettings.deviceModeValue;
            int jointType = (int)_movementSettings.jointTypeValue;
            int selectedArm = (int)_movementSettings.selectedArmValue;

            int secondSetting = ScenarioInformation.GetCorrectSecondSetting(_currentGame.scenario) == SecondSettingType.None
                ? -1
                : _currentGame.secondSetting;

            float forceTreshold = _handMovement.forceTreshold;

            float romX;
            float romY;
            if (_movementSettings.deviceModeValue == DeviceMode.JointMode)
            {
                romX = romY = _handMovement.maxHalfAngle;
            }
            else
            {
                romX = romY = _handMovement.selectedRomSquare;
            }

            return new SessionResult(
                patientID,
                DBManager.institutionID,
                clinicianID,
                sessionDate,
                scenario,
                difficulty,
                level,
                elapsedTime,
                setTime,
                score,
                deviceMode,
                jointType,
                selectedArm,
                forceTreshold,
                romX,
                romY,
                secondSetting
            );
        }

        /// <summary>
        /// Builds a new list from originalList at the indices returned by
        /// NonRepeatingRandomGenerator(Count, Count); the input list itself is not changed.
        /// </summary>
        private List<GameElement> RandomiseGames(List<GameElement> originalList)
        {
            int[] randomIndex = EllevikMathf.NonRepeatingRandomGenerator(originalList.Count, originalList.Count);
            List<GameElement> newList = new();

            for (int i = 0; i < randomIndex.Length; i++)
            {
                newList.Add(originalList[randomIndex[i]]);
            }
            return newList;
        }

        /// <summary>
        /// Common start for every game list: stores queue and settings, sends settings to
        /// dataToMatlab, clears isROMSet, makes sure the movement object exists, then hides the
        /// menu camera and loads the first game.
        /// </summary>
        private void SetGames(List<GameElement> games, MovementSettings movementSettings)
        {
            _isFirstGame = true;
            _games = games;
            _movementSettings = movementSettings;
            LocationPointer.dataToMatlab.SetMovement(_movementSettings);
            isROMSet = false;
            SetMovementObject();
            StartProgram();
        }

        /// <summary>
        /// Prefers the registered HandMovementScript; otherwise keeps an existing object or
        /// instantiates the prefab as a child of this object, whose Awake registers the new
        /// instance.
        /// </summary>
        private void SetMovementObject()
        {
            if (LocationPointer.handMovementScript != null)
            {
                _handMovementObject = LocationPointer.handMovementScript.gameObject;
                _handMovement = LocationPointer.handMovementScript;
                return;
            }

            // A destroyed object compares equal to null in Unity, so after DestroyMovementObject a
            // new one is created here.
            if (_handMovementObject != null)
                return;

            _handMovementObject = Instantiate(_movementObjectPrefab, transform);
            _handMovement = _handMovementObject.GetComponent<HandMovementScript>();
        }

        private void StartProgram()
        {
            LocationPointer.menuController.EnableCamera(false);
            NextGame();
        }

        public bool IsGameDefined()
        {
            return _currentGame != null;
        }

        public TherapyScenarios GetCurrentGame()
        {
            return _currentGame.scenario;
        }

        public void NextGame()
        {
            // An empty or unset queue ends the program; this is also the path after the last game
            // when NextGame is called again.
            if (_games == null || _games.Count <= 0)
            {
                EndProgram();
                return;
            }

            if (!_isFirstGame)
            {
                // The finished game's scene is unloaded before _currentGame moves on.
                SceneManager.UnloadSceneAsync(ScenarioInformation.GetSceneName(_currentGame.scenario));
            }

            _isFirstGame = false;
            _currentGame = _games[0];
            _games.RemoveAt(0);

            // In JointMode each game may use a different joint, so it is sent to the device, kept for
            // the session result, and HandMovementScript is refreshed before the scene loads.
            if (_movementSettings.deviceModeValue == DeviceMode.JointMode)
            {
                LocationPointer.dataToMatlab.jointOfInterest = _currentGame.jointType;
                _movementSettings.jointTypeValue = _currentGame.jointType;
                if (_handMovement != null)
                {
                    _handMovement.UpdateValues();
                }
            }

            StartCoroutine(LoadScene(ScenarioInformation.GetSceneName(_currentGame.scenario)));
        }

        private IEnumerator LoadScene(string sceneName)
        {
            // Loading additively keeps the menu scene loaded; the coroutine waits frame by frame,
            // then makes the new scene active.
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            while (!asyncLoad.isDone)
            {
                yield return null;
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        }

        /// <summary>
        /// Receives the loaded game's controller and hands it the current game's duration and this
        /// loader.
        /// </summary>
        public void SetGameReference(AbstractGameController gameControler)
        {
            this.gameControler = gameControler;
            this.gameControler.SetSettings(_currentGame.duration, this);
        }

        /// <summary>
        /// Does nothing without a current game. Unloads the game scene, restores Time.timeScale to
        /// 1 and clears data, switching the controller's audio listener off before and on after.
        /// </summary>
        public void EndProgram()
        {
            if (_currentGame == null)
                return;
            gameControler.SetAudioListener(false);
            SceneManager.UnloadSceneAsync(ScenarioInformation.GetSceneName(_currentGame.scenario));
            Time.timeScale = 1;
            ClearData();
            LocationPointer.menuController.EnableCamera(true);
            gameControler.SetAudioListener(true);
        }

        public Difficulty GetCurrentDifficulty()
        {
            return _currentGame.difficulty;
        }

        public int GetCurrentSetting2()
        {
            return _currentGame.secondSetting;
        }

        /// <summary>
        /// Drops the script reference first; logs and stops if the object is already null.
        /// </summary>
        private void DestroyMovementObject()
        {
            _handMovement = null;
            if (_handMovementObject == null)
            {
                Debug.LogError("movementObject was null.");
                return;
            }
            // HandMovementScript.OnDestroy then clears the shared registration, so the next
            // SetMovementObject creates a fresh instance.
            Destroy(_handMovementObject);
        }

        public MovementSettings GetMovementSettings()
        {
            return _movementSettings;
        }
    }
}
