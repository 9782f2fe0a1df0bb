/*
 * Runs the licence check with the device MAC set and expects a device-not-found result. That
 * result is reported once, recorded in DBManager and shown in a popup under the menu. After the
 * web server is stopped, a second check reports no connection and shows that message instead.
 */
using System.Collections.Generic;
using Control;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Main.DBManager;

namespace Tests.Web
{
    /// <summary>The start's licence check: LicenseController against the replacement, which always refuses.</summary>
    public class LicenseTests : WebTest
    {
        public LicenseTests() : base(licensed: false)
        {
        }

        [Fact]
        public void RefusedLicenceShowsThePopupOnceAndWithoutServerTheCheckReportsNoConnection()
        {
            // As device frames would: the MAC the licence check waits for.
            App.Device.macAddress = 0xA4B2C3D4E5F6;
            LicenseController license = null;
            Engine.Build(() => license = new GameObject("LicenseController").AddComponent<LicenseController>());
            List<(AppLicenseStatus, AppVersionStatus)> results = new List<(AppLicenseStatus, AppVersionStatus)>();

            license.StartLicenseAndVersionCheck((l, v) => results.Add((l, v)));
            MenuFixture.RunUntil(() => results.Count > 0, "the licence check");
            // Thirty more frames give a second callback time to arrive, so Assert.Single proves
            // the result came once.
            Engine.Step(30);
            Assert.Equal((AppLicenseStatus.Error_DeviceNotFound, AppVersionStatus.UpToDate), Assert.Single(results));
            // The MAC number is kept as a zero-padded 16-digit hex string.
            Assert.Equal((AppLicenseStatus.Error_DeviceNotFound, "0000A4B2C3D4E5F6"), (CurrentLicenseStatus, DeviceMacAddress));
            LicensePopUp popup = App.Popup<LicensePopUp>();
            Assert.Same(App.Menu.transform, popup.transform.parent);
            Assert.Equal("Device <b>0000A4B2C3D4E5F6</b> is not registered. Please contact support.", Fields.Get<TMP_Text>(popup, "licenseText").text);
            MenuFixture.Press(popup, "closeButton");
            Engine.Step();
            // Pressing close removes the popup after one frame.
            Assert.Null(App.Popup<LicensePopUp>());

            WebApiFixture.Stop();
            license.StartLicenseAndVersionCheck((l, v) => results.Add((l, v)));
            MenuFixture.RunUntil(() => results.Count > 1, "the licence check without server");
            // Without the server, the version check fails too, and DBManager records no internet
            // connection.
            Assert.Equal((AppLicenseStatus.Error_NoConnection, AppVersionStatus.Error_VersionCheckFailed), results[1]);
            Assert.False(HasInternetConnection);
            // A new popup opens for the second failure, with the connection message.
            Assert.Equal("No connection to the licence server. Please check your internet connection.",
                Fields.Get<TMP_Text>(App.Popup<LicensePopUp>(), "licenseText").text);
        }
    }
}
