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
        /// The feature is an aux channel that a mixing function of the model takes (independent
        /// brake, dual front motor, rear steering servo, dual steering servo), so it is not set up
        /// as an aux channel.
        /// </summary>
        public bool IsFeatureCustom(int index)
        {
            if (index >= Count)
            {
                return false;
            }
            int aux = _features[index] - FirstAuxIndex + 1;
            return aux >= 1
                && ((_model.IndependentBrake && _model.IndependentBrakeAuxChannel == aux)
                    || (_model.DualElecMotors && _model.DualFrontMotorAuxChannel == aux)
                    || (_model.ElecAws && _model.ElecAwsRearServoAuxChannel == aux)
                    || (_model.GasDualServoSteering && _model.GasDualSteeringServoAuxChannel == aux));
        }

        private AuxSettings Aux(int channel)
        {
            int aux = channel - FirstAuxIndex;
            return aux >= 0 && aux < _auxFeatures.Count ? _auxFeatures[aux] : null;
        }
    }
}
