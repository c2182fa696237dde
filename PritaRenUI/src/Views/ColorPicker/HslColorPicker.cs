/*
 * Draws an HSL color picker made of three arc components (hue, saturation and lightness) plus a
 * filled preview circle in the current color. All three components share one Metrics object
 * holding the center and the HSL array, and one Paints object. The picker's color is therefore
 * always derived from that shared array. The constructor reads styled attributes with layered
 * fallbacks, and OnSizeChanged gives each arc its radius and the shared center before recomputing
 * indicator positions. Touches go to the arcs in turn, and their change events are re-raised as
 * this view's ColorChanged and ColorChangeDone.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Graphics;
using Java.Lang;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views.ColorPicker
{
    public class HslColorPicker : View
    {
        /// <summary>
        /// Recomputed from the shared HSL array on every read, so it reflects any component's
        /// latest change.
        /// </summary>
        public Color Color { get { return _metrics.Color(); } }
        public EventHandler? ColorChanged;
        public EventHandler? ColorChangeDone;

        /// <summary>
        /// Passed to every component, which reads and updates its Hsl entries and center. Replacing
        /// this object after construction would disconnect the components.
        /// </summary>
        private Metrics _metrics;
        private Paints _paints;

        private ArcComponent _hue;
        private ArcComponent _saturation;
        private ArcComponent _lightness;

        /// <summary>
        /// Read once from attributes and applied to the radius on each size change.
        /// </summary>
        private readonly float _hueRadiusOffset;
        private readonly float _saturationRadiusOffset;
        private readonly float _lightnessRadiusOffset;

        private readonly float _dpFactor;

        /// <summary>
        /// Set in OnSizeChanged to 0.7 of the saturation arc's radius. It stays 0 until the first
        /// layout.
        /// </summary>
        private float _previewRadius;

        public HslColorPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _metrics = new Metrics() { Density = Resources.DisplayMetrics.Density };
            _paints = new Paints();
            _dpFactor = Resources.DisplayMetrics.Density;

            // The TypedArray is recycled at the end of the constructor, after every attribute has
            // been read.
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.HSLColorPicker);

            // GetDimension returns pixels, and the fallback is multiplied by density: at density 2, a
            // fallback of 5 gives 10 px.
            float defaultArcWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_arc_width, 5 * _dpFactor);
            float defaultStrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_stroke_width, 2 * _dpFactor);
            float defaultIndicatorRadius = a.GetDimension(Resource.Styleable.HSLColorPicker_indicator_radius, 15 * _dpFactor);
            float defaultIndicatorStrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_indicator_stroke_width, 2 * _dpFactor);

            // Transparent fallbacks mean borders and indicator outlines are invisible unless a
            // color attribute is set.
            Color strokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_stroke_color, Color.Transparent);
            Color indicatorStrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_indicator_stroke_color, Color.Transparent);

            // Arc lengths and angles are read with GetFloat as plain numbers, not dimensions. A
            // value of 0 means unset and falls back to 155 for every arc.
            float defaultArcLength = a.GetFloat(Resource.Styleable.HSLColorPicker_arc_length, 0);
            float defaultRadiusOffset = a.GetDimension(Resource.Styleable.HSLColorPicker_radius_offset, 0);

            float defaultHueArcLength = defaultArcLength == 0 ? 155 : defaultArcLength;
            // An unset general offset gives saturation and lightness an offset of 25 dp. An
            // explicit offset applies to all three arcs.
            float defaultSatLightOffset = defaultRadiusOffset == 0 ? 25 * _dpFactor : defaultRadiusOffset;

            float hueArcLength = a.GetFloat(Resource.Styleable.HSLColorPicker_hue_arc_length, defaultHueArcLength);
            float hueStartAngle = a.GetFloat(Resource.Styleable.HSLColorPicker_hue_start_angle, 0);

            float saturationArcLength = a.GetFloat(Resource.Styleable.HSLColorPicker_saturation_arc_length, defaultHueArcLength);
            // Default start angles of 0, 100 and 280 with a length of 155 place the three arcs at
            // different positions around the circle.
            float saturationStartAngle = a.GetFloat(Resource.Styleable.HSLColorPicker_saturation_start_angle, 100);

            float lightnessArcLength = a.GetFloat(Resource.Styleable.HSLColorPicker_lightness_arc_length, defaultHueArcLength);
            float lightnessStartAngle = a.GetFloat(Resource.Styleable.HSLColorPicker_lightness_start_angle, 280);

            // Each arc-specific attribute overrides the shared default read above, which in turn
            // overrides the hard-coded fallback.
            _hue = new HueComponent(_metrics, _paints, hueArcLength, hueStartAngle)
            {
                StrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_hue_arc_width, defaultArcWidth),
                BorderWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_hue_stroke_width, defaultStrokeWidth),
                IndicatorStrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_hue_indicator_stroke_width, defaultIndicatorStrokeWidth),
                IndicatorStrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_hue_indicator_stroke_color, indicatorStrokeColor),
                StrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_hue_stroke_color, strokeColor),
                IndicatorRadius = a.GetDimension(Resource.Styleable.HSLColorPicker_hue_indicator_radius, defaultIndicatorRadius)
            };

            _saturation = new SaturationComponent(_metrics, _paints, saturationArcLength, saturationStartAngle)
            {
                StrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_saturation_arc_width, defaultArcWidth),
                BorderWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_saturation_stroke_width, defaultStrokeWidth),
                IndicatorStrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_saturation_indicator_stroke_width, defaultIndicatorStrokeWidth),
                IndicatorStrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_saturation_indicator_stroke_color, indicatorStrokeColor),
                StrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_saturation_stroke_color, strokeColor),
                IndicatorRadius = a.GetDimension(Resource.Styleable.HSLColorPicker_saturation_indicator_radius, defaultIndicatorRadius)
            };

            _lightness = new LightnessComponent(_metrics, _paints, lightnessArcLength, lightnessStartAngle)
            {
                StrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_lightness_arc_width, defaultArcWidth),
                BorderWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_lightness_stroke_width, defaultStrokeWidth),
                IndicatorStrokeWidth = a.GetDimension(Resource.Styleable.HSLColorPicker_lightness_indicator_stroke_width, defaultIndicatorStrokeWidth),
                IndicatorStrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_lightness_indicator_stroke_color, indicatorStrokeColor),
                StrokeColor = a.GetColor(Resource.Styleable.HSLColorPicker_lightness_stroke_color, strokeColor),
                IndicatorRadius = a.GetDimension(Resource.Styleable.HSLColorPicker_lightness_indicator_radius, defaultIndicatorRadius)
            };

            // Hue gets its own fallback of 1 dp so it sits further out than the 25 dp used by the
            // other two arcs.
            _hueRadiusOffset = a.GetDimension(Resource.Styleable.HSLColorPicker_hue_radius_offset, defaultRadiusOffset == 0 ? 1 * _dpFactor : defaultRadiusOffset);
            _saturationRadiusOffset = a.GetDimension(Resource.Styleable.HSLColorPicker_saturation_radius_offset, defaultSatLightOffset);
            _lightnessRadiusOffset = a.GetDimension(Resource.Styleable.HSLColorPicker_lightness_radius_offset, defaultSatLightOffset);
            // All three components feed the same two handlers, so subscribers cannot tell which
            // arc changed.
            _hue.ColorComponentChanged += this.OnColorComponentChanged;
            _saturation.ColorComponentChanged += this.OnColorComponentChanged;
            _lightness.ColorComponentChanged += this.OnColorComponentChanged;

            _hue.ColorChangeDone += this.OnColorChangeDone;
            _saturation.ColorChangeDone += this.OnColorChangeDone;
            _lightness.ColorChangeDone += this.OnColorChangeDone;

            a.Recycle();
        }

        /// <summary>
        /// The arcs are drawn first and the preview circle last, so the preview sits on top. A new
        /// anti-aliased Paint carries the current color on each draw.
        /// </summary>
        protected override void OnDraw(Canvas? canvas)
        {
            _hue.DrawComponent(canvas);
            _saturation.DrawComponent(canvas);
            _lightness.DrawComponent(canvas);

            Paint paint = new Paint(PaintFlags.AntiAlias)
            {
                Color = _metrics.Color()
            };
            canvas.DrawCircle(_metrics.CenterX, _metrics.CenterY, _previewRadius, paint);
        }

        /// <summary>
        /// Example: a 400 by 300 view with 8 px of padding on each side gives minDimen 300,
        /// radiusOffset 8 and radius 142, with the center at (200, 150). The center is stored
        /// before UpdateComponent runs, so indicator positions are computed against the new
        /// geometry. The preview radius uses the saturation radius after SetRadius has updated it.
        /// </summary>
        protected override void OnSizeChanged(int width, int height, int oldW, int oldH)
        {
            int minDimen = width > height ? height : width;
            float radiusOffset = (PaddingLeft + PaddingRight + PaddingTop + PaddingBottom) / 4f;
            float radius = minDimen / 2f - radiusOffset;

            _hue.SetRadius(radius, _hueRadiusOffset);
            _saturation.SetRadius(radius, _saturationRadiusOffset);
            _lightness.SetRadius(radius, _lightnessRadiusOffset);
            _previewRadius = 0.7f * _saturation.Radius;

            _metrics.CenterX = width / 2f;
            _metrics.CenterY = height / 2f;

            _hue.UpdateComponent(_hue.Angle);
            _saturation.UpdateComponent(_saturation.Angle);
            _lightness.UpdateComponent(_lightness.Angle);
        }

        /// <summary>
        /// Uses short-circuit evaluation: saturation sees the event only if hue declines it, and
        /// lightness only if both decline. The view is redrawn for every event, and false is
        /// returned only when all three arcs decline.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent? ev)
        {
            bool result = true;

            if (!_hue.OnTouchEvent(this, ev) && !_saturation.OnTouchEvent(this, ev))
            {
                result = _lightness.OnTouchEvent(this, ev);
            }

            Invalidate();

            return result;
        }

        /// <summary>
        /// ColorToHSL writes hue in degrees and saturation and lightness as fractions into the
        /// shared array. Each arc then moves its indicator to match, and the view is redrawn.
        /// </summary>
        public void SetColor(int color)
        {
            ColorUtils.ColorToHSL(color, _metrics.Hsl);
            _hue.UpdateAngle(_metrics.Hsl[0]);
            _saturation.UpdateAngle(_metrics.Hsl[1]);
            _lightness.UpdateAngle(_metrics.Hsl[2]);
            Invalidate();
        }

        /// <summary>
        /// Re-raised with the picker as sender, so subscribers never see the component.
        /// </summary>
        private void OnColorComponentChanged(object sender, EventArgs e)
        {
            ColorChanged?.Invoke(this, new EventArgs());
        }

        private void OnColorChangeDone(object sender, EventArgs e)
        {
            ColorChangeDone?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Divides by density, e.g. 30 px at density 2 gives 15 dp.
        /// </summary>
        private float PxToDp(float value)
        {
            return value / _dpFactor;
        }
    }

    /// <summary>
    /// Mutable state shared by the picker and its arcs. The default HSL of 0, 1 and 0.5 is fully
    /// saturated red, and Density stays 0 until the picker sets it.
    /// </summary>
    public class Metrics
    {
        public float CenterX { get; set; }
        public float CenterY { get; set; }
        public float[] Hsl { get; set; }
        public float Density { get; set; }

        public Metrics()
        {
            CenterX = 0;
            CenterY = 0;
            Hsl = new float[] { 0, 1, 0.5f };
            Density = 0;
        }

        /// <summary>
        /// Compares the six values rather than the Hsl array reference, so two instances with equal
        /// contents are equal.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is not Metrics)
            {
                return false;
            }

            Metrics metrics = (Metrics)other;
            return CenterX == metrics.CenterX &&
                CenterY == metrics.CenterY &&
                Density == metrics.Density &&
                Hsl[0] == metrics.Hsl[0] &&
                Hsl[1] == metrics.Hsl[1] &&
                Hsl[2] == metrics.Hsl[2];
        }

        /// <summary>
        /// Combines the same six values that Equals compares, multiplying by 31 at each step, so
        /// equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int result = CenterX.GetHashCode();
            result = 31 * result + CenterY.GetHashCode();
            result = 31 * result + Hsl[0].GetHashCode();
            result = 31 * result + Hsl[1].GetHashCode();
            result = 31 * result + Hsl[2].GetHashCode();
            result = 31 * result + Density.GetHashCode();
            return result;
        }

        public Color Color()
        {
            return new Color(ColorUtils.HSLToColor(Hsl));
        }

        /// <summary>
        /// Produces text such as "{200, 150}, {0, 1, 0.5}, 2": the center, then the HSL values,
        /// then the density.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{");
            builder.Append(CenterX);
            builder.Append(", ");
            builder.Append(CenterY);
            builder.Append("}, {");
            builder.Append(Hsl[0]);
            builder.Append(", ");
            builder.Append(Hsl[1]);
            builder.Append(", ");
            builder.Append(Hsl[2]);
            builder.Append("}, ");
            builder.Append(Density);

            return builder.ToString();
        }
    }

    /// <summary>
    /// One pair of anti-aliased paints, handed to every component through the constructor.
    /// </summary>
    public class Paints
    {
        public Paint ShaderPaint { get; set; }
        public Paint IndicatorPaint { get; set; }

        public Paints()
        {
            ShaderPaint = new Paint(PaintFlags.AntiAlias);
            IndicatorPaint = new Paint(PaintFlags.AntiAlias);
        }
    }
}
