/*
 * Shows the AVC settings: an enable switch plus steering, throttle and priority sliders, each
 * paired with a trimmer button. OnCreateView finds the widgets, copies values from the view model
 * into them, then hooks handlers that write widget changes straight back. The enabled state lives
 * in both CurrentModel.AvcActive and Values.Enabled, and ApplySettings makes Values.Enabled follow
 * the model. The controls layout is visible only while AvcActive is true.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Views;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;
using Common = PritaRen.UI.Common;
using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.SetupAvcFragment")]
    public class SetupAvcFragment : PritaRenFragmentBase<SetupAvcViewModel>
	{
        private Switch _enabledSwitch;
        private Slider _steeringSlider;
        private Slider _throttleSlider;
        private Slider _prioritySlider;
        private TrimmerButton _SteeringOtfButton;
        private TrimmerButton _ThrottleOtfButton;
        private TrimmerButton _PriorityOtfButton;
        /// <summary>
        /// Holds the gain, priority and trimmer controls; it is hidden while AVC is disabled.
        /// </summary>
        private LinearLayout _controlsLayout;

        public SetupAvcFragment(string jsonParams) : base(jsonParams) { }

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = inflater.Inflate(Resource.Layout.SetupAvc, (ViewGroup)null);

            FindViews(MainView);

            // Runs before the handlers are attached, so filling the widgets here writes nothing
            // back to the model.
            ApplySettings();

            RegisterEventHandlers();

            UpdateVisibility();

			return MainView;
		}

		private void FindViews(View view)
        {
            _enabledSwitch = MainView.FindViewById<Switch>(Resource.Id.AvcEnabledSwitch);
            _controlsLayout = MainView.FindViewById<LinearLayout>(Resource.Id.ControlsLayout);
            _steeringSlider = MainView.FindViewById<Slider>(Resource.Id.SteeringGainSlider);
            _throttleSlider = MainView.FindViewById<Slider>(Resource.Id.ThrottleGainSlider);
            _prioritySlider = MainView.FindViewById<Slider>(Resource.Id.PrioritySlider);
            _SteeringOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.SteeringOtfButton);
            _ThrottleOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.ThrottleOtfButton);
            _PriorityOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.PriorityOtfButton);
        }

        private void ApplySettings()
        {
            // The model's AvcActive flag wins when the two enabled states disagree.
            if (ViewModel.CurrentModel.AvcActive != ViewModel.Values.Enabled)
            {
                ViewModel.Values.Enabled = ViewModel.CurrentModel.AvcActive;
            }

            _enabledSwitch.Checked = ViewModel.Values.Enabled;
            _steeringSlider.CurrentValue = ViewModel.Values.SteeringGain;
            _throttleSlider.CurrentValue = ViewModel.Values.ThrottleGain;
            _prioritySlider.CurrentValue = ViewModel.Values.Priority;
            _SteeringOtfButton.SelectedTrimmer = ViewModel.Values.SteeringOtfButton;
            _ThrottleOtfButton.SelectedTrimmer = ViewModel.Values.ThrottleOtfButton;
            _PriorityOtfButton.SelectedTrimmer = ViewModel.Values.PriorityOtfButton;
        }

        private void RegisterEventHandlers()
        {
            // Uses Click rather than a checked-change event, so only user taps reach it; both
            // copies of the enabled state are updated before the layout is refreshed.
            _enabledSwitch.Click += (s, a) =>
            {
                ViewModel.CurrentModel.AvcActive = _enabledSwitch.Checked;
                ViewModel.Values.Enabled = _enabledSwitch.Checked;
                UpdateVisibility();
            };

            _steeringSlider.CurrentValueChanged += (s, a) =>
            {
                // The cast truncates the slider value toward zero.
                ViewModel.Values.SteeringGain = (int)_steeringSlider.CurrentValue;
            };

            _throttleSlider.CurrentValueChanged += (s, a) =>
            {
                ViewModel.Values.ThrottleGain = (int)_throttleSlider.CurrentValue;
            };

            _prioritySlider.CurrentValueChanged += (s, a) =>
            {
                ViewModel.Values.Priority = (int)_prioritySlider.CurrentValue;
            };


            _SteeringOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                ViewModel.Values.SteeringOtfButton = _SteeringOtfButton.SelectedTrimmer;
            };

            _ThrottleOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                ViewModel.Values.ThrottleOtfButton = _ThrottleOtfButton.SelectedTrimmer;
            };

            _PriorityOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                ViewModel.Values.PriorityOtfButton = _PriorityOtfButton.SelectedTrimmer;
            };
        }

        public override void OnDestroyView()
		{
			base.OnDestroyView();
		}

        private void UpdateVisibility()
        {
            // Guarded in case the layout has no ControlsLayout view, in which case FindViewById
            // yields null.
            if (_controlsLayout != null)
            {
                // Hidden with Gone, so the controls take no space while AVC is off.
                _controlsLayout.Visibility = ViewModel.CurrentModel.AvcActive ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
