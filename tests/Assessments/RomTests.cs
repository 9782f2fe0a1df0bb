/*
 * Drives the ROM elbow and shoulder assessments end to end. Open fixes the joint and the rest
 * angle, starts the assessment with BuildScene as the scene's builder and presses Start. Move
 * writes the device's angle over ten frames and then holds it, and Finish presses Save and Finish,
 * then reads the stored row back as JSON. The fields joint, rest and angle are shared by Open,
 * Move and Device, so Open must run before any Move.
 */
using System;
using Assessmnets.ROM;
using Control;
using Newtonsoft.Json;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Assessments
{
    /// <summary>
    /// ROM elbow and ROM shoulder flexion/extension: GenericJointROM reads the joint's angle
    /// from the device's joint fields (JointMode), zeroed at Start; an angle held still for 3.3 s
    /// becomes the best flexion (positive) or extension (negative), saved as AssessmentROMData.
    /// </summary>
    public class RomTests : AssessmentTest
    {
        /// <summary>
        /// joint picks which device field Device writes. rest is the joint's rest angle in radians,
        /// and every reported angle is offset from it. angle is the last target Move reached, in
        /// degrees from the start.
        /// </summary>
        private JointType joint;
        private float rest;
        private float angle;
        /// <summary>
        /// These three are assigned by BuildScene when the assessment's scene loads, and stay null
        /// until then.
        /// </summary>
        private AssessmentROMModelJointController rightModel;
        private Button action;
        private ROMResultsCard results;

        [Fact]
        public void ElbowFlexionHeldLongEnoughIsSavedWithoutExtension()
        {
            // With a rest of 0.35 rad, the later 95.7 degree hold reports 0.35 + 95.7 × π/180 ≈
            // 2.02 rad.
            Open(JointType.ElbowFlexionExtension, 0.35f);
            TextMeshProUGUI best = Fields.Get<TextMeshProUGUI>(rightModel, "_maxPositiveAngleText");
            // Held 1 s only: not an angle yet.
            Move(130.4f, 1f);
            // Returning to 0 between holds makes the next ramp start from the start angle, because
            // Move interpolates from the last target.
            Move(0f, 0.5f);
            Assert.False(best.gameObject.activeSelf);
            Move(95.7f, 4f);
            // A 95.7 degree hold shows as "95°", so the fraction is dropped rather than rounded up
            // to 96.
            Assert.Equal(("95°", true), (best.text, best.gameObject.activeSelf));
            // For the elbow, flexion alone enables the action button. The shoulder test asserts it
            // stays disabled until an extension is held too.
            Assert.True(action.interactable);
            // A smaller flexion, then the elbow stretched past its start: neither changes the result.
            Move(0f, 0.5f);
            Move(80.3f, 4f);
            Move(-12f, 4f);

            // Passing null for the extension makes Finish check that the second value is hidden.
            // The saved negative angle then stays 0.
            AssessmentROMData saved = Finish(global::Assessments.ROM_Elbow_Flexion_Extension, "95°", null);
            Assert.Equal((95f, 0f), (saved.positiveAngle, saved.negativeAngle));
        }

        [Fact]
        public void ShoulderSavesOnlyOnceFlexionAndExtensionAreBothHeld()
        {
            // The shoulder rest is 1.39 + 0.2 = 1.59 rad, written into the x component of
            // shoulderAngles.
            Open(JointType.ShoulderFlexionExtension, 1.39f + 0.2f);
            Move(120.4f, 4f);
            Assert.Equal("120°", Fields.Get<TextMeshProUGUI>(rightModel, "_maxPositiveAngleText").text);
            Assert.False(action.interactable);
            Move(0f, 0.5f);
            Move(-35.8f, 4f);
            // A hold at -35.8 degrees is shown as "35°" and saved as 35. The sign and the fraction
            // are both dropped.
            Assert.Equal("35°", Fields.Get<TextMeshProUGUI>(rightModel, "_maxNegativeAngleText").text);
            Assert.True(action.interactable);

            AssessmentROMData saved = Finish(global::Assessments.ROM_Shoulder_Flexion_Extension, "120°", "35°");
            Assert.Equal((120f, 35f), (saved.positiveAngle, saved.negativeAngle));
        }

        /// <summary>
        /// The controller is read through the results card's reference, so it is usable only after
        /// BuildScene has set results.
        /// </summary>
        private GenericJointROM Controller => results.controller;

        /// <summary>
        /// The device reports the joint at rest (radians in its joint field); the assessment opens
        /// and its Start button zeroes the angle there.
        /// </summary>
        private void Open(JointType type, float restRadians)
        {
            joint = type;
            rest = restRadians;
            angle = 0f;
            // The rest angle is reported before the assessment starts, so the first reading the
            // scene takes is already at rest.
            Device(0f);
            global::Assessments assessment = type == JointType.ElbowFlexionExtension
                ? global::Assessments.ROM_Elbow_Flexion_Extension : global::Assessments.ROM_Shoulder_Flexion_Extension;
            // BuildScene is only registered here. It runs when StartAssessment loads the scene for
            // that assessment.
            StartAssessment(assessment, () => BuildScene(AssessmentInformation.GetScene(assessment)));
            Assert.Equal((DeviceMode.JointMode, type), (LocationPointer.dataToMatlab.deviceMode, LocationPointer.dataToMatlab.jointOfInterest));
            Assert.Equal("Start", Fields.Get<TextMeshProUGUI>(Controller, "_actionButtonText").text);
            action.onClick.Invoke();
        }

        /// <summary>The joint moves to the angle (degrees from the start) in 10 frames, then stays there.</summary>
        private void Move(float degrees, float holdSeconds)
        {
            float from = angle;
            for (int i = 1; i <= 10; i++)
            {
                // Frame i reports from + (degrees − from) × i/10. A ramp from 0 to 95.7 reports
                // 9.57, 19.14 and so on, reaching exactly 95.7 on frame 10. The hold then writes
                // nothing more.
                Device(from + (degrees - from) * i / 10f);
                Engine.Step();
            }
            // angle is updated only after the ramp, so the next Move starts from this target.
            angle = degrees;
            Engine.RunFor(holdSeconds);
        }

        private void Device(float degrees)
        {
            // The degrees are added to the rest in radians. With a rest of 0.35 and −12 degrees,
            // this gives 0.35 − 0.209 ≈ 0.141 rad.
            float radians = rest + degrees * Mathf.Deg2Rad;
            if (joint == JointType.ElbowFlexionExtension)
            {
                LocationPointer.dataFromMatlab.elbowAngle = radians;
            }
            else
            {
                // A new vector is written each frame with only x set, so y and z are always 0.
                LocationPointer.dataFromMatlab.shoulderAngles = new Vector3(radians, 0f, 0f);
            }
        }

        /// <summary>Save shows the results card; its Finish saves and closes the assessment.</summary>
        private AssessmentROMData Finish(global::Assessments assessment, string flexion, string extension)
        {
            // The button must read Save here. Pressing it in any other state would test a
            // different step.
            Assert.Equal("Save", Fields.Get<TextMeshProUGUI>(Controller, "_actionButtonText").text);
            action.onClick.Invoke();
            Assert.True(results.gameObject.activeSelf);
            Assert.Equal(flexion, Fields.Get<TextMeshProUGUI>(results, "firstAngleValue").text);
            TextMeshProUGUI second = Fields.Get<TextMeshProUGUI>(results, "secondAngleValue");
            // The second value is expected to be visible only when an extension is passed.
            Assert.Equal(extension != null, second.gameObject.activeSelf);
            if (extension != null)
            {
                Assert.Equal(extension, second.text);
            }
            Fields.Get<Button>(results, "finishAssessmentButton").onClick.Invoke();
            // Saved returns the stored session row, and ResultData holds the JSON that is
            // deserialized below.
            AssessmentSessionRow row = Saved(assessment);
            Assert.Empty(Logs.Errors);
            return JsonConvert.DeserializeObject<AssessmentROMData>(row.ResultData);
        }

        /// <summary>
        /// The ROM scene: the left and right arm models, the three task rows, the action button
        /// and the results card with its Discard and Finish buttons.
        /// </summary>
        private void BuildScene(string scene)
        {
            GameObject canvas = new GameObject("Canvas");
            AssessmentROMModelJointController left = Model(canvas, "Left Arm");
            rightModel = Model(canvas, "Right Arm");
            // The results card starts hidden, so the activeSelf check in Finish proves that Save
            // revealed it.
            GameObject card = Hidden(canvas, "Results");
            results = Wire(card.AddComponent<ROMResultsCard>(), "firstAngleText", Ui<TextMeshProUGUI>(card, "First"),
                "firstAngleValue", Ui<TextMeshProUGUI>(card, "First Value"), "secondAngleText", Ui<TextMeshProUGUI>(card, "Second"),
                "secondAngleValue", Ui<TextMeshProUGUI>(card, "Second Value"), "discardButton", Ui<Button>(card, "Discard"),
                "finishAssessmentButton", Ui<Button>(card, "Finish"));
            GameObject tasks = Child(canvas, "Tasks");
            action = Ui<Button>(canvas, "Action");
            // Wire takes alternating field-name and value pairs. The joint and scene name come
            // from Open, and the card set just above is passed in as _resultsCard.
            Wire(new GameObject("ROM").AddComponent<GenericJointROM>(), "_jointType", joint, "_sceneName", scene,
                "_leftHandModel", left, "_rightHandModel", rightModel, "_taskCenterAndStart", Task(tasks, "Center And Start"),
                "_taskPerformROM", Task(tasks, "Perform ROM"), "_taskRepeatOrSave", Task(tasks, "Repeat Or Save"),
                "_actionButton", action, "_actionButtonText", Ui<TextMeshProUGUI>(action.gameObject, "Text"),
                "_canvasElementsToFlip", new[] { tasks.GetComponent<RectTransform>() }, "_canvas", canvas, "_resultsCard", results);
        }

        private static AssessmentROMModelJointController Model(GameObject canvas, string name)
        {
            GameObject model = Child(canvas, name);
            // _jointTransform is the Forearm nested under Arm. Both arm models are built
            // identically and differ only in name.
            Transform arm = Child(Child(model, "Arm"), "Forearm").transform;
            GameObject circles = Child(model, "Circles");
            GameObject status = Child(model, "Status");
            AssessmentROMModelJointController controller = Wire(model.AddComponent<AssessmentROMModelJointController>(), "_jointTransform", arm,
                "CircleHolder", circles, "_positiveCircle", Ui<Image>(circles, "Positive"), "_positiveCircleGhost", Ui<Image>(circles, "Positive Ghost"),
                "_negativeCircle", Ui<Image>(circles, "Negative"), "_negativeCircleGhost", Ui<Image>(circles, "Negative Ghost"),
                "_maxPositiveAngleText", Ui<TextMeshProUGUI>(circles, "Max Positive"), "_maxNegativeAngleText", Ui<TextMeshProUGUI>(circles, "Max Negative"));
            controller.statusIndicator = Wire(status.AddComponent<ROMStatusIndicator>(), "_holdIndicator", Child(status, "Hold"),
                "_setIndicator", Child(status, "Set"), "_loadingImage", Ui<Image>(status, "Loading"));
            return controller;
        }

        private static TaskContainer Task(GameObject parent, string name)
        {
            // Each task row carries its background image on the row itself, with the text, tick
            // and circle as children.
            GameObject row = Child(parent, name);
            TaskContainer task = row.AddComponent<TaskContainer>();
            task.backgroundImage = row.AddComponent<Image>();
            task.taskText = Ui<TextMeshProUGUI>(row, "Text");
            task.tickIcon = Child(row, "Tick");
            task.circleIcon = Child(row, "Circle");
            return task;
        }
    }
}
