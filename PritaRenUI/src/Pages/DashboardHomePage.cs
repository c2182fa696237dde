/*
 * Hosts the dashboard home screen: it inflates its layout, fills the steering and throttle trim
 * sliders and the three rate labels from the view model, and keeps them current. It does this by
 * listening to property changes on MonitorStatus and CurrentModel and to drive-mode activation
 * from DriveModeManager. Change notifications are pushed onto the UI thread before any widget is
 * touched. OnCreateView sets everything up in a fixed order, and OnDestroyView removes the
 * subscriptions again. A tap on the battery indicator switches it between two display types and
 * stores the choice in SystemSettings.
 */
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Application = Android.App.Application;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Widgets;
using PritaRen.UI.Views;
using _Microsoft.Android.Resource.Designer;
using PritaRen.Core.Services;
using PritaRen.UI.Common;
using PritaRen.Core;

namespace PritaRen.UI.Pages
{
    [Register("pritaren.ui.fragments.DashboardHomePage")]
    internal class DashboardHomePage : DashboardPageBase<DashboardHomeViewModel>
    {
        /// <summary>
        /// Dotted property paths for the three rates. They are built on the first CurrentModel
        /// change and compared with PropertyName. An empty value means they have not been built
        /// yet.
        /// </summary>
        private string _steeringRateName = string.Empty;
        private string _throttleRateName = string.Empty;
        private string _brakeRateName = string.Empty;

        /// <summary>
        /// Nullable because it is only resolved in OnCreateView. OnDestroyView checks it before
        /// unsubscribing.
        /// </summary>
        private DriveModeManager? _dmManager;

        private BatteryIndicator _battery;

        // Widgets
        private TimersWidget _timersWidget;
        private MonitorSlider _steeringTrim;
        private MonitorSlider _throttleTrim;
        private TextView _steeringRate;
        private TextView _throttleRate;
        private TextView _brakeRate;

        public DashboardHomePage() : base(string.Empty)
        {
        }

        public DashboardHomePage(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle? savedInstanceState)
        {
            // The base call comes first so the base page is ready before this page reads
            // ViewModel.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflate the layout for this fragment.
            MainView = inflater.Inflate(Resource.Layout.DashboardHome, null);

            // FindControls must run first, because every later step uses the widget fields it
            // fills.
            FindControls(MainView);
            ApplySettings();
            // Removing a handler before adding it keeps at most one subscription per handler if
            // OnCreateView runs again on the same instance. The same pattern is used for
            // DriveModeManager below.
            RegisterEventHandlers();
            SetupBrakeStringService(MainView);
            // Runs after ApplySettings and only changes panel visibility, so rate texts are
            // already set on panels that become visible.
            ChangeRatePanelVisibility(MainView);

            // Initialize Battery indicator with whatever type is selected
            InitializeBatteryIndicator();

            // Resolved on every view creation. It is kept in a field so OnDestroyView can
            // unsubscribe from the same instance.
            _dmManager = IoC.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated -= HandleDriveModeActivated;
            _dmManager.DriveModeActivated += HandleDriveModeActivated;

            return MainView;
        }

        /// <summary>
        /// The null-forgiving lookups assume every id exists in the DashboardHome layout. A missing
        /// id leaves a null field that fails later on first use.
        /// </summary>
        private void FindControls(View view)
        {
            // Widgets
            _timersWidget = view.FindViewById<TimersWidget>(Resource.Id.TimersWidget)!;

            _steeringTrim = view.FindViewById<MonitorSlider>(Resource.Id.DashboardHomeSteeringTrim)!;
            _throttleTrim = view.FindViewById<MonitorSlider>(Resource.Id.DashboardHomeThrottleTrim)!;
            _steeringRate = view.FindViewById<TextView>(Resource.Id.DashboardHomeSteeringRate)!;
            _throttleRate = view.FindViewById<TextView>(Resource.Id.DashboardHomeThrottleRate)!;
            _brakeRate = view.FindViewById<TextView>(Resource.Id.DashboardHomeBrakeRate)!;
            _battery = view.FindViewById<BatteryIndicator>(Resource.Id.DashboardHomeBattery)!;
        }

        /// <summary>
        /// Copies current values into all five widgets. It runs once at creation and again after
        /// each drive-mode activation, when every rate may have changed at once.
        /// </summary>
        private void ApplySettings()
        {
            _steeringTrim.CurrentPercent = ViewModel.MonitorStatus.SteeringCurrentTrim;
            _throttleTrim.CurrentPercent = ViewModel.MonitorStatus.ThrottleCurrentTrim;
            _steeringRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.Steering.Rate}";
            _throttleRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate}";
            _brakeRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.BrakeRate}";
        }

        private void RegisterEventHandlers()
        {
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;

            ViewModel.CurrentModel.PropertyChanged -= CurrentModel_PropertyChanged;
            ViewModel.CurrentModel.PropertyChanged += CurrentModel_PropertyChanged;
        }

        /// <summary>
        /// nameof yields only the last member name, so the segments are joined by hand, e.g.
        /// "CurrentDriveMode" + "." + "Steering" + "." + "Rate" gives
        /// "CurrentDriveMode.Steering.Rate". The model must raise PropertyChanged with exactly
        /// these dotted paths for the labels to update.
        /// </summary>
        private void CurrentModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(_steeringRateName))
            {
                string CurrentDriveMode = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode)}";
                string Steering = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode.Steering)}";
                string SteeringRate = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode.Steering.Rate)}";
                string ThrottleBrake = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake)}";
                string ThrottleRate = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate)}";
                string BrakeRate = $"{nameof(ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.BrakeRate)}";
                _steeringRateName = $"{CurrentDriveMode}.{Steering}.{SteeringRate}";
                _throttleRateName = $"{CurrentDriveMode}.{ThrottleBrake}.{ThrottleRate}";
                _brakeRateName = $"{CurrentDriveMode}.{ThrottleBrake}.{BrakeRate}";
            }

            // The event may be raised off the UI thread, so the label update is posted to the
            // application's synchronization context. Property names matching none of the three
            // paths are ignored.
            Application.SynchronizationContext.Post(_ =>
            {
                if (e.PropertyName == _steeringRateName)
                {
                    this._steeringRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.Steering.Rate}";
                }
                else if (e.PropertyName == _throttleRateName)
                {
                    this._throttleRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate}";
                }
                else if(e.PropertyName == _brakeRateName)
                {
                    this._brakeRate.Text = $"{ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.BrakeRate}";
                }
            }, null);
        }

        /// <summary>
        /// MonitorStatus raises plain property names, so a single nameof matches directly without a
        /// built path.
        /// </summary>
        private void MonitorStatus_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Application.SynchronizationContext.Post(_ =>
            {
                if (e.PropertyName == nameof(ViewModel.MonitorStatus.SteeringCurrentTrim))
                {
                    _steeringTrim.CurrentPercent = ViewModel.MonitorStatus.SteeringCurrentTrim;
                }
                else if (e.PropertyName == nameof(ViewModel.MonitorStatus.ThrottleCurrentTrim))
                {
                    _throttleTrim.CurrentPercent = ViewModel.MonitorStatus.ThrottleCurrentTrim;
                }
            }, null);
        }

        /// <summary>
        /// The brake label text comes from the service's formatting of the BrakeRate string
        /// resource rather than from the layout.
        /// </summary>
        private void SetupBrakeStringService(View view)
        {
            ModelFeatureStringService formatter = IoC.Resolve<ModelFeatureStringService>();

            TextView brakeRateTitle = view.FindViewById<TextView>(Resource.Id.DashboardHomeBrakeRateLabel)!;
            brakeRateTitle.Text = formatter.FormatBrakeString(Resource.String.BrakeRate);
        }

        /// <summary>
        /// Unsubscribing stops the long-lived view model and DriveModeManager from calling into
        /// this fragment's views after they are destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            _battery.DestroyView();
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.CurrentModel.PropertyChanged -= CurrentModel_PropertyChanged;
            if(_dmManager is not null)
            {
                _dmManager.DriveModeActivated -= HandleDriveModeActivated;
            }
            base.OnDestroyView();
        }

        /// <summary>
        /// Drive-mode activation arrives on an arbitrary thread, so the refresh runs through
        /// RunOnUiThread. This requires the fragment to still be attached to an Activity.
        /// </summary>
        private void HandleDriveModeActivated(object? sender, EventArgs e)
        {
            // We need to invoke this on UI Thread or it DIES
            Activity!.RunOnUiThread(() =>
            {
                this.ApplySettings();
            });
        }
        /// <summary>
        /// For motorcycle-capable vehicles, the throttle panel and the brake separator are shown,
        /// and the brake panel and battery separator are hidden. Otherwise the throttle panel and
        /// brake separator are shown only when a throttle-rate on-the-fly button is assigned, and
        /// every other panel keeps its layout default.
        /// </summary>
        private void ChangeRatePanelVisibility(View view)
        {
            if (ViewModel.CurrentModel.VehicleSupportsMotorcycle)
            {
                LinearLayout throttleRatePanel = view.FindViewById<LinearLayout>(Resource.Id.DashboardHomeThrottleRatePanel)!;
                throttleRatePanel.Visibility = ViewStates.Visible;
                ImageView brakeRateSeparator = view.FindViewById<ImageView>(Resource.Id.DashboardHomeBrakeRatePanelSeparator)!;
                brakeRateSeparator.Visibility = ViewStates.Visible;

                LinearLayout brakeRatePanel = view.FindViewById<LinearLayout>(Resource.Id.DashboardHomeBrakeRatePanel)!;
                brakeRatePanel.Visibility = ViewStates.Gone;
                ImageView batteryPanelseparator = view.FindViewById<ImageView>(Resource.Id.DashboardHomeBatteryPanelSeparator)!;
                batteryPanelseparator.Visibility = ViewStates.Gone;
            }
            else
            {
                if (ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRateOtfButton != Core.Models.Trimmer.None)
                {
                    LinearLayout throttleRatePanel = view.FindViewById<LinearLayout>(Resource.Id.DashboardHomeThrottleRatePanel)!;
                    throttleRatePanel.Visibility = ViewStates.Visible;
                    ImageView brakeRateSeparator = view.FindViewById<ImageView>(Resource.Id.DashboardHomeBrakeRatePanelSeparator)!;
                    brakeRateSeparator.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Restores the display type saved in SystemSettings before any touch can change it.
        /// </summary>
        private void InitializeBatteryIndicator()
        {
            _battery.Touch += HandleBatteryIndicatorTouch;
            _battery.DisplayType = ViewModel.SystemSettings.BatteryIndicatorDisplayType;
        }

        /// <summary>
        /// Reacting only to Down toggles once per tap, not again on move or up. VehiclePercentage
        /// becomes MonitorVoltage, and any other value becomes VehiclePercentage. The new value is
        /// written back to SystemSettings so the next page creation starts with it.
        /// </summary>
        private void HandleBatteryIndicatorTouch(object? sender, View.TouchEventArgs args)
        {
            if (args.Event.Action == MotionEventActions.Down)
            {
                _battery.DisplayType = _battery.DisplayType == Core.Models.BatteryIndicatorDisplay.VehiclePercentage ? Core.Models.BatteryIndicatorDisplay.MonitorVoltage : Core.Models.BatteryIndicatorDisplay.VehiclePercentage;
                ViewModel.SystemSettings.BatteryIndicatorDisplayType = _battery.DisplayType;
            }
        }
    }
}
