/*
 * Runs a matching game. Eight face cards sit on a circle, and a top card copying one of their
 * sprites appears at the cursor's start point. The cursor follows hand tracking or keys. Selecting
 * the top card turns it and starts a timer, then selecting an outer card checks its sprite index
 * against the top card. Matches, mismatches and timeouts each play a feedback animation and end in
 * OnCardAnimationComplete, which retires the turn and draws the next top card from a shuffled
 * deck. An emptied deck rebuilds the board. Difficulty sets which cards show, which colliders are
 * live, dwell times and the timer.
 */
using Control;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Games.ReachAndMatch
{
    public class ReachAndMatchMain : AbstractGameController
    {
        /// <summary>
        /// Play is the only state in which presses and the reveal timer are processed; Animation
        /// covers the feedback tweens.
        /// </summary>
        private enum GameState
        {
            Init,
            Play,
            Animation,
        }

        /// <summary>
        /// Seven sets, matching the seven sprite arrays and switch cases 0–6.
        /// </summary>
        [Header("Sprites")]
        private int numberOfSets = 7;

        [Header("Prefabs")]
        public Sprite backSprite;
        public GameObject cursor;
        public GameObject cardPrefab;
        public Sprite[] numberSprites;
        public Sprite[] colorSprites;
        public Sprite[] alphabetSprites;
        public Sprite[] musicSprites;
        public Sprite[] shapesSprites;
        public Sprite[] trafficSprites;
        public Sprite[] carBrandsSprites;

        [Header("Audio")]
        [SerializeField]
        private AudioClip correctClip;
        [Header("Audio")]
        [SerializeField]
        private AudioClip incorrectClip;
        [Header("Audio")]
        [SerializeField]
        private AudioClip startClip;
        [Header("Audio")]
        [SerializeField]
        private AudioClip cardTurnClip;
        [Header("Audio")]
        [SerializeField]
        private AudioClip boardCompleteClip;

        private AudioSource audio1;

        [Header("Game State&Info")]
        private GameState _gameState;

        [SerializeField]
        private Vector3 _startCursorPosition;

        /// <summary>
        /// Outer card slots; the index of a slot equals the card's index in _cards and the values
        /// stored in _deck.
        /// </summary>
        private Vector3[] _targetPositions;

        private ReachAndMatchCard _topCard;

        private ReachAndMatchCard[] _cards;

        private float _disappearanceTimer;

        /// <summary>
        /// A permutation of outer slots; _deckIndex is the next one to become a target.
        /// </summary>
        private int[] _deck;
        private int _deckIndex;
        private int _sprite_index;
        /// <summary>
        /// Per slot; set only on Medium, and skipped when colliders are re-enabled.
        /// </summary>
        private bool[] _outerCardDone;

        /// <summary>
        /// Scales hand position to world units: a filtered x of 0.5 puts the cursor at x = 3.
        /// </summary>
        private float _gainMultiplier = 6f;

        /// <summary>
        /// Radius factor: 4.2 × 1.1 gives a circle of about 4.62 units.
        /// </summary>
        private readonly float circleRadiusMultiplier = 1.1f;

        private int _numberOfCards = 8;
        private bool _squeezing;

        /// <summary>
        /// Latched on a squeeze and cleared on release, so each squeeze registers one press.
        /// </summary>
        private bool _mustRelease;
        private bool _forceModeActive;

        // Position of the currently-active target in _cards[], or -1 when there is no
        // active target. RetireCurrentTurn uses this to turn the finished target back.
        private int _currentTargetPos = -1;

        private bool _keyboardMode;

        private float _gainx = 0.2f;

        private float cursor_max_speed = 2f;

        // Position (in _cards[]) of the Easy decoy that is also visible alongside the centre
        // target. -1 when there is no active Easy trial. Retired along with the target at the
        // end of the turn.
        private int _easyDecoyPos = -1;

        private void Awake()
        {
            // Read in Awake so that Start's ResetCards already sees them.
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            setting2 = LocationPointer.scenarioLoader.GetCurrentSetting2();
        }

        private void Start()
        {
            SetupGameUI();

            _startCursorPosition = cursor.transform.position;

            audio1 = GetComponent<AudioSource>();

            // The cursor collider stays off while the board is built, so no trigger events occur
            // until 557.
            cursor.GetComponent<Collider2D>().enabled = false;

            _gameState = GameState.Init;

            _numberOfCards = 8;

            _targetPositions = new Vector3[_numberOfCards];

            // Eight slots 45° apart clockwise from the top; 2.97 is about 4.2 / √2, which keeps
            // the diagonal slots on the same radius.
            _targetPositions[0] = new Vector3(0, 4.2f, 0) * circleRadiusMultiplier;
            _targetPositions[1] = new Vector3(2.97f, 2.97f, 0) * circleRadiusMultiplier;
            _targetPositions[2] = new Vector3(4.2f, 0, 0) * circleRadiusMultiplier;
            _targetPositions[3] = new Vector3(2.97f, -2.97f, 0) * circleRadiusMultiplier;
            _targetPositions[4] = new Vector3(0, -4.2f, 0) * circleRadiusMultiplier;
            _targetPositions[5] = new Vector3(-2.97f, -2.97f, 0) * circleRadiusMultiplier;
            _targetPositions[6] = new Vector3(-4.2f, 0, 0) * circleRadiusMultiplier;
            _targetPositions[7] = new Vector3(-2.97f, 2.97f, 0) * circleRadiusMultiplier;

            _forceModeActive = IsForceModeActive();

            ResetCards();

            _gameState = GameState.Play;
            cursor.GetComponent<Collider2D>().enabled = true;
            audio1.PlayOneShot(startClip);
        }

        private void Update()
        {
            CursorMovement();

            // Polled every frame, and pushed to every card only when it changes.
            bool forceNow = IsForceModeActive();
            if (forceNow != _forceModeActive)
            {
                _forceModeActive = forceNow;
                PropagateForceModeToCards();
            }

            // The cursor keeps moving in Init and Animation, but presses and the timer are
            // skipped.
            if (_gameState != GameState.Play)
            {
                return;
            }

            if (_forceModeActive)
            {
                // Edge detection: a held squeeze calls RegisterPress once, and _mustRelease is
                // reset only when the squeeze ends.
                if (_squeezing && !_mustRelease)
                {
                    _mustRelease = true;
                    RegisterPress();
                }

                if (!_squeezing)
                {
                    _mustRelease = false;
                }
            }

            // The timer counts only once the top card shows its face, after its own selection set
            // the timer.
            if (_topCard != null && _topCard.IsShowed())
            {
                _disappearanceTimer -= Time.deltaTime;
                if (_disappearanceTimer <= 0)
                {
                    Debug.Log("Out of time");
                    audio1.PlayOneShot(incorrectClip);
                    HandleTopCardTimeout();
                }
            }
        }

        private void PrepareNext()
        {
            // After all eight turns the board scores 100 and is rebuilt; ResetCards destroys the
            // old top card through ResetDeck.
            if (_deckIndex >= _deck.Length)
            {
                AddScore(100);
                ResetCards();
                audio1.PlayOneShot(boardCompleteClip);
            }
            else
            {
                // Outer colliders stay off until the new top card is selected and turned.
                Destroy(_topCard.gameObject);
                SetTopCard();
                SetOuterCardCollidersActive(false);
            }
        }

        private void SetOuterCardCollidersActive(bool active)
        {
            for (int i = 0; i < _cards.Length; i++)
            {
                // Disabling covers every slot, while enabling skips slots marked done.
                if (!active || !_outerCardDone[i])
                {
                    _cards[i].SetColliderActive(active);
                }
            }
        }

        private void CursorMovement()
        {
            if (_keyboardMode)
            {
                // Key input offsets a target by axis × 0.2, and the move is capped at 2 units per
                // second.
                Vector3 targetPos = cursor.transform.position + new Vector3(InputHelper.GetAxis("Horizontal"), InputHelper.GetAxis("Vertical"), 0) * _gainx;
                float dist = cursor_max_speed * Time.deltaTime;
                cursor.transform.position = Vector3.MoveTowards(cursor.transform.position, targetPos, dist);
                _squeezing = InputHelper.GetKey(KeyCode.X);
                return;
            }

            float x = LocationPointer.handMovementScript.filteredPosition.x;
            float y = LocationPointer.handMovementScript.filteredPosition.y;
            // Hand mode sets the cursor absolutely each frame instead of moving it relatively.
            cursor.transform.position = new Vector3(x * _gainMultiplier, y * _gainMultiplier, 0);
            _squeezing = LocationPointer.handMovementScript.isForcePressed;
        }

        private bool IsForceModeActive()
        {
            // Force mode needs both the flag and a positive threshold.
            return LocationPointer.handMovementScript.forceEnabled
                && LocationPointer.handMovementScript.forceTreshold > 0f;
        }

        private void PropagateForceModeToCards()
        {
            if (_topCard != null)
            {
                _topCard.SetForceEnabled(_forceModeActive);
            }

            if (_cards == null)
            {
                return;
            }
            foreach (ReachAndMatchCard card in _cards)
            {
                if (card != null)
                {
                    card.SetForceEnabled(_forceModeActive);
                }
            }
        }

        private void RegisterPress()
        {
            // Test whichever card is currently in range of the cursor.
            if (_topCard != null)
            {
                _topCard.TryForceTrigger();
            }

            // Every card receives the press, but only one in contact with force enabled acts on
            // it.
            foreach (ReachAndMatchCard card in _cards)
            {
                if (card != null)
                {
                    card.TryForceTrigger();
                }
            }
        }

        private int GetCurrentSpriteSetLength()
        {
            switch (_sprite_index)
            {
                // A null array counts as 0 sprites; an unknown set index falls back to numbers.
                case 0: return numberSprites?.Length ?? 0;
                case 1: return colorSprites?.Length ?? 0;
                case 2: return alphabetSprites?.Length ?? 0;
                case 3: return musicSprites?.Length ?? 0;
                case 4: return shapesSprites?.Length ?? 0;
                case 5: return trafficSprites?.Length ?? 0;
                case 6: return carBrandsSprites?.Length ?? 0;
                default: return numberSprites?.Length ?? 0;
            }
        }

        private void ResetCards()
        {
            if (_cards != null)
            {
                foreach (ReachAndMatchCard card in _cards)
                {
                    if (card != null) Destroy(card.gameObject);
                }
            }

            // setting2 of 0 picks a random set; 1–7 select sets 0–6; any other value is also
            // random.
            if (setting2 == 0)
            {
                _sprite_index = UnityEngine.Random.Range(0, numberOfSets);
            }
            else
            {
                _sprite_index = setting2 switch
                {
                    1 => 0,
                    2 => 1,
                    3 => 2,
                    4 => 3,
                    5 => 4,
                    6 => 5,
                    7 => 6,
                    _ => UnityEngine.Random.Range(0, numberOfSets)
                };
            }
            int totalSpritesInSet = GetCurrentSpriteSetLength();

            // A set smaller than 8 is replaced by the first set that has at least 8 sprites. If
            // none has, it is padded to 8 so the generator below gets valid input.
            for (int s = 0; s < numberOfSets && totalSpritesInSet < _numberOfCards; s++)
            {
                _sprite_index = s;
                totalSpritesInSet = GetCurrentSpriteSetLength();
            }
            if (totalSpritesInSet < _numberOfCards)
            {
                totalSpritesInSet = _numberOfCards;
            }

            // Eight distinct sprite indices, one for each slot.
            int[] random = NonRepeatingRandomGenerator(totalSpritesInSet, _numberOfCards);

            _cards = new ReachAndMatchCard[_numberOfCards];
            _outerCardDone = new bool[_numberOfCards];

            _currentTargetPos = -1;
            _easyDecoyPos = -1;

            for (var i = 0; i < _numberOfCards; i++)
            {
                _cards[i] = Instantiate(cardPrefab, _targetPositions[i], cardPrefab.transform.rotation, transform).GetComponent<ReachAndMatchCard>();

                SetCardSprites(_cards[i], random[i]);

                // Easy starts with every outer card face-down; other difficulties flip them all
                // face-up.
                if (difficulty != Difficulty.Easy)
                {
                    _cards[i].TurnCard();
                }

                _cards[i].SetIndex(random[i]);
                _cards[i].SetColliderActive(false);
                _cards[i].SetOnLoadingCompleteCallback(OnOuterCardLoadingComplete);
                // Easy and Medium fire on the first frame of contact; Hard needs 1.2 s of dwell.
                _cards[i].SetDwellDuration(difficulty == Difficulty.Easy || difficulty == Difficulty.Medium
                    ? 0f
                    : 1.2f);
                _cards[i].SetForceEnabled(_forceModeActive);
            }
            audio1.PlayOneShot(cardTurnClip);
            ResetDeck();
            SetTopCard();
        }

        private void OnOuterCardLoadingComplete(ReachAndMatchCard outerCard)
        {
            // The selected outer card is compared with the current top card.
            CheckCardsForMatch(outerCard, _topCard);
        }

        private void SetCardSprites(ReachAndMatchCard card, int index)
        {
            switch (_sprite_index)
            {
                case 0:
                    card.SetSprites(backSprite, numberSprites[index]);
                    break;
                case 1:
                    card.SetSprites(backSprite, colorSprites[index]);
                    break;
                case 2:
                    card.SetSprites(backSprite, alphabetSprites[index]);
                    break;
                case 3:
                    card.SetSprites(backSprite, musicSprites[index]);
                    break;
                case 4:
                    card.SetSprites(backSprite, shapesSprites[index]);
                    break;
                case 5:
                    card.SetSprites(backSprite, trafficSprites[index]);
                    break;
                case 6:
                    card.SetSprites(backSprite, carBrandsSprites[index]);
                    break;
                default:
                    card.SetSprites(backSprite, numberSprites[index]);
                    break;
            }
        }

        private void CheckCardsForMatch(ReachAndMatchCard card, ReachAndMatchCard topCard)
        {
            SetOuterCardCollidersActive(false);
            _gameState = GameState.Animation;
            // A match is equal sprite indices, which SetTopCard copies from an outer slot.
            if (card.GetIndex() == topCard.GetIndex())
            {
                Debug.Log("Correct");
                audio1.PlayOneShot(correctClip);
                AddScore(50);
                card.GlowAndGrowTween(OnCardAnimationComplete);
            }
            else
            {
                Debug.Log("Incorrect");
                audio1.PlayOneShot(incorrectClip);
                card.ShakeTween(OnCardAnimationComplete);
            }
        }

        private void HandleTopCardTimeout()
        {
            SetOuterCardCollidersActive(false);
            _gameState = GameState.Animation;
            _topCard.FlickAwayTween(OnCardAnimationComplete);
        }

        private void OnCardAnimationComplete()
        {
            // Easy and Medium turn the target, plus the Easy decoy, back over; Hard leaves the
            // board as it is.
            if (difficulty == Difficulty.Easy || difficulty == Difficulty.Medium)
            {
                RetireCurrentTurn();
            }

            // State returns to Play before PrepareNext, which may rebuild the whole board.
            _gameState = GameState.Play;
            PrepareNext();
        }

        private void RetireCurrentTurn()
        {
            if (_currentTargetPos >= 0)
            {
                RetireOuterCard(_currentTargetPos);
                if (difficulty == Difficulty.Medium)
                {
                    _outerCardDone[_currentTargetPos] = true;
                }
                _currentTargetPos = -1;
            }

            if (difficulty == Difficulty.Easy && _easyDecoyPos >= 0)
            {
                RetireOuterCard(_easyDecoyPos);
                _easyDecoyPos = -1;
            }
        }

        private void ResetDeck()
        {
            if (_topCard != null)
            {
                Destroy(_topCard.gameObject);
            }
            // A permutation of slots 0–7, so each outer card is the target exactly once per board.
            _deck = NonRepeatingRandomGenerator(_numberOfCards, _numberOfCards);
            _deckIndex = 0;
        }

        private void SetTopCard()
        {
            _topCard = Instantiate(cardPrefab, _startCursorPosition, cardPrefab.transform.rotation, transform).GetComponent<ReachAndMatchCard>();

            // The deck stores slots, so the top card copies the sprite index of the card in that
            // slot.
            int outerIdx = _deck[_deckIndex];
            int spriteIdx = _cards[outerIdx].GetIndex();

            _deckIndex++;

            SetCardSprites(_topCard, spriteIdx);

            _topCard.SetIndex(spriteIdx);
            _topCard.SetForceEnabled(_forceModeActive);
            // Only the top card takes input at this point; outer colliders open after it turns.
            _topCard.SetColliderActive(true);
            _topCard.SetOnLoadingCompleteCallback((card) =>
            {
                card.SetColliderActive(false);
                card.TurnCard();
                audio1.PlayOneShot(cardTurnClip);

                // Seconds the player has to match after the top card turns.
                float timer = difficulty switch
                {
                    Difficulty.Easy => 10f,
                    Difficulty.Medium => 8f,
                    Difficulty.Hard => 5f,
                    _ => 10f
                };
                _disappearanceTimer = timer;

                OnNewTopCardReady();
            });
        }

        // Called as soon as a new top card becomes the active target. Easy flips the matching
        // outer card and a decoy outer card face-up and turns on their input. Medium remembers
        // the matching outer card as the current target. Medium and Hard turn on input for the
        // outer cards that are not done yet.
        private void OnNewTopCardReady()
        {
            if (difficulty == Difficulty.Easy)
            {
                RevealEasyTargetAndDecoy();
                return;
            }

            if (difficulty == Difficulty.Medium)
            {
                // On Medium the target is recorded so RetireCurrentTurn can turn it face-down and
                // mark it done.
                _currentTargetPos = FindOuterPositionForIndex(_topCard.GetIndex());
                SetOuterCardCollidersActive(true);
                return;
            }

            SetOuterCardCollidersActive(true);
        }

        private void RevealEasyTargetAndDecoy()
        {
            int targetPos = FindOuterPositionForIndex(_topCard.GetIndex());
            _currentTargetPos = targetPos;
            RevealOuterCard(targetPos);

            int decoyPos = PickEasyDecoy(targetPos);
            _easyDecoyPos = decoyPos;
            if (decoyPos >= 0)
            {
                RevealOuterCard(decoyPos);
            }
        }

        private void RevealOuterCard(int pos)
        {
            _cards[pos].TurnCard();
            _cards[pos].SetColliderActive(true);
            audio1.PlayOneShot(cardTurnClip);
        }

        private void RetireOuterCard(int pos)
        {
            _cards[pos].TurnCard();
            _cards[pos].SetColliderActive(false);
            audio1.PlayOneShot(cardTurnClip);
        }

        private int FindOuterPositionForIndex(int cardIndex)
        {
            for (int i = 0; i < _cards.Length; i++)
            {
                if (_cards[i].GetIndex() == cardIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks uniformly among the other seven slots; returns −1 only when no other card exists.
        /// </summary>
        private int PickEasyDecoy(int excludeTargetPos)
        {
            List<int> candidates = new List<int>();
            for (int i = 0; i < _cards.Length; i++)
            {
                if (i != excludeTargetPos)
                {
                    candidates.Add(i);
                }
            }
            if (candidates.Count <= 0)
            {
                return -1;
            }
            return candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }

        /// <summary>
        /// A partial Fisher–Yates shuffle: each step draws from the slots not yet used. Invalid
        /// counts return a single −1.
        /// </summary>
        private int[] NonRepeatingRandomGenerator(int maxNumber, int noRandomNumbers)
        {
            // Check for invalid input
            if (noRandomNumbers <= 0 || noRandomNumbers > maxNumber)
            {
                return new int[] { -1 };
            }
            int[] result = new int[noRandomNumbers];

            int[] template = new int[maxNumber];
            for (int i = 0; i < maxNumber; ++i)
            {
                template[i] = i;
            }

            //Create random array
            int randomPosition;
            int j = 0;
            for (int i = maxNumber - 1; i >= 0; --i)
            {
                // Random slot in the range 0..i inclusive.
                randomPosition = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f) * i);
                result[j] = template[randomPosition];
                // The drawn value is overwritten by the value at i, which later steps no longer
                // reach, so no value repeats.
                template[randomPosition] = template[i];
                ++j;

                if (j == noRandomNumbers)
                {
                    break;
                }
            }
            return result;
        }
    }
}
