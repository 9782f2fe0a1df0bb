/*
 * In-game HUD. While the game is started and not paused, it counts elapsed seconds, shows the time
 * left against the controller's setTime, and displays the score. Reaching the set time or pressing
 * exit pauses the game and opens the end window with the final time and score. Five real-time
 * seconds later it ends the scenario through the controller, unless QuickExit has already done so.
 * It also toggles the pause screen and slides the center and ROM buttons in and out. StartGame
 * must run first, because timing, exit and pause all use the controller it stores.
 */
using System.Collections;
using Control;
using Control.Games;
using Main.Reporting;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Games
{
    public class GameOverlay : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _timeTMP;
        [SerializeField]
        private TextMeshProUGUI _scoreTMP;

        [SerializeField]
        private GameObject _pauseScreenBlocker;
        [SerializeField]
        private GameObject _gameOverScreenBlocker;
        [SerializeField]
        private TextMeshProUGUI _endWindowTimeTMP;
        [SerializeField]
        private TextMeshProUGUI _endWindowScoreTMP;
        [SerializeField]
        private GameObject _settingsButton;
        [SerializeField]
        private GameObject _centerButton;
        [SerializeField]
        private GameObject _romButton;
        
        [SerializeField]
        private Button _endProgramButton;
        [SerializeField]
        private TextMeshProUGUI _exitButtonText;
        [SerializeField]
        private LocalizedString exitButtonTextLocalized;
        [SerializeField]
        private LocalizedString continueButtonTextLocalized;

        [SerializeField]
        private GameObject _RomButtonsHolder;
        
        private AbstractGameController _gameController;

        /// <summary>
        /// _seconds builds up from scaled frame time. It only advances while started and not
        /// paused.
        /// </summary>
        private float   _seconds;
        private float   _score;
        private bool    _gameStarted = false;
        private bool    _gamePaused = false;
        /// <summary>
        /// Set by QuickExit as a second guard, next to stopping coroutines, so the delayed exit
        /// cannot end the scenario again.
        /// </summary>
        private bool    _quickExit = false;
        /// <summary>
        /// Records whether the center and ROM buttons are out, so ROMSettings knows which direction
        /// to toggle.
        /// </summary>
        private bool    _settingOpen = false;
        /// <summary>
        /// _cb and _rm hold the spawned center and ROM button instances from ShowRomSettings until
        /// HideRomSettings destroys them.
        /// </summary>
        private GameObject _cb;
        private GameObject _rm;
        public float seconds { get { return _seconds; } }
        public float score { get { return _score; } }

        private void Start()
        {
            _seconds = 0;
            _timeTMP.text = EllevikMathf.TimeToString(_seconds);
            UpdateScore(0);
        }

        private void Update()
        {
            if (_gameStarted == true && _gamePaused == false)
                UpdateTime();
        }

        public void StartGame(AbstractGameController gameController)
        {
            _gameController = gameController;
            _gameStarted = true;
            _gamePaused = false;
        }

        public void ExitGameClick()
        {
            Time.timeScale = 0;
            // Setting _gamePaused also stops Update from calling UpdateTime. So when the set time
            // is reached, this method runs only once.
            _gamePaused = true;
            _gameController.PauseGame(_gamePaused);

            _gameOverScreenBlocker.SetActive(true);
            _endWindowTimeTMP.text = EllevikMathf.TimeToString(_seconds);
            _endWindowScoreTMP.text = ((int)_score).ToString();
            
            if (LocationPointer.scenarioLoader != null && LocationPointer.scenarioLoader.isInTherapyProgram)
            {
                if (_endProgramButton != null)
                {
                    _endProgramButton.gameObject.SetActive(true);
                    _endProgramButton.onClick.RemoveAllListeners();
                    _endProgramButton.onClick.AddListener(EndProgramClick);
                }
            } else
            {
                if (_endProgramButton != null)
                    _endProgramButton.gameObject.SetActive(false);
            }
            
            if (_exitButtonText != null && LocationPointer.scenarioLoader != null)
            {
                // While the loader still has games defined, the exit button is labelled continue;
                // otherwise it is labelled exit.
                if (LocationPointer.scenarioLoader.IsGameDefined() && LocationPointer.scenarioLoader.GetGamesCount() > 0)
                {
                    _exitButtonText.text = continueButtonTextLocalized.GetLocalizedString();
                } else
                {
                    _exitButtonText.text = exitButtonTextLocalized.GetLocalizedString();
                }
            }
            
            StartCoroutine(ExitGameAfterDelay());
        }

        private IEnumerator ExitGameAfterDelay()
        {
            // A real-time wait is needed because time scale is 0 at this point, and a scaled
            // WaitForSeconds would never finish.
            yield return new WaitForSecondsRealtime(5f); // this detects the pure game endings, only because the other endings are through game manager
            if (_quickExit == false)
                TrueExit();
        }

        public void QuickExit()
        {
            _quickExit = true;
            // Stopping coroutines cancels the pending delayed exit, so EndScenario is reached only
            // from here.
            StopAllCoroutines();
            TrueExit();
        }

        private void TrueExit()
        {
            _gameController.EndScenario();
        }
        
        public void EndProgramClick()
        {
            if (LocationPointer.scenarioLoader != null)
            {
                LocationPointer.scenarioLoader.EndProgram();
            }
        }

        public void UpdateScore(float newScore)
        {
            _score = newScore;
            _scoreTMP.text = ((int)newScore).ToString();
        }

        public void PauseGameClick()
        {
            _gamePaused = !_gamePaused;
            _pauseScreenBlocker.SetActive(_gamePaused);
            _gameController.PauseGame(_gamePaused);
            Time.timeScale = _gamePaused ? 0 : 1;
        }

        private void UpdateTime()
        {
            _seconds += Time.deltaTime;
            // The label counts down: with setTime 60 and 12.4 seconds elapsed, it formats 47.6
            // seconds.
            _timeTMP.text = EllevikMathf.TimeToString(_gameController.setTime - _seconds);

            // The cast truncates, so with setTime 60 the end fires once _seconds reaches 60.0, not
            // at 59.x.
            if ((int)_seconds >= _gameController.setTime)
            {
                ExitGameClick();
            }
        }
        
    
        public void ROMGameClick()
        {
            StartCoroutine(ROMSettings());
        }
        /// <summary>
        /// Each direction runs a half-second tween that ignores time scale, so it also works while
        /// paused. The settings button is disabled until the tween ends, so a second click cannot
        /// start another toggle mid-animation.
        /// </summary>
        public IEnumerator ROMSettings()
        {
            if (_settingOpen)
                yield return StartCoroutine(HideRomSettings());
            else
                yield return StartCoroutine(ShowRomSettings());
        }
        public IEnumerator HideRomSettings()
        {
            _settingOpen = false;
            // Both buttons slide back to the same point. They are destroyed only after the 0.5 s
            // real-time wait, so the tween finishes first.
            _rm.transform.LeanMoveLocal(new Vector2(912, -492), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
            _cb.transform.LeanMoveLocal(new Vector2(912, -492), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
            _settingsButton.GetComponent<Button>().interactable = false;
            yield return new WaitForSecondsRealtime(0.5f);
            Destroy(_rm);
            Destroy(_cb);
            _settingsButton.GetComponent<Button>().interactable = true;
        }
        public IEnumerator ShowRomSettings()
        {
            _settingOpen = true;

            _cb = Instantiate(_centerButton, _RomButtonsHolder.transform);
            _rm = Instantiate(_romButton, _RomButtonsHolder.transform);
            // After both calls, _cb is the first child and _rm the second, so both sit before the
            // holder's other children.
            _rm.transform.SetAsFirstSibling();
            _cb.transform.SetAsFirstSibling();


            _rm.transform.LeanMoveLocal(new Vector2(805, -452), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
            _cb.transform.LeanMoveLocal(new Vector2(872, -385), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
            _settingsButton.GetComponent<Button>().interactable = false;
            yield return new WaitForSecondsRealtime(0.5f);

            _settingsButton.GetComponent<Button>().interactable = true;
        }
    }
}
