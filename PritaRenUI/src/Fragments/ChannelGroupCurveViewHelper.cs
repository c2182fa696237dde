/*
 * Drives the curve-editing part of a channel group screen: a spinner picks the curve type, and
 * only the matching panel (standard, expo or custom) is shown, wired up the first time it appears
 * and refreshed from the view model each time after. Control edits write into the view model's
 * Values or selection properties and update the matching graph. The shared _updateInProgress flag
 * makes those handlers ignore changes raised while the helper itself is loading values into the
 * controls. Input monitor values reach the graphs through the view model's PropertyChanged event
 * and through the UpdateMonitorValues override. The base constructor runs first, so the channel
 * properties view is set up before the curve type spinner.
 */
using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PritaRen.UI.Fragments;

public class ChannelGroupCurveViewHelper : ChannelGroupViewHelper
{
    #region Member Variables
        
    /// <summary>
    /// Set true while the wire-up methods copy view-model values into controls, so the slider,
    /// radio, tab and graph handlers return early instead of writing those same values straight
    /// back.
    /// </summary>
    bool _updateInProgress;
    /// <summary>
    /// Each flag records that a panel's views were looked up and its handlers attached, so later
    /// visibility changes only refresh values and never subscribe the handlers a second time.
    /// </summary>
    bool _customCurveWiredUp;
    bool _expoCurveWiredUp;
    bool _standardCurveWiredUp;
        
    Button _deleteCustomBtn;
    Slider _rightExpoSlider;
    Slider _leftExpoSlider;
    Switch _reverseSw;
    Spinner _typeSpinner;
    TrimmerButton _expoOtfBtn;
    Slider _sliderX;
    Slider _sliderY;
    PritaRen.UI.Views.TabControl _tabControl;
    RadioGroup _shapeGroup;

    /// <summary>
    /// Kept as the derived type because the base class only receives it as a PritaRenViewModel.
    /// </summary>
    ChannelGroupCurvesViewModel ViewModel { get; }

    #endregion
        
        
    #region Constructor
        
    
    /// <summary>
    /// rangeLabels must hold at least three entries, since indexes 0 and 2 are read for the expo
    /// slider labels and the custom curve tab labels.
    /// </summary>
    public ChannelGroupCurveViewHelper(ChannelGroupCurvesViewModel viewModel, Fragment view, View inflatedView, string[] rangeLabels) 
        : base(view, inflatedView, rangeLabels, viewModel)
    {
        ViewModel = viewModel;

        WireUpCurveType(inflatedView);

        ((PritaRenViewModel)ViewModel).PropertyChanged += ViewModel_PropertyChanged;
    }
        
    #endregion

        
    #region Public Methods

    /// <summary>
    /// Refreshes only the panel for the current curve type, and only once that panel was wired up,
    /// because the controls of a panel never shown are still null.
    /// </summary>
    public override void UpdateMonitorValues()
    {
        if (ViewModel.Values.CurveType == ECurveType.Standard && _standardCurveWiredUp)
        {
            _standardGraph.PosXPercentExpo  = ViewModel.Values.Servo0Expo;
            _standardGraph.NegXPercentExpo  = ViewModel.Values.Servo1Expo;
            _standardGraph.CurrentPercent   = ViewModel.InputMonitor;
        }
        else if (ViewModel.Values.CurveType == ECurveType.Expo && _expoCurveWiredUp)
        {
            _rightExpoSlider.CurrentValue      = ViewModel.Values.Servo0Expo;
            _leftExpoSlider.CurrentValue        = ViewModel.Values.Servo1Expo;
            _expoGraph.PosXPercentExpo  = ViewModel.Values.Servo0Expo;
            _expoGraph.NegXPercentExpo  = ViewModel.Values.Servo1Expo;
            _expoGraph.CurrentPercent   = ViewModel.InputMonitor;
        }
        else if (ViewModel.Values.CurveType == ECurveType.Custom && _customCurveWiredUp)
        {
            // The custom panel mirrors the view model's selected point rather than stored curve
            // values.
            _sliderX.CurrentValue       = ViewModel.CustomCurveSelectedX;
            _sliderY.CurrentValue       = ViewModel.CustomCurveSelectedY;
            _customGraph.CurrentPercent = ViewModel.InputMonitor;
        }
    }
    #endregion
        
    #region Curve Type

    void WireUpCurveType(View view)
    {
        _typeSpinner = view.FindViewById<Spinner>(Resource.Id.CurveTypeSpinner);
                
        // With no spinner in the layout no curve panel is ever wired, so UpdateMonitorValues then
        // does nothing.
        if (_typeSpinner == null)
            return;

        var typeAdapter = ArrayAdapter.CreateFromResource(_typeSpinner.Context, 
                                                          Resource.Array.SetupServoCurveType, 
                                                          Resource.Layout.WidgetSpinnerItem);
        typeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
        _typeSpinner.Adapter = typeAdapter;

        _typeSpinner.ItemSelected += HandleSpinnerItemSelected;
        // The spinner position is the curve type's numeric value, so the SetupServoCurveType
        // entries must be in ECurveType order; HandleSpinnerItemSelected casts back the same way.
        // The handler is attached first, so a selection event for the stored type shows its panel.
        _typeSpinner.SetSelection((int)ViewModel.Values.CurveType);

        _reverseSw = view.FindViewById<Switch>(Resource.Id.ChannelPropsReverse);
        // Toggling reverse re-runs the panel setup against the fragment's root view, refreshing
        // the visible panel from the view model.
        _reverseSw.Click += (s,e) => SetCurveInputsVisibility(View.View);
    }

    void HandleSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
        // Position 2, for example, becomes (ECurveType)2 through a byte cast; it is stored before
        // the panels switch so SetCurveInputsVisibility reads the new type.
        ViewModel.Values.CurveType = (ECurveType)(byte)_typeSpinner.SelectedItemPosition;            
        SetCurveInputsVisibility(View.View);
    }

    /// <summary>
    /// Each of the three panels is made visible only when it matches CurveType and set to Gone
    /// otherwise; the visible panel's wire-up runs after its visibility call, since it looks its
    /// views up from the fragment's root.
    /// </summary>
    void SetCurveInputsVisibility(View view)
    {
        var autoStd = view.FindViewById(Resource.Id.CurveTypeStandard);
        var stdVis = ViewModel.Values.CurveType == ECurveType.Standard ? ViewStates.Visible : ViewStates.Gone;
        autoStd.SetViewStubVisibilityAndInflate(View, stdVis);
        if(stdVis == ViewStates.Visible)
            WireUpStandardCurve();
                
        var autoExpo = view.FindViewById(Resource.Id.CurveTypeExpo);
        var expoVis = ViewModel.Values.CurveType == ECurveType.Expo ? ViewStates.Visible : ViewStates.Gone;
        autoExpo.SetViewStubVisibilityAndInflate(View, expoVis);
        if(expoVis == ViewStates.Visible)
            WireUpExpoCurve();

        var autoCustom = view.FindViewById(Resource.Id.CurveTypeCustom);
        var customVis = ViewModel.Values.CurveType == ECurveType.Custom ? ViewStates.Visible : ViewStates.Gone;
        autoCustom.SetViewStubVisibilityAndInflate(View, customVis);
        if(customVis == ViewStates.Visible)
            WireUpCustomCurve();
    }

    void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Contains matches any property name that includes InputMonitor; every graph found so far
        // is updated, hidden ones too, so a panel shown later already has the current position.
        if (e.PropertyName.Contains("InputMonitor"))
        {
            if (_standardGraph != null)
                _standardGraph.CurrentPercent = ViewModel.InputMonitor;

            if (_expoGraph != null)
                _expoGraph.CurrentPercent = ViewModel.InputMonitor;

            if (_customGraph != null)
                _customGraph.CurrentPercent = ViewModel.InputMonitor;
        }
    }

    #endregion

    #region Standard Curve

    ServoCurveGraph _standardGraph;

    void WireUpStandardCurve()
    {
        if (!_standardCurveWiredUp)
        {
            // Looked up once; every call then pushes Servo0Expo to the positive X side, Servo1Expo
            // to the negative side and the input monitor into the graph.
            _standardGraph = View.View.FindViewById<ServoCurveGraph>(Resource.Id.CurveTypeStandardGraph);
            _standardCurveWiredUp = true;
        }

        _standardGraph.PosXPercentExpo  = ViewModel.Values.Servo0Expo;
        _standardGraph.NegXPercentExpo  = ViewModel.Values.Servo1Expo;
        _standardGraph.CurrentPercent   = ViewModel.InputMonitor;
    }

    #endregion
        
    #region Expo Curve

    ServoCurveGraph _expoGraph;

    void WireUpExpoCurve()
    {
        if (!_expoCurveWiredUp)
        {
            _rightExpoSlider = View.View.FindViewById<Slider>(Resource.Id.ExpoRightSlider);
            _rightExpoSlider.CurrentValueChanged += (s, a) => { 
                if (_updateInProgress) return; 
                // The slider value is truncated to int before it is stored and drawn.
                ViewModel.Values.Servo0Expo  = (int)_rightExpoSlider.CurrentValue;
                _expoGraph.PosXPercentExpo   = ViewModel.Values.Servo0Expo;
            };

            _leftExpoSlider = View.View.FindViewById<Slider>(Resource.Id.ExpoLeftSlider);
            _leftExpoSlider.CurrentValueChanged += (s, a) => { 
                if (_updateInProgress) return; 
                ViewModel.Values.Servo1Expo  = (int)_leftExpoSlider.CurrentValue;
                _expoGraph.NegXPercentExpo   = ViewModel.Values.Servo1Expo;
            };

            // Found after the slider handlers are attached, but before any of them can be reached,
            // since values are only pushed once every control is found.
            _expoGraph = View.View.FindViewById<ServoCurveGraph>(Resource.Id.CurveTypeExpoGraph);

            _expoOtfBtn = View.View.FindViewById<TrimmerButton>(Resource.Id.ExpoOtfButton);
            _expoOtfBtn.SelectedTrimmerChanged += (s, a) => {
                if (_updateInProgress) return; 
                ViewModel.Values.ExpoOtfButton = _expoOtfBtn.SelectedTrimmer;
            };

            _expoCurveWiredUp = true;
        }

        // Values pushed under the flag so the slider and trimmer handlers above ignore them.
        _updateInProgress = true;

        // Right slider takes the third range label and the positive side, left slider the first
        // label and the negative side.
        _rightExpoSlider.Label      = RangeLabels[2];
        _rightExpoSlider.CurrentValue      = ViewModel.Values.Servo0Expo;

        _leftExpoSlider.Label       = RangeLabels[0];
        _leftExpoSlider.CurrentValue        = ViewModel.Values.Servo1Expo;

        _expoGraph.PosXPercentExpo  = ViewModel.Values.Servo0Expo;
        _expoGraph.NegXPercentExpo  = ViewModel.Values.Servo1Expo;
        _expoGraph.CurrentPercent   = ViewModel.InputMonitor;
                
        _expoOtfBtn.SelectedTrimmer = ViewModel.Values.ExpoOtfButton;

        _updateInProgress = false;
    }

    #endregion
        
    #region Custom Curve

    void WireUpCustomCurve()
    {
        // Must run before the wiring block, which subscribes to _tabControl and needs the field
        // set on the first call.
        SetTabLabels();

        if (!_customCurveWiredUp)
        {
            _deleteCustomBtn = View.View.FindViewById<Button>(Resource.Id.DeletePointButton);
            View.View.FindViewById<Button>(Resource.Id.DeletePointButtonClickable).Click += HandleCustomCurveDeleteBtnClick;

            _sliderX = View.View.FindViewById<Slider>(Resource.Id.CustomSurveXSlider);
            _sliderX.CurrentValueChanged += (s, a) => { 
                if (_updateInProgress) return; 
                // Only writes when the truncated slider value differs from the selected X, then
                // moves the graph's selection to match.
                if (ViewModel.CustomCurveSelectedX != (int) _sliderX.CurrentValue)
                {
                    ViewModel.CustomCurveSelectedX       = (int) _sliderX.CurrentValue;
                    _customGraph.SelectedX      = ViewModel.CustomCurveSelectedX;
                }
            };

            _sliderY = View.View.FindViewById<Slider>(Resource.Id.CustomSurveYSlider);
            _sliderY.CurrentValueChanged += (s, a) => { 
                if (_updateInProgress) return; 
                if (ViewModel.CustomCurveSelectedY != (int)_sliderY.CurrentValue)
                {
                    ViewModel.CustomCurveSelectedY       = (int)_sliderY.CurrentValue;
                    _customGraph.SelectedY      = ViewModel.CustomCurveSelectedY;
                }
            };

            _shapeGroup = View.View.FindViewById<RadioGroup>(Resource.Id.CustomCurveShapeGroup);
            _shapeGroup.CheckedChange += (object sender, RadioGroup.CheckedChangeEventArgs args) => {
                if (_updateInProgress) return; 
                // The checked radio index is cast to CurveShape, so button order in the group must
                // match the enum order.
                ViewModel.Values.CustomCurveShape = (CurveShape)_shapeGroup.GetGroupSelectedIndex();
                _customGraph.CurveShape = ViewModel.Values.CustomCurveShape;
            };

            _customGraph = View.View.FindViewById<ServoCustomCurveGraph>(Resource.Id.ServoCustomCurveGraph);
            _customGraph.SelectedPointNumChanged += HandleCustomSelectedPointNumChanged;
            // When the graph reports a new selected Y, the selected point and its allowed X and Y
            // limits are copied into the view model, and each slider gets its new bounds before
            // its value.
            _customGraph.SelectedYChanged += (s, a) =>
            {
                if (_updateInProgress)
                    return;

                ViewModel.CustomCurveSelectedX        = _customGraph.SelectedX;
                ViewModel.CustomCurveSelectedMinX     = _customGraph.SelectedMinX;
                ViewModel.CustomCurveSelectedMaxX     = _customGraph.SelectedMaxX;

                _sliderX.MinValue           = ViewModel.CustomCurveSelectedMinX;
                _sliderX.MaxValue           = ViewModel.CustomCurveSelectedMaxX;
                _sliderX.CurrentValue              = ViewModel.CustomCurveSelectedX;

                ViewModel.CustomCurveSelectedY        = _customGraph.SelectedY;
                ViewModel.CustomCurveSelectedMinY     = _customGraph.SelectedMinY;
                ViewModel.CustomCurveSelectedMaxY     = _customGraph.SelectedMaxY;

                _sliderY.MinValue           = ViewModel.CustomCurveSelectedMinY;
                _sliderY.MaxValue           = ViewModel.CustomCurveSelectedMaxY;
                _sliderY.CurrentValue              = ViewModel.CustomCurveSelectedY;
            };

            _tabControl.SelectedIndexChanged += (s, a) => {
                if (_updateInProgress)
                    return;

                // Tab index 0 or 1 is cast to Quadrant; the tabs carry RangeLabels[0] and
                // RangeLabels[2], and the graph shows that area.
                ViewModel.CustomCurveQuadrant        = (Quadrant) _tabControl.SelectedIndex;
                _customGraph.VisibleArea    = ViewModel.CustomCurveQuadrant;
            };

            _customCurveWiredUp = true;
        }

        // Everything below is pushed under the flag so the handlers above do not echo it back.
        _updateInProgress = true;

        _sliderX.CurrentValue              = ViewModel.CustomCurveSelectedX;
        _sliderX.MinValue           = ViewModel.CustomCurveSelectedMinX;
        _sliderX.MaxValue           = ViewModel.CustomCurveSelectedMaxX;

        _sliderY.CurrentValue               = ViewModel.CustomCurveSelectedY;
        _sliderY.MinValue           = ViewModel.CustomCurveSelectedMinY;
        _sliderY.MaxValue           = ViewModel.CustomCurveSelectedMaxY;

        _shapeGroup.SetGroupSelectedIndex((int)ViewModel.Values.CustomCurveShape);

        // Points, shape, monitor, visible area and selection are all reloaded from the view model
        // on every showing of the panel.
        _customGraph.Points         = ViewModel.Values.CustomCurvePoints;
        _customGraph.CurveShape     = ViewModel.Values.CustomCurveShape;
        _customGraph.CurrentPercent = ViewModel.InputMonitor;
        _customGraph.VisibleArea    = ViewModel.CustomCurveQuadrant;
                
        _customGraph.SelectedX      = ViewModel.CustomCurveSelectedX;
        _customGraph.SelectedY      = ViewModel.CustomCurveSelectedY;

        _tabControl.SelectedIndex   = (int) ViewModel.CustomCurveQuadrant;

        _updateInProgress = false;

        // Runs after the flag is cleared, so events raised by selecting the first point reach the
        // handlers and can sync sliders, labels and the delete button.
        _customGraph.SetSelectedPoint(0);
    }

    ServoCustomCurveGraph _customGraph;

    void SetTabLabels()
    {
        if (_tabControl == null)
            _tabControl = View.View.FindViewById<PritaRen.UI.Views.TabControl>(Resource.Id.ServoCustomCurveTabs);

        // Labels are reset each time the custom panel is shown, using the first and third range
        // labels.
        _tabControl.TabLabels       = new[] { RangeLabels[0], RangeLabels[2] };
        _tabControl.Invalidate();
    }

    void HandleCustomCurveDeleteBtnClick(object sender, EventArgs e)
    {
        _customGraph.DeleteSelectedPoint();
    }

    void HandleCustomSelectedPointNumChanged(object sender, EventArgs e)
    {
        // For SelectedPointNum 3 this gives "Delete P3" and slider labels "Point 3  -  Input (X)"
        // and "Point 3  -  Output (Y)".
        _deleteCustomBtn.Text       = $"Delete P{_customGraph.SelectedPointNum}";

        // Grey background for a point the graph marks as required, red for one that is not.
        if (_customGraph.SelectedPointIsRequired)
            _deleteCustomBtn.Background = View.Resources.GetDrawable(Resource.Drawable.WidgetButtonGreyHalf, null);
        else
            _deleteCustomBtn.Background = View.Resources.GetDrawable(Resource.Drawable.WidgetButtonRedHalf, null);

        _sliderX.Label      = $"Point {_customGraph.SelectedPointNum}  -  Input (X)";
        _sliderY.Label      = $"Point {_customGraph.SelectedPointNum}  -  Output (Y)";
    }

    #endregion
}
