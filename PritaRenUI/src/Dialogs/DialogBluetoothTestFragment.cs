/*
 * Diagnostic dialog that checks Bluetooth and coarse location permissions and, once they are
 * available, launches a companion-device association request, reporting progress through the
 * Status text. OnCreateView binds the views, wires the buttons, shows a starting message and runs
 * the permission check. Granted or pre-API-30 paths launch the request at once; otherwise the
 * runtime request's answer comes back through OnRequestPermissionsResult. The chosen device
 * arrives later in HandleActivityResult, which is subscribed to MainActivity's
 * ActivityResultHandler. Views are the only shared state, so FindViews must run before any Status
 * write.
 */
using Android.Bluetooth;

using PritaRen.UI.Common;




namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Diagnostic dialog that checks permissions and launches device association, reporting each
    /// step in the status text.
    /// </summary>
    public class DialogBluetoothTestFragment : BaseDialogFragment<DialogBluetoothTestFragmentEventArgs>
    {

        #region Controls

        /// <summary>
        /// Bound by FindViews from the DialogBluetoothTest layout, so null until OnCreateView has
        /// run.
        /// </summary>
        Android.Widget.Button _testButton;
        Android.Widget.Button _closeButton;
        Android.Widget.TextView _statusTextView;

        #endregion // Controls


        #region Constructor

        public DialogBluetoothTestFragment()
        {

        }
        #endregion // Constructor


        #region Methods

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.DialogBluetoothTest, container, false);
            FindViews(view, container);
            WireUIEvents();


            // This shows only because FindViews ran just above; placed before it, the message
            // would be dropped.
            Status = "Starting...";
            // On API 30 and above with both permissions, or below API 30, the association request
            // is launched during this call.
            HandlePermissionsCheck();


            ((MainActivity)Activity).ActivityResultHandler += HandleActivityResult;

            return view;
        }

        private void FindViews(Android.Views.View view, Android.Views.ViewGroup parentView)
        {
            _testButton = view.FindViewById<Android.Widget.Button>(Resource.Id.TestButton);
            _closeButton = view.FindViewById<Android.Widget.Button>(Resource.Id.CloseButton);
            _statusTextView = view.FindViewById<Android.Widget.TextView>(Resource.Id.StatusText);
        }

        private void WireUIEvents()
        {
            _testButton.Click += delegate
            {
                // Only updates the status text; no Bluetooth work is started.
                Status = "Test Button Clicked";
                return;
            };

            _closeButton.Click += delegate
            {
                // Closes with Ok and no event args, since this dialog returns no data.
                DismissAndRaiseEvent(DialogResult.Ok, null);
            };
            
        }

        /// <summary>
        /// Ignored until FindViews has run.
        /// </summary>
        public string Status
        {
            set
            {
                if (_statusTextView != null)
                {
                    // For example, "Starting..." is shown as "Status:" on one line and
                    // "Starting..." on the next.
                    _statusTextView.Text = "Status:\n" + value;
                }
            }

        }


        void HandleActivityResult(object sender, MainActivity.ActivityResultArgs args)
        {
            // Permissions are checked again directly instead of reading result codes.
            if (args.requestCode == JUSTIFICATION_REQUEST_CODE)
            {
                // Both permissions must be granted here, unlike OnRequestPermissionsResult, which
                // looks only at the first result.
                if (this.Activity.CheckSelfPermission(bluetoothPermission) == Android.Content.PM.Permission.Granted && this.Activity.CheckSelfPermission(coarseLocPermission) == Android.Content.PM.Permission.Granted)
                {
                    StartupBluetoothStuffAsync();
                }
                else
                {
                    SollazaLogger.WriteLine("Permissions were not granted.");
                    Status = "Permissions were not granted.";
                }
            }

            if (args.requestCode == BluetoothAssociationRequest.SELECT_DEVICE_REQUEST_CODE)
            {
                // No data is reported as a found device without a name.
                if (args.data != null)
                {
                    BluetoothDevice device = (BluetoothDevice)args.data.GetParcelableExtra("android.companion.extra.DEVICE");

                    // A device with a null name still logs, since string concatenation turns null
                    // into an empty string.
                    SollazaLogger.WriteLine("+++ Device Found!  Name = " + device.Name);
                    Status = "Device Found!  Name = " + device.Name;
                }
                else
                {
                    SollazaLogger.WriteLine("+++ Device Found!  No Data");
                    Status = "Device Found!  No Data";
                }
            }
        }

        #endregion // Methods


        void HandlePermissionsCheck()
        {
            // Below API 30 no runtime check is made and the request starts directly.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
            {
                if (this.Activity.CheckSelfPermission(bluetoothPermission) == Android.Content.PM.Permission.Granted && this.Activity.CheckSelfPermission(coarseLocPermission) == Android.Content.PM.Permission.Granted)
                {
                    SollazaLogger.WriteLine("Permissions are available.");
                    StartupBluetoothStuffAsync();
                    // The status is set after starting, so "Doing Bluetooth Stuff..." is replaced
                    // by this message.
                    Status = "Permissions are available.";
                }
                else
                {
                    SollazaLogger.WriteLine("Permissions were not available.");
                    Status = "Permissions were NOT available.";
                    // The answer is delivered to OnRequestPermissionsResult with code 100.
                    this.RequestPermissions(new string[2] { bluetoothPermission, coarseLocPermission }, JUSTIFICATION_REQUEST_CODE);
                }
            }
            else
            {
                StartupBluetoothStuffAsync();
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == JUSTIFICATION_REQUEST_CODE)
            {
                // The first entry is the Bluetooth permission, so a denied location permission
                // alone still starts the request.
                if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    StartupBluetoothStuffAsync();
                }
                else
                {
                    SollazaLogger.WriteLine("Permissions were not granted.");
                    Status = "Permissions were not granted.";
                }
            }
        }

        const string bluetoothPermission = "android.permission.BLUETOOTH";
        const string coarseLocPermission = "android.permission.ACCESS_COARSE_LOCATION";


        /// <summary>
        /// Used both for the runtime permission request and for the matching check in
        /// HandleActivityResult.
        /// </summary>
        const int JUSTIFICATION_REQUEST_CODE = 100;

        /// <summary>
        /// Despite the name, this runs synchronously and only launches the association request; its
        /// outcome arrives in HandleActivityResult.
        /// </summary>
        private void StartupBluetoothStuffAsync()
        {
            SollazaLogger.WriteLine("Doing Bluetooth Stuff...");
            Status = "Doing Bluetooth Stuff...";

            var bluetoothRequest = new BluetoothAssociationRequest(Activity);
            // Returns right away; the selected device comes back later with
            // SELECT_DEVICE_REQUEST_CODE.
            bluetoothRequest.MakeRequest();
            
        }
    }
}
