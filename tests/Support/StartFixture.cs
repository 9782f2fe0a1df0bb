using System;
using System.Reflection;
using Control;
using Device;
using Host;
using Main;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// The program as the host starts it: the web API replacement on a free loopback port, the
    /// device stand-in, the MainMenu scene registered and the boot scene loaded.
    /// </summary>
    public abstract class StartTest : EngineTest
    {
        protected readonly RunningServer Server;
        protected readonly DeviceStandIn Device = new DeviceStandIn();

        protected StartTest()
        {
            ClearStatics();
            Server = WebApiServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("API_BASE_URL", Server.ApiUrl);
            Device.Start();
            MainMenuScene.Register();
            BootScene.Create();
        }

        public override void Dispose()
        {
            base.Dispose();
            Device.Dispose();
            Server.Dispose();
            ClearStatics();
        }

        protected static MenuController Menus => LocationPointer.menuController;

        protected static MenusList Active => Fields.Get<MenusList>(Menus, "activeMenuEnum");

        /// <summary>A component of the active menu, or of its child of that name.</summary>
        protected static T Screen<T>(string child = null)
        {
            Transform menu = Fields.Get<GameObject>(Menus, "activeMenu").transform;
            return (child == null ? menu : menu.Find(child)).GetComponent<T>();
        }

        protected static void RunUntil(Func<bool> condition, string what, float seconds = 10f)
        {
            Assert.True(Engine.RunUntil(condition, seconds), "Timed out waiting for " + what);
        }

        /// <summary>For what arrives from the device or the server: frames at wall-clock pace.</summary>
        protected static void RunUntilRealTime(Func<bool> condition, string what, float seconds = 10f)
        {
            Assert.True(Engine.RunUntilRealTime(condition, seconds), "Timed out waiting for " + what);
        }

        /// <summary>The first frames, then the licence check's answer on the Starting menu.</summary>
        protected static StartingMenuUIManager StartingMenuChecked()
        {
            RunUntil(() => Menus != null && Fields.Get<GameObject>(Menus, "activeMenu") != null, "the Starting menu");
            StartingMenuUIManager starting = Screen<StartingMenuUIManager>();
            RunUntilRealTime(() => starting.offlineModeButton.interactable, "the licence check");
            return starting;
        }

        /// <summary>Offline pressed on the Starting menu, as the user does; waits for Main.</summary>
        protected static MainCards OpenOffline()
        {
            StartingMenuChecked().offlineModeButton.onClick.Invoke();
            RunUntil(() => Active == MenusList.Main, "the Main menu");
            return Screen<MainCards>();
        }

        /// <summary>Forgets what the program put in LocationPointer and DBManager.</summary>
        private static void ClearStatics()
        {
            foreach (FieldInfo slot in typeof(LocationPointer).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                slot.SetValue(null, null);
            }
            DBManager.LogOut();
            DBManager.IsOfflineModeActive = false;
            DBManager.HasInternetConnection = true;
            DBManager.CurrentLicenseStatus = DBManager.AppLicenseStatus.Unchecked;
            DBManager.CurrentVersionStatus = DBManager.AppVersionStatus.Unchecked;
            DBManager.DeviceMacAddress = null;
            DBManager.MacAddressForPopup = null;
            DBManager.DeviceVersionFromDB = null;
            DBManager.LatestVersionOnline = null;
            DBManager.DownloadLink = null;
        }
    }
}
