using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of the account login screen: the transmitter's settings, whose serial number is
    /// registered to the account and which remember that it is.
    /// </summary>
    public class LoginViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the forward-programming screen: the model in use, whose channels and aux
    /// inputs the receiver's menu names.
    /// </summary>
    public class FwdPgmEditActivityViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the account creation screen, which keeps no state of its own.
    /// </summary>
    public class RegistrationViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the CP firmware update screen, which keeps no state of its own.
    /// </summary>
    public class UpdaterViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the gauge configuration screen: the telemetry panel being edited, as the
    /// gauge panel screens hand it on.
    /// </summary>
    public class GaugeConfigurationViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The panel that the gauge panel screens are editing.
        /// </summary>
        public static TelemetryPanel<SensorGaugeModel> EditingPanel { get; set; }

        public TelemetryPanel<SensorGaugeModel> Panel => EditingPanel;
    }
}
