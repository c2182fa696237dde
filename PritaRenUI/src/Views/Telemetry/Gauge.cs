/*
 * Base class for telemetry gauges that holds a current value with a minimum and maximum, the
 * paints and anchor points shared by subclasses, and the mapping from a gauge's input type to the
 * telemetry it shows. Each constructor sets preview mode and the model before Initialize builds
 * the paints and defaults. It then derives the unit label and, outside preview mode, the macro key
 * and the TelemetryAttributes instance. ProcessTelemetry reads the attribute for that macro and
 * passes it through the Value setter, which refreshes colors and invalidates the view. Formatting,
 * range-percent and bitmap-compositing helpers serve subclasses at draw time.
 */
using System;
using Android;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Views.Telemetry
{
    /// <summary>
    /// Provides convenient methods and properties for gauges and gauge-like views.
    /// </summary>
    public abstract class Gauge : TelemetryView
    {
        /// <summary>
        /// Set by Dispose. Once true, Value, SetMinimum and SetMaximum ignore further changes.
        /// </summary>
        Boolean _isDisposed;
        Single _value;
        /// <summary>
        /// Stays null in preview mode built from a model, or when no macro maps to the input type.
        /// ProcessTelemetry then reports no change.
        /// </summary>
        TelemetryAttributes _attributes;
        /// <summary>
        /// Key looked up in _attributes. It comes from the layout attribute or from GetTelemMacro.
        /// </summary>
        String _macro;

        /// <summary>
        /// Readonly, and assigned in each constructor before Initialize, which reads it to pick the
        /// padding dimension.
        /// </summary>
        protected readonly Boolean _inPreviewMode;
        protected GaugeInputType _inputType;
        protected Single _maxValue;
        protected Single _minValue;
        protected Int32 _padding;
        protected Int32 _minTextSize;
        protected Int32 _maxTextSize;
        protected Int32 _standardTextSize;
        protected String _titleText;
        protected Color _defaultColor;
        protected GaugeOverlayStyle _style;
        protected Paint _backgroundPaint;
        protected Paint _foregroundPaint;
        protected Paint _rangeTextPaint;
        protected Paint _strokePaint;
        protected Paint _titleTextPaint;
        protected Paint _valueTextPaint;
        /// <summary>
        /// Text baseline anchors; they start at (0, 0) and subclasses fill them in during layout.
        /// </summary>
        protected Point _maxValPoint;
        protected Point _minValPoint;
        protected Point _titlePoint;
        protected Point _valueTextPoint;
        protected PorterDuffXfermode _dstIn;
        protected PorterDuffXfermode _dstOver;
        protected Rect _graphArea;
        protected SensorGaugeModel _gaugeModel;
        protected String _unit;

        /// <summary>
        /// Applies GaugeOverlayStyle to the camera overlay view.
        /// </summary>
        /// <param name="style">Set the value for the camera overlay view.</param>
        public abstract void SetStyle(GaugeOverlayStyle style);

        /// <summary>
        /// Error flag copied from the telemetry attribute by ProcessTelemetry. A change to it alone
        /// counts as a change there.
        /// </summary>
        public Int32 ErrFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Sets or returns the current value of the gauge.
        /// </summary>
        public Single Value
        {
            get
            {
                return _value;
            }
            // Only a different value on an undisposed view is stored. UpdateColors runs before
            // invalidation so the redraw sees the new colors. Views whose model is a CurrentValue
            // gauge are not invalidated here. Any SystemException raised inside the try is
            // swallowed, so setting a value does not throw to the caller.
            set
            {
                if (_value != value && !_isDisposed)
                {
                    _value = value;
                    UpdateColors();
                    try
                    {
                        if (_gaugeModel == null || _gaugeModel.Gauge != GaugeType.CurrentValue)
                        {
                            Invalidate();
                        }
                    }
                    catch (SystemException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Minimum value displayed by the gauge.
        /// </summary>
        public Single Minimum
        {
            get
            {
                return _minValue;
            }
        }
        /// <summary>
        /// Minimum value displayed by the gauge.
        /// </summary>
        /// <param name="newValue"></param>
        public virtual void SetMinimum(float newValue)
        {
            // Follows the same rule as the Value setter: unchanged values and disposed views are
            // ignored, colors are refreshed, then the view is invalidated unless the model is a
            // CurrentValue gauge.
            if (_minValue != newValue && !_isDisposed)
            {
                _minValue = newValue;
                UpdateColors();
                try
                {
                    if (_gaugeModel == null || _gaugeModel.Gauge != GaugeType.CurrentValue)
                    {
                        Invalidate();
                    }
                }
                catch (SystemException)
                {
                }
            }
        }

        /// <summary>
        /// Maximum value displayed by the gauge.
        /// </summary>
        /// <value>The maximum value </value>
        public Single Maximum
        {
            get
            {
                return _maxValue;
            }
        }

        /// <summary>
        /// Maximum value displayed by the gauge.
        /// </summary>
        /// <param name="newValue">Set the maximum value </param>
        /// <value>the maximum value of a gauge can have</value>
        public virtual void SetMaximum(float newValue)
        {
            // Same change, color and invalidation rule as SetMinimum, applied to the maximum.
            if (_maxValue != newValue && !_isDisposed)
            {
                _maxValue = newValue;
                UpdateColors();
                try
                {
                    if (_gaugeModel == null || _gaugeModel.Gauge != GaugeType.CurrentValue)
                    {
                        Invalidate();
                    }
                }
                catch (SystemException)
                {
                }
            }
        }

        /// <summary>
        /// Updates the colors that are used by the gauge.
        /// </summary>
        protected virtual void UpdateColors()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PritaRen.UI.Views.Telemetry.Gauge"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrset">Attrset.</param>
        public Gauge(Context context, IAttributeSet attrset)
            : this(context)
        {
            // Chains to the designer constructor, so this gauge is in preview mode with no model.
            // The macro comes from the SmartGauge styleable attribute.
            var typedArray = context.ObtainStyledAttributes(attrset, Resource.Styleable.SmartGauge, 0, 0);
            var macro = typedArray.GetString(Resource.Styleable.SmartGauge_macro);
            this._attributes = TelemetryAttributes.GetInstance();

            // GetString returns null when the layout does not set the attribute; that case takes
            // the else branch.
            if (macro != null)
            {
                this._macro = macro;
            }
            else
            {
                // fall back to the receiver voltage macro
                this._macro = "$RxVoltage";
            }
        }

        /// <summary>
        /// This constructor is used by the designer for drawing the control in the
        /// visual studio.
        /// </summary>
        /// <param name="context">This is the application context not the designer context.</param>
        public Gauge(Context context)
            : base(context)
        {
            // The model and preview flag must be set before Initialize. Afterwards the fields get
            // empty defaults, so a designer gauge has no title, unit, range or input type.
            _gaugeModel = null;
            _inPreviewMode = true;
            Initialize();

            _inputType = GaugeInputType.None;
            _maxValue = 0;
            _minValue = 0;
            _style = GaugeOverlayStyle.Normal;
            _titleText = "";
            _unit = "";

        }

        /// <summary>
        /// gaugeModel is dereferenced without a check, so it must not be null.
        /// </summary>
        public Gauge(Context context, SensorGaugeModel gaugeModel, Boolean inPreviewMode)
            : base(context)
        {
            _gaugeModel = gaugeModel;
            _inPreviewMode = inPreviewMode;
            Initialize();

            // _inputType is assigned before GetUnitValue, which reads it to choose the unit label.
            _inputType = gaugeModel.InputType;
            _style = gaugeModel.OverlayStyle;
            _titleText = gaugeModel.Name;
            _unit = GetUnitValue();
            _maxValue = gaugeModel.Maximum;
            _minValue = gaugeModel.Minimum;

            // Don't do these in preview mode
            if (!_inPreviewMode)
            {
                // GetTelemMacro returns null for input types without a key. In that case
                // _attributes stays null and ProcessTelemetry does nothing.
                _macro = GetTelemMacro();

                if (_macro != null)
                {
                    _attributes = TelemetryAttributes.GetInstance();
                }
            }

        }
        /// <summary>
        /// Recomputes the macro from the current _inputType and leaves _attributes as it is.
        /// ProcessTelemetry only uses the new key when _attributes was set by a constructor.
        /// </summary>
        public void ResetMacro()
        {
            this._macro = this.GetTelemMacro();
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// 
        /// http://msdn.microsoft.com/en-us/library/xxk8tybz(v=vs.100).aspx
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            // The flag is raised before the base disposal, so setters reached during or after it
            // are ignored.
            _isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the paints we'll use for the gauge. Paints are exepnsive to create, especially in Mono. This
        /// is the preferred done of setting up paints so that we don't unecessarily have to recreate paints at
        /// frequent intervals (for example if we were to recreate a paint at each call to OnDraw).
        /// </summary>
        private void Initialize()
        {
            // Paints are created once here and shared with subclasses. The text and background
            // paints are copied from _foregroundPaint, so they inherit anti-aliasing and the
            // FillAndStroke style, then get their own color and size.
            _isDisposed = false;

            // Initialize Values
            _value = 0.0f;
            _graphArea = new Rect();
            _titlePoint = new Point(0, 0);
            _valueTextPoint = new Point(0, 0);
            _minValPoint = new Point(0, 0);
            _maxValPoint = new Point(0, 0);
            // Preview gauges use the padding dimension and live gauges use the standard margin.
            // This choice depends on _inPreviewMode being set before this call.
            _padding = (Int32)Resources.GetDimension(_inPreviewMode ? Resource.Dimension.padding : Resource.Dimension.StandardMargin);
            _minTextSize = (Int32)Resources.GetDimension(Resource.Dimension.SmallerText);
            _standardTextSize = (Int32)Resources.GetDimension(Resource.Dimension.StandardText);
            _maxTextSize = (Int32)Resources.GetDimension(Resource.Dimension.MaxGaugeText);

            _defaultColor = Utils.DefaultThemeColor();

            _foregroundPaint = new Paint(PaintFlags.AntiAlias);
            _foregroundPaint.Color = this._defaultColor;
            _foregroundPaint.SetStyle(Paint.Style.FillAndStroke);

            _backgroundPaint = new Paint(this._foregroundPaint);
            _backgroundPaint.Color = Color.Argb(255, 208, 208, 208);

            _rangeTextPaint = new Paint(this._foregroundPaint);
            _rangeTextPaint.Color = TextColor;
            _rangeTextPaint.TextSize = _minTextSize;

            _strokePaint = new Paint(PaintFlags.AntiAlias);
            _strokePaint.Color = this.GetColor(Resource.Color.Black);
            _strokePaint.SetStyle(Paint.Style.Stroke);
            // A stroke width of 0 draws one-pixel hairlines regardless of canvas scaling.
            _strokePaint.StrokeWidth = 0;

            _titleTextPaint = new Paint(_foregroundPaint);
            _titleTextPaint.Color = TextColor;
            _titleTextPaint.TextSize = _minTextSize;

            // The value paint gets no text size here; subclasses set it.
            _valueTextPaint = new Paint(this._foregroundPaint);
            _valueTextPaint.Color = TextColor;
            _valueTextPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));

            // DstIn keeps destination pixels only where the source is opaque, and DstOver paints
            // the source behind the destination. Mask and Union rely on these two modes.
            _dstIn = new PorterDuffXfermode(PorterDuff.Mode.DstIn);
            _dstOver = new PorterDuffXfermode(PorterDuff.Mode.DstOver);
        }


        /// <summary>
        /// Processes the telemetry, as applicable based on the assigned TelemetryDataType.
        /// </summary>
        public override Boolean ProcessTelemetry()
        {
            // Returns true when the value or the error flag changed. An attribute that is present
            // but invalid, or has a null value, still updates ErrFlag. Example: a new reading of
            // 12.5 with an unchanged flag sets Value and returns true.
            Boolean isChanged = false;

            if (this._attributes != null)
            {
                var macroAttribute = this._attributes.GetValue(this._macro);

                if (macroAttribute != null && macroAttribute.Value != null && macroAttribute.IsValid)
                {

                    float tempValue = (float)Convert.ToDouble(macroAttribute.Value);

                    if (Value != tempValue)
                    {
                        // Assigning through the property triggers UpdateColors and invalidation.
                        Value = tempValue;
                        isChanged = true;
                    }
                }
                if (macroAttribute != null && this.ErrFlag != macroAttribute.ErrFlag)
                {
                    this.ErrFlag = macroAttribute.ErrFlag;
                    isChanged = true;
                }
            }

            return isChanged;
        }

        #region Private Helpers

        /// <summary>
        /// Maps the input type to its telemetry macro key. Types without a case, including None,
        /// give null.
        /// </summary>
        private string GetTelemMacro()
        {
            switch (this._inputType)
            {
                case GaugeInputType.EscCurrentMotor:
                    {
                        return "$ESC_currentMotor";
                    }

                case GaugeInputType.EscTempFet:
                    {
                        return "$ESC_tempFET";
                    }

                case GaugeInputType.EscVoltsInput:
                    {
                        return "$ESC_voltsInput";
                    }

                case GaugeInputType.Current:
                    {
                        return "$Current";
                    }

                case GaugeInputType.RPM:
                    {
                        return "$SpeedRPM";
                    }
                case GaugeInputType.MPH:
                    {
                        return "$SpeedMPH";
                    }

                case GaugeInputType.Temperature:
                    {
                        return "$Temperature";
                    }

                case GaugeInputType.PackVoltage:
                    {
                        return "$PackVoltage";
                    }

                case GaugeInputType.RxVoltage:
                    {
                        return "$RxVoltage";
                    }

                case GaugeInputType.Bat1Current:
                    {
                        return "$BATTERY_1_current";
                    }

                case GaugeInputType.Bat1Imbalance:
                    {
                        return "$BATTERY_1_imbalance";
                    }

                case GaugeInputType.Bat1Temp:
                    {
                        return "$BATTERY_1_temp";
                    }

                case GaugeInputType.Bat1Volts:
                    {
                        return "$BATTERY_1_volts";
                    }
                case GaugeInputType.Bat1Percent:
                    {
                        return "$BATTERY_1_percent";
                    }
                case GaugeInputType.Bat2Current:
                    {
                        return "$BATTERY_2_current";
                    }

                case GaugeInputType.Bat2Imbalance:
                    {
                        return "$BATTERY_2_imbalance";
                    }

                case GaugeInputType.Bat2Temp:
                    {
                        return "$BATTERY_2_temp";
                    }

                case GaugeInputType.Bat2Volts:
                    {
                        return "$BATTERY_2_volts";
                    }
                case GaugeInputType.Bat2Percent:
                    {
                        return "$BATTERY_2_percent";
                    }
            }

            return null;
        }

        /// <summary>
        /// ginp overrides the gauge's own input type unless it is None. RPM, MPH and None have no
        /// case and return an empty label. The other types resolve through UnitsUtils using the
        /// units mode from _settings.
        /// </summary>
        public string GetUnitValue(GaugeInputType ginp = GaugeInputType.None)
        {
            var inputType = this._inputType;
            if (ginp != GaugeInputType.None)
            {
                inputType = ginp;
            }
            switch (inputType)
            {
                case Core.Telemetry.Configuration.GaugeInputType.Current:
                case Core.Telemetry.Configuration.GaugeInputType.EscCurrentMotor:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Current:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Current:
                    return Common.UnitsUtils.GetLabelShort(Core.Services.UnitType.AMP, _settings.UnitsMode);

                case Core.Telemetry.Configuration.GaugeInputType.Temperature:
                case Core.Telemetry.Configuration.GaugeInputType.EscTempFet:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Temp:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Temp:
                    return Common.UnitsUtils.GetLabelShort(Core.Services.UnitType.TEMPERATURE, _settings.UnitsMode);

                case Core.Telemetry.Configuration.GaugeInputType.EscVoltsInput:
                case Core.Telemetry.Configuration.GaugeInputType.PackVoltage:
                case Core.Telemetry.Configuration.GaugeInputType.RxVoltage:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Imbalance:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Volts:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Imbalance:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Volts:
                    return Common.UnitsUtils.GetLabelShort(Core.Services.UnitType.VOLTS, _settings.UnitsMode);

                case Core.Telemetry.Configuration.GaugeInputType.Bat1Percent:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Percent:
                    return Common.UnitsUtils.GetLabelShort(Core.Services.UnitType.PERCENTAGE, _settings.UnitsMode);

                default:
                    return ("");
            }
        }
        /// <summary>
        /// RPM, MPH and the two battery percentages are shown as whole numbers, and the other
        /// listed types get two decimals. Any other type, such as None, gives an empty string.
        /// </summary>
        protected string GetFormattedValue(float value)
        {
            switch (this._inputType)
            {
                case Core.Telemetry.Configuration.GaugeInputType.RPM:
                case Core.Telemetry.Configuration.GaugeInputType.MPH:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Percent:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Percent:
                    // to integer
                    return FormatInteger(value);

                case Core.Telemetry.Configuration.GaugeInputType.Current:
                case Core.Telemetry.Configuration.GaugeInputType.Temperature:
                case Core.Telemetry.Configuration.GaugeInputType.EscTempFet:
                case Core.Telemetry.Configuration.GaugeInputType.EscCurrentMotor:
                case Core.Telemetry.Configuration.GaugeInputType.EscVoltsInput:
                case Core.Telemetry.Configuration.GaugeInputType.PackVoltage:
                case Core.Telemetry.Configuration.GaugeInputType.RxVoltage:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Current:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Imbalance:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Temp:
                case Core.Telemetry.Configuration.GaugeInputType.Bat1Volts:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Current:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Imbalance:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Temp:
                case Core.Telemetry.Configuration.GaugeInputType.Bat2Volts:
                    // to Decimal Point 2 for overlay
                    return FormatDecimal(value);

                default:
                    return "";
            }
        }

        /// <summary>
        /// Splits the value at thousands. 1234.5 gives intValue 1 and remainder 234.5, formatted as
        /// 1,234.50, while 56.789 gives intValue 0 and returns 56.79. With a thousands part the
        /// remainder is zero-padded to three integer digits, so 1005 becomes 1,005.00.
        /// </summary>
        private string FormatDecimal(float value)
        {
            var intValue = (int)(value / 1000);
            var rValue = value % 1000;
            return intValue <= 0 ? rValue.ToString("0.00") : intValue.ToString() + "," + rValue.ToString("000.00");
        }
        /// <summary>
        /// Uses the same split, with the remainder truncated to an integer. 12345.7 gives 12 and
        /// 345, so 12,345. 999.6 gives 999 because the cast truncates rather than rounds.
        /// </summary>
        private string FormatInteger(float value)
        {
            var intValue = (int)(value / 1000);
            var rValue = (int)(value % 1000);
            return intValue <= 0 ? rValue.ToString("0") : intValue.ToString() + "," + rValue.ToString("000");
        }

        #endregion

        #region Shared Meathods

        /// <summary>
        /// Maps a value to a fraction of the min–max range, clamped to 0..1. With min 0 and max 50,
        /// a value of 20 gives 0.4 and 60 gives 1. Preview gauges always return 0.8. When maximum
        /// equals minimum the range is 0 and the result is NaN.
        /// </summary>
        protected float GetRangePercent(float value)
        {
            if (_inPreviewMode)
            {
                return 0.8f;
            }

            var range = _maxValue - _minValue;
            var valFlt = value - _minValue;

            if (valFlt < 0)
            {
                valFlt = 0;
            }
            else if (valFlt > range)
            {
                valFlt = range;
            }
            return valFlt / range;
        }
        protected Bitmap MakeBitmap()
        {
            // The bitmap matches the view's current size. _width and _height must be positive,
            // since CreateBitmap throws otherwise. The caller owns the result.
            return Bitmap.CreateBitmap(this._width, this._height, Bitmap.Config.Argb8888);
        }
        /// <summary>
        /// Draws source, then mask with DstIn, so the result keeps source pixels only where the
        /// mask is opaque, scaled by its alpha. Neither input is disposed, and the caller owns the
        /// new bitmap.
        /// </summary>
        protected Bitmap Mask(Bitmap source, Bitmap mask)
        {
            var result = this.MakeBitmap();
            using (Canvas maskCanvas = new Canvas(result))
            using (Paint maskPaint = new Paint(PaintFlags.AntiAlias))
            {
                maskCanvas.DrawBitmap(source, 0, 0, maskPaint);
                maskPaint.SetXfermode(_dstIn);
                maskCanvas.DrawBitmap(mask, 0, 0, maskPaint);
            }

            return result;
        }
        /// <summary>
        /// Draws top first, then bottom with DstOver, so bottom shows only where top is transparent
        /// or partly transparent.
        /// </summary>
        protected Bitmap Union(Bitmap top, Bitmap bottom)
        {
            var result = this.MakeBitmap();
            using (Canvas maskCanvas = new Canvas(result))
            using (Paint maskPaint = new Paint(PaintFlags.AntiAlias))
            {
                maskCanvas.DrawBitmap(top, 0, 0, maskPaint);
                maskPaint.SetXfermode(_dstOver);
                maskCanvas.DrawBitmap(bottom, 0, 0, maskPaint);
            }

            return result;
        }
        #endregion

    }
}
