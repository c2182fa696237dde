using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using PritaRen.Core.Extensions;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Keeps the CP in step with the current model. A model is pushed whole (at the start, and
    /// when another model is activated) through the CP's model dump and the setters of every
    /// group of its values. From Start on, a group whose setter calls would differ from those last
    /// sent is sent again: checked when a value of the model reports a change, when the settings
    /// are persisted (SettingsPersistedMessage, for the values that report nothing) and when the
    /// drive mode changes (the CP holds one control or value of the drive mode in use).
    /// </summary>
    public class SettingsToCPObserver : IListener<SettingsPersistedMessage>
    {
        /// <summary>The CP's servo outputs.</summary>
        private const int ServoCount = 16;

        private readonly ICPService _cpService;
        private readonly SystemSettings _settings;
        private readonly ModelManager _modelManager;
        private readonly List<(string Name, Action<ICPService, Model> Push)> _groups;
        private readonly Dictionary<string, string> _sent = new Dictionary<string, string>();
        private readonly object _lock = new object();
        private Model _watchedModel;

        public SettingsToCPObserver(ICPService cpService, SystemSettings settings, ModelManager modelManager)
        {
            _cpService = cpService;
            _settings = settings;
            _modelManager = modelManager;
            _groups = Groups();
        }

        /// <summary>
        /// Sends every value of the model that the CP holds, between the start and the push of a
        /// model dump. A CP that refuses throws SettingsToCPObserverException.
        /// </summary>
        public void PushModel(Model model)
        {
            lock (_lock)
            {
                try
                {
                    _cpService.InitializeModelDump();
                    foreach (var group in _groups)
                    {
                        group.Push(_cpService, model);
                        _sent[group.Name] = Record(group.Push, model);
                    }
                    _cpService.PushModelDump();
                }
                catch (Exception e) when (!(e is SettingsToCPObserverException))
                {
                    throw new SettingsToCPObserverException($"Model push failed: {e.Message}");
                }
            }
        }

        /// <summary>
        /// From here on, an activated model is pushed whole, and a change of the current model is
        /// sent through the setters of its group.
        /// </summary>
        public void Start()
        {
            _modelManager.ModelActivated += HandleModelActivated;
            Globals.IoC.Resolve<IMessageService>()?.AddListener(this);
            var driveModeManager = Globals.IoC.Resolve<DriveModeManager>();
            if (driveModeManager != null)
            {
                driveModeManager.DriveModeActivated += (sender, args) => SendChangedGroups();
            }
            Watch(_settings.CurrentModel);
        }

        public void MessageReceived(SettingsPersistedMessage message)
        {
            SendChangedGroups();
        }

        private void HandleModelActivated(object sender, EventArgs e)
        {
            var model = _settings.CurrentModel;
            Watch(model);
            try
            {
                PushModel(model);
            }
            catch (SettingsToCPObserverException ex)
            {
                SollazaLogger.WriteLine($"Settings observer: {ex.Message}");
            }
        }

        private void Watch(Model model)
        {
            if (_watchedModel != null)
            {
                _watchedModel.PropertyChanged -= HandleModelPropertyChanged;
            }
            _watchedModel = model;
            if (model != null)
            {
                model.PropertyChanged += HandleModelPropertyChanged;
            }
        }

        private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SendChangedGroups();
        }

        /// <summary>
        /// Sends each group of the current model whose calls differ from those last sent.
        /// </summary>
        private void SendChangedGroups()
        {
            lock (_lock)
            {
                try
                {
                    var model = _settings.CurrentModel;
                    if (model == null)
                    {
                        return;
                    }
                    foreach (var group in _groups)
                    {
                        var calls = Record(group.Push, model);
                        if (_sent.TryGetValue(group.Name, out var sent) && sent == calls)
                        {
                            continue;
                        }
                        group.Push(_cpService, model);
                        _sent[group.Name] = calls;
                    }
                }
                catch (Exception e)
                {
                    SollazaLogger.WriteLine($"Settings observer: {e.Message}");
                }
            }
        }

        /// <summary>
        /// The calls, with their arguments, that the group makes for the model.
        /// </summary>
        private static string Record(Action<ICPService, Model> push, Model model)
        {
            var recorder = DispatchProxy.Create<ICPService, CallRecorder>();
            push(recorder, model);
            return ((CallRecorder)(object)recorder).Calls.ToString();
        }

        /// <summary>
        /// Stands in for the CP while a group is recorded: writes down each call and its arguments.
        /// </summary>
        private class CallRecorder : DispatchProxy
        {
            public StringBuilder Calls { get; } = new StringBuilder();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Append(targetMethod.Name).AppendLine(JsonConvert.SerializeObject(args));
                return null;
            }
        }

        /// <summary>
        /// The groups of values the CP holds, in the order a model is pushed, each with the
        /// setters that send it.
        /// </summary>
        private static List<(string Name, Action<ICPService, Model> Push)> Groups()
        {
            var groups = new List<(string Name, Action<ICPService, Model> Push)>
            {
                ("ModelMatch", (cp, m) => cp.SetModelMatchId(m.ModelMatch)),
                ("VehicleType", (cp, m) => cp.SetModelType(m.VehicleType)),
                ("Binding", (cp, m) =>
                {
                    cp.SetBindingType(m.BindingType);
                    cp.SetFrameRate(m.FrameRate);
                }),
                ("DriveModes", (cp, m) =>
                {
                    cp.SetDriveModeSwitch(m.DriveModeOtfButton, m.DriveModes.Count);
                    cp.SetDriveModeTable(m.DriveModes.OrderBy(d => d.SortOrder).Select(d => (EDriveMode)m.DriveModes.IndexOf(d)).ToArray());
                }),
            };
            groups.AddRange(Enumerable.Range(0, ServoCount).Select(servo =>
                ($"Servo{servo}", (Action<ICPService, Model>)((cp, m) => PushChannel(cp, m, servo)))));

            groups.Add(("Steering.Rate", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetSteeringRate(driveMode, settings.Steering.Rate);
                }
                cp.SetSteeringRateOtfButton(m.CurrentDriveMode.Steering.RateOtfButton);
            }));
            groups.Add(("Steering.Override", (cp, m) =>
            {
                cp.SetSteeringOverrideRate(m.CurrentDriveMode.Steering.OverrideRate);
                cp.SetSteeringOverrideOtfButton(m.CurrentDriveMode.Steering.OverrideOtfButton);
            }));
            groups.AddRange(ServoCurveGroups("Steering", 1, d => d.Steering));
            groups.Add(("Steering.DualServo", (cp, m) =>
            {
                if (m.GasDualServoSteering && m.GasDualSteeringServoAuxChannel >= 1)
                {
                    cp.EnableDualSteering(m.GasDualSteeringServoAuxChannel + 1);
                }
                else
                {
                    cp.DisableDualSteering();
                }
            }));
            groups.Add(("Steering.Aws", (cp, m) =>
            {
                if (m.ElecAws && m.ElecAwsRearServoAuxChannel >= 1)
                {
                    cp.EnableAws(m.ElecAwsRearServoAuxChannel + 1);
                }
                else
                {
                    cp.DisableAws();
                }
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetAwsSettings(driveMode, settings.Steering.AwsMode, settings.Steering.MatchRearWheelTrim, settings.Steering.AwsRearRate);
                }
            }));

            groups.Add(("ThrottleBrake.ThrottleRate", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetThrottleRate(driveMode, settings.ThrottleBrake.ThrottleRate);
                }
                cp.SetThrottleRateOtfButton(m.CurrentDriveMode.ThrottleBrake.ThrottleRateOtfButton);
            }));
            groups.Add(("ThrottleBrake.BrakeRate", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetBrakeRate(driveMode, settings.ThrottleBrake.BrakeRate);
                }
                cp.SetBrakeRateOtfButton(m.CurrentDriveMode.ThrottleBrake.BrakeRateOtfButton);
            }));
            groups.AddRange(ServoCurveGroups("ThrottleBrake", 0, d => d.ThrottleBrake));
            groups.Add(("ThrottleBrake.IdleUp", (cp, m) =>
            {
                cp.SetIdleUpValue(m.CurrentDriveMode.ThrottleBrake.IdleUpPosition);
                cp.SetIdleUpOtfButton(m.CurrentDriveMode.ThrottleBrake.IdleUpOtfButton);
            }));
            groups.Add(("ThrottleBrake.Abs", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    var values = settings.ThrottleBrake;
                    cp.SetAbsEnabled(driveMode, values.AbsEnabled);
                    cp.SetAbsParameters(driveMode, values.AbsPulsePerSecond, values.AbsEngagementPoint, values.AbsPulseWidth, values.AbsDelayTenthsOfSecond);
                }
            }));
            groups.Add(("ThrottleBrake.Traction", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetTractionEnabled(driveMode, settings.ThrottleBrake.TCEnabled);
                    cp.SetTractionRampRate(driveMode, settings.ThrottleBrake.TCRampRate);
                }
                // The CP keeps one cutoff, that of the drive mode in use.
                cp.SetTractionCutoffPct(CurrentDriveMode(m), m.CurrentDriveMode.ThrottleBrake.TCCutoffPoint);
                cp.SetTractionOtfButton(m.CurrentDriveMode.ThrottleBrake.TCOtfButton);
            }));
            groups.Add(("ThrottleBrake.IndependentBrake", (cp, m) =>
            {
                if (m.IndependentBrake && m.IndependentBrakeAuxChannel >= 1)
                {
                    cp.EnableIndependentBrake(m.IndependentBrakeAuxChannel + 1);
                }
                else
                {
                    cp.DisableIndependentBrake();
                }
            }));
            groups.Add(("ThrottleBrake.Moa", (cp, m) =>
            {
                if (m.DualElecMotors && m.DualFrontMotorAuxChannel >= 1)
                {
                    cp.EnableMoa(m.DualFrontMotorAuxChannel + 1);
                }
                else
                {
                    cp.DisableMoa();
                }
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetMoaRearRate(driveMode, settings.ThrottleBrake.AwdFrontPowerDistribution);
                }
                cp.SetMoaOtfButton(m.CurrentDriveMode.ThrottleBrake.AwdOtfButton);
            }));

            groups.AddRange(Enumerable.Range(1, ServoCount - 2).Select(auxChannel =>
                ($"Aux{auxChannel}", (Action<ICPService, Model>)((cp, m) => PushAuxChannel(cp, m, auxChannel)))));
            groups.AddRange(Enumerable.Range(0, SetupMixesViewModel.MaxMixes).Select(index =>
                ($"Mixes{index}", (Action<ICPService, Model>)((cp, m) => PushMix(cp, m, index)))));

            groups.Add(("Avc", (cp, m) =>
            {
                if (m.AvcActive)
                {
                    cp.EnableAvc();
                }
                else
                {
                    cp.DisableAvc();
                }
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    var avc = settings.AvcSettings;
                    cp.SetAvcSettings(driveMode, avc.Enabled, avc.SteeringGain, avc.ThrottleGain, avc.Priority);
                }
                var current = m.CurrentDriveMode.AvcSettings;
                cp.SetAvcOtfButtons(current.SteeringOtfButton, current.ThrottleOtfButton, current.PriorityOtfButton);
            }));
            groups.Add(("Ross", (cp, m) =>
            {
                if (m.RossActive && m.RossAuxChannel >= 1)
                {
                    cp.EnableRoss(m.RossAuxChannel + 1);
                }
                else
                {
                    cp.DisableRoss();
                }
                cp.SetRossOtfButton(m.RossOtfButton);
            }));
            groups.Add(("Launch", (cp, m) =>
            {
                var launch = m.LaunchSettings;
                cp.SetLaunchStartId(launch.StartOtfButton);
                cp.SetLaunchBoostId(launch.BoostOtfButton);
                cp.SetLaunchBoostPercent(launch.BoostPercent);
                cp.SetLaunchCurveSelectId(launch.CurveSelectOtfButton);
                cp.SetLaunchCurveSelectManual(launch.SelectedCurve);
                for (int i = 0; i < launch.Curves.Count; i++)
                {
                    var points = launch.LaunchCurve(i).Where(p => p.X >= 0).OrderBy(p => p.X).ToArray();
                    cp.SetLaunchCurveStepsActive(i, points.Length);
                    cp.SetLaunchCurveSpeed(i, launch.LaunchSpeed(i));
                    cp.SetLaunchCurveArray(i, points);
                }
            }));
            groups.Add(("Lightbar", (cp, m) =>
            {
                var lightbar = m.LightbarSettings;
                SetLightbarColor(cp, 0, lightbar.Color0Hex, lightbar.Enabled);
                SetLightbarColor(cp, 1, lightbar.Color1Hex, lightbar.Enabled);
            }));
            groups.Add(("TelemFileSettings.TriggerOtfButton", (cp, m) => cp.SetFileLoggingTriggerButton(m.TelemFileSettings.TriggerOtfButton)));
            return groups;
        }

        /// <summary>
        /// The curve, speed and trim of the servo of a channel group (0 throttle/brake, 1
        /// steering), each drive mode's; the controls that set them on the fly are those of the
        /// drive mode in use.
        /// </summary>
        private static IEnumerable<(string Name, Action<ICPService, Model> Push)> ServoCurveGroups(string name, int servo, Func<DriveMode, ServoCurveSettings> values)
        {
            yield return ($"{name}.Curve", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    var curve = values(settings);
                    cp.SetCurveType(driveMode, servo, curve.CurveType);
                    cp.SetExpoCurveRates(driveMode, servo, curve.Servo0Expo, curve.Servo1Expo);
                    cp.SetCustomChannelCurve(driveMode, servo, curve.CustomCurveShape, curve.CustomCurvePoints);
                }
                cp.SetExpoCurveOtfButton(servo, values(m.CurrentDriveMode).ExpoOtfButton);
            });
            yield return ($"{name}.Speed", (cp, m) =>
            {
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetServoSpeed(driveMode, servo, values(settings).ServoSpeed);
                }
                cp.SetServoSpeedOtfButton(servo, values(m.CurrentDriveMode).SpeedOtfButton);
            });
            yield return ($"{name}.Trim", (cp, m) =>
            {
                var current = values(m.CurrentDriveMode);
                cp.SetTrimmerOtfButton(servo, current.TrimOtfButton, false);
                cp.SetTrimMode(current.TrimOtfButton, current.TrimMode == TrimTypes.Common);
                foreach (var (driveMode, settings) in DriveModes(m))
                {
                    cp.SetTrimSteps(driveMode, values(settings).TrimOtfButton, values(settings).TrimSteps);
                }
            });
        }

        /// <summary>
        /// Travel, subtrim and direction of the servo, from the channel the screens edit for it:
        /// a channel of the throttle/brake or steering group before an aux channel's own.
        /// </summary>
        private static void PushChannel(ICPService cp, Model m, int servo)
        {
            var channel = m.AuxChannels.Concat(m.ThrottleBrakeChannels).Concat(m.SteeringChannels).LastOrDefault(c => c.ServoNumber == servo);
            if (channel == null)
            {
                return;
            }
            cp.SetServoHighLimit((byte)servo, (short)channel.HighPercent);
            cp.SetServoLowLimit((byte)servo, (short)channel.LowPercent);
            cp.SetServoSubtrim((byte)servo, (short)channel.SubtrimValue);
            cp.SetServoReverse((byte)servo, channel.ReverseChannel);
        }

        /// <summary>
        /// The aux channel (1 is the first, servo number 2) that has settings and that no mixing
        /// function takes: its control and how it follows it, and its speed.
        /// </summary>
        private static void PushAuxChannel(ICPService cp, Model m, int auxChannel)
        {
            var current = m.GetAuxChannelSettings(auxChannel);
            if (current == null
                || (m.IndependentBrake && m.IndependentBrakeAuxChannel == auxChannel)
                || (m.DualElecMotors && m.DualFrontMotorAuxChannel == auxChannel)
                || (m.ElecAws && m.ElecAwsRearServoAuxChannel == auxChannel)
                || (m.GasDualServoSteering && m.GasDualSteeringServoAuxChannel == auxChannel))
            {
                return;
            }
            int servo = auxChannel + 1;
            cp.ConfigureAuxInput(current.InputOtfButton, current.TrimmerType, current.TrimmerMomentaryOption, current.AuxType, servo, auxChannel - 1);
            foreach (var (driveMode, settings) in DriveModes(m))
            {
                var aux = settings.AuxFeatures.FirstOrDefault(a => a.AuxChannelNumber == auxChannel);
                if (aux == null)
                {
                    continue;
                }
                cp.SetServoSpeed(driveMode, servo, aux.ServoSpeed);
                // A trim input's steps (the aux setup's trim stepping, the motorcycle's front brake trim).
                if (aux.InputOtfButton.IsTrimmer())
                {
                    cp.SetTrimSteps(driveMode, aux.InputOtfButton, aux.TrimSteps);
                }
            }
            cp.SetServoSpeedOtfButton(servo, current.SpeedOtfButton);
        }

        /// <summary>
        /// The mix in that slot (the model's mixes in list order), or a disabled slot.
        /// </summary>
        private static void PushMix(ICPService cp, Model m, int index)
        {
            var mix = index < m.Mixes.Count ? m.Mixes[index] : null;
            if (mix == null || !mix.Enabled)
            {
                cp.SetMixDisabled(index);
                return;
            }
            int target = GroupServo(mix.TargetChannelGroup);
            if (mix.SourceType == MixSourceType.Group)
            {
                cp.SetMixSourceGroup(index, GroupServo(mix.SourceChannelGroup), target, mix.TrimInclude, mix.MixRight, mix.MixLeft);
            }
            else
            {
                cp.SetMixSourceInput(index, mix.InputOtfButton, mix.TrimmerType, target, mix.TrimInclude, mix.MixRight, mix.MixLeft);
                if (mix.TrimmerType == TrimmerBehavior.Linear && mix.InputOtfButton.IsTrimmer())
                {
                    foreach (var (driveMode, settings) in DriveModes(m))
                    {
                        cp.SetTrimSteps(driveMode, mix.InputOtfButton, mix.TrimSteps);
                    }
                }
            }
            switch (mix.ActivationType)
            {
                case MixActivationType.Button:
                    cp.SetMixButtonActivation(index, mix.ActivationOtfButton, mix.IsButtonMomentary);
                    break;
                case MixActivationType.DriveMode:
                    cp.SetMixDriveModeActivation(index, mix.ActiveDriveModes.Select(d => (byte)d).ToList());
                    break;
                default:
                    cp.SetMixAlwaysOn(index);
                    break;
            }
        }

        /// <summary>
        /// The servo of a channel group as the mix screen numbers them: 0 steering, 1
        /// throttle/brake, then the aux channels from 2 on, which are their servo numbers.
        /// </summary>
        private static int GroupServo(int channelGroup)
        {
            return channelGroup == 0 ? 1 : channelGroup == 1 ? 0 : channelGroup;
        }

        private static void SetLightbarColor(ICPService cp, byte colorIdx, string colorHex, bool enabled)
        {
            int rgb = Convert.ToInt32(colorHex.TrimStart('#'), 16);
            cp.SetLightbarColor(colorIdx, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, (byte)(enabled ? 255 : 0));
        }

        /// <summary>
        /// Each drive mode of the model with the CP's drive mode it is: its place in the list.
        /// </summary>
        private static IEnumerable<(EDriveMode DriveMode, DriveMode Settings)> DriveModes(Model m)
        {
            return m.DriveModes.Select((settings, index) => ((EDriveMode)index, settings));
        }

        private static EDriveMode CurrentDriveMode(Model m)
        {
            return (EDriveMode)m.DriveModes.IndexOf(m.CurrentDriveMode);
        }
    }
}
