using Games;
using Control.Positioning;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Control.Games {
    /// <summary>
    /// Handles the main user interface during game play, including score updates and rom settings display.
    /// </summary>
    public class GameUI : MonoBehaviour {
        /// <summary>
        /// Prefab root for games
        /// </summary>
        public GameOverlay gameOverlay;

        /// <summary>
        /// ROM control script instance.
        /// </summary>
        public RangeOfMotionSetter romSetter;

        /// <summary>
        /// Flag that identifies if the game was paused before rom was shown and, as such, must remain paused.
        /// </summary>
        private bool _wasGamePaused;

        //Game main script instance.
        private AbstractGameController _gameController;

        /// <summary>
        /// Configures overlay after game was loaded including the ROM and audio-video parameters settings options.
        /// </summary>
        /// <param name="gameController">Game controller instance parameter.</param>
        /// <param name="terminateGame">Terminate game event.</param>
        public void Setup(AbstractGameController gameController, UnityAction terminateGame) {
            // The controller must be stored before StartScenario can be used, since StartScenario
            // calls it.
            _gameController = gameController;
            romSetter.SetupObject(terminateGame, StartScenario);
            // The game always starts paused; it stays paused until StartScenario runs, either
            // right away or when the ROM screen's forward button is pressed.
            _gameController.PauseGame(true);
            // Play is skipped straight to when ROM was already set in an earlier run and the
            // loader is not paused.
            if (LocationPointer.scenarioLoader.isROMSet && !LocationPointer.scenarioLoader.pause) {
                StartScenario();
            }
        }

    /// <summary>
    /// Restore visual rom controls values.
    /// </summary>
    /// <param name="result">Session Result - saved rom settings <see cref="SessionResult"/>.</param>
    private void SetupROMSetters(SessionResult result) {
        romSetter.RestoreLastROM(result);
        romSetter.gameObject.SetActive(true);
    }

    /// <summary>
    /// Prepares rom settings and starts gameplay.
    /// </summary>
    public void StartScenario() {
        // Setting the flag first makes the next Setup skip the ROM screen.
        LocationPointer.scenarioLoader.isROMSet = true;
        // HideROMSetter unpauses unless _wasGamePaused was set by ShowROMSetter.
        HideROMSetter();
        // Once play has started, both buttons only close the ROM screen instead of quitting or
        // restarting.
        romSetter.UpdateObject(HideROMSetter, HideROMSetter);
        _gameController.StartScenario();
        gameOverlay.StartGame(_gameController);
    }

    /// <summary>
    /// Updates displayed score with visual feedback.
    /// </summary>
    /// <param name="score">Score value.</param>
    public void UpdateScore(int score) {
        gameOverlay.UpdateScore(score);
    }

    /// <summary>
    /// Shows rom settings UI.
    /// </summary>
    public void ShowROMSetter(bool wasGamePaused) {
        // Remembered so HideROMSetter leaves an already paused game paused.
        _wasGamePaused = wasGamePaused;
        StartCoroutine(gameOverlay.HideRomSettings());
        romSetter.gameObject.SetActive(true);
        _gameController.PauseGame(true);
    }

        /// <summary>
        /// Hides rom settings UI.
        /// </summary>
        public void HideROMSetter() {
            // This null check does not cover the PauseGame call below, which still needs a
            // controller.
            if (_gameController != null)
                _gameController.SetAudioListener(true);
            // Resumes only when the game was running before the ROM screen opened.
            if (!_wasGamePaused)
                _gameController.PauseGame(false);
            romSetter.gameObject.SetActive(false);
        }
    }
}
