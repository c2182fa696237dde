// Stand-in for the Android host (Mono.Android): Android.Bluetooth and Android.Companion.
//
// There is no radio here. The phones in range are the folders of bluetooth/ in the host's home
// folder (Android.OS.Environment.HomeDirectory), each named by the phone's Bluetooth name. A link
// to one of them (an RFCOMM socket) is two files in its folder:
//   out  what the app writes over the link, appended;
//   in   what that phone sends the app: a read takes its bytes (the file is gone once taken) and
//        waits while there is none. Put it there whole (write it elsewhere, then move it in).
// A phone connects to a listening app by putting its "in" file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    /// <summary>A Bluetooth device the adapter found or is paired with.</summary>
    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>A socket to the device's service of that id, not yet connected.</summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, false);

        internal string Folder => Path.Combine(BluetoothAdapter.DevicesFolder, Name);

        /// <summary>The device whose folder this is; its address made from its name.</summary>
        internal static BluetoothDevice InFolder(string folder)
        {
            var name = Path.GetFileName(folder);
            var hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(name));
            // A locally administered unicast address.
            hash[0] = (byte)((hash[0] | 0x02) & 0xFE);
            return new BluetoothDevice(name, string.Join(":", hash.Take(6).Select(b => b.ToString("X2"))));
        }
    }

    public enum ScanMode
    {
        None = 20,
        Connectable = 21,
        ConnectableDiscoverable = 23,
    }

    /// <summary>The Bluetooth radio: a switch that remembers its state, its name and its scan mode.</summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";

        private DateTime _discoverableUntil = DateTime.MinValue;

        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        /// <summary>The folder whose sub-folders are the devices in range.</summary>
        internal static string DevicesFolder => Path.Combine(Android.OS.Environment.HomeDirectory, "bluetooth");

        /// <summary>The devices in range, by name.</summary>
        internal static List<BluetoothDevice> DevicesInRange(string folder = null)
        {
            folder ??= DevicesFolder;
            if (!Directory.Exists(folder))
                return new List<BluetoothDevice>();
            return Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal).Select(BluetoothDevice.InFolder).ToList();
        }

        public bool IsEnabled { get; private set; }

        /// <summary>The name other devices see.</summary>
        public string Name { get; private set; } = Build.Model;

        public bool IsDiscovering { get; internal set; }

        /// <summary>Discoverable while on and within the time the user allowed, else connectable while on.</summary>
        public ScanMode ScanMode => !IsEnabled ? ScanMode.None
            : DateTime.UtcNow < _discoverableUntil ? ScanMode.ConnectableDiscoverable : ScanMode.Connectable;

        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        public bool Disable()
        {
            IsEnabled = false;
            IsDiscovering = false;
            _discoverableUntil = DateTime.MinValue;
            return true;
        }

        public bool SetName(string name)
        {
            Name = name;
            return true;
        }

        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }

        /// <summary>The system's discoverable request, which the user allows: on, and discoverable for that long.</summary>
        internal void MakeDiscoverable(int seconds)
        {
            IsEnabled = true;
            _discoverableUntil = DateTime.UtcNow.AddSeconds(seconds);
        }

        /// <summary>A server socket that devices in range connect to; throws when the radio is off.</summary>
        public BluetoothServerSocket ListenUsingRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            if (!IsEnabled)
                throw new Java.IO.IOException("Bluetooth is off");
            return new BluetoothServerSocket();
        }
    }

    /// <summary>Listens for devices in range that connect: one connects by putting its "in" file there.</summary>
    public sealed class BluetoothServerSocket : Java.Lang.Object
    {
        private const int PollMillis = 50;

        private readonly ManualResetEventSlim _closed = new ManualResetEventSlim(false);

        /// <summary>The devices around the transmitter that listens (a later start has its own home).</summary>
        private readonly string _devicesFolder = BluetoothAdapter.DevicesFolder;

        internal BluetoothServerSocket()
        {
        }

        /// <summary>Waits for a device to connect and returns the link to it; throws once closed.</summary>
        public BluetoothSocket Accept()
        {
            while (true)
            {
                if (_closed.IsSet)
                    throw new Java.IO.IOException("Socket closed");
                var device = BluetoothAdapter.DevicesInRange(_devicesFolder).FirstOrDefault(d => File.Exists(Path.Combine(d.Folder, BluetoothSocket.InFile)));
                if (device != null)
                    return new BluetoothSocket(device, true);
                _closed.Wait(PollMillis);
            }
        }

        public void Close()
        {
            _closed.Set();
        }
    }

    /// <summary>A link to one device: its streams are the device folder's "in" and "out" files.</summary>
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        internal const string InFile = "in";
        internal const string OutFile = "out";

        private readonly ManualResetEventSlim _closed = new ManualResetEventSlim(false);

        internal BluetoothSocket(BluetoothDevice device, bool connected)
        {
            RemoteDevice = device;
            IsConnected = connected;
            InputStream = new LinkInputStream(this);
            OutputStream = new LinkOutputStream(this);
        }

        public BluetoothDevice RemoteDevice { get; }

        public bool IsConnected { get; private set; }

        public Stream InputStream { get; }

        public Stream OutputStream { get; }

        /// <summary>Connects when the device is in range; throws otherwise, or once closed.</summary>
        public void Connect()
        {
            if (_closed.IsSet)
                throw new Java.IO.IOException("Socket closed");
            if (!Directory.Exists(RemoteDevice.Folder))
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
            _closed.Set();
        }

        /// <summary>Throws as a broken link does: closed, never connected, or the device out of range.</summary>
        private void CheckLink()
        {
            if (_closed.IsSet)
                throw new IOException("socket closed");
            if (!IsConnected)
                throw new IOException("socket not connected");
            if (!Directory.Exists(RemoteDevice.Folder))
                throw new IOException("Connection reset by peer");
        }

        private abstract class LinkStream : Stream
        {
            protected LinkStream(BluetoothSocket socket)
            {
                Socket = socket;
            }

            protected BluetoothSocket Socket { get; }

            public override bool CanSeek => false;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }

        /// <summary>Takes what the device put in its "in" file, waiting while there is none.</summary>
        private sealed class LinkInputStream : LinkStream
        {
            private const int PollMillis = 50;

            private byte[] _pending = new byte[0];
            private int _offset;

            public LinkInputStream(BluetoothSocket socket) : base(socket)
            {
            }

            public override bool CanRead => true;

            public override bool CanWrite => false;

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (_offset >= _pending.Length)
                {
                    Socket.CheckLink();
                    if (!Take())
                        Socket._closed.Wait(PollMillis);
                }
                int n = Math.Min(count, _pending.Length - _offset);
                Array.Copy(_pending, _offset, buffer, offset, n);
                _offset += n;
                return n;
            }

            /// <summary>Moves the "in" file aside and keeps its bytes; false when there is none.</summary>
            private bool Take()
            {
                var path = Path.Combine(Socket.RemoteDevice.Folder, InFile);
                var taken = path + ".taken";
                try
                {
                    File.Move(path, taken, true);
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
                catch (DirectoryNotFoundException)
                {
                    return false;
                }
                _pending = File.ReadAllBytes(taken);
                _offset = 0;
                File.Delete(taken);
                return true;
            }

            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>Appends what the app writes to the device's "out" file.</summary>
        private sealed class LinkOutputStream : LinkStream
        {
            public LinkOutputStream(BluetoothSocket socket) : base(socket)
            {
            }

            public override bool CanRead => false;

            public override bool CanWrite => true;

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count)
            {
                Socket.CheckLink();
                using (var file = new FileStream(Path.Combine(Socket.RemoteDevice.Folder, OutFile), FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    file.Write(buffer, offset, count);
                }
            }
        }
    }
}

namespace Android.Companion
{
    public sealed class BluetoothDeviceFilter : Java.Lang.Object
    {
        private BluetoothDeviceFilter(Java.Util.Regex.Pattern namePattern)
        {
            NamePattern = namePattern;
        }

        internal Java.Util.Regex.Pattern NamePattern { get; }

        /// <summary>Whether the device's name contains a match of the pattern (any name when none is set).</summary>
        internal bool Matches(Android.Bluetooth.BluetoothDevice device) => NamePattern == null || NamePattern.Regex.IsMatch(device.Name ?? "");

        public sealed class Builder : Java.Lang.Object
        {
            private Java.Util.Regex.Pattern _namePattern;

            public Builder SetNamePattern(Java.Util.Regex.Pattern regex)
            {
                _namePattern = regex;
                return this;
            }

            public BluetoothDeviceFilter Build() => new BluetoothDeviceFilter(_namePattern);
        }
    }

    public sealed class AssociationRequest : Java.Lang.Object
    {
        private AssociationRequest(List<BluetoothDeviceFilter> filters, bool singleDevice)
        {
            Filters = filters;
            SingleDevice = singleDevice;
        }

        internal List<BluetoothDeviceFilter> Filters { get; }

        internal bool SingleDevice { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<BluetoothDeviceFilter> _filters = new List<BluetoothDeviceFilter>();
            private bool _singleDevice;

            public Builder AddDeviceFilter(BluetoothDeviceFilter deviceFilter)
            {
                _filters.Add(deviceFilter);
                return this;
            }

            public Builder SetSingleDevice(bool singleDevice)
            {
                _singleDevice = singleDevice;
                return this;
            }

            public AssociationRequest Build() => new AssociationRequest(new List<BluetoothDeviceFilter>(_filters), _singleDevice);
        }
    }

    /// <summary>
    /// Finds companion devices to associate with: the devices in range (see the top of this file)
    /// that any of the request's filters matches. The callback hears from the main loop: a failure
    /// when none is found, else the chooser to launch, which answers with the device picked.
    /// </summary>
    public class CompanionDeviceManager : Java.Lang.Object
    {
        public const string ExtraDevice = "android.companion.extra.DEVICE";

        internal CompanionDeviceManager()
        {
        }

        public void Associate(AssociationRequest request, Callback callback, Handler handler)
        {
            var adapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            adapter.IsDiscovering = true;
            var found = Android.Bluetooth.BluetoothAdapter.DevicesInRange()
                .Where(d => request.Filters.Count == 0 || request.Filters.Any(f => f.Matches(d)))
                .ToList();
            Looper.MainLooper.Post(() =>
            {
                adapter.IsDiscovering = false;
                if (found.Count == 0)
                    callback.OnFailure(new Java.Lang.String("No devices found"));
                else
                    callback.OnDeviceFound(new IntentSender(new Intent(null, typeof(DeviceChooserActivity)).PutExtra(ExtraDevice, found[0])));
            }, 0);
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract void OnDeviceFound(IntentSender chooserLauncher);

            public abstract void OnFailure(Java.Lang.ICharSequence error);
        }

        /// <summary>
        /// The system's device chooser. The host has no list to show: its user picks the first
        /// device found (by name), which comes back as the result's ExtraDevice.
        /// </summary>
        private sealed class DeviceChooserActivity : Android.App.Activity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                SetResult(Android.App.Result.Ok, new Intent().PutExtra(ExtraDevice, (IParcelable)Intent.GetParcelableExtra(ExtraDevice)));
                Finish();
            }
        }
    }
}
