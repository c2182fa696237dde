/*
 * Power-save dialog with three switches, for the RF deck, the screen and Bluetooth, each preset
 * from the device's current state. OK and Quick Sleep act only on a long press; Quick Sleep first
 * turns every switch off. CheckForHibernate puts up an SD card warning before an all-off request
 * when a card is present; otherwise SetRFAndScreenState applies RF and Bluetooth, then tries to
 * turn the screen off. If the app lacks device-admin rights, it asks for them, and
 * OnActivityResult either finishes the screen-off or restores the switches.
 * Globals.IsRFScreenAlreadyOpened stays true from view creation until the view is destroyed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;
using PritaRen.Core;
using System.Threading;

namespace PritaRen.UI.Dialogs
{
    public class DialogRFActivityEventArgs : DialogResultEventArgs
    {
        public bool RfEnabled { get; set; }
        public bool ScreenEnabled { get; set; }
        public bool BluetoothEnabled { get; set; }
    }
    /// <summary>
    /// Creates the powersave/RF activity dialog
    /// </summary>
    public class DialogRFActivityFragment : BaseDialogFragment<DialogRFActivityEventArgs>
    {
        public enum Triggers { DoubleClick = 0, SingleClick = 1 };
        /// <summary>
        /// Request code matched in OnActivityResult to recognise the device-admin activation
        /// result.
        /// </summary>
        int ACTIVATION_REQUEST = 23;

        private Switch _rfStateSwitch;
        private Switch _screenStateSwitch;
        private Switch _bluetoothStateSwitch;

        public DialogRFActivityFragment() { }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogRFActivity, container, false);

            // Set when the view is created and cleared in OnDestroyView.
            Globals.IsRFScreenAlreadyOpened = true;

            FindControls(view);
            SetUI();
            WireUpOkCancelButtons(view);

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            Globals.IsRFScreenAlreadyOpened = false;
        }

        private void WireUpOkCancelButtons(View view)
        {
            var cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            // Cancel dismisses without applying any switch or raising a result event.
            cancelButton.Click += (sender, e) => Dismiss();

            var okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);
            // A short tap on OK does nothing; only a long press applies the switches.
            okButton.LongClick += (sender, e) => CheckForHibernate();

            var quickSleepButton = view.FindViewById<Button>(Resource.Id.DialogQuickSleepButton);
            quickSleepButton.LongClick += (sender, e) =>
            {
                // Clearing all three switches sends CheckForHibernate down its all-off path, where
                // the SD card check applies.
                _rfStateSwitch.Checked = false;
                _screenStateSwitch.Checked = false;
                _bluetoothStateSwitch.Checked = false;
                CheckForHibernate();
            };
        }

        private void FindControls(View view)
        {
            _rfStateSwitch = view.FindViewById<Switch>(Resource.Id.RFStateSwitch);
            _screenStateSwitch = view.FindViewById<Switch>(Resource.Id.ScreenStateSwitch);
            _bluetoothStateSwitch = view.FindViewById<Switch>(Resource.Id.BluetoothStateSwitch);
        }

        private void SetUI()
        {
            _rfStateSwitch.Checked = Utils.IsRFEnabled();
            _screenStateSwitch.Checked = IsScreenOn(this.Activity);
            _bluetoothStateSwitch.Checked = Utils.IsBluetoothEnabled();
        }

        public bool IsScreenOn(Context context)
        {
            return ((PowerManager)context.GetSystemService((Context.PowerService))).IsScreenOn;
        }

        private void ShowSdCardWarning()
        {
            var _sdCardWarningDialog = new BusyDialog(this.Activity);

            // Remove title bar then expand layout
            _sdCardWarningDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // The warning is a separate BusyDialog that is not tied to this fragment's view.
            var inflater = LayoutInflater.From(this.Activity);
            View contentLayout = inflater.Inflate(Resource.Layout.SdCardWarningDialog, null);
            _sdCardWarningDialog.SetContentView(contentLayout);
            Utils.SetWindowLayout(_sdCardWarningDialog.Window, 267, 333);

            // Set up button callbacks
            var rightBtn = _sdCardWarningDialog.FindViewById<Button>(Resource.Id.DialogButtonRight);
            // The right button goes ahead with applying the switches. The left button and back
            // both dismiss and reset the switches from the device's state.
            rightBtn.Click += (a, b) =>
            {
                _sdCardWarningDialog.Dismiss();
                SetRFAndScreenState();
            };
            var leftBtn = _sdCardWarningDialog.FindViewById<Button>(Resource.Id.DialogButtonLeft);
            leftBtn.Click += (a, b) =>
            {
                _sdCardWarningDialog.Dismiss();
                SetUI();
            };

            // set up default actions
            _sdCardWarningDialog.BackPressed += (a, b) =>
            {
                _sdCardWarningDialog.Dismiss();
                SetUI();
            };

            // set up dialog flags
            _sdCardWarningDialog.SetCanceledOnTouchOutside(false);
            _sdCardWarningDialog.SetCancelable(true);

            _sdCardWarningDialog.Show();
        }

        private void CheckForHibernate()
        {

            // The flag is reset to true first and cleared only after the screen has actually been
            // put to sleep.
            Globals.IsScreenOn = true;

            if (!_rfStateSwitch.Checked && !_screenStateSwitch.Checked && !_bluetoothStateSwitch.Checked)
            {
                // Bluetooth state is recorded as turning off when it is currently on, and as off
                // otherwise. This happens before the SD card check, so it is set even if the user
                // then backs out of the warning.
                Globals.BluetoothState = Utils.IsBluetoothEnabled() ? HibernateRfState.TURNINGOFF : HibernateRfState.OFF;

                if (Utils.IsSDCardPresent())
                {
                    ShowSdCardWarning();
                    return;
                }
            }

            SetRFAndScreenState();
        }

        private void SetRFAndScreenState()
        {
            if (_rfStateSwitch.Checked)
            {
                // IsAutoRFOn is cleared on both branches, so applying the switches always turns
                // automatic RF off.
                Globals.IsAutoRFOn = false;
                Utils.TurnOnRfDeck();
            }
            else
            {
                Utils.TurnOffRfDeck();
                Globals.IsAutoRFOn = false;
            }

            Utils.SetBluetoothEnable(_bluetoothStateSwitch.Checked);
            // This pause blocks the calling thread, which is the UI thread here, since the method
            // runs from click handlers.
            Thread.Sleep(250);   // We need to directly check to see if bluetooth/RF is off.

            if (!_screenStateSwitch.Checked)
            {
                var powerManager = (PowerManager)this.Activity.GetSystemService(Context.PowerService);

                // If the screen is already off, nothing further happens and the dialog stays open.
                if (powerManager.IsScreenOn)
                {
                    try
                    {
                        Utils.PutScreenToSleep(this.Activity);

                        Globals.IsScreenOn = false;

                        Dismiss();
                    }
                    catch (Java.Lang.SecurityException)
                    {
                        // User has not given this app admin permission to turn off the device, so prompt the user now.
                        ComponentName deviceAdmin = new ComponentName(this.Activity, Java.Lang.Class.FromType(typeof(AdminReciever)));
                        // Asks the system to grant device-admin rights for AdminReciever. The
                        // result returns through OnActivityResult with ACTIVATION_REQUEST.
                        Intent activationIntent = new Intent("android.app.action.ADD_DEVICE_ADMIN").PutExtra("android.app.extra.DEVICE_ADMIN", deviceAdmin);

                        StartActivityForResult(activationIntent, ACTIVATION_REQUEST);
                    }
                }
            }
            else
            {
                // With the screen switch on, the dialog closes as soon as RF and Bluetooth have
                // been applied.
                Dismiss();
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == ACTIVATION_REQUEST)
            {
                if (resultCode == ((int)Result.Ok))
                {
                    // Admin privilages now granted, turn off screen
                    try
                    {
                        // A SecurityException here is ignored, and the dialog is dismissed whether
                        // or not the screen went off.
                        Utils.PutScreenToSleep(this.Activity);
                        Globals.IsScreenOn = false;
                    }
                    catch (Java.Lang.SecurityException) { }

                    Dismiss();
                }
                else // Admin privileges not granted.  Revert switches to like above.
                {
                    // On refusal, the screen and RF switches are turned back on and the RF deck is
                    // switched on again. The Bluetooth switch is re-read from the device, and the
                    // dialog stays open.
                    _screenStateSwitch.Checked = true;
                    _rfStateSwitch.Checked = true;
                    _bluetoothStateSwitch.Checked = Utils.IsBluetoothEnabled();
                    Globals.IsAutoRFOn = false;

                    Utils.TurnOnRfDeck();
                }
            }
        }
    }
}
