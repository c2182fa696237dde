using System;
using System.IO;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Java.Util;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// One Bluetooth (RFCOMM) link to another phone running the app: listens for a phone that
    /// connects (Start), or connects to a chosen one (Connect), then reads and writes bytes over
    /// the link. Each worker runs on its own thread; the handler gets BluetoothMessageTypes
    /// messages: a state change (Arg1 = the new BluetoothServiceStates), a write (Obj = the bytes)
    /// and a read (Arg1 = the count of bytes of Obj read).
    /// </summary>
    public class BluetoothService
    {
        /// <summary>The service record name and id both sides use for the link.</summary>
        private const string SERVICE_NAME = "PritaRenModelTransfer";
        private static readonly UUID SERVICE_UUID = UUID.FromString("5b0f6c2e-2a7d-4c55-9d0e-7e3f1a6b8c41");

        private const int READ_BUFFER_SIZE = 1024;

        private readonly object _lock = new object();
        private readonly BluetoothAdapter _adapter;
        private readonly Handler _handler;
        private AcceptThread _acceptThread;
        private ConnectThread _connectThread;
        private ConnectedThread _connectedThread;
        private BluetoothServiceStates _state;

        public BluetoothService(Context context, Handler handler)
        {
            _adapter = BluetoothAdapter.DefaultAdapter;
            _handler = handler;
            _state = BluetoothServiceStates.STATE_NONE;
        }

        /// <summary>
        /// The name of the phone at the other end of the link, or of the last one connected.
        /// </summary>
        public string BluetoothDeviceName { get; private set; } = "";

        public BluetoothServiceStates GetState()
        {
            lock (_lock)
            {
                return _state;
            }
        }

        /// <summary>
        /// Sets the state and tells the handler. Callers hold _lock.
        /// </summary>
        private void SetState(BluetoothServiceStates state)
        {
            _state = state;
            _handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_STATE_CHANGE, (int)state, -1).SendToTarget();
        }

        /// <summary>
        /// Drops any connection or connection attempt and listens for a phone that connects.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                CancelConnectThread();
                CancelConnectedThread();

                if (_acceptThread == null)
                {
                    try
                    {
                        _acceptThread = new AcceptThread(this);
                        _acceptThread.Start();
                    }
                    catch (Java.IO.IOException e)
                    {
                        SollazaLogger.WriteLine("BluetoothService: listen failed: " + e.Message);
                        _acceptThread = null;
                        SetState(BluetoothServiceStates.STATE_NONE);
                        return;
                    }
                }
                SetState(BluetoothServiceStates.STATE_LISTEN);
            }
        }

        /// <summary>
        /// Connects to the device, dropping any connection or other attempt first.
        /// </summary>
        public void Connect(BluetoothDevice device)
        {
            lock (_lock)
            {
                if (_state == BluetoothServiceStates.STATE_CONNECTING)
                {
                    CancelConnectThread();
                }
                CancelConnectedThread();

                _connectThread = new ConnectThread(this, device);
                _connectThread.Start();
                SetState(BluetoothServiceStates.STATE_CONNECTING);
            }
        }

        /// <summary>
        /// Takes over the socket of an established link and starts reading from it.
        /// </summary>
        private void Connected(BluetoothSocket socket, BluetoothDevice device)
        {
            lock (_lock)
            {
                CancelConnectThread();
                CancelConnectedThread();
                // One link at a time: stop listening for others.
                CancelAcceptThread();

                BluetoothDeviceName = device.Name ?? "";
                _connectedThread = new ConnectedThread(this, socket);
                SetState(BluetoothServiceStates.STATE_CONNECTED);
                _connectedThread.Start();
            }
        }

        /// <summary>
        /// Stops every thread and closes the link.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                CancelConnectThread();
                CancelConnectedThread();
                CancelAcceptThread();
                SetState(BluetoothServiceStates.STATE_NONE);
            }
        }

        /// <summary>
        /// Writes the bytes over the link, before returning; does nothing when not connected.
        /// </summary>
        public void Write(byte[] buffer)
        {
            ConnectedThread connectedThread;
            lock (_lock)
            {
                if (_state != BluetoothServiceStates.STATE_CONNECTED)
                {
                    return;
                }
                connectedThread = _connectedThread;
            }
            connectedThread.Write(buffer);
        }

        /// <summary>
        /// A connection attempt failed: listen again.
        /// </summary>
        private void ConnectionFailed(ConnectThread thread)
        {
            lock (_lock)
            {
                if (_connectThread != thread)
                {
                    return;
                }
                _connectThread = null;
            }
            Start();
        }

        /// <summary>
        /// An established link broke: listen again.
        /// </summary>
        private void ConnectionLost(ConnectedThread thread, string reason)
        {
            lock (_lock)
            {
                if (_connectedThread != thread)
                {
                    return;
                }
                SollazaLogger.WriteLine("BluetoothService: link lost: " + reason);
                _connectedThread = null;
                SetState(BluetoothServiceStates.STATE_NONE);
            }
            Start();
        }

        private void CancelAcceptThread()
        {
            _acceptThread?.Cancel();
            _acceptThread = null;
        }

        private void CancelConnectThread()
        {
            _connectThread?.Cancel();
            _connectThread = null;
        }

        private void CancelConnectedThread()
        {
            _connectedThread?.Cancel();
            _connectedThread = null;
        }

        //--------------------------  Threads  ---------------------------------------

        /// <summary>
        /// Waits for a phone to connect, until cancelled.
        /// </summary>
        private class AcceptThread
        {
            private readonly BluetoothService _service;
            private readonly BluetoothServerSocket _serverSocket;
            private readonly Thread _thread;

            public AcceptThread(BluetoothService service)
            {
                _service = service;
                _serverSocket = service._adapter.ListenUsingRfcommWithServiceRecord(SERVICE_NAME, SERVICE_UUID);
                _thread = new Thread(Run) { IsBackground = true, Name = "BluetoothAccept" };
            }

            public void Start()
            {
                _thread.Start();
            }

            private void Run()
            {
                while (true)
                {
                    BluetoothSocket socket;
                    try
                    {
                        socket = _serverSocket.Accept();
                    }
                    catch (Java.IO.IOException)
                    {
                        // Closed by Cancel, or the radio went away.
                        break;
                    }

                    lock (_service._lock)
                    {
                        if (_service._acceptThread != this)
                        {
                            socket.Close();
                            break;
                        }
                        switch (_service._state)
                        {
                            case BluetoothServiceStates.STATE_LISTEN:
                            case BluetoothServiceStates.STATE_CONNECTING:
                                _service.Connected(socket, socket.RemoteDevice);
                                return;
                            default:
                                // Not ready, or already linked: refuse this one.
                                socket.Close();
                                break;
                        }
                    }
                }
            }

            public void Cancel()
            {
                try
                {
                    _serverSocket.Close();
                }
                catch (Java.IO.IOException e)
                {
                    SollazaLogger.WriteLine("BluetoothService: closing the server socket failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Opens a link to one device.
        /// </summary>
        private class ConnectThread
        {
            private readonly BluetoothService _service;
            private readonly BluetoothDevice _device;
            private readonly BluetoothSocket _socket;
            private readonly Thread _thread;

            public ConnectThread(BluetoothService service, BluetoothDevice device)
            {
                _service = service;
                _device = device;
                _socket = device.CreateRfcommSocketToServiceRecord(SERVICE_UUID);
                _thread = new Thread(Run) { IsBackground = true, Name = "BluetoothConnect" };
            }

            public void Start()
            {
                _thread.Start();
            }

            private void Run()
            {
                // Discovery slows a connection down.
                _service._adapter.CancelDiscovery();

                try
                {
                    _socket.Connect();
                }
                catch (Java.IO.IOException e)
                {
                    SollazaLogger.WriteLine("BluetoothService: connecting to " + _device.Name + " failed: " + e.Message);
                    Close();
                    _service.ConnectionFailed(this);
                    return;
                }

                lock (_service._lock)
                {
                    if (_service._connectThread != this)
                    {
                        Close();
                        return;
                    }
                    _service._connectThread = null;
                    _service.Connected(_socket, _device);
                }
            }

            public void Cancel()
            {
                Close();
            }

            private void Close()
            {
                try
                {
                    _socket.Close();
                }
                catch (Java.IO.IOException e)
                {
                    SollazaLogger.WriteLine("BluetoothService: closing the socket failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Reads what arrives over an open link, and writes to it.
        /// </summary>
        private class ConnectedThread
        {
            private readonly BluetoothService _service;
            private readonly BluetoothSocket _socket;
            private readonly Stream _inStream;
            private readonly Stream _outStream;
            private readonly Thread _thread;

            public ConnectedThread(BluetoothService service, BluetoothSocket socket)
            {
                _service = service;
                _socket = socket;
                _inStream = socket.InputStream;
                _outStream = socket.OutputStream;
                _thread = new Thread(Run) { IsBackground = true, Name = "BluetoothConnected" };
            }

            public void Start()
            {
                _thread.Start();
            }

            private void Run()
            {
                string reason;
                while (true)
                {
                    // A new buffer for each read, since the handler gets it later on the main thread.
                    var buffer = new byte[READ_BUFFER_SIZE];
                    int count;
                    try
                    {
                        count = _inStream.Read(buffer, 0, buffer.Length);
                    }
                    catch (Exception e) when (e is Java.IO.IOException || e is IOException)
                    {
                        reason = e.Message;
                        break;
                    }
                    if (count <= 0)
                    {
                        reason = "closed by the other end";
                        break;
                    }
                    _service._handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_READ, count, -1, buffer).SendToTarget();
                }
                _service.ConnectionLost(this, reason);
            }

            public void Write(byte[] buffer)
            {
                try
                {
                    _outStream.Write(buffer, 0, buffer.Length);
                    _outStream.Flush();
                    _service._handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_WRITE, -1, -1, buffer).SendToTarget();
                }
                catch (Exception e) when (e is Java.IO.IOException || e is IOException)
                {
                    SollazaLogger.WriteLine("BluetoothService: write failed: " + e.Message);
                }
            }

            public void Cancel()
            {
                try
                {
                    _socket.Close();
                }
                catch (Java.IO.IOException e)
                {
                    SollazaLogger.WriteLine("BluetoothService: closing the socket failed: " + e.Message);
                }
            }
        }
    }
}
