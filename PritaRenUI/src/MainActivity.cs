/*
 * Hosts the app's main screen: one content frame into which screen fragments are swapped, with a
 * hand-kept back stack instead of the fragment manager's own. OnCreate resolves shared services
 * from the IoC container and subscribes to their events, and OnDestroy removes those subscriptions
 * again. OnStart and OnStop pair up drive-mode header updates, service wake/sleep and saving of
 * settings. Power button clicks either open the RF activity dialog or put the screen to sleep,
 * falling back to a device admin request when sleeping is refused. Telemetry warnings, theme
 * recoloring, storage permissions, the UI heartbeat and the battery alarm are handled here as
 * well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Media;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

using Newtonsoft.Json;

using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.ViewModels;

using PritaRen.UI.AudioEvents;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.FwdPgm;
using PritaRen.UI.Fragments;

using System.Timers;
using Android;

namespace PritaRen.UI
{
    /// <summary>
    /// Locked to portrait, and not exported, so components of other apps cannot start it.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class MainActivity : PritaRenActivity<MainViewModel>
    {
        #region Event: Activity View Set Handler

        /// <summary>
        /// Loads the theme before SetContentView, because Android applies a theme only to views
        /// inflated after it is set. At this point _viewIsLoaded is still false, so any SetTheme
        /// call made by LoadAndSetTheme only sets the base theme and skips the recoloring pass in
        /// UpdateUIForNewTheme. The header update reads ViewModel.Settings, so a view model must
        /// already be present.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            this.LoadAndSetTheme(); 

            SetContentView(Resource.Layout.Main);
            
            UpdateDriveModeUiInHeader();

            // Set last so that later theme changes know the content view exists and can recolor
            // it.
            _viewIsLoaded = true;
        }

        #endregion

        #region Event: On Create
        /// <summary>
        /// Record of one shown screen: its FragmentId, the tag it was added under, and the
        /// instance. Copy makes a separate record, which matters because _curFragInfo is changed
        /// field by field in place; pushing _curFragInfo itself would make the stack entry change
        /// along with it.
        /// </summary>
        class FragInfo
        {
            public FragmentId ID;
            public string Tag;
            public IFragmentBase Frag;

            public FragInfo Copy()
            {
                return new FragInfo { ID = this.ID, Tag = this.Tag, Frag = this.Frag };
            }
        };

        /// <summary>
        /// Starts as unknown with an empty tag; ShowFragment does not push an unknown entry and
        /// does not notify a fragment for an empty tag, so the first screen shown leaves the stack
        /// empty.
        /// </summary>
        private FragInfo _curFragInfo = new FragInfo { ID = FragmentId.unknown, Tag = string.Empty };
        /// <summary>
        /// Screens to return to, newest on top; GoBack pops it, ShowDashboardPage drains it, and
        /// ShowFragment never pushes an unknown entry.
        /// </summary>
        private Stack<FragInfo> _fragStack = new Stack<FragInfo>();
        
        public static int DEVICE_ADMIN_ACTIVATION_REQUEST = 47;  // some number unique to this activity.  You will use this in onActivityResult()
        /// <summary>
        /// Static, so all instances share it; set just before the device admin request is launched
        /// and cleared in OnActivityResult once the matching result arrives.
        /// </summary>
        public static bool DeviceAdminRequestActive = false;


        /// <summary>
        /// _timerManager is resolved before base.OnCreate, ahead of everything else. FindControls
        /// must run before ApplySettings and RegisterEventHandlers, which dereference the fields it
        /// fills. _dmManager and _cpService must be set here because OnStart, which Android calls
        /// after OnCreate, uses them without null checks.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            _timerManager = IoC.Resolve<TimerManager>();

            base.OnCreate(savedInstanceState);

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);
            // The dashboard's default page is set before the first fragment is shown, the same
            // order ShowDashboardPage uses when it sets DefaultPage and then shows the dashboard.
            IoC.Resolve<DashboardViewModel>().DefaultPage = this.ViewModel.Page;

            // _curFragInfo is still unknown here, so nothing is pushed onto the back stack for
            // this first screen.
            ShowFragment(ViewModel.InitialFrag);
            StartBatteryAlarm();
            FindControls();

            _dmManager = IoC.Resolve<DriveModeManager>();
            _alertManager = IoC.Resolve<AlertManager>();

            _cpService = IoC.Resolve<ICPService>();
            // Hibernate notifications drive the battery alarm; the subscription is removed in
            // OnDestroy.
            _cpService.HibernateHandler += CpService_HibernateHandler;

            UpdateModelImage(ViewModel.Settings.CurrentModel.ModelImagePath, ViewModel.Settings.CurrentModel.VehicleType);

            if (ViewModel != null)
            {
                LoadAndSetTheme();
            }
            IoC.Register(new Storage(this), LifecycleScope.Singleton, true);
            SetupScreenStateMonitoring();
            ApplySettings();
            RegisterEventHandlers();

            _fwdPgmManager = IoC.Resolve<FwdPgmManager>();

            _modelManager = IoC.Resolve<ModelManager>();

            // Removing before adding keeps this instance subscribed at most once to each of these
            // shared managers; OnDestroy removes the same handlers.
            _fwdPgmManager.RxCapabilitiesChanged -= FwdPgmMgr_RxCapabilitiesChanged;
            _fwdPgmManager.RxCapabilitiesChanged += FwdPgmMgr_RxCapabilitiesChanged;

            _modelManager.ModelActivated -= HandleModelChanged;
            _modelManager.ModelActivated += HandleModelChanged;
            //Set the reference for powerbutton
            _monitorStatus = IoC.Resolve<MonitorStatus>();

            _monitorStatus.PowerButtonClicked -= HandlePowerButtonClicked;
            _monitorStatus.PowerButtonClicked += HandlePowerButtonClicked;

            _monitorStatus.NewSmartBatteryFound -= HandleNewSmartBatteryFound;
            _monitorStatus.NewSmartBatteryFound += HandleNewSmartBatteryFound;

            //register for Show on Screen telemetry warnings
            ShowWarningOnScreen _showWarning = ShowWarningOnScreen.GetInstance();
            // The warning source is fetched through GetInstance, and its PropertyChanged handler
            // treats the sender as the warning dictionary.
            _showWarning.PropertyChanged -= HandleShowWarningOnScreen;
            _showWarning.PropertyChanged += HandleShowWarningOnScreen;

            // Either copies the manual right away or asks for storage permission, in which case
            // the copy happens in OnRequestPermissionsResult.
            HandleFilePermissionsSetup();

            // May start OverlayPermissionsActivity on top of this one.
            HandleOverlayCheck();

            // Start the UI heartbeat for those transmitters that support a configurable power button
            if (Features.ConfigurablePowerButtonSupported)
            {
                // Started only when the feature is on; OnDestroy always calls StopHeartbeatTimer,
                // which does nothing when no timer exists.
                StartHeartbeatTimer();
            }

            // Clears on-screen warning state so a new activity starts without warnings carried
            // over.
            TelemetryWarningProcessor.ResetOnScreenTelemetryWarnings();

            // Runs on a thread-pool task, so _tonePlayer may still be null early in the lifecycle;
            // OnStop and OnDestroy check it for null.
            Task.Factory.StartNew(() => InitializeAlertResources(this));
        }

        #endregion

        /// <summary>
        /// A newly found smart battery repeats the power-on check, the same reset done when waking
        /// from hibernation.
        /// </summary>
        private void HandleNewSmartBatteryFound(object sender, EventArgs e)
        {
            TelemetryWarningProcessor.ResetPowerOnCheck();
        }

        #region Method: PowerButtonClickHandler

        /// <summary>
        /// Without the configurable power button feature the trigger is always DoubleClick; with
        /// it, the stored setting is cast to the trigger enum. Outcomes: double click with a
        /// DoubleClick trigger opens the RF dialog; single click with a SingleClick trigger opens
        /// it; single click with any other trigger puts the screen to sleep; double click with a
        /// SingleClick trigger does nothing. Example: default DoubleClick trigger, single click
        /// while the screen is on, so the screen is put to sleep.
        /// </summary>
        void HandlePowerButtonClicked(object sender, PowerButtonEventArgs pwrBtnEvent)
        {
            DialogRFActivityFragment.Triggers pwrButtonTrigger = DialogRFActivityFragment.Triggers.DoubleClick;
            if (Features.ConfigurablePowerButtonSupported)
            {
                pwrButtonTrigger = (DialogRFActivityFragment.Triggers)ViewModel.Settings.SleepModeTriggerKey;
            }
            // Falls back to this activity when the manager reports no current one; the sleep call
            // and any admin request go through this activity.
            PritaRenActivityBase currentActivity = PritaRenActivityManager.CurrentActivity;
            if (currentActivity == null)
            {
                currentActivity = this;
            }
            if (pwrBtnEvent.ClickType == PwrClickType.DblClick && pwrButtonTrigger == DialogRFActivityFragment.Triggers.DoubleClick)
            {
                //Power button is double clicked
                SollazaLogger.WriteLine($"Power Button Double Click Received: IsScreenOn = {Globals.IsScreenOn}");
                // Opens the dialog only while the screen is on and the RF screen is not already
                // open, so repeated clicks do not stack dialogs.
                if (Globals.IsScreenOn && !Globals.IsRFScreenAlreadyOpened)
                {
                    if (Globals.IsRFStateSelectionDisabled)
                    {
                        // Posted through the application's synchronization context so the toast is
                        // shown on the main thread whichever thread raised the click event; the
                        // handler then returns without opening the dialog.
                        Android.App.Application.SynchronizationContext.Post((object callback) =>
                        {
                            Toast.MakeText(Android.App.Application.Context, Resources.GetText(Resource.String.SleepModeMsg), ToastLength.Short).Show();
                        }, null);
                        return;
                    }
                    var df = new DialogRFActivityFragment();
                    // Shown through this activity's fragment manager with the tag
                    // "RFActivityDialog".
                    df.Show(this.SupportFragmentManager, "RFActivityDialog");
                }
            }
            else if (pwrBtnEvent.ClickType == PwrClickType.SgLClick)
            {
                SollazaLogger.WriteLine($"Power Button Single Click Received: IsScreenOn = {Globals.IsScreenOn}");
                if (pwrButtonTrigger == DialogRFActivityFragment.Triggers.SingleClick)
                {
                    //Power button is single clicked
                    if (Globals.IsScreenOn && !Globals.IsRFScreenAlreadyOpened)
                    {
                        // Same disabled-selection check and toast as the double-click branch.
                        if (Globals.IsRFStateSelectionDisabled)
                        {
                            Android.App.Application.SynchronizationContext.Post((object callback) =>
                            {
                                Toast.MakeText(Android.App.Application.Context, Resources.GetText(Resource.String.SleepModeMsg), ToastLength.Short).Show();
                            }, null);
                            return;
                        }
                        var df = new DialogRFActivityFragment();
                        df.Show(this.SupportFragmentManager, "RFActivityDialog");
                    }
                }
                else
                {
                    // Reached on a single click when the trigger is not SingleClick; sleeping is
                    // attempted only while the screen is marked on.
                    if (Globals.IsScreenOn)
                    {
                        try
                        {
                            SollazaLogger.WriteLine(("Putting screen to sleep"));
                            Utils.PutScreenToSleep(currentActivity);
                            // Cleared only after PutScreenToSleep returns without throwing.
                            Globals.IsScreenOn = false;
                        }
                        catch (Java.Lang.SecurityException)
                        {
                            // On refusal, asks the user to enable device admin for AdminReciever;
                            // a Result.Ok arriving with DEVICE_ADMIN_ACTIVATION_REQUEST makes
                            // OnActivityResult retry the sleep. The result goes to
                            // currentActivity, so this activity sees it only when it is that
                            // activity.
                            SollazaLogger.WriteLine("Unable to turn screen off, requesting permissions");
                            DeviceAdminRequestActive = true;
                            //open up device admin permissions request screen
                            ComponentName cn = new ComponentName(currentActivity, Java.Lang.Class.FromType(typeof(AdminReciever)));
                            var intent = new Intent("android.app.action.ADD_DEVICE_ADMIN").PutExtra("android.app.extra.DEVICE_ADMIN", cn);
                            currentActivity.StartActivityForResult(intent, DEVICE_ADMIN_ACTIVATION_REQUEST);
                        }
                    }
                }
            }
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// Gate for UpdateUIForNewTheme's recoloring; false until the layout has been inflated.
        /// </summary>
        private bool _viewIsLoaded = false;
        private FrameLayout _contentView;
        private DriveModeManager _dmManager;
        private AlertManager _alertManager;
        /// <summary>
        /// Created or fetched in InitializeAlertResources on a background task, so it stays null
        /// until that task has run.
        /// </summary>
        private TonePlayer _tonePlayer;
        private ScreenEventReceiver _screenReceiver;
        private ICPService _cpService;
        
        private FwdPgmManager _fwdPgmManager;

        private ModelManager _modelManager;

        private MonitorStatus _monitorStatus;
        
        private TimerManager _timerManager;
                
        private ImageButton _modelThumbnail;
        private TextView _userNameText;
        private TextView _modelNameText;
        private TextView _bindTypeText;
        /// <summary>
        /// Re-entry guard for the posted body of DisplayTelemetryWarningList; it is reset on every
        /// exit path that reaches the end or the catch.
        /// </summary>
        private bool _inLoop = false;
        /// <summary>
        /// Null when no warning dialog is open; otherwise later warning lists update this dialog
        /// instead of opening another.
        /// </summary>
        DialogTelemetryWarningsFragment _WarningDialog = null;
        /// <summary>
        /// Request code matched in OnRequestPermissionsResult to recognise the storage permission
        /// result.
        /// </summary>
        private const int RequestReadWritePermissionsId = 1;
        private const string storageWritePermission = Manifest.Permission.WriteExternalStorage;
        private const string storageReadPermission = Manifest.Permission.ReadExternalStorage;
        /// <summary>
        /// Set to true on each path that reaches the manual copy with storage access available.
        /// </summary>
        private bool _writePermissionsOk = false;
       
        /// <summary>
        /// Null whenever no heartbeat is running; StartHeartbeatTimer replaces it and
        /// StopHeartbeatTimer nulls it.
        /// </summary>
        private System.Timers.Timer _heartbeatTimer = null;

        #endregion

        #region Method: FindControls
        /// <summary>
        /// Looks up the header controls once; the fields are null until this runs, and
        /// ApplySettings and RegisterEventHandlers depend on them.
        /// </summary>
        private void FindControls()
        {
            _contentView = FindViewById<FrameLayout>(Resource.Id.content);
            _modelThumbnail = FindViewById<ImageButton>(Resource.Id.MainModelThumbnail);
            _userNameText = FindViewById<TextView>(Resource.Id.UsernameTextView);
            _modelNameText = FindViewById<TextView>(Resource.Id.ModelTextView);
            _bindTypeText = FindViewById<TextView>(Resource.Id.BindTypeTextView);
        }

        #endregion
        #region Method: RegisterEventHandlers

        private void RegisterEventHandlers()
        {
            // The model thumbnail opens model selection with empty arguments; the handler is a
            // lambda, so it is not removed in OnDestroy.
            _modelThumbnail.Click += (sender, args)
                => ShowFragment(FragmentId.setupModelSelect, string.Empty);

        }

        #endregion
        #region Event: Apply Settings
        /// <summary>
        /// Copies user name, model name and bind type into the header; GoBack calls it too, so
        /// returning from a setup screen shows any edited values.
        /// </summary>
        public void ApplySettings()
        {
            _userNameText.Text = ViewModel.Settings.Username;
            _modelNameText.Text = ViewModel.Settings.CurrentModel.Name;
            _bindTypeText.Text = ViewModel.Settings.CurrentModel.BindTypeString;
        }

        
        #endregion

        #region Method: SetupScreenStateMonitoring

        /// <summary>
        /// Registered on the activity context, which obliges the matching UnregisterReceiver in
        /// OnDestroy.
        /// </summary>
        private void SetupScreenStateMonitoring()
        {
            // Set screen state monitoring
            _screenReceiver = new ScreenEventReceiver();
            var screenStateFilter = new IntentFilter(Intent.ActionScreenOn);
            screenStateFilter.AddAction(Intent.ActionScreenOff);

            // The receiver gets both screen-on and screen-off broadcasts through the one filter.
            RegisterReceiver(_screenReceiver, screenStateFilter);
        }

        #endregion

        #region Event: On Destroy

        /// <summary>
        /// Undoes what OnCreate set up: heartbeat, battery alarm, hibernate subscription, tone
        /// player, screen receiver and manager event handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SollazaLogger.WriteLine("MainActivity(): OnDestroy");
            StopHeartbeatTimer();
            CancelBatteryAlarm();

            
            if (_cpService != null)
            {
                _cpService.HibernateHandler -= CpService_HibernateHandler;
            }

            if (_tonePlayer != null)
            {
                // Null check is needed because the tone player is created on a background task and
                // may not exist yet.
                _tonePlayer.Shutdown();
            }
            

            // Pairs with RegisterReceiver in SetupScreenStateMonitoring; Android throws if a
            // receiver that was never registered is unregistered.
            UnregisterReceiver(_screenReceiver);

            // perform model maintenance, etc.
            IoC.Resolve<ModelManager>().OnAppShutdown();

            if (_fwdPgmManager != null)
            {
                _fwdPgmManager.RxCapabilitiesChanged -= FwdPgmMgr_RxCapabilitiesChanged;
            }
                        
            if (_modelManager != null)
            {
                _modelManager.ModelActivated -= HandleModelChanged;
            }

            if (_monitorStatus != null)
            {
                _monitorStatus.PowerButtonClicked -= HandlePowerButtonClicked;
                _monitorStatus.NewSmartBatteryFound -= HandleNewSmartBatteryFound;
            }


            
            //Remove event handler
            ShowWarningOnScreen _showWarning = ShowWarningOnScreen.GetInstance();
            // Removes the handler from the same singleton that OnCreate subscribed to.
            _showWarning.PropertyChanged -= HandleShowWarningOnScreen;

        }

        #endregion

        /// <summary>
        /// Reapplies decor visibility whenever window focus changes, passing false where OnCreate
        /// passes true.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, false);
        }

        #region Event: On Start, On Stop

        /// <summary>
        /// Drive mode header updates are subscribed only between OnStart and OnStop, so a stopped
        /// activity does not redraw its header. WakeUp here pairs with Sleep in OnStop, and the
        /// current model's receiver capabilities are pushed again each time the activity becomes
        /// visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            SollazaLogger.WriteLine("MainActivity(): OnStart");

            _dmManager.DriveModeUiUpdate -= HandleDriveModeModified;
            _dmManager.DriveModeUiUpdate += HandleDriveModeModified;
            
            _cpService.WakeUp();
            Globals.PriorityMon?.Reset();
            PushRxCapabilities();
        }

        /// <summary>
        /// On stop, latched timer values are written, pending settings are saved, the header
        /// subscription is dropped and the service is put to sleep; OnStart reverses the
        /// subscription and the sleep.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            SollazaLogger.WriteLine("MainActivity(): OnStop");
            // record latched timer values
            if (_timerManager != null)
            {
                _timerManager.WriteThrough();
            }

            // Save any pending Settings/Model settings to device
            ViewModel.Settings.SaveChanges(true);
                       
            _dmManager.DriveModeUiUpdate -= HandleDriveModeModified;

            // cleanup tone generator
            if(_tonePlayer != null)
            {
                _tonePlayer.OnStop();
            }
           
            
            _cpService.Sleep(); 
        }

        #endregion

        #region Method: Alerts

        /// <summary>
        /// Every theme change goes through UpdateUIForNewTheme, which calls base.SetTheme itself,
        /// so this override does not call itself again.
        /// </summary>
        public override void SetTheme(int resid)
        {
            UpdateUIForNewTheme(resid);
        }

        /// <summary>
        /// The first activity to run this creates a TonePlayer, registers it as the singleton
        /// notification service and hands it to the alert manager; later activities reuse the
        /// registered instance and repoint it at themselves. The battery service is likewise
        /// created and registered only once, on the application context so it outlives this
        /// activity. Runs on a thread-pool task started from OnCreate.
        /// </summary>
        private void InitializeAlertResources(Context context)
        {
            // setup alert vibration and sound
            if (!IoC.IsRegistered(typeof(INotificationService)))
            {
                _tonePlayer = new TonePlayer(this);
                IoC.Register<INotificationService, TonePlayer>(_tonePlayer, LifecycleScope.Singleton, true);
                _alertManager.SetNotificationService(_tonePlayer);
            }
            else
            {
                // The cast requires the registered notification service to be a TonePlayer; any
                // other implementation would throw here.
                _tonePlayer = (TonePlayer)IoC.Resolve<INotificationService>();
                _tonePlayer.ResetContext(this);
            }

            _tonePlayer.OnStart();

            // activate battery monitor
            if (!IoC.IsRegistered(typeof(BatteryService)))
            {
                var batteryService = new BatteryService();
                IoC.Register(batteryService, LifecycleScope.Singleton, true);

                var batteryFilter = new IntentFilter(Intent.ActionBatteryChanged);
                // The battery receiver is registered on the application context, because it is
                // registered only once across the app's life.
                context.ApplicationContext.RegisterReceiver(batteryService, batteryFilter);
            }

            // setup sensor delegates for macro system
            MacroUtils.InitializeSensorDictionary();
        }

        #endregion
        #region Method: HandleModeModified

        /// <summary>
        /// The drive mode event may be raised off the main thread, so the header update is
        /// marshalled with RunOnUiThread.
        /// </summary>
        private void HandleDriveModeModified(object sender, EventArgs args)
        {
            RunOnUiThread(() => UpdateDriveModeUiInHeader());
        }

        #endregion
        #region Method: UpdateDriveModeUI
        
        /// <summary>
        /// Finds the header views on each call rather than caching them. Color.ParseColor accepts
        /// "#RRGGBB" or "#AARRGGBB" and throws on any other format. The name is prefixed with two
        /// spaces, so a mode named "Sport" shows as "  Sport".
        /// </summary>
        private void UpdateDriveModeUiInHeader()
        {
            ImageView modeBackground = FindViewById<ImageView>(Resource.Id.DriveModeColoredBackground);
            var settings = ViewModel.Settings;
            var color = Color.ParseColor(settings.CurrentModel.CurrentDriveMode.FlagColorHex);
            modeBackground.SetColorFilter(color);
            var modeText = FindViewById<TextView>(Resource.Id.DriveModeTextView);
            modeText.Text = "  " + settings.CurrentModel.CurrentDriveMode.Name;
        }

        #endregion

        #region Method: UpdateUIForNewTheme

        /// <summary>
        /// Always sets the base theme. Once the view is loaded it also hides the content frame,
        /// waits 200 ms on a background task, reads the accent color, recolors on the UI thread,
        /// waits another 100 ms and shows the frame again, so the content is hidden for roughly 300
        /// ms plus the recoloring time. Before the view is loaded only the theme is set.
        /// </summary>
        private void UpdateUIForNewTheme(int resid)
        {
            base.SetTheme(resid);

            if (_viewIsLoaded)
            {
                Android.Views.View content = this.FindViewById(Resource.Id.content);
                content.Visibility = Android.Views.ViewStates.Gone;
                Task.Run(() =>
                {
                    Java.Lang.Thread.Sleep(200);
                    var accentColor = ContextExtensions.GetPrimaryAccentColor(this);


                    RunOnUiThread(() =>
                    {
                        UpdateColorsOfChildren((Android.Views.ViewGroup)content, accentColor);
                        this.FindViewById<TextView>(Resource.Id.ModelTextView).SetTextColor(accentColor);
                        this.FindViewById<TextView>(Resource.Id.BindTypeTextView).SetTextColor(accentColor);
                    });


                    Java.Lang.Thread.Sleep(100);
                    RunOnUiThread(() =>
                    {
                        content.Visibility = Android.Views.ViewStates.Visible;
                    });
                });
            }
        }

        /// <summary>
        /// Walks the view tree depth first: a child whose ID is one of the two listed gets the
        /// accent background and is not descended into; any other ViewGroup is searched
        /// recursively. Example: a LinearLayout holding a SubheadingText view and a FrameLayout has
        /// the SubheadingText colored and the FrameLayout searched.
        /// </summary>
        private void UpdateColorsOfChildren(Android.Views.ViewGroup group, Android.Graphics.Color accentColor)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                Android.Views.View child = group.GetChildAt(i);
                if (child.Id == Resource.Id.svfFrame3 || child.Id == Resource.Id.SubheadingText)
                {
                    child.SetBackgroundColor(accentColor);
                }
                else if (child is Android.Views.ViewGroup)
                {
                    UpdateColorsOfChildren((Android.Views.ViewGroup)child, accentColor);
                }
            }
        }
        #endregion

        #region Event: Update Model Image

        /// <summary>
        /// Reads the thumbnail view by ID each time, so it depends on the layout already being set.
        /// </summary>
        internal void UpdateModelImage(string modelImagePath, ModelType vehicleType)
        {
            var container = this.FindViewById<ImageView>(Resource.Id.MainModelThumbnail);
            ImageHelpers.SetImageFromUri(container, modelImagePath, vehicleType);
        }

        /// <summary>
        /// Derives a theme resource from the base style and the model's color hex, then recolors
        /// the UI through the same path as SetTheme.
        /// </summary>
        internal void ChangeThemeColor(string modelColorHex)
        {
            int resId = ThemeColorHelper.GetResourceId(Resource.Style.PritaRen_Theme, modelColorHex);
            UpdateUIForNewTheme(resId);
        }


        #endregion
        #region Method: ShowFragment
        /// <summary>
        /// Builds a new fragment for the ID, passing jsonArgs to its constructor. An ID not in the
        /// switch, including unknown, yields null, which ShowFragment turns into a false return and
        /// GoBack into no change.
        /// </summary>
        private AndroidX.Fragment.App.Fragment CreateFragment(FragmentId fragId, string jsonArgs)
        {
            AndroidX.Fragment.App.Fragment fragment = null;
            switch (fragId)
            {
                case FragmentId.dashboard: fragment = new DashboardFragment(jsonArgs); break;
                case FragmentId.setupModelSelect: fragment = new ModelManagementFragment(jsonArgs); break;
                case FragmentId.setupModelProperties: fragment = new ModelPropertiesFragment(jsonArgs); break;
                case FragmentId.setupAppProperties: fragment = new SettingsFragment(jsonArgs); break;
                case FragmentId.setupAlerts: fragment = new SetupAlertsFragment(jsonArgs); break;
                case FragmentId.setupAudioEvents: fragment = new SetupAudioEventsFragment(jsonArgs); break;
                case FragmentId.setupEditReport: fragment = new SetupEditReportFragment(jsonArgs); break;
                case FragmentId.setupEditWarning: fragment = new SetupEditWarningFragment(jsonArgs); break;
                case FragmentId.setupAux: fragment = new SetupAuxFragment(jsonArgs); break;
                case FragmentId.setupAvc: fragment = new SetupAvcFragment(jsonArgs); break;
                case FragmentId.setupBinding: fragment = new SetupBindingFragment(jsonArgs); break;
                case FragmentId.setupDriveModes: fragment = new SetupDriveModesFragment(jsonArgs); break;
                case FragmentId.setupMappings: fragment = new SetupMappingsFragment(jsonArgs); break;
                case FragmentId.setupMotorcycle: fragment = new SetupMotorcycleFragment(jsonArgs); break;
                case FragmentId.setupLights: fragment = new SetupLightsFragment(jsonArgs); break;
                case FragmentId.setupMixes: fragment = new SetupMixesFragment(jsonArgs); break;
                case FragmentId.setupEditMix: fragment = new SetupEditMixFragment(jsonArgs); break;
                case FragmentId.setupRoss: fragment = new SetupRossFragment(jsonArgs); break;
                case FragmentId.setupSteering: fragment = new SetupSteeringFragment(jsonArgs); break;
                case FragmentId.setupTelemetry: fragment = new SetupTelemetryFragment(jsonArgs); break;
                case FragmentId.setupTelemetryGauges: fragment = new SetupTelemetryGaugesFragment(jsonArgs); break;
                case FragmentId.setupEditGaugePanel: fragment = new SetupEditGaugePanelFragment(jsonArgs); break;
                case FragmentId.setupTextGen: fragment = new SetupTextGenFragment(jsonArgs); break;
                case FragmentId.setupThrottleBrake: fragment = new SetupThrottleBrakeFragment(jsonArgs); break;
                case FragmentId.setupTimers: fragment = new SetupTimersFragment(jsonArgs); break;
                case FragmentId.setupUpdater: fragment = new SetupUpdaterFragment(jsonArgs); break;
                case FragmentId.setupVirtualSwitches: fragment = new SetupVirtualSwitchesFragment(jsonArgs); break;
                case FragmentId.setupLaunchControl: fragment = new SetupLaunchControlFragment(jsonArgs); break;
                case FragmentId.setupSteeringMixing: fragment = new SetupSteeringMixingFragment(jsonArgs); break;
                case FragmentId.setupThrottleMixing: fragment = new SetupThrottleMixingFragment(jsonArgs); break;
                case FragmentId.setupDriveFlags: fragment = new SetupAuxSetupFragment(jsonArgs); break;
                case FragmentId.setupRFActivity: fragment = new TestFragment(jsonArgs); break;
            }

            return fragment;
        }

        /// <summary>
        /// Returns true without doing anything when the ID is already current, false when no
        /// fragment exists for the ID, and true after a replacement. Example: from the dashboard to
        /// setupAlerts, a copy of the dashboard entry is pushed, the dashboard fragment found by
        /// its tag gets RemovingFragment, the new fragment gets AddingFragment, and it replaces the
        /// content frame under its class name.
        /// </summary>
        public bool ShowFragment(FragmentId fragId, string jsonArgs = null)
        {
            // Because of this early return, jsonArgs is ignored when the requested screen is
            // already showing.
            if (fragId == _curFragInfo.ID)
            {
                SollazaLogger.WriteLine($"Requested fragment already shown");
                return true;
            }

            bool success = false;
            AndroidX.Fragment.App.Fragment fragment = CreateFragment(fragId, jsonArgs);
            if (fragment != null)
            {
                //Store current fragment on stack
                var prevFragInfo = _curFragInfo.Copy();
                if (prevFragInfo.ID != FragmentId.unknown)
                {
                    _fragStack.Push(prevFragInfo);
                }

                
                _curFragInfo.ID = fragId;
                // The tag is the fragment's Java class name, and later lookups by tag use this
                // value.
                _curFragInfo.Tag = fragment.Class.Name;

                // The outgoing fragment is found by tag and notified before the transaction
                // replaces it.
                if (!string.IsNullOrEmpty(prevFragInfo.Tag))
                {
                    var curFrag = SupportFragmentManager.FindFragmentByTag(prevFragInfo.Tag);
                    (curFrag as IFragmentBase)?.RemovingFragment();
                }

                ((IFragmentBase)fragment).AddingFragment();
                _curFragInfo.Frag = (IFragmentBase)fragment;

                // show new fragment
                FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                // Not added to the fragment manager's back stack; back navigation relies only on
                // _fragStack.
                transaction.Replace(Resource.Id.content, fragment, _curFragInfo.Tag);
                transaction.Commit();

                success = true;
            }
            return success;
        }

        /// <summary>
        /// On the dashboard, back sends the user to the home screen with a new-task home intent
        /// instead of finishing, so this activity stays alive; everywhere else it calls GoBack.
        /// </summary>
        public override void OnBackPressed()
        {
            if(_curFragInfo.ID == FragmentId.dashboard)
            {
                var intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryHome);
                intent.SetFlags(ActivityFlags.NewTask);
                this.StartActivity(intent);
                return;
            }
           
            GoBack();
            return;
        }
        /// <summary>
        /// Pops the previous screen, or falls back to the dashboard when the stack is empty. The
        /// screen is rebuilt with null arguments, since FragInfo keeps no arguments, and the
        /// current screen is not pushed. Example: stack [dashboard] with setupAlerts current gives
        /// an empty stack and the dashboard shown.
        /// </summary>
        public void GoBack()
        {
            //Restore previous fragment
            var prevFragInfo = new FragInfo { ID = FragmentId.dashboard, Tag = typeof(DashboardFragment).Name };
            if (_fragStack.Count > 0)
            {
                prevFragInfo = _fragStack.Pop();
            }

            // Runs even when the popped screen turns out to be the current one.
            ApplySettings();

            // An entry equal to the current screen is consumed without any transaction.
            if (prevFragInfo.ID == _curFragInfo.ID)
            {
                SollazaLogger.WriteLine($"Previous fragment already shown");
                return;
            }

            var fragment = CreateFragment(prevFragInfo.ID, null);
            if (fragment != null)
            {
                // Copied before _curFragInfo is changed so the outgoing fragment's tag is still
                // known for RemovingFragment.
                var prevFragInfo2 = _curFragInfo.Copy();

                _curFragInfo.ID = prevFragInfo.ID;
                _curFragInfo.Tag = fragment.Class.Name;

                if (!string.IsNullOrEmpty(prevFragInfo2.Tag))
                {
                    var curFrag = SupportFragmentManager.FindFragmentByTag(prevFragInfo2.Tag);
                    (curFrag as IFragmentBase)?.RemovingFragment();
                }

                ((IFragmentBase)fragment).AddingFragment();
                _curFragInfo.Frag = (IFragmentBase)fragment;

                // show previous fragment
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.content, fragment, _curFragInfo.Tag)
                    .Commit();
            }
        }

        /// <summary>
        /// Already on the dashboard, it switches the page in place on the main thread, and any
        /// exception from SetActivePage is discarded. Otherwise every stacked and current fragment
        /// still found by tag gets RemovingFragment, the stack is emptied, and the dashboard opens
        /// on the requested page through DefaultPage.
        /// </summary>
        public void ShowDashboardPage(DashboardPage page)
        {
            if (_curFragInfo.ID == FragmentId.dashboard)
            {
                var frag = _curFragInfo.Frag as DashboardFragment;
                
                if (frag != null)
                {
                    Android.App.Application.SynchronizationContext.Post((object _) =>
                    {
                        try
                        {
                            frag.SetActivePage(page);
                        }
                        catch (Exception)
                        { }
                    }, null);
                }

                return;
            }

            // Set before the dashboard fragment is created below.
            IoC.Resolve<DashboardViewModel>().DefaultPage = page;

            // remove fragments on back stack
            while (_fragStack.Count > 0)
            {
                FragInfo prevFragInfo = _fragStack.Pop();
                
                if (!string.IsNullOrEmpty(prevFragInfo.Tag))
                {
                    var curFrag = SupportFragmentManager.FindFragmentByTag(prevFragInfo.Tag);
                    (curFrag as IFragmentBase)?.RemovingFragment();
                }
            }

            if (!string.IsNullOrEmpty(_curFragInfo.Tag))
            {
                var visibleFrag = SupportFragmentManager.FindFragmentByTag(_curFragInfo.Tag);
                (visibleFrag as IFragmentBase)?.RemovingFragment();
            }

            // clear current
            _curFragInfo.ID = FragmentId.unknown;
            _curFragInfo.Tag = string.Empty;

            // show dash fragment
            ShowFragment(FragmentId.dashboard);
        }

        /// <summary>
        /// The setup mode is passed as JSON under the shared params key; Finish then ends this
        /// activity, which runs the OnDestroy cleanup.
        /// </summary>
        public void ShowModelSetup(SetupMode mode)
        {
            // show model setup in separate activity
            string jsonParams = JsonConvert.SerializeObject(new ModelSetupViewModelArgs { SetupMode = mode });
            var modelSetupIntent = new Intent(this, typeof(ModelSetupActivity));
            modelSetupIntent.PutExtra(PritaRenActivityParams.JSON_PARAMS, jsonParams);
            StartActivity(modelSetupIntent);

            // remove main activity
            Finish();
        }


        #endregion

        #region Method: FwdPgmMgr_FwdPgmRxCapabilitiesChanged

        /// <summary>
        /// Stores the capabilities reported by the firmware manager on the current model; any
        /// exception from the assignment is discarded.
        /// </summary>
        void FwdPgmMgr_RxCapabilitiesChanged(object sender, uint rxCaps)
        {
            // Update receiver capabilities
            try
            {
                ViewModel.Settings.CurrentModel.RxCapabilities = rxCaps;
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region Method: HandleModelChanged
        /// <summary>
        /// When a different model becomes active, its capabilities are pushed, on-screen warnings
        /// are reset and monitor statistics are cleared.
        /// </summary>
        void HandleModelChanged(object sender, EventArgs e)
        {
            PushRxCapabilities();
            TelemetryWarningProcessor.ResetOnScreenTelemetryWarnings();
            ViewModel.MonitorStatus.ResetAllStats();
        }

        /// <summary>
        /// Sends the stored capabilities of the current model to the firmware manager; does nothing
        /// before OnCreate has resolved the manager.
        /// </summary>
        private void PushRxCapabilities()
        {
            // Intialize firmware program with settings for model we are connecting to
            if (_fwdPgmManager != null)
            {
                _fwdPgmManager.SetRxCapabilities(ViewModel.Settings.CurrentModel.RxCapabilities);
            }
        }
        #endregion       

        #region Method: HandleShowWarningOnScreen
        void HandleShowWarningOnScreen(object sender, PropertyChangedEventArgs e)
        {           
            // The sender must be a Dictionary<string, int>; any other sender makes this cast
            // throw.
            DisplayTelemetryWarningList((Dictionary<string, int>)sender);
        }

        #endregion
        #region Method: DisplayTelemetryWarningList
        /// <summary>
        /// Work is posted to the main thread. An empty list returns and leaves any open dialog as
        /// it is. _inLoop stops a nested run. The first non-empty list opens a dialog; later lists
        /// replace its messages. Only the keys are shown, in dictionary order, so {"A": 1, "B": 2}
        /// shows ["A", "B"]. On any exception the error is logged and the dialog reference is
        /// dropped, so the next list opens a new dialog.
        /// </summary>
        public void DisplayTelemetryWarningList(Dictionary<string, int> MessageList)
        {
            Android.App.Application.SynchronizationContext.Post((_) =>
            {
                try
                {
                    if (MessageList.Count == 0) //return if there is no Warning to display
                    {
                        return;
                    }
                    if (this._inLoop)
                    {
                        return;
                    }
                    this._inLoop = true;
                    if (_WarningDialog == null)
                    {
                        _WarningDialog = new DialogTelemetryWarningsFragment();
                        _WarningDialog.Dismissed += HandleDialogDismissed;
                        List<string> warningsToShow = MessageList.Select(x => x.Key).ToList();
                        _WarningDialog.SetMessageList(warningsToShow);
                        _WarningDialog.Show(this.SupportFragmentManager, "DialogTelemetryWarnings");
                    }
                    else
                    {
                        List<string> warningsToShow = MessageList.Select(x => x.Key).ToList();
                        _WarningDialog.SetMessageList(warningsToShow);
                    }

                    // When the activity is finishing, the dialog reference and its handler are
                    // dropped so a later call does not update a dialog that belongs to a closing
                    // activity.
                    if (this.IsFinishing)
                    {
                        this._inLoop = false;
                        _WarningDialog.Dismissed -= HandleDialogDismissed;
                        _WarningDialog = null;
                    }
                    else
                    {
                        this._inLoop = false;
                    }
                }
                catch (Exception ex)
                {
                    SollazaLogger.WriteLine("========= Error while Displaying Warning : " + ex.Message);
                    this._inLoop = false;
                    if (_WarningDialog != null)
                    {
                        _WarningDialog.Dismissed -= HandleDialogDismissed;
                    }
                    _WarningDialog = null;
                }
            }, null);
        }
        #endregion

        /// <summary>
        /// Clearing the reference makes the next warning list open a fresh dialog instead of
        /// updating the closed one.
        /// </summary>
        private void HandleDialogDismissed(DialogResultEventArgs obj)
        {
            if (_WarningDialog != null)
            {
                _WarningDialog.Dismissed -= HandleDialogDismissed;
            }
            _WarningDialog = null;
        }



        #region Method: HandleFilePermissionsSetup

        /// <summary>
        /// Raised for every activity result after this activity's own handling, device admin
        /// results included, with the same request code, result and intent.
        /// </summary>
        public event EventHandler<ActivityResultArgs> ActivityResultHandler;
        public class ActivityResultArgs
        {
            public int requestCode;
            public Result resultCode;
            public Intent data;
        }

        /// <summary>
        /// From API 23, storage access is a runtime permission: if both read and write are already
        /// granted the manual is copied now, otherwise both are requested and the copy waits for
        /// OnRequestPermissionsResult. Below API 23 permissions are granted at install, so the copy
        /// runs directly.
        /// </summary>
        private void HandleFilePermissionsSetup()
        {
            // request file access if we have not already
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if ((int)this.CheckSelfPermission(storageReadPermission) == (int)Permission.Granted &&
                    (int)this.CheckSelfPermission(storageWritePermission) == (int)Permission.Granted)
                {
                    CopyManualOnInternalStorage();
                    _writePermissionsOk = true;
                }
                else
                {
                    this.RequestPermissions(
                        new string[] { 
                            storageWritePermission,
                            storageReadPermission
                        },
                        RequestReadWritePermissionsId);
                }
            }
            else
            {   // permission model didn't come online until API 23
                CopyManualOnInternalStorage();
                _writePermissionsOk = true;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Got to have access to storage to update and write log files
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == RequestReadWritePermissionsId)
            {
                // grantResults follows the order of the request, so index 0 is the write
                // permission asked for first; only that entry is checked.
                if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    CopyManualOnInternalStorage();
                    _writePermissionsOk = true;
                }
            }
        }

        #endregion

        #region Method: CopyManualOnSDCard

        /// <summary>
        /// Copies the default manual pdf file from the Raw folder to the manual folder if it is not there yet.
        /// </summary>
        private void CopyManualOnInternalStorage()
        {
            // Creates the manual folder when missing; failure is logged and the copy is still
            // attempted. The bundled manual is copied only when its resource ID is not -1 and the
            // file is absent, so an existing file is never overwritten. Any exception is logged
            // and not rethrown.
            try
            {
                string manualPath = Globals.ManualPath;
                Java.IO.File dir = new Java.IO.File(manualPath);
                if (!dir.Exists() && !dir.Mkdirs())
                {
                    SollazaLogger.WriteLine("ERROR creating directory: " + dir.Path);
                }

                // The file name is fixed as manual_en.pdf inside the manual folder.
                string manualFilePath = manualPath + Java.IO.File.Separator + "manual_en.pdf";
                if ((Globals.ManualEnResId != -1) && !System.IO.File.Exists(manualFilePath))
                {
                    // Copy the default manual file with the APK from the raw folder to the expected internal storage area
                    SollazaLogger.WriteLine("Copying default manual file.");
                    CopyRAWtoSDCard(Globals.ManualEnResId, manualFilePath);
                }
            }
            catch (Exception e)
            {
                var err = e.Message;
                SollazaLogger.WriteLine("ERROR copying manual: " + err);
            }
        }

        /// <summary>
        /// Copies the contents (raw) of the specified resource to the SD card.
        /// </summary>
        /// <param name="id">Input resource identifier.</param>
        /// <param name="path">Output path.</param>
        private void CopyRAWtoSDCard(int id, string path)
        {
            // Copies in 1024-byte chunks until Read returns 0 at end of stream.
            System.IO.Stream inputStream = this.Resources.OpenRawResource(id);
            Java.IO.FileOutputStream outputStream = new Java.IO.FileOutputStream(path);

            byte[] buffer = new byte[1024];
            int length = 0;
            try
            {
                while ((length = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outputStream.Write(buffer, 0, length);
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                inputStream.Close();
                outputStream.Close();
            }
            inputStream.Close();
            outputStream.Close();
        }

        #endregion

        #region Method: HandleOverlayCheck

        /// <summary>
        /// Runs only while the setting asks for the check. From Android P, a granted overlay
        /// permission clears the flag; otherwise OverlayPermissionsActivity is started and the flag
        /// stays set, so the next OnCreate checks again. Below P the flag is cleared without a
        /// check.
        /// </summary>
        protected void HandleOverlayCheck()
        {
            if (ViewModel.Settings.OverlayCheckRequired)
            {
                if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
                {
                    if (Android.Provider.Settings.CanDrawOverlays(this))
                    {
                        ViewModel.Settings.OverlayCheckRequired = false;
                    }
                    else
                    {
                        StartActivity(typeof(OverlayPermissionsActivity));
                    }
                }
                else
                {
                    // For older android OS, Overlay permissions are not applicable
                    ViewModel.Settings.OverlayCheckRequired = false;
                }
            }
        }

        #endregion

        #region Method: StartHeartbeatTimer/StopHeartbeatTimer
        /// <summary>
        /// Restarts a running heartbeat rather than adding a second timer. The interval is 1000 ms,
        /// and System.Timers raises Elapsed on a thread-pool thread. A heartbeat is sent only when
        /// the service is neither hibernating nor transmit-locked.
        /// </summary>
        public void StartHeartbeatTimer()
        {
            if (_heartbeatTimer != null)
            {
                // If it is running, restart it
                StopHeartbeatTimer();
            }

            //Heartbeat for all devices 
            _heartbeatTimer = new System.Timers.Timer(1 * 1000);
            _heartbeatTimer.Elapsed += (sender, args) =>
            {
                bool isTransmitLocked = _cpService.isTransmitLocked();
                if (!_cpService.IsHibernateActive() && !isTransmitLocked)
                {
                    _cpService.SendUIHeartbeat();
                }
            };
            _heartbeatTimer.Start();
        }

        /// <summary>
        /// Does nothing when no timer exists, and leaves the field null so the next
        /// StartHeartbeatTimer creates a new timer.
        /// </summary>
        public void StopHeartbeatTimer()
        {
            _heartbeatTimer?.Stop();
            _heartbeatTimer = null;
        }
        #endregion

        #region Method: On Activity Result
        /// <summary>
        /// A device admin result counts only while DeviceAdminRequestActive is set. On Result.Ok
        /// the sleep is retried and IsScreenOn cleared; any other result leaves the screen on. The
        /// flag is cleared in either case.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (DeviceAdminRequestActive && requestCode == DEVICE_ADMIN_ACTIVATION_REQUEST)
            {
                if (resultCode == Result.Ok)
                {
                    //This is an acknoledgement that current admin is device owner
                    //this means we can put the phone to sleep
                    try
                    {
                        SollazaLogger.WriteLine(("Putting screen to sleep, again"));
                        Utils.PutScreenToSleep(this);
                        Globals.IsScreenOn = false;
                    }
                    catch (Java.Lang.SecurityException)
                    {
                        //  just in case, shouldn't reach this code ever
                    }
                }

                DeviceAdminRequestActive = false;
            }

            // Forwarded after the device admin handling, so subscribers see results for every
            // request code.
            ActivityResultHandler?.Invoke(this,    // sender
                new ActivityResultArgs
                {
                    requestCode = requestCode,
                    resultCode = resultCode,
                    data = data
                });
        }
        #endregion
        #region Method: Battery Alarm

        /// <summary>
        /// Sets the alarm only when alarm info exists and is enabled; the shared manager is created
        /// on first use and reused afterwards.
        /// </summary>
        private void StartBatteryAlarm()
        {
            if (ViewModel.SystemSettings.TxBattAlarmInfo != null && ViewModel.SystemSettings.TxBattAlarmInfo.Enabled)
            {
                if (Globals.BattAlarmMgr == null)
                {
                    Globals.BattAlarmMgr = new BatteryAlarmManager();
                }
                Globals.BattAlarmMgr.SetAlarm(30);
            }
        }
        /// <summary>
        /// Does nothing when no alarm manager has been created.
        /// </summary>
        private void CancelBatteryAlarm()
        {
            if (Globals.BattAlarmMgr != null)
            {
                Globals.BattAlarmMgr.CancelAlarm();
            }
        }
        /// <summary>
        /// Entering hibernation cancels the battery alarm; leaving it restarts the alarm and
        /// repeats the power-on check.
        /// </summary>
        private void CpService_HibernateHandler(object sender, bool hibernateActive)
        {
            if (hibernateActive)
            {
                //App is about to go to sleep, cancel the alarm
                CancelBatteryAlarm();
            }
            else
            {
                //App is waking up from hibernate state, start the alarm
                StartBatteryAlarm();

                TelemetryWarningProcessor.ResetPowerOnCheck();
            }
        }
        #endregion
    }
}
