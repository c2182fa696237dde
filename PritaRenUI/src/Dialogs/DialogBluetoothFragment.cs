/*
 * Runs a dialog that sends or receives a model as JSON text over Bluetooth, with the constructor
 * flag choosing the side. On view creation it hides its content and checks permissions, then
 * renames the adapter to a prefix plus the username and creates a BluetoothService wired to the
 * nested handler. The receiver makes the device discoverable and listens, while the transmitter
 * opens the companion device picker and connects to the chosen device. The service reports back
 * through the handler: state values pass through SetStateAndUi into SetUi, and incoming bytes are
 * decoded and passed to receiveModelInformation, which builds up text until the end marker
 * arrives. The receiver's Proceed writes back a success text that makes the transmitter finish,
 * and Cancel, OK or destroying the view restore the adapter name.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using PritaRen.UI.Common;
using PritaRen.UI.Views;
using PritaRen.Core;
using PritaRen.Core.Models;





namespace PritaRen.UI.Dialogs
{
    public class DialogBluetoothFragment : BaseDialogFragment<DialogBluetoothFragmentEventArgs>
    {
        TextView _dialogFilePickerTitleTextView;
        TextView _headerTextView;
        TextView _bodyTextView;
        Button _cancelButton;
        Button _okButton;
        Button _bluetoothMainButton;
        LinearLayout _textLinearLayout;
        /// <summary>
        /// Created only when Bluetooth startup begins, after permissions pass, so it is null during
        /// earlier SetUi calls; every use goes through ?. for that reason.
        /// </summary>
        WaitUiHelper _waitUiHelper;
        ImageView _checkmarkImageView;
        ImageView _topGradientBarImageView;
        FrameLayout _mainFrameLayout;



        /// <summary>
        /// Null on devices without Bluetooth; both pairing paths then show the no-Bluetooth error
        /// and stop there.
        /// </summary>
        BluetoothAdapter _adapter;
        /// <summary>
        /// Replaced by a fresh instance each time discovery restarts, and set to null once the
        /// receiver accepts a transfer, which turns the main button into a no-op.
        /// </summary>
        BluetoothService _bluetoothService;
        Drawable _gradientBar;

        private bool _isReceiver;
        private string _modelJson;         // Gets pased into the constructor.  Will be empty if we are receiving, or full if we are transmitting.
        private string _receivedModelJson = "";  // This gets built when it's received.  After the transfer is accepted, we'll return this in the callback.
        /// <summary>
        /// Read from settings when the fragment is constructed; it becomes part of the advertised
        /// adapter name.
        /// </summary>
        private string _deviceName = Globals.IoC.Resolve<SystemSettings>().Username;
        private string _originalAdapterName;  // The adapter name before it was renamed, restored on shutdown.

        /// <summary>
        /// Appended to the sent JSON; the receiver knows the transfer is complete when its buffer
        /// ends with this 29-character text.
        /// </summary>
        private const string _END_MODEL_TRANSMISSION_MARKER = "END_MODEL_TRANSMISSION_MARKER";
        /// <summary>
        /// Written back by the receiver on acceptance; the transmitter finishes only when a single
        /// decoded chunk equals exactly this text.
        /// </summary>
        private const string _TRANSMISSION_SUCCESSFUL = "TRANSMISSION_SUCCESSFUL";

        /// <summary>
        /// Latched by the finished UI state; after that SetUi ignores every request, so late
        /// service callbacks cannot overwrite the completion screen.
        /// </summary>
        private bool _isFinished;

        /// <summary>
        /// modelJson is read only on the transmitter side, when the model is sent.
        /// </summary>
        public DialogBluetoothFragment(bool isReceiver, string modelJson = null)
        {
            _isReceiver = isReceiver;
            _modelJson = modelJson;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DialogBluetooth, container, false);
            // Views must be found before the first SetUi call, since every UI state touches them.
            FindViews(view, container);

            ((MainActivity)Activity).ActivityResultHandler -= HandleActivityResult;
            ((MainActivity)Activity).ActivityResultHandler += HandleActivityResult;
            // The activity-result handler was removed and re-added just above so a recreated view
            // never subscribes twice; it delivers the device picker's result.
            WireUIEvents();

            _gradientBar = Resources.GetDrawable(Resource.Drawable.GradientBar, null);

            // Hides the main button and the text until a service state picks a real screen; the
            // spinner does not exist yet, so its Hide is skipped.
            SetUi(BluetoothDialogUiStates.STATE_INITIAL);
            // Either starts Bluetooth at once or defers startup to OnRequestPermissionsResult
            // after asking the user.
            HandlePermissionsCheck();


            return view;
        }

        /// <summary>
        /// _adapter stays null if startup never ran, such as when permissions were refused, hence
        /// the ?. on the rename.
        /// </summary>
        public override void OnDestroyView()
        {
            ((MainActivity)Activity).ActivityResultHandler -= HandleActivityResult;
            // Back or a touch outside closes the dialog without Cancel or OK; the name is put back then too.
            _adapter?.SetName(_originalAdapterName);
            base.OnDestroyView();
        }

        private void FindViews(View view, ViewGroup parentView)
        {
            _dialogFilePickerTitleTextView = view.FindViewById<TextView>(Resource.Id.DialogFilePickerTitle);
            _headerTextView = view.FindViewById<TextView>(Resource.Id.BluetoothStatusHeader);
            _bodyTextView = view.FindViewById<TextView>(Resource.Id.BluetoothStatusText);
            _cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            _okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);
            _bluetoothMainButton = view.FindViewById<Button>(Resource.Id.BluetoothStatusButton);
            _checkmarkImageView = view.FindViewById<ImageView>(Resource.Id.BluetoothCheckMarkImageView);
            _textLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.TextContainer);
            _topGradientBarImageView = view.FindViewById<ImageView>(Resource.Id.TopGradientBar);
            _mainFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.BluetoothMainFrameLayout);

        }

        private void StartWaitUiHelper()
        {
            // The spinner is shown inside the text container; its callback argument does nothing.
            _waitUiHelper = new WaitUiHelper(Activity, _textLinearLayout, (a) => { });
            _waitUiHelper.Start();
        }

        private void InitializeBluetoothObjects()
        {
            _adapter = BluetoothAdapter.DefaultAdapter;
            // Saved before renaming so ShutdownBluetooth and OnDestroyView can put it back; null
            // when there is no adapter.
            _originalAdapterName = _adapter?.Name;
            // The "PritaRen " prefix is stripped again on the receiver when the sender name is
            // shown in the transfer request.
            _adapter?.SetName("PritaRen " + _deviceName);
            // The handler routes the service's messages back into this fragment's UI methods.
            _bluetoothService = new BluetoothService(Activity.ApplicationContext, new MyHandler(this));
            

        }

        /// <summary>
        /// Must run after InitializeBluetoothObjects, because both pairing paths use _adapter and
        /// _bluetoothService.
        /// </summary>
        private void StartBluetoothCommunication()
        {


            if (_isReceiver == true)
            {
                ReceiverInitializeText();     // Just initializing the title for defaults
                ReceiverStartPairing();
            }
            else // TRANSMITTER
            {
                TransmitterInitializeText();  // Just initializing the title for defaults
                TransmitterStartPairing();
            }
        }

        private void WireUIEvents()
        {
            _cancelButton.Click += (s, e) =>
            {
                // Renames the adapter and stops the service before dismissing, so the phone stops
                // advertising the PritaRen name.
                ShutdownBluetooth();
                DismissAndRaiseEvent(DialogResult.Cancel, null);
            };
            _bluetoothMainButton.Click += (s, e) =>
            {
                HandleMainButtonClick();
            };
            // SetUi reveals OK in the finished state. The receiver returns the accumulated JSON,
            // while the transmitter returns no payload; both shut Bluetooth down first.
            _okButton.Click += (s, e) =>
            {
                if(_isReceiver == true)
                {
                    ShutdownBluetooth();
                    DismissAndRaiseEvent(DialogResult.Ok, new DialogBluetoothFragmentEventArgs { modelJSON = _receivedModelJson });
                }
                else
                {
                    ShutdownBluetooth();
                    DismissAndRaiseEvent(DialogResult.Ok, null);
                }
            };

        }

        /// <summary>
        /// Each step is null-checked, so this works before startup and after the receiver has
        /// already cleared the service.
        /// </summary>
        private void ShutdownBluetooth()
        {
            if(_adapter != null)
            {
                _adapter.SetName(_originalAdapterName);
            }
            if(_bluetoothService != null)
            {
                _bluetoothService.Stop();
            }
        }

        private void ReceiverInitializeText()
        {
            _dialogFilePickerTitleTextView.SetText(Resource.String.ModelReceiveByBT, TextView.BufferType.Normal);
        }

        private void TransmitterInitializeText()
        {
            _dialogFilePickerTitleTextView.SetText(Resource.String.ModelBluetoothTransfer, TextView.BufferType.Normal);
        }

        /// <summary>
        /// The main button's meaning depends on side and service state: the receiver's Proceed
        /// accepts, the transmitter's Proceed sends, and a transmitter still listening restarts
        /// discovery. Nothing happens once the service is null.
        /// </summary>
        private void HandleMainButtonClick()
        {
            if (_bluetoothService != null)
            {
                if (_isReceiver == true)
                {
                    AcceptModelTransmission();
                }
                else
                {
                    if (_bluetoothService.GetState() == BluetoothServiceStates.STATE_LISTEN)
                    {
                        RestartBluetoothDiscovery();
                    }
                    else
                    {
                        SendModelInformation();
                    }
                }
            }
        }

        /// <summary>
        /// Cancels any running scan, opens the companion device picker, whose answer arrives in
        /// HandleActivityResult, and swaps in a fresh service.
        /// </summary>
        private void RestartBluetoothDiscovery()
        {
            if (_adapter.IsDiscovering == true)
            {
                _adapter.CancelDiscovery();
            }

            var bluetoothAssociationRequest = new BluetoothAssociationRequest(Activity);
            bluetoothAssociationRequest.MakeRequest();

            // The old service is stopped before it is replaced. Only the receiver listens again;
            // the transmitter's new service waits for Connect from pairWithDevice.
            _bluetoothService.Stop();
            _bluetoothService = new BluetoothService(Activity.ApplicationContext, new MyHandler(this));

            if (_isReceiver == true)
            {
                _bluetoothService.Start();
            }
        }

        /// <summary>
        /// Reacts only to the picker's request code. OK with data connects to the chosen device, OK
        /// without data does nothing, and any other result shows the canceled state.
        /// </summary>
        void HandleActivityResult(object sender, MainActivity.ActivityResultArgs args)
        {
            if (args.requestCode == BluetoothAssociationRequest.SELECT_DEVICE_REQUEST_CODE)
            {
                if (args.resultCode == Android.App.Result.Ok)
                {
                    if (args.data != null)
                    {
                        // The key is the companion device manager's extra for the selected device.
                        BluetoothDevice deviceToPairWith = (BluetoothDevice)args.data.GetParcelableExtra("android.companion.extra.DEVICE");
                        pairWithDevice(deviceToPairWith);
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING);
                    }
                }
                else
                {
                    SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CANCELED);
                }
            }
        }

        /// <summary>
        /// Writes only when connected; in any other state the click does nothing. The JSON and the
        /// marker go out as one byte array encoded by Java String.GetBytes, Android's default
        /// charset UTF-8.
        /// </summary>
        private void SendModelInformation()
        {
            if(_bluetoothService.GetState() == BluetoothServiceStates.STATE_CONNECTED)
            {
                _bluetoothService.Write(new Java.Lang.String(_modelJson + _END_MODEL_TRANSMISSION_MARKER).GetBytes());
                SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMITTING);
            }
        }

        /// <summary>
        /// Turns Bluetooth on if it is off and asks for discoverability when the device is not
        /// already connectable and discoverable. The service then starts listening.
        /// </summary>
        private void ReceiverStartPairing()
        {


            if (_adapter == null)
            {
                SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                return;
            }
            if (!_adapter.IsEnabled)
            {
                _adapter.Enable();
            }
            if (_adapter.ScanMode != ScanMode.ConnectableDiscoverable)
            {
                Intent discoverableIntent = new Intent(BluetoothAdapter.ActionRequestDiscoverable);
                // The discoverable duration is given in seconds, so 300 means five minutes.
                discoverableIntent.PutExtra(BluetoothAdapter.ExtraDiscoverableDuration, 300);
                // The system prompt is not awaited; listening starts right away.
                StartActivity(discoverableIntent);
            }
            _bluetoothService.Start();

        }

        /// <summary>
        /// Unlike the receiver, this path makes no discoverability request; the transmitter finds
        /// the receiver through the device picker.
        /// </summary>
        private void TransmitterStartPairing()
        {
            if (_adapter == null)
            {
                SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                return;
            }
            if (!_adapter.IsEnabled)
            {
                _adapter.Enable();
            }
            RestartBluetoothDiscovery();
        }
        /// <summary>
        /// Only the transmitter connects out, and a second request made while already connecting is
        /// ignored.
        /// </summary>
        private void pairWithDevice(BluetoothDevice device)
        {
            if (!_isReceiver && _bluetoothService.GetState() != BluetoothServiceStates.STATE_CONNECTING)
            {
                _bluetoothService.Connect(device);
            }
        }

        //--------------------------  MyHandler  ---------------------------------------

        private class MyHandler : Handler
        {
            DialogBluetoothFragment _dialogBluetoothFragment;
            /// <summary>
            /// One stateful decoder lasts for the whole connection and holds partial UTF-8
            /// sequences between reads. If a two-byte character is split, the first read decodes
            /// without it and the next read emits it.
            /// </summary>
            readonly System.Text.Decoder _readDecoder = System.Text.Encoding.UTF8.GetDecoder();

            public MyHandler(DialogBluetoothFragment chat)
            {
                _dialogBluetoothFragment = chat;
            }

            /// <summary>
            /// msg.What 0 carries a BluetoothServiceStates value in Arg1, and 2 carries a byte
            /// buffer whose first Arg1 bytes are valid; only these two drive the fragment.
            /// </summary>
            public override void HandleMessage(Message msg)
            {
                switch (msg.What)
                {
                    case 0:
                        _dialogBluetoothFragment.SetStateAndUi((BluetoothServiceStates)msg.Arg1);
                        break;
                    case 1:
                        var writeBuffer = new Java.Lang.String((byte[])msg.Obj);
                        break;
                    case 2:
                        var readBytes = (byte[])msg.Obj;
                        // Sized for the worst case, so GetChars cannot overflow; for example, Arg1
                        // = 10 gives 11 slots. Only the count GetChars returns is used.
                        var readChars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(msg.Arg1)];
                        int readCharCount = _readDecoder.GetChars(readBytes, 0, msg.Arg1, readChars, 0);
                        var readMessage = new Java.Lang.String(new string(readChars, 0, readCharCount));
                        _dialogBluetoothFragment.receiveModelInformation(readMessage);

                        break;
                }
            }
        }

        /// <summary>
        /// Called with every decoded chunk on both sides. A chunk equal to the success text
        /// finishes the transmitter. Otherwise chunks build up until the buffer ends with the
        /// marker, so a marker split across reads still matches.
        /// </summary>
        public void receiveModelInformation(Java.Lang.String modelInformation)
        {
            if (modelInformation.Equals((Java.Lang.Object)_TRANSMISSION_SUCCESSFUL))
            {
                _bluetoothService.Stop();
                SetUi(BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED);
            }

            _receivedModelJson += modelInformation;

            var markerSearchValue = "";
            // The strict > means a buffer holding only the marker, that is empty JSON, never
            // matches.
            if(_receivedModelJson.Length > _END_MODEL_TRANSMISSION_MARKER.Length)
            {
                markerSearchValue = _receivedModelJson.Substring(_receivedModelJson.Length - _END_MODEL_TRANSMISSION_MARKER.Length);
            }

            if(markerSearchValue.Equals(_END_MODEL_TRANSMISSION_MARKER))
            {
                // Example: {"a":1} is 7 characters, and with the marker the buffer holds 36;
                // Remove(7) leaves just the JSON.
                _receivedModelJson = _receivedModelJson.Remove(_receivedModelJson.Length - _END_MODEL_TRANSMISSION_MARKER.Length);
                // The JSON is kept in _receivedModelJson and only returned through the OK button.
                SetUi(BluetoothDialogUiStates.STATE_RECEIVER_TRANSMIT_REQUEST);
            }
        }

        /// <summary>
        /// The acknowledgement is written before Stop so the transmitter can finish. Nulling the
        /// service makes later main-button clicks no-ops and makes ShutdownBluetooth skip Stop.
        /// </summary>
        private void AcceptModelTransmission()
        {
            ///////// Write back that Transmission was accepted.
            _bluetoothService.Write(new Java.Lang.String(_TRANSMISSION_SUCCESSFUL).GetBytes());
            _bluetoothService.Stop();
            _bluetoothService = null;

            SetUi(BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED);
        }

        /// <summary>
        /// Each state sets only the views it lists, and other views keep their previous values.
        /// Once the finished state has been shown, every call returns early.
        /// </summary>
        private void SetUi(BluetoothDialogUiStates state)
        {
            if(_isFinished == true)
            {
                return;
            }

            // Only this state reveals OK and hides Cancel.
            if (state == BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED)
            {
                _isFinished = true;
                _headerTextView.SetText(Resource.String.BluetoothTransferComplete, TextView.BufferType.Normal);
                _checkmarkImageView.Visibility = ViewStates.Visible;
                _bodyTextView.Visibility = ViewStates.Gone;
                _bluetoothMainButton.Visibility = ViewStates.Gone;
                _waitUiHelper?.Hide();
                _cancelButton.Visibility = ViewStates.Gone;
                _okButton.Visibility = ViewStates.Visible;
            }
            else if (state == BluetoothDialogUiStates.STATE_RECEIVER_CONNECTED)
            {
                _headerTextView.SetText(Resource.String.BluetoothConnectedHeader, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothWaitingOnTransfer, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Hide();
            }
            else if (state == BluetoothDialogUiStates.STATE_RECEIVER_CONNECTING)
            {
                _headerTextView.SetText(Resource.String.BluetoothPleaseWait, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothEstablishingConnection, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Show();
            }
            else if (state == BluetoothDialogUiStates.STATE_RECEIVER_SEARCHING)
            {
                _headerTextView.SetText(Resource.String.BluetoothSearchingHeader, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothSearchingBody, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Show();
            }
            else if (state == BluetoothDialogUiStates.STATE_RECEIVER_TRANSMIT_REQUEST)
            {
                // Get the name that's sent and cut off its first 8 characters ("PritaRen").
                var name = _bluetoothService.BluetoothDeviceName;                 
                // Names of 8 characters or fewer are shown unchanged.
                if (name.Length > 8)
                {
                    name = name.Substring(8);
                }

                // Fill in the header that says, we received a request.
                _headerTextView.SetText(Resource.String.BluetoothRequestReceived, TextView.BufferType.Normal);

                // Fill in the body text, and add the name of the device at the beginning.
                _bodyTextView.SetText(name + " " + Activity.GetString(Resource.String.BluetoothRequestReceivedBody), TextView.BufferType.Normal);

                // Change the button to "Proceed".
                _bluetoothMainButton.SetText(Resource.String.BluetoothProceed, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Visible;
                _textLinearLayout.Visibility = ViewStates.Visible;

                _waitUiHelper?.Hide();
            }
            else if (state == BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING)
            {
                // Connecting on the transmitter side also greys the background and clears the
                // gradient bar; no other state in SetUi restores them.
                _mainFrameLayout.SetBackgroundResource(Resource.Color.Grey100);
                _headerTextView.SetText(Resource.String.BluetoothPleaseWait, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothEstablishingConnection, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _topGradientBarImageView.SetBackgroundColor(Color.Transparent);
                _waitUiHelper?.Show();
            }
            else if (state == BluetoothDialogUiStates.STATE_TRANSMITTER_SEARCHING)
            {
                _headerTextView.SetText(Resource.String.BluetoothSearchingHeader, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothSearchingBody, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Show();
            }
            else if (state == BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMITTING)
            {
                _headerTextView.SetText(Resource.String.BluetoothPleaseWait, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothTransferring, TextView.BufferType.Normal);
                _textLinearLayout.Visibility = ViewStates.Visible;
                _bluetoothMainButton.Visibility = ViewStates.Gone;
                _waitUiHelper?.Show();
            }
            else if (state == BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMIT_REQUEST)
            {
                // The Proceed button shown here sends the model through HandleMainButtonClick.
                _headerTextView.SetText(Resource.String.BluetoothConnectedHeader, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothTransferRequest, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Visible;
                _bluetoothMainButton.SetText(Resource.String.BluetoothProceed, TextView.BufferType.Normal);
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Hide();
            }
            else if (state == BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR)
            {
                _headerTextView.SetText(Resource.String.BluetoothErrorHeader, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.BluetoothErrorBody, TextView.BufferType.Normal);
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Hide();
            }
            else if (state == BluetoothDialogUiStates.STATE_INITIAL)
            {
                // Runs before _waitUiHelper exists, so the Hide call is skipped at that point.
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Invisible;
                _waitUiHelper?.Hide();
            }
            else if (state == BluetoothDialogUiStates.STATE_TRANSMITTER_CANCELED)
            {
                _bodyTextView.SetText(Resource.String.Message_DiscoveryCanceled, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Hide();
            }
            else if(state == BluetoothDialogUiStates.STATE_BLUETOOTH_PERMISSIONS_ERROR)
            {
                _headerTextView.SetText(Resource.String.Label_Error, TextView.BufferType.Normal);
                _bodyTextView.SetText(Resource.String.Message_BluetoothRequired, TextView.BufferType.Normal);
                _bluetoothMainButton.Visibility = ViewStates.Invisible;
                _textLinearLayout.Visibility = ViewStates.Visible;
                _waitUiHelper?.Hide();
            }
        }

        /// <summary>
        /// Maps service states to UI states for each side. A receiver ignores STATE_NONE, and a
        /// transmitter in STATE_LISTEN gets the no-Bluetooth error screen.
        /// </summary>
        public void SetStateAndUi(BluetoothServiceStates state)
        {

            switch (state)
            {
                case BluetoothServiceStates.STATE_NONE:

                    if (_isReceiver == false)
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_SEARCHING);
                    break;
                case BluetoothServiceStates.STATE_LISTEN:

                    if (_isReceiver == true)
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_SEARCHING);
                    else
                        SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                    break;
                case BluetoothServiceStates.STATE_CONNECTING:
                    if (_isReceiver == true)
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_CONNECTING);
                    else
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING);
                    break;
                case BluetoothServiceStates.STATE_CONNECTED:
                    if (_isReceiver == true)
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_CONNECTED);
                    else
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMIT_REQUEST);
                    break;
            }
        }






        /// <summary>
        /// Takes the device from the clicked BluetoothDeviceView and connects the same way as the
        /// picker path does.
        /// </summary>
        void HandleDeviceButtonClick(object sender, EventArgs e)
        {
            BluetoothDevice deviceToPairWith = ((BluetoothDeviceView)sender).Device;
            pairWithDevice(deviceToPairWith);
            SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING);
        }

        //************************ Resolving Permissions ***********************************

        const string bluetoothPermission = "android.permission.BLUETOOTH";
        const string coarseLocPermission = "android.permission.ACCESS_COARSE_LOCATION";
        /// <summary>
        /// Links RequestPermissions to its answer in OnRequestPermissionsResult.
        /// </summary>
        const int JUSTIFICATION_REQUEST_CODE = 100;

        /// <summary>
        /// Order matters: the spinner must exist before any state change, and the adapter and
        /// service must exist before pairing starts.
        /// </summary>
        private void StartupBluetoothStuff()
        {
            StartWaitUiHelper();
            InitializeBluetoothObjects();
            StartBluetoothCommunication();
        }

        private void HandlePermissionsCheck()
        {
            // On API level 30 and up both permissions are checked, with 0 meaning
            // Permission.Granted; older versions start Bluetooth directly.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
            {
                if ((int)this.Activity.CheckSelfPermission(bluetoothPermission) == 0 && (int)this.Activity.CheckSelfPermission(coarseLocPermission) == 0)
                {
                    StartupBluetoothStuff();
                }
                else
                {
                    SollazaLogger.WriteLine("Permissions were not available.");
                    this.RequestPermissions(new string[2]
                    {
                        bluetoothPermission,
                        coarseLocPermission
                    }, JUSTIFICATION_REQUEST_CODE);
                }
            }
            else
            {
                StartupBluetoothStuff();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == JUSTIFICATION_REQUEST_CODE)
            {
                // Only the first grant result is checked, which is the Bluetooth permission given
                // the order of the request.
                if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    StartupBluetoothStuff();
                }
                else
                {
                    SollazaLogger.WriteLine("Permissions were not granted.");
                    // Bluetooth is not started, and the dialog stays on the permission error.
                    SetUi(BluetoothDialogUiStates.STATE_BLUETOOTH_PERMISSIONS_ERROR);
                }
            }
        }

        

    }
}
