/*
 * Drives the settings card's service request and bug report components. Each is built in a scene,
 * with its fields wired by name and with text keys whose English texts appear in the asserts. A
 * service request goes through a confirmation prompt, sets DBManager's flag and marks the device
 * row in the store. A bug report is rejected when blank; otherwise it is stored with the device
 * MAC as a zero-padded 16-digit hex string.
 */
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Web
{
    /// <summary>Request technical service and report a bug, from the settings card.</summary>
    public class DeviceServiceTests : WebTest
    {
        /// <summary>
        /// Sixteen hex digits: the form the MAC takes in stored rows and in DBManager.
        /// </summary>
        private const string Mac = "0000A4B2C3D4E5F6";

        [Fact]
        public void RequestServiceAsksForConfirmationThenFlagsTheDevice()
        {
            // The licence check keeps the device MAC from its frames.
            DBManager.DeviceMacAddress = Mac;
            RequestService service = null;
            // Wire sets each named field of the component to the value that follows its name.
            Engine.Build(() =>
            {
                GameObject card = new GameObject("SettingsCard");
                service = Wire(card.AddComponent<RequestService>(), "popUP", Hidden(card, "Requested"), "confirmationPrompt", Child(card, "Prompt"),
                    "requestButton", Ui<Button>(card, "Request"), "buttonText", Ui<TextMeshProUGUI>(card, "ButtonText"),
                    "confirmationPromptMessage", Ui<TextMeshProUGUI>(card, "PromptText"), "buttonRequestedServiceText", Key("Service_Requested_Button"),
                    "buttonNotRequestedText", Key("Service_Request_Button"), "serviceRequestPendingText", Key("Service_Request_Pending"));
            });
            // One frame lets the component set its starting button text before it is read.
            Engine.Step();
            TextMeshProUGUI buttonText = Fields.Get<TextMeshProUGUI>(service, "buttonText");
            GameObject prompt = Fields.Get<GameObject>(service, "confirmationPrompt");
            Assert.Equal(("Request service", false), (buttonText.text, prompt.activeSelf));

            service.OnClickRequestService();
            Assert.True(prompt.activeSelf);
            // The prompt only opens here; the request is sent once it is confirmed.
            Assert.Equal("Do you want to request a service visit?", Fields.Get<TextMeshProUGUI>(service, "confirmationPromptMessage").text);

            service.ProceedWithServiceRequest();
            RunUntil(() => DBManager.isServiceRequested, "the service flag");
            // After the request, the button shows the requested text and is disabled, and the
            // popup opens.
            Assert.Equal(("Service requested", false, true), (buttonText.text, Fields.Get<Button>(service, "requestButton").interactable,
                Fields.Get<GameObject>(service, "popUP").activeSelf));
            DeviceRow device = Assert.Single(Data.Devices);
            // The single device row carries the MAC and has ServiceRequested set to 1.
            Assert.Equal((Mac, 1), (device.MacAddress, device.ServiceRequested));
        }

        [Fact]
        public void ReportBugRejectsAnEmptyTextThenSendsTheReport()
        {
            // The report below expects this number to be saved as the Mac string, padded to 16 hex
            // digits.
            App.Device.macAddress = 0xA4B2C3D4E5F6;
            ReportBug bug = null;
            Engine.Build(() =>
            {
                GameObject card = new GameObject("SettingsCard");
                GameObject popup = Hidden(card, "BugPopup");
                bug = Wire(card.AddComponent<ReportBug>(), "popUP", popup, "bugDescriptionInputField", Ui<TMP_InputField>(popup, "Description"),
                    "thankYouPopUp", Hidden(card, "ThankYou"), "thankYouMessageText", Ui<TextMeshProUGUI>(card, "ThankYouText"),
                    "errorMessageText", Ui<TextMeshProUGUI>(popup, "Error"), "bugDescriptionPlaceholder", Key("Bug_Report_Empty_Description"),
                    "thankYouMessage", Key("Bug_Report_Thank_You"), "errorMessage", Key("Bug_Report_Error"));
            });
            Engine.Step();
            TMP_InputField description = Fields.Get<TMP_InputField>(bug, "bugDescriptionInputField");
            TextMeshProUGUI error = Fields.Get<TextMeshProUGUI>(bug, "errorMessageText");
            bug.ButtonReportBugPopUp();
            Assert.True(Fields.Get<GameObject>(bug, "popUP").activeSelf);

            // Whitespace-only text counts as empty.
            description.text = "   ";
            bug.ButtonReportBug();
            // The error appears within the same call, with no frame run.
            Assert.Equal(("Please describe the problem.", true), (error.text, error.gameObject.activeSelf));

            description.text = "Screen froze";
            bug.ButtonReportBug();
            RunUntil(() => Fields.Get<GameObject>(bug, "thankYouPopUp").activeSelf, "the thank-you popup");
            Assert.Equal("Thank you for your report!", Fields.Get<TextMeshProUGUI>(bug, "thankYouMessageText").text);
            // On success, both the bug popup and the error are hidden.
            Assert.False(Fields.Get<GameObject>(bug, "popUP").activeSelf);
            Assert.False(error.gameObject.activeSelf);
            BugReportRow report = Assert.Single(Data.BugReports);
            Assert.Equal((Mac, "Screen froze"), (report.MacAddress, report.Description));
        }
    }
}
