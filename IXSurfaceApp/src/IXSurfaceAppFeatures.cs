/*
 * Supplies the feature switches this app reports through IAppFeatures. Twelve auto-properties
 * start with fixed values, and five are left at their default. Every property has a public setter,
 * so any holder of the instance can change a value after construction.
 */
using Android.Content;
using PritaRen.Core;

namespace IXSurfaceApp
{
    public class IXSurfaceAppFeatures : IAppFeatures
    {
        public bool SmartDashboardCurvedGraphs { get; set; } = true;
        public bool TelemetryGaugePagesSupported { get; set; } = true;
        public bool GaugeLayoutSecondRowSupported { get; set; } = true;
        public bool UseSAFForImportExport { get; set; } = true;
        public bool QuickSleepSupported { get; set; } = true;
        public bool ConfigurablePowerButtonSupported { get; set; } = true;
        public bool LEDLightsSupported { get; set; } = true;
        public bool LaunchModeUsesSoftSwitches { get; set; } = true;
        public byte ProductCode { get; set; } = 0x30;
        public string AccountManagementURL { get; set; } = "https://accounts.example/MyAccount/";
        public bool ManualSupported { get; set; } = true;
        public bool SLTSupported { get; set; } = true;

        /// <summary>
        /// These five have no initializer, so each starts as false until something assigns it.
        /// </summary>
        public bool CpUpdateWorkaroundSupported { get; set; }
        public bool VirtualSwitchesSupported { get; set; }
        public bool ForwardProgrammingSupported { get; set; }
        public bool LMTSupported { get; set; }
        public bool DSMRPLUSSupported { get; set; }
    }
}
