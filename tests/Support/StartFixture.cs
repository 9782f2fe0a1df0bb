using System;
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
    /// Base of the tests that run the program as the host starts it: project statics cleared, the
    /// web API replacement back on its seed, and Boot for the host's MainMenu and boot scenes.
    /// </summary>
    public abstract class HostTest : EngineTest
    {
        protected readonly RunningServer Server;

        protected HostTest()
        {
            MenuFixture.ClearStatics();
            Server = WebApiFixture.Fresh();
        }

        public override void Dispose()
        {
            base.Dispose();
            MenuFixture.ClearStatics();
        }

        protected static MenuController Menus => LocationPointer.menuController;

        protected static MenusList Active => Fields.Get<MenusList>(Menus, "activeMenuEnum");

        /// <summary>Registers the host's MainMenu scene and loads its boot scene; returns the boot scene's object.</summary>
        protected static GameObject Boot()
        {
            MainMenuScene.Register();
            return BootScene.Create();
        }
    }

    /// <summary>
    /// The program as the host starts it, with the device stand-in sending its frames: the
    /// MainMenu scene registered and the boot scene loaded.
    /// </summary>
    public abstract class StartTest : HostTest
    {
        protected readonly DeviceStandIn Device = new DeviceStandIn();

        protected StartTest()
        {
            Device.Start();
            Boot();
        }

        public override void Dispose()
        {
            base.Dispose();
            Device.Dispose();
        }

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
    }
}
