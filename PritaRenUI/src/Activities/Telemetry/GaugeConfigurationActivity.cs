/*
 * Lets the user edit one telemetry panel cell's gauge. It reads the row and column from the
 * intent, clones that cell's SensorGaugeModel from the view model's panel, and fills the sensor
 * and overlay dropdowns, the name field and the min/max entries from it. OnCreate runs its steps
 * in a fixed order: it finds the controls, builds the lookup tables, fills in a default range,
 * shows the values and only then attaches change handlers. Every handler edits the clone and
 * pushes it straight back into the panel through ApplyGaugeModel, so there is no separate save
 * step and Back just finishes. Per-sensor ranges live in _sensorRanges and track the user's edits,
 * so switching sensors restores the range last used for each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using static Android.Views.View;
using PritaRen.UI.Dialogs;
using Android.Content;
using Android.Text;
using Button = Android.Widget.Button;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using PritaRen.UI.Views;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views.Telemetry;
using PritaRen.UI.Common;
using static PritaRen.Core.Globals;
using PritaRen.Core;
using Android.Runtime;
using Microsoft.Maui.Graphics;

namespace PritaRen.UI.Activities.Telemetry
{
    [Activity(Exported =false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class GaugeConfigurationActivity : PritaRenActivity<GaugeConfigurationViewModel>
    {
        private DropDown            _sensorTypeSpinner;
        private DropDown            _overlayStyleSpinner;
        private NumericalTextEntry  _minValueEntry;
        private NumericalTextEntry  _maxValueEntry;
        private EditTextExt         _gaugeNameEditText;
        private TextView            _unitLabel;
        private LinearLayout        _gaugePreviewLayout;
        private RelativeLayout      _colorButton;
        private Button              _BackBtn;

        private TelemetryPanel<SensorGaugeModel>    _curPanel;
        /// <summary>
        /// Working copy of the cell's model; the panel receives this same instance on every
        /// ApplyGaugeModel call.
        /// </summary>
        private SensorGaugeModel                    _gaugeModel;
        /// <summary>
        /// Preview view currently held in _gaugePreviewLayout; SetGaugeType replaces and disposes
        /// it.
        /// </summary>
        private Gauge                               _gauge;
        private GaugeType                           _gaugeType;
        private int                                 _rowIndex;
        private int                                 _columnIndex;
        /// <summary>
        /// Maps a translated sensor name to its GaugeInputType value for the sensor dropdown; it is
        /// built only from types that have both a range and a display entry.
        /// </summary>
        private Dictionary<string, int>             _sensorTypeOptions;
        /// <summary>
        /// Maps an overlay style's resource string to its GaugeOverlayStyle value for the overlay
        /// dropdown.
        /// </summary>
        private Dictionary<string, int>             _overlayTypeOptions;

        /// <summary>
        /// Chooses which Gauge subclass SetGaugeType instantiates for each GaugeType.
        /// </summary>
        private Dictionary<GaugeType, Type> _typeToTypeMapping;
        /// <summary>
        /// Mapping of types available to a range of min/max for automatically setting the range when selected.
        /// </summary>
        private Dictionary<GaugeInputType, Range> _sensorRanges;
        /// <summary>
        /// Mapping from GaugeInputType to units and nice friendly name
        /// </summary>
        private Dictionary<GaugeInputType, DisplayInfo> _displayInfoMapping;

        /// <summary>
        /// Intent extra keys the caller must set; a missing one reads as -1 and makes OnCreate
        /// finish the activity.
        /// </summary>
        public const string INTENT_ROW_INDEX    = "RowIndex";
        public const string INTENT_COL_INDEX    = "ColumnIndex";
        private SystemSettings _settings;
        private MonitorStatus _monitor;
        private FrameLayout _footerLayout;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetDecorViewVisibility(true);

            LoadAndSetTheme();

            _settings = IoC.Resolve<SystemSettings>();
            _monitor = IoC.Resolve<MonitorStatus>();

            _rowIndex       = this.Intent.GetIntExtra(INTENT_ROW_INDEX, -1);
            _columnIndex    = this.Intent.GetIntExtra(INTENT_COL_INDEX, -1);

            if (_rowIndex == -1 || _columnIndex == -1)
            {
                SollazaLogger.WriteLine($"Gauge configuration - invalid intent value {_rowIndex} {_columnIndex}");
                Finish();
                return;
            }

            _curPanel       = ViewModel.Panel;
            // Edits go to a clone; the panel only sees them when ApplyGaugeModel writes the copy
            // back into the same cell.
            _gaugeModel     = (SensorGaugeModel)_curPanel.CellMap(_rowIndex, _columnIndex).Clone();

            SetContentView(Resource.Layout.GaugeConfigurationActivity);
         
            // Order matters: controls must exist before values are shown, the range table must
            // exist before EnsureSetRanges reads it, and handlers are attached last so that
            // filling the fields in SetValues does not run them and write back to the panel.
            FindControls();
            InitializeDictionaries();
            EnsureSetRanges();
            SetValues();
            SetHandlers();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            this.SetDecorViewVisibility(false);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The preview is rebuilt on every resume, disposing any previous one; OnCreate itself
            // never builds it.
            SetGaugeType(_gaugeModel.Gauge);
        }

        protected override void OnDestroy()
        {
            // Null-conditional because OnCreate may finish early, before any preview exists.
            _gauge?.Dispose();
            base.OnDestroy();
        }

        private void ApplyGaugeModel()
        {
            // Writes the working copy into the panel cell; it is called after every accepted edit.
            if (_curPanel != null)
                _curPanel.SetCellMap(_rowIndex, _columnIndex, _gaugeModel);
        }

        private void EnsureSetRanges()
        {
            // A 0..0 range counts as unset. The sensor's padded default range is used when it has
            // one; otherwise the dictionary lookup throws and 0..10 is used. Either way the result
            // is written back to the panel.
            if (_gaugeModel.Minimum == 0 && _gaugeModel.Maximum == 0)
            {
                try
                {
                    _gaugeModel.Minimum = _sensorRanges[_gaugeModel.InputType].Min;
                    _gaugeModel.Maximum = _sensorRanges[_gaugeModel.InputType].Max;
                }
                catch (Exception)
                {
                    _gaugeModel.Minimum = 0f;
                    _gaugeModel.Maximum = 10f;
                }
                ApplyGaugeModel();
            }
        }

        private void FindControls()
        {
            _sensorTypeSpinner      = FindViewById<DropDown>(Resource.Id.sensorTypeSpinner);
            _overlayStyleSpinner    = FindViewById<DropDown>(Resource.Id.overlayStyleSpinner);
            _gaugeNameEditText      = FindViewById<EditTextExt>(Resource.Id.gaugeNameEditText);
            _minValueEntry          = FindViewById<NumericalTextEntry>(Resource.Id.minValEditText);
            _maxValueEntry          = FindViewById<NumericalTextEntry>(Resource.Id.maxValEditText);
            _unitLabel              = FindViewById<TextView>(Resource.Id.unitLabel);
            _gaugePreviewLayout     = FindViewById<LinearLayout>(Resource.Id.gaugePreviewHolder);
            _colorButton            = FindViewById<RelativeLayout>(Resource.Id.colorButton);
            _BackBtn                = FindViewById<Button>(Resource.Id.BackButton);
            _footerLayout           = FindViewById<FrameLayout>(Resource.Id.FooterLayout);

            var greyColor   = Resource.Color.Grey50;
            _colorButton.SetBackgroundResource(greyColor);

            Color primaryAccentColor = this.GetPrimaryAccentColor();
            _footerLayout.SetBackgroundColor(primaryAccentColor);
        }

        private void InitializeDictionaries()
        {
            // Overlay display strings come from resources, so the dropdown text follows the device
            // language.
            _overlayTypeOptions = new Dictionary<string, int>()
            {
                {Resources.GetString(Resource.String.SolidFill),   (int)GaugeOverlayStyle.SolidFill},
                {Resources.GetString(Resource.String.MajorGrid),   (int)GaugeOverlayStyle.MajorGrid},
                {Resources.GetString(Resource.String.MinorGrid),   (int)GaugeOverlayStyle.MinorGrid},
            };

            // Connect the engineering unit and nice user facing formatted name with the respective input types.
            _displayInfoMapping = new Dictionary<GaugeInputType, DisplayInfo>()
            {
                {GaugeInputType.Rpm,        new DisplayInfo(UnitType.Rpm,           "RPM Speed")},
                {GaugeInputType.Mph,        new DisplayInfo(UnitType.Mph,           "MPH Speed")},
                {GaugeInputType.Temp,       new DisplayInfo(UnitType.DegF,          "Temperature")},
                {GaugeInputType.Amps,       new DisplayInfo(UnitType.Amps,          "Current")},
                {GaugeInputType.RxVolts,    new DisplayInfo(UnitType.Volts,         "RX Voltage")},
                {GaugeInputType.PackVoltage,new DisplayInfo(UnitType.Volts,         "Pack Voltage")},
                {GaugeInputType.Esc_tempFET,       new DisplayInfo(UnitType.DegF,   "ESC_tempFET")},
                {GaugeInputType.Esc_currentMotor,  new DisplayInfo(UnitType.Amps,   "ESC_currentMotor")},
                {GaugeInputType.Esc_voltsInput,    new DisplayInfo(UnitType.Volts,  "ESC_voltsInput")},
                {GaugeInputType.Batt1_Current,  new DisplayInfo(UnitType.Amps,     "Batt 1 Current")},
                {GaugeInputType.Batt1_Imballance,  new DisplayInfo(UnitType.Volts, "Batt 1 Imb")},
                {GaugeInputType.Batt1_Temp,     new DisplayInfo(UnitType.DegF,     "Batt 1 Temp")},
                {GaugeInputType.Batt1_Voltage,  new DisplayInfo(UnitType.Volts,    "Batt 1 Voltage")},
                {GaugeInputType.Batt1_PercentCapacity, new DisplayInfo(UnitType.Percent, "Batt 1 Percent")},
                {GaugeInputType.Batt2_Current,  new DisplayInfo(UnitType.Amps,     "Batt 2 Current")},
                {GaugeInputType.Batt2_Imballance,  new DisplayInfo(UnitType.Volts, "Batt 2 Imb")},
                {GaugeInputType.Batt2_Temp,     new DisplayInfo(UnitType.DegF,     "Batt 2 Temp")},
                {GaugeInputType.Batt2_Voltage,  new DisplayInfo(UnitType.Volts,    "Batt 2 Voltage")},
                {GaugeInputType.Batt2_PercentCapacity, new DisplayInfo(UnitType.Percent, "Batt 2 Percent")},
            };

            _typeToTypeMapping = new Dictionary< GaugeType, Type >()
            {
                { GaugeType.Sweep,      typeof(SweepGauge) },
                { GaugeType.Upsweep,    typeof(UpsweepGauge) },
                { GaugeType.Bar,        typeof(BarGauge) },
                { GaugeType.TopQuarter, typeof(QuarterRadialGauge) },
                { GaugeType.Full,       typeof(FullRadialGauge) },
                { GaugeType.Smart,      typeof(SmartGauge) },
            };

            // Ranges must exist before the sensor options are built, because only their keys are
            // listed.
            BuildRangesDictionary();

            _sensorTypeOptions = new Dictionary<string, int>();
            UpdateSensorTypeOptions();
        }

        private void UpdateSensorTypeOptions()
        {
            // Only types with both a range and a display entry are offered, so EngineSpeed, which
            // has a range but no display entry, never appears. If two types share a translated
            // name, the first one reached keeps it.
            foreach (GaugeInputType gaugeType in _sensorRanges.Keys)
            {
                if (_displayInfoMapping.ContainsKey(gaugeType))
                {
                    string sensorFriendlyName = _displayInfoMapping[gaugeType].Name.GetSensorLangValue();
                    if (!_sensorTypeOptions.ContainsKey(sensorFriendlyName))
                        _sensorTypeOptions.Add(sensorFriendlyName, (int)gaugeType);
                }
            }
        }

        private void SetValues()
        {
            // Edge case to handle gauges configured with (INT8MAX, INT8MIN) and then the version update changes INT8 to FLOAT32.
            // Shouldn't happen to users on release build since no sensor has the original gauge range, but will help during testing.
            if (!_sensorTypeOptions.ContainsValue((int)_gaugeModel.InputType))
            {
                // Registers the stored min/max as this type's range, padded by Range, and rebuilds
                // the options; the type is listed only if it also has a display entry.
                AddSensorRange(_gaugeModel.InputType, _gaugeModel.Minimum, _gaugeModel.Maximum);
                UpdateSensorTypeOptions();
            }

            _sensorTypeSpinner.SetOptions(_sensorTypeOptions, true);
            _overlayStyleSpinner.SetOptions(_overlayTypeOptions, true);

            _overlayStyleSpinner.SetSelectedItem((int)_gaugeModel.OverlayStyle, true);
            _sensorTypeSpinner.SetSelectedItem((int)_gaugeModel.InputType, true);
            _gaugeNameEditText.Text = _gaugeModel.Name;
            _minValueEntry.Value    = _gaugeModel.Minimum;
            _maxValueEntry.Value    = _gaugeModel.Maximum;

            DisplayUnitType();

            // Overwrites the current type's padded range with the model's exact values, so
            // reselecting this sensor later restores what the gauge actually uses.
            _sensorRanges[_gaugeModel.InputType].Min = _gaugeModel.Minimum;
            _sensorRanges[_gaugeModel.InputType].Max = _gaugeModel.Maximum;
        }
        
        private void SetHandlers()
        {
            _BackBtn.Click += (object sender, EventArgs args) => Finish();

            _minValueEntry.TextChanged += (s, e) =>
            {
                
                // Each edit is also remembered for the current sensor type, so switching away and
                // back keeps it.
                _gaugeModel.Minimum                         = _minValueEntry.Value;
                _sensorRanges[_gaugeModel.InputType].Min    = _minValueEntry.Value;
                ApplyGaugeModel();
            };

            _maxValueEntry.TextChanged += (s, e) =>
            {
                _gaugeModel.Maximum                         = _maxValueEntry.Value;
                _sensorRanges[_gaugeModel.InputType].Max    = _maxValueEntry.Value;
                ApplyGaugeModel();
            };

            _gaugeNameEditText.TextChanged += (s, e) =>
            {
                // Skips the write to the panel when the text already matches the model.
                if (!_gaugeModel.Name.Equals(_gaugeNameEditText.Text))
                {
                    _gaugeModel.Name = _gaugeNameEditText.Text;
                    ApplyGaugeModel();
                }
            };

            _sensorTypeSpinner.ItemSelected += (s, e) =>
            {
                // The value is the int stored in _sensorTypeOptions for the chosen name.
                GaugeInputType selectedInput = (GaugeInputType)e.Value;
                float min = _gaugeModel.Minimum;
                float max = _gaugeModel.Maximum;

                if (_displayInfoMapping.ContainsKey(selectedInput))
                {
                    // Only a change of type loads that type's remembered range; reselecting the
                    // current type keeps the model's range. Example: switching to
                    // Batt1_PercentCapacity with no edits gives the padded default of -10..110.
                    if (selectedInput != _gaugeModel.InputType)
                    {
                        _gaugeModel.InputType = selectedInput;

                        min = _sensorRanges[selectedInput].Min;
                        max = _sensorRanges[selectedInput].Max;

                        _gaugeModel.Minimum = min;
                        _gaugeModel.Maximum = max;
                        ApplyGaugeModel();
                    }
                }
                else
                {
                    SollazaLogger.WriteLine($"Sensor type {selectedInput} selected, but it's not in the mapping");
                }

                // The unit label and both entries are refreshed in every case, including for an
                // unmapped selection.
                DisplayUnitType();
                _minValueEntry.Value = min;
                _maxValueEntry.Value = max;
            };

            _overlayStyleSpinner.ItemSelected += (s, e) =>
            {
                GaugeOverlayStyle selectedOverlayStyle = (GaugeOverlayStyle)e.Value;

                // A failure while restyling the preview is ignored, so the new style is still
                // stored and applied to the panel.
                if (_gaugeModel.OverlayStyle != selectedOverlayStyle)
                {
                    _gaugeModel.OverlayStyle = selectedOverlayStyle;
                    try
                    {
                        _gauge.SetStyle(_gaugeModel.OverlayStyle);
                        _gauge.Invalidate();
                    }
                    catch (Exception) { }
                    ApplyGaugeModel();
                }
            };

            _gaugePreviewLayout.Click += (s, e) =>
            {
                // The dialog opens on the current gauge type; only an Okay result changes the
                // model and rebuilds the preview.
                DialogGaugeSelectionFragment fragment = new(_gaugeModel.Gauge);
                fragment.Dismissed += (DialogGaugeSelectionResultEventArgs result) =>
                {
                    if (result.Result == DialogResult.Okay)
                    {
                        _gaugeModel.Gauge = result.SelectedGaugeType;
                        try
                        {
                            SetGaugeType(_gaugeModel.Gauge);
                            _gauge.Invalidate();
                        }
                        catch (Exception) { }
                        ApplyGaugeModel();
                    }
                };

                fragment.Show(SupportFragmentManager, "GaugeSelection");
            };

            _colorButton.Click += (s, e) =>
            {
                DialogGaugeColorSelectionFragment fragment = new(_gaugeModel.Colors);
                fragment.Dismissed += (DialogGaugeColorSelectionResultEventArgs result) =>
                {
                    if (result.Result == DialogResult.Okay)
                    {
                        // Clones the returned array so the model does not share it with the
                        // dialog.
                        _gaugeModel.Colors = (int[])result.SelectedColors.Clone();
                        try
                        {
                            // The preview is rebuilt, not restyled, so the new gauge is
                            // constructed from the model that now holds the new colors.
                            SetGaugeType(_gaugeModel.Gauge);
                            _gauge.Invalidate();
                        }
                        catch (Exception) { }
                        ApplyGaugeModel();
                    }
                };

                fragment.Show(SupportFragmentManager, "GaugeColorSelection");
            };
        }

        private void DisplayUnitType()
        {
            // Needs the current input type to have a display entry; the short label follows the
            // user's units setting.
            string unitShort = _displayInfoMapping[_gaugeModel.InputType].Unit.GetLabelShort(_settings.UnitsMode);

            _unitLabel.Text = unitShort;
        }

        private void SetGaugeType(GaugeType which)
        {
            _gaugeType = which;

            // The old preview is removed and disposed before its replacement is made.
            _gaugePreviewLayout.RemoveAllViews();
            _gauge?.Dispose();
            
            // Every Gauge subclass is created through a constructor taking the activity, the model
            // and true; a GaugeType missing from _typeToTypeMapping throws here.
            _gauge = (Gauge)Activator.CreateInstance(_typeToTypeMapping[_gaugeType], [ this, _gaugeModel, true ]);
            
            _gauge.SetStyle(_gaugeModel.OverlayStyle);
            _gaugePreviewLayout.AddView(_gauge);
        }

        /// <summary>
        /// Helper method for adding sensor min/max values to the defaults, if the sensor is not already present.
        /// Keeps track of the actual min/max value so we can do some padding to allow for outliers.
        /// </summary>
        private void AddSensorRange(GaugeInputType type, float minVal, float maxVal)
        {
            // AddSensorRange isn't setting defaults for anything besides first load, so ignore
            if (_sensorRanges != null && !_sensorRanges.ContainsKey(type))
            {
                // Reversed arguments are swapped, so (10, 0) stores the same range as (0, 10).
                float min = Math.Min(minVal, maxVal);
                float max = Math.Max(minVal, maxVal);
                _sensorRanges.Add(type, new Range(min, max));
            }
        }

        private void BuildRangesDictionary()
        {
            _sensorRanges = new Dictionary<GaugeInputType, Range>();

            int numCells = _monitor.GetNumCells();
            float batteryPercentMinVal = 0;
            float batteryPercentMaxVal = 4;

            float tempMin = 0;
            float tempMax = 140;

            float packMin = PackVoltageSensorConfiguration.MinVal;
            float packMax = PackVoltageSensorConfiguration.MaxVal;

            // Pack ranges scale with the cell count from MonitorStatus only when more than one
            // cell is reported; otherwise the configuration defaults stay.
            if (numCells > 1)
            {
                // Example: 4 cells give 14.0..16.4, which Range pads to 13.76..16.64.
                packMin = 3.5f * numCells;     // empty Lipo    
                packMax = 4.1f * numCells;     // charged Lipo   
            }

            AddSensorRange(GaugeInputType.EngineSpeed,  0f,                                            10f);
            AddSensorRange(GaugeInputType.Amps,         batteryPercentMinVal,                           batteryPercentMaxVal);
            AddSensorRange(GaugeInputType.Temp,         TemperatureSensorConfiguration.MinVal,          (float)TemperatureSensorConfiguration.MaxVal);
            AddSensorRange(GaugeInputType.Rpm,          RpmSensorConfiguration.DefaultMinRPMValue,      RpmSensorConfiguration.DefaultMaxRPMValue);
            AddSensorRange(GaugeInputType.Mph,          RpmSensorConfiguration.DefaultMinMPHValue,      RpmSensorConfiguration.DefaultMaxMPHValue);

            AddSensorRange(GaugeInputType.PackVoltage,  (float)packMin,                    (float)packMax);
            AddSensorRange(GaugeInputType.RxVolts,      RxVoltageSensorConfiguration.RXVoltMinVal,      RxVoltageSensorConfiguration.RXVoltMaxVal);
            AddSensorRange(GaugeInputType.Esc_currentMotor, batteryPercentMinVal,                       batteryPercentMaxVal);
            AddSensorRange(GaugeInputType.Esc_voltsInput, (float)packMin,                    (float)packMax);
            AddSensorRange(GaugeInputType.Esc_tempFET,   (float)tempMin,                    (float)tempMax);

            // Per-battery voltage uses 3.5..4.0 per cell with no more-than-one check: 3 cells give
            // 10.5..12.0, padded to 10.35..12.15, and 0 cells give 0..0.
            float cellVoltsMinVal = 3.5f;
            float cellVoltsMaxVal = 4.0f;
            cellVoltsMinVal *= numCells;
            cellVoltsMaxVal *= numCells;

            // A 0..0 range stays 0..0 after padding, because the padding is a fraction of the
            // width.
            AddSensorRange(GaugeInputType.Batt1_Current,         0f,                                             0f);
            AddSensorRange(GaugeInputType.Batt1_Imballance,      0f,                                             0.5f);
            AddSensorRange(GaugeInputType.Batt1_Temp,            0f,                                             113f);
            AddSensorRange(GaugeInputType.Batt1_Voltage,      (float)cellVoltsMinVal,                         (float)cellVoltsMaxVal);
            AddSensorRange(GaugeInputType.Batt1_PercentCapacity,   0f,                                           100f);

            AddSensorRange(GaugeInputType.Batt2_Current,         0f,                                             0f);
            AddSensorRange(GaugeInputType.Batt2_Imballance,      0f,                                             0.5f);
            AddSensorRange(GaugeInputType.Batt2_Temp,            0f,                                             113f);
            AddSensorRange(GaugeInputType.Batt2_Voltage,      (float)cellVoltsMinVal,                         (float)cellVoltsMaxVal);
            AddSensorRange(GaugeInputType.Batt2_PercentCapacity,   0f,                                           100f);
        }

        /// <summary>
        /// Helper for padding the actual range so we auto-scale nicely and can handle outliers.
        /// </summary>
        private class Range
        {
            public float Min;
            public float Max;

            public Range(float min, float max)
            {
                Min = min;
                Max = max;

                Pad();
            }

            private void Pad()
            {
                // Widens each end by 10% of the width: 0..100 becomes -10..110.
                float delta = Max - Min;

                Min -= (delta * 0.1f);
                Max += (delta * 0.1f);
            }
        }

        /// <summary>
        /// Name is the text passed through GetSensorLangValue to build dropdown keys, and Unit
        /// supplies the label in DisplayUnitType.
        /// </summary>
        private class DisplayInfo
        {
            public UnitType Unit;
            public string Name;

            public DisplayInfo(UnitType unit, string name)
            {
                Unit = unit;
                Name = name;
            }
        }
    }
}
