/*
 * Shows the current model's telemetry settings and edits them in place. OnCreateView inflates the
 * layout, looks up every view, and fills spinners, switches and text fields from
 * ViewModel.CurrentModel and ViewModel.SystemSettings. Only then does it attach handlers, so most
 * toggles and selections write straight back to the model. The roll-out length and the rpm,
 * temperature and voltage ranges are typed into text fields and are copied back only in
 * OnDestroyView. Roll-out is kept in millimetres in the model, but the text field shows it in
 * inches or centimetres, following SystemSettings.RollOutDisplayType.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Utils;
using PritaRen.Core.ViewModels;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using System;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Registers the class under this Java-side name.
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.SetupTelemetryFragment")]
    public class SetupTelemetryFragment : PritaRenFragmentBase<SetupTelemetryViewModel>
    {
        /// <summary>
        /// Its checked state decides whether the pole-count spinner is shown and whether
        /// UpdateCalculation forces the pole count to SIX.
        /// </summary>
        private RadioButton _sensorTypeRadio;
        /// <summary>
        /// Holds the roll-out in the current display unit (inches or centimetres), never in
        /// millimetres.
        /// </summary>
        private EditText _editRollOut;
        /// <summary>
        /// Checked means inches; unchecked means centimetres.
        /// </summary>
        private Switch _rollOutSwitch;
        private TextView _rollOutLabel;
        private TextView _poleCountSpinnerLabel;
        /// <summary>
        /// Keeps the layout's default degree label unless the units mode is metric, when
        /// PopulateFields switches it to the Celsius string.
        /// </summary>
        private TextView _degMinText;
        private TextView _degMaxText;
        /// <summary>
        /// Shows the speed abbreviation from UnitsStringService rather than an rpm unit.
        /// </summary>
        private TextView _rpmMaxLabel;
        private TextView _rpmMinLabel;
        private Spinner _poleCountSpinner;
        private EditText _tempMax;
        private EditText _tempMin;
        private EditText _rxVoltMax;
        private EditText _rxVoltMin;
        private EditText _rpmMax;
        private EditText _rpmMin;
        private EditText _fpVoltMax;
        private EditText _fpVoltMin;
        private Switch _rpmSwitch;
        private Switch _fileSwitch;
        private Switch _priorityMonSwitch;
        /// <summary>
        /// Shown only while _fileSwitch is checked.
        /// </summary>
        private LinearLayout _fileSettingsLayout;
        private Spinner _gpsUnitsSpinner;
        private Spinner _gpsAltitudeSpinner;
        private Button _resetDataButton;

        /// <summary>
        /// Each text change is copied into TelemFileSettings.FileName at once.
        /// </summary>
        private EditTextExt _fileNameText;

        /// <summary>
        /// The index of the checked button is cast directly to SensorType, so the button order must
        /// match the enum order.
        /// </summary>
        private RadioGroup _SensorTypeGroup;
        private Switch _TempShowOnDashboardSwitch;
        private Switch _RxVShowOnDashboardSwitch;
        private Switch _FlightPackShowOnDashboardSwitch;
        private Switch _RpmShowOnDashboardSwitch;
        private Switch _OneTimeSwitch;
        private Switch _InputDataSwitch;
        private TrimmerButton _TriggerOtfButton;

        /// <summary>
        /// Passes the JSON parameter string unchanged to the base fragment.
        /// </summary>
        public SetupTelemetryFragment(string jsonParams) : base(jsonParams) { }

        /// <summary>
        /// The order matters here. Views must be found first, and spinner adapters must exist
        /// before ApplySettings selects items. Values are then applied before
        /// RegisterEventHandlers, so the setup assignments do not run the write-back handlers or
        /// the roll-out unit conversion.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SetupTelemetry, null);
            FindViews(MainView);

            SetupSpinners();
            ApplySettings();
            ApplyRollOutDisplaySettings();
            PopulateFields();
            SetEditTextFilters();
            ToggleRpmAndMphLabels();
            RegisterEventHandlers();

            // Each time the view is built, any stored roll-out type other than Magnetic is
            // overwritten with Magnetic.
            if (ViewModel.CurrentModel.RollOutType != RollOutType.Magnetic)
            {
                ViewModel.CurrentModel.RollOutType = RollOutType.Magnetic;
            }

            // Runs after the handlers are attached. If the sensor radio is unchecked, it sets the
            // model's pole count to SIX; only the model changes, not the spinner.
            UpdateCalculation();
            UpdatePoleCountVisibility();
            UpdateFileSettingsVisibility();

            return MainView;
        }

        /// <summary>
        /// Attaches one NumericRangeInputFilter to each range field. Rpm and temperature get
        /// integer bounds, and the voltages get float bounds of 0 to 60. SetFilters replaces any
        /// filters already on a field. This runs after PopulateFields, so the stored values are
        /// written into the fields before any filter is in place.
        /// </summary>
        private void SetEditTextFilters()
        {
            _rpmMin.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0, 65000) });
            _rpmMax.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0, 65000) });
            _rxVoltMin.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.0f, 60.0f) });
            _rxVoltMax.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.0f, 60.0f) });
            _fpVoltMin.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.0f, 60.0f) });
            _fpVoltMax.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.0f, 60.0f) });
            _tempMin.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(-40, 600) });
            _tempMax.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(-40, 600) });
        }

        /// <summary>
        /// Each spinner's starting position is the enum value cast to int, so each resource array
        /// must list its items in enum order.
        /// </summary>
        private void SetupSpinners()
        {
            SetSpinnerAdapter(_poleCountSpinner, Resource.Array.PoleCounts, (int)ViewModel.CurrentModel.PoleCount);
            SetSpinnerAdapter(_gpsUnitsSpinner, Resource.Array.UnitsMode, (int)ViewModel.CurrentModel.GPSTelemetrySettings.UnitsMode);
            SetSpinnerAdapter(_gpsAltitudeSpinner, Resource.Array.AltitudeType, (int)ViewModel.CurrentModel.GPSTelemetrySettings.AltitudeType);
        }

        /// <summary>
        /// One chained assignment shows or hides both the pole-count label and its spinner
        /// together.
        /// </summary>
        private void UpdatePoleCountVisibility()
        {
            _poleCountSpinnerLabel.Visibility = _poleCountSpinner.Visibility = _sensorTypeRadio.Checked ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateFileSettingsVisibility()
        {
            _fileSettingsLayout.Visibility = _fileSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Both labels get the speed abbreviation whatever the rpm switch state. Every call also
        /// resets the rpm statistics, which includes the call made during OnCreateView.
        /// </summary>
        private void ToggleRpmAndMphLabels()
        {
            var abbrevText = UnitsStringService.GetSpeedAbbreviationLowercase();
            _rpmMaxLabel.SetText(abbrevText);
            _rpmMinLabel.SetText(abbrevText);
            ViewModel.ResetRpmStatistics();
        }

        /// <summary>
        /// Every id must exist in the SetupTelemetry layout. A lookup that finds nothing leaves its
        /// field null, and the later setup steps dereference it.
        /// </summary>
        private void FindViews(View view)
        {
            _sensorTypeRadio = view.FindViewById<RadioButton>(Resource.Id.TelemetrySensorType);
            _poleCountSpinnerLabel = view.FindViewById<TextView>(Resource.Id.TelemetryPoleCountLabel);
            _editRollOut = view.FindViewById<EditText>(Resource.Id.TelemetryEditRollOut);
            _rollOutSwitch = view.FindViewById<Switch>(Resource.Id.SetupTelemetryRollOutDispType);
            _rollOutLabel = view.FindViewById<TextView>(Resource.Id.TelemetryRollOutUnitsBlack);
            _rpmMin = view.FindViewById<EditText>(Resource.Id.TelemetryRpmMin);
            _rpmMax = view.FindViewById<EditText>(Resource.Id.TelemetryRpmMax);
            _rpmMinLabel = view.FindViewById<TextView>(Resource.Id.TelemetryRpmMinLabel);
            _rpmMaxLabel = view.FindViewById<TextView>(Resource.Id.TelemetryRpmMaxLabel);
            _rxVoltMin = view.FindViewById<EditText>(Resource.Id.TelemetryRxBattMin);
            _rxVoltMax = view.FindViewById<EditText>(Resource.Id.TelemetryRxBattMax);
            _fpVoltMin = view.FindViewById<EditText>(Resource.Id.TelemetryFpBattMin);
            _fpVoltMax = view.FindViewById<EditText>(Resource.Id.TelemetryFpBattMax);
            _tempMin = view.FindViewById<EditText>(Resource.Id.TelemetryTempMin);
            _tempMax = view.FindViewById<EditText>(Resource.Id.TelemetryTempMax);
            _degMinText = view.FindViewById<TextView>(Resource.Id.SetupTelemetryMinDegress);
            _degMaxText = view.FindViewById<TextView>(Resource.Id.SetupTelemetryMaxDegress);
            _fileSettingsLayout = view.FindViewById<LinearLayout>(Resource.Id.FileSettingsLayout);

            _poleCountSpinner = view.FindViewById<Spinner>(Resource.Id.TelemetryPoleCount);
            _rpmSwitch = view.FindViewById<Switch>(Resource.Id.SetupTelemetryRpmAsMph);
            _fileSwitch = view.FindViewById<Switch>(Resource.Id.FileSettingsEnable);
            _priorityMonSwitch = view.FindViewById<Switch>(Resource.Id.PriorityMonitorEnable);
            _fileNameText = view.FindViewById<EditTextExt>(Resource.Id.FileNameEditTextExt);
            _SensorTypeGroup = view.FindViewById<RadioGroup>(Resource.Id.SensorTypeGroup);
            _TempShowOnDashboardSwitch = view.FindViewById<Switch>(Resource.Id.TempShowOnDashboardSwitch);
            _RxVShowOnDashboardSwitch = view.FindViewById<Switch>(Resource.Id.RxVShowOnDashboardSwitch);
            _FlightPackShowOnDashboardSwitch = view.FindViewById<Switch>(Resource.Id.FlightPackShowOnDashboardSwitch);
            _RpmShowOnDashboardSwitch = view.FindViewById<Switch>(Resource.Id.RpmShowOnDashboardSwitch);
            _OneTimeSwitch = view.FindViewById<Switch>(Resource.Id.OneTimeSwitch);
            _TriggerOtfButton = view.FindViewById<TrimmerButton>(Resource.Id.TriggerOtfButton);
            _InputDataSwitch = view.FindViewById<Switch>(Resource.Id.InputDataSwitch);
            _gpsUnitsSpinner = view.FindViewById<Spinner>(Resource.Id.TelemetryGPSUnitSystem);
            _gpsAltitudeSpinner = view.FindViewById<Spinner>(Resource.Id.TelemetryGPSAltType);
            _resetDataButton = view.FindViewById<Button>(Resource.Id.ResetDataButton);
        }

        /// <summary>
        /// Copies the model's stored choices into the widgets. Enum values become spinner positions
        /// and radio-group indexes by direct casts. The pole-count selection repeats the one made
        /// in SetupSpinners.
        /// </summary>
        private void ApplySettings()
        {
            _poleCountSpinner.SetSelection((int)ViewModel.CurrentModel.PoleCount);
            _rpmSwitch.Checked = ViewModel.CurrentModel.ShowRpmAsSpeed;
            _fileSwitch.Checked = ViewModel.CurrentModel.TelemFileSettings.Enabled;
            _fileNameText.Text = ViewModel.CurrentModel.TelemFileSettings.FileName;
            Utils.SetGroupSelectedIndex(_SensorTypeGroup, (int)ViewModel.CurrentModel.SensorType);
            _TempShowOnDashboardSwitch.Checked = ViewModel.CurrentModel.TemperatureTelemetrySettings.ShowOnDashboard;
            _RxVShowOnDashboardSwitch.Checked = ViewModel.CurrentModel.RxVoltageTelemetrySettings.ShowOnDashboard;
            _FlightPackShowOnDashboardSwitch.Checked = ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.ShowOnDashboard;
            _RpmShowOnDashboardSwitch.Checked = ViewModel.CurrentModel.RpmTelemetrySettings.ShowOnDashboard;
            _OneTimeSwitch.Checked = ViewModel.CurrentModel.TelemFileSettings.OneTime;
            _TriggerOtfButton.SelectedTrimmer = ViewModel.CurrentModel.TelemFileSettings.TriggerOtfButton;
            _InputDataSwitch.Checked = ViewModel.CurrentModel.TelemFileSettings.LogInputs;
            _gpsUnitsSpinner.SetSelection((int)ViewModel.CurrentModel.GPSTelemetrySettings.UnitsMode);
            _gpsAltitudeSpinner.SetSelection((int)ViewModel.CurrentModel.GPSTelemetrySettings.AltitudeType);
            _priorityMonSwitch.Checked = ViewModel.CurrentModel.PriorityMonitorEnabled;
        }

        /// <summary>
        /// Only Inches selects the inches label; any other display type is treated as centimetres.
        /// Setting Checked to the value it already has does not raise CheckedChange, so calling
        /// this from the roll-out switch handler does not recurse.
        /// </summary>
        private void ApplyRollOutDisplaySettings()
        {
            if (ViewModel.SystemSettings.RollOutDisplayType == RollOutDisplay.Inches)
            {
                _rollOutSwitch.Checked = true;
                _rollOutLabel.Text = Resources.GetString(Resource.String.inches);
            }
            else
            {
                _rollOutSwitch.Checked = false;
                _rollOutLabel.Text = Resources.GetString(Resource.String.Label_cm);
            }
        }

        /// <summary>
        /// Most handlers write straight into CurrentModel or SystemSettings, so those changes take
        /// effect without an explicit save. The handlers are never removed.
        /// </summary>
        private void RegisterEventHandlers()
        {
            _sensorTypeRadio.CheckedChange += (s, e) =>
            {
                UpdateCalculation();
                UpdatePoleCountVisibility();
            };

            // The selected position is cast to PoleCount. UpdateCalculation may then overwrite it
            // with SIX when the sensor radio is unchecked.
            _poleCountSpinner.ItemSelected += (s, a) =>
            {
                ViewModel.CurrentModel.PoleCount = (PoleCount)_poleCountSpinner.SelectedItemPosition;
                UpdateCalculation();
            };

            // Saves the flag, then refreshes the labels, which also resets the rpm statistics.
            _rpmSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.ShowRpmAsSpeed = _rpmSwitch.Checked;
                ToggleRpmAndMphLabels();
            };

            _fileSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.TelemFileSettings.Enabled = _fileSwitch.Checked;
                UpdateFileSettingsVisibility();
            };

            _priorityMonSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.PriorityMonitorEnabled = _priorityMonSwitch.Checked;
            };

            _fileNameText.TextChanged += (sender, args) =>
            {
                ViewModel.CurrentModel.TelemFileSettings.FileName = _fileNameText.Text;
            };

            _SensorTypeGroup.CheckedChange += (sender, args) =>
            {
                ViewModel.CurrentModel.SensorType = (SensorType)Utils.GetGroupSelectedIndex(_SensorTypeGroup);
            };

            _TempShowOnDashboardSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.TemperatureTelemetrySettings.ShowOnDashboard = _TempShowOnDashboardSwitch.Checked;
            };

            _RxVShowOnDashboardSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.RxVoltageTelemetrySettings.ShowOnDashboard = _RxVShowOnDashboardSwitch.Checked;
            };

            _FlightPackShowOnDashboardSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.ShowOnDashboard = _FlightPackShowOnDashboardSwitch.Checked;
            };

            _RpmShowOnDashboardSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.RpmTelemetrySettings.ShowOnDashboard = _RpmShowOnDashboardSwitch.Checked;
            };

            _OneTimeSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.TelemFileSettings.OneTime = _OneTimeSwitch.Checked;
            };

            // Copies the chosen trimmer into TelemFileSettings.TriggerOtfButton whenever the
            // selection changes.
            _TriggerOtfButton.SelectedTrimmerChanged += (sender, args) =>
            {
                ViewModel.CurrentModel.TelemFileSettings.TriggerOtfButton = _TriggerOtfButton.SelectedTrimmer;
            };

            _InputDataSwitch.CheckedChange += (s, a) =>
            {
                ViewModel.CurrentModel.TelemFileSettings.LogInputs = _InputDataSwitch.Checked;
            };

            _gpsUnitsSpinner.ItemSelected += (s, a) =>
            {
                // The spinner position is cast to Units, matching the order of the UnitsMode
                // array.
                ViewModel.CurrentModel.GPSTelemetrySettings.UnitsMode = (PritaRen.Core.Models.Units)_gpsUnitsSpinner.SelectedItemPosition;
            };

            _gpsAltitudeSpinner.ItemSelected += (s, a) =>
            {
                ViewModel.CurrentModel.GPSTelemetrySettings.AltitudeType = (EGPSAltitudeType)_gpsAltitudeSpinner.SelectedItemPosition;
            };

            // Clears all view-model statistics and the warning processor's power-on check, then
            // confirms with a long toast through the application context.
            _resetDataButton.Click += (sender, args) =>
            {
                ViewModel.ResetAllStatistics();
                TelemetryWarningProcessor.ResetPowerOnCheck();
                var toastString = Resources.GetString(Resource.String.Label_ResetTelemData);
                Android.Widget.Toast.MakeText(Application.Context, toastString, ToastLength.Long).Show();
            };

            // The text is parsed in the old unit before the display type changes, then rewritten
            // in the new unit. For example, "1" shown in inches becomes in2mm(1) millimetres, and
            // then mm2cm of that once the type is CM. If the steps were swapped, the old number
            // would be read as the new unit.
            _rollOutSwitch.CheckedChange += (s, a) =>
            {
                var mmVal = StringRollOutToValue(_editRollOut.Text);
                ViewModel.SystemSettings.RollOutDisplayType = _rollOutSwitch.Checked ? RollOutDisplay.Inches : RollOutDisplay.CM;
                _editRollOut.Text = ValueRolloutToString(mmVal);
                ApplyRollOutDisplaySettings();
            };
        }

        /// <summary>
        /// Only the unchecked case changes anything: the pole count is forced to SIX. When the
        /// radio is checked, the pole count chosen in the spinner is left alone.
        /// </summary>
        private void UpdateCalculation()
        {
            if (!_sensorTypeRadio.Checked)
            {
                ViewModel.CurrentModel.PoleCount = PoleCount.SIX;
            }
        }

        /// <summary>
        /// Parses the text in the current display unit and returns millimetres. If the text does
        /// not parse (empty or non-numeric), it uses the stored RollOut converted to the display
        /// unit, so the result is that stored value converted back. Parsing follows the current
        /// culture.
        /// </summary>
        private float StringRollOutToValue(string strValue)
        {
            if (!float.TryParse(strValue, out float numVal))
            {
                numVal = (ViewModel.SystemSettings.RollOutDisplayType == RollOutDisplay.Inches) ?
                    MathUtils.mm2in(ViewModel.CurrentModel.RollOut) :
                    MathUtils.mm2cm(ViewModel.CurrentModel.RollOut);
            }

            // The same display type chooses both conversions, so the input and output units always
            // match.
            return (ViewModel.SystemSettings.RollOutDisplayType == RollOutDisplay.Inches) ?
                MathUtils.in2mm(numVal) :
                MathUtils.cm2mm(numVal);
        }

        /// <summary>
        /// Converts millimetres to the current display unit and formats it with the default float
        /// ToString.
        /// </summary>
        private string ValueRolloutToString(float mmVal)
        {
            return (ViewModel.SystemSettings.RollOutDisplayType == RollOutDisplay.Inches) ?
                MathUtils.mm2in(mmVal).ToString() :
                MathUtils.mm2cm(mmVal).ToString();
        }

        /// <summary>
        /// Builds an adapter from a string-array resource with custom item and drop-down layouts.
        /// It then selects the starting index, which must fall inside the array.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, int arrayId, int initItemIndex)
        {
            var adapter = ArrayAdapter.CreateFromResource(spinner.Context, arrayId, Resource.Layout.WidgetSpinnerItem);
            adapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            spinner.Adapter = adapter;
            spinner.SetSelection(initItemIndex);
        }

        /// <summary>
        /// Writes the roll-out and the four min/max pairs into their text fields. These fields are
        /// not read back until OnDestroyView.
        /// </summary>
        private void PopulateFields()
        {
            _editRollOut.Text = ValueRolloutToString(ViewModel.CurrentModel.RollOut);
            _rpmMin.Text = ViewModel.CurrentModel.RpmTelemetrySettings.MinValue.ToString();
            _rpmMax.Text = ViewModel.CurrentModel.RpmTelemetrySettings.MaxValue.ToString();
            _tempMin.Text = ViewModel.CurrentModel.TemperatureTelemetrySettings.MinValue.ToString();
            _tempMax.Text = ViewModel.CurrentModel.TemperatureTelemetrySettings.MaxValue.ToString();
            _rxVoltMin.Text = ViewModel.CurrentModel.RxVoltageTelemetrySettings.MinValue.ToString();
            _rxVoltMax.Text = ViewModel.CurrentModel.RxVoltageTelemetrySettings.MaxValue.ToString();
            _fpVoltMin.Text = ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MinValue.ToString();
            _fpVoltMax.Text = ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MaxValue.ToString();

            // This uses ViewModel.UnitsMode, which is separate from the GPS units setting on the
            // model.
            if (ViewModel.UnitsMode == PritaRen.Core.Models.Units.Metric)
            {
                _degMinText.SetText(Resource.String.SetupAlertsDegC);
                _degMaxText.SetText(Resource.String.SetupAlertsDegC);
            }
        }

        /// <summary>
        /// Commits the roll-out and the typed ranges back to the model. The fields still hold their
        /// views after the base call.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // An empty or invalid roll-out entry falls back to the stored value, so the model
            // keeps its old roll-out.
            ViewModel.CurrentModel.RollOut = StringRollOutToValue(_editRollOut.Text);
            // Each pair is saved only when both fields parse; otherwise that pair stays unchanged.
            // Reversed entries are put in order: a min of 500 and a max of 100 are stored as 100
            // and 500.
            if (float.TryParse(_rpmMin.Text, out var min) && float.TryParse(_rpmMax.Text, out var max))
            {
                ViewModel.CurrentModel.RpmTelemetrySettings.MinValue = Math.Min(min, max);
                ViewModel.CurrentModel.RpmTelemetrySettings.MaxValue = Math.Max(min, max);
            }

            // Temperature, receiver voltage and flight-pack voltage follow the same rule of
            // both-or-nothing and reordering.
            if (float.TryParse(_tempMin.Text, out min) && float.TryParse(_tempMax.Text, out max))
            {
                ViewModel.CurrentModel.TemperatureTelemetrySettings.MinValue = Math.Min(min, max);
                ViewModel.CurrentModel.TemperatureTelemetrySettings.MaxValue = Math.Max(min, max);
            }

            if (float.TryParse(_rxVoltMin.Text, out min) && float.TryParse(_rxVoltMax.Text, out max))
            {
                ViewModel.CurrentModel.RxVoltageTelemetrySettings.MinValue = Math.Min(min, max);
                ViewModel.CurrentModel.RxVoltageTelemetrySettings.MaxValue = Math.Max(min, max);
            }

            if (float.TryParse(_fpVoltMin.Text, out min) && float.TryParse(_fpVoltMax.Text, out max))
            {
                ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MinValue = Math.Min(min, max);
                ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MaxValue = Math.Max(min, max);
            }
        }
    }
}
