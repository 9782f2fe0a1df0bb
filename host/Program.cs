// The start: does what the engine does when the program opens (boot scene, MainMenu scene) and runs
// the frame loop until Ctrl+C or SIGTERM. Unless --no-stubs is given it first starts, in-process, the
// web API replacement (http://127.0.0.1:5080) and the device stand-in (UDP 127.0.0.1:25008 / 25106).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Device;
using UnityEngine;
using UnityStandIn;
using WebApi;

namespace Host
{
    public static class Program
    {
        public const string DefaultApiUrl = WebApiServer.DefaultUrl + "/api/";

        public static int Main(string[] args)
        {
            bool stubs = !args.Contains("--no-stubs");
            RunningServer server = null;
            DeviceStandIn device = null;
            if (stubs)
            {
                server = WebApiServer.Start();
                Environment.SetEnvironmentVariable("API_BASE_URL", server.ApiUrl);
                device = new DeviceStandIn { Print = line => Console.WriteLine("[device] " + line) };
                device.Start();
                Console.WriteLine($"[host] web API replacement on {server.Url}, device stand-in sending to 127.0.0.1:{DeviceStandIn.AppPort}, listening on 127.0.0.1:{DeviceStandIn.DevicePort}");
            }
            else if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_BASE_URL")))
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", DefaultApiUrl);
            }
            Console.WriteLine("[host] API_BASE_URL=" + Environment.GetEnvironmentVariable("API_BASE_URL") + "; Ctrl+C stops");

            // Ctrl+C and SIGTERM (timeout, kill) end the frame loop; the web host would otherwise swallow them.
            using var cancel = new CancellationTokenSource();
            Action<PosixSignalContext> stop = signal =>
            {
                signal.Cancel = true;
                cancel.Cancel();
            };
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);

            MainMenuScene.Register();
            BootScene.Create();
            GameObject report = new GameObject("Host Report");
            report.AddComponent<HostReport>();
            UnityEngine.Object.DontDestroyOnLoad(report);
            Engine.Run(cancel.Token);

            device?.Stop();
            server?.Stop();
            return 0;
        }
    }
}
