/*
 * Runs the letter-tracing game. Awake sets the difficulty and an audio source. Start builds a
 * shuffled letter order. Each letter prefab is instantiated under the holder, shown for the
 * current difficulty, and its segment count is passed to the cursor. Each frame it polls the
 * CursorScript while _ready is set. When tracing finishes, it plays the correct clip, adds 100
 * points and schedules the next letter after two seconds. CursorScript reports each finished
 * segment through AddScore and PlaySegmentCompletedSound.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Games.Alphabet
{
    public class AlphabetMain : AbstractGameController
    {
        public GameObject[] letters;
        public GameObject cursor;
        
        public AudioClip correctClip;
        public AudioClip segmentComplete;
        public AudioMixerGroup mainMixerGroup;
        
        private int _noOfLetters;
        private int _currentLetterIndex;
        private bool _ready;
        private int[] _lettersIndexes;
        private int _selectedIndex;

        [SerializeField]
        private GameObject _lettersHolder;

        private GameObject _currentLetter;
        private AudioSource _audioSource;

        private void Awake()
        {
            _noOfLetters = letters.Length;
            _lettersIndexes = new int[_noOfLetters];
            
            // The difficulty must be known before Start calls NewLetter, which passes it to each
            // letter.
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            
            _audioSource = GetComponent<AudioSource>();
            
            // An AudioSource is added at runtime when the object has none, so the later
            // PlayOneShot calls always have a source.
            if (!_audioSource)
            {
                _audioSource = gameObject.AddComponent<AudioSource>();
            }
            
            _audioSource.playOnAwake = false;
            
            if (mainMixerGroup)
            {
                _audioSource.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the Inspector.", this);
            }
        }

        private void Start()
        {
            SetupGameUI();
            // This replaces the array allocated in Awake. NewLetter reads letter prefab indexes
            // from it by position.
            _lettersIndexes = Control.EllevikMathf.NonRepeatingRandomGenerator(_noOfLetters, _noOfLetters);

            NewLetter();
        }
        
        private void Update()
        {
            if (_ready && cursor.GetComponentInChildren<CursorScript>().IsFinished())
            {
                // _ready is cleared at once so the finished state, which stays true until
                // SetSegments resets it, is scored only once while the delayed NewLetter is
                // pending.
                _ready = false;
                
                // Letter correctly traced
                if (correctClip && _audioSource)
                {
                    _audioSource.PlayOneShot(correctClip);
                }
                
                AddScore(100);
                // Invoke looks the method up by name, so renaming NewLetter would silently stop
                // letters from advancing.
                Invoke("NewLetter", 2.0f);
            }
        }
        
        private void NewLetter()
        {
            if (_currentLetter)
                Destroy(_currentLetter);

            // _selectedIndex starts at 0 and is incremented before use, so the first letter comes
            // from position 1. With 5 letters the order of positions is 1, 2, 3, 4, 0, 1, and so
            // on.
            _selectedIndex++;

            if (_selectedIndex > _noOfLetters - 1)
            {
                _selectedIndex = 0;
            }

            _currentLetterIndex = _lettersIndexes[_selectedIndex];

            _currentLetter = Instantiate(letters[_currentLetterIndex], Vector3.zero, Quaternion.identity, _lettersHolder.transform);
            // The segment count is read from the prefab rather than the instance. SetSegments also
            // resets the cursor's strokes for the new letter.
            _currentLetter
                .GetComponent<LetterScript>()
                .SetDifficulty(difficulty);

            // give  the cursor a value (int) to let it know how many segments
            cursor.GetComponentInChildren<CursorScript>().SetSegments(letters[_currentLetterIndex].GetComponentInChildren<LetterScript>().GetSegments());

            _ready = true;
        }
        
        public void PlaySegmentCompletedSound()
        {
            if (segmentComplete && _audioSource)
            {
                _audioSource.PlayOneShot(segmentComplete);
            }
        }
    }
}
