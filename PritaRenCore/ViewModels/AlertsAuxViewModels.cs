using System.Linq;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of the alerts screen: the current model's idle-up and timer alerts.
    /// </summary>
    public class SetupAlertsViewModel : PritaRenViewModel
    {
        private ModelAlertSettings _alertSettings;

        /// <summary>
        /// The alerts of the current model; the same object for the life of the screen.
        /// </summary>
        public ModelAlertSettings AlertSettings => _alertSettings ??= new ModelAlertSettings(CurrentModel);

        /// <summary>
        /// The alerts were edited in place: has the settings stored.
        /// </summary>
        public void ApplyAlertSettings()
        {
            Settings.SaveChanges(true);
        }
    }

    /// <summary>
    /// View model of the audio events screen: the current model's switch reports and telemetry
    /// warnings, the transmitter battery alarm, and the report or warning opened for editing.
    /// </summary>
    public class SetupAudioEventsViewModel : PritaRenViewModel
    {
        private static int _currentTabIndex;

        public AudioEventSettings AudioEventSettings => CurrentModel.AudioEventSettings;

        /// <summary>
        /// The tab shown (0 reports, 1 warnings); kept while the app runs.
        /// </summary>
        public int CurrentTabIndex
        {
            get => _currentTabIndex;
            set => _currentTabIndex = value;
        }

        /// <summary>
        /// A new report can be added unless one is still waiting for its control.
        /// </summary>
        public bool CanCreateReport => !AudioEventSettings.SwitchReports.Any(r => r.EventId == (int)Trimmer.None);

        /// <summary>
        /// A new warning can be added unless one is still waiting for its reading.
        /// </summary>
        public bool CanCreateWarning => !AudioEventSettings.TelemetryWarnings.Any(w => w.EventId == (int)TeleAttributes.INVALID);

        /// <summary>
        /// The report the edit report screen edits.
        /// </summary>
        public SwitchReport EditingReport
        {
            get => SetupEditReportViewModel.EditingReport;
            set => SetupEditReportViewModel.EditingReport = value;
        }

        /// <summary>
        /// The warning the edit warning screen edits.
        /// </summary>
        public TelemetryWarning EditingWarning
        {
            get => SetupEditWarningViewModel.EditingWarning;
            set => SetupEditWarningViewModel.EditingWarning = value;
        }

        /// <summary>
        /// Adds a report with no control yet to the current model, with its two messages (a
        /// trimmer's two directions) for the edit screen to offer.
        /// </summary>
        public SwitchReport AddReport()
        {
            var report = new SwitchReport { EventId = (int)Trimmer.None, Entries = { new IContent(), new IContent() } };
            AudioEventSettings.SwitchReports.Add(report);
            return report;
        }

        /// <summary>
        /// Adds a warning with no reading yet to the current model.
        /// </summary>
        public TelemetryWarning AddWarning()
        {
            var warning = new TelemetryWarning { EventId = (int)TeleAttributes.INVALID };
            AudioEventSettings.TelemetryWarnings.Add(warning);
            return warning;
        }
    }

    /// <summary>
    /// View model of the edit report screen: the report the audio events screen opened.
    /// </summary>
    public class SetupEditReportViewModel : PritaRenViewModel
    {
        
        /// <summary>
        /// The report being edited, as the audio events screen hands it on.
        /// </summary>
        public static SwitchReport EditingReport { get; set; }

        public SwitchReport Report => EditingReport;

        /// <summary>
        /// Removes the report from the current model.
        /// </summary>
        public void DeleteReport()
        {
            CurrentModel.AudioEventSettings.SwitchReports.Remove(Report);
        }
    }

    /// <summary>
    /// View model of the edit warning screen: the warning the audio events screen opened.
    /// </summary>
    public class SetupEditWarningViewModel : PritaRenViewModel
    {
        
        /// <summary>
        /// The warning being edited, as the audio events screen hands it on.
        /// </summary>
        public static TelemetryWarning EditingWarning { get; set; }

        public TelemetryWarning Warning => EditingWarning;

        /// <summary>
        /// Removes the warning from the current model.
        /// </summary>
        public void DeleteWarning()
        {
            CurrentModel.AudioEventSettings.TelemetryWarnings.Remove(Warning);
        }
    }

    /// <summary>
    /// View model of the aux channel list: the current model, whose channels it lists.
    /// </summary>
    public class SetupAuxSetupViewModel : PritaRenViewModel
    {
        
    }

    /// <summary>
    /// View model of the stability control screen: the current model, and the stability control
    /// settings of its current drive mode.
    /// </summary>
    public class SetupAvcViewModel : PritaRenViewModel
    {
        

        public AvcSettings Values => CurrentModel.CurrentDriveMode.AvcSettings;
    }

    /// <summary>
    /// View model of the lights screen: the current model, which keeps the lightbar's settings.
    /// </summary>
    public class SetupLightsViewModel : PritaRenViewModel
    {
        
    }

    /// <summary>
    /// View model of the timers screen: the current model's run timers.
    /// </summary>
    public class SetupTimersViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the text generator screen: the monitor, which keeps the lines received.
    /// </summary>
    public class SetupTextGenViewModel : PritaRenViewModel
    {
    }
}
