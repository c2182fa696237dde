namespace PritaRen.Core
{
    /// <summary>
    /// Feature switches of one transmitter model, read through Globals.Features.
    /// </summary>
    public interface IAppFeatures
    {
        /// <summary>
        /// Every switch has a setter, so what Globals.Features gives can change at run time. Read a
        /// switch where it is used rather than copying it once.
        /// </summary>
        bool SmartDashboardCurvedGraphs { get; set; }
        bool TelemetryGaugePagesSupported { get; set; }
        bool GaugeLayoutSecondRowSupported { get; set; }
        bool UseSAFForImportExport { get; set; }
        bool QuickSleepSupported { get; set; }
        bool ConfigurablePowerButtonSupported { get; set; }
        bool LEDLightsSupported { get; set; }
        bool LaunchModeUsesSoftSwitches { get; set; }
        byte ProductCode { get; set; }
        string AccountManagementURL { get; set; }
        bool ManualSupported { get; set; }
        bool SLTSupported { get; set; }
        bool CpUpdateWorkaroundSupported { get; set; }
        bool VirtualSwitchesSupported { get; set; }
        bool ForwardProgrammingSupported { get; set; }
        bool LMTSupported { get; set; }
        bool DSMRPLUSSupported { get; set; }
    }
}
