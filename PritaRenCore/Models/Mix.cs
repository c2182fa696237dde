using System.Collections.Generic;
using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Where a mix takes its input from, in the order of the source buttons: a control of the
    /// transmitter, or a channel group.
    /// </summary>
    public enum MixSourceType
    {
        Input,
        Group,
    }

    /// <summary>
    /// When a mix acts, in the order of the activation buttons: always, while a control is on, or
    /// in the drive modes chosen.
    /// </summary>
    public enum MixActivationType
    {
        Always,
        Button,
        DriveMode,
    }

    /// <summary>
    /// A mix of a model: its source (a control, or a channel group) is mixed into the target
    /// channel group by MixRight and MixLeft percent each way, when its activation says so.
    /// </summary>
    public class Mix : PropertyChangedRepeater
    {
        private string _name;
        private bool _enabled = true;
        private MixSourceType _sourceType = MixSourceType.Input;
        private Trimmer _inputOtfButton = Trimmer.None;
        private TrimmerBehavior _trimmerType = TrimmerBehavior.TRIMMER_POSITION;
        private int _trimSteps = ServoCurveSettings.DefaultTrimSteps;
        private int _sourceChannelGroup;
        private int _targetChannelGroup;
        private bool _trimInclude;
        private int _mixRight;
        private int _mixLeft;
        private MixActivationType _activationType = MixActivationType.Always;
        private Trimmer _activationOtfButton = Trimmer.None;
        private bool _isButtonMomentary;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public MixSourceType SourceType
        {
            get => _sourceType;
            set => SetProperty(ref _sourceType, value);
        }

        /// <summary>
        /// The source control of an input mix, how it acts, and the steps of a linear trimmer.
        /// </summary>
        public Trimmer InputOtfButton
        {
            get => _inputOtfButton;
            set => SetProperty(ref _inputOtfButton, value);
        }

        public TrimmerBehavior TrimmerType
        {
            get => _trimmerType;
            set => SetProperty(ref _trimmerType, value);
        }

        public int TrimSteps
        {
            get => _trimSteps;
            set => SetProperty(ref _trimSteps, value);
        }

        /// <summary>
        /// The source channel group of a group mix and the target channel group, as the mix screen
        /// numbers them.
        /// </summary>
        public int SourceChannelGroup
        {
            get => _sourceChannelGroup;
            set => SetProperty(ref _sourceChannelGroup, value);
        }

        public int TargetChannelGroup
        {
            get => _targetChannelGroup;
            set => SetProperty(ref _targetChannelGroup, value);
        }

        /// <summary>
        /// The source's trim is mixed in too.
        /// </summary>
        public bool TrimInclude
        {
            get => _trimInclude;
            set => SetProperty(ref _trimInclude, value);
        }

        /// <summary>
        /// Percent of the source mixed into the target, for each side of the source.
        /// </summary>
        public int MixRight
        {
            get => _mixRight;
            set => SetProperty(ref _mixRight, value);
        }

        public int MixLeft
        {
            get => _mixLeft;
            set => SetProperty(ref _mixLeft, value);
        }

        public MixActivationType ActivationType
        {
            get => _activationType;
            set => SetProperty(ref _activationType, value);
        }

        /// <summary>
        /// The control that switches a button-activated mix on, and whether the mix acts only
        /// while it is held.
        /// </summary>
        public Trimmer ActivationOtfButton
        {
            get => _activationOtfButton;
            set => SetProperty(ref _activationOtfButton, value);
        }

        public bool IsButtonMomentary
        {
            get => _isButtonMomentary;
            set => SetProperty(ref _isButtonMomentary, value);
        }

        /// <summary>
        /// The drive modes (their index in the model's drive modes) a drive-mode-activated mix acts
        /// in.
        /// </summary>
        public List<int> ActiveDriveModes { get; set; } = new List<int>();
    }
}
