/*
 * Builds the dashboard's setup menu: it inflates a layout, wires its buttons to open editing
 * fragments, a dialog or activities, and packs the visible feature buttons into seven rows of
 * three. OnCreateView runs the steps in a fixed order, and FindControls must come first because
 * the later steps dereference the button fields with the null-forgiving operator. For models with
 * telemetry, a one-second timer and the MonitorStatus text-gen event together decide whether the
 * text-gen and forward-programming buttons are visible and what the text-gen label says. Both
 * paths post their UI work to Application.SynchronizationContext, because timer callbacks run on a
 * thread-pool thread. OnResume and OnPause attach and detach the event and restart or stop the
 * timer, and OnDestroyView disposes the timer.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.FwdPgm;
using System.ComponentModel;
using _Microsoft.Android.Resource.Designer;
using Application = Android.App.Application;

namespace PritaRen.UI.Pages
{
    /// <summary>
    /// This fragment provides access to all the subordinate editing fragments
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardSetupPage")]
    public class DashboardSetupPage : DashboardPageBase<DashboardSetupViewModel>
    {
        /// <summary>
        /// Created only when the current model supports telemetry; otherwise it stays null and the
        /// later ?. calls do nothing.
        /// </summary>
        private System.Threading.Timer? _telemTimer;
        /// <summary>
        /// Milliseconds, used as both the first due time and the repeat period of the timer.
        /// </summary>
        private const int INIT_TIMER_INTERVAL = 1000;

        /// <summary>
        /// Filled by FindControls from the inflated layout; null until OnCreateView has run.
        /// </summary>
        Button? _setupSteeringBtn;
        Button? _setupThrottleBrakeBtn;
        Button? _setupAuxSetupBtn;
        Button? _setupMotorcycleBtn;
        Button? _setupAlertsBtn;
        Button? _setupAudioEventsBtn;
        Button? _setupAvcBtn;
        Button? _setupBindingBtn;
        Button? _setupDriveModesBtn;
        Button? _setupLightsBtn;
        Button? _setupMappingsBtn;
        Button? _setupMixesBtn;
        Button? _setupRossBtn;
        Button? _setupTelemetryBtn;
        Button? _setupTelemetryGaugesBtn;
        Button? _setupTimersBtn;
        Button? _setupTextGenBtn;
        Button? _setupUpdaterBtn;

        Button? _showRfActivityBtn;
        Button? _showModelSetupBtn;
        Button? _showSettingsBtn;
        Button? _showFwdPgmBtn;
        Button? _setupLaunchControlBtn;
        Button? _setupVirtualSwitchesBtn;
        Button? _showFactoryTest;
        Button? _showComplianceTest;
        Button? _showDebugTest;
        /// <summary>
        /// Re-entrancy flag set around the post in OnTextGenUpdate; while it is set, further
        /// updates only refresh the timestamp and return.
        /// </summary>
        bool _isInEvent = false;

        /// <summary>
        /// Seven row layouts filled by EnableFeatures; at three buttons per row they hold at most
        /// 21 visible buttons.
        /// </summary>
        LinearLayout[] _rows;
        /// <summary>
        /// Placement cursor for the next free slot: row index 0 to 6 into _rows.
        /// </summary>
        int _currentRow;
        /// <summary>
        /// Column within the current row, 0 to 2; reaching 3 wraps to the next row.
        /// </summary>
        int _currentCol;
        /// <summary>
        /// Last visibility passed to UpdateTextGenButton, read by the timer and OnTextGenUpdate
        /// without touching the view.
        /// </summary>
        bool _setupTextGenBtnVisible;
        /// <summary>
        /// Last visibility recorded by UpdateFwdPgmButton; the timer posts a change only when this
        /// differs from TelemetryIsActive.
        /// </summary>
        bool _setupFwdPgmBtnVisible;
        /// <summary>
        /// If no text-gen update arrives within this span, the timer hides the text-gen button.
        /// </summary>
        TimeSpan _textGenTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Time of the last text-gen update, refreshed by OnTextGenUpdate and compared against
        /// _textGenTimeout on every tick.
        /// </summary>
        DateTime _textGenTimestamp = DateTime.Now;

        /// <summary>
        /// Parameterless constructor passes an empty parameter string to the base; Android
        /// fragments need a public no-argument constructor to be recreated.
        /// </summary>
        public DashboardSetupPage() : base(string.Empty)
        {
        }

        public DashboardSetupPage(string jsonParams) : base(jsonParams)
        {
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Base setup runs first so that ViewModel is available to the steps below.
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.DashboardSetup, null);

            // Order matters: the buttons must be found before handlers are attached, visibility is
            // set, and the feature rows are packed.
            FindControls(MainView);
            RegisterEventHandlers();
            SetupAuxButtons(MainView);
            EnableFeatures(MainView);
            ShowVersionNumber(MainView);
            SetupRFActivityButton(MainView);

            // Resolves the label formatter from the IoC container and rewrites the throttle/brake
            // button text; the lookup uses the same view id as _setupThrottleBrakeBtn.
            var featureStrings = Globals.IoC.Resolve<ModelFeatureStringService>();
            var setupThrottleBrakeBtn = MainView!.FindViewById<Button>(Resource.Id.DashboardSetupThrottleBrake);
            setupThrottleBrakeBtn.Text = featureStrings.FormatBrakeString(Resource.String.DashboardSetupThrottleBrake);

            // Start the timeout timer to look for text generation button activity
            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // First tick after 1000 ms and then every 1000 ms, on a thread-pool thread, so the
                // tick body only posts UI changes.
                _telemTimer = new System.Threading.Timer(TelemetryTimerTick, null, INIT_TIMER_INTERVAL, INIT_TIMER_INTERVAL);
            }

            return MainView;
        }

        /// <summary>
        /// Disposing and nulling the timer stops ticks from touching views that are being torn
        /// down.
        /// </summary>
        public override void OnDestroyView()
        {
            // Kill the text gen timeout timer
            _telemTimer?.Dispose();
            _telemTimer = null;

            base.OnDestroyView();
        }

        void FindControls(View view)
        {
            // FindViewById returns null when an id is missing from the layout, and the later !
            // dereferences would then throw.
            _setupSteeringBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupSteering);
            _setupThrottleBrakeBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupThrottleBrake);
            _setupAuxSetupBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupAuxSettings);
            _setupMotorcycleBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupMotorcycle);

            _setupAlertsBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupAlerts);
            _setupAudioEventsBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupAudioEvents);
            _setupAvcBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupAvc);
            _setupBindingBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupBinding);
            _setupDriveModesBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupDriveModes);
            _setupMappingsBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupMappings);
            _setupLightsBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupLights);
            _setupMixesBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupMixes);
            _setupRossBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupRoss);
            _setupTelemetryBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupTelemetry);
            _setupTelemetryGaugesBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupTelemetryGauges);
            _setupTimersBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupTimers);
            // Looked up again in EnableFeatures, where its click handler is attached only for
            // telemetry models.
            _setupTextGenBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupTextGen);
            _setupUpdaterBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupUpdater);

            _showRfActivityBtn = view.FindViewById<Button>(Resource.Id.DashboardShowRfActivity);
            _showModelSetupBtn = view.FindViewById<Button>(Resource.Id.DashboardShowModelSetup);
            _showSettingsBtn = view.FindViewById<Button>(Resource.Id.DashboardShowSettings);
            _setupLaunchControlBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupLaunchControl);
            _setupVirtualSwitchesBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupVirtualSwitches);
            _showFactoryTest = view.FindViewById<Button>(Resource.Id.DashboardSetupFactoryTest);
            _showComplianceTest = view.FindViewById<Button>(Resource.Id.DashboardSetupCompliance);
            _showDebugTest = view.FindViewById<Button>(Resource.Id.DashboardTestFragment);
        }

        void RegisterEventHandlers()
        {
            // Each button opens its editor through ShowFragment with a fixed FragmentId; handlers
            // are attached once per inflated view.
            _setupSteeringBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupSteering); };
            _setupThrottleBrakeBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupThrottleBrake); };
            _setupAuxSetupBtn!.Click += (s, a) => { ShowFragment(FragmentId.DashboardSetupAux); };
            _setupMotorcycleBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupMotorcycle); };
            _setupAlertsBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupAlerts); };
            _setupAudioEventsBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupAudioEvents); };
            _setupAvcBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupAvc); };
            _setupBindingBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupBinding); };
            _setupDriveModesBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupDriveModes); };
            _setupMappingsBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupMappings); };
            _setupLightsBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupLights); };
            _setupMixesBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupMixes); };
            _setupRossBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupRoss); };
            _setupTelemetryBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupTelemetry); };
            _setupTelemetryGaugesBtn!.Click += (sender, args) => { ShowFragment(FragmentId.TelemetryGauges); };
            _setupTimersBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupTimers); };
            _setupUpdaterBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupUpdater); };

            // Model setup goes through ShowModelSetup in Full mode rather than a FragmentId.
            _showModelSetupBtn!.Click += (sender, args) => { ShowModelSetup(SetupMode.Full); };
            _showSettingsBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupSettings); };
            // These four buttons delegate to the handler methods below, which open a dialog, a
            // fragment or activities.
            _showRfActivityBtn!.Click += (sender, args) => { HandleRFActivityButtonClicked(sender, args); };
            _setupVirtualSwitchesBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupVirtualSwitches); };
            _setupLaunchControlBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupLaunchControl); };
            _showFactoryTest!.Click += (sender, args) => { HandleFactoryTestButtonClicked(sender, args); };
            _showComplianceTest!.Click += (sender, args) => { HandleComplianceTestButtonClicked(sender, args); };
            _showDebugTest!.Click += (sender, args) => { HandleDebugButtonClicked(sender, args); };
        }

        public override void OnResume()
        {
            // After the base resume, the text-gen subscription and the timer are restored for
            // telemetry models only.
            base.OnResume();

            // Check the text gen button status
            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // Removing before adding keeps a single subscription even if OnResume runs twice
                // without an OnPause; removing a handler that is not attached has no effect on a
                // C# event.
                ViewModel.MonitorStatus.TetxtGenPropertyChanged -= OnTextGenUpdate;
                ViewModel.MonitorStatus.TetxtGenPropertyChanged += OnTextGenUpdate;

                // Restart the timer
                _telemTimer?.Change(INIT_TIMER_INTERVAL, INIT_TIMER_INTERVAL);
            }
        }

        public override void OnPause()
        {
            // Unsubscribes unconditionally; for non-telemetry models the handler was never added
            // and the removal is a no-op.
            base.OnPause();

            ViewModel.MonitorStatus.TetxtGenPropertyChanged -= OnTextGenUpdate;

            // Kill the timer
            _telemTimer?.Change(-1, -1);
        }

        /// <summary>
        /// Called when the TextGen data is received and updated
        /// </summary>
        void OnTextGenUpdate(object? sender, PropertyChangedEventArgs e)
        {
            // Update the timestamp
            _textGenTimestamp = DateTime.Now;

            // Returns while a post is being queued, so overlapping notifications do not queue
            // extra updates.
            if (_isInEvent)
            {
                return;
            }

            // Prevent feedback loop
            if (_setupTextGenBtnVisible)
            {
                // When the button is already shown and its text equals the first text-gen line,
                // there is nothing to change and no post is made.
                var currentText = _setupTextGenBtn!.Text;
                var newText = ViewModel.MonitorStatus.TextGenData.Line(0);
                if (currentText.Equals(newText))
                {
                    return;
                }
            }

            _isInEvent = true;
            // The button update runs later on the UI thread; it shows the button and copies the
            // first text-gen line into its label.
            Application.SynchronizationContext.Post(_ => UpdateTextGenButton(true), null);
            _isInEvent = false;
        }

        private void TelemetryTimerTick(object? o)
        {
            // Example: the last update came at 12.0 s and the tick runs at 17.5 s, so 5.5 s
            // exceeds the 5 s timeout and the button is hidden; with one-second ticks, hiding
            // happens within about a second after the timeout.
            if (_setupTextGenBtnVisible && DateTime.Now - _textGenTimestamp > _textGenTimeout)
            {
                // Fire a PropertyChanged event so that the button will be hidden
                Application.SynchronizationContext.Post(_ =>
                {
                    // Clears the received flag before hiding, on the UI thread, so the view model
                    // and the button agree.
                    ViewModel.MonitorStatus.TextGenReceived = false;
                    UpdateTextGenButton(false);
                }, null);
            }

            // Posts only when forward programming applies to this model and the recorded
            // visibility differs from the telemetry state, so steady state causes no UI work.
            if (Globals.Features.ForwardProgrammingSupported && ViewModel.CurrentModel.RxCapabilities != 0
                                                              && _setupFwdPgmBtnVisible != ViewModel.MonitorStatus.TelemetryIsActive)
            {
                Application.SynchronizationContext.Post(_ => UpdateFwdPgmButton(ViewModel.MonitorStatus.TelemetryIsActive), null);
            }
        }

        private void EnableFeatures(View view)
        {
            // Rows 1 to 7 from the layout; buttons are appended into them in the order of the
            // calls below.
            _rows = new LinearLayout[7];

            _rows[0] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow1);
            _rows[1] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow2);
            _rows[2] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow3);
            _rows[3] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow4);
            _rows[4] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow5);
            _rows[5] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow6);
            _rows[6] = view.FindViewById<LinearLayout>(Resource.Id.DashboardSetupRow7);

            // The cursor starts at the first slot of the first row each time the view is built.
            _currentRow = 0;
            _currentCol = 0;

            // Call order defines screen order; buttons passed with false are hidden and take no
            // slot, so when AVC is hidden, Binding moves into row 0, column 2.
            UpdateRowAndCol(true, _setupAlertsBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(true, _setupAudioEventsBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(ViewModel.ShowAVCButton, _setupAvcBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(true, _setupBindingBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(true, _setupDriveModesBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(true, _setupLaunchControlBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(Globals.Features.LEDLightsSupported, _setupLightsBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(true, _setupMappingsBtn!, _rows, ref _currentRow, ref _currentCol);
            // For motorcycle models the mixes button is not placed into any row.
            if (!ViewModel.CurrentModel.VehicleSupportsMotorcycle)
            {
                // Mixes are hidden for motorcycles
                UpdateRowAndCol(true, _setupMixesBtn!, _rows, ref _currentRow, ref _currentCol);
            }

            UpdateRowAndCol(ViewModel.CurrentModel.RossActive, _setupRossBtn!, _rows, ref _currentRow, ref _currentCol);

            UpdateRowAndCol(Globals.Features.QuickSleepSupported, _showRfActivityBtn!, _rows, ref _currentRow, ref _currentCol);

            UpdateRowAndCol(ViewModel.CurrentModel.SupportsTelemetry, _setupTelemetryBtn!, _rows, ref _currentRow, ref _currentCol);

            // When gauge pages are unsupported, the gauges button is still passed with false so
            // that it is hidden and takes no slot.
            if (Globals.Features.TelemetryGaugePagesSupported)
            {
                UpdateRowAndCol(ViewModel.CurrentModel.SupportsTelemetry, _setupTelemetryGaugesBtn!, _rows, ref _currentRow, ref _currentCol);
            }
            else
            {
                UpdateRowAndCol(false, _setupTelemetryGaugesBtn!, _rows, ref _currentRow, ref _currentCol);
            }
            UpdateRowAndCol(true, _setupTimersBtn!, _rows, ref _currentRow, ref _currentCol);
            UpdateRowAndCol(Globals.Features.VirtualSwitchesSupported, _setupVirtualSwitchesBtn!, _rows, ref _currentRow, ref _currentCol);

            // Setup the text gen button last because it is the only element
            // with a variable name and visibility
            
            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // The forward-programming button is fetched and wired only here; for other models
                // _showFwdPgmBtn stays null.
                if (Globals.Features.ForwardProgrammingSupported && ViewModel.CurrentModel.RxCapabilities != 0)
                {
                    _showFwdPgmBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupFwdPgm);
                    _showFwdPgmBtn!.Click += (sender, args) => { HandleFwdPgmButtonClicked(sender, args); };
                    UpdateRowAndCol(true, _showFwdPgmBtn, _rows, ref _currentRow, ref _currentCol);
                    // Placed with true so it always takes a slot, then its real visibility follows
                    // TelemetryIsActive; a hidden one leaves its slot in the row empty.
                    UpdateFwdPgmButton(ViewModel.MonitorStatus.TelemetryIsActive);
                }

                // Same view id as in FindControls; the click handler is attached here only for
                // telemetry models.
                _setupTextGenBtn = view.FindViewById<Button>(Resource.Id.DashboardSetupTextGen);

                _setupTextGenBtn!.Click += (sender, args) => { ShowFragment(FragmentId.DashboardSetupTextGen); };

                // Placed last and always given a slot, even when UpdateTextGenButton then hides
                // it.
                UpdateRowAndCol(true, _setupTextGenBtn, _rows, ref _currentRow, ref _currentCol);
                UpdateTextGenButton(ViewModel.MonitorStatus.TextGenReceived);
            }
        }

        /// <summary>
        /// Shows or hides the forward-programming button and records the state the timer compares
        /// against; the state is recorded only when the feature is supported.
        /// </summary>
        private void UpdateFwdPgmButton(bool makeVisible)
        {
            if (Globals.Features.ForwardProgrammingSupported)
            {
                if (_showFwdPgmBtn != null)
                {
                    _showFwdPgmBtn.Visibility = makeVisible ? ViewStates.Visible : ViewStates.Gone;
                }
                _setupFwdPgmBtnVisible = makeVisible;
            }
            else
            {
                _showFwdPgmBtn!.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Copies the first text-gen line into the button only when it differs, then sets
        /// visibility; the visibility flag is recorded even when the button is null.
        /// </summary>
        private void UpdateTextGenButton(bool makeVisible)
        {
            if (_setupTextGenBtn != null)
            {
                var currentText = _setupTextGenBtn!.Text;
                var newText = ViewModel.MonitorStatus.TextGenData.Line(0);

                if (!currentText.Equals(newText))
                {
                    _setupTextGenBtn!.Text = newText;
                }

                if (makeVisible)
                {
                    _setupTextGenBtn!.Visibility = ViewStates.Visible;
                }
                else
                {
                    _setupTextGenBtn!.Visibility = ViewStates.Gone;
                }
            }

            _setupTextGenBtnVisible = makeVisible;
        }

        /// <summary>
        /// Hides inactive buttons without using a slot; an active button is moved into the cursor's
        /// row. Example: with the cursor at row 0, column 2, the button joins row 0, the column
        /// becomes 3, and the cursor wraps to row 1, column 0.
        /// </summary>
        void UpdateRowAndCol(bool active, Button btn, LinearLayout[] rows, ref int currentRow, ref int currentCol)
        {
            btn.Visibility = active ? ViewStates.Visible : ViewStates.Gone;

            if (active)
            {
                // Make sure that the button is not in a row already before adding it
                if (btn.Parent is ViewGroup parent)
                {
                    // A view can have only one parent, and AddView would throw if the button were
                    // still attached to its layout row.
                    parent.RemoveView(btn);
                }

                // Make sure everything is evenly spaced
                if (currentCol == 1 && btn.LayoutParameters != null)
                {
                    // Only the middle column gets 20-pixel side margins, so three buttons in a row
                    // are spaced evenly; the copy keeps the existing width and height.
                    var lp = new LinearLayout.LayoutParams(btn.LayoutParameters)
                    {
                        LeftMargin = 20,
                        RightMargin = 20,
                    };

                    btn.LayoutParameters = lp;
                }


                // Add and advance to the next field
                rows[currentRow].AddView(btn);
                if (++currentCol == 3)
                {
                    ++currentRow;
                    currentCol = 0;
                }
            }
        }

        private void SetupRFActivityButton(View view)
        {
        }

        private void HandleRFActivityButtonClicked(object sender, EventArgs e)
        {
            // Shows the RF activity dialog through the fragment manager under a fixed tag.
            var fragment = new DialogRFActivityFragment();
            fragment.Show(FragmentManager!, "RFActivityDialog");
        }

        private void HandleDebugButtonClicked(object sender, EventArgs e)
        {
            ShowFragment(FragmentId.DebugFragment);
        }

        private void HandleFwdPgmButtonClicked(object sender, EventArgs e)
        {
            // Needs the fragment to be attached to an Activity to build the intent.
            var fwdpgm = new Intent(Activity!, typeof(FwdPgmEditActivity));
            StartActivity(fwdpgm);
        }

        private void HandleFactoryTestButtonClicked(object sender, EventArgs e)
        {
            // The activity type is read from Globals at run time rather than named here.
            var fwdpgm = new Intent(Activity!, Globals.FactoryTestActivityType);
            StartActivity(fwdpgm);
        }

        private void HandleComplianceTestButtonClicked(object sender, EventArgs e)
        {
            var compAct = new Intent(Activity!, Globals.ComplianceActivityType);
            StartActivity(compAct);
        }

        void SetupAuxButtons(View view)
        {
            // Motorcycle models get one combined setup button in place of steering, throttle/brake
            // and aux.
            if (ViewModel.CurrentModel.VehicleSupportsMotorcycle)
            {
                _setupMotorcycleBtn!.Visibility = ViewStates.Visible;
                _setupSteeringBtn!.Visibility = ViewStates.Gone;
                _setupThrottleBrakeBtn!.Visibility = ViewStates.Gone;
                _setupAuxSetupBtn!.Visibility = ViewStates.Gone;
            }
            else
            {
                _setupMotorcycleBtn!.Visibility = ViewStates.Gone;
                _setupSteeringBtn!.Visibility = ViewStates.Visible;
                _setupThrottleBrakeBtn!.Visibility = ViewStates.Visible;

                // The aux button appears only when the model has at least one aux setting.
                if (ViewModel.CurrentModel.NumAuxSettings() < 1)
                {
                    _setupAuxSetupBtn!.Visibility = ViewStates.Gone;
                }
                else
                {
                    _setupAuxSetupBtn!.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Reads the app's version name from the package manager; if the layout has no version
        /// TextView, nothing is shown.
        /// </summary>
        protected void ShowVersionNumber(View view)
        {
            var tv = view.FindViewById<TextView>(Resource.Id.DashboardSetupVersion);
            if (tv != null)
            {
                var context = Activity!;
                var versionName = context.PackageManager!.GetPackageInfo(context.PackageName!, 0).VersionName;
                tv.SetText(versionName, TextView.BufferType.Normal);
            }
        }
    }
}
