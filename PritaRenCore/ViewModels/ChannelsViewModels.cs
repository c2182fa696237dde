using System.ComponentModel;
using System.Linq;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of a channel group screen with a servo curve (steering, throttle/brake): the
    /// group's drive mode settings, the live input of its first channel, and the point of the
    /// custom curve that is selected and the half of the curve that is shown.
    /// </summary>
    public abstract class ChannelGroupCurvesViewModel : ChannelGroupViewModel
    {
        private const int CurveLimit = 100;

        private int _customCurveSelectedX;
        private int _customCurveSelectedY;
        private int _customCurveSelectedMinX = -CurveLimit;
        private int _customCurveSelectedMaxX = CurveLimit;
        private int _customCurveSelectedMinY = -CurveLimit;
        private int _customCurveSelectedMaxY = CurveLimit;
        private Quadrant _customCurveQuadrant = Quadrant.PositiveX;

        /// <summary>
        /// The curve, speed and trim settings of the group in the current drive mode.
        /// </summary>
        public ServoCurveSettings Values => CurveValues;

        protected abstract ServoCurveSettings CurveValues { get; }

        /// <summary>
        /// The live input of the group's first channel, in percent.
        /// </summary>
        public int InputMonitor => Channels.Count > 0 ? MonitorStatus.Percent(Channels[0].ServoNumber, true) : 0;

        public int CustomCurveSelectedX
        {
            get => _customCurveSelectedX;
            set => SetProperty(ref _customCurveSelectedX, value);
        }

        public int CustomCurveSelectedY
        {
            get => _customCurveSelectedY;
            set => SetProperty(ref _customCurveSelectedY, value);
        }

        public int CustomCurveSelectedMinX
        {
            get => _customCurveSelectedMinX;
            set => SetProperty(ref _customCurveSelectedMinX, value);
        }

        public int CustomCurveSelectedMaxX
        {
            get => _customCurveSelectedMaxX;
            set => SetProperty(ref _customCurveSelectedMaxX, value);
        }

        public int CustomCurveSelectedMinY
        {
            get => _customCurveSelectedMinY;
            set => SetProperty(ref _customCurveSelectedMinY, value);
        }

        public int CustomCurveSelectedMaxY
        {
            get => _customCurveSelectedMaxY;
            set => SetProperty(ref _customCurveSelectedMaxY, value);
        }

        public Quadrant CustomCurveQuadrant
        {
            get => _customCurveQuadrant;
            set => SetProperty(ref _customCurveQuadrant, value);
        }

        /// <summary>
        /// The drive mode changed: Values are those of the new drive mode.
        /// </summary>
        public void UpdateDriveModeValues()
        {
            RaisePropertyChanged(nameof(Values));
        }

        protected override void HandleMonitorChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleMonitorChanged(sender, e);
            if (e.PropertyName == "MONITOR_DATA")
            {
                RaisePropertyChanged(nameof(InputMonitor));
            }
        }
    }

    /// <summary>
    /// View model of the steering screen: the model's steering channels and the steering settings
    /// of the current drive mode.
    /// </summary>
    public class SetupSteeringViewModel : ChannelGroupCurvesViewModel
    {
        public SetupSteeringViewModel()
        {
            Channels = CurrentModel.SteeringChannels;
        }

        public new SteeringSettings Values => CurrentModel.CurrentDriveMode.Steering;

        protected override ServoCurveSettings CurveValues => Values;
    }

    /// <summary>
    /// View model of the throttle/brake screen: the model's throttle/brake channels and the
    /// throttle/brake settings of the current drive mode.
    /// </summary>
    public class SetupThrottleBrakeViewModel : ChannelGroupCurvesViewModel
    {
        public SetupThrottleBrakeViewModel()
        {
            Channels = CurrentModel.ThrottleBrakeChannels;
        }

        public new ThrottleBrakeSettings Values => CurrentModel.CurrentDriveMode.ThrottleBrake;

        protected override ServoCurveSettings CurveValues => Values;
    }

    /// <summary>
    /// View model of the steering mixing screen (dual steering servos, electronic all-wheel
    /// steering): the model, and the steering settings of the current drive mode.
    /// </summary>
    public class SetupSteeringMixingViewModel : PritaRenViewModel
    {
        

        public SteeringSettings Values => CurrentModel.CurrentDriveMode.Steering;

        /// <summary>
        /// The drive mode changed: Values are those of the new drive mode.
        /// </summary>
        public void UpdateDriveModeValues()
        {
            RaisePropertyChanged(nameof(Values));
        }
    }

    /// <summary>
    /// View model of the throttle mixing screen (independent brake, dual motors): the model, and
    /// the throttle/brake settings of the current drive mode.
    /// </summary>
    public class SetupThrottleMixingViewModel : PritaRenViewModel
    {
        

        public ThrottleBrakeSettings Values => CurrentModel.CurrentDriveMode.ThrottleBrake;

        /// <summary>
        /// The drive mode changed: Values are those of the new drive mode.
        /// </summary>
        public void UpdateDriveModeValues()
        {
            RaisePropertyChanged(nameof(Values));
        }
    }

    /// <summary>
    /// View model of the mix list: the current model's mixes, and the mix being edited, which the
    /// mix screen reads.
    /// </summary>
    public class SetupMixesViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The CP has this many mix slots.
        /// </summary>
        public const int MaxMixes = 16;

        

        public IReadOnlyList<Mix> Mixes => CurrentModel.Mixes;

        public bool CanCreateMix => CurrentModel.Mixes.Count < MaxMixes;

        /// <summary>
        /// The mix that the mix screen edits, set here for the mix screen's view model.
        /// </summary>
        public Mix EditingMix
        {
            get => Editing;
            set => Editing = value;
        }

        internal static Mix Editing { get; private set; }

        /// <summary>
        /// Adds a mix with the default name and the next number to the model, and returns it.
        /// </summary>
        public Mix AddMix()
        {
            var name = Globals.IoC.Resolve<ILocalizedStringService>()?.DefaultMixName ?? "Mix";
            var mix = new Mix { Name = $"{name} {CurrentModel.Mixes.Count + 1}" };
            CurrentModel.Mixes.Add(mix);
            return mix;
        }
    }

    /// <summary>
    /// View model of the mix screen: the mix the mix list chose, and its drive modes.
    /// </summary>
    public class SetupEditMixViewModel : PritaRenViewModel
    {
        

        public Mix Mix => SetupMixesViewModel.Editing;

        /// <summary>
        /// The model's drive modes in list order; a drive mode's id is its index in the model.
        /// </summary>
        public int DriveModeCount => CurrentModel.DriveModes.Count;

        public string GetDriveModeName(int position)
        {
            return OrderedDriveModes()[position].Name;
        }

        public int GetDriveModeId(int position)
        {
            return CurrentModel.DriveModes.IndexOf(OrderedDriveModes()[position]);
        }

        public bool GetDriveModeEnabled(int id)
        {
            return Mix.ActiveDriveModes.Contains(id);
        }

        public void SetDriveModeEnabled(int id, bool enabled)
        {
            Mix.ActiveDriveModes.Remove(id);
            if (enabled)
            {
                Mix.ActiveDriveModes.Add(id);
                Mix.ActiveDriveModes.Sort();
            }
        }

        /// <summary>
        /// Removes the mix from the model.
        /// </summary>
        public void DeleteMix()
        {
            CurrentModel.Mixes.Remove(Mix);
        }

        private List<DriveMode> OrderedDriveModes()
        {
            return CurrentModel.DriveModes.OrderBy(d => d.SortOrder).ToList();
        }
    }

    /// <summary>
    /// View model of the mappings screen: the current model, whose channels and controls it lists.
    /// </summary>
    public class SetupMappingsViewModel : PritaRenViewModel
    {
        
    }

    /// <summary>
    /// View model of the motorcycle setup screen: the current model, whose drive mode and aux
    /// settings it edits.
    /// </summary>
    public class SetupMotorcycleViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The motorcycle screen sets the functions of aux channels 2 to 5 (flywheel ESC, front
        /// brake, MS6X gain, front brake travel) by their place in the drive mode's list, which
        /// holds them from here on.
        /// </summary>
        public override void InitFromBundle(string json)
        {
            base.InitFromBundle(json);
            CurrentModel.GetOrAddAuxChannelSettings(5);
        }
    }
}
