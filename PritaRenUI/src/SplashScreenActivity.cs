/*
 * Launcher activity that logs device diagnostics, checks the hardware model, starts the
 * communications service and initializes app services on a background task.
 * CompletionCheckHandler, handed to a WaitUiHelper as its callback, drives the rest: it binds the
 * service, routes to updater, factory, service or compliance activities when command files or
 * view-model flags ask, and otherwise, once its count argument reaches 20, runs an RF or CP
 * firmware update or a settings push. A successful push opens the main or setup activity. Flags
 * set in OnPause and OnResume let the CP update workaround wait until the device has slept and
 * woken.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Fragment.App;
using Newtonsoft.Json;

using PritaRen.UI.Activities;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.FwdPgm;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.Core.simple_ioc;
using System;

namespace PritaRen.UI
{
    /// <summary>
    /// MainLauncher makes this the entry activity; NoHistory keeps it out of the back stack once
    /// another activity starts.
    /// </summary>
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Landscape, NoHistory = true, Label = "PritaRen")]
    public class SplashScreenActivity : PritaRenActivity<SplashScreenViewModel>
    {
        /// <summary>
        /// Set once the firmware check or settings push has begun, so later handler calls never
        /// start it twice.
        /// </summary>
        private Boolean _modelPushStarted;
        /// <summary>
        /// Set when the RF update starts; from then on it makes both push conditions false on every
        /// handler call, leaving the RF path's quit dialog to end startup.
        /// </summary>
        private Boolean _rfUpdatePerformed;
        private IServiceFactory _serviceFactory;
        private WaitUiHelper _waitHelper;
        /// <summary>
        /// StartModelPush's task writes _pushSuccess while holding _locker, and the handler reads
        /// it under the same lock after _pushTask completes; _pushTask stays null unless a push was
        /// started.
        /// </summary>
        private Task _pushTask = null;
        private Boolean _pushSuccess;
        private Object _locker = new object();

        #region App State
        /// <summary>
        /// _deviceSlept is set by any pause and _deviceSleptThenWoken by the first resume after it;
        /// neither is ever cleared.
        /// </summary>
        private Boolean _deviceSleptThenWoken;
        private Boolean _deviceSlept;
        private Boolean _serviceIsConnected;
        #endregion

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.SplashScreen);
        }

        protected override void OnResume()
		{
			base.OnResume();
            if(_deviceSlept)
            {
                _deviceSleptThenWoken = true;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _deviceSlept = true;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Useful diagnostics
            SollazaLogger.WriteLine("======================================================================================");
            SollazaLogger.WriteLine("Build.Model = "+Android.OS.Build.Model);
            SollazaLogger.WriteLine("Pritaren Version = " + PackageManager.GetPackageInfo(PackageName, 0).VersionName); 

			Globals.IsSplashStarted = true;

            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetRealMetrics(metrics);
            SollazaLogger.WriteLine("Display Metrics:");
            SollazaLogger.WriteLine($"  Density={metrics.Density}");
            SollazaLogger.WriteLine($"  DensityDpi={metrics.DensityDpi}");
            SollazaLogger.WriteLine($"  ScaledDensity={metrics.ScaledDensity}");
            SollazaLogger.WriteLine($"  WidthPixels={metrics.WidthPixels}");
            SollazaLogger.WriteLine($"  HeightPixels={metrics.HeightPixels}");
            SollazaLogger.WriteLine($"  Xdpi={metrics.Xdpi}");
            SollazaLogger.WriteLine($"  Ydpi={metrics.Ydpi}");

            // The view model is loaded, initialized and started here and the layout is set, so the
            // wait helper and anything using ViewModel must come after this call.
            base.OnCreate(savedInstanceState);
            _waitHelper = new WaitUiHelper(this, null, CompletionCheckHandler);

            // Create PriorityMonitor instance for application
            if (Globals.PriorityMon == null)
            {
                Globals.PriorityMon = new PriorityMonitor();
            }

			// The model check runs only when the list of known names is non-empty; the hardware
			// model is upper-cased first, so "abc" matches an entry "ABC". An unknown model gets a
			// button-less dialog, and OnCreate returns before the service starts or the backend
			// initializes.
			if(Globals.ModelNames.Count > 0)
			{
	            string model = Globals.HwModel.ToUpper();
	            if (!Globals.ModelNames.Contains (model)) {
					string cpNotPresentMessage = Resources.GetString (Resource.String.CPNotPresentError, new Java.Lang.Object [] { Globals.TxName });
					ShowMessageStopApp(cpNotPresentMessage);
					return;
				}
			}

			_serviceFactory = Globals.IoC.Resolve<IServiceFactory>();
            // Only starts the service; binding is retried from CompletionCheckHandler until it
            // succeeds.
            _serviceFactory?.StartService(this);
            InitializeUI();
            InitializeBackend();
        }

        protected override void OnDestroy()
        {
            // Null-conditional because OnCreate returns before the factory is resolved when the
            // model check fails.
            _serviceFactory?.UnbindService(this);
				
            SollazaLogger.WriteLine ("SplashScreenActivity(): OnDestroy");

            base.OnDestroy();
        }

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}

        // Local method for the PA Progress Bar.  It checks if the ICPService is connected 
        // or if the SplashScreenViewModel has completed its tasks
        private void CompletionCheckHandler(int _countRotations)
        {
            // Until binding succeeds, each call blocks for 50 ms and tries to bind again, and no
            // other branch runs in that call. On success, the factory's Comms object becomes the
            // ICPService singleton.
            if (!_serviceIsConnected)
            {
                Task.Delay(50).Wait();
                _serviceIsConnected = _serviceFactory.BindService(this);

                if (_serviceIsConnected)
                {
                    Globals.IoC.Register<ICPService, ICPService>(_serviceFactory.Comms, LifecycleScope.Singleton, true);
                }
            }
            else
            {
                // Checked in priority order: an updater command wins over factory, then service,
                // then compliance. The last three need the CP initialized, and service and
                // compliance also need a registered activity type. Each branch stops the wait
                // helper and clears its flag.
                if (ViewModel.IsUpdaterCmd)
                {
                    _waitHelper.Stop();
                    EnterUpdateMode();
                    ViewModel.IsUpdaterCmd = false;
                }
                else if (ViewModel.IsCPInitialized && (ViewModel.IsFactoryMode || ViewModel.IsFactoryCmd))
                {
                    _waitHelper.Stop();
                    EnterFactoryMode();
                    ViewModel.IsFactoryCmd = false;
                }
                else if (ViewModel.IsCPInitialized && Globals.ServiceActivityType != null && ViewModel.IsServiceCmd)
                {
                    _waitHelper.Stop();
                    ViewModel.IsServiceCmd = false;
                    EnterServiceMode();
                }
                else if (ViewModel.IsCPInitialized && Globals.ComplianceActivityType != null && ViewModel.IsComplianceCmd)
                {
                    _waitHelper.Stop();
                    ViewModel.IsComplianceCmd = false;
                    EnterComplianceMode();
                }
                else if (_countRotations >= 20)
                {
                    if (!_rfUpdatePerformed && !ViewModel.RfVersionIsUpToDate)
                    {
                        SollazaLogger.WriteLine("**** RF Firmware is out of date, updating...");
                        _rfUpdatePerformed = true;
                        UpdateRfFirmware();
                    }
                    if (!_rfUpdatePerformed && ViewModel.IsCPInitialized && !_modelPushStarted)
                    {
                        _modelPushStarted = true;
                        // The continuation runs only if the check or update throws: it logs the
                        // base exception and shows the quit dialog on the UI thread. A normal
                        // completion is picked up by the _pushTask branch or ends in
                        // PerformNormalCpUpdate's own dialog.
                        CheckFirmwareVersionAndUpdate().ContinueWith(t =>
                        {
                            SollazaLogger.WriteLine("**** CP update or model push failed: " + t.Exception?.GetBaseException().Message);
                            RunOnUiThread(() => ShowMessageCloseApp(Resource.String.UpdatingCPCompletedError));
                        }, TaskContinuationOptions.OnlyOnFaulted);
                    }
                    else if (_pushTask != null && _pushTask.IsCompleted)
                    {
                        lock (_locker)
                        {
                            // A failed push goes to GracefulClose with a
                            // SettingsToCPObserverException; a successful one notifies the view
                            // model and opens the next activity without the error state.
                            if (!_pushSuccess)
                            {
                                // SollazaCp has issues, close gracefully
                                CrashUtils.GracefulClose(SupportFragmentManager, Resource.String.ErrorSplashScreenPush,
                                    new SettingsToCPObserverException("Splash Screen: Model Push Failed."));
                                _waitHelper.Stop();
							} else {
								ViewModel.OnObserverStarted ();
								_waitHelper.Stop ();
								CloseSplashScreen(false);
							}
                        }
                    }
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        private void InitializeUI()
        {
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, false);
            _waitHelper.Start();
        }

		private void InitializeBackend()
		{
            // Runs on a thread-pool thread, so OnCreate returns at once; the handler may run
            // before these registrations exist and sees the command flags only after
            // CheckSpmcommandFiles sets them. PersistenceService is registered before
            // InitializeApp, so it can be resolved during initialization.
            Task.Run(() =>
            {
				// Register the IPersistenceService services as a singleton.
				var persist_svc = new PersistenceService(this);
                Globals.IoC.Register<IPersistenceService, PersistenceService>(persist_svc, LifecycleScope.Singleton, true);

                ViewModel.InitializeApp();

                // Check for SOLLAZACommand Files
                CheckSpmcommandFiles();

                // Register the FwdPgmManager as a singleton.
                Globals.IoC.Register<FwdPgmManager, FwdPgmManager>(() => new FwdPgmManager(), LifecycleScope.Singleton, true);

                // Register the TelemFileManager as a singleton.
                Globals.IoC.Register<TelemFileManager, TelemFileManager>(new TelemFileManager(), LifecycleScope.Singleton, true);

                // Register the AudioEventManager as a singleton.
                Globals.IoC.Register<AudioEventManager, AudioEventManager>(new AudioEventManager(), LifecycleScope.Singleton, true);

                // Register the LightingManager as a singleton.
                Globals.IoC.Register<LightingManager, LightingManager>(new LightingManager(), LifecycleScope.Singleton, true);
            });
		}

        private void CheckSpmcommandFiles()
        {
            // Check if SD card is present, if so use it to check for spmcommand files

            List<String> storageDirectories = Utils.GetStorageDirectories(this);

            // Used when fewer than two storage directories are found; with two or more, the entry
            // at index 1 becomes the removable root.
            String pathStop = "/storage/extsd";
            if (storageDirectories.Count > 1)
            {
                pathStop = storageDirectories[1].ToString();
            }

            // Each flag is true when its file exists under either the removable root or /sdcard,
            // and is set false otherwise, so any earlier value is overwritten.
            if (System.IO.File.Exists(pathStop + "/spmcommand/updater0.cmd") || System.IO.File.Exists("/sdcard/spmcommand/updater0.cmd"))
            {
                ViewModel.IsUpdaterCmd = true;
            }
            else
            {
                ViewModel.IsUpdaterCmd = false;
            }

            if (System.IO.File.Exists(pathStop + "/spmcommand/service1.cmd") || System.IO.File.Exists("/sdcard/spmcommand/service1.cmd"))
            {
                ViewModel.IsServiceCmd = true;
            }
            else
            {
                ViewModel.IsServiceCmd = false;
            }

            if (System.IO.File.Exists(pathStop + "/spmcommand/factory0.cmd") || System.IO.File.Exists("/sdcard/spmcommand/factory0.cmd"))
            {
                ViewModel.IsFactoryCmd = true;
            }
            else
            {
                ViewModel.IsFactoryCmd = false;
            }

            if (System.IO.File.Exists(pathStop + "/spmcommand/compliance0.cmd") || System.IO.File.Exists("/sdcard/spmcommand/compliance0.cmd"))
            {
                ViewModel.IsComplianceCmd = true;
            }
            else
            {
                ViewModel.IsComplianceCmd = false;
            }
        }

        private async Task CheckFirmwareVersionAndUpdate()
        {
            // A supported version needs no CP update: the push starts, the method returns, and the
            // handler later notices when _pushTask completes.
            if (ViewModel.VersionIsSupported == SplashScreenViewModel.VersionSupport.Supported)
            {
                StartModelPush();
                return;
            }

            // Without the feature or the workaround flag, the normal update starts directly.
            if (Globals.Features.CpUpdateWorkaroundSupported && ViewModel.IsCpUpdateWorkaroundNeeded)
            {
                await ShowWorkaroundUiAndWaitForSleep();

                await Task.Delay(1000); // Give the UI time to update
            }

            await PerformNormalCpUpdate();
        }

        private async Task ShowWorkaroundUiAndWaitForSleep()
        {
            TextView textView = FindViewById<TextView>(Resource.Id.LoadingStatusMessage);

            RunOnUiThread(() => {
                textView.SetText(Resources.GetString(
                    Resource.String.UpdatingCP, new Java.Lang.Object[] { ViewModel.RequiredFirmwareVersion }),
                    TextView.BufferType.Normal);
                textView.Visibility = Android.Views.ViewStates.Visible;
            });

            _waitHelper.Pause(); // Need to prevent other stuff from running until device goes to sleep

            string message = Resources.GetString(Resource.String.SleepDeviceToUpdateCp, new Java.Lang.Object[] { Globals.TxName });
            // With no buttons the user cannot close it; it is dismissed in code once the wait
            // ends.
            DialogYesNoFragment fragment = new DialogYesNoFragment
            {
                MessageString = message,
                DialogButtonStyle = DialogYesNoButtonStyle.None,
                CenterAlignment = false,
                ExtraWide = true,
            };
            fragment.Dismissed += (DialogResultEventArgs args) => {
                // Do nothing
            };
            fragment.Show(SupportFragmentManager, "CPNotPresentDialog");

            await WaitForDeviceSleep();

            _waitHelper.Start();
            fragment.Dismiss();
        }

        private async Task WaitForDeviceSleep()
        {
            // Polls every 100 ms with no timeout, so the update waits until OnPause and then
            // OnResume have run.
            while (!_deviceSleptThenWoken)
            {
                await Task.Delay(100);
            }
        }
        
        private async Task PerformNormalCpUpdate()
        {
            TextView textView = FindViewById<TextView>(Resource.Id.LoadingStatusMessage);

            RunOnUiThread(() => {
                textView.SetText(Resources.GetString(
                    Resource.String.UpdatingCP, new Java.Lang.Object[] { ViewModel.RequiredFirmwareVersion }),
                    TextView.BufferType.Normal);
                textView.Visibility = Android.Views.ViewStates.Visible;
            });

            int message;
            if (await ViewModel.FirmwareManager.UpdateCP())
            {
                ViewModel.SetCpUpdateWorkaroundFlag(false);

                message = Resource.String.UpdatingCPCompletedOK;

                SollazaLogger.WriteLine("**** CP Update completed successfully");
                // Waits up to four times 3 s, about 12 s in all, and leaves early once RF is
                // enabled; if RF never comes up, it still goes on to the version check.
                int retries = 4;
                while (retries-- > 0)
                {
                    SollazaLogger.WriteLine("**** Giving CP 3 seconds to get RF going");
                    await Task.Delay(3000);
                    if (Utils.IsRFEnabled())
                    {
                        SollazaLogger.WriteLine("**** RF is live");
                        break;
                    }
                }

                if (!ViewModel.CheckRfVersion())
                {
                    SollazaLogger.WriteLine("**** RF Firmware is out of date, need to update");
                    // -1 means no dialog: the splash stays open, so a later handler call can take
                    // the RF update branch when RfVersionIsUpToDate is false.
                    message = -1;
                }
            }
            else
            {
                ViewModel.SetCpUpdateWorkaroundFlag(true);
                message = Resource.String.UpdatingCPCompletedError;
            }
            if(message != -1){
                ShowMessageCloseApp(message);
            }
        }

        private void ShowMessageCloseApp(int message)
        {
            // Pauses rather than stops the helper while the dialog is up. The only button quits:
            // dismissing stops the helper and closes with the error state, which finishes without
            // launching anything.
            _waitHelper.Pause();
            DialogYesNoFragment fragment = new DialogYesNoFragment
            {
                Message = message,
                YesButtonText = Resource.String.DialogQuitButton,
                DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge,
            };
            fragment.Dismissed += (DialogResultEventArgs args) =>
            {
                _waitHelper.Stop();
                CloseSplashScreen(true);
            };
            fragment.Show(SupportFragmentManager, "CPNotPresentDialog");
        }

        private void ShowMessageStopApp(string messageStr)
        {
            // Stops the helper for good and shows a dialog with no buttons, so startup ends on
            // this message.
            _waitHelper.Stop();
            new DialogYesNoFragment
            {
                MessageString = messageStr,
                DialogButtonStyle = DialogYesNoButtonStyle.None,
            }.Show(SupportFragmentManager, "CPNotPresentDialog");
        }

        private void StartModelPush()
        {
            // _pushSuccess is reset first, and the task holds _locker for the whole
            // StartSettingsObserver call.
            _pushSuccess = false;
            _pushTask = Task.Run(() =>
            {
                lock(_locker)
                {
                    _pushSuccess = ViewModel.StartSettingsObserver();
                }
            });
        }
        /// <summary>
        /// With errorState true the splash only finishes. Otherwise, completed OOBE opens
        /// MainActivity; an incomplete one opens ModelSetupActivity with OobeSetup arguments
        /// serialized under JSON_PARAMS, which PritaRenActivity.OnCreate passes to InitFromBundle.
        /// </summary>
        public void CloseSplashScreen(Boolean errorState)
        {
            if (!errorState)
            {
                if (ViewModel.Settings.OobeCompleted)
                {
                    // Launch main activity
                    var intent = new Intent(this, typeof(MainActivity));
                    this.StartActivity(intent);
                }
                else    // Run OOBE
                {
                    var args = new ModelSetupViewModelArgs();
                    args.SetupMode = SetupMode.OobeSetup;
                    string paramJson = JsonConvert.SerializeObject(args);

                    var intent = new Intent(this, typeof(ModelSetupActivity));
                    intent.PutExtra(PritaRenActivityParams.JSON_PARAMS, paramJson);
                    this.StartActivity(intent);
                }
            }

			this.Finish();
        }
      
        public void EnterUpdateMode()
        {
            StartActivity(typeof(UpdaterActivity));
            this.Finish();
        }
        public void EnterFactoryMode()
        {
			Globals.IoC.Resolve<ICPBackgroundMonitor>().StartMonitoring();
			StartActivity(Globals.FactoryTestActivityType);
			this.Finish();
        }

        public void EnterComplianceMode()
        {
            // Without a registered activity type nothing happens, and the splash stays open.
            if (Globals.ComplianceActivityType != null)
            {
                StartActivity(Globals.ComplianceActivityType);
                this.Finish();
            }
        }
        public void EnterServiceMode()
        {
            if (Globals.ServiceActivityType != null)
            {
                StartActivity(Globals.ServiceActivityType);
                this.Finish();
            }
        }

        private async Task UpdateRfFirmware()
        {
            TextView textView = FindViewById<TextView>(Resource.Id.LoadingStatusMessage);

            RunOnUiThread(() => {
                textView.SetText(Resources.GetString(
                    Resource.String.UpdatingRfMod, new Java.Lang.Object[] { ViewModel.RequiredRfFirmwareVersion }),
                    TextView.BufferType.Normal);
                textView.Visibility = Android.Views.ViewStates.Visible;
            });

            Utils.TurnOffRfDeck();

            int msgId;
            // A missing updater counts as a failed update, as does one that throws.
            bool success;
            try
            {
                success = ViewModel.RfUpdater != null && await ViewModel.RfUpdater.UpdateFirmware();
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine("**** RF Firmware update failed: " + ex.Message);
                success = false;
            }
            if (success)
            {
                msgId = Resource.String.UpdatingCPCompletedOK;
            }
            else
            {
                msgId = Resource.String.UpdatingCPCompletedError;
            }

            // The deck is turned back on after either outcome, since any exception from the
            // updater is caught above.
            Utils.TurnOnRfDeck();

            // Both outcomes end in the quit dialog, so even a successful RF update closes the app
            // instead of continuing startup.
            ShowMessageCloseApp(msgId);
        }
    }
}
