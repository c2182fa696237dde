using System;
using System.Collections.Generic;
using Android.Content.Res;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Names a model's receiver channels in monitor order: 0 throttle, 1 steering, then aux
    /// channel 1 at 2 and on. An aux channel shows the name the user gave it in the current drive
    /// mode, or its default name.
    /// </summary>
    public class FeatureEnumerator
    {
        private const int FirstAuxIndex = 2;

        private readonly Resources _resources;
        private readonly string[] _abbrs;
        private readonly List<int> _features = new List<int>();
        private readonly List<AuxSettings> _auxFeatures;
        private readonly bool _alwaysUseDefault;
        private readonly Model _model;

        /// <param name="excludeNoneMonitors">Leave out the aux channels that no control drives.</param>
        /// <param name="alwaysUseDefault">Name the aux channels by their default names.</param>
        /// <param name="operates_on_children_configurables_instead_of_configurables">
        /// Named by the mixing screens; the channels of this model are the same either way.
        /// </param>
        public FeatureEnumerator(Resources resources, Model model, bool excludeNoneMonitors = false, bool alwaysUseDefault = false,
            bool operates_on_children_configurables_instead_of_configurables = false)
        {
            _resources = resources;
            _abbrs = resources.GetStringArray(Resource.Array.RxChannelAbbrs);
            _auxFeatures = model.CurrentDriveMode?.AuxFeatures ?? new List<AuxSettings>();
            _alwaysUseDefault = alwaysUseDefault;
            _model = model;
            for (int index = 0; index < _abbrs.Length; index++)
            {
                if (!excludeNoneMonitors || index < FirstAuxIndex || Aux(index)?.InputOtfButton is Trimmer control && control != Trimmer.None)
                {
                    _features.Add(index);
                }
            }
        }

        public int Count => _features.Count;

        public string GetAbbr(int index)
        {
            if (index >= Count)
            {
                return string.Empty;
            }
            int channel = _features[index];
            var abbr = _alwaysUseDefault ? null : Aux(channel)?.Abbr;
            return string.IsNullOrEmpty(abbr) ? _abbrs[channel] : abbr;
        }

        public string GetLongName(int index)
        {
            if (index >= Count)
            {
                return string.Empty;
            }
            int channel = _features[index];
            if (channel < FirstAuxIndex)
            {
                return channel == 0
                    ? new ModelFeatureStringService(_resources).FormatBrakeString(Resource.String.ThrottleBrake)
                    : _resources.GetString(Resource.String.Steering);
            }
            var name = _alwaysUseDefault ? null : Aux(channel)?.Name;
            return string.IsNullOrEmpty(name)
                ? _resources.GetString(_resources.GetIdentifier($"LongNameAX{channel - FirstAuxIndex + 1}", "string", null))
                : name;
        }

        /// <summary>
        /// How the lists of channels name the feature: its long name.
        /// </summary>
        public string GetDescription(int index)
        {
            return GetLongName(index);
        }

        /// <summary>
        /// The current drive mode's settings of the aux channel at that monitor index, found by
        /// their aux channel number (a drive mode holds only the aux channels given settings).
        /// </summary>
        private AuxSettings Aux(int channel)
        {
            int auxChannel = channel - FirstAuxIndex + 1;
            return auxChannel >= 1 ? _auxFeatures.FirstOrDefault(a => a.AuxChannelNumber == auxChannel) : null;
        }

        /// <summary>
        /// The feature is an aux channel that already has a function: a control drives it, or a
        /// mixing function of the model (independent brake, dual motors, rear steering, dual
        /// steering servo) takes it.
        /// </summary>
        /// <param name="countControls">Count a control driving the channel as a function.</param>
        public bool IsFeatureCustom(int index, bool countControls = true)
        {
            if (index >= Count || _features[index] < FirstAuxIndex)
            {
                return false;
            }
            int channel = _features[index];
            int auxChannel = channel - FirstAuxIndex + 1;
            return countControls && Aux(channel)?.InputOtfButton is Trimmer control && control != Trimmer.None
                || (_model.IndependentBrake && _model.IndependentBrakeAuxChannel == auxChannel)
                || (_model.DualElecMotors && _model.DualFrontMotorAuxChannel == auxChannel)
                || (_model.ElecAws && _model.ElecAwsRearServoAuxChannel == auxChannel)
                || (_model.GasDualServoSteering && _model.GasDualSteeringServoAuxChannel == auxChannel);
        }

        /// <summary>
        /// The first aux channel (1 is the first) of the model's channels that has no function
        /// yet; 0 when all have one.
        /// </summary>
        public int FirstAvailableAuxChannel()
        {
            int max = Math.Min(_model.MonitorCount, Count);
            for (int index = 0; index < max; index++)
            {
                if (_features[index] >= FirstAuxIndex && !IsFeatureCustom(index))
                {
                    return _features[index] - FirstAuxIndex + 1;
                }
            }
            return 0;
        }
    }
}
