// A plain stand-in of the device controller (the UDP peer of MatlabCommunication), not the device.
// Usage: dotnet run --project stubs/Device [x y z]   (no arguments: the hand moves on a slow circle;
// three numbers: the hand stays at that point, in metres)
using System;
using System.Globalization;
using System.Threading;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var device = new DeviceStandIn { Print = Console.WriteLine };
            if (args.Length == 3)
            {
                device.Position = Array.ConvertAll(args, a => float.Parse(a, CultureInfo.InvariantCulture));
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("Usage: Device [x y z]");
                return 2;
            }
            device.Start();
            Console.WriteLine($"Device stand-in (not the device): frames to 127.0.0.1:{DeviceStandIn.AppPort}, listening on 127.0.0.1:{DeviceStandIn.DevicePort}. Ctrl+C stops.");
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            device.Stop();
            return 0;
        }
    }
}
