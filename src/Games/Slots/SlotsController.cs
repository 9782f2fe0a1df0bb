/*
 * Runs a three-reel slot machine driven by hand movement. Update reads one motion value. A swing
 * above 0.5 followed by a drop below -0.8, with all rows stopped, starts the PullHandle animation.
 * That animation raises the static HandlePulled event midway. While any row is moving, the prize
 * is hidden and reset. Once all three are stopped, CheckResults scores the symbols exactly once
 * and the prize text is shown. Matches also start a blinking light coroutine.
 */
using System;
using System.Collections;
using Games;
using Games.Snowball;
using UnityEngine;
using Control;
using UnityEngine.SceneManagement;
using TMPro;

namespace Games.Slots
{
    public class SlotsController : AbstractGameController
    {
        [SerializeField] private TextMeshProUGUI prizeText;

        [SerializeField] private Row[] rows;

        [SerializeField] Transform handle;
        [SerializeField] Transform jackpotLights;

        private int _prizeValue;
        private bool _resultChecked;
        /// <summary>
        /// Initialised with an empty handler so Invoke never finds the event empty when nobody has
        /// subscribed; being static, it is shared by every controller instance.
        /// </summary>
        public static event Action HandlePulled = () => { };
        /// <summary>
        /// Cleared when a pull starts and restored only at the end of PullHandle, so no second pull
        /// can begin during the handle animation.
        /// </summary>
        private bool _doOnce = true;
        /// <summary>
        /// Arms the next pull; the hand must rise above 0.5 before each pull, so holding it low
        /// cannot trigger repeated pulls.
        /// </summary>
        private bool _fullMove = true;

        private int _score;

        private void Awake()
        {
            _score = 0;
        }

        void Start()
        {
            SetupGameUI();
        }

        void Update()
        {
            _gameUI.UpdateScore(_score);

            // Joint mode uses the filtered rotation, any other mode the filtered vertical
            // position; both are compared against the same 0.5 and -0.8 thresholds.
            float measure = LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode
                ? LocationPointer.handMovementScript.filteredRotation
                : LocationPointer.handMovementScript.filteredPosition.y;
            if (measure > 0.5)
            {
                _fullMove = true;
            }

            if (measure < -0.8)
            {
                if (rows[0].rowStopped && rows[1].rowStopped && rows[2].rowStopped && _doOnce && _fullMove)
                {
                    StartCoroutine("PullHandle");
                    _doOnce = false;
                    _fullMove = false;
                }
            }

            // Any spinning row hides the prize and clears _resultChecked, which lets the next full
            // stop be scored.
            if (rows[0].rowStopped == false || rows[1].rowStopped == false || rows[2].rowStopped == false)
            {
                _prizeValue = 0;
                prizeText.enabled = false;
                _resultChecked = false;
            }

            // _resultChecked makes this block run once per stop, so the score is not added again
            // every frame while the reels rest.
            if (rows[0].rowStopped && rows[1].rowStopped && rows[2].rowStopped && _resultChecked == false)
            {
                CheckResults();
                prizeText.enabled = true;
                prizeText.text = "Prize: " + _prizeValue;
            }
        }

        /// <summary>
        /// Turns the handle by 0, 5 and 10 degrees at 0.1-second steps (15 degrees total), fires
        /// HandlePulled, then turns it back by the same amounts. The whole pull takes about 0.6
        /// seconds.
        /// </summary>
        IEnumerator PullHandle()
        {
            int i = 0;

            while (i < 15)
            {
                handle.Rotate(0, 0, i);

                yield return new WaitForSeconds(0.1f);

                i += 5;
            }

            HandlePulled.Invoke();

            i = 0;

            while (i < 15)
            {
                handle.Rotate(0, 0, -i);

                yield return new WaitForSeconds(0.1f);

                i += 5;
            }

            _doOnce = true;
        }

        /// <summary>
        /// Fades every child of jackpotLights to full alpha and back over 0.5 seconds each way,
        /// three times, for about three seconds in all.
        /// </summary>
        IEnumerator LightJackpot()
        {
            int i = 0;
            while (i < 3)
            {
                for (int j = 0; j < jackpotLights.childCount; j++)
                {
                    LeanTween.alpha(jackpotLights.GetChild(j).gameObject, 1f, 0.5f);
                }

                yield return new WaitForSeconds(0.5f);

                for (int j = 0; j < jackpotLights.childCount; j++)
                {
                    LeanTween.alpha(jackpotLights.GetChild(j).gameObject, 0f, 0.5f);
                }

                yield return new WaitForSeconds(0.5f);

                i++;
            }
        }

        /// <summary>
        /// Three equal symbols pay the higher table and add 20 to the score. Otherwise the pairs
        /// are tried in the order rows 0–1, 0–2 and 1–2, with the first match paying the lower
        /// table and adding 10. For example, Cherry, Cherry, Lemon gives a prize of 2000 and a
        /// score of +10. A symbol missing from the switch leaves _prizeValue at the 0 set while
        /// spinning, but still adds to the score and lights the jackpot.
        /// </summary>
        private void CheckResults()
        {
            if (rows[0].stoppedSlot == rows[1].stoppedSlot && rows[1].stoppedSlot == rows[2].stoppedSlot)
            {
                switch (rows[0].stoppedSlot)
                {
                    case "Diamond":
                        _prizeValue = 200;
                        break;
                    case "Crown":
                        _prizeValue = 400;
                        break;
                    case "Melon":
                        _prizeValue = 600;
                        break;
                    case "Bar":
                        _prizeValue = 800;
                        break;
                    case "Seven":
                        _prizeValue = 1500;
                        break;
                    case "Cherry":
                        _prizeValue = 3000;
                        break;
                    case "Lemon":
                        _prizeValue = 5000;
                        break;
                }

                _score += 20;
                StartCoroutine(LightJackpot());
            }
            else if (rows[0].stoppedSlot == rows[1].stoppedSlot)
            {
                switch (rows[0].stoppedSlot)
                {
                    case "Diamond":
                        _prizeValue = 100;
                        break;
                    case "Crown":
                        _prizeValue = 300;
                        break;
                    case "Melon":
                        _prizeValue = 500;
                        break;
                    case "Bar":
                        _prizeValue = 700;
                        break;
                    case "Seven":
                        _prizeValue = 1000;
                        break;
                    case "Cherry":
                        _prizeValue = 2000;
                        break;
                    case "Lemon":
                        _prizeValue = 4000;
                        break;
                }

                _score += 10;
                StartCoroutine(LightJackpot());
            }
            else if (rows[0].stoppedSlot == rows[2].stoppedSlot)
            {
                switch (rows[0].stoppedSlot)
                {
                    case "Diamond":
                        _prizeValue = 100;
                        break;
                    case "Crown":
                        _prizeValue = 300;
                        break;
                    case "Melon":
                        _prizeValue = 500;
                        break;
                    case "Bar":
                        _prizeValue = 700;
                        break;
                    case "Seven":
                        _prizeValue = 1000;
                        break;
                    case "Cherry":
                        _prizeValue = 2000;
                        break;
                    case "Lemon":
                        _prizeValue = 4000;
                        break;
                }

                _score += 10;
                StartCoroutine(LightJackpot());
            }
            else if (rows[1].stoppedSlot == rows[2].stoppedSlot)
            {
                switch (rows[1].stoppedSlot)
                {
                    case "Diamond":
                        _prizeValue = 100;
                        break;
                    case "Crown":
                        _prizeValue = 300;
                        break;
                    case "Melon":
                        _prizeValue = 500;
                        break;
                    case "Bar":
                        _prizeValue = 700;
                        break;
                    case "Seven":
                        _prizeValue = 1000;
                        break;
                    case "Cherry":
                        _prizeValue = 2000;
                        break;
                    case "Lemon":
                        _prizeValue = 4000;
                        break;
                }

                _score += 10;
                StartCoroutine(LightJackpot());
            }

            // Set even when nothing matched, so a losing spin is also evaluated only once.
            _resultChecked = true;
        }
    }
}
