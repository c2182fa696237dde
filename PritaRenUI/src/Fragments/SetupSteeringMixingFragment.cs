using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.SetupSteeringMixingFragment")]
    public class SetupSteeringMixingFragment : PritaRenFragmentBase<SetupSteeringMixingViewModel>
    {
        // Index constants for the mix-type dropdown (positions in the string/res array). These anchor indexing to the
        // UI rather than the backing fields since different features are included in the system per configuration.
        private const int MixTypeIndex_Unknown = -1;
        private const int MixTypeIndex_Inhibit = 0;
        private const int MixTypeIndex_TwoServo = 1;
        private const int MixTypeIndex_AWS = 2;

        private LinearLayout _targetLayout;
        private LinearLayout _awsLayout;

        private Spinner _awsModeSpinner;
        private Slider _rearRate;
        private Switch _matchTrimSwitch;

        private Spinner _mixTypeSpinner;
        private Spinner _targetSpinner;

        private HorizontalMonitorControl _monitorControl;

        private DriveModeManager _dmManager;

        // The channel tables list what is available and the mappings to the middle level
        protected List<ChannelDesc> _channels;

        // The models stores in 0 based index and the lists are in 1 based index maps with two translation functions IToAux and AuxToI

        // Current target index is stored as the current list item index.
        private ICPService _cp = Globals.IoC.Resolve<ICPService>();

        int _currentTargetIndex = MixTypeIndex_Unknown;
        int _mixTypeIndex = MixTypeIndex_Unknown;
        bool _updateInProgress;
        private INotifyPropertyChanged _awsModeSource;

        public SetupSteeringMixingFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupSteeringMixing, null);

            FindViews(MainView);

            // Uses monitor control so this can be configured properly.
            RebuildChannelsList();

            SetupSpinners();

            // This runs after the adapters are set so that SetSelection has items to select, and
            // before handlers are registered, so the initial values are not written back.
            ApplySettings();

            WireUpAwsMode(MainView);

            WireUpDriveModeChanged();

            RegisterEventHandlers();

            UpdateLayoutVisibility();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Detaches from the Steering that the handler was last attached to.
            if (_awsModeSource != null)
            {
                _awsModeSource.PropertyChanged -= HandleAwsModeChangedEvent;
                _awsModeSource = null;
            }

            if (_dmManager != null)
            {
                _dmManager.DriveModeActivated -= HandleDriveModeActivated;
            }
        }

        private void UpdateLayoutVisibility()
        {
            _targetLayout.Visibility = _mixTypeIndex == MixTypeIndex_Inhibit ? ViewStates.Gone : ViewStates.Visible;
            if (ViewModel.CurrentModel.ElecAws)
            {
                _awsLayout.Visibility = ViewStates.Visible;

                // While ElecAws is set, the handler is moved to the current Steering on every call,
                // and this method runs on each mix-type change as well as at view creation.
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);

                // Watch for AWS mode changing and apply to the spinner, to avoid potential update loops.
                if (_awsModeSource != null)
                    _awsModeSource.PropertyChanged -= HandleAwsModeChangedEvent;
                _awsModeSource = ViewModel.CurrentModel.CurrentDriveMode.Steering;
                _awsModeSource.PropertyChanged += HandleAwsModeChangedEvent;
            }
            else
            {
                _awsLayout.Visibility = ViewStates.Gone;
            }
        }

        private void FindViews(View view)
        {
            _targetLayout = view.FindViewById<LinearLayout>(Resource.Id.SetupSteeringMixingLayoutTarget);
            _awsLayout = view.FindViewById<LinearLayout>(Resource.Id.SetupSteeringMixingLayoutAWS);
            _mixTypeSpinner = view.FindViewById<Spinner>(Resource.Id.MixTypeSpinner);
            _targetSpinner = view.FindViewById<Spinner>(Resource.Id.TargetSpinner);
            _awsModeSpinner = view.FindViewById<Spinner>(Resource.Id.AwsModeSpinner);
            _rearRate = view.FindViewById<Slider>(Resource.Id.SetupSteeringMixingRateRear);
            _matchTrimSwitch = view.FindViewById<Switch>(Resource.Id.MatchRearWheelTrim);

            _monitorControl = view.FindViewById<HorizontalMonitorControl>(Resource.Id.MonitorCtrl);
        }

        // Make or refresh the list
        private void RebuildChannelsList()
        {
            ModelFeatureStringService msFeatures = Globals.IoC.Resolve<ModelFeatureStringService>();

            // Fill in the trimmer names.
            _channels = new List<ChannelDesc>();

            string channelName = MainView.Context.GetString(Resource.String.TrimmerNone);
            // Entry 0 always holds ChannelNumber -1, so IToAux(0) gives -2 and AuxToI falls back
            // to 0 for any aux number not in the list.
            _channels.Add(new ChannelDesc() { Name = channelName, ChannelNumber = -1 });  // 0 will be "none"

            FeatureEnumerator fe = new FeatureEnumerator(Resources, ViewModel.CurrentModel, false);

            // Add in the other features as available
            int max = Math.Min(ViewModel.CurrentModel.MonitorCount, fe.Count);
            // Starts at list position 2 because 0 is the "none" entry added above and 1 is
            // steering. Custom features are listed only when they are the channel already picked
            // for rear servo or gas dual steering. The aux fields are zero based, so aux 1 matches
            // i == 2.
            for (int i = 2; i < max; i++) // 0 None, 1 used for steering, and CPChannelMonitor1 is 2 start...
            {
                bool foundFeature = false; // until
                if (fe.IsFeatureCustom(i))
                {
                    // Is the same as either of our custom selected channels, rear servo or gas steering...
                    if (i==(ViewModel.CurrentModel.ElecAwsRearServoAuxChannel + 1) || (i == ViewModel.CurrentModel.GasDualSteeringServoAuxChannel + 1))
                    {
                        foundFeature=true;
                    }
                }
                else
                {
                    foundFeature = true;
                }

                if (foundFeature)
                {
                    channelName = fe.GetDescription(i);
                    _channels.Add(new ChannelDesc() { Name = channelName, ChannelNumber = i });
                }
            }

            if(_monitorControl!=null)
                _monitorControl.EnumerateFeatures();
        }

        // Cp channel translation functions
        // Cp list Indexing is 0-None, 1-Steering ,CPChannelMonitor1 is 2 start...
        // User maps Model Indexing is 1 based 
        // Numerical Aux is always -1 of the list number.. so it's one based of IToAux.
        // See statics ECPChannel
        private int IToAux(int idx) // index to settings aux number..
        {
            // An out-of-range list index returns aux 0 rather than failing. For example, list
            // entry with ChannelNumber 3 gives aux 2.
            int ret = 0;
            if (idx >= 0 && idx < _channels.Count)
            {
                ret = _channels[idx].ChannelNumber - 1;
            }
            return ret;
        }

        private int AuxToI(int auxNum)
        {
            // Returns 0, the "none" row, when no entry matches. For example, aux 2 looks for
            // ChannelNumber 3.
            int ret = 0;
            int channel = auxNum + 1;
            for (int i = 0; i < _channels.Count; i++)
            {
                ChannelDesc desc = _channels[i];
                if (channel == desc.ChannelNumber)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        private List<string> GetGroupNames()
        {
            List<string> ret = new List<string>();

            for (int i = 0; i < _channels.Count; i++)
            {
                ret.Add(_channels[i].Name);
            }
            return ret;
        }

        private void SetupSpinners()
        {
            // 2 servo or  AWS only.

            ArrayAdapter mixTypeAdapter = ArrayAdapter.CreateFromResource(_mixTypeSpinner.Context,
                Resource.Array.SteeringMixingTypes, Resource.Layout.WidgetSpinnerItem);

            mixTypeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);

            _mixTypeSpinner.Adapter = mixTypeAdapter;

            _mixTypeSpinner.ItemSelected += HandleMixTypeItemSelected;

            List<string> names = GetGroupNames();

            //Second is a generic list item spinner
            ArrayAdapter<string> targetAdapter = new ArrayAdapter<string>(MainView.Context,
                Resource.Layout.WidgetSpinnerItem,
                names);

            targetAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);

            _targetSpinner.Adapter = targetAdapter;

            _targetSpinner.ItemSelected += HandleTargetItemSelected;
        }

        // Changes names in target (leaves all index locations).
        private void UpdateTargetSpinner()
        {
            List<string> names = GetGroupNames();

            // The position is looked up from the channel stored in the model, so the selection
            // follows the channel number rather than the old position.
            int currentPosition = GetTargetIndex();

            // clear & refresh names
            ArrayAdapter<string> targetAdapter = _targetSpinner.Adapter as ArrayAdapter<string>;

            targetAdapter.Clear();
            targetAdapter.AddAll(names);
            targetAdapter.NotifyDataSetChanged();

            // sets to new adapter map settings
            _currentTargetIndex = currentPosition;
            // _currentTargetIndex is set first so the ItemSelected raised by this call sees no
            // change and does not commit anything.
            _targetSpinner.SetSelection(_currentTargetIndex);
        }

        // Selected item of the spinners
        private void HandleMixTypeItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Programmatic SetSelection calls made while ApplySettings runs also raise
            // ItemSelected. This guard keeps them from being written back as user changes.
            if (_updateInProgress)
                return;

            // see if the info we have internally is correct.
            if (MixTypeIndex != _mixTypeSpinner.SelectedItemPosition)
                MixTypeIndex = _mixTypeSpinner.SelectedItemPosition;
        }

        private void HandleTargetItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_updateInProgress)
                return;

            // The comparison with _currentTargetIndex skips the ItemSelected that Android fires
            // for the position that is already selected.
            int position = _targetSpinner.SelectedItemPosition;
            if (_currentTargetIndex != position)
            {
                _currentTargetIndex = position;

                // Convert to aux channel
                int auxChannelValue = IToAux(_currentTargetIndex);

                // Change setting to actually commit this.
                // Set ignored if invalied or out of range.

                if (_mixTypeIndex == MixTypeIndex_AWS)
                {
                    // The old channel is reset before the model field is overwritten, since only
                    // the current field value knows which output to clear.
                    ResetChannel(ViewModel.CurrentModel.ElecAwsRearServoAuxChannel);
                    ViewModel.CurrentModel.ElecAwsRearServoAuxChannel = auxChannelValue;
                }
                else if (_mixTypeIndex == MixTypeIndex_TwoServo)
                {
                    ResetChannel(ViewModel.CurrentModel.GasDualSteeringServoAuxChannel);
                    ViewModel.CurrentModel.GasDualSteeringServoAuxChannel = auxChannelValue;
                }

                // Set all channels back to no-function before picking a new one. In case someone switches back and forth
                // then we will end up with new channels everytime. MT-522
                // (since switching modes auto picks new channels on us, hence we do both above and this below)
                RebuildChannelsList();
                UpdateTargetSpinner();
            }
        }

        /// <summary>
        /// Maps the model's two steering flags onto the dropdown positions and, when set, rebuilds
        /// the steering setup. The first read derives the index from the model: ElecAws wins over
        /// GasDualServoSteering, and with neither set it is Inhibit.
        /// </summary>
        private int MixTypeIndex
        {
            get
            {
                if (_mixTypeIndex == MixTypeIndex_Unknown)
                {
                    if (ViewModel.CurrentModel.ElecAws)
                    {
                        _mixTypeIndex = MixTypeIndex_AWS;
                    }
                    else
                    {
                        if (ViewModel.CurrentModel.GasDualServoSteering)
                        {
                            _mixTypeIndex = MixTypeIndex_TwoServo;
                        }
                        else
                        {
                            _mixTypeIndex = MixTypeIndex_Inhibit;
                        }
                    }
                }

                return _mixTypeIndex;
            }
            set
            {
                // Setting the same index again is a no-op, so a re-fired ItemSelected for the
                // current position does not clear and reassign the channels.
                if (_mixTypeIndex != value)
                {
                    _mixTypeIndex = value;

                    // Both previously assigned aux channels are reset through the CP service
                    // before the model fields are zeroed, otherwise the old numbers would be lost
                    // and those outputs would keep their mixing function.
                    ResetChannel(ViewModel.CurrentModel.ElecAwsRearServoAuxChannel);
                    ResetChannel(ViewModel.CurrentModel.GasDualSteeringServoAuxChannel);

                    ViewModel.CurrentModel.ElecAws = false;
                    ViewModel.CurrentModel.ElecAwsRearServoAuxChannel = 0;

                    ViewModel.CurrentModel.GasDualServoSteering = false;
                    ViewModel.CurrentModel.GasDualSteeringServoAuxChannel = 0;

                    // Drops every steering channel except the first, so only the primary steering
                    // stays before the new mix adds its extra channel.
                    while (ViewModel.CurrentModel.SteeringChannels.Count > 1)
                    {
                        ViewModel.CurrentModel.SteeringChannels.RemoveAt(ViewModel.CurrentModel.SteeringChannels.Count - 1);
                    }

                    // The enumerator is built after the old assignments are cleared, so
                    // FirstAvailableAuxChannel can hand back a channel that was freed above.
                    FeatureEnumerator fe = new FeatureEnumerator(Resources, ViewModel.CurrentModel, false);

                    if (_mixTypeIndex == MixTypeIndex_AWS)
                    {
                        ViewModel.CurrentModel.ElecAws = true;
                        ViewModel.CurrentModel.ElecAwsRearServoAuxChannel = fe.FirstAvailableAuxChannel();
                        Model.TryAddChannel(ViewModel.CurrentModel.ElecAws, ViewModel.CurrentModel.SteeringChannels, ViewModel.CurrentModel.ElecAwsRearServoAuxChannel);
                    }
                    else if (_mixTypeIndex == MixTypeIndex_TwoServo)
                    {
                        ViewModel.CurrentModel.GasDualServoSteering = true;
                        ViewModel.CurrentModel.GasDualSteeringServoAuxChannel = fe.FirstAvailableAuxChannel();
                        Model.TryAddChannel(ViewModel.CurrentModel.GasDualServoSteering, ViewModel.CurrentModel.SteeringChannels, ViewModel.CurrentModel.GasDualSteeringServoAuxChannel);
                    }

                    // Changes all our internal locations for the target channel. The defaults go into place automatically when
                    // the changes are made.
                    RebuildChannelsList();
                    UpdateTargetSpinner();
                    ApplySettings();
                    UpdateLayoutVisibility();

                }
            }
        }

        // .. up above .. uses this to set the spinner...
        private int GetTargetIndex()
        {
            int auxChannelNumber;

            if (_mixTypeIndex == MixTypeIndex_AWS)
            {
                auxChannelNumber = ViewModel.CurrentModel.ElecAwsRearServoAuxChannel;
            }
            else if (_mixTypeIndex == MixTypeIndex_TwoServo)
            {
                auxChannelNumber = ViewModel.CurrentModel.GasDualSteeringServoAuxChannel;
            }
            else
            {
                auxChannelNumber = 0;
            }

            return AuxToI(auxChannelNumber);
        }

        // Basically initial population at startup or a refresh if remote config does some magic.
        private void ApplySettings()
        {
            // The previous flag is saved and restored instead of cleared, because this method is
            // also called while the flag is already set, for example from the MixTypeIndex setter.
            bool saveVal = _updateInProgress;
            _updateInProgress = true;

            // Reading MixTypeIndex here lazily fills _mixTypeIndex, and GetTargetIndex below
            // depends on that.
            _mixTypeSpinner.SetSelection(MixTypeIndex);

            _currentTargetIndex = GetTargetIndex();
            _targetSpinner.SetSelection(_currentTargetIndex);

            _awsModeSpinner.SetSelection((int)ViewModel.Values.AwsMode);

            // The slider edits AwsRearRate in Disabled and Symmetric modes and Rate in every other
            // mode. The rate handler below must use the same split.
            if (ViewModel.Values.AwsMode == EAWSMode.Disabled || ViewModel.Values.AwsMode == EAWSMode.Symmetric)
                _rearRate.CurrentValue = ViewModel.Values.AwsRearRate;
            else
                _rearRate.CurrentValue = ViewModel.Values.Rate;

            _matchTrimSwitch.Checked = ViewModel.Values.MatchRearWheelTrim;

            _updateInProgress = saveVal;
        }

        private void RegisterEventHandlers()
        {
            // Event handlers, Sets the dropdown item as the setting if we aren't updating the UI...
            _awsModeSpinner.ItemSelected += (s, a) => {
                if (_updateInProgress)
                    return;

                if (_awsModeSpinner.SelectedItemPosition != ((int)ViewModel.Values.AwsMode))
                {
                    ViewModel.Values.AwsMode = (EAWSMode)_awsModeSpinner.SelectedItemPosition;

                    HandleAwsModeChanged(ViewModel.Values.AwsMode);

                    ApplySettings();
                }
            };

            _rearRate.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                // The change test compares with the field that the slider writes in the current mode.
                if ((ViewModel.Values.AwsMode == EAWSMode.Disabled || ViewModel.Values.AwsMode == EAWSMode.Symmetric)
                    ? ViewModel.Values.AwsRearRate != _rearRate.CurrentValue
                    : ViewModel.Values.Rate != _rearRate.CurrentValue)
                {
                    if (ViewModel.Values.AwsMode == EAWSMode.Disabled || ViewModel.Values.AwsMode == EAWSMode.Symmetric)
                    {
                        ViewModel.Values.AwsRearRate = (int)_rearRate.CurrentValue;
                    }
                    else
                        ViewModel.Values.Rate = (int)_rearRate.CurrentValue;
                }
            };

            _matchTrimSwitch.CheckedChange += (s, a) =>
            {
                if (_updateInProgress)
                    return;
                if (ViewModel.Values.MatchRearWheelTrim != _matchTrimSwitch.Checked)
                {
                    ViewModel.Values.MatchRearWheelTrim = _matchTrimSwitch.Checked;
                }
            };
        }

        private void HandleAwsModeChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // Matches any property name that contains "AwsMode", not only an exact match.
            if (e.PropertyName.Contains("AwsMode"))
            {
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
            }
        }

        private void HandleAwsModeChanged(EAWSMode awsMode)
        {
            _awsModeSpinner.SetSelection((int)awsMode);
        }

        protected class ChannelDesc
        {
            public string Name { get; set; }
            public int ChannelNumber { get; set; }

            public ChannelDesc() { }
        }

        private void WireUpAwsMode(View view)
        {
            ArrayAdapter adapter = ArrayAdapter.CreateFromResource(_awsModeSpinner.Context,
                Resource.Array.AwsModeType, Resource.Layout.WidgetSpinnerItem);

            adapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);

            _awsModeSpinner.Adapter = adapter;

            _awsModeSpinner.SetSelection((int)ViewModel.Values.AwsMode);
        }

        private void WireUpDriveModeChanged()
        {
            _dmManager = Globals.IoC.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated += HandleDriveModeActivated;
        }

        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            // Drive-mode values are refreshed before the UI update, which is marshalled to the UI
            // thread because the event may be raised from another thread.
            ViewModel.UpdateDriveModeValues();

            Activity.RunOnUiThread(() =>
            {
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
                ApplySettings();
            });
        }

        private void ResetChannel(int auxChannel)
        {
            // The CP channel number is one more than the aux number, the same offset the channel
            // list uses.
            if (_cp != null)
                _cp.ResetAuxChannelToDefaults(auxChannel + 1);
        }

    }
}
