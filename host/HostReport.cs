// The host's own console lines (not part of the program): what the screen would show at the start,
// printed when it changes, and the device data every few seconds.
using Control;
using TMPro;
using UnityEngine;
using UnityStandIn;

namespace Host
{
    /// <summary>
    /// Polls the menu and device data each frame and writes a console line only when the text it
    /// builds differs from the last one it printed.
    /// </summary>
    public class HostReport : MonoBehaviour
    {
        private const float DeviceLineSeconds = 2f;

        private string startingLine;
        private string popupLine;
        /// <summary>
        /// Nullable so that the first menu seen always differs from null and gets printed.
        /// </summary>
        private MenusList? menu;
        /// <summary>
        /// Starts at zero, so the first device line prints as soon as device data exists.
        /// </summary>
        private float nextDeviceLine;

        private void Update()
        {
            MenuController menus = LocationPointer.menuController;
            // Returns before the device line too, so nothing prints until a menu controller is
            // registered.
            if (menus == null)
            {
                return;
            }
            MenusList active = Fields.Get<MenusList>(menus, "activeMenuEnum");
            if (menu != active)
            {
                menu = active;
                Print("menu " + active);
            }

            StartingMenuUIManager starting = menus.GetComponentInChildren<StartingMenuUIManager>();
            if (starting != null)
            {
                // Rebuilt every frame; comparing it with the last printed text turns any change of
                // status or button state into exactly one line.
                string line = $"Starting menu: \"{starting.statusText.text}\" (login {Enabled(starting.loginButton)}, register {Enabled(starting.registerButton)}, offline {Enabled(starting.offlineModeButton)})";
                if (line != startingLine)
                {
                    startingLine = line;
                    Print(line);
                }
            }

            LicensePopUp popup = menus.GetComponentInChildren<LicensePopUp>();
            if (popup != null)
            {
                string line = "licence popup: " + popup.GetComponentInChildren<TMP_Text>().text;
                if (line != popupLine)
                {
                    popupLine = line;
                    Print(line);
                }
            }

            DataFromMatlab data = LocationPointer.dataFromMatlab;
            if (data != null && Time.unscaledTime >= nextDeviceLine)
            {
                // Unscaled time ignores the time scale, so a paused game still reports; a line
                // printed at 5.0 s allows the next at 7.0 s.
                nextDeviceLine = Time.unscaledTime + DeviceLineSeconds;
                Vector3 hand = data.handPosition;
                // X12 pads the MAC to at least twelve hex digits.
                Print($"device frame {data.matlabCounter}: hand ({hand.x:0.000}, {hand.y:0.000}, {hand.z:0.000}) m, sensors {data.sensorError}, pad {data.padStatus}, MAC {data.macAddress:X12}");
            }
        }

        private static string Enabled(UnityEngine.UI.Button button) => button.interactable ? "enabled" : "disabled";

        private static void Print(string line)
        {
            // The "[host]" prefix separates these lines from the "[device]" lines Program prints.
            System.Console.WriteLine("[host] " + line);
        }
    }
}
