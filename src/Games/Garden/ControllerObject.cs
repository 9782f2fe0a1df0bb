/*
 * Drives the garden's calendar. A step counter, pointInTime, walks through each GardenObject's
 * timeline, and whenever a garden's step matches, the controller either replays that garden's
 * camera trigger in the current month or plays a month-change sequence that reveals the month's
 * plant and advances the month. GardenObjects call NextInTimeline once all their vegetables reach
 * the phase they wait for, and StartScenario calls it at the start of each year. After step 28 the
 * next call awards a bonus and runs a year-change sequence that hides the plants, resets the
 * counter to 0 and starts again from March. PlayerController's showingAnimation flag stays raised
 * for the length of both sequences.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Garden {
    public class ControllerObject : AbstractGameController {
        public GardenObject[] gardenObject;
        public int pointInTime;
        public Animator cameraAnim;
        public GameObject[] plants;
        [SerializeField] private GameObject playerController;
        public GameObject nextMonth;
        public GameObject nextYear;
        public Canvas canvas;
        public Sprite[] monthSprites;

        private static readonly int Back = Animator.StringToHash("Back");
        private static readonly int Wrap = Animator.StringToHash("Wrap");
        private static readonly int Rip = Animator.StringToHash("Rip");

        private Month _currentMonth;
        private bool firstBatchStaretd = false;

        private void Awake() {
            // PlayerController scores its actions through this back-reference.
            playerController.GetComponent<PlayerController>().controller = this;
        }

        private void Start() {
            SetupGameUI();

            foreach (GardenObject garden in gardenObject) {
                // GardenObject.Update returns without advancing the timeline while this reference
                // is null.
                garden.controllerObject = this;
            }

            // With pointInTime still at its inspector value, StartConfig picks the starting month.
            StartConfig();
        }

        public void NextInTimeline() {
            // Steps 0 to 28 are played, and the call after step 28 ends the year instead of
            // advancing.
            if (pointInTime <= 28) {
                foreach (GardenObject garden in gardenObject) {
                    for (int index = 0; index < garden.timeline.Length; index++) {
                        if (garden.timeline[index] != pointInTime) {
                            continue;
                        }
                        
                        // The garden's step falls in the month already shown, so there is no
                        // calendar animation, only its camera trigger. The first such match only
                        // sets firstBatchStaretd and scores nothing, and later ones give 50.
                        if (_currentMonth == garden.months[index]) {
                            if (!firstBatchStaretd) {
                                firstBatchStaretd = true;
                            } else {
                                AddScore(50);
                            }
                            cameraAnim.SetTrigger(garden.trigger);
                        } else {
                            // A new month is due. The current month's plant is shown, the calendar
                            // gets the old month number, and only then is _currentMonth advanced.
                            plants[(int)_currentMonth].SetActive(true);
                            StartCoroutine(ChangeMonth(garden.trigger, (int)_currentMonth));
                            _currentMonth = NextMonth(_currentMonth);
                        }
                    }
                }

                pointInTime++;
            } else {
                AddScore(100);
                StartCoroutine(ChangeYear());
            }
        }

        public override void StartScenario() {
            base.StartScenario();

            // Raised before NextInTimeline, so after ChangeYear resets it to 0 the year resumes at
            // step 1.
            pointInTime++;
            NextInTimeline();
        }

        private static Month NextMonth(Month m) {
            int num = (int)m;
            num++;

            // Wraps at 10: a month whose value is 9 becomes 10, which is replaced by 2.
            if (num == 10) {
                num = 2;
            }

            return (Month)num;
        }

        /// <summary>
        /// The sequence takes about 14 seconds. The camera goes back, a calendar shows sprite m+1
        /// beneath sprite m, the top page is ripped, then the camera wraps and returns to the
        /// garden's own trigger.
        /// </summary>
        private IEnumerator ChangeMonth(string trigger, int m) {
            playerController.GetComponent<PlayerController>().showingAnimation = true;
            AddScore(75);
            cameraAnim.SetTrigger(Back);
            yield return new WaitForSeconds(2);
            GameObject cal = Instantiate(nextMonth, canvas.transform);
            cal.transform.GetChild(1).GetComponent<Image>().sprite = monthSprites[(m + 1)];
            cal.transform.GetChild(2).GetComponent<Image>().sprite = monthSprites[m];
            yield return new WaitForSeconds(1);
            cal.transform.GetChild(2).GetComponent<Animator>().SetTrigger(Rip);
            yield return new WaitForSeconds(3);
            Destroy(cal);
            cameraAnim.SetTrigger(Wrap);
            yield return new WaitForSeconds(8);
            cameraAnim.SetTrigger(Back);
            cameraAnim.SetTrigger(trigger);
            playerController.GetComponent<PlayerController>().showingAnimation = false;
        }

        /// <summary>
        /// Rips calendar children 6 down to 2, one per second, then hides all plants. StartConfig
        /// runs with pointInTime at 0 so the month resets to March before StartScenario plays step
        /// 1.
        /// </summary>
        private IEnumerator ChangeYear() {
            playerController.GetComponent<PlayerController>().showingAnimation = true;
            cameraAnim.SetTrigger(Back);
            yield return new WaitForSeconds(2);
            GameObject cal = Instantiate(nextYear, canvas.transform);
            for (int i = 6; i > 1; i--) {
                cal.transform.GetChild(i).GetComponent<Animator>().SetTrigger(Rip);
                yield return new WaitForSeconds(1);
            }
            foreach (GameObject plant in plants) {
                plant.SetActive(false);
            }
            yield return new WaitForSeconds(2);
            Destroy(cal);
            pointInTime = 0;
            StartConfig();
            StartScenario();
            playerController.GetComponent<PlayerController>().showingAnimation = false;
        }

        /// <summary>
        /// At 0 the month is March. Otherwise it is the month paired with this step in the last
        /// garden whose timeline contains it, and if none contains it the month stays as it was.
        /// </summary>
        private void StartConfig() {
            if (pointInTime == 0) {
                _currentMonth = Month.March;
            } else {
                foreach (GardenObject garden in gardenObject) {
                    for (int index = 0; index < garden.timeline.Length; index++) {
                        if (garden.timeline[index] == pointInTime) {
                            _currentMonth = garden.months[index];
                        }
                    }
                }
            }
        }
    }
}
