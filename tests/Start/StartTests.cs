using System.Collections.Generic;
using System.Linq;
using Control;
using Control.ROM;
using Device;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Tests.Support;

namespace Tests.Start
{
    public class StartTests : StartTest
    {
        [Fact]
        public void S1_StartRefusesTheLicenceShowsThePopupAndEnablesOnlyOffline()
        {
            // Two frames let the Starting menu show its checking state before the licence reply
            // comes.
            Engine.Step(2);
            Assert.Equal(MenusList.Starting, Active);
            StartingMenuUIManager starting = Screen<StartingMenuUIManager>();
            Assert.Equal("Checking status...", starting.statusText.text);
            Assert.False(starting.offlineModeButton.interactable);

            // Once the check finishes, the device-not-found status leaves login and register
            // disabled and offers offline mode. The popup shows the MAC in bold.
            StartingMenuChecked();
            Assert.Equal(DBManager.AppLicenseStatus.Error_DeviceNotFound, DBManager.CurrentLicenseStatus);
            Assert.Equal("Offline mode available.", starting.statusText.text);
            Assert.False(starting.loginButton.interactable);
            Assert.False(starting.registerButton.interactable);
            // The MAC the device sends, as the replacement was asked about it.
            Assert.Equal(DeviceStandIn.MacAddress.ToString("X16"), DBManager.DeviceMacAddress);
            LicensePopUp popup = Menus.GetComponentInChildren<LicensePopUp>();
            Assert.Contains("<b>" + DBManager.DeviceMacAddress + "</b>", Fields.Get<TMP_Text>(popup, "licenseText").text);
        }

        [Fact]
        public void S2_DeviceFramesReachTheAppAndTheAppsFramesReachTheDevice()
        {
            Device.Position = new[] { 0.075f, 0.02f, -0.15f };
            Device.Force = new[] { 0f, -3f, 0f };
            Engine.Step(2);
            DataFromMatlab data = LocationPointer.dataFromMatlab;
            RunUntilRealTime(() => data.handPosition.z == -0.15f && data.localForce.y == -3f, "device frames");
            Assert.Equal(new Vector3(0.075f, 0.02f, -0.15f), data.handPosition);
            Assert.Equal(Quaternion.identity, data.handRotation);
            Assert.Equal((16, 1f, DeviceStandIn.MacAddress), (data.sensorError, data.padStatus, data.macAddress));

            // A pad game for the right arm with a 450 px range: the pad's x and z give the cursor.
            LocationPointer.dataToMatlab.SetMovement(new MovementSettings(DeviceMode.PadUnimanual, SelectedArm.Right,
                MovementDirection.BothDirections, JointType.ElbowFlexionExtension));
            HandMovementScript hand = LocationPointer.handMovementScript;
            hand.UpdateValues();
            hand.UpdateMaxPositionDistance(450f);
            Engine.Step();
            // With this pad setup, x 0.075 normalizes to 0.5 and z -0.15 to -1, so x and z (not y)
            // move the cursor. A force of -3 on y counts as pressed; -0.5 does not.
            Assert.Equal(0.5f, hand.normalizedPosition.x, 4);
            Assert.Equal(-1f, hand.normalizedPosition.y, 4);
            Assert.True(hand.isForcePressed);
            Device.Force = new[] { 0f, -0.5f, 0f };
            RunUntilRealTime(() => data.localForce.y == -0.5f, "the released squeeze");
            Engine.Step();
            Assert.False(hand.isForcePressed);

            // The movement settings reach the device in the app's frame: the pad mode arrives as
            // mode 2, with manual 0, joint 3 and arm 1.
            RunUntilRealTime(() => Device.DeviceMode == 2f, "the app's frame with the pad mode");
            Assert.Equal((0f, 3f, 1f), (Device.ManualMode, Device.Joint, Device.SelectedArm));

            // Icons in the status card's order (master, upper arm, forearm, pad), from the frame's
            // order (upper arm, forearm, master, pad).
            DeviceStatus status = LocationPointer.deviceStatus;
            // The status card's icons refresh only after SensorStatusCheck passes and one more
            // frame runs.
            RunUntilRealTime(status.SensorStatusCheck, "the sensors' initialization");
            Engine.Step();
            string Sprites(string field) => string.Join(",", Fields.Get<List<Image>>(status, field).Select(i => i.sprite.name));
            Assert.Equal("Battery 7,Battery 6,Battery 2,Battery 4", Sprites("BatteryIcons"));
            Assert.Equal("Signal 2,Signal 3,Signal 1,Signal 0", Sprites("SignalIcons"));
        }

        [Fact]
        public void S3_OfflineOpensMainWithTheOfflineLimits()
        {
            // Offline, the patient's arm is "Both", and the patient info and reports cards stay
            // disabled.
            MainCards cards = OpenOffline();
            Engine.Step(10);
            Assert.True(DBManager.IsOfflineModeActive);
            Assert.Equal("Both", LocationPointer.currentPatient.arm);
            Assert.False(Fields.Get<Button>(cards, "_patientInfoTriggerButton").interactable);
            Assert.False(Fields.Get<Button>(cards, "_reportsTriggerButton").interactable);
            // Not initialized yet.
            Assert.False(Fields.Get<Button>(cards, "_therapyButton").interactable);

            // Offline, back from Main skips the patient list.
            Menus.ButtonPrevousMenu();
            RunUntil(() => Active == MenusList.Starting, "the Starting menu");
        }

        [Fact]
        public void S4_InitializationSendsStatusOneThenTwoAndEnablesMainsCards()
        {
            MainCards cards = OpenOffline();
            InitializationButton initialization = Screen<InitializationButton>("Initialization Button");
            // The initialization button becomes interactable only once the sensors are ready.
            RunUntilRealTime(() => initialization.GetComponent<Button>().interactable, "the sensors' initialization");

            // Offline the patient's arm is "Both": the hand picker asks.
            initialization.OpenCorrectMenu();
            RunUntil(() => Active == MenusList.InitializationHandPicker, "the hand picker");
            Screen<InitializationButtonSelector>("Right Hand Button").SelectRightHand();
            RunUntil(() => Active == MenusList.InitializationHand, "the hand video");
            Screen<ButtonController>("Next Button").NextMenu();
            RunUntil(() => Active == MenusList.InitializationMaster, "the master initialization");

            // The click sends status 1 with arm 1 (the right hand picked above) and moves on to
            // Main, and then status 2 reaches the device.
            Screen<InitializationMaster>().InitializeButtonClick();
            RunUntilRealTime(() => Device.InitializationStatus == 1f, "status 1 at the device");
            Assert.Equal(1f, Device.SelectedArm);
            RunUntil(() => Active == MenusList.Main, "Main after the initialization");
            RunUntilRealTime(() => Device.InitializationStatus == 2f, "status 2 at the device");

            cards = Screen<MainCards>();
            Engine.Step(10);
            // After initialization the assessment and therapy cards are enabled, while reports
            // stays disabled offline.
            Assert.True(Fields.Get<Button>(cards, "_assessmentTriggerButton").interactable);
            Assert.True(Fields.Get<Button>(cards, "_therapyButton").interactable);
            Assert.False(Fields.Get<Button>(cards, "_reportsTriggerButton").interactable);
        }
    }
}
