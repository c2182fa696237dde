using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Follows the CP's drive mode: on a drive mode change the current model's drive mode is set
    /// to the CP's, the monitor is asked to read the drive mode position and the trims again, and
    /// DriveModeActivated is raised. DriveModeUiUpdate is raised then too, and when settings are
    /// stored, as a drive mode's name or colour may have been edited.
    /// </summary>
    public class DriveModeManager : IListener<SettingsPersistedMessage>
    {
        private readonly SystemSettings _settings;
        private readonly MonitorStatus _monitor;

        public DriveModeManager()
        {
            _settings = Globals.IoC.Resolve<SystemSettings>();
            _monitor = Globals.IoC.Resolve<MonitorStatus>();
            Globals.IoC.Resolve<IMessageService>()?.AddListener(this);
        }

        public event EventHandler DriveModeActivated;

        /// <summary>The drive mode shown must change.</summary>
        public event EventHandler DriveModeUiUpdate;

        public void MessageReceived(SettingsPersistedMessage message)
        {
            DriveModeUiUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The current model's drive mode.
        /// </summary>
        public EDriveMode CurrentDriveMode => (EDriveMode)(_settings.CurrentModel?.CurrentDriveModeIndex ?? 0);

        /// <summary>
        /// The CP reported a drive mode change: reads the drive mode it is in now.
        /// </summary>
        public void HandleDriveModeEvent()
        {
            var cp = Globals.IoC.Resolve<ICPService>();
            if (cp != null)
            {
                ActivateDriveMode(cp.GetAndUpdateDriveMode());
            }
        }

        private void ActivateDriveMode(EDriveMode driveMode)
        {
            var model = _settings.CurrentModel;
            if (model != null)
            {
                model.CurrentDriveModeIndex = (int)driveMode;
            }
            _monitor.DMUpdateNeeded = true;
            _monitor.TrimValuesUpdateNeeded = true;
            DriveModeActivated?.Invoke(this, EventArgs.Empty);
            DriveModeUiUpdate?.Invoke(this, EventArgs.Empty);
        }
    }
}
