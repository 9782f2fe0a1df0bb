/*
 * Exchanges UDP datagrams with a local process on two background threads. The receive thread binds
 * a loopback port, decodes each 216-byte datagram into 54 floats and passes them to
 * DataFromMatlab.StoreData. The send thread sends DataToMatlab's 140-byte frame to another
 * loopback port every 20 ms. The running flags and the two sockets are shared with the main
 * thread, whose CloseConnection clears the flags and closes the sockets; the closed sockets raise
 * exceptions that end the loops.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Control
{
    public class MatlabCommunication : MonoBehaviour
    {
        /// <summary>
        /// Written by the main thread and polled by the worker threads; clearing it ends the
        /// receive loops at their next check.
        /// </summary>
        private bool _isReceivingThreadRunning;
        private Thread _threadReceive;
        private Socket _receivingSocket;
        private DataFromMatlab _dataFromMatlab;

        private bool _isSendingThreadRunning;
        private Thread _threadSend;
        private UdpClient _sendingSocket;
        private DataToMatlab _dataToMatlab;

        const int PortReceive = 25008;
        const int NumReceiveFloats = 54;
        const int PortSend = 25106;
        const string LocalHost = "127.0.0.1";

        /// <summary>
        /// Both data components must be on this same GameObject; otherwise the threads would use
        /// null references.
        /// </summary>
        private void Awake()
        {
            _dataFromMatlab = GetComponent<DataFromMatlab>();
            _dataToMatlab = GetComponent<DataToMatlab>();
            // Also closes the sockets if the process exits without Unity's quit or destroy
            // callbacks.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        /// <summary>
        /// Each thread is started in its own try block, so a failure starting one does not prevent
        /// the other.
        /// </summary>
        void Start()
        {
            try
            {
                _threadReceive = new Thread(StartReceive);
                // Background threads do not keep the process alive if shutdown happens before
                // their loops end.
                _threadReceive.IsBackground = true;
                _isReceivingThreadRunning = true;
                _threadReceive.Start();
            }
            catch (Exception err)
            {
                Debug.LogError(err);
            }

            try
            {
                _threadSend = new Thread(StartSend);
                _threadSend.IsBackground = true;
                _isSendingThreadRunning = true;
                _threadSend.Start();
            }
            catch (Exception err)
            {
                Debug.LogError(err);
            }
        }

        /// <summary>
        /// Runs on the receive thread: it binds the socket, then remains in ReadData until
        /// shutdown.
        /// </summary>
        void StartReceive()
        {
            byte[] data = new byte[NumReceiveFloats * 4];
            var localEndpoint = new IPEndPoint(IPAddress.Parse(LocalHost), PortReceive);
            _receivingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            try
            {
                // Allows binding even if another socket in this machine already uses the port.
                _receivingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _receivingSocket.Bind(localEndpoint);
                // With a one-second timeout, a blocked ReceiveFrom returns regularly so the loops
                // can recheck the running flag.
                _receivingSocket.ReceiveTimeout = 1000; // Prevent perpetual blocking

                // Receive all data
                EndPoint remote = new IPEndPoint(IPAddress.Parse(LocalHost), 0);

                try
                {
                    ReadData(ref data, ref remote);
                }
                catch (Exception err)
                {
                    Debug.LogError(err);
                }
            }
            catch (SocketException err)
            {
                Debug.LogError(err.Message);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Works in two phases. First it waits for any datagram, retrying on timeouts, as a sign
        /// that the sender is live; the contents of that first datagram are not stored. Then it
        /// loops, receiving and storing each frame until shutdown. It closes the socket on exit.
        /// </summary>
        private void ReadData(ref byte[] data, ref EndPoint remote)
        {
            // Returning on interruption or disposal skips the second loop, because CloseConnection
            // has already started shutdown.
            while (_isReceivingThreadRunning)
            {
                try
                {
                    _receivingSocket.ReceiveFrom(data, ref remote);
                    break;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    continue;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.Interrupted)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }

            // The 10 ms sleep paces the loop. Each pass blocks for up to the socket timeout
            // waiting for a datagram.
            while (_isReceivingThreadRunning)
            {
                Thread.Sleep(10);
                // A fresh zeroed buffer means a short datagram leaves its missing floats as 0
                // instead of values from the previous frame.
                data = new byte[NumReceiveFloats * 4];
                try
                {
                    if (_receivingSocket != null)
                        _receivingSocket.ReceiveFrom(data, ref remote);
                    float[] arr = new float[NumReceiveFloats];
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // Float i is read from bytes 4i to 4i+3 in native byte order, the same
                        // layout the send side uses.
                        arr[i] = BitConverter.ToSingle(data, 4 * i);
                    }
                    _dataFromMatlab.StoreData(arr);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException err) when (err.SocketErrorCode == SocketError.TimedOut)
                {
                }
                catch (SocketException)
                {
                    // Timeouts are ignored so the loop can retry, and StoreData is skipped for
                    // that pass. Any other socket error ends the loop.
                    break;
                }
                catch (Exception err)
                {
                    Debug.LogError(err);
                }
            }

            // Closes the socket even when the loop ended through the flag rather than through an
            // exception.
            if (_receivingSocket != null)
                _receivingSocket.Close();
        }

        /// <summary>
        /// Runs on the send thread. Each frame is built from DataToMatlab's current fields just
        /// before it is sent, so changes take effect within about one 20 ms cycle.
        /// </summary>
        void StartSend()
        {
            _sendingSocket = new UdpClient();

            var remoteEndpoint = new IPEndPoint(IPAddress.Parse(LocalHost), PortSend);
            while (_isSendingThreadRunning)
            {
                // Sets the send rate at about 50 frames per second, plus the time taken to build
                // and send each frame.
                Thread.Sleep(20);
                // The frame is built outside the try block, so an exception while building it
                // escapes the loop and ends the thread.
                byte[] data = _dataToMatlab.GetByteDataArray();
                try
                {
                    if (_sendingSocket != null)
                        _sendingSocket.Send(data, data.Length, remoteEndpoint);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (Exception err)
                {
                    Debug.LogError(err);
                }
            }

            if (_sendingSocket != null)
                _sendingSocket.Close();
        }


        void OnProcessExit(object sender, EventArgs e)
        {
            CloseConnection();
        }

        /// <summary>
        /// Clearing the flags alone would leave a thread blocked in ReceiveFrom for up to the
        /// timeout. Closing the sockets wakes blocked calls with an exception that each loop treats
        /// as its exit signal.
        /// </summary>
        private void CloseConnection()
        {
            _isReceivingThreadRunning = false;
            if (_receivingSocket != null)
                _receivingSocket.Close();
            _isSendingThreadRunning = false;
            if (_sendingSocket != null)
                _sendingSocket.Close();
        }

        private void OnApplicationQuit()
        {
            CloseConnection();
        }

        /// <summary>
        /// Unsubscribes from the process-wide exit event so it does not keep a reference to this
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;

            CloseConnection();
        }

    }
}
