/*
 * Drives a reaching assessment that runs sequences of eight targets, one per compass direction in
 * shuffled order, after a three-second countdown. Each sequence alternates between a center point
 * and a spawned target. Each time the hand reaches the center, CenterReached spawns the next
 * target and starts fresh position and arm-ratio lists. The target later calls TargetReached or
 * TargetMissed, which pass the samples to the subclass's CalculateResults and reactivate the
 * center. When a sequence runs out, another starts while _remainingTrialNumber is above zero;
 * otherwise FillResultData runs and the result panel is shown. Subclasses supply CalculateResults,
 * FillResultData and the setup buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.Reaching
{
    public abstract class AbstractReachingController : MonoBehaviour
    {
        [SerializeField] protected GameObject _targetPrefab;
        [SerializeField] protected GameObject _centerObject;
        /// <summary>
        /// GetPosition indexes this array by the integer value of ReachingDirection, so each
        /// direction needs an entry at its own index.
        /// </summary>
        [SerializeField] protected GameObject[] _placeHolders;
        [SerializeField] protected GameObject _player;
        [SerializeField] protected AbstractParametersCard _parametersCard;
        [SerializeField] protected GameObject _finalResult;
        [SerializeField] protected AudioListener _audioListener;
        /// <summary>
        /// Both limits are passed to each spawned target: seconds before it reports a miss, and
        /// seconds the hand must stay inside it to count as reached.
        /// </summary>
        [SerializeField] protected float _maxWaitTime = 10;
        [SerializeField] protected float _maxStayTime = 0.1f;
        [SerializeField] protected Button _startButton;
        [SerializeField] protected TextMeshProUGUI _countdownText;

        protected bool _isCapturingMovement;
        protected bool _getCurrentData = true;
        protected float _movementTime;
        /// <summary>
        /// Directions still to visit in the current sequence. GetNextDirection consumes it from the
        /// front, so it is empty once all eight targets have been shown.
        /// </summary>
        protected List<ReachingDirection> _currentSeuqence;
        /// <summary>
        /// CaptureMovement fills these per-target samples, adding one entry to each list per call.
        /// CenterReached replaces both lists before every target.
        /// </summary>
        protected List<Vector2> _handPositions;
        protected List<float> _armPowerRatio;
        protected Vector2 _currentTargetPosition;
        protected float _targetRadious;
        /// <summary>
        /// Counted down at the start of each sequence. For example, with 2 before the countdown
        /// finishes, two sequences (16 targets) run before the results appear.
        /// </summary>
        protected int _remainingTrialNumber;

        public abstract void ButtonSetupReturn();
        public abstract void ButtonSetupForward();

        protected abstract void FillResultData();

        protected abstract void CalculateResults(List<Vector2> handPositions,
            Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime,
            List<float> armRatio);


        /// <summary>
        /// The target calls this once the hand has stayed inside it long enough; timePassed is the
        /// target's elapsed time. The center's x and y serve as the start point for the scores.
        /// </summary>
        public void TargetReached(float timePassed)
        {
            _movementTime = timePassed;
            Vector2 startPositions =
                new Vector2(_centerObject.transform.position.x, _centerObject.transform.position.y);

            this.CalculateResults(_handPositions, startPositions, _currentTargetPosition, _targetRadious,
                _movementTime, _armPowerRatio);

            GoToCenter();
        }

        /// <summary>
        /// Same as TargetReached but for a timeout, and it also plays the AudioSource on this
        /// controller's own GameObject. TargetScript passes its wait limit as the time.
        /// </summary>
        public void TargetMissed(float timePassed)
        {
            GetComponent<AudioSource>().Play();
            _movementTime = timePassed;
            Vector2 startPositions =
                new Vector2(_centerObject.transform.position.x, _centerObject.transform.position.y);

            this.CalculateResults(_handPositions, startPositions, _currentTargetPosition, _targetRadious,
                _movementTime, _armPowerRatio);

            GoToCenter();
        }

        /// <summary>
        /// Stops movement capture and shows the center again. The center's CenterScript calls
        /// CenterReached when the hand enters it.
        /// </summary>
        protected void GoToCenter()
        {
            _isCapturingMovement = false;
            _centerObject.SetActive(true);
        }

        /// <summary>
        /// Spawns the target as a child of this controller at the placeholder for the given
        /// direction. The method is virtual, so subclasses can replace how targets are created.
        /// </summary>
        protected virtual GameObject SpawnTarget(ReachingDirection direction, GameObject targetPrefab)
        {
            var spawnedTarget = Instantiate(targetPrefab, GetPosition(direction), Quaternion.identity,
                this.gameObject.transform);
            spawnedTarget.GetComponent<TargetScript>();
            return spawnedTarget;
        }

        private Vector3 GetPosition(ReachingDirection direction)
        {
            return _placeHolders[(int)direction].transform.position;
        }

        /// <summary>
        /// Decrements the trial counter before drawing a new shuffled sequence, so the counter
        /// holds the number of sequences still to start after this one.
        /// </summary>
        public void StartNewSequence()
        {
            _remainingTrialNumber--;
            _isCapturingMovement = false;
            _movementTime = 0;
            _currentSeuqence = GetRandomDirectionSequence();
            GoToCenter();
        }

        public void ButtonRecenter()
        {
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.SetCenter();
            }
        }

        /// <summary>
        /// Samples the player's 2D position and the x component of the arm power ratio together,
        /// keeping the two lists the same length.
        /// </summary>
        protected void CaptureMovement()
        {
            var pos = new Vector2(_player.transform.position.x, _player.transform.position.y);
            _handPositions.Add(pos);
            float val = LocationPointer.dataFromMatlab.armPowerRatio.x;
            _armPowerRatio.Add(val);
        }

        /// <summary>
        /// Sets the hand's maximum position distance to 250 plus 50 per increment; for example, 2
        /// gives 350. Nothing happens when no hand movement script exists.
        /// </summary>
        protected void ApplyDefaultROM(int romIncrement)
        {
            if (LocationPointer.handMovementScript != null)
            {
                float romValue = 250 + romIncrement * 50;
                LocationPointer.handMovementScript.UpdateMaxPositionDistance(romValue);
            }
        }

        /// <summary>
        /// Removes and returns the first direction. The list must not be empty, which CenterReached
        /// checks before calling.
        /// </summary>
        protected static ReachingDirection GetNextDirection(List<ReachingDirection> sequence)
        {
            var direction = sequence[0];
            sequence.RemoveAt(0);
            return direction;
        }

        /// <summary>
        /// Has three outcomes: spawn the next target while the sequence still has directions, start
        /// a new sequence while trials remain, or hide the center and show the results.
        /// </summary>
        public virtual void CenterReached()
        {
            if (_currentSeuqence.Count > 0)
            {
                _isCapturingMovement = true;
                _handPositions = new List<Vector2>();
                _armPowerRatio = new List<float>();
                GameObject spawnedTarget = SpawnTarget(GetNextDirection(_currentSeuqence), _targetPrefab);
                // Target position and collider radius are read from the spawned object, so the
                // scores use where the target actually appeared and its actual size.
                _currentTargetPosition=spawnedTarget.transform.position;
                _targetRadious = spawnedTarget.GetComponent<CircleCollider2D>().radius;
                // SetData must follow the spawn directly, because the target reports its reach or
                // miss through the controller reference it receives here.
                spawnedTarget.GetComponent<TargetScript>().SetData(_maxWaitTime, _maxStayTime, this);
            }
            else
            {
                if (_remainingTrialNumber > 0)
                {
                    StartNewSequence();
                }
                else
                {
                    _centerObject.SetActive(false);
                    FillResultData();
                    _finalResult.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Averages each score across the given estimations. An empty list yields zero in every
        /// field.
        /// </summary>
        protected ReachingEstimation GetReachingEstimation(List<ReachingEstimation> currentList)
        {
            ReachingEstimation result = new ReachingEstimation
            {
                performance = GetAverageValue(currentList, Parameters.Performance),
                optimality = GetAverageValue(currentList, Parameters.Optimality),
                velocity = GetAverageValue(currentList, Parameters.Velocity),
                deviation = GetAverageValue(currentList, Parameters.Deviation),
                smoothness=GetAverageValue(currentList, Parameters.Smoothnes),
                support = GetAverageValue(currentList, Parameters.Support),
                movementTime = GetAverageValue(currentList, Parameters.MovementTime),
                MQI = GetAverageValue(currentList, Parameters.MQI),
            };
            return result;
        }

        /// <summary>
        /// Collects one parameter from every estimation and returns its mean; for example,
        /// performances 4 and 6 give 5.
        /// </summary>
        private float GetAverageValue(List<ReachingEstimation> list, Parameters parameter)
        {
            if (list.Count > 0)
            {
                List<float> newList = new List<float>();
                foreach (var estimation in list)
                {
                    newList.Add(estimation.GetValue(parameter));
                }

                return newList.Sum() / newList.Count;
            }

            return 0;
        }
        
        /// <summary>
        /// Builds the eight directions and shuffles them in place Fisher–Yates style. Position i
        /// swaps with a random index from i to the end, since Range with ints excludes its upper
        /// bound, so each direction appears exactly once per sequence.
        /// </summary>
        private static List<ReachingDirection> GetRandomDirectionSequence()
        {
            List<ReachingDirection> sequenceList = new List<ReachingDirection>();
            sequenceList.Add(ReachingDirection.North);
            sequenceList.Add(ReachingDirection.NorthEast);
            sequenceList.Add(ReachingDirection.East);
            sequenceList.Add(ReachingDirection.SouthEast);
            sequenceList.Add(ReachingDirection.South);
            sequenceList.Add(ReachingDirection.SouthWest);
            sequenceList.Add(ReachingDirection.West);
            sequenceList.Add(ReachingDirection.NorthWest);

            for (int i = 0; i < sequenceList.Count; i++)
            {
                var temp = sequenceList[i];
                var randomIndex = UnityEngine.Random.Range(i, sequenceList.Count);
                sequenceList[i] = sequenceList[randomIndex];
                sequenceList[randomIndex] = temp;
            }

            return sequenceList;
        }
        /// <summary>
        /// Disables the start button so the countdown cannot be started twice, then runs it.
        /// </summary>
        public void ButtonStartStage()
        {
            _startButton.interactable = false;
            StartCoroutine(ActivateCountdown());
        }
        /// <summary>
        /// Shows the center with its collider off so the hand cannot trigger CenterReached during
        /// the countdown. It counts 3, 2, 1 at one second each, then restores the text and collider
        /// and starts the first sequence.
        /// </summary>
        private IEnumerator ActivateCountdown()
        {
            _centerObject.SetActive(true);
        
            Collider2D centerCollider = _centerObject.GetComponent<Collider2D>();
            if (centerCollider != null)
            {
                centerCollider.enabled = false;
            }

            _countdownText.gameObject.SetActive(true);
            Color originalColor = _countdownText.color;
            Vector3 originalScale = _countdownText.transform.localScale;

            for (int i = 3; i > 0; i--)
            {
                _countdownText.text = i.ToString();
                float timer = 0f;
                float duration = 1f;
            
                while (timer < duration)
                {
                    // Each number fades in over the first 20% of its second and out over the last
                    // 20% while growing to 1.5 times its scale; for example, alpha is 0.5 at
                    // progress 0.1 and at 0.9.
                    timer += Time.deltaTime;
                    float progress = timer / duration;

                    float alpha = 1f;
                    if (progress < 0.2f) 
                    {
                        alpha = Mathf.Lerp(0f, 1f, progress / 0.2f); 
                    }
                    else if (progress > 0.8f) 
                    {
                        alpha = Mathf.Lerp(1f, 0f, (progress - 0.8f) / 0.2f); 
                    }

                    _countdownText.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);

                    float scale = Mathf.Lerp(1f, 1.5f, progress); 
                    _countdownText.transform.localScale = originalScale * scale;

                    yield return null;
                }
            }

            // Restores the text's starting color and scale so a later countdown starts from the
            // same look.
            _countdownText.color = originalColor;
            _countdownText.transform.localScale = originalScale;
            _countdownText.gameObject.SetActive(false);
        
            if (centerCollider != null)
            {
                centerCollider.enabled = true;
            }

            StartNewSequence();
        }
    }
}
