/*
 * Builds one tile for a discovered Bluetooth device, showing a shortened device name and a select
 * button whose clicks are forwarded through selectButtonClicked. Tiles fill the parent's width,
 * size to their content and keep a 20 pixel bottom margin.
 */
using System;

using Android.Bluetooth;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;

namespace PritaRen.UI.Views
{
    class BluetoothDeviceView : FrameLayout
    {
        private View _view;
        private Button _selectButton;
        private TextView _deviceNameTextView;
        private BluetoothDevice _device;

        /// <summary>
        /// Raised with this view as sender, so a handler can read Device from it.
        /// </summary>
        public event EventHandler selectButtonClicked;

        public BluetoothDeviceView(Android.Content.Context context, BluetoothDevice device ) : base(context)
        {
            _view = Android.Views.LayoutInflater.FromContext(context).Inflate(Resource.Layout.BluetoothDeviceView, this, true);
            _view.SetBackgroundResource(Resource.Color.Grey80);
            _device = device;

            FindViews(_view);

            _deviceNameTextView.SetText(GetDeviceName(), TextView.BufferType.Normal);
            _selectButton.Click += (s, e) => { selectButtonClicked?.Invoke(this, e); };


            SetLayoutParameters();
        }

            private void FindViews(View view)
        {
            _selectButton = _view.FindViewById<Button>(Resource.Id.BluetoothDeviceButton);
            _deviceNameTextView = _view.FindViewById<TextView>(Resource.Id.BluetoothDeviceName);
        }

        /// <summary>
        /// Drops the first eight characters of the name, so the name must be at least eight
        /// characters long; a name of exactly eight gives an empty label.
        /// </summary>
        private string GetDeviceName()
        {
            return this.Device.Name.Substring(8);
        }

        private void SetLayoutParameters()
        {
            var deviceTileParams = new ViewGroup.MarginLayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            deviceTileParams.BottomMargin = 20;

            this.LayoutParameters = deviceTileParams;
        }

        public BluetoothDevice Device
        {
            get { return _device; }
        }
    }
}
