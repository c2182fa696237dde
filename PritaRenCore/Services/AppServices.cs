using System;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Default names and labels in the device's language.
    /// </summary>
    public interface ILocalizedStringService
    {
        string DefaultUsername { get; }
        string DefaultDriveModeName { get; }
        string DefaultModelName { get; }
        string DefaultVirtualSwitchName { get; }
        string DefaultMixName { get; }
    }

    /// <summary>
    /// Warnings that core code raises for the UI to show.
    /// </summary>
    public enum EWarning
    {
        DuplicateModelMatch,
    }

    public interface IWarningManager
    {
        string GetWarningDescription(EWarning warning);
    }

    /// <summary>
    /// Watches the CP: links to it with the event and telemetry callbacks, then polls its inputs.
    /// </summary>
    public interface ICPBackgroundMonitor
    {
        /// <summary>
        /// Waits until the CP service is registered, links to it and returns it.
        /// </summary>
        ICPService Initialize();

        bool IsRunning { get; }

        void StartMonitoring();

        /// <summary>
        /// The forward-programming messages the receiver sends through the CP.
        /// </summary>
        IObservable<PritaRen.Core.FwdPgm.RawFwdPgmReturn> GetFwdPgmObservable();
    }

    /// <summary>
    /// Key-value storage of settings on the device.
    /// </summary>
    public interface IPersistenceService
    {
        /// <summary>
        /// Fills target from the value stored under key; false when there is none.
        /// </summary>
        bool PopulateInto(string key, object target);

        /// <summary>
        /// Stores source under key, at once when flushData is set, otherwise a little later.
        /// </summary>
        void SavePublicValues(string key, object source, bool flushData);
    }

    /// <summary>
    /// The transmitter's battery alarm, checked on a timer.
    /// </summary>
    public interface IBatteryAlarmManager
    {
        /// <summary>
        /// Checks the battery after the given seconds.
        /// </summary>
        void SetAlarm(long seconds);

        void CancelAlarm();
    }
}
