// Stand-in for the Android host (Mono.Android): Android.Bluetooth and Android.Companion.
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    /// <summary>A Bluetooth device the adapter found or is paired with.</summary>
    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public string Address { get; }
    }

    /// <summary>The Bluetooth radio: a switch that remembers its state.</summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled { get; private set; }

        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        public bool Disable()
        {
            IsEnabled = false;
            return true;
        }
    }
}

namespace Android.Companion
{
    public sealed class BluetoothDeviceFilter : Java.Lang.Object
    {
        private BluetoothDeviceFilter()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder SetNamePattern(Java.Util.Regex.Pattern regex) => this;

            public BluetoothDeviceFilter Build() => new BluetoothDeviceFilter();
        }
    }

    public sealed class AssociationRequest : Java.Lang.Object
    {
        private AssociationRequest()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder AddDeviceFilter(BluetoothDeviceFilter deviceFilter) => this;

            public Builder SetSingleDevice(bool singleDevice) => this;

            public AssociationRequest Build() => new AssociationRequest();
        }
    }

    /// <summary>
    /// Finds companion devices to associate with. No Bluetooth device is in range here, so every
    /// search fails, which the callback hears from the main loop.
    /// </summary>
    public class CompanionDeviceManager : Java.Lang.Object
    {
        internal CompanionDeviceManager()
        {
        }

        public void Associate(AssociationRequest request, Callback callback, Handler handler)
        {
            Looper.MainLooper.Post(() => callback.OnFailure(new Java.Lang.String("No devices found")), 0);
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract void OnDeviceFound(IntentSender chooserLauncher);

            public abstract void OnFailure(Java.Lang.ICharSequence error);
        }
    }
}
