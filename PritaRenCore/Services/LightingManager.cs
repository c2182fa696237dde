using System;
using System.Threading;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// The transmitter's lights, switched through the CP. Does nothing while no CP service is
    /// registered. The flashlight and the lightbar can each be set to switch off after a time;
    /// when that time is up the light is switched off and FlashlightTimerElapsed or
    /// LightbarTimerElapsed is raised (on a worker thread).
    /// </summary>
    public class LightingManager
    {
        private readonly object _lock = new object();
        private Timer _flashlightTimer;
        private Timer _lightbarTimer;
        private LightingTimeout _flashlightTimeout = LightingTimeout.Never;
        private LightingTimeout _lightbarTimeout = LightingTimeout.Never;

        public event EventHandler FlashlightTimerElapsed;

        public event EventHandler LightbarTimerElapsed;

        /// <summary>
        /// Switches the flashlight; a running switch-off timer is cancelled.
        /// </summary>
        public void SetFlashlightState(bool enabled)
        {
            CancelFlashlightTimer();
            Globals.IoC.Resolve<ICPService>()?.SetFlashlightState(enabled);
        }

        public bool GetFlashlightState()
        {
            return Globals.IoC.Resolve<ICPService>()?.GetFlashlightState() ?? false;
        }

        /// <summary>
        /// The switch-off time of the flashlight's running timer; Never when none runs.
        /// </summary>
        public LightingTimeout GetCurrentFlashlightTimer()
        {
            lock (_lock)
            {
                return _flashlightTimeout;
            }
        }

        public LightingTimeout GetCurrentLightbarTimer()
        {
            lock (_lock)
            {
                return _lightbarTimeout;
            }
        }

        /// <summary>
        /// Switches the flashlight off after that time, in place of any timer running; Never
        /// only cancels.
        /// </summary>
        public void StartFlashlightTimer(LightingTimeout timeout)
        {
            lock (_lock)
            {
                _flashlightTimer?.Dispose();
                _flashlightTimer = timeout == LightingTimeout.Never ? null : new Timer(HandleFlashlightTimer, null, Duration(timeout), Timeout.InfiniteTimeSpan);
                _flashlightTimeout = timeout;
            }
        }

        /// <summary>
        /// Switches the current model's lightbar off after that time, in place of any timer
        /// running; Never only cancels.
        /// </summary>
        public void StartLightbarTimer(LightingTimeout timeout)
        {
            lock (_lock)
            {
                _lightbarTimer?.Dispose();
                _lightbarTimer = timeout == LightingTimeout.Never ? null : new Timer(HandleLightbarTimer, null, Duration(timeout), Timeout.InfiniteTimeSpan);
                _lightbarTimeout = timeout;
            }
        }

        public void CancelLightbarTimer()
        {
            StartLightbarTimer(LightingTimeout.Never);
        }

        private void CancelFlashlightTimer()
        {
            StartFlashlightTimer(LightingTimeout.Never);
        }

        private void HandleFlashlightTimer(object state)
        {
            SetFlashlightState(false);
            FlashlightTimerElapsed?.Invoke(this, EventArgs.Empty);
        }

        private void HandleLightbarTimer(object state)
        {
            CancelLightbarTimer();
            var settings = Globals.IoC.Resolve<SystemSettings>();
            var model = settings?.CurrentModel;
            if (model != null)
            {
                model.LightbarSettings.Enabled = false;
                settings.SaveChanges(true);
            }
            LightbarTimerElapsed?.Invoke(this, EventArgs.Empty);
        }

        private static TimeSpan Duration(LightingTimeout timeout)
        {
            switch (timeout)
            {
                case LightingTimeout.OneMinute:
                    return TimeSpan.FromMinutes(1);
                case LightingTimeout.FiveMinutes:
                    return TimeSpan.FromMinutes(5);
                case LightingTimeout.TenMinutes:
                    return TimeSpan.FromMinutes(10);
                case LightingTimeout.FifteenMinutes:
                    return TimeSpan.FromMinutes(15);
                case LightingTimeout.ThirtyMinutes:
                    return TimeSpan.FromMinutes(30);
                default:
                    return TimeSpan.FromMinutes(60);
            }
        }
    }
}
