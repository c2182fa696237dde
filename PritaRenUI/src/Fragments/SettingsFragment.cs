/*
 * Builds and runs the settings screen. It inflates the layout, looks up its controls and fills
 * them from the view model's Settings and MonitorStatus, then wires control events back into those
 * settings. OnCreateView sets the order of these steps and subscribes to QosPropertyChanged so the
 * link-quality readouts refresh; OnDestroyView removes that subscription. Backup and restore go
 * through the resolved Storage object, which is asked for storage permission first when it is
 * missing. Each resume re-derives the transmitter registration layout from the stored flag or,
 * with Wi-Fi on, from an XML query posted to a server.
 */
using Android.Content;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

using AirWare.UI.Views;

using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

using Uri = Android.Net.Uri;
using Result = PritaRen.UI.Dialogs.DialogResult;


namespace PritaRen.UI.Fragments
{

	/// <summary>Displays the settings panel</summary>
	[Register("pritaren.ui.fragments.SettingsFragment")]
    public class SettingsFragment : PritaRenFragmentBase<SettingsViewModel>
    {//=================================================================== SettingsFragment ===
		#region ---- Constructors ----
		/// <summary>
		/// Hands the JSON parameter string to the base fragment and does nothing else, since the
		/// controls only exist after OnCreateView.
		/// </summary>
		public SettingsFragment( string jsonParams ) : base (jsonParams) {}
		#endregion

		#region ---- Public/Protected Methods ----

        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			// Storage is kept in a field because the permission flow finishes later, in
			// OnActivityResult, long after this method returns.
			_storage = Globals.IoC.Resolve<Storage>();

            // The layout is inflated without a parent, so the fragment machinery attaches the
            // returned view.
            MainView = inflater.Inflate( Resource.Layout.Settings, null );

            // The typeface is created before StyleFonts runs, because StyleFonts applies it to the
            // serial number and version views.
            _typeFace = Typeface.CreateFromAsset( container.Context.Assets, "Fonts/AndaleMono.ttf");
            _serialNoView = MainView.FindViewById<TextView>( Resource.Id.settings_serial_number );

            // FindControls has to come first because ApplySettings and RegisterEventHandlers
            // dereference the fields it assigns. ApplySettings runs before the handlers are
            // attached, so filling in the initial values does not fire TextChanged or
            // CheckedChange and write them straight back to the settings.
            FindControls( MainView );
            ApplySettings();
            RegisterEventHandlers();

            ShowVersionNumberEx( MainView );
            DisplayDebugInfo( MainView );
            StyleFonts( MainView );

            // Removing the handler before adding it keeps at most one OnQosUpdate subscription,
            // even if OnCreateView runs again on the same instance.
            ViewModel.MonitorStatus.QosPropertyChanged -= OnQosUpdate;
            ViewModel.MonitorStatus.QosPropertyChanged += OnQosUpdate;

            return MainView;
		}


        // This is a hack to get around Crash on this line:
        //      Android.Runtime.JNINatives.CallVoidMethod (jobject, jclass, IntPtr, JValue*) [0x0009d] in <94e373da8ed443b8bb6503349236d5a2>:0
        //            at Android.Graphics.Typeface.Finalize () [0x00000]
        //            at Java.Interop.JniPeerStrongRefConditionalWeakGCHandler.CSharpTrigger () [0x00024] in /Users/builder/jenkins/workspace/monodroid-image-build/Trunk~2018-05/external/Java.Interop/src/Java.Interop/Java.Interop/JniPeerStrongRefConditionalWeakGCHandler.cs:40 
        //            at Java.Interop.JniRuntime.JniValueManager.DoFinalizerAction () [0x0005e] in /Users/builder/jenkins/workspace/monodroid-image-build/Trunk~2018-05/external/Java.Interop/src/Java.Interop/Java.Interop/JniRuntime.JniValueManager.cs:144 
        //            at System.Threading.Tasks.Task.Execute () [0x0006e] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/System/threading/Tasks/Task.cs:2816 
        //            at System.Threading.Tasks.Task.ExecutionContextCallback (object obj) [0x00032] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/System/threading/Tasks/Task.cs:2923 
        //            at System.Threading.ExecutionContext.RunInternal (System.Threading.ExecutionContext executionContext, System.Threading.ContextCallback callback, System.Object state, System.Boolean ignoreSyncCtx) [0x00124] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/mscorlib/system/threading/executioncontext.cs:235 
        //            --- End of stack trace from previous location where exception was thrown ---
        //            at System.Threading.ExecutionContext.RunInternal (System.Threading.ExecutionContext executionContext, System.Threading.ContextCallback callback, System.Object state, System.Boolean ignoreSyncCtx) [0x0014f] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/mscorlib/system/threading/executioncontext.cs:253 
        //            at System.Threading.ExecutionContext.Run (System.Threading.ExecutionContext executionContext, System.Threading.ContextCallback callback, System.Object state, System.Boolean ignoreSyncCtx) [0x00039] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/mscorlib/system/threading/executioncontext.cs:202 
        //            at System.Threading.Tasks.Task.ExecuteWithThreadLocal (System.Threading.Tasks.Task+ExecutionContextCallback currTp) [0x00169] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/System/threading/Tasks/Task.cs:2907 
        //            at System.Threading.ThreadPoolWorkQueue.Dispatch () [0x00135] in /Users/builder/data/lanes/5255/d64e79c1/source/mono/mcs/class/referencesource/mscorlib/system/threading/threadpool.cs:1176
        public override void OnSaveInstanceState( Bundle outState ) {}


        /// <summary>
        /// Looks up controls by resource id and stores them in fields. The Manual button is set to
        /// Gone when the feature flag is off, but RegisterEventHandlers still attaches its
        /// handlers.
        /// </summary>
        private void FindControls( View view )
		{
            _userNameText    = view.FindViewById<EditTextExt>( Resource.Id.UserNameText );
            _backupButton    = view.FindViewById<Button>( Resource.Id.BackupButton );
            _restoreButton   = view.FindViewById<Button>( Resource.Id.RestoreButton );
            _recalibrateButton = view.FindViewById<Button>( Resource.Id.RecalibrateButton );
            _eLabelButton    = view.FindViewById<Button>( Resource.Id.ELabelButton );
            _manualButton    = view.FindViewById<Button>( Resource.Id.ManualButton );
            _manualButton.Visibility = Globals.Features.ManualSupported ? ViewStates.Visible : ViewStates.Gone;

            // These four readouts show "---" until the monitor reports valid data; see the text
            // helpers below.
            _framesLostText  = view.FindViewById<TextView>( Resource.Id.valFrames );
            _holdsText     = view.FindViewById<TextView>( Resource.Id.valHolds );
            _aFadesText      = view.FindViewById<TextView>( Resource.Id.valAFades );
            _rxVoltageText   = view.FindViewById<TextView>( Resource.Id.valRxVoltage );
            
            TextView rxVoltageLabel = view.FindViewById<TextView>(Resource.Id.lblRxVoltage);
            // The label is optional in the layout. When present, it gets the localized string with
            // a colon appended.
            if (rxVoltageLabel != null)
            {
                string rxVoltageText = Resources.GetString(Resource.String.SensorLang_30776_82335);
                rxVoltageLabel.Text = rxVoltageText + ":"; 
            }
                

            _unitsGroup      = view.FindViewById<RadioGroup>( Resource.Id.UnitsGroup );
            _viewInPlayStoreBtn = view.FindViewById<ImageView>( Resource.Id.OpenInPlayStoreBtn );
            _sleepModeSpinner   = view.FindViewById<DropDown>( Resource.Id.sleepModeSpinner );
            _sleepModeLayout    = view.FindViewById<LinearLayout>( Resource.Id.sleepModeLayout );

            _registerTransmitter   = view.FindViewById<Button>( Resource.Id.RegisterTransmitterBtn );
            _transmitterRegisteredLabel = view.FindViewById<TextView>( Resource.Id.TransmitterRegisteredLabel );
            _manageAccount         = view.FindViewById<Button>( Resource.Id.ManageAccountBtn );
        }


        /// <summary>
        /// Copies the persisted settings and the current monitor readings into the controls.
        /// </summary>
        private void ApplySettings()
		{
            _userNameText.Text   = ViewModel.Settings.Username;
            _framesLostText.Text = FramesLostText( );
            _holdsText.Text    = HoldsText( );
            _aFadesText.Text     = A_FadesText( );
            _rxVoltageText.Text  = ReceiverVoltage();
            _serialNoView.Text   = ViewModel.Settings.SerialNumber;

            // Display the registered TX name instead of just "Radio"
            string labelText = Resources.GetString( Resource.String.SettingsRecalibrateButton, Globals.TxName );
            // The resource string is a format string, and Globals.TxName is substituted into it.
            _recalibrateButton.Text = labelText;

            // A resource id of -1 means there is no e-label, so the button is hidden.
            _eLabelButton.Visibility = (Globals.ELabelResourceId != -1) ? ViewStates.Visible : ViewStates.Gone;

            // The Units enum's integer value is used as the radio button index, so the enum order
            // must match the order of the buttons in the layout. The CheckedChange handler
            // performs the reverse cast.
            Utils.SetGroupSelectedIndex( _unitsGroup, (int) ViewModel.Settings.UnitsMode );

            if (Globals.Features.ConfigurablePowerButtonSupported)
            {
                // The keys are localized labels and the values are the stored trigger keys: 0 for
                // double click, 1 for single click. If two labels were translated identically, the
                // collection initializer would throw on the duplicate key.
                var dict = new Dictionary<string, int>
                {
                    { Resources.GetString( Resource.String.DoubleClick), 0 },
                    { Resources.GetString( Resource.String.SingleClick), 1 }
                };
                _sleepModeSpinner.SetOptions(dict, true);
                _sleepModeLayout.Visibility = ViewStates.Visible;
                // Preselects the option whose value equals the stored SleepModeTriggerKey.
                _sleepModeSpinner.SetSelectedItem(ViewModel.Settings.SleepModeTriggerKey, true);
            }
            else
            {
                // With the feature off, the whole row is hidden and the spinner is never filled.
                _sleepModeLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Formats the lost-frame count with N0, which means group separators and no decimals; for
        /// example, 12345 becomes "12,345" under a culture that uses commas.
        /// </summary>
        private string FramesLostText()
        {
            string framesLostString = "---";
            // While QOSIsValid is false, the placeholder "---" is returned, so stale counts never
            // appear.
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                framesLostString = $"{ViewModel.MonitorStatus.FramesLost:N0}";
            }
            return framesLostString;
        }

        /// <summary>
        /// Same pattern as FramesLostText: returns "---" unless QOSIsValid, otherwise the count
        /// with N0 formatting.
        /// </summary>
        private string A_FadesText()
        {
            string fadesString = "---";
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                fadesString = $"{ViewModel.MonitorStatus.A_Fades:N0}";
            }
            return fadesString;
        }

        /// <summary>
        /// Same pattern again, applied to the hold count.
        /// </summary>
        private string HoldsText()
        {
            string holdsString = "---";
            if (ViewModel.MonitorStatus.QOSIsValid)
            {
                holdsString = $"{ViewModel.MonitorStatus.Holds:N0}";
            }
            return holdsString;
        }

        /// <summary>
        /// Uses its own validity flag, RxVoltageIsValid, so the voltage can show while the QOS
        /// counts do not, and the reverse.
        /// </summary>
        private string ReceiverVoltage()
        {
            string rxVoltage = "---";
            if (ViewModel.MonitorStatus.RxVoltageIsValid)
            {
                // N2 keeps two decimals and appends the unit; for example, 3.7 becomes "3.70 V".
                rxVoltage = $"{ViewModel.MonitorStatus.RxVoltage:N2} V";
            }
            return rxVoltage;
        }


        /// <summary>
        /// Attaches handlers that write control changes straight into ViewModel.Settings, plus
        /// button handlers that open dialogs, activities or the browser.
        /// </summary>
        private void RegisterEventHandlers()
        {
            _userNameText.TextChanged += ( sender, args ) =>
            {	// Update the user name in the overlay label
                // The username is stored on every keystroke. The hosting MainActivity is then
                // asked to reapply its settings so its overlay label follows; the null-conditional
                // call skips this when the fragment has no activity.
                ViewModel.Settings.Username = _userNameText.Text;
                var mainView = (MainActivity) Activity;
                mainView?.ApplySettings();
            };

            _backupButton.Click       += ( sender, args ) => HandleBackupClicked();
            _restoreButton.Click      += ( sender, args ) => HandleRestoreClicked();

            _recalibrateButton.Click  += ( sender, args ) => HandleRecalibrateClicked();
            _eLabelButton.Click       += ( sender, args ) => HandleELabelClicked();

            _manualButton.Click      += ( sender, args ) => HandleManualClicked();
            _manualButton.LongClick  += ( sender, args ) => HandleManualLongClickedAsync();

            // Reverse of the index mapping in ApplySettings: the selected index is cast back to
            // Units.
            _unitsGroup.CheckedChange += ( sender, args ) => ViewModel.Settings.UnitsMode = (Units) Utils.GetGroupSelectedIndex( _unitsGroup );

            _viewInPlayStoreBtn.Click += ( sender, args ) =>
            {
                try
                {
                    // Tries the store app's scheme first. If no app handles it,
                    // ActivityNotFoundException is caught and the web store page for the same
                    // package is opened instead.
                    StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + Context.PackageName)));
                }
                catch (ActivityNotFoundException)
                {
                    StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=" + Context.PackageName)));
                }
            };

            _sleepModeSpinner.ItemSelected += (s, args) =>
            {
                // args.Value is the integer mapped to the chosen label in ApplySettings, either 0
                // or 1.
                ViewModel.Settings.SleepModeTriggerKey = args.Value;
            };

            _registerTransmitter.Click  += (sender, args) => _registerTransmitter_Click(sender, args);
            _manageAccount.Click        += (sender, args) => _manageAccount_ClickAsync(sender, args);
        }

        /// <summary>
        /// Puts the serial number on the clipboard as plain text and shows a "copied" message in
        /// its place. OneShot restores the serial number 3000 ms later.
        /// </summary>
        private void CopyToClipboard( string serialNo )
        {
            var clipBoard = (ClipboardManager) Activity.GetSystemService( Context.ClipboardService );
            var clipData = ClipData.NewPlainText("SerialNumber", serialNo);
            clipBoard.PrimaryClip = clipData;
        
            _serialNoView.SetText(Resource.String.CopiedToClipboard);
        
            // After 3 seconds, change the text view back to the serial number
            var showTextTimer = new OneShot( );
            showTextTimer.Execute(() =>
            {
                Activity.RunOnUiThread(() => {
                    // The delayed callback posts back through RunOnUiThread before it touches the
                    // view.
                    _serialNoView.SetText(serialNo, TextView.BufferType.Normal);
                });
            }, 3000);
        }


        /// <summary>
        /// Reads the registration URL template from a properties asset. Every "#0" in the template
        /// is replaced with the serial number, and the result is opened in a browser.
        /// </summary>
        private void OpenUrl( string serialNo )
        {
            // Obtain the tx registration url
            string theUrl = null;
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete
                // Opens the asset named by _CONFIG_FILE and loads it with the Java Properties
                // parser, then logs the loaded properties.
                var myFile = Activity.Resources.Assets.Open( _CONFIG_FILE );
                var properties = new Java.Util.Properties();
                properties.Load(myFile);
                SollazaLogger.WriteLine(properties);

                theUrl = properties.GetProperty(_REG_URL_KEY);
#pragma warning restore CS0618 // Type or member is obsolete
            }
            catch (Exception e)
            {
                // Any failure to open or parse the asset is logged. theUrl stays null, so no
                // browser is launched.
                SollazaLogger.WriteLine("ERROR: Unable to load config.properties file: " + e.Message);
            }

            // A missing key also leaves theUrl null, and the method then does nothing.
            if (theUrl != null)
            {
                // Replace variable with the radio's serial number
                theUrl = theUrl.Replace("#0", serialNo);

                // Launch browser
                var intent = new Intent(Intent.ActionView, Uri.Parse(theUrl));
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Applies the monospaced typeface loaded in OnCreateView to exactly two views, looked up
        /// by id.
        /// </summary>
        private void StyleFonts( View view )
		{
            // Some of the fragments are not downcast as PritaRen.UI.Views.FontText, so we can't just rely on the .font attribute
            view.FindViewById<TextView>( Resource.Id.settings_serial_number ).SetTypeface(_typeFace, TypefaceStyle.Normal);
            // Assumes this view exists; ShowVersionNumberEx, by contrast, checks the same id for
            // null.
            view.FindViewById<TextView>( Resource.Id.DashboardSetupVersionEx ).SetTypeface(_typeFace, TypefaceStyle.Normal);
        }

        /// <summary>
        /// Fills a debug text block with four lines: region, app version name, firmware version and
        /// RF PID.
        /// </summary>
        private void DisplayDebugInfo( View view )
        {
            var debugText = view.FindViewById<TextView>( Resource.Id.DashboardSetupCPVersion );
            // Version data comes from the ICPService resolved from the IoC container at call time.
            VersionData versionData = Globals.IoC.Resolve<ICPService>().GetVersionData();
            var appVersionName = Activity.PackageManager.GetPackageInfo( Activity.PackageName, 0 ).VersionName;

            var info = new StringBuilder();
            info.AppendLine($"Region: {versionData.Region}");
            info.AppendLine($"PritaRen Version: {appVersionName}");
            // Minor and build numbers are zero-padded to two digits; for example, major 3, minor 5
            // and build 7 become "3.05.07".
            info.AppendLine($"CP Firmware Version: {versionData.FirmwareMajor}.{versionData.FirmwareMinor:D2}.{versionData.FirmwareBuild:D2}");
            info.AppendLine($"RF PID: {versionData.RFPID}");
            debugText.Text = info.ToString();
        }

        public override void OnDestroyView()
        {
            // Mirrors the subscription in OnCreateView, so monitor updates stop reaching views
            // that no longer exist.
            ViewModel.MonitorStatus.QosPropertyChanged -= OnQosUpdate;
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
            // The registration layout is re-checked on every resume, for example after returning
            // from LoginActivity. The returned task is not awaited, so OnResume finishes before
            // any network check completes.
            UpdateRegisteredVisibilityAsync();
        }

        /// <summary>
        /// Restore requires storage permission. Without it, Storage receives the fragment manager,
        /// StartActivityForResult and ShowFileSelectDialog as the callback.
        /// </summary>
        private void HandleRestoreClicked()
        {
            if (!_storage.HasSdPermissions())
            {
                // Launch standard dialog asking for permission
                _storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, ShowFileSelectDialog);
                // The return keeps the picker from opening before permission has been handled.
                return;
            }

            // Bypass the standard dialog
            ShowFileSelectDialog();
        }

        private void ShowFileSelectDialog()
        {
            // Lists the available system backups and passes them into the import dialog.
            var results = _storage.ListAllSystemBackups();
            var fi = new DialogFileImportFragment(Resource.String.RestoreButton, Resource.String.SelectButton, Resource.String.BackupPickerTitle, false, results);

            // The outcome arrives through Dismissed, which RestoreSelectedFile handles.
            fi.Dismissed += RestoreSelectedFile;
            fi.Show(Activity.SupportFragmentManager, "ImportModelDialog");
        }

        private void RestoreSelectedFile(DialogFileImportFragmentEventArgs args)
        {
            // Ignores cancel and any other non-Yes result, as well as an empty selection.
            if (args.Result != Result.Yes || args.SelectedModelUris.Count == 0) { return; }

            // Only the first selected URI is restored.
            Uri fileToRestore = args.SelectedModelUris[0];
            // The file is read on the calling thread; only the restore and the restart are posted
            // to the UI thread.
            string json = _storage.ReadTextFile(fileToRestore);
            Activity.RunOnUiThread(() => {
                try
                {
                    ViewModel.RestoreBackupFromJson( json );
                    // After a successful restore, the app goes back through SplashScreenActivity
                    // and this activity finishes, so the screens reload with the restored data.
                    Context.StartActivity(typeof(SplashScreenActivity));
                    Activity.Finish();
                }
                catch (Exception e)
                {
                    // Any exception from the restore or the restart is handled by
                    // CrashUtils.GracefulClose with the restore error message.
                    CrashUtils.GracefulClose(FragmentManager, Resource.String.ErrorSystemRestore, e);
                }
            });
        }

        /// <summary>
        /// Same permission gate as restore, with HandleBackupSettings as the callback.
        /// </summary>
        private void HandleBackupClicked()
        {
            if (!_storage.HasSdPermissions())
			{
				// Launch standard dialog asking for permission
				_storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, HandleBackupSettings);
				return;
			}

			// Bypass the standard dialog
			HandleBackupSettings();
        }
        
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Non-OK results are dropped here and never reach Storage.
            if (resultCode != (int) Android.App.Result.Ok) {  return; }
            // Storage matches the request code to the permission request it started.
            _storage.HandleActivityResult(requestCode, data);
        }

        private void HandleBackupSettings()
        {
            // The name is the local time plus the backup suffix. Because "hh" is the 12-hour
            // clock, 14:05:09 becomes "02-05-09" in the name.
            var fileName = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + Storage.SYSTEM_BACKUP_SUFFIX;
            var json = ViewModel.GetBackupAsJson();
            // A null URI means nothing was written, and no message is shown.
            var uri = _storage.WriteSystemBackupTextFile(fileName, json);

            if (uri != null)
            {
                // The visible name is the text after the first ':' in the last path segment.
                // "primary:Backups/x.json" gives "Backups/x.json". A segment without a colon gives
                // null from Skip(1).FirstOrDefault(), so the whole segment is used.
                var nameParts = uri.LastPathSegment.Split(':');
                var sendingString = nameParts.Skip(1).FirstOrDefault() ?? uri.LastPathSegment;
                string noticeTxt = Resources.GetString(Resource.String.BackupCompleted);
                var completeMsg = $"{noticeTxt}\r\n{sendingString}";

                // The yes/no dialog is set up with only an OK button label and no No-button text,
                // and shows the completion notice with the file name.
                var task = new DialogYesNoFragment { NoButtonText = null, YesButtonText = Resource.String.DialogOkButton, MessageString = completeMsg };
                task.Show(FragmentManager, "OkDialog");
            }
        }

        private void HandleRecalibrateClicked()
        {
            // Opens the calibration dialog on the activity's support fragment manager under the
            // tag "DialogCalibrate".
            var recalDialog = new DialogCalibrateFragment();
            recalDialog.Show(Activity.SupportFragmentManager, "DialogCalibrate");
        }

        private void HandleELabelClicked()
        {
            // Same pattern for the e-label dialog, which the ApplySettings check hides when there
            // is no e-label resource.
            var eLabelDialog = new DialogELabelFragment();
            eLabelDialog.Show(Activity.SupportFragmentManager, "DialogELabel");
        }


        /// <summary>
        /// Writes the package's version name into the view, skipping this when the layout has no
        /// such view.
        /// </summary>
        protected void ShowVersionNumberEx(View view)
        {
            var version = view.FindViewById<TextView>(Resource.Id.DashboardSetupVersionEx);

            if (version != null)
            {
                var appVersionName = Context.PackageManager.GetPackageInfo( Context.PackageName, 0 ).VersionName;
                version.SetText(appVersionName, TextView.BufferType.Normal);
            }
        }


        /* Throttle: ignore a second click within 1000ms. */
        private void HandleManualClicked()
        {
            // Both values are milliseconds since boot. With clicks at 5000 and 5600, the interval
            // is 600, so the second click is ignored.
            long clickInterval = SystemClock.ElapsedRealtime() - mLastClickTime;
            if (clickInterval < 1000)   // ignore 2nd click within this time
            {
                return;
            }
            // The timestamp changes only on accepted clicks. Clicks at 5000, 5600 and 6100
            // therefore accept the third one, because 6100 - 5000 = 1100.
            mLastClickTime = SystemClock.ElapsedRealtime();
            
            ManualUtils.HandleMenuClick( Activity );
        }


        //Event handler called when the Manual button is Long-Clicked.
        private async void HandleManualLongClickedAsync()
        {
            // Logs the long click, then awaits the download through ManualUtils. Because the
            // method is async void, the caller does not wait for it.
            SollazaLogger.WriteLine("Manual button Long-Clicked.");
            await ManualUtils.HandleDownloadRequestAsync( Activity );
        }

        private void OnQosUpdate( object sender, PropertyChangedEventArgs e )
        {
            // Refreshes only when the data is valid and the lost-frame count has changed. Since
            // _curFramesLost starts at int.MinValue, the first valid update always refreshes.
            // Holds, fades and voltage are redrawn only together with a frame change.
            if (ViewModel.MonitorStatus.QOSIsValid && _curFramesLost != ViewModel.MonitorStatus.FramesLost)
            {
                _curFramesLost = ViewModel.MonitorStatus.FramesLost;
                // The views are touched only inside RunOnUiThread.
                Activity.RunOnUiThread(() =>
                {
                    _framesLostText.Text = FramesLostText();
                    _holdsText.Text    = HoldsText();
                    _aFadesText.Text     = A_FadesText();
                    _rxVoltageText.Text  = ReceiverVoltage();
                });
            }
        }
    
        private async Task UpdateRegisteredVisibilityAsync()
        {
            // Starts from the unregistered layout, then switches it if registration is confirmed.
            _registerTransmitter.Visibility      = ViewStates.Visible;
            _transmitterRegisteredLabel.Visibility  = ViewStates.Gone;
            _manageAccount.Visibility            = ViewStates.Gone;

            // A stored flag shows the registered layout at once, with no network call.
            if (ViewModel.Settings.RadioIsRegistered)
            {
                _registerTransmitter.Visibility       = ViewStates.Gone;
                _transmitterRegisteredLabel.Visibility   = ViewStates.Visible;
                _manageAccount.Visibility             = ViewStates.Visible;
            }
            else if (Utils.IsWifiEnabled())
            {
                string serial = ViewModel.Settings.SerialNumber;
                // Strips NUL characters; for example, "AB12\0\0" becomes "AB12".
                serial = serial.Replace("\0", "");

                // Try to get the registration status over Wi-Fi/Internet
                bool isRegistered = await CheckRegistration(serial);
                // A negative or failed check leaves the unregistered layout in place.
                if (isRegistered)
                {
                    // Caching the positive result means later resumes take the stored-flag branch.
                    ViewModel.Settings.RadioIsRegistered = true;
                    _registerTransmitter.Visibility = ViewStates.Gone;
                    _transmitterRegisteredLabel.Visibility = ViewStates.Visible;
                    _manageAccount.Visibility = ViewStates.Visible;
                }
            }
        }

        private void _registerTransmitter_Click(object sender, EventArgs e)
        {
            // Open login activity
            var i = new Intent(Activity, typeof(LoginActivity));
            // Starts LoginActivity to register the transmitter.
            StartActivity(i);
        }

        private async void _manageAccount_ClickAsync(object sender, EventArgs e)
        {
            // Only Wi-Fi is checked; without it, a long toast asks for an internet connection.
            if (Utils.IsWifiEnabled())
            {
                // Opens the account management address from the feature settings through the MAUI
                // browser API.
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(PritaRen.Core.Globals.Features.AccountManagementURL);
            }
            else
            {
                Toast.MakeText(Activity, Resources.GetString(Resource.String.Msg_InternetNeeded), ToastLength.Long).Show();
            } 
        }

        /// <summary>
        /// The property key and the asset file name that OpenUrl reads.
        /// </summary>
        private static readonly string _REG_URL_KEY = "registration_url";
        private static readonly string _CONFIG_FILE = "config.props";

        /////////////////////////////////////////////////////////////
        // Registration status check

        private async Task<bool> CheckRegistration(string serial)
        {
            // Stays false unless the whole exchange succeeds and the reply confirms registration.
            bool isRegistered = false;

            string response = "";

            try
            {
                // The serial number is placed inside a CDATA section of the request body.
                string xml = @"<Request xmlns='http://services.example/Services/Schemas/SmartClientService_XPCIDocument_1_0_1.xsd'>" +
                                    @"<TransactionReference>" +
                                        @"<AccessRequest>" +
                                            @"<AccessLicenseNumber>YOUR_ACCESS_LICENSE_NUMBER</AccessLicenseNumber>" +
                                            @"<UserId>YOUR_USER_ID</UserId>" +
                                            @"<Password>YOUR_PASSWORD</Password>" +
                                        @"</AccessRequest>" +
                                        @"<XpciVersion>1.0.1</XpciVersion>" +
                                    @"</TransactionReference>" +
                                    @"<CheckSerialNumberRequest>" +
                                        @"<DeviceSerialNumber><![CDATA[" + serial + @"]]></DeviceSerialNumber>" +
                                    @"</CheckSerialNumberRequest>" +
                                @"</Request>";

                // Uses the Android network handler. The client is disposed once the response body
                // has been read.
                using (HttpClient httpClient = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler()))
                {
                    // Post the request
                    string url = Resources.GetString(Resource.String.production_url);
                    // Posts the XML as UTF-8 with the application/xml content type to the URL from
                    // the production_url resource.
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, url) { 
                        Content = new StringContent(xml, Encoding.UTF8, "application/xml") 
                    };

                    // Get the response
                    var res = await httpClient.SendAsync(requestMessage);
                    // The body is read whatever the HTTP status. A non-XML body makes LoadXml
                    // throw, which is caught below and yields false.
                    response = await res.Content.ReadAsStringAsync();
                }

                // Parse response XML to check validity
                var doc = new System.Xml.XmlDocument();
                // With a null resolver, external DTDs and entities are not fetched while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(response);
                System.Xml.XmlNodeList elemList = doc.GetElementsByTagName("ResponseStatusCode");
                // The first ResponseStatusCode must be exactly "1". If that element is missing,
                // Item(0) is null, and the resulting exception is caught and yields false.
                if (elemList.Item(0).InnerXml == "1")
                {
                    //we have a valid serial number, check against registration status
                    XmlNodeList statusList = doc.GetElementsByTagName("Status");
                    //check if SN has been registered
                    if (statusList.Item(0).InnerXml.Contains("In Database and Registered"))
                    {
                        // Counts as registered only when the first Status element's text contains
                        // the registered phrase.
                        isRegistered = true;
                    }
                    else
                    {
                        //not registered
                        isRegistered = false;
                    }
                }
                else
                {
                    //invalid serial number
                    isRegistered = false;
                }
            }
            catch (Exception e)
            {
                // Network, HTTP and parse failures all end here and are treated as not registered.
                SollazaLogger.WriteLine("ERROR: " + e.Message);
            }

            return isRegistered;
        }

		#endregion


		#region ---- Private Inner Classes ----

		/// <summary>
		/// Runs an action once after a delay.
		/// </summary>
		private class OneShot
		{
			public async void Execute( Action action, int timeoutMs )
			{
				// Execute is async void, so callers return immediately and the action runs after
				// timeoutMs milliseconds. A null action is skipped.
				await Task.Delay(timeoutMs);
				action?.Invoke();
			}
		}
		#endregion


		#region ---- Member Variables ----

        // Keep a reference to the Storage object since we may need
        // to reference when we return from permissions activity
        private Storage _storage;

        /// <summary>
        /// Shared by the two views that StyleFonts updates.
        /// </summary>
        private Typeface _typeFace;


        /// <summary>
        /// Looked up in OnCreateView rather than FindControls; ApplySettings and CopyToClipboard
        /// both write to it.
        /// </summary>
        private TextView _serialNoView;

        private EditTextExt _userNameText;
        private Button _backupButton;
        private Button _restoreButton;
        private Button _recalibrateButton;
        private Button _eLabelButton;
        private Button _manualButton;

        private TextView _framesLostText;
        private TextView _holdsText;
        private TextView _aFadesText;
        private TextView _rxVoltageText;

        /// <summary>
        /// Milliseconds since boot at the last accepted Manual click; it starts at 0.
        /// </summary>
        private long mLastClickTime;

        private RadioGroup _unitsGroup;
        private ImageView _viewInPlayStoreBtn;
        private DropDown _sleepModeSpinner;
        private LinearLayout _sleepModeLayout;

        private Button _registerTransmitter;
        private TextView _transmitterRegisteredLabel;
        private Button _manageAccount;

        /// <summary>
        /// Sentinel start value, so the first valid QOS update always differs and triggers a
        /// refresh.
        /// </summary>
        private int _curFramesLost = int.MinValue;
        
        #endregion ========= Member Variables ================================================
    }
}
