using System;
using System.Collections.Generic;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.ViewModels;

namespace PritaRen.Core
{
    /// <summary>
    /// Whether the RF link is kept on while the transmitter hibernates.
    /// </summary>
    public enum HibernateRfState
    {
        ON,
        OFF,
        /// <summary>
        /// Switched off on the way to hibernation, still on until then.
        /// </summary>
        TURNINGOFF,
    }

    /// <summary>
    /// A step of a screen's lifecycle, as the screens report it through Globals.NotifyAppStateChanged.
    /// </summary>
    public enum AppStateEventType
    {
        ActivityCreated,
        ActivityStarted,
        ActivityResumed,
        ActivityPaused,
        ActivityStopped,
        ActivityDestroyed,
        ActivityUserLeave,
    }

    public class AppStateEventArgs : EventArgs
    {
        public AppStateEventArgs(AppStateEventType eventType, PritaRenViewModel viewModel)
        {
            EventType = eventType;
            ViewModel = viewModel;
        }

        public AppStateEventType EventType { get; }

        public PritaRenViewModel ViewModel { get; }
    }

    /// <summary>
    /// App-wide state: the IoC container, the model's feature switches, paths and flags that the
    /// application sets at start.
    /// </summary>
    public static class Globals
    {
        public static readonly SimpleIoC IoC = new SimpleIoC();

        public static IAppFeatures Features { get; set; }

        /// <summary>
        /// Folder of the app's own files: log, settings and models.
        /// </summary>
        public static string PritaRenDataPath { get; set; }

        /// <summary>
        /// The device's downloads folder, where telemetry logs are written.
        /// </summary>
        public static string DownloadsPath { get; set; }

        /// <summary>
        /// Folder the product manual is downloaded to.
        /// </summary>
        public static string ManualPath { get; set; }

        /// <summary>
        /// The manual's address by language code.
        /// </summary>
        public static Dictionary<string, string> ManualUrls { get; set; } = new Dictionary<string, string>();

        public static int ManualEnResId { get; set; }

        /// <summary>
        /// Layout resource of the electronic label screen.
        /// </summary>
        public static int ELabelResourceId { get; set; }

        /// <summary>
        /// The model's own screens for the factory test, the compliance test and the service menu.
        /// </summary>
        public static Type FactoryTestActivityType { get; set; }

        public static Type ComplianceActivityType { get; set; }

        public static Type ServiceActivityType { get; set; }

        /// <summary>
        /// The device's hardware model name, and the transmitter's name as shown to the user.
        /// </summary>
        public static string HwModel { get; set; }

        public static string TxName { get; set; }

        /// <summary>
        /// Names of the transmitter models this app supports.
        /// </summary>
        public static List<string> ModelNames { get; } = new List<string>();

        public static HibernateRfState BluetoothState { get; set; }

        public static bool IsAutoRFOn { get; set; }

        public static bool IsRFStateSelectionDisabled { get; set; }

        public static bool IsRFScreenAlreadyOpened { get; set; }

        public static bool IsScreenOn { get; set; }

        /// <summary>The splash screen has run in this process.</summary>
        public static bool IsSplashStarted { get; set; }

        /// <summary>The transmitter battery's alarm, made by the first screen that sets it.</summary>
        public static Services.IBatteryAlarmManager BattAlarmMgr { get; set; }

        /// <summary>
        /// Volume of spoken and played alerts, 0 to 1; an alert's own volume scales it.
        /// </summary>
        public static double SystemVolume { get; set; } = 1.0;

        /// <summary>
        /// The telemetry priority monitor, made once when the app starts.
        /// </summary>
        public static Services.PriorityMonitor PriorityMon { get; set; }

        /// <summary>
        /// Raised for each lifecycle step a screen reports, with the screen as sender.
        /// </summary>
        public static event EventHandler<AppStateEventArgs> AppStateChanged;

        public static void NotifyAppStateChanged(object sender, AppStateEventType eventType, PritaRenViewModel viewModel)
        {
            AppStateChanged?.Invoke(sender, new AppStateEventArgs(eventType, viewModel));
        }

        /// <summary>
        /// Registers the view models that screens resolve when they are created; each screen gets a
        /// new one.
        /// </summary>
        public static void RegisterViewModels()
        {
            IoC.Register<GenericViewModel, GenericViewModel>(() => new GenericViewModel(), LifecycleScope.Transient, true);
            IoC.Register<LoginViewModel, LoginViewModel>(() => new LoginViewModel(), LifecycleScope.Transient, true);
            IoC.Register<RegistrationViewModel, RegistrationViewModel>(() => new RegistrationViewModel(), LifecycleScope.Transient, true);
            IoC.Register<UpdaterViewModel, UpdaterViewModel>(() => new UpdaterViewModel(), LifecycleScope.Transient, true);
            IoC.Register<GaugeConfigurationViewModel, GaugeConfigurationViewModel>(() => new GaugeConfigurationViewModel(), LifecycleScope.Transient, true);
            IoC.Register<FwdPgmEditActivityViewModel, FwdPgmEditActivityViewModel>(() => new FwdPgmEditActivityViewModel(), LifecycleScope.Transient, true);
            IoC.Register<BluetoothViewModel, BluetoothViewModel>(() => new BluetoothViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupSteeringViewModel, SetupSteeringViewModel>(() => new SetupSteeringViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupThrottleBrakeViewModel, SetupThrottleBrakeViewModel>(() => new SetupThrottleBrakeViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupSteeringMixingViewModel, SetupSteeringMixingViewModel>(() => new SetupSteeringMixingViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupThrottleMixingViewModel, SetupThrottleMixingViewModel>(() => new SetupThrottleMixingViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupMixesViewModel, SetupMixesViewModel>(() => new SetupMixesViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupEditMixViewModel, SetupEditMixViewModel>(() => new SetupEditMixViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupMappingsViewModel, SetupMappingsViewModel>(() => new SetupMappingsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupMotorcycleViewModel, SetupMotorcycleViewModel>(() => new SetupMotorcycleViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupBindingViewModel, SetupBindingViewModel>(() => new SetupBindingViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupDriveModesViewModel, SetupDriveModesViewModel>(() => new SetupDriveModesViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupLaunchControlViewModel, SetupLaunchControlViewModel>(() => new SetupLaunchControlViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupRossViewModel, SetupRossViewModel>(() => new SetupRossViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupUpdaterViewModel, SetupUpdaterViewModel>(() => new SetupUpdaterViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupVirtualSwitchesViewModel, SetupVirtualSwitchesViewModel>(() => new SetupVirtualSwitchesViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupTelemetryViewModel, SetupTelemetryViewModel>(() => new SetupTelemetryViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupTelemetryGaugesViewModel, SetupTelemetryGaugesViewModel>(() => new SetupTelemetryGaugesViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupEditGaugePanelViewModel, SetupEditGaugePanelViewModel>(() => new SetupEditGaugePanelViewModel(), LifecycleScope.Transient, true);
            IoC.Register<TestFragmentViewModel, TestFragmentViewModel>(() => new TestFragmentViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardLaunchViewModel, DashboardLaunchViewModel>(() => new DashboardLaunchViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardTelemetryViewModel, DashboardTelemetryViewModel>(() => new DashboardTelemetryViewModel(), LifecycleScope.Singleton, true);
            IoC.Register<TelemetryGPSViewModel, TelemetryGPSViewModel>(() => new TelemetryGPSViewModel(), LifecycleScope.Transient, true);
            IoC.Register<TelemetryGaugePanelViewModel, TelemetryGaugePanelViewModel>(() => new TelemetryGaugePanelViewModel(), LifecycleScope.Transient, true);
            IoC.Register<TelemetryPriorityMonitorPageViewModel, TelemetryPriorityMonitorPageViewModel>(() => new TelemetryPriorityMonitorPageViewModel(), LifecycleScope.Transient, true);
            IoC.Register<TelemetrySmartBattViewModel, TelemetrySmartBattViewModel>(() => new TelemetrySmartBattViewModel(), LifecycleScope.Transient, true);
            IoC.Register<TelemetrySmartEscViewModel, TelemetrySmartEscViewModel>(() => new TelemetrySmartEscViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SplashScreenViewModel, SplashScreenViewModel>(() => new SplashScreenViewModel(), LifecycleScope.Transient, true);
            IoC.Register<MainViewModel, MainViewModel>(() => new MainViewModel(), LifecycleScope.Transient, true);
            IoC.Register<ModelSetupViewModel, ModelSetupViewModel>(() => new ModelSetupViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardHomeViewModel, DashboardHomeViewModel>(() => new DashboardHomeViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardMonitorViewModel, DashboardMonitorViewModel>(() => new DashboardMonitorViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardSetupViewModel, DashboardSetupViewModel>(() => new DashboardSetupViewModel(), LifecycleScope.Transient, true);
            IoC.Register<ModelManagementViewModel, ModelManagementViewModel>(() => new ModelManagementViewModel(), LifecycleScope.Transient, true);
            IoC.Register<ModelPropertiesViewModel, ModelPropertiesViewModel>(() => new ModelPropertiesViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SettingsViewModel, SettingsViewModel>(() => new SettingsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<OverlayPermissionsViewModel, OverlayPermissionsViewModel>(() => new OverlayPermissionsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<OverlayPageOneViewModel, OverlayPageOneViewModel>(() => new OverlayPageOneViewModel(), LifecycleScope.Transient, true);
            IoC.Register<OverlayPageTwoViewModel, OverlayPageTwoViewModel>(() => new OverlayPageTwoViewModel(), LifecycleScope.Transient, true);
            IoC.Register<OverlayPageThreeViewModel, OverlayPageThreeViewModel>(() => new OverlayPageThreeViewModel(), LifecycleScope.Transient, true);
            IoC.Register<DashboardViewModel, DashboardViewModel>(() => new DashboardViewModel(), LifecycleScope.Singleton, true);
            IoC.Register<SetupAlertsViewModel, SetupAlertsViewModel>(() => new SetupAlertsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupAudioEventsViewModel, SetupAudioEventsViewModel>(() => new SetupAudioEventsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupEditReportViewModel, SetupEditReportViewModel>(() => new SetupEditReportViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupEditWarningViewModel, SetupEditWarningViewModel>(() => new SetupEditWarningViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupAuxViewModel, SetupAuxViewModel>(() => new SetupAuxViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupAuxSetupViewModel, SetupAuxSetupViewModel>(() => new SetupAuxSetupViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupAvcViewModel, SetupAvcViewModel>(() => new SetupAvcViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupLightsViewModel, SetupLightsViewModel>(() => new SetupLightsViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupTimersViewModel, SetupTimersViewModel>(() => new SetupTimersViewModel(), LifecycleScope.Transient, true);
            IoC.Register<SetupTextGenViewModel, SetupTextGenViewModel>(() => new SetupTextGenViewModel(), LifecycleScope.Transient, true);
        }
    }
}
