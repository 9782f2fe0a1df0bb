// A plain stand-in of the device controller (the UDP peer of MatlabCommunication), not the device:
// it sends the app 54-float frames and reads the app's 35-float frames, both on loopback.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Device
{
    /// <summary>
    /// Sends a frame every 20 ms to 127.0.0.1:25008 (hand position on a slow circle, or Position when
    /// set) and listens on 127.0.0.1:25106 for the app's frames, keeping the last one.
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        public const int AppPort = 25008;
        public const int DevicePort = 25106;
        public const int FrameFloats = 54;
        public const int AppFrameFloats = 35;

        /// <summary>Circle radius in metres and seconds per turn.</summary>
        public const float Radius = 0.1f;
        public const float Period = 10f;

        /// <summary>Battery 0..100 and signal strength, in frame order: upper arm, forearm, master, pad.</summary>
        public static readonly float[] Batteries = { 80f, 30f, 95f, 55f };
        public static readonly float[] Signals = { 210f, 180f, 200f, 160f };

        /// <summary>MAC address 02:AB:CD:12:34:56, sent as its high and low 32-bit words.</summary>
        public const long MacAddress = 0x02ABCD123456;

        private readonly object gate = new object();
        private float[] position;
        private float[] force = new float[3];
        private float[] lastReceived;
        private Socket sender;
        private Socket receiver;
        private Thread sendThread;
        private Thread receiveThread;
        private volatile bool running;

        /// <summary>Called with a line whenever mode, joint, arm or initialization status change.</summary>
        public Action<string> Print { get; set; }

        /// <summary>Fixed hand position (x, y, z in metres); null moves the hand on the circle.</summary>
        public float[] Position
        {
            get { lock (gate) { return position == null ? null : (float[])position.Clone(); } }
            set { lock (gate) { position = value == null ? null : (float[])value.Clone(); } }
        }

        /// <summary>Local force (x, y, z in N); a squeeze is a negative y.</summary>
        public float[] Force
        {
            get { lock (gate) { return (float[])force.Clone(); } }
            set { lock (gate) { force = (float[])value.Clone(); } }
        }

        public float InitializationStatus => Received(0);

        public float ManualMode => Received(10);

        public float DeviceMode => Received(11);

        public float Joint => Received(12);

        public float SelectedArm => Received(31);

        /// <summary>A value of the app's last frame (35 floats), NaN before the first.</summary>
        private float Received(int index)
        {
            lock (gate)
            {
                return lastReceived == null ? float.NaN : lastReceived[index];
            }
        }

        public void Start()
        {
            receiver = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            receiver.Bind(new IPEndPoint(IPAddress.Loopback, DevicePort));
            receiver.ReceiveTimeout = 500;
            sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            running = true;
            sendThread = new Thread(SendLoop) { IsBackground = true, Name = "Device stand-in send" };
            receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "Device stand-in receive" };
            sendThread.Start();
            receiveThread.Start();
        }

        public void Stop()
        {
            if (!running)
            {
                return;
            }
            running = false;
            receiver.Close();
            sendThread.Join();
            receiveThread.Join();
            sender.Close();
        }

        public void Dispose() => Stop();

        private void SendLoop()
        {
            var app = new IPEndPoint(IPAddress.Loopback, AppPort);
            DateTime start = DateTime.UtcNow;
            int counter = 0;
            while (running)
            {
                float seconds = (float)(DateTime.UtcNow - start).TotalSeconds;
                try
                {
                    sender.SendTo(Frame(++counter, seconds), app);
                }
                catch (SocketException)
                {
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>One frame, little-endian as the app reads it.</summary>
        private byte[] Frame(int counter, float seconds)
        {
            var values = new float[FrameFloats];
            values[0] = counter;
            float[] fixedPoint = Position;
            if (fixedPoint != null)
            {
                Array.Copy(fixedPoint, 0, values, 1, 3);
            }
            else
            {
                // The circle is drawn in x-y and x-z, so both the vertical and the pad mode see it.
                double angle = 2 * Math.PI * seconds / Period;
                values[1] = Radius * (float)Math.Cos(angle);
                values[2] = Radius * (float)Math.Sin(angle);
                values[3] = values[2];
            }
            values[4] = 1f;
            Array.Copy(Force, 0, values, 11, 3);
            Array.Copy(Batteries, 0, values, 38, 4);
            values[42] = 16f;
            Array.Copy(Signals, 0, values, 43, 4);
            values[49] = 1f;

            var bytes = new byte[FrameFloats * 4];
            for (int i = 0; i < FrameFloats; i++)
            {
                BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(i * 4), values[i]);
            }
            // The MAC travels as raw 32-bit patterns: high word at 47, low word at 48.
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(47 * 4), (int)(MacAddress >> 32));
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(48 * 4), unchecked((int)MacAddress));
            return bytes;
        }

        private void ReceiveLoop()
        {
            var buffer = new byte[AppFrameFloats * 4];
            string shown = null;
            while (running)
            {
                int length;
                try
                {
                    length = receiver.Receive(buffer);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }
                if (length < buffer.Length)
                {
                    continue;
                }
                var frame = new float[AppFrameFloats];
                for (int i = 0; i < AppFrameFloats; i++)
                {
                    frame[i] = BinaryPrimitives.ReadSingleLittleEndian(buffer.AsSpan(i * 4));
                }
                lock (gate)
                {
                    lastReceived = frame;
                }
                string state = $"mode {frame[11]} (manual {frame[10]}), joint {frame[12]}, arm {frame[31]}, initialization {frame[0]}";
                if (state != shown)
                {
                    shown = state;
                    Print?.Invoke("Device stand-in: app sends " + state);
                }
            }
        }
    }
}
