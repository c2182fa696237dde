using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Runs the current model's timers: the three run timers as the model sets them (each started
    /// and paused by its control), the total drive time, and the drive time on the current model.
    /// The drive times go on from the values last written through to the settings and the model.
    /// A run timer that reaches its duration gives the timer alert. A run timer whose count or
    /// duration the stored settings change is set up again.
    /// </summary>
    public class TimerManager : IListener<SettingsPersistedMessage>
    {
        public const int TIMER1_ID = 1;
        public const int TIMER2_ID = 2;
        public const int TIMER3_ID = 3;
        public const int TOTAL_ID = 4;
        public const int MODEL_ID = 5;

        private readonly TimerService _timers;
        private readonly SystemSettings _settings;
        private readonly AlertManager _alerts;
        private Model _timedModel;

        public TimerManager()
        {
            _timers = Globals.IoC.Resolve<TimerService>();
            _settings = Globals.IoC.Resolve<SystemSettings>();
            _alerts = Globals.IoC.Resolve<AlertManager>();

            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                _timers.GetTimer(id).Completed += HandleTimerCompleted;
            }
            ApplyModel();
            _timers.SetElapsed(TOTAL_ID, _settings.TotalDriveTime);
            _timers.StartTimer(TOTAL_ID, false);

            Globals.IoC.Resolve<MonitorStatus>().TrimmerClicked += HandleTrimmerClicked;
            Globals.IoC.Resolve<ModelManager>().ModelActivated += (s, e) => ApplyModel();
            Globals.IoC.Resolve<IMessageService>()?.AddListener(this);
        }

        public void MessageReceived(SettingsPersistedMessage message)
        {
            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                var settings = SettingsOf(id);
                var timer = _timers.GetTimer(id);
                if (settings != null && (timer.Type != settings.Type || timer.Duration != settings.Duration))
                {
                    _timers.PauseTimer(id, false);
                    _timers.ConfigureTimer(id, settings.Type, settings.Duration);
                }
            }
        }

        private TimerSettings SettingsOf(int id)
        {
            var model = _settings.CurrentModel;
            switch (id)
            {
                case TIMER1_ID:
                    return model?.Timer1Settings;
                case TIMER2_ID:
                    return model?.Timer2Settings;
                default:
                    return model?.Timer3Settings;
            }
        }

        /// <summary>
        /// Sets the run timers up from the current model and restarts the model time.
        /// </summary>
        private void ApplyModel()
        {
            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                var settings = SettingsOf(id);
                if (settings != null)
                {
                    _timers.PauseTimer(id, false);
                    _timers.ConfigureTimer(id, settings.Type, settings.Duration);
                }
            }
            if (_timedModel != null)
            {
                _timedModel.ModelDriveTime = _timers.GetTimer(MODEL_ID).Value;
            }
            _timedModel = _settings.CurrentModel;
            _timers.SetElapsed(MODEL_ID, _timedModel?.ModelDriveTime ?? TimeSpan.Zero);
            _timers.StartTimer(MODEL_ID, false);
        }

        /// <summary>
        /// A click on a run timer's control starts the timer, or pauses it when it runs.
        /// </summary>
        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
            if (e.ClickType != ClickType.Click || e.Trimmer == Trimmer.None)
            {
                return;
            }
            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                if (SettingsOf(id)?.OtfButton == e.Trimmer)
                {
                    if (_timers.GetTimer(id).IsRunning)
                    {
                        _timers.PauseTimer(id, true);
                    }
                    else
                    {
                        _timers.StartTimer(id, true);
                    }
                }
            }
        }

        private void HandleTimerCompleted(object sender, EventArgs e)
        {
            _alerts?.TimerCompleted((ITimer)sender);
        }

        /// <summary>
        /// Starts the total time since start from zero again.
        /// </summary>
        public void ResetTotalDriveTime()
        {
            _timers.ResetTimer(TOTAL_ID);
            _settings.TotalDriveTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Starts the time on the current model from zero again.
        /// </summary>
        public void ResetModelDriveTime()
        {
            _timers.ResetTimer(MODEL_ID);
            if (_timedModel != null)
            {
                _timedModel.ModelDriveTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Writes the drive times so far to the settings and the model, to be stored with them.
        /// </summary>
        public void WriteThrough()
        {
            _settings.TotalDriveTime = _timers.GetTimer(TOTAL_ID).Value;
            if (_timedModel != null)
            {
                _timedModel.ModelDriveTime = _timers.GetTimer(MODEL_ID).Value;
            }
        }
    }
}
