/*
 * Draws a needle gauge on a SurfaceView in one of three styles: RPM uses a 240-degree arc open on
 * the right, with a title and value printed in that gap, while Battery and Temperature use a
 * 90-degree arc across the top with the value printed above it. The constructor first reads XML
 * attributes into sizes and label strings, then builds the paints from them. OnSizeChanged turns
 * those sizes into the center point and arc rectangles, and OnDraw uses all of it. Every public
 * property setter stores its value and queues a redraw. Values map linearly onto the arc's sweep,
 * and the needle is clamped to the arc's ends.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using PritaRen.Core.Models;
using PritaRen.UI.Common;
using static PritaRen.Core.Globals;
using _Microsoft.Android.Resource.Designer;
using Point = Android.Graphics.Point;

namespace PritaRen.UI.Views
{
    internal class GaugeView : SurfaceView
    {
        /// <summary>
        /// The gaugeStyle attribute is parsed as an integer and cast to this enum, so the declared
        /// order sets each number: Battery 0, RPM 1, Temperature 2.
        /// </summary>
        private enum GaugeStyle { Battery, RPM, Temperature }
        
        /// <summary>
        /// Used only when gaugeStyle is present but is not an integer; a missing attribute leaves
        /// _style at Battery, the enum's zero value.
        /// </summary>
        private static readonly GaugeStyle _DEFAULT_STYLE = GaugeStyle.RPM;
        /// <summary>
        /// Pixel sizes for the half-width of the filled dot at the needle's pivot, the needle
        /// stroke width and the dial arc stroke width.
        /// </summary>
        private static readonly float _POINT_RADIUS = 4.0f;
        private static readonly float _LINE_WIDTH = 3.0f;
        private static readonly float _DIAL_WIDTH = 2.0f;

        private GaugeStyle _style;
        private Point _center;
        private Paint _needlePointPaint;
        private Paint _needlePaint;
        private Paint _warningRegionPaint;
        private Paint _dialPaint;
        private Paint _valuePaint;
        private Paint _valueLabelPaint;
        private Paint _captionPaint;
        /// <summary>
        /// _centerPoint bounds the pivot dot, and _warningRect and _dialRect bound the two arcs;
        /// all three are rebuilt in OnSizeChanged whenever the view size changes.
        /// </summary>
        private RectF _centerPoint;
        private RectF _warningRect;
        private RectF _dialRect;

        /// <summary>
        /// Read from XML as pixel integers. _diameter is the outer size of the arcs, and
        /// _needleRadius is the needle length, which also positions the RPM text and the battery
        /// end labels.
        /// </summary>
        private float _diameter;
        private float _needleRadius;
        private int _labelSize;
        private int _valueSize;
        private int _warningWidth;
        private int _startCapLength;

        private string _rpmLabelStr;
        private string _gasLabelStr;
        private string _speedLabelStr;
        private string _gasUnitsLabelStr;
        private string _gasStartLabelStr;
        private string _gasEndLabelStr;

        private bool _showSpeed;

        private float _minimum;
        private float _rollOut = 90;
        private float _maximum = 100;
        private float _threshold = 50;
        /// <summary>
        /// _currentValue is placed on the arc between _minimum and _maximum, and _threshold marks
        /// where the warning band starts.
        /// </summary>
        private float _currentValue = 100;

        /// <summary>
        /// When false, the warning band and text are skipped and the needle rests at the start of
        /// the arc; the dial is still drawn.
        /// </summary>
        private bool _display = true;

        public GaugeView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            // Get custom attributes
            GetAttributeValues(context, attrs);

            // Set up paints
            Color themeColor = Context.GetPrimaryAccentColor();
            Color blackColor = context.GetColorExt(Resource.Color.Grey100);
            // Attributes must be read before the paints are built, because the text paints take
            // _labelSize and _valueSize and the warning paint takes _warningWidth.
            MakeNeedlePaint(blackColor);
            MakeWarningRegionPaint(themeColor);
            MakeDialPaint();
            MakeValueLabelPaint(themeColor);
            MakeValuePaint(themeColor);
            MakeCaptionPaint(blackColor);

            // SurfaceView skips OnDraw by default; clearing this flag lets the gauge draw through
            // the normal view canvas.
            SetWillNotDraw(false);
        }

        private void MakeCaptionPaint(Color blackColor)
        {
            _captionPaint = new Paint();
            _captionPaint.Color = blackColor;
            _captionPaint.AntiAlias = true;
            _captionPaint.TextSize = _labelSize;
            _captionPaint.TextAlign = Paint.Align.Center;
        }

        private void MakeValuePaint(Color themeColor)
        {
            _valuePaint = new Paint();
            _valuePaint.Color = themeColor;
            _valuePaint.AntiAlias = true;
            _valuePaint.TextSize = _valueSize;
            _valuePaint.TextAlign = Paint.Align.Center;
        }

        private void MakeValueLabelPaint(Color themeColor)
        {
            _valueLabelPaint = new Paint();
            _valueLabelPaint.Color = themeColor;
            _valueLabelPaint.AntiAlias = true;
            _valueLabelPaint.TextSize = _labelSize;
            _valueLabelPaint.TextAlign = Paint.Align.Center;
        }

        private void MakeDialPaint()
        {
            _dialPaint = new Paint();
            _dialPaint.Color = Context.GetColorExt(Resource.Color.Grey10);
            _dialPaint.StrokeWidth = _DIAL_WIDTH;
            _dialPaint.AntiAlias = true;
            // Butt caps end the stroke exactly at the arc's start and sweep angles, so the ends
            // line up with the tick marks.
            _dialPaint.StrokeCap = Paint.Cap.Butt;
            _dialPaint.SetStyle(Paint.Style.Stroke);
        }

        private void MakeWarningRegionPaint(Color themeColor)
        {
            _warningRegionPaint = new Paint();
            _warningRegionPaint.Color = themeColor;
            _warningRegionPaint.StrokeWidth = _warningWidth;
            _warningRegionPaint.AntiAlias = true;
            _warningRegionPaint.StrokeCap = Paint.Cap.Butt;
            _warningRegionPaint.SetStyle(Paint.Style.Stroke);
        }

        private void MakeNeedlePaint(Color blackColor)
        {
            _needlePointPaint = new Paint();
            _needlePointPaint.SetStyle(Paint.Style.Fill);
            _needlePointPaint.AntiAlias = true;
            _needlePointPaint.Color = blackColor;

            _needlePaint = new Paint();
            _needlePaint.SetStyle(Paint.Style.Stroke);
            _needlePaint.StrokeWidth = _LINE_WIDTH;
            _needlePaint.AntiAlias = true;
            // Round caps soften both ends of the needle, including the end that sits over the
            // pivot dot.
            _needlePaint.StrokeCap = Paint.Cap.Round;
            _needlePaint.Color = blackColor;
        }

        private void GetAttributeValues(Android.Content.Context context, IAttributeSet attrs)
        {
            // The TypedArray is recycled at the end of this method, after every attribute has been
            // copied into fields.
            Android.Content.Res.TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Gauge, 0, 0);

            // Style is read first because GetLabelStrings chooses the units label from it.
            GetGaugeStyle(attributeValues);

            _diameter = attributeValues.GetInt(Resource.Styleable.Gauge_diameter, 50);
            _needleRadius = attributeValues.GetInt(Resource.Styleable.Gauge_needleRadius, 20);

            GetLabelTextSize(attributeValues);
            GetValueTextSize(attributeValues);
            GetLabelStrings(attributeValues);

            attributeValues.Recycle();
        }

        private void GetGaugeStyle(Android.Content.Res.TypedArray attributeValues)
        {
            if (attributeValues.HasValue(Resource.Styleable.Gauge_gaugeStyle))
            {
                // For example, "2" gives Temperature, while a string such as "rpm" fails to parse
                // and falls back to RPM.
                string s = attributeValues.GetString(Resource.Styleable.Gauge_gaugeStyle);
                if (s != null)
                {
                    if (!Int32.TryParse(s, out int i))
                    {
                        _style = _DEFAULT_STYLE;
                        return;
                    }
                    _style = (GaugeStyle)i;
                }
            }
        }

        private void GetLabelStrings(Android.Content.Res.TypedArray attributeValues)
        {
            _rpmLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_rpmLabel) ?? "-";
            _gasLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_gasLabel) ?? "-";
            _speedLabelStr = Resources.GetString(UnitsStringService.GetSpeedAbbreviation());

            if (_style == GaugeStyle.Temperature)
            {
                // Temperature units follow the app's units setting rather than XML: Imperial gives
                // the Fahrenheit abbreviation, and any other mode gives Celsius.
                Units mode = IoC.Resolve<SystemSettings>().UnitsMode;

                if (mode == Units.Imperial)
                    _gasUnitsLabelStr = Context.Resources.GetString(Resource.String.FAbbreviation);
                else
                    _gasUnitsLabelStr = Context.Resources.GetString(Resource.String.CAbbreviation);
            }
            else
            {
                _gasUnitsLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_gasUnitsLabel) ?? "-";
            }

            _gasStartLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_gasStartLabel) ?? "-";
            _gasEndLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_gasEndLabel) ?? "-";

            // The warning band width and the dial tick length are read here too;
            // MakeWarningRegionPaint and the dial drawing depend on them.
            _warningWidth = attributeValues.GetInt(Resource.Styleable.Gauge_warningWidth, 15);
            _startCapLength = attributeValues.GetInt(Resource.Styleable.Gauge_startCapLength, 10);
        }

        private void GetValueTextSize(Android.Content.Res.TypedArray attributeValues)
        {
            string s = attributeValues.GetString(Resource.Styleable.Gauge_valueTextSize);
            // "24px" is trimmed to "24" and gives 24, while "24sp" or "1.5" fails to parse.
            // TryParse writes 0 on failure, so the default of 30 is restored afterwards.
            _valueSize = 30;
            if (s != null)
            {
                if (s.EndsWith("px"))
                    s = s.Remove(s.Length - 2, 2);
                if (!Int32.TryParse(s, out _valueSize))
                    _valueSize = 30;
            }
        }

        private void GetLabelTextSize(Android.Content.Res.TypedArray attributeValues)
        {
            string s = attributeValues.GetString(Resource.Styleable.Gauge_labelTextSize);
            // Parsed the same way as the value size, with a default of 18.
            _labelSize = 18;
            if (s != null)
            {
                if (s.EndsWith("px"))
                    s = s.Remove(s.Length - 2, 2);
                if (!Int32.TryParse(s, out _labelSize))
                    _labelSize = 18;
            }
        }

        #region public accessor methods

        public bool ToggleToSpeed
        {
            get => _showSpeed;
            set
            {
                _showSpeed = value;
                // PostInvalidate queues a redraw and may be called from any thread; the same
                // applies to every setter below.
                PostInvalidate();
            }
        }
        public float RollOut
        {
            get => _rollOut;
            set
            {
                // Values below 1 are raised to 1.
                _rollOut = value;
                if (_rollOut < 1)
                    _rollOut = 1;
                PostInvalidate();
            }
        }
        public float Minimum
        {
            get => _minimum;
            set
            {
                // If the new minimum reaches the maximum, the maximum is raised by one, once.
                // Minimum 10 with maximum 10 gives a maximum of 11. Minimum 50 with maximum 10
                // leaves the maximum at 11, still below the minimum, so drawing falls back to a
                // range of 10.
                _minimum = value;
                if (_maximum <= _minimum)
                    _maximum++;
                PostInvalidate();
            }
        }
        public float Maximum
        {
            get => _maximum;
            set
            {
                // Uses the same one-step bump as Minimum: setting Maximum to 5 while Minimum is 5
                // stores 6.
                _maximum = value;
                if (_maximum <= _minimum)
                    _maximum++;
                PostInvalidate();
            }
        }
        public float Threshold
        {
            get => _threshold;
            set
            {
                _threshold = value;
                PostInvalidate();
            }
        }
        public float CurrentValue
        {
            get => _currentValue;
            set
            {
                _currentValue = value;
                PostInvalidate();
            }
        }

        public bool DisplayEnabled
        {
            get => _display;
            set
            {
                _display = value;
                PostInvalidate();
            }
        }

        #endregion
        #region draw methods

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // RPM gauges are centered in the view, shifted 2 px left. The other styles sit 25 px
            // above the bottom edge, because their arc spans only the top.
            if (_style == GaugeStyle.RPM)
                _center = new Point(Width / 2 - 2, Height / 2);
            else
                _center = new Point(Width / 2, Height - 25);
            _centerPoint = new RectF(_center.X - _POINT_RADIUS, _center.Y - _POINT_RADIUS, _center.X + _POINT_RADIUS, _center.Y + _POINT_RADIUS);
            float inset = _diameter / 2 - _warningRegionPaint.StrokeWidth / 2; // inset to accommodate stroke thickness
            _warningRect = new RectF(_center.X - inset, _center.Y - inset, _center.X + inset, _center.Y + inset);
            // With diameter 50 and warning width 15, the band inset is 25 - 7.5 = 17.5 and the
            // dial inset is 25 - 1 = 24, so both strokes share an outer edge at radius 25.
            inset = _diameter / 2 - _dialPaint.StrokeWidth / 2;
            _dialRect = new RectF(_center.X - inset, _center.Y - inset, _center.X + inset, _center.Y + inset);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The warning band is drawn first, so the dial line and needle paint over it.
            base.OnDraw(canvas);
            if (_display)
                DrawWarningRegion(canvas);
            DrawDial(canvas);
            DrawNeedle(canvas);
            if (_display)
                DrawText(canvas);
        }

        private float GetMinMaxRange()
        {
            // Falls back to 10 when the range is empty or inverted, so the scale divisions never
            // divide by zero or flip sign.
            if (_maximum <= _minimum)
                return 10f;
            return _maximum - _minimum;
        }

        private void DrawText(Canvas canvas)
        {
            switch (_style)
            {
                case GaugeStyle.RPM:
                    DrawRpmText(canvas);
                    break;
                case GaugeStyle.Temperature:
                    DrawTemperatureText(canvas);
                    break;
                default:
                    DrawBatteryText(canvas);
                    break;
            }
        }

        private void DrawBatteryText(Canvas canvas)
        {
            // N1 gives one decimal place, such as 12.5. The units label is drawn in the smaller
            // paint just past the value's measured half-width, on a higher baseline.
            string gas = _currentValue.ToString("N1");
            float width = _valuePaint.MeasureText(gas);
            canvas.DrawText(gas, _center.X, 22, _valuePaint);
            canvas.DrawText(_gasUnitsLabelStr, _center.X + width / 2 + 4, 17, _valueLabelPaint);
            canvas.DrawText(_gasLabelStr, _center.X, Height - 7, _captionPaint);
            // The start and end labels sit 30 degrees above horizontal at 85% of the needle
            // length. With a needle radius of 40, the offsets are about 29.4 px sideways and 17 px
            // up.
            const double angle = Math.PI * 30 / 180;
            double xoffset = Math.Cos(angle) * _needleRadius * 0.85; // in sync with where dials are drawn
            double yoffset = Math.Sin(angle) * _needleRadius * 0.85; // in sync with where dials are drawn
            canvas.DrawText(_gasStartLabelStr, _center.X - (float)xoffset, _center.Y - (float)yoffset, _captionPaint);
            canvas.DrawText(_gasEndLabelStr, _center.X + (float)xoffset, _center.Y - (float)yoffset, _captionPaint);
        }

        private void DrawTemperatureText(Canvas canvas)
        {
            string gas = _currentValue.ToString("N0");
            float width = _valuePaint.MeasureText(gas);
            canvas.DrawText(gas, _center.X, 22, _valuePaint);
            // The degree sign goes 1 px past the value's right edge, and the units label goes 4 px
            // past it.
            canvas.DrawText("°", _center.X + width / 2 + 1, 17, _valueLabelPaint);
            canvas.DrawText(_gasUnitsLabelStr, _center.X + width / 2 + 4, 17, _valueLabelPaint);
            canvas.DrawText(_gasLabelStr, _center.X, Height - 7, _captionPaint);
        }

        private void DrawRpmText(Canvas canvas)
        {
            string rpm = _currentValue.ToString("N0");
            // ToggleToSpeed swaps only the title; the number shown is CurrentValue either way.
            string title = _showSpeed ? _speedLabelStr : _rpmLabelStr;
            float componentOffset = _center.X + _needleRadius - 15; // offset to the right of the normal axis
            float labelWidth = _valueLabelPaint.MeasureText(_rpmLabelStr);
            // The title is drawn above the pivot line and the value below it, both centered on the
            // same x in the arc's open side.
            canvas.DrawText(title, componentOffset, _center.Y - (_labelSize / 2) - 5, _valueLabelPaint);
            canvas.DrawText(rpm, componentOffset, _center.Y + (_valueSize / 2), _valuePaint);
        }

        private void DrawNeedle(Canvas canvas)
        {
            if (_style == GaugeStyle.RPM)
                DrawRpmNeedle(canvas);
            else 
                DrawGasNeedle(canvas);
        }

        private void DrawGasNeedle(Canvas canvas)
        {
            float radius = _needleRadius;
            // With range 0..100 and value 50, scale is 45 and theta is 270 degrees, so the needle
            // points straight up. Values below the minimum pin it at 225 degrees (upper left), and
            // values above the maximum pin it at 315 degrees (upper right).
            float scale = 90f / GetMinMaxRange() * (_currentValue - _minimum);
            if (!_display || scale < 0)
                scale = 0;
            else if (scale > 90)
                scale = 90;
            double theta = ((225d + scale) / 180) * Math.PI;
            double xVector = radius * Math.Cos(theta);
            double yVector = radius * Math.Sin(theta);
            canvas.DrawOval(_centerPoint, _needlePointPaint);
            canvas.DrawLine(_center.X, _center.Y, _center.X + (float)xVector, _center.Y + (float)yVector, _needlePaint);
        }

        private void DrawRpmNeedle(Canvas canvas)
        {
            float radius = _needleRadius;
            // With range 0..100 and value 50, scale is 120 and theta is 180 degrees, so the needle
            // points left. Value 0 gives 60 degrees, which is lower right because canvas y grows
            // downward, and value 100 gives 300 degrees, upper right.
            float scale = 240f / GetMinMaxRange() * (_currentValue - _minimum);
            if (!_display || scale < 0)
                scale = 0;
            else if (scale > 240)
                scale = 240;
            double theta = ((60d + scale) / 180) * Math.PI;
            double xVector = radius * Math.Cos(theta);
            double yVector = radius * Math.Sin(theta);
            canvas.DrawOval(_centerPoint, _needlePointPaint);
            canvas.DrawLine(_center.X, _center.Y, _center.X + (float)xVector, _center.Y + (float)yVector, _needlePaint);
        }

        private void DrawWarningRegion(Canvas canvas)
        {
            switch (_style)
            {
                case GaugeStyle.RPM:
                    DrawRpmWarningRegion(canvas);
                    break;
                case GaugeStyle.Temperature:
                    DrawTemperatureWarningRegion(canvas);
                    break;
                default:
                    DrawGasWarningRegion(canvas);
                    break;
            }
        }

        private void DrawGasWarningRegion(Canvas canvas)
        {
            // The band covers the low end, starting at 225 degrees and sweeping scale degrees:
            // threshold 20 on 0..100 gives an 18-degree band. A threshold below the minimum, or at
            // or above the maximum, draws nothing.
            float scale = 90f / GetMinMaxRange() * (_threshold - _minimum);
            if (scale >= 0 && scale < 90)
                canvas.DrawArc(_warningRect, 225, scale, false, _warningRegionPaint);
        }

        private void DrawTemperatureWarningRegion(Canvas canvas)
        {
            // Temperature highlights the high end instead: threshold 80 on 0..100 gives a scale of
            // 72, so the band runs from 297 to 315 degrees.
            float scale = 90f / GetMinMaxRange() * (_threshold - _minimum);
            if (scale >= 0 && scale < 90)
                canvas.DrawArc(_warningRect, 225 + scale, 90 - scale, false, _warningRegionPaint);
        }

        private void DrawRpmWarningRegion(Canvas canvas)
        {
            // Threshold 75 on 0..100 gives a scale of 180, so the band runs from 240 degrees to
            // the arc's end at 300.
            float scale = 240f / GetMinMaxRange() * (_threshold - _minimum);
            if (scale >= 0 && scale < 240)
                canvas.DrawArc(_warningRect, 60 + scale, 240 - scale, false, _warningRegionPaint); // in sync with the dial drawn over the warning
        }

        private void DrawDial(Canvas canvas)
        {
            if (_style == GaugeStyle.RPM)
                DrawRpmDial(canvas);
            else
                DrawGasDial(canvas);
        }

        private void DrawGasDial(Canvas canvas)
        {
            canvas.DrawArc(_dialRect, 225, 90, false, _dialPaint);
            const double toRadians = Math.PI * 225 / 180; // arc runs from 225 to 315 degrees
            float diameter = _diameter / 2;
            float cos = (float)Math.Cos(toRadians);
            float sin = (float)Math.Sin(toRadians);
            float x0 = diameter * cos; // cos 225 = -0.7071
            float y0 = diameter * sin; // sin 225 = -0.7071
            // Each tick is a radial line running _startCapLength inward from the dial radius. The
            // second tick negates x to mirror the first across the vertical axis, which puts it at
            // 315 degrees.
            float x1 = (diameter - _startCapLength) * cos;
            float y1 = (diameter - _startCapLength) * sin;
            canvas.DrawLine(_center.X + x1, _center.Y + y1, _center.X + x0, _center.Y + y0, _dialPaint);
            canvas.DrawLine(_center.X - x1, _center.Y + y1, _center.X - x0, _center.Y + y0, _dialPaint);
        }

        private void DrawRpmDial(Canvas canvas)
        {
            // Only the starting end at 60 degrees gets a tick; the 300-degree end stays open
            // beside the text.
            canvas.DrawArc(_dialRect, 60, 240, false, _dialPaint);
            const double toRadians = Math.PI * 60 / 180; // arc runs from 60 to 300 degrees
            float diameter = _diameter / 2;
            float cos = (float)Math.Cos(toRadians);
            float sin = (float)Math.Sin(toRadians);
            float x0 = diameter * cos; // cos 60 = 0.5
            float y0 = diameter * sin; // sin 60 = 0.866
            float x1 = (diameter - _startCapLength) * cos;
            float y1 = (diameter - _startCapLength) * sin;
            canvas.DrawLine(_center.X + x1, _center.Y + y1, _center.X + x0, _center.Y + y0, _dialPaint);
        }

        #endregion
    }
}
