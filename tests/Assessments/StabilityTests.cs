using System.Collections.Generic;
using Assessmnets.Stability;
using Control;
using Newtonsoft.Json;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Assessments
{
    /// <summary>
    /// Stability assisted and Stability unassisted: the support sphere's tilt moves the
    /// cursor; over 60 s the time inside the target circle (a quarter, or a third, of the view
    /// high), the time per quadrant and the mean distance from the centre are saved.
    /// </summary>
    public class StabilityTests : AssessmentTest
    {
        /// <summary>The cursor's world units per degree of tilt (the scene's position multiplier).</summary>
        private const float Multiplier = 0.1f;
        private static readonly Quaternion Rest = Quaternion.Euler(8f, 25f, -4f);

        private Camera view;
        private GameObject setup, circle, endScreen;
        private Button continueButton, centerButton, startButton, finishButton;

        /// <summary>
        /// 15 s each: near the centre (neutral zone), up right inside the circle, down left at
        /// 1.56 (outside the assisted circle of radius 1.25, inside the unassisted 1.65), up left
        /// inside.
        /// </summary>
        [Theory]
        [InlineData(true, global::Assessments.Stability_Assisted, 75f)]
        [InlineData(false, global::Assessments.Stability_Unassisted, 100f)]
        public void HoldingTheCursorInTheCircleForAMinuteIsSaved(bool assisted, global::Assessments assessment, float inZone)
        {
            LocationPointer.dataFromMatlab.handRotation = Rest;
            StartAssessment(assessment, () => BuildScene(assisted));
            Assert.Equal(DeviceMode.SupportSphere, LocationPointer.handMovementScript.deviceModeValue);
            Assert.Equal(assisted ? 2.5f : 3.3f, circle.transform.localScale.x, 4);
            continueButton.onClick.Invoke();
            Assert.False(setup.activeSelf);
            // The patient rests on the sphere, the clinician centres the device there and starts.
            centerButton.onClick.Invoke();
            startButton.onClick.Invoke();

            Color background = view.backgroundColor;
            Tilt(1f, -1f, 900);
            Tilt(6f, 6f, 900);
            Tilt(-11f, -11f, 900);
            Assert.Equal(assisted ? Color.red : background, view.backgroundColor);
            Tilt(-5f, 5f, 1);
            RunUntil(() => endScreen.activeSelf, "the end of the minute", 16f);
            Assert.Equal(background, view.backgroundColor);
            Assert.Equal(inZone.ToString("F1") + "%", Fields.Get<TextMeshProUGUI>(endScreen.GetComponent<StabilityEstimationUI>(), "_timeInZonePercentage").text);

            finishButton.onClick.Invoke();
            AssessmentSessionRow row = Saved(assessment);
            StabilityEstimation saved = Assert.Single(JsonConvert.DeserializeObject<List<StabilityEstimation>>(row.ResultData));
            Assert.Equal(inZone, saved.timeInZonePercentage, 0.05f);
            // The neutral zone's 15 s count a quarter in each quadrant: 18.75 s = 31.25 %, 3.75 s = 6.25 %.
            Assert.Equal(31.25f, saved.topLeftQuadrantPercentage, 0.05f);
            Assert.Equal(31.25f, saved.topRightQuadrantPercentage, 0.05f);
            Assert.Equal(31.25f, saved.bottomLeftQuadrantPercentage, 0.05f);
            Assert.Equal(6.25f, saved.bottomRightQuadrantPercentage, 0.05f);
            float mean = (Mathf.Sqrt(2f) * (1f + 6f + 11f + 5f) * Multiplier) / 4f;
            Assert.Equal(mean, saved.meanRadialError, 0.005f);
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The sphere tilted by (x, y) degrees from where it was centred, for the given frames.</summary>
        private static void Tilt(float x, float y, int frames)
        {
            LocationPointer.dataFromMatlab.handRotation = Quaternion.Euler(y, 0f, -x) * Rest;
            Engine.Step(frames);
        }

        /// <summary>
        /// The Stability scene: its orthographic camera, the centre and the target circle (a sprite
        /// one unit across), the cursor, the setup panel with its video, the Center, Start, Back,
        /// Discard and Finish buttons and the end screen with the results.
        /// </summary>
        private void BuildScene(bool assisted)
        {
            GameObject cameraObject = new GameObject("Stability Camera");
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            view = cameraObject.AddComponent<Camera>();
            view.orthographic = true;
            view.aspect = 16f / 9f;
            view.backgroundColor = Color.white;
            GameObject center = new GameObject("Center");
            circle = Child(center, "Target Circle");
            circle.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            // The cursor before the controller: it moves before the controller measures, each frame.
            GameObject player = new GameObject("Player");
            Wire(player.AddComponent<StabilityPlayerController>(), "positionMultiplier", Multiplier, "_mainCamera", view);

            GameObject canvas = new GameObject("Canvas");
            endScreen = Hidden(canvas, "End Screen");
            Wire(endScreen.AddComponent<StabilityEstimationUI>(), "_timeInZonePercentage", Ui<TextMeshProUGUI>(endScreen, "Time In Zone"),
                "_meanRadialError", Ui<TextMeshProUGUI>(endScreen, "Mean Radial Error"), "_topLeftQuadrantPercentage", Ui<TextMeshProUGUI>(endScreen, "Top Left"),
                "_topRightQuadrantPercentage", Ui<TextMeshProUGUI>(endScreen, "Top Right"), "_bottomLeftQuadrantPercentage", Ui<TextMeshProUGUI>(endScreen, "Bottom Left"),
                "_bottomRightQuadrantPercentage", Ui<TextMeshProUGUI>(endScreen, "Bottom Right"));
            StabilityController controller = Wire(new GameObject("Stability").AddComponent<StabilityController>(), "isAssistedMode", assisted,
                "player", player, "centerObject", center, "targetCircleImage", circle, "worldCamera", view,
                "startButton", startButton = Ui<Button>(canvas, "Start"), "centerButton", centerButton = Ui<Button>(canvas, "Center"),
                "backButton", Ui<Button>(canvas, "Back"), "discardButton", Ui<Button>(endScreen, "Discard"),
                "finishButton", finishButton = Ui<Button>(endScreen, "Finish"), "endScreen", endScreen);

            setup = Child(canvas, "Setup");
            StabilitySetup panel = Wire(setup.AddComponent<StabilitySetup>(), "_videoPlayer", Ui<VideoPlayer>(setup, "Video"), "stabilityController", controller);
            continueButton = Wired(setup, "Continue", panel.ButtonContinue);
            Wired(setup, "Return", panel.ButtonReturn);
        }
    }
}
