/*
 * Starts a game through ScenarioLoader, using a scene and a GameUI prefab built in the test, and
 * drives the range-of-motion screen. It then checks the values HandMovementScript derives from
 * that screen. StartGame writes the arm, mode and joint before SetGame, waits for the controller
 * and steps three frames before reading the UI. One test covers the position square and force
 * steps in a hand mode, and the other covers the rotation handles in joint mode.
 */
using Control;
using Control.Games;
using Control.Positioning;
using Games;
using Games.BlockBreaker;
using Games.Snowball;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Menus
{
    /// <summary>
    /// The range-of-motion screen a game opens before it starts: the position square and force
    /// step (hand modes) and the rotation handles (joint mode), and what the hand movement makes of them.
    /// </summary>
    public class RangeOfMotionTests : WebTest
    {
        /// <summary>
        /// Hand is read from LocationPointer on every access, not cached.
        /// </summary>
        private static HandMovementScript Hand => LocationPointer.handMovementScript;

        /// <summary>
        /// Starts the game as a single game in the mode, the right elbow chosen, with its scene
        /// holding the game's controller and the in-game UI prefab; returns the UI once shown.
        /// </summary>
        private GameUI StartGame<T>(TherapyScenarios scenario, DeviceMode mode) where T : AbstractGameController
        {
            // This runs before SetGame, which is then called on LocationPointer.scenarioLoader.
            App.AddScenarioLoader();
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Right;
            LocationPointer.dataToMatlab.deviceMode = mode;
            LocationPointer.dataToMatlab.jointOfInterest = JointType.ElbowFlexionExtension;
            GameObject ui = GameUIPrefab();
            // The builder is registered under the scenario's scene name, so it runs only when the
            // loader loads that scene. The UI prefab is built once, before it.
            Scenes.Register(ScenarioInformation.GetSceneName(scenario), () =>
            {
                GameObject game = new GameObject(scenario.ToString());
                Wire(game.AddComponent<T>(), "_gameUIPrefab", ui, "_audioListener", game.AddComponent<AudioListener>());
            });
            LocationPointer.scenarioLoader.SetGame(new GameElement(scenario, 300, Difficulty.Medium, JointType.ElbowFlexionExtension, -1));
            RunUntil(() => LocationPointer.scenarioLoader.gameControler != null, "the game");
            // The UI is read only after three more frames have run past the controller's arrival.
            Engine.Step(3);
            return LocationPointer.scenarioLoader.gameControler.GetComponentInChildren<GameUI>();
        }

        /// <summary>The overlay and the range-of-motion screen with its position (and force) and rotation setters.</summary>
        private static GameObject GameUIPrefab() => Engine.Prefab("GameUI", ui =>
        {
            GameUI gameUI = ui.AddComponent<GameUI>();
            GameObject overlay = Child(ui, "Overlay");
            gameUI.gameOverlay = Wire(overlay.AddComponent<GameOverlay>(), "_timeTMP", Ui<TextMeshProUGUI>(overlay, "Time"), "_scoreTMP", Ui<TextMeshProUGUI>(overlay, "Score"));
            GameObject rom = Child(ui, "ROM");

            GameObject position = Child(rom, "Position");
            ROM2DMovementAdjuster adjuster = Wire(position.AddComponent<ROM2DMovementAdjuster>(), "_selectedRomBar", Child(position, "Bar").GetComponent<RectTransform>(),
                "_selectedRomSquare", Child(position, "Square").GetComponent<RectTransform>());
            GameObject forceObject = Child(position, "Force");
            ForceSetter force = Wire(forceObject.AddComponent<ForceSetter>(), "_blueForce", Ui<Image>(forceObject, "Blue").GetComponent<RectTransform>(),
                "_whiteIndicator", Child(forceObject, "White").GetComponent<RectTransform>());
            GameObject bar = Child(position, "ForceBar");
            bar.AddComponent<Image>();
            Ui<Image>(bar, "Fill");
            Wire(position.AddComponent<ROM2DMovementSetter>(), "_movementAdjuster", adjuster, "_force", force, "_forceBar", bar,
                "_forceIncrease", Ui<Button>(position, "ForcePlus"), "_forceDecrease", Ui<Button>(position, "ForceMinus"), "_selectedForce", Ui<Image>(position, "Selected"));

            GameObject rotation = Child(rom, "Rotation");
            GameObject dial = Child(rotation, "Dial");
            ButtonRotation Handle(string name)
            {
                // Each handle sits 100 units right of the dial's centre and has its own stick
                // beside it. A drag target (50, 86.6025) is therefore 100 units out at 60 degrees.
                GameObject handle = Child(dial, name);
                handle.transform.localPosition = new Vector3(100, 0, 0);
                return Wire(handle.AddComponent<ButtonRotation>(), "_stickTransform", Child(dial, name + "Stick").GetComponent<RectTransform>());
            }
            Wire(rotation.AddComponent<RotationMovementAdjuster>(), "_topButton", Handle("Top"), "_lowerButton", Handle("Lower"),
                "_angleText", Ui<TextMeshProUGUI>(rotation, "Angle"));

            // Both setters are wired, and the mode decides which one is shown; the tests assert
            // the active one.
            gameUI.romSetter = Wire(rom.AddComponent<RangeOfMotionSetter>(), "_positionRomSetter", position, "_rotationSetter", rotation,
                "_backButton", Ui<Button>(rom, "Back"), "_forwardButton", Ui<Button>(rom, "Forward"));
        });

        [Fact]
        public void PositionSquareAndForceStepSetTheHandsRangeAndSqueezeThreshold()
        {
            GameUI ui = StartGame<SnowballMain>(TherapyScenarios.Snowball, DeviceMode.VerticalBimanual);
            GameObject position = Fields.Get<GameObject>(ui.romSetter, "_positionRomSetter");
            // While the screen is open the time scale is 0, and it returns to 1 after Forward.
            Assert.Equal((true, false, 0f), (position.activeSelf, Fields.Get<GameObject>(ui.romSetter, "_rotationSetter").activeSelf, Time.timeScale));
            ROM2DMovementAdjuster square = position.GetComponent<ROM2DMovementAdjuster>();
            ForceSetter force = position.GetComponentInChildren<ForceSetter>();
            Assert.True(Fields.Get<Button>(position.GetComponent<ROM2DMovementSetter>(), "_forceIncrease").interactable);
            // The menu's steps: ROM 1 (300 px), force 1.
            Assert.Equal((300f, 300f / 3000f, 2.4f), (square.GetSize(), Hand.maxPositionDistance, Hand.forceTreshold));

            // The net change is one step up. The square grows from 300 to 350, a step of 50 px.
            // Two force raises take the increment from 1 to 3 and the threshold from 2.4 to 7.2,
            // which is 2.4 per step.
            square.IncreaseROM();
            square.IncreaseROM();
            square.DecreaseROM();
            force.RaiseWhiteLine();
            force.RaiseWhiteLine();
            Assert.Equal((350f, 2, 3), (square.GetSize(), App.Menu.ROMIncrement, App.Menu.forceIncrement));
            Assert.Equal(350f / 3000f, Hand.maxPositionDistance, 6);
            Assert.Equal(7.2f, Hand.forceTreshold, 5);

            Fields.Get<Button>(ui.romSetter, "_forwardButton").onClick.Invoke();
            Assert.Equal((false, 1f, true), (ui.romSetter.gameObject.activeSelf, Time.timeScale, LocationPointer.scenarioLoader.isROMSet));
            // A hand a quarter of the square right of the centre and far below it; a squeeze just under, then over, the threshold.
            App.Device.handPosition = new Vector3(350f / 6000f, -1f, 0f);
            // A force of 7 is under the 7.2 threshold, and 7.5 is over it.
            App.Device.localForce = new Vector3(0f, -7f, 0f);
            Engine.Step();
            Assert.Equal(0.5f, Hand.normalizedPosition.x, 4);
            Assert.Equal(-1f, Hand.normalizedPosition.y, 4);
            Assert.False(Hand.isForcePressed);
            App.Device.localForce = new Vector3(0f, -7.5f, 0f);
            Engine.Step();
            Assert.True(Hand.isForcePressed);
            Assert.Empty(Logs.Errors);
        }

        [Fact]
        public void RotationHandlesSetTheHalfAngleTheJointIsNormalizedBy()
        {
            GameUI ui = StartGame<BlockBreakerMain>(TherapyScenarios.BlockBreaker, DeviceMode.JointMode);
            GameObject rotation = Fields.Get<GameObject>(ui.romSetter, "_rotationSetter");
            Assert.Equal((false, true), (Fields.Get<GameObject>(ui.romSetter, "_positionRomSetter").activeSelf, rotation.activeSelf));
            RotationMovementAdjuster adjuster = rotation.GetComponent<RotationMovementAdjuster>();
            // The menu's range: the handles at +45 and -45 degrees.
            Assert.Equal(45f * Mathf.Deg2Rad, Hand.maxHalfAngle, 4);
            // The text shows the full range, twice the 45 degree half angle.
            Assert.Equal("90°", Fields.Get<TextMeshProUGUI>(adjuster, "_angleText").text);

            // The top handle dragged to 60 degrees: a 105 degree range centred on 7.5 degrees.
            GameObject top = Fields.Get<ButtonRotation>(adjuster, "_topButton").gameObject;
            Transform dial = top.transform.parent;
            Pointer.BeginDrag(top, Pointer.Event(top.transform.position));
            // Dragging the top handle to 60 degrees gives a range of 60 − (−45) = 105. The half
            // angle is 52.5 and the centre is (60 − 45)/2 = 7.5.
            Pointer.Drag(top, Pointer.Event(dial.TransformPoint(new Vector3(50f, 86.6025f, 0f))));
            Engine.Step(2);
            Assert.Equal("105°", Fields.Get<TextMeshProUGUI>(adjuster, "_angleText").text);
            Assert.Equal(52.5f * Mathf.Deg2Rad, Hand.maxHalfAngle, 4);
            // The menu keeps the same half angle, so a later screen can start from it.
            Assert.Equal(Hand.maxHalfAngle, App.Menu.ROMRotationMaxHalfAngle);

            // The right elbow halfway from the centre to the top of the range.
            App.Device.elbowAngle = (7.5f + 26.25f) * Mathf.Deg2Rad;
            Engine.Step();
            Assert.Equal(0.5f, Hand.normalizedRotation, 3);
            Assert.Empty(Logs.Errors);
        }
    }
}
