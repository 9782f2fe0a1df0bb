/*
 * Runs a Simon Says memory game on a UI canvas, in which each round adds one random button to a
 * growing sequence, plays it back, and lets the player repeat it. Awake picks the flash duration
 * from the difficulty and a layout mode from the device settings, and Start instantiates the
 * matching button group and start button. StartGame or StartNextRound play the sequence, and
 * AddToPlayerMemory checks each press against it. A full match scores and leads through
 * ReturnToCenter back to a blinking pointer. A mismatch records the reached sequence in a side
 * panel and clears it through RestartGame.
 */
using System.Collections;
using System.Collections.Generic;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Games.SimonSays
{
    public class SimonSaysController : AbstractGameController
    {
        /// <summary>
        /// Layout mode, where 1 uses the circle prefabs, 2 the horizontal ones and 3 the vertical
        /// ones; Awake overwrites the serialized value.
        /// </summary>
        [SerializeField] private int galterioMode = 2;

        [SerializeField] public bool galterioForce = false;

        // Object references
        [SerializeField] private Image cursor;
        [SerializeField] private Canvas canvas;
        [SerializeField] private GameObject buttonsCircle;
        [SerializeField] private GameObject startButtonCircle;
        [SerializeField] private GameObject buttonsHorizontal;
        [SerializeField] private GameObject startButtonHorizontal;
        [SerializeField] private GameObject buttonsVertical;
        [SerializeField] private GameObject startButtonVertical;

        // Visual references
        [SerializeField] private Sprite tickSprite,
            crossSprite,
            circleSprite,
            pointerSprite,
            watchSprite;

        // Audio references
        [SerializeField] private AudioSource correctAudio;
        [SerializeField] private AudioSource incorrectAudio;

        [SerializeField] private GameObject memoryDisplay;
        [SerializeField] private GameObject memoryDisplayH;
        [SerializeField] private GameObject scoreText;
        [SerializeField] private GameObject scorePrefab;
        [SerializeField] private GameObject scorePrefabH;
        [SerializeField] private GameObject sequenceColor;
        [SerializeField] private Cursor _cursorScript;

        // Coroutine flags and timing
        [System.NonSerialized] public bool flashing = false;
        [System.NonSerialized] public bool betweenSequences = false;

        /// <summary>
        /// _memory is the sequence to repeat and _playerMemory holds the presses made this round;
        /// both hold button indices 0 to 3.
        /// </summary>
        private readonly List<int> _memory = new();
        private readonly List<int> _playerMemory = new();
        /// <summary>
        /// One pair per button: index 0 is the idle color, which the memory panel also uses, and
        /// index 1 is the lit color used while flashing.
        /// </summary>
        private readonly List<List<Color32>> _buttonColors = new();

        /// <summary>
        /// Index last added to the sequence; -1 lets any index be drawn first. It is not reset when
        /// the sequence is cleared.
        /// </summary>
        private int _lastColorId = -1;

        // Game logic variables
        private float _timeDelay = 1f;

        // Game UI variables
        private float _alpha = 1f;

        // Game object variables
        private List<Transform> _buttons;
        private TextMeshProUGUI _counter;
        private GameObject _buttonGroup;
        private GameObject _startButton;
        private GameObject _memoryDisplayInstance;
        /// <summary>
        /// Direction of the pointer fade in Update, where true raises alpha and false lowers it.
        /// </summary>
        private bool _blinking;

        public bool gamePaused { get; private set; }

        private void Awake()
        {
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            // _timeDelay is how long each button stays lit during playback: Easy 3 s, Medium 1.5
            // s, Hard 0.5 s, and any other value keeps 1 s.
            switch (difficulty)
            {
                case Difficulty.Easy:
                    _timeDelay = 3;
                    break;
                case Difficulty.Medium:
                    _timeDelay = 1.5f;
                    break;
                case Difficulty.Hard:
                    _timeDelay = 0.5f;
                    break;
            }

            // Joint mode picks the horizontal layout (2) or the vertical layout (3) from the joint
            // of interest; every other device mode uses the circle layout (1).
            if (LocationPointer.dataToMatlab.deviceMode == DeviceMode.JointMode)
                galterioMode = Trigonometry.IsJointHorizontal(LocationPointer.dataToMatlab.jointOfInterest) ? 2 : 3;
            else
                galterioMode = 1;
        }

        private void Start()
        {
            SetupGameUI();
            flashing = false;
            _buttons = new List<Transform>();
            // Set the UI game elements depending on the current GalteRioMode
            switch (galterioMode)
            {
                case 1:
                    _buttonGroup = Instantiate(buttonsCircle, canvas.transform);
                    _startButton = Instantiate(startButtonCircle, canvas.transform);
                    break;
                case 2:
                    _buttonGroup = Instantiate(buttonsHorizontal, canvas.transform);
                    _startButton = Instantiate(startButtonHorizontal, canvas.transform);
                    break;
                case 3:
                    _buttonGroup = Instantiate(buttonsVertical, canvas.transform);
                    _startButton = Instantiate(startButtonVertical, canvas.transform);
                    break;
                default:
                    _buttonGroup = Instantiate(buttonsCircle, canvas.transform);
                    _startButton = Instantiate(startButtonCircle, canvas.transform);
                    break;
            }

            // The start button's first child holds the round counter text.
            _counter = _startButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // Making the cursor image the last sibling draws it above the freshly instantiated
            // buttons.
            cursor.transform.SetAsLastSibling();

            // The group's first four children are the game buttons, in the same order as the color
            // pairs and sequence indices; their colliders stay off until a playback ends.
            for (var i = 0; i < 4; i++)
            {
                _buttons.Add(_buttonGroup.transform.GetChild(i));
                _buttonGroup.transform.GetChild(i).GetComponent<PolygonCollider2D>().enabled = false;
            }

            // Define the lit colors for the buttons
            _buttonColors.Add(new List<Color32>
            {
                new Color32(61, 230, 95, 216),
                new Color32(0, 255, 51, 255)
            });
            _buttonColors.Add(new List<Color32>
            {
                new Color32(230, 61, 64, 216),
                new Color32(255, 0, 5, 255)
            });
            _buttonColors.Add(new List<Color32>
            {
                new Color32(230, 221, 61, 216),
                new Color32(255, 241, 0, 255)
            });
            _buttonColors.Add(new List<Color32>
            {
                new Color32(61, 181, 230, 216),
                new Color32(0, 216, 255, 255)
            });

            // Set the default colors for the buttons
            for (var i = 0; i < 4; i++) _buttons[i].GetComponent<Image>().color = _buttonColors[i][0];
        }

        private void Update()
        {
            // Animates only while the start button shows the pointer sprite, which is while it
            // waits for the player to start.
            if (_startButton.GetComponent<Image>().sprite != pointerSprite) return;

            // Alpha bounces between 0 and 1 at one unit per second: from 1 it falls to 0 in about
            // a second, then the direction flips and it rises again. At 0.5 the image alpha byte
            // is 127.
            if (_alpha <= 0)
                _blinking = true;
            else if (_alpha >= 1) _blinking = false;

            if (_blinking)
                _alpha += Time.deltaTime;
            else
                _alpha -= Time.deltaTime;

            _alpha = Mathf.Clamp(_alpha, 0, 1);
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, (byte)(_alpha * 255));
        }

        /// <summary>
        /// Adds the given button id to the array of the player memory
        /// and checks if the sequence is correct or incorrect
        /// </summary>
        /// <param name="buttonId">The ID of the clicked button</param>
        public void AddToPlayerMemory(int buttonId)
        {
            // The press is recorded and animated before the check, so even a wrong press gets its
            // flash and sound.
            _playerMemory.Add(buttonId);
            StartCoroutine(FlashButton(buttonId));
            StartCoroutine(ScaleButton(buttonId));

            // Every press so far is compared with the same position in the sequence; for example,
            // sequence 2,0,3 with presses 2,1 fails at index 1.
            for (var i = 0; i < _playerMemory.Count; i++)
                // If the sequence is incorrect, reset the game
                if (_memory[i] != _playerMemory[i])
                {
                    // RestartGame runs up to its first wait here, so MemoryDisplay reads the full
                    // sequence before anything is cleared. Disabling the buttons stops further
                    // presses from arriving.
                    StartCoroutine(RestartGame());
                    _playerMemory.Clear();
                    for (var j = 0; j < 4; j++)
                        _buttonGroup.transform.GetChild(j).GetComponent<PolygonCollider2D>().enabled = false;
                    return;
                }

            // All presses matched the whole sequence, so the player gets 40 points, then the tick
            // and the pause before the next round.
            if (_playerMemory.Count == _memory.Count)
            {
                AddScore(40);
                StartCoroutine(ReturnToCenter());
            }
        }

        /// <summary>
        /// Initializes the next game round
        /// </summary>
        public void StartGame()
        {
            // The coroutine starts at once, but the new entry is added only after a one-second
            // wait, so the counter set below still shows the previous sequence length.
            StartCoroutine(StartNextRound());
            _startButton.transform.GetChild(0).gameObject.SetActive(true);
            _startButton.GetComponent<Image>().sprite = circleSprite;
            _startButton.GetComponent<Image>().color = new Color32(245, 243, 244, 255);
            _counter.color = new Color32(0, 0, 0, 255);
            _counter.text = _memory.Count.ToString();
        }

        /// <summary>
        /// Coroutine handling the logic for the each round of the game
        /// </summary>
        public IEnumerator StartNextRound()
        {
            // The counter shows the sequence length before this round's entry is added, which is
            // the number of rounds completed so far.
            _counter.color = new Color32(0, 0, 0, 255);
            _counter.text = _memory.Count.ToString();

            _playerMemory.Clear();
            yield return new WaitForSeconds(1);
            flashing = true;
            // Drawing repeats until the index differs from the last one, so no button appears
            // twice in a row; a _lastColorId of -1 accepts any first draw.
            int id;

            // If the last color and the next color are the same, repeat the randomizing process
            do
            {
                // Add a random number to the list depending on the color to flash
                id = Random.Range(0, 4);
            } while (id == _lastColorId);

            _memory.Add(id);
            _lastColorId = id;
            _startButton.transform.GetChild(0).gameObject.SetActive(false);
            // The watch sprite replaces the counter while the sequence plays.
            _startButton.GetComponent<Image>().sprite = watchSprite;
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, 255);

            yield return new WaitForSeconds(0.5f);

            // Displays the sequence
            foreach (var number in _memory) yield return StartCoroutine(FlashButtonWatch(number));

            // Each entry takes _timeDelay plus 0.1 s, so on Medium a three-entry sequence plays
            // for 3 × 1.6 = 4.8 s between the half-second and one-second pauses.
            yield return new WaitForSeconds(1);
            flashing = false;

            _startButton.transform.GetChild(0).gameObject.SetActive(true);
            _startButton.GetComponent<Image>().sprite = circleSprite;
            _startButton.GetComponent<Image>().color = new Color32(245, 243, 244, 255);
            _counter.color = new Color32(0, 0, 0, 255);

            // Only now, after playback has finished, do the buttons accept presses.
            for (var i = 0; i < 4; i++) _buttonGroup.transform.GetChild(i).GetComponent<PolygonCollider2D>().enabled = true;
            yield return null;
        }

        /// <summary>
        /// Lights up, plays audio and turns off a button
        /// </summary>
        private IEnumerator FlashButtonWatch(int buttonId)
        {
            // Each step holds the lit color and sound for the difficulty's _timeDelay, then
            // restores the idle color, and the 0.1 s gap keeps consecutive flashes apart.
            _buttons[buttonId].GetComponent<Image>().color = _buttonColors[buttonId][1];
            _buttons[buttonId].GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(_timeDelay);
            _buttons[buttonId].GetComponent<Image>().color = _buttonColors[buttonId][0];
            _buttons[buttonId].GetComponent<AudioSource>().Stop();
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Lights up, plays audio and turns off a button
        /// </summary>
        private IEnumerator FlashButton(int buttonId)
        {
            // Feedback for a player press uses a fixed 0.5 s, whatever the difficulty.
            _buttons[buttonId].GetComponent<Image>().color = _buttonColors[buttonId][1];
            _buttons[buttonId].GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.5f);
            _buttons[buttonId].GetComponent<Image>().color = _buttonColors[buttonId][0];
            _buttons[buttonId].GetComponent<AudioSource>().Stop();
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Scales the size of the game button the player last clicked
        /// </summary>
        private IEnumerator ScaleButton(int buttonId)
        {
            // Shrinks to 95% over 0.1 s, holds, then returns to full size, taking about 0.4 s in
            // total.
            _buttons[buttonId].LeanScale(new Vector3(0.95f, 0.95f, 0.95f), 0.1f);
            yield return new WaitForSeconds(0.3f);
            _buttons[buttonId].LeanScale(new Vector3(1f, 1f, 1f), 0.1f);
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Resets the game status after the player gets a sequence wrong
        /// </summary>
        private IEnumerator RestartGame()
        {
            // MemoryDisplay runs before the wait and before the sequence is cleared, so it can
            // still read the failed sequence.
            MemoryDisplay();
            yield return new WaitForSeconds(2);
            // After two seconds the sequence is dropped, and the start button returns to the
            // blinking pointer with its collider enabled and the cursor script set to waiting.
            _memory.Clear();
            _startButton.transform.GetChild(0).gameObject.SetActive(false);
            _startButton.GetComponent<Image>().sprite = pointerSprite;
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, 255);
            _startButton.GetComponent<CircleCollider2D>().enabled = true;
            _cursorScript.waiting = true;
        }

        /// <summary>
        /// Adds the sequence the player last completed to a side panel. On failure _memory holds
        /// the failed round, so entries 0 to Count - 2 are drawn: with memory 1,3,0 the row shows
        /// the idle colors of buttons 1 and 3, and a one-entry sequence draws nothing. The panel is
        /// created on first use, and rows go into the first child of its second child.
        /// </summary>
        private void MemoryDisplay()
        {
            if (_memoryDisplayInstance != null)
            {
                if (_memory.Count <= 1) return;
                var instance = Instantiate(scoreText, _memoryDisplayInstance.transform.GetChild(1).transform.GetChild(0));
                var lastPos = _memory.Count - 1;
                instance.GetComponent<TextMeshProUGUI>().text = "";
                var newMemory = Instantiate(galterioMode == 2 ? scorePrefabH : scorePrefab,
                    _memoryDisplayInstance.transform.GetChild(1).transform.GetChild(0));
                for (var i = 0; i < lastPos; i++)
                {
                    var colorInstance = Instantiate(sequenceColor, newMemory.transform);
                    colorInstance.GetComponent<Image>().color = _buttonColors[_memory[i]][0];
                }

                // The new row and its text entry are moved to the front, so the latest result
                // appears first; in mode 2 the row ends up ahead of the text, otherwise after it.
                if (galterioMode == 2)
                {
                    instance.transform.SetAsFirstSibling();
                    newMemory.transform.SetAsFirstSibling();
                }
                else
                {
                    newMemory.transform.SetAsFirstSibling();
                    instance.transform.SetAsFirstSibling();
                }
            }
            else
            {
                if (_memory.Count <= 1) return;
                // The horizontal panel is created with only the row, while later failures in the
                // branch above add a text entry with each row.
                if (galterioMode == 2)
                {
                    _memoryDisplayInstance = Instantiate(memoryDisplayH, canvas.transform);
                    var lastPos = _memory.Count - 1;
                    var newMemory = Instantiate(scorePrefabH, _memoryDisplayInstance.transform.GetChild(1).transform.GetChild(0));
                    for (var i = 0; i < lastPos; i++)
                    {
                        var colorInstance = Instantiate(sequenceColor, newMemory.transform);
                        colorInstance.GetComponent<Image>().color = _buttonColors[_memory[i]][0];
                    }

                    newMemory.transform.SetAsFirstSibling();
                }
                else
                {
                    _memoryDisplayInstance = Instantiate(memoryDisplay, canvas.transform);
                    var instance = Instantiate(scoreText, _memoryDisplayInstance.transform.GetChild(1).transform.GetChild(0));
                    var lastPos = _memory.Count - 1;
                    instance.GetComponent<TextMeshProUGUI>().text = "";
                    var newMemory = Instantiate(scorePrefab, _memoryDisplayInstance.transform.GetChild(1).transform.GetChild(0));
                    for (var i = 0; i < lastPos; i++)
                    {
                        var colorInstance = Instantiate(sequenceColor, newMemory.transform);
                        colorInstance.GetComponent<Image>().color = _buttonColors[_memory[i]][0];
                    }

                    newMemory.transform.SetAsFirstSibling();
                    instance.transform.SetAsFirstSibling();
                }
            }
        }

        #region User Feedback Displays

        /// <summary>
        /// Displays a tick, plays audio and removes it, resets the status of the counter and start button
        /// </summary>
        private IEnumerator Tick()
        {
            // The tick stays up for half a second while flashing is true; then the correct sound
            // plays and the counter shows the new sequence length.
            _startButton.transform.GetChild(0).gameObject.SetActive(false);
            _startButton.GetComponent<Image>().sprite = tickSprite;
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, 255);

            flashing = true;
            yield return new WaitForSeconds(0.5f);
            flashing = false;

            correctAudio.GetComponent<AudioSource>().Play();
            _startButton.transform.GetChild(0).gameObject.SetActive(true);
            _counter.text = _memory.Count.ToString();
            _startButton.GetComponent<Image>().sprite = circleSprite;
            _startButton.GetComponent<Image>().color = new Color32(245, 243, 244, 255);
            _counter.color = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Displays a cross, plays audio and removes it, resets the status of the counter and start button
        /// </summary>
        private IEnumerator Cross()
        {
            // Same timing as Tick, but with the cross sprite and the incorrect sound, and the
            // counter text is left unchanged.
            _startButton.transform.GetChild(0).gameObject.SetActive(false);
            _startButton.GetComponent<Image>().sprite = crossSprite;
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, 255);

            flashing = true;
            yield return new WaitForSeconds(0.5f);
            flashing = false;

            incorrectAudio.GetComponent<AudioSource>().Play();
            _startButton.transform.GetChild(0).gameObject.SetActive(true);
            _startButton.GetComponent<Image>().sprite = circleSprite;
            _startButton.GetComponent<Image>().color = new Color32(245, 243, 244, 255);
            _counter.color = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Gives the user time to comfortably move to the center of the screen
        /// </summary>
        private IEnumerator ReturnToCenter()
        {
            _cursorScript.waiting = true;
            StartCoroutine(Tick());

            // Buttons are disabled during the pause, and the tick runs in parallel, ending at 0.5
            // s, before the pointer appears.
            for (var i = 0; i < 4; i++)
                _buttonGroup.transform.GetChild(i).GetComponent<PolygonCollider2D>().enabled = false;

            // After one second the start button shows the blinking pointer and its collider is
            // enabled, so the next round is started from the start button.
            yield return new WaitForSeconds(1);
            _startButton.transform.GetChild(0).gameObject.SetActive(false);
            _startButton.GetComponent<Image>().sprite = pointerSprite;
            _startButton.GetComponent<Image>().color = new Color32(27, 28, 28, 255);
            _startButton.GetComponent<CircleCollider2D>().enabled = true;
        }

        #endregion
    }
}
