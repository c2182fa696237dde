using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Extensions;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.RawPackets;

namespace PritaRen.UI.AudioEvents
{
    /// <summary>
    /// This class handles processing and routing of audio events from the core code.
    /// Warning events
    /// Telemetry report event hooking for generating spoken sensor values
    /// Trimmer value change for generating spoken trimmer values
    /// Real time sensor value changes for generation of sensor alarms
    /// </summary>
    public class AudioEventManager
    {
        /// <summary>
        /// Counts telemetry packets since the last warning sync; -1 until the first sync.
        /// </summary>
        private int race = -1;
        private MonitorStatus _monitor;
        private ModelManager _modelMgr;
        private SystemSettings _settings;
        private Model _currentModel;

        public event PropertyChangedEventHandler TelemetryWarningHandler;
        public bool WarningSync { get; set; }

        /// <summary>
        /// The managers must be resolved first, because _settings is read right after.
        /// </summary>
        public AudioEventManager()
        {
            GetManagersAndWireEvents();
            _currentModel = _settings.CurrentModel;

            //This may only want to get initialized in the main ui activity
            TelemetryWarningHandler += ProcessTelemetryWarning;
            //Kick off the main periodic telemetry packet check.    To start if needed.
            WarningSync = true;
        }

        private void GetManagersAndWireEvents()
        {
            _settings = IoC.Resolve<SystemSettings>();
            _monitor = IoC.Resolve<MonitorStatus>();
            _monitor.TrimmerClicked += HandleTrimmerClickedEvent;
            _modelMgr = IoC.Resolve<ModelManager>();
            _modelMgr.ModelActivated += HandleModelChanged;

            // Removes the handler before adding it, so a second instance never gets two
            // subscriptions on the shared collection.
            TelemetryPacketCollection.GetInstance().PropertyChanged -= HandleTelemetryPropertyChanged;
            TelemetryPacketCollection.GetInstance().PropertyChanged += HandleTelemetryPropertyChanged;
        }

        private void HandleModelChanged(object sender, EventArgs e)
        {
            _currentModel = _settings.CurrentModel;
        }

        private void HandleTrimmerClickedEvent(object sender, ClickEventArgs evt)
        {
            //Here we handle trimmer change events.   Send any reports that should be sent.
            // trimmers are only reported on for non-zero states (so we negate release events)
            if (evt.ClickType == ClickType.Click)
            {
                foreach (var _report in _currentModel.AudioEventSettings.SwitchReports)
                {
                    var NormalizedTrim = evt.Trimmer;
                    // EventId holds a Trimmer value; normalizing both sides lets reversed and
                    // normal directions match the same report.
                    var currentTrimFunction = (Trimmer)_report.EventId;
                    var NormalizedSwitchTrim = _monitor.NormalizeTrimmer(NormalizedTrim);
                    var NormalizedCurrentTrim = _monitor.NormalizeTrimmer(currentTrimFunction);

                    if (_report.Enable)
                    {
                        //Normalize our trims so that reverse and normal get same report entry
                        if (NormalizedSwitchTrim == NormalizedCurrentTrim)
                        {
                            if (NormalizedTrim.IsTrimmer())
                            {
                                // The unnormalized direction chooses the entry: the exact trimmer
                                // uses entry 0 and its reverse uses entry 1.
                                if (NormalizedTrim == currentTrimFunction)
                                {
                                    if (_report.Entries.Count >= 1)
                                    {
                                        ProcessReportEntry(_report.Entries[0]);
                                    }
                                }
                                else
                                {
                                    if (_report.Entries.Count >= 2)
                                    {
                                        ProcessReportEntry(_report.Entries[1]);
                                    }
                                }
                            }
                            //Normal Buttons only have one DOWN state (and an UP state), so just send the first entry
                            else if (NormalizedTrim.IsButton())
                            {
                                if (_report.Entries.Count >= 1)
                                {
                                    ProcessReportEntry(_report.Entries[0]);
                                }
                            }
                        }
                    }
                }
            }

            // Drive-mode changes are spoken whenever enabled, whether the event is a press or a
            // release.
            if (TrimmerHelper.IsDriveMode(evt.Trimmer) && _currentModel.SpokenDriveModeEnabled)
            {
                var content = new IContent()
                {
                    type = AlertNotificationType.Voice,
                    data = _currentModel.CurrentDriveMode.Name
                };
                ProcessReportEntry(content);
            }
        }

        /// <summary>
        /// Errors are only logged, so one failing alert never breaks event handling.
        /// </summary>
        private void ProcessReportEntry(IContent content)
        {
            //Kick off as a separate task so as not to tie up current thread(s).
            Task.Run(() =>
            {
                try
                {
                    AudioEventProcessor.QueueInAudioEvent(content);
                }
                catch (Exception ex)
                {
                    SollazaLogger.WriteLine(ex.Message);
                }
            });
        }

        /// <summary>
        /// This is the heart of sensor processing methods, primarily alarms, and is hooked
        /// right to the telmetry stream... no threading is going on in this signaling mechanism
        /// </summary>
        private void HandleTelemetryPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            //hack to timeout if signal lost
            try
            {
                // If a warning pass has not completed within 20 packets, syncing is forced back on
                // so warnings can't stay stuck.
                if (!WarningSync && race >= 20)
                {
                    WarningSync = true;
                }
                //Increment counter after initial packet received
                if (race != -1)
                {
                    race++;
                }
                // Only one warning pass runs at a time; SyncWarnings sets the flag again when the
                // task ends.
                if (WarningSync)
                {
                    race = 0;
                    if (TelemetryWarningHandler != null)
                    {
                        var rawPacket = sender as RawTelemetryPacket;
                        Task.Run(() => //Notify an outside entity that the packet has a warning, and we want to sync with the packet.
                        {
                            TelemetryWarningHandler(rawPacket.ToTelemetryPacket(), new PropertyChangedEventArgs(null));
                        })
                        .ContinueWith(SyncWarnings);
                    }
                }
                // Cleared after every packet, so later packets are skipped until the pass finishes
                // or the 20-packet timeout passes.
                WarningSync = false;
            }
            catch (Exception ex)
            {
            }
        }

        public static void ProcessTelemetryWarning(Object sender, PropertyChangedEventArgs e)
        {
            TelemetryWarningProcessor.ParseWarning((TelemetryPacket)sender);
        }

        public void DeInitializeEvents()
        {
        }

        public void InitializeEvents()
        {
        }

        /// <summary>
        /// Runs when the warning task ends, whether it succeeds or fails.
        /// </summary>
        private void SyncWarnings(IAsyncResult Ar)
        {
            WarningSync = true;
        }
    }
}
