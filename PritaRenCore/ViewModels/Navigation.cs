namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// The main screen's content pages, as MainActivity.CreateFragment builds them. The other
    /// names the screens use are the same values as the page each one opens; a name that no page
    /// answers has its own value.
    /// </summary>
    public enum FragmentId
    {
        unknown,
        dashboard,
        setupModelSelect,
        setupModelProperties,
        setupAppProperties,
        setupAlerts,
        setupAudioEvents,
        setupEditReport,
        setupEditWarning,
        setupAux,
        setupAvc,
        setupBinding,
        setupDriveModes,
        setupMappings,
        setupMotorcycle,
        setupLights,
        setupMixes,
        setupEditMix,
        setupRoss,
        setupSteering,
        setupTelemetry,
        setupTelemetryGauges,
        setupEditGaugePanel,
        setupTextGen,
        setupThrottleBrake,
        setupTimers,
        setupUpdater,
        setupVirtualSwitches,
        setupLaunchControl,
        setupSteeringMixing,
        setupThrottleMixing,
        setupDriveFlags,
        setupRFActivity,
        EditVirtualSwitches,

        Dashboard = dashboard,
        ModelSetup = setupModelProperties,
        DashboardSetupSettings = setupAppProperties,
        DashboardSetupAlerts = setupAlerts,
        DashboardSetupAudioEvents = setupAudioEvents,
        EditReport = setupEditReport,
        EditWarning = setupEditWarning,
        DashboardSetupAux = setupDriveFlags,
        SetupAuxScreen = setupAux,
        DashboardSetupAvc = setupAvc,
        DashboardSetupBinding = setupBinding,
        ModelBind = setupBinding,
        DashboardSetupDriveModes = setupDriveModes,
        DashboardSetupMappings = setupMappings,
        DashboardSetupMotorcycle = setupMotorcycle,
        DashboardSetupLights = setupLights,
        DashboardSetupMixes = setupMixes,
        SetupMixDetails = setupEditMix,
        DashboardSetupRoss = setupRoss,
        DashboardSetupSteering = setupSteering,
        DashboardSetupTelemetry = setupTelemetry,
        TelemetryGauges = setupTelemetryGauges,
        TelemetryGaugeSetup = setupEditGaugePanel,
        DashboardSetupTextGen = setupTextGen,
        DashboardSetupThrottleBrake = setupThrottleBrake,
        DashboardSetupTimers = setupTimers,
        DashboardSetupUpdater = setupUpdater,
        DashboardSetupVirtualSwitches = setupVirtualSwitches,
        DashboardSetupLaunchControl = setupLaunchControl,
        SetupMappingsMixesSteering = setupSteeringMixing,
        SetupMappingsMixesThrottle = setupThrottleMixing,
        DebugFragment = setupRFActivity,
    }

    /// <summary>How the model setup screen is opened.</summary>
    public enum SetupMode
    {
        Full,
        General,
        OobeSetup,
        RestoreSettings,
    }

    /// <summary>The model kinds the model setup screen offers.</summary>
    public enum UiModelType
    {
        Standard,
        ProMotoMX,
        MotorcycleBasic,
        MotorcycleDSC,
        Motorcycle4WS,
        LMT_2p0,
        Guided,
    }
}

namespace PritaRen.Core.Models
{
    /// <summary>
    /// The dashboard's pages. The names the screens use for the same page are the same value:
    /// home is the dashboard page, the monitor the on-the-fly monitor, telemetry the gauge pages,
    /// and a return from model setup lands on the setup page.
    /// </summary>
    public enum DashboardPage
    {
        None,
        Dashboard,
        DashboardSetup,
        OtfLaunch,
        OtfMonitor,
        TelemetryCombined,
        TelemetryGauges,
        Overlay,
        GForceMeter,

        Undefined = None,
        Home = Dashboard,
        Custom = Dashboard,
        ModelSetup = DashboardSetup,
        Monitor = OtfMonitor,
        Telemetry = TelemetryGauges,
    }
}
