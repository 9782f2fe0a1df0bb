/*
 * Runs the arithmetic answer-picking game: it shows an AlgebraEquation, moves a cursor
 * horizontally from keyboard or hand-tracking input each frame, and reacts when the cursor reports
 * an answer. The gameState value drives each round, first waiting for an answer. Once an answer is
 * chosen and scored, it waits for the player to bring the cursor back to the centre marker before
 * the next equation appears. Awake picks the two- or four-slot answer set by difficulty, and
 * Start, Update and the display methods all work on that chosen set.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;

namespace Games.Algebra
{
    public class AlgebraMain : AbstractGameController
    {
        /// <summary>
        /// Unity runs Awake before Start, so chosenAnswers is already set when Start numbers the
        /// slots and clears their text.
        /// </summary>
        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();

            if(difficulty == Difficulty.Easy)
            {
                chosenAnswers = EasyAnswersScripts;
                EasyAnswers.SetActive(true);
                Answers.SetActive(false);
            }
            else
            {
                chosenAnswers = Answers_Scripts;
                EasyAnswers.SetActive(false);
                Answers.SetActive(true);
            }
        }

        // UI
        [SerializeField] private RectTransform Cursor;
        [SerializeField] private AlgebraCursor Cursor_Script;
        [SerializeField] private GameObject Center;
        [SerializeField] private TextMeshProUGUI Number1_Text;
        [SerializeField] private TextMeshProUGUI Operand_Text;
        [SerializeField] private TextMeshProUGUI Number2_Text;
        [SerializeField] private TextMeshProUGUI Equals_Text;
        [SerializeField] private TextMeshProUGUI Result_Text;
        [SerializeField] private GameObject EasyAnswers;
        [SerializeField] private AlgebraAnswer[] EasyAnswersScripts = new AlgebraAnswer[2];
        [SerializeField] private GameObject Answers;
        [SerializeField] private AlgebraAnswer[] Answers_Scripts = new AlgebraAnswer[4];
        private AlgebraAnswer[] chosenAnswers;
        [SerializeField] private AudioClip correctClip, incorrectClip, newEquationClip;
        /// <summary>
        /// Scales the hand input value into the cursor's local x position; e.g. 0.1 becomes 67.
        /// </summary>
        private float _gainMultiplier = 670f;
        private AudioSource audio1;

        // Equation vars
        private AlgebraEquation CurrentEquation;
        private int correct_index;
        
        // Game mechanics
        private int gameState;
        // 0-Equation hidden 
        // 1-equation visible, waiting for answer,
        // 2-equation visible, answer chosen, count down to hide equation

        // Scoring
        private int correct_count;
        private int incorrect_count;

        // Keyboard
        private bool _keyboardMode;
        private float _keyboardGain = 4f;

        // Start is called before the first frame update
        void Start()
        {
            SetupGameUI();
            ClearEquation();
            audio1 = GetComponent<AudioSource>();

            gameState = 0;
            // Each slot gets its index in chosenAnswers, the same numbering used by the equation's
            // answers array and correctIndex.
            for(int i = 0; i < chosenAnswers.Length; i++)
            {
                chosenAnswers[i].SetIndex(i);
            }

            HideCenter();
            SetEquation();
        }

        // Update is called once per frame
        void Update()
        {
            // The cursor moves every frame regardless of state, including while the centre marker
            // is awaited.
            Move();
            switch(gameState)
            {
                case 1: CheckForAnswer();break;
                case 2: CheckForCenter(); break;
            }
        }

        private void Move()
        {
            if (_keyboardMode)
            {
                // Keyboard input moves the cursor relatively, by the axis value times 4 each
                // frame, whereas hand input below sets its position absolutely.
                float position = Cursor.localPosition.x + InputHelper.GetAxis("Horizontal") * _keyboardGain;
                Cursor.localPosition = new Vector3(position, Cursor.localPosition.y, Cursor.localPosition.z);
            }
            else
            {
                float x;
                if(Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                {
                    x = Control.LocationPointer.handMovementScript.GetHorizontalRotation();
                }
                else
                {
                    x = Control.LocationPointer.handMovementScript.filteredPosition.x;
                }
                Cursor.localPosition = new Vector3(x * _gainMultiplier, Cursor.localPosition.y, Cursor.localPosition.z);
            }
            
        }

        private void CheckForAnswer()
        {
            if (Cursor_Script.GetIfAnswered())
            {
                if (Cursor_Script.GetCollisionIndex() == correct_index)
                {
                    // Only a correct answer adds 50 points; a wrong one is just counted and the
                    // result is shown in white instead of green.
                    AddScore(50);
                    ++correct_count;
                    Cursor_Script.CorrectAnswer();
                    Result_Text.text = CurrentEquation.result.ToString();
                    Result_Text.color = Color.green;
                    audio1.PlayOneShot(correctClip, 1.0f);
                }
                else
                {
                    ++incorrect_count;
                    Cursor_Script.IncorrectAnswer();
                    Result_Text.text = CurrentEquation.result.ToString();
                    Result_Text.color = Color.white;
                    audio1.PlayOneShot(incorrectClip, 1.0f);
                }

                gameState = 2;
                // Invoke finds the method by its name string, so renaming ShowCenter would stop it
                // being called; the 1 second delay keeps the revealed result on screen before the
                // centre appears.
                Invoke("ShowCenter", 1.0f);
            }
        }

        private void CheckForCenter()
        {
            // Until the delayed ShowCenter runs, Center is inactive, so a cursor that happens to
            // sit within 20 units of x = 0 cannot start the next round early.
            if (Mathf.Abs(Cursor.localPosition.x) < 20f && Center.activeSelf)
            {
                gameState = 0;
                Invoke("HideCenter", 0.3f);
                // ShowEquation, reached through here, sets gameState to 1, so answering resumes at
                // once while the centre hides 0.3 seconds later.
                SetEquation();
            }
        }

        private void ShowCenter()
        {
            Center.SetActive(true);
        }

        private void HideCenter()
        {
            Center.SetActive(false);
        }

        private void SetEquation()
        {
            CurrentEquation = new AlgebraEquation(difficulty);
            ShowEquation(CurrentEquation);
        }

        private void ShowEquation(AlgebraEquation current)
        {
            Number1_Text.text = current.number_1.ToString();
            Operand_Text.text = current.operand;
            Number2_Text.text = current.number_2.ToString();
            Equals_Text.text = "=";
            Result_Text.text = "?";
            Result_Text.color = Color.white;
            correct_index = current.correctIndex;

            for(int i = 0; i < chosenAnswers.Length; i++)
            {
                // Relies on current.answers having as many entries as chosenAnswers: Easy builds
                // two and the other difficulties four, matching the two sets picked in Awake.
                chosenAnswers[i].Text.text = current.answers[i];
            }

            Cursor_Script.EnableCollision();
            gameState = 1;

            // Both counters are zero only before the first answer, so the first equation appears
            // without the new-equation sound.
            if (correct_count > 0 || incorrect_count > 0)
            {
                audio1.PlayOneShot(newEquationClip, 1.0f);
            }
        }

        private void ClearEquation()
        {
            Number1_Text.text = "";
            Operand_Text.text = "";
            Number2_Text.text = "";
            Equals_Text.text = "";
            Result_Text.text = "";

            for (int i = 0; i < chosenAnswers.Length; i++)
            {
                chosenAnswers[i].Text.text = "";
            }
        }
    }
}
