/*
 * Presents the throttle mixing setup page. A mix-type spinner chooses between inhibit, independent
 * brake and dual motor mixing. A target spinner chooses the aux channel for that mix. An
 * all-wheel-drive slider and trimmer button appear only for dual electric motors. OnCreateView
 * finds the views, builds the channel list, fills the spinners and pushes model values into the
 * controls. User selections flow back through the MixTypeIndex setter and the target handler,
 * which reset the affected aux channels through the CP service, rewrite the model, and then
 * rebuild the channel list and spinners. A shared _updateInProgress flag keeps programmatic
 * selections from being written back, and each drive-mode activation re-applies values on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

using Fragment = AndroidX.Fragment.App.Fragment;



namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.SetupThrottleMixingFragment")]
    public class SetupThrottleMixingFragment : PritaRenFragmentBase<SetupThrottleMixingViewModel>
    {
        #region Properties

        /// <summary>
        /// One row of the target spinner. ChannelNumber is a feature index equal to the aux channel
        /// plus one, or -1 for the leading "none" row.
        /// </summary>
        protected class ChannelDesc
        {
            public string Name { get; set; }
            public int ChannelNumber { get; set; }
        }

        #endregion Properties

        #region Private Properties

        /// <summary>
        /// Resolved when the fragment is constructed; ResetChannel skips the reset if this is null.
        /// </summary>
        private ICPService _cp = IoC.Resolve<ICPService>();

        // Store references to UI controls
        private LinearLayout _targetLayout;
        private LinearLayout _awdLayout;
        private Views.Slider _AwdFrontPowerDistributionSlider;
        private TrimmerButton _AwdOtfButton;
        private Spinner _mixTypeSpinner;
        private Spinner _targetSpinner;
        private HorizontalMonitorControl _monitorControl;
        /// <summary>
        /// Kept so OnDestroyView can unsubscribe from the same instance it subscribed to.
        /// </summary>
        private DriveModeManager _dmManager;

        /// <summary>
        /// Row in _channels and the target spinner that was last applied. It is compared with the
        /// spinner's position, so a repeated or echoed selection event changes nothing.
        /// </summary>
        private int _currentTargetIndex = -1;
        /// <summary>
        /// Set by ApplySettings around its programmatic updates; every handler returns early while
        /// it is true.
        /// </summary>
        private bool _updateInProgress = false;
        /// <summary>
        /// Stays -1 until the MixTypeIndex getter derives it from the model. Other members read
        /// this field directly, so they rely on the getter having run first.
        /// </summary>
        private int _mixTypeIndex = -1;

        protected List<ChannelDesc> _channels;

        #endregion Private Properties

        /// <summary>
        /// The non-negative values are positions in the mix-type spinner, because MixTypeIndex is
        /// assigned from its SelectedItemPosition.
        /// </summary>
        private const int MixTypeIndex_Unknown = -1;
        private const int MixTypeIndex_Inhibit = 0;
        private const int MixTypeIndex_DualBrake = 1;
        private const int MixTypeIndex_MOA = 2;

    
        public SetupThrottleMixingFragment(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupThrottleMixing, null);

            // The order matters. The channel list needs MainView, the spinners need the channel
            // names, and SetSelection in ApplySettings needs the adapters. UpdateLayoutVisibility
            // reads _mixTypeIndex, which stays -1 until ApplySettings calls the MixTypeIndex
            // getter.
            FindViews(MainView);
            RebuildChannelsList();
            SetupSpinners();
            ApplySettings();
            RegisterEventHandlers();
            WireUpDriveModeChanged();
            UpdateLayoutVisibility();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (_dmManager != null)
            {
                // Without this, the manager would keep calling HandleDriveModeActivated, and
                // ApplySettings would touch controls of a view that has been destroyed.
                _dmManager.DriveModeActivated -= HandleDriveModeActivated;
            }
        }

        private void UpdateLayoutVisibility()
        {
            // The target row is hidden only for inhibit. The AWD controls follow the model's
            // DualElecMotors flag rather than the spinner.
            _targetLayout.Visibility = _mixTypeIndex != MixTypeIndex_Inhibit ? ViewStates.Visible : ViewStates.Gone;
            _awdLayout.Visibility = ViewModel.CurrentModel.DualElecMotors ? ViewStates.Visible : ViewStates.Gone;
        }

        private void FindViews(View view)
        {
            _targetLayout = view.FindViewById<LinearLayout>(Resource.Id.SetupThrottleMixingLayoutTarget);
            _awdLayout = view.FindViewById<LinearLayout>(Resource.Id.SetupThrottleMixingLayoutAWD);
            _mixTypeSpinner = view.FindViewById<Spinner>(Resource.Id.MixTypeSpinner);
            _targetSpinner = view.FindViewById<Spinner>(Resource.Id.TargetSpinner);
            _AwdFrontPowerDistributionSlider = view.FindViewById<Views.Slider>(Resource.Id.AwdFrontPowerDistributionSlider);
            _AwdOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.AwdOtfButton);
            _monitorControl = view.FindViewById<HorizontalMonitorControl>(Resource.Id.MonitorCtrl);
        }

        private void RebuildChannelsList()
        {
            IoC.Resolve<Common.ModelFeatureStringService>();

            // Build a list of available channels:
            _channels = new List<ChannelDesc>();
            // Row 0 is always "none" with ChannelNumber -1, so the fallback result 0 of AuxToI
            // selects it.
            string name = MainView.Context.GetString(Resource.String.TrimmerNone);
            _channels.Add(new ChannelDesc { Name = name, ChannelNumber = -1 });

            FeatureEnumerator featureEnumerator =
                  new FeatureEnumerator(this.Resources, ViewModel.CurrentModel, operates_on_children_configurables_instead_of_configurables: false);

            // Stops at whichever is smaller: the model's monitor count or the enumerator's feature
            // count.
            int count = Math.Min(ViewModel.CurrentModel.MonitorCount, featureEnumerator.Count);

            // Features 0 and 1 are never offered as targets.
            for (int index = 2; index < count; index++)
            {
                bool add = false;
                // A custom feature appears only while one of the two mixing aux channels points at
                // it. That is why the list is rebuilt after every target or mix type change.
                if (featureEnumerator.IsFeatureCustom(index))
                {
                    // Custom inputs are only available when configured as trimmers:
                    if (index == ViewModel.CurrentModel.DualFrontMotorAuxChannel + 1 ||
                          index == ViewModel.CurrentModel.IndependentBrakeAuxChannel + 1)
                    {
                        add = true;
                    }
                }
                else
                {
                    add = true;
                }

                if (add)
                {
                    name = featureEnumerator.GetDescription(index);

                    _channels.Add(new ChannelDesc { Name = name, ChannelNumber = index });
                }
            }

            // The null check lets the list be built when the layout has no monitor control.
            if (_monitorControl != null)
            {
                _monitorControl.EnumerateFeatures();
            }
        }

        /// <summary>
        /// Converts a spinner row to an aux channel by subtracting one from the row's feature
        /// index; for example, a row with feature 4 gives aux 3. The "none" row yields -2, and an
        /// out-of-range row yields 0.
        /// </summary>
        private int IToAux(int idx)
        {
            int ret = 0;
            if (idx >= 0 && idx < _channels.Count)
            {
                ret = _channels[idx].ChannelNumber - 1;
            }
            return ret;
        }

        /// <summary>
        /// Inverse of IToAux: returns the row whose feature equals auxNum + 1, so aux 3 finds the
        /// row with feature 4. When no row matches, the result is 0, the "none" row. For example,
        /// aux 0 looks for feature 1, which is never listed. Aux -2 also lands on the "none" row
        /// because its feature is -1.
        /// </summary>
        private int AuxToI(int auxNum)
        {
            int ret = 0;
            int feature = auxNum + 1;

            for (int index = 0; index < _channels.Count; index++)
            {
                var ch = _channels[index];
                if (feature == ch.ChannelNumber)
                {
                    ret = index;
                    break;
                }
            }
            return ret;
        }

        private List<string> GetGroupNames()
        {
            var names = new List<string>();
            for (int index = 0; index < _channels.Count; ++index)
            {
                names.Add(_channels[index].Name);
            }
            return names;
        }

        private void SetupSpinners()
        {
            // MIX TYPE SPINNER SETUP:

            var typeAdapter = ArrayAdapter.CreateFromResource(_mixTypeSpinner.Context,
               Resource.Array.ThrottleMixingTypes, Resource.Layout.WidgetSpinnerItem);
            typeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _mixTypeSpinner.Adapter = typeAdapter;
            // This handler is attached before ApplySettings sets the initial selection. It relies
            // on _updateInProgress and its equality check to ignore that selection.
            _mixTypeSpinner.ItemSelected += HandleMixTypeItemSelected;

            // TARGET SPINNER SETUP:

            List<string> names = GetGroupNames();
            // UpdateTargetSpinner later refills this same adapter through a cast, so it must stay
            // an ArrayAdapter<string>.
            var targetAdapter = new ArrayAdapter<string>(MainView.Context, Resource.Layout.WidgetSpinnerItem, names);
            targetAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _targetSpinner.Adapter = targetAdapter;
            _targetSpinner.ItemSelected += HandleTargetItemSelected;
        }

        /// <summary>
        /// Refills the existing adapter in place and selects the row of the channel stored in the
        /// model, so the selection follows the channel rather than the old position.
        /// </summary>
        private void UpdateTargetSpinner()
        {
            List<string> names = GetGroupNames();

            int selected = GetTargetIndex();

            var targetAdapter = (_targetSpinner.Adapter as ArrayAdapter<string>);
            targetAdapter.Clear();
            targetAdapter.AddAll(names);
            targetAdapter.NotifyDataSetChanged();

            // _updateInProgress is not set here. Storing the row before SetSelection makes any
            // ItemSelected this call raises compare equal in HandleTargetItemSelected, so that
            // handler does nothing.
            _currentTargetIndex = selected;

            _targetSpinner.SetSelection(_currentTargetIndex);
        }

        private void HandleMixTypeItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_updateInProgress)
            {
                return;
            }

            // The full mode switch in the setter runs only when the spinner position differs from
            // the current type.
            if (MixTypeIndex != _mixTypeSpinner.SelectedItemPosition)
            {
                MixTypeIndex = _mixTypeSpinner.SelectedItemPosition;
            }
        }

        private void HandleTargetItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_updateInProgress)
            {
                return;
            }

            int selected = _targetSpinner.SelectedItemPosition;

            if (_currentTargetIndex != selected)
            {
                _currentTargetIndex = selected;

                // Choosing the "none" row gives aux -2.
                int auxChannel = IToAux(_currentTargetIndex);
                // Only the active mix type's aux channel moves: its previous channel is reset to
                // defaults, then the model points at the new one. Under inhibit, only the
                // remembered row changes.
                if (_mixTypeIndex == MixTypeIndex_DualBrake)
                {
                    ResetChannel(ViewModel.CurrentModel.IndependentBrakeAuxChannel);
                    ViewModel.CurrentModel.IndependentBrakeAuxChannel = auxChannel;
                }
                else if (_mixTypeIndex == MixTypeIndex_MOA)
                {
                    ResetChannel(ViewModel.CurrentModel.DualFrontMotorAuxChannel);
                    ViewModel.CurrentModel.DualFrontMotorAuxChannel = auxChannel;
                }

                // The rebuild shows or hides custom features for the new assignment. The spinner
                // is then refilled and reselected by channel rather than by old position.
                RebuildChannelsList();
                UpdateTargetSpinner();
            }
        }

        private int MixTypeIndex
        {
            get
            {
                // Derived lazily from the model. Independent brake takes precedence if both flags
                // are set.
                if (_mixTypeIndex == MixTypeIndex_Unknown)
                {
                    if ( ViewModel.CurrentModel.IndependentBrake)
                    {
                        _mixTypeIndex = MixTypeIndex_DualBrake;
                    }
                    else if (ViewModel.CurrentModel.DualElecMotors)
                    {
                        _mixTypeIndex = MixTypeIndex_MOA;
                    }
                    else
                    {
                        _mixTypeIndex = MixTypeIndex_Inhibit;
                    }
                }

                return _mixTypeIndex;
            }

            set
            {
                // Clears both mixing modes, not just the previous one. Both aux channels are reset
                // to defaults, both flags and channel numbers are zeroed, and
                // ThrottleBrakeChannels is cut down to a single entry.
                if (value != _mixTypeIndex)
                {
                    _mixTypeIndex = value;

                    // clear all associated states before switching:
                    ResetChannel(ViewModel.CurrentModel.DualFrontMotorAuxChannel);
                    ResetChannel(ViewModel.CurrentModel.IndependentBrakeAuxChannel);
                    
                    ViewModel.CurrentModel.IndependentBrake = false;
                    ViewModel.CurrentModel.IndependentBrakeAuxChannel = 0;
                    ViewModel.CurrentModel.DualElecMotors = false;
                    ViewModel.CurrentModel.DualFrontMotorAuxChannel = 0;

                    // Removes entries from the end until one remains; an empty list is left as it
                    // is.
                    while (ViewModel.CurrentModel.ThrottleBrakeChannels.Count > 1)
                    {
                        ViewModel.CurrentModel.ThrottleBrakeChannels.RemoveAt(ViewModel.CurrentModel.ThrottleBrakeChannels.Count - 1);
                    }

                    // Determine the type of mixing to be applied:
                    FeatureEnumerator featureEnumerator =
                         new FeatureEnumerator(this.Resources, ViewModel.CurrentModel, operates_on_children_configurables_instead_of_configurables: false);

                    // The enumerator was built after the reset, from the cleared model. The chosen
                    // mode takes the first free aux channel the enumerator reports and registers
                    // it in ThrottleBrakeChannels. Inhibit leaves both modes off.
                    if (_mixTypeIndex == MixTypeIndex_DualBrake)
                    {
                        ViewModel.CurrentModel.IndependentBrake = true;
                        ViewModel.CurrentModel.IndependentBrakeAuxChannel = featureEnumerator.FirstAvailableAuxChannel();
                        Model.TryAddChannel(ViewModel.CurrentModel.IndependentBrake, ViewModel.CurrentModel.ThrottleBrakeChannels, ViewModel.CurrentModel.IndependentBrakeAuxChannel);
                    }
                    else if (_mixTypeIndex == MixTypeIndex_MOA)
                    {
                        ViewModel.CurrentModel.DualElecMotors = true;
                        ViewModel.CurrentModel.DualFrontMotorAuxChannel = featureEnumerator.FirstAvailableAuxChannel();
                        Model.TryAddChannel(ViewModel.CurrentModel.DualElecMotors, ViewModel.CurrentModel.ThrottleBrakeChannels, ViewModel.CurrentModel.DualFrontMotorAuxChannel);
                    }

                    // The refresh order lets the target spinner list the new channel before
                    // ApplySettings selects it. The getter call inside ApplySettings returns the
                    // value just set rather than deriving it again.
                    RebuildChannelsList();
                    UpdateTargetSpinner();
                    ApplySettings();

                    UpdateLayoutVisibility();
                }
            }
        }

        /// <summary>
        /// Maps the active mode's aux channel to a spinner row. Inhibit uses aux 0, which AuxToI
        /// maps to row 0.
        /// </summary>
        private int GetTargetIndex()
        {
            int auxChannel;
            if (_mixTypeIndex == MixTypeIndex_DualBrake)
            {
                auxChannel = ViewModel.CurrentModel.IndependentBrakeAuxChannel;
            }
            else if (_mixTypeIndex == MixTypeIndex_MOA)
            {
                auxChannel = ViewModel.CurrentModel.DualFrontMotorAuxChannel;
            }
            else
            {
                auxChannel = 0;
            }

            return AuxToI(auxChannel);
        }

        /// <summary>
        /// Pushes model and drive-mode values into every control. When the view is created, this
        /// call to the getter is what first sets _mixTypeIndex.
        /// </summary>
        private void ApplySettings()
        {
            _updateInProgress = true;
            _mixTypeSpinner.SetSelection(this.MixTypeIndex);
            _currentTargetIndex = GetTargetIndex();
            _targetSpinner.SetSelection(_currentTargetIndex);
            _AwdFrontPowerDistributionSlider.CurrentValue = ViewModel.Values.AwdFrontPowerDistribution;
            _AwdOtfButton.SelectedTrimmer = ViewModel.Values.AwdOtfButton;
            _updateInProgress = false;
        }

        private void RegisterEventHandlers()
        {
            _AwdFrontPowerDistributionSlider.CurrentValueChanged += (s, a) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.AwdFrontPowerDistribution = (int)_AwdFrontPowerDistributionSlider.CurrentValue;
            };

            _AwdOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                if (_updateInProgress)
                {
                    return;
                }

                ViewModel.Values.AwdOtfButton = _AwdOtfButton.SelectedTrimmer;
            };
        }

        private void WireUpDriveModeChanged()
        {
            _dmManager = IoC.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated += HandleDriveModeActivated;
        }

        /// <summary>
        /// UpdateDriveModeValues runs on whichever thread raises the event; only the control
        /// updates are marshalled to the UI thread.
        /// </summary>
        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            ViewModel.UpdateDriveModeValues();

            (this.Activity as Android.App.Activity).RunOnUiThread(() =>
            {
                ApplySettings();
            });
        }


        /// <summary>
        /// Adds one before calling the service, matching the feature numbering used by ChannelDesc.
        /// </summary>
        private void ResetChannel(int auxChannel)
        {
            if (_cp != null)
            {
                _cp.ResetAuxChannelToDefaults(auxChannel + 1);
            }
        }
    }
}
