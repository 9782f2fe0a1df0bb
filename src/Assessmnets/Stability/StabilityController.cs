/*
 * Runs a timed stability assessment in which the player object must stay inside a target circle
 * around a center object. Awake configures the shared LocationPointer services, sizes the target
 * from the camera view and wires the buttons. StartAssessment resets the counters and starts a
 * countdown that Update decrements each frame while TrackMetrics accumulates zone time, distance
 * error and quadrant time. When the countdown passes zero, EndAssessment turns the totals into a
 * StabilityEstimation and shows it on the end screen. Finish serializes that result to JSON and
 * uploads it, while Back and Discard restore the menu camera and unload this scene.
 */
using System.Collections.Generic;
using Main;

using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Control;

namespace Assessmnets.Stability
{
    public class StabilityController : MonoBehaviour
    {
        /// <summary>
        /// Assisted mode sets the target diameter to 25% of the view height instead of 33%, and it
        /// selects assessment type 10 instead of 11 when saving.
        /// </summary>
        [Header("Assessment Settings")]
        [SerializeField] private bool isAssistedMode = true;

        /// <summary>
        /// Countdown length in seconds, and also the denominator for every percentage in
        /// EndAssessment.
        /// </summary>
        [SerializeField] private float assessmentDuration = 60f;

        [Header("Scene References")]
        [SerializeField] private GameObject player;
        /// <summary>
        /// Distances are measured from this object's x and y position; z is ignored.
        /// </summary>
        [SerializeField] private GameObject centerObject;
        [SerializeField] private GameObject targetCircleImage;

        // World-space camera for stability task
        [SerializeField] private Camera worldCamera;

        [SerializeField] private UnityEngine.UI.Button startButton;
        [SerializeField] private UnityEngine.UI.Button centerButton;
        [SerializeField] private UnityEngine.UI.Button backButton;
        [SerializeField] private UnityEngine.UI.Button discardButton;
        [SerializeField] private UnityEngine.UI.Button finishButton;
        [SerializeField] private GameObject endScreen;

        /// <summary>
        /// The camera background switches to this color whenever the player is outside the target
        /// radius.
        /// </summary>
        [SerializeField] private Color outOfBoundsColor = Color.red;
        /// <summary>
        /// Replaced in Awake by the camera's own background color, which is restored when the
        /// player re-enters the zone and at the end.
        /// </summary>
        private Color defaultBackgroundColor = Color.white;
        /// <summary>
        /// Within this world-unit distance of the center, a frame's time is split evenly over all
        /// four quadrants.
        /// </summary>
        private readonly float neutralZoneRadius = 0.3f;

        private bool isRunning = false;
        private float timeRemaining;
        private float timeInZone;
        private float totalDistanceError;
        private int frameCount;
        private float timeTopLeft;
        private float timeTopRight;
        private float timeBottomLeft;
        private float timeBottomRight;
        /// <summary>
        /// Set by SetupTargetCircle and not touched by ResetTracking, so it keeps the value
        /// computed in Awake.
        /// </summary>
        private float currentTargetRadius;

        private Camera _camera;

        /// <summary>
        /// Stays null until EndAssessment builds it and is cleared again by ResetTracking.
        /// </summary>
        private StabilityEstimation _estimation = null;

        /// <summary>
        /// The camera must be resolved first because SetupTargetCircle reads its size and the
        /// background color is captured from it.
        /// </summary>
        private void Awake()
        {
            // Prefer an explicitly assigned camera; otherwise fall back to MainCamera.
            _camera = worldCamera != null ? worldCamera : Camera.main;

            // The menu's camera is turned off while this scene is open; ButtonBack turns it back
            // on.
            if (LocationPointer.menuController != null)
            {
                // Turn off main camera
                LocationPointer.menuController.EnableCamera(false);
            }

            if (LocationPointer.dataToMatlab != null)
            {
                // Configures the shared data link for this task using the currently selected arm.
                Control.ROM.MovementSettings movementSettings = new Control.ROM.MovementSettings(
                    DeviceMode.SupportSphere,
                    LocationPointer.dataToMatlab.selectedArm,

                    MovementDirection.BothDirections,
                    JointType.None
                    );

                LocationPointer.dataToMatlab.SetMovement(movementSettings);
            }

            if (LocationPointer.scenarioLoader != null)
            {
                LocationPointer.scenarioLoader.SetAssessment();
            }

            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
                float maxDistance = 300f;
                LocationPointer.handMovementScript.UpdateMaxPositionDistance(maxDistance);
            }

            SetupTargetCircle();
            SetOnClickListeners();

            if (_camera != null)
            {
                // Captured after setup and before any Update can tint the background, so this is
                // the color restored later.
                defaultBackgroundColor = _camera.backgroundColor;
            }
        }

        /// <summary>
        /// Sizes the target circle and stores its world radius for the in-zone test.
        /// </summary>
        private void SetupTargetCircle()
        {
            if (targetCircleImage == null) return;

            // Example: orthographicSize 5 gives a view height of 10, so the assisted diameter is
            // 2.5 and the radius is 1.25, while unassisted gives 3.3 and 1.65.
            float targetScreenPercentage = isAssistedMode ? 0.25f : 0.33f;
            float viewHeight = GetWorldViewHeight();
            float targetDiameter = viewHeight * targetScreenPercentage;
            currentTargetRadius = targetDiameter / 2f;

            var sr = targetCircleImage.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null)
            {
                // The larger sprite dimension is used, so the sprite's widest side matches the
                // target diameter.
                float spriteSize = Mathf.Max(sr.sprite.bounds.size.x, sr.sprite.bounds.size.y);
                // A 1-unit sprite with a 2.5 diameter gets scale 2.5, and a zero-size sprite falls
                // back to scale 1.
                float scale = spriteSize > 0f ? targetDiameter / spriteSize : 1f;
                targetCircleImage.transform.localScale = new Vector3(scale, scale, 1f);
            }
            else
            {
                // No sprite available; scale directly in world units.
                targetCircleImage.transform.localScale = new Vector3(targetDiameter, targetDiameter, 1f);
            }
        }

        /// <summary>
        /// Returns the full visible height in world units for an orthographic camera, which is
        /// twice orthographicSize.
        /// </summary>
        private float GetWorldViewHeight()
        {
            if (_camera != null && _camera.orthographic)
            {
                return _camera.orthographicSize * 2f;
            }

            // Fallback only - likely want a camera assigned for world-space tasks.
            Debug.LogWarning("StabilityController: no orthographic camera assigned/found; falling back to Screen.height, which will not line up with world-space positions.");
            return Screen.height;
        }

        /// <summary>
        /// Buttons left unassigned are skipped, so their actions are unavailable from the UI.
        /// </summary>
        private void SetOnClickListeners() {
            if (startButton != null)
            {
                startButton.onClick.AddListener(StartAssessment);
            }

            if (centerButton != null)
            {
                centerButton.onClick.AddListener(CenterDevice);
            }

            if (backButton != null)
            {
                backButton.onClick.AddListener(ButtonBack);
            }

            if (discardButton != null)
            {
                discardButton.onClick.AddListener(ButtonDiscard);
            }

            if (finishButton != null)
            {
                finishButton.onClick.AddListener(ButtonFinish);
            }
        }

        /// <summary>
        /// Asks the hand-movement service to set the device's current position as its center;
        /// nothing is done when that service is absent.
        /// </summary>
        public void CenterDevice()
        {
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.SetCenter();
            }
        }

        /// <summary>
        /// The start button is disabled so a running assessment cannot be restarted, and isRunning
        /// is set last so Update only starts tracking after the counters are reset.
        /// </summary>
        public void StartAssessment()
        {
            if (startButton != null)
            {
                startButton.interactable = false;
            }

            ResetTracking();
            timeRemaining = assessmentDuration;

            Debug.Log("Assessment duration: " + assessmentDuration);

            isRunning = true;
        }

        /// <summary>
        /// Clears every accumulator and any previous result; the target radius and background color
        /// are left unchanged.
        /// </summary>
        private void ResetTracking() {
            timeInZone = 0f;
            totalDistanceError = 0f;
            frameCount = 0;
            timeTopLeft = 0f;
            timeTopRight = 0f;
            timeBottomLeft = 0f;
            timeBottomRight = 0f;

            _estimation = null;
        }

        /// <summary>
        /// The countdown is decremented before tracking, so the frame that crosses zero is still
        /// counted before EndAssessment stops the run.
        /// </summary>
        void Update()
        {
            if (!isRunning) return;

            timeRemaining -= Time.deltaTime;

            TrackMetrics();

            if (timeRemaining <= 0f) {
                EndAssessment();
            }
        }

        /// <summary>
        /// Each frame adds Time.deltaTime to zone time and to one or all quadrants, and adds its
        /// distance to the error sum.
        /// </summary>
        private void TrackMetrics() {
            // Without both objects the frame contributes nothing, not even to frameCount.
            if (player == null || centerObject == null) return;

            // Simple 2D distance check
            Vector3 playerPos = player.transform.position;
            Vector3 centerPos = centerObject.transform.position;
            // Flattening to x and y keeps depth offsets between the objects out of the distance.
            float distance = Vector2.Distance(new Vector2(playerPos.x, playerPos.y), new Vector2(centerPos.x, centerPos.y));

            // Time in Zone
            if (distance <= currentTargetRadius) {
                timeInZone += Time.deltaTime;
                if (_camera != null) {
                    _camera.backgroundColor = defaultBackgroundColor;
                }
            } else if (_camera != null) {
                _camera.backgroundColor = outOfBoundsColor;
            }

            // Mean Error
            totalDistanceError += distance;
            // The error is summed per frame, so the mean in EndAssessment weights frames equally
            // regardless of their duration.
            frameCount++;

            // Quadrant Time
            float dx = playerPos.x - centerPos.x;
            float dy = playerPos.y - centerPos.y;

            // If inside the neutral zone (approx center region) 25% each, ignoring exact quadrant assignment
            if (distance <= neutralZoneRadius) {
                float split = Time.deltaTime / 4f;
                timeTopLeft += split; timeTopRight += split;
                timeBottomLeft += split; timeBottomRight += split;
            } else if (dx <= 0 && dy >= 0) {
                timeTopLeft += Time.deltaTime;
            } else if (dx > 0 && dy >= 0) {
                timeTopRight += Time.deltaTime;
            } else if (dx <= 0 && dy < 0) {
                timeBottomLeft += Time.deltaTime;
            } else if (dx > 0 && dy < 0) {
                timeBottomRight += Time.deltaTime;
            }
        }

        /// <summary>
        /// Turns the accumulated totals into the result, shows it on the end screen, and leaves
        /// saving to ButtonFinish.
        /// </summary>
        private void EndAssessment() {
            isRunning = false;
            // Percentages are taken against the configured duration rather than the measured
            // elapsed time; a zero duration yields zeros instead of a division by zero.
            float totalTime = assessmentDuration;

            // Example: 45 s in the zone over a 60 s assessment gives 75%.
            float percInZone = totalTime > 0f ? (timeInZone / totalTime) * 100f : 0f;
            // The mean error is in world units per frame and is 0 when no frame was tracked.
            float meanError = frameCount > 0 ? (totalDistanceError / frameCount) : 0f;
            // Each tracked frame adds its whole deltaTime across the four quadrants, so these four
            // percentages sum to roughly 100.
            float percTopLeft = totalTime > 0f ? (timeTopLeft / totalTime) * 100f : 0f;
            float percTopRight = totalTime > 0f ? (timeTopRight / totalTime) * 100f : 0f;
            float percBottomLeft = totalTime > 0f ? (timeBottomLeft / totalTime) * 100f : 0f;
            float percBottomRight = totalTime > 0f ? (timeBottomRight / totalTime) * 100f : 0f;

            _estimation = new StabilityEstimation(
                percInZone,
                meanError,
                percTopLeft,
                percTopRight,
                percBottomLeft,
                percBottomRight
            );

            if (_camera != null) {
                _camera.backgroundColor = defaultBackgroundColor;
            }

            if (endScreen != null) {
                endScreen.SetActive(true);

                // The end screen is expected to carry a StabilityEstimationUI, which receives the
                // same result object that is later saved.
                StabilityEstimationUI ui = endScreen.GetComponent<StabilityEstimationUI>();
                ui.DisplayData(_estimation);
            }
        }

        /// <summary>
        /// Uploads the single result wrapped in a list, so the JSON payload is an array with one
        /// object.
        /// </summary>
        private void SaveAssessmentData() {
            List<StabilityEstimation> _masterList = new List<StabilityEstimation>();
            _masterList.Add(_estimation);

            string str = JsonConvert.SerializeObject(_masterList);

            System.DateTime timeStamp = System.DateTime.Now;
            // The timestamp uses the device's local time in a 24-hour format.
            string timeStampString = timeStamp.ToString("yyyy-MM-dd HH:mm:ss");

            int assessmentType = isAssistedMode ? 10 : 11; // 10 for Assisted, 11 for Unassisted

            // Upload the session to the server.
            if (LocationPointer.connectionTimeoutHandler != null &&
                LocationPointer.currentPatient != null &&
                DBManager.clinicianID != null)
            {
                // On completion the result handler runs and leaves the scene; if the user discards
                // the upload, the discard callback only logs and the scene stays open.
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    DBManager.clinicianID,
                    assessmentType.ToString(),
                    timeStampString,
                    str,
                    endScreen.transform.parent,
                    ResultHandlerCreateAssessmentSession,
                    ()=> { Debug.Log("Stability session creation discarded by user."); }
                    );
            }
            else
            {
                Debug.LogWarning("Required DB connection objects are null, cannot save assessment.");
                // With no connection objects, the handler still runs with null so the scene is
                // unloaded as in the upload path.
                ResultHandlerCreateAssessmentSession(null);
            }
        }

        /// <summary>
        /// The result string is only logged, and the scene is then left through ButtonBack.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            Debug.Log("result:" + result);
            Debug.Log("TODO: Handle result");

            ButtonBack();
        }

        public void ButtonFinish() {
            SaveAssessmentData();
        }

        /// <summary>
        /// Discarding leaves without saving; the computed result is dropped with the scene.
        /// </summary>
        public void ButtonDiscard() {
            ButtonBack();
        }

        /// <summary>
        /// Reverses the camera switch made in Awake and then unloads the scene this controller
        /// belongs to.
        /// </summary>
        public void ButtonBack() {
            // Turn main camera back on
            if (LocationPointer.menuController != null)
            {
                LocationPointer.menuController.EnableCamera(true);
            }

            SceneManager.UnloadSceneAsync(gameObject.scene.name);
        }
    }

    /// <summary>
    /// The public fields are what JsonConvert writes into the uploaded payload.
    /// </summary>
    [System.Serializable]
    public class StabilityEstimation {
        public float timeInZonePercentage;
        public float meanRadialError;
        public float topLeftQuadrantPercentage;
        public float topRightQuadrantPercentage;
        public float bottomLeftQuadrantPercentage;
        public float bottomRightQuadrantPercentage;

        /// <summary>
        /// The parameterless constructor allows an empty instance to be created, for example by a
        /// serializer.
        /// </summary>
        public StabilityEstimation() {}

        public StabilityEstimation(float timeInZone, float meanError, float topLeft, float topRight, float bottomLeft, float bottomRight) {
            timeInZonePercentage = timeInZone;
            meanRadialError = meanError;
            topLeftQuadrantPercentage = topLeft;
            topRightQuadrantPercentage = topRight;
            bottomLeftQuadrantPercentage = bottomLeft;
            bottomRightQuadrantPercentage = bottomRight;
        }
    }

}
