using System;
using System.Collections.Generic;
using System.Linq;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// What a control of the transmitter is assigned to, in the order the TrimmerUses array names
    /// the uses.
    /// </summary>
    public enum TrimmerUse
    {
        Timer1,
        Timer2,
        Timer3,
        TelemetryLogging,
        AuxInput,
        WarningClear,
        MixActivation,
        MixSource,
        SteeringRate,
        SteeringOverride,
        SteeringExpo,
        SteeringSpeed,
        SteeringTrim,
        ThrottleRate,
        BrakeRate,
        ThrottleExpo,
        ThrottleSpeed,
        ThrottleTrim,
        IdleUp,
        TractionControl,
        Awd,
        AvcSteeringGain,
        AvcThrottleGain,
        AvcPriority,
        AuxSpeed,
        LaunchStart,
        LaunchBoost,
        LaunchCurveSelect,
        IdleUpAlert,
        DriveMode,
        Ross,
    }

    /// <summary>
    /// Which function of the current model each control of the transmitter is assigned to, found
    /// across the model's settings (those of a drive mode in the current drive mode), and the
    /// releasing of a control from a function. A control is taken whichever direction it is
    /// assigned in.
    /// </summary>
    public class TrimmerManager
    {
        /// <summary>
        /// Resolved once. CurrentModel is read each time Assignments runs, so a change of model is
        /// picked up.
        /// </summary>
        private readonly SystemSettings _settings = Globals.IoC.Resolve<SystemSettings>();

        public TrimmerUse? GetTrimmerAssignment(Trimmer trimmer)
        {
            return GetTrimmerAssignment(trimmer, out _);
        }

        /// <summary>
        /// The first function the control is assigned to, and whether it is assigned in its
        /// reversed direction; null when the control is free.
        /// </summary>
        public TrimmerUse? GetTrimmerAssignment(Trimmer trimmer, out bool isReversed)
        {
            // The first match in Assignments order wins. A control held by both Timer1 and a mix
            // reports Timer1. No match gives the default tuple, whose Get is null.
            var assignment = Assignments().FirstOrDefault(a => SameControl(a.Get(), trimmer));
            // The direction comes from the assigned value, not from the argument. An odd value,
            // e.g. 5, is the reversed direction.
            isReversed = assignment.Get != null && (int)assignment.Get() % 2 == 1;
            return assignment.Get == null ? null : assignment.Use;
        }

        /// <summary>
        /// Releases the control from that function: each setting of the function that holds it is
        /// set to no control.
        /// </summary>
        public void UnassignTrimmer(Trimmer trimmer, TrimmerUse use)
        {
            // Every setting of the use that holds the control is released. For AuxInput that
            // covers the aux features of all drive modes. Setters change fields only, not the
            // collections being enumerated.
            foreach (var assignment in Assignments().Where(a => a.Use == use && SameControl(a.Get(), trimmer)))
            {
                assignment.Set(Trimmer.None);
            }
        }

        /// <summary>
        /// Values 2k and 2k+1 are the two directions of one control, e.g. 4 and 5 both give 2. An
        /// unassigned setting never matches.
        /// </summary>
        private static bool SameControl(Trimmer assigned, Trimmer trimmer)
        {
            return assigned != Trimmer.None && (int)assigned / 2 == (int)trimmer / 2;
        }

        private IEnumerable<(TrimmerUse Use, Func<Trimmer> Get, Action<Trimmer> Set)> Assignments()
        {
            // Read once per enumeration, so all settings come from the same model.
            var model = _settings.CurrentModel;
            yield return (TrimmerUse.Timer1, () => model.Timer1Settings.OtfButton, t => model.Timer1Settings.OtfButton = t);
            yield return (TrimmerUse.Timer2, () => model.Timer2Settings.OtfButton, t => model.Timer2Settings.OtfButton = t);
            yield return (TrimmerUse.Timer3, () => model.Timer3Settings.OtfButton, t => model.Timer3Settings.OtfButton = t);
            yield return (TrimmerUse.TelemetryLogging, () => model.TelemFileSettings.TriggerOtfButton, t => model.TelemFileSettings.TriggerOtfButton = t);
            // Aux inputs are searched in every drive mode. Aux speeds below are searched only in
            // the current one.
            foreach (var aux in model.DriveModes.SelectMany(d => d.AuxFeatures))
            {
                // Each pass of foreach has its own aux, so each pair of lambdas stays with its own
                // feature.
                yield return (TrimmerUse.AuxInput, () => aux.InputOtfButton, t => aux.InputOtfButton = t);
            }
            yield return (TrimmerUse.WarningClear, () => model.WarningClearButton, t => model.WarningClearButton = t);
            foreach (var mix in model.Mixes)
            {
                yield return (TrimmerUse.MixActivation, () => mix.ActivationOtfButton, t => mix.ActivationOtfButton = t);
                yield return (TrimmerUse.MixSource, () => mix.InputOtfButton, t => mix.InputOtfButton = t);
            }
            // Steering, throttle and AVC come from the drive mode that is current when the
            // enumeration gets here.
            var steering = model.CurrentDriveMode.Steering;
            yield return (TrimmerUse.SteeringRate, () => steering.RateOtfButton, t => steering.RateOtfButton = t);
            yield return (TrimmerUse.SteeringOverride, () => steering.OverrideOtfButton, t => steering.OverrideOtfButton = t);
            yield return (TrimmerUse.SteeringExpo, () => steering.ExpoOtfButton, t => steering.ExpoOtfButton = t);
            yield return (TrimmerUse.SteeringSpeed, () => steering.SpeedOtfButton, t => steering.SpeedOtfButton = t);
            yield return (TrimmerUse.SteeringTrim, () => steering.TrimOtfButton, t => steering.TrimOtfButton = t);
            var throttle = model.CurrentDriveMode.ThrottleBrake;
            yield return (TrimmerUse.ThrottleRate, () => throttle.ThrottleRateOtfButton, t => throttle.ThrottleRateOtfButton = t);
            yield return (TrimmerUse.BrakeRate, () => throttle.BrakeRateOtfButton, t => throttle.BrakeRateOtfButton = t);
            yield return (TrimmerUse.ThrottleExpo, () => throttle.ExpoOtfButton, t => throttle.ExpoOtfButton = t);
            yield return (TrimmerUse.ThrottleSpeed, () => throttle.SpeedOtfButton, t => throttle.SpeedOtfButton = t);
            yield return (TrimmerUse.ThrottleTrim, () => throttle.TrimOtfButton, t => throttle.TrimOtfButton = t);
            yield return (TrimmerUse.IdleUp, () => throttle.IdleUpOtfButton, t => throttle.IdleUpOtfButton = t);
            yield return (TrimmerUse.TractionControl, () => throttle.TCOtfButton, t => throttle.TCOtfButton = t);
            yield return (TrimmerUse.Awd, () => throttle.AwdOtfButton, t => throttle.AwdOtfButton = t);
            var avc = model.CurrentDriveMode.AvcSettings;
            yield return (TrimmerUse.AvcSteeringGain, () => avc.SteeringOtfButton, t => avc.SteeringOtfButton = t);
            yield return (TrimmerUse.AvcThrottleGain, () => avc.ThrottleOtfButton, t => avc.ThrottleOtfButton = t);
            yield return (TrimmerUse.AvcPriority, () => avc.PriorityOtfButton, t => avc.PriorityOtfButton = t);
            foreach (var aux in model.CurrentDriveMode.AuxFeatures)
            {
                yield return (TrimmerUse.AuxSpeed, () => aux.SpeedOtfButton, t => aux.SpeedOtfButton = t);
            }
            var launch = model.LaunchSettings;
            yield return (TrimmerUse.LaunchStart, () => launch.StartOtfButton, t => launch.StartOtfButton = t);
            yield return (TrimmerUse.LaunchBoost, () => launch.BoostOtfButton, t => launch.BoostOtfButton = t);
            yield return (TrimmerUse.LaunchCurveSelect, () => launch.CurveSelectOtfButton, t => launch.CurveSelectOtfButton = t);
            yield return (TrimmerUse.IdleUpAlert, () => model.IdleUpAlertSettings.OtfButton, t => model.IdleUpAlertSettings.OtfButton = t);
            yield return (TrimmerUse.DriveMode, () => model.DriveModeOtfButton, t => model.DriveModeOtfButton = t);
            yield return (TrimmerUse.Ross, () => model.RossOtfButton, t => model.RossOtfButton = t);
        }
    }
}
