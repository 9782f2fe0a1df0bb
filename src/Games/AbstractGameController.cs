/*
 * Base for each game's controller. SetSettings creates the game UI as a child, stores the duration
 * and loader, and hands the UI this controller and the end-program callback; StartScenario then
 * clears the pause flag and time scale. Pausing sets Time.timeScale and switches the menu sounds
 * and this game's audio listener together. EndScenario sends the overlay's score and elapsed
 * seconds to the loader for saving unless offline mode is on, then moves to the next game.
 */
using Main;
using UnityEngine;
using Control;
using Control.Games;

namespace Games
{
    public abstract class AbstractGameController : MonoBehaviour
    {
        [SerializeField]
        protected GameObject _gameUIPrefab;
        
        [SerializeField]
        protected AudioListener _audioListener;

        [System.NonSerialized]
        public int score;
        [System.NonSerialized]
        public int setTime;
        [System.NonSerialized]
        public int level;
        [System.NonSerialized]
        public Difficulty difficulty;
        [System.NonSerialized]
        public int setting2;

        [System.NonSerialized]
        public ScenarioLoader scenarioLoader;
        [System.NonSerialized]
        public bool gamePaused;

        protected GameUI _gameUI;


        protected void SetupGameUI()
        {
            LocationPointer.scenarioLoader.SetGameReference(this);
        }

        /// <summary>
        /// A time scale of 0 stops frame-scaled updates and physics until PauseGame(false) sets it
        /// back to 1.
        /// </summary>
        public void PauseGame(bool pause){
            Time.timeScale = pause ? 0 : 1;
            gamePaused = pause;

            SetAudioListener(!pause);
        }

        public virtual void SetSettings(int duration, ScenarioLoader loader)
        {
            score = 0;
            // _gameUI is only assigned here, so ShowRom, AddScore and EndScenario depend on
            // SetSettings having run.
            _gameUI = Instantiate(_gameUIPrefab, transform).GetComponent<GameUI>();
            setTime = duration;
            scenarioLoader = loader;
            _gameUI.Setup(this, EndProgram);
        }

        public virtual void StartScenario()
        {
            gamePaused = false;
            Time.timeScale = 1;
        }

        public void EndScenario()
        {
            SetAudioListener(false);
            // The overlay keeps score and seconds as floats, so both are truncated to int before
            // saving.
            if (!DBManager.IsOfflineModeActive)
                LocationPointer.scenarioLoader.SaveScenarioResult((int)_gameUI.gameOverlay.score, level, (int)_gameUI.gameOverlay.seconds, setTime);

            // Time scale is reset before NextGame so a game ended while paused does not leave the
            // next one at 0.
            Time.timeScale = 1;
            LocationPointer.scenarioLoader.NextGame();
        }

        public void EndProgram(){
            scenarioLoader.EndProgram();
        }

        public void ShowRom () {
            // The pause state is captured first because PauseGame(true) overwrites gamePaused.
            bool tempPause = gamePaused;
            PauseGame(true);
            _gameUI.ShowROMSetter(tempPause);
        }

        public void AddScore (int score){
            this.score += score;
            _gameUI.UpdateScore(this.score);
        }

        public void SetAudioListener(bool enabled){
            if (enabled) {
                LocationPointer.menuController.EnableSounds();
            } else {
                LocationPointer.menuController.DisableSounds();
            }
            _audioListener.enabled = enabled;
        }
    }
}
