/*
 * Shared base for arc-shaped gauges. A subclass sets the start and end angles, and on resize it
 * lays out _graphArea, _radialCenter, _arcRectangle and the background bitmap before calling this
 * class's OnSizeChanged. That call builds a full-area foreground (a solid color or a sweep
 * gradient centered on _radialCenter) and, for the two segmented styles, a grid of arc wedges.
 * Each DrawShape builds a wedge mask scaled to the value's fraction of the sweep and combines it
 * with the cached layers through Mask and Union. It applies the grid when a style is set and
 * strokes the outline path.
 */
using Android.Content;
using Android.Graphics;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
namespace PritaRen.UI.Views.Telemetry
{
    class RadialGauge : Gauge
    {
        protected const bool _drawOutline = false;
        /// <summary>
        /// Grid angles in degrees: segmented wedges are 12° with 1° gaps, vertical segmented wedges
        /// 1° with 1° gaps.
        /// </summary>
        const int _minorGridBlockAngle = 1;
        const int _minorGridGapAngle = 1;
        const int _majorGridBlockAngle = 12;
        const int _majorGridGapAngle = 1;
        /// <summary>
        /// _sweep holds the clockwise span from _startAngle to _endAngle in [0, 360), as set by
        /// SetAngles.
        /// </summary>
        protected int _endAngle;
        protected int _minLabelSpace;
        protected int _startAngle;
        protected int _sweep;
        protected string _minValueText;
        protected string _maxValueText;

        protected Bitmap _backgroundBitmap;
        protected Bitmap _foregroundBitmap;
        protected Bitmap _overlayBitmap;
        protected Paint _outlinePaint;
        protected Path _fillPath;
        protected Path _outlinePath;
        protected Point _radialCenter;
        protected RectF _viewableMask;
        protected RectF _arcRectangle;
        protected RadialGauge(Context context) : base(context)
        {
            Initialize();
        }

        protected RadialGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
        {
            Initialize();
        }

        private void Initialize()
        {
            _viewableMask = new RectF();
            _backgroundBitmap = null;
            _foregroundBitmap = null;
            _overlayBitmap = null;
            _fillPath = new Path();
            _outlinePath = new Path();
            _radialCenter = new Point();
            // No label strip by default; subclasses set their own.
            _minLabelSpace = 0;
            if (!_inPreviewMode)
            {
                using (Rect titleBounds = GetTextBounds(_titleText, _titleTextPaint))
                {
                    _titlePoint.X = _padding;
                    _titlePoint.Y = _padding + titleBounds.Height();
                }
                _minValueText = GetFormattedValue(_minValue) + " " + _unit;
                _maxValueText = GetFormattedValue(_maxValue) + " " + _unit;
            }
            // A 2 px black stroke used for the outline path on every draw.
            _outlinePaint = new Paint(PaintFlags.AntiAlias);
            _outlinePaint.Color = GetColor(Resource.Color.Black);
            _outlinePaint.SetStyle(Paint.Style.Stroke);
            _outlinePaint.StrokeWidth = 2;
        }

        /// <summary>
        /// The label text is refreshed here because Initialize builds it only once; preview mode
        /// shows no labels.
        /// </summary>
        public override void SetMinimum(float newValue)
        {
            base.SetMinimum(newValue);
            if (!_inPreviewMode)
            {
                _minValueText = GetFormattedValue(_minValue) + " " + _unit;
            }
        }

        public override void SetMaximum(float newValue)
        {
            base.SetMaximum(newValue);
            if (!_inPreviewMode)
            {
                _maxValueText = GetFormattedValue(_maxValue) + " " + _unit;
            }
        }

        protected override void Dispose(bool disposing)
        {
            _backgroundBitmap?.Dispose();
            _foregroundBitmap?.Dispose();
            _overlayBitmap?.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // Foreground first, then grid; both read geometry that the subclass must set before
            // calling this.
            MakeForeground();
            MakeGridOverlay();
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        protected void SetAngles(int start, int end)
        {
            _startAngle = start;
            _endAngle = end;
            // Negative spans wrap around: start 270, end 90 gives -180 + 360 = 180; start 180, end
            // 270 gives 90.
            _sweep = _endAngle - _startAngle;
            if (_sweep < 0)
            {
                _sweep += 360;
            }
        }

        protected Bitmap MakeScaledMask()
        {
            // The wedge starts at the start angle, and its sweep is truncated toward zero, so a
            // 90° sweep at 0.33 gives 29°. Passing true for useCenter makes it a pie slice that
            // reaches the band. The caller owns and disposes the returned bitmap.
            float percent = GetRangePercent(Value);
            int editedSweep = (int)(_sweep * percent);
            Bitmap mask = MakeBitmap();
            using (Canvas c = new Canvas(mask))
            {
                c.DrawArc(_arcRectangle, _startAngle, editedSweep, true, _foregroundPaint);
            }
            return mask;
        }

        float[] MakeGradientPositions()
        {
            // Positions are fractions of a full turn because SweepGradient spreads colors around
            // the whole circle from 3 o'clock: 180 to 270 gives {0.5, 0.75}, and with three colors
            // the midpoint 225 adds 0.625.
            int start = _startAngle;
            int end = _endAngle;
            int half = start + (_sweep / 2);
            // When the arc wraps past 0°, positions are rebased to start at 0 and MakeForeground
            // rotates the shader by the start angle: start 270, end 90 gives {0, 0.25, 0.5}
            // rotated 270°.
            if (end < start)
            {
                start = 0;
                half = half - _startAngle;
                end = _sweep;
            }
            // Exactly two colors get two stops; three or more get three, so colors past the third
            // are not used.
            if (_gaugeModel.Colors.Length == 2)
            {
                return new float[] { (float)start / 360.0f, (float)end / 360.0f };
            }
            else
            {
                return new float[] { (float)start / 360.0f, (float)half / 360.0f, (float)end / 360.0f };
            }
        }
        private void MakeForeground()
        {
            _foregroundBitmap?.Dispose();
            _foregroundBitmap = MakeBitmap();
            using (Canvas fgCanvas = new Canvas(_foregroundBitmap))
            {
                // No model or no colors uses the default color, one color fills solid, and two or
                // more build the sweep gradient.
                if (_gaugeModel == null || _gaugeModel.Colors.Length == 0)
                {
                    _foregroundPaint.Color = new Color(_defaultColor);
                    fgCanvas.DrawRect(_graphArea, _foregroundPaint);
                }
                else if (_gaugeModel.Colors.Length == 1)
                {
                    _foregroundPaint.Color = new Color(_gaugeModel.Colors[0]);
                    fgCanvas.DrawRect(_graphArea, _foregroundPaint);
                }
                else
                {
                    float[] pos = MakeGradientPositions();
                    int[] colors = new int[pos.Length];
                    for (int index = 0; index < colors.Length; ++index)
                        colors[index] = index < _gaugeModel.Colors.Length ? _gaugeModel.Colors[index] : (int)Color.Black;
                    using(Paint paint = new Paint(PaintFlags.AntiAlias))
                    {
                        Matrix matrix = new Matrix();
                        if (_endAngle < _startAngle)
                        {
                            matrix.PostRotate(_startAngle, _radialCenter.X, _radialCenter.Y);
                        }
                        Shader shader = new SweepGradient(_radialCenter.X, _radialCenter.Y, colors, pos);
                        shader.SetLocalMatrix(matrix);
                        paint.SetShader(shader);
                        fgCanvas.DrawRect(_graphArea, paint);
                    }
                }
            }
        }
        private void MakeGridOverlay()
        {
            // Before the first layout there is no arc rectangle, so a style set early builds
            // nothing; OnSizeChanged calls this again.
            if (_arcRectangle == null)
            {
                return;
            }
            int start = _startAngle;
            int sweep = _sweep;
            int block, gap;

            // Other styles return before touching the overlay, so an earlier grid bitmap stays
            // allocated while DrawShape skips it for None.
            if (_style == GaugeOverlayStyle.VerticalSegmented)
            {
                block = _minorGridBlockAngle;
                gap = block + _minorGridGapAngle;
            }
            else if (_style == GaugeOverlayStyle.Segmented)
            {
                block = _majorGridBlockAngle;
                gap = block + _majorGridGapAngle;
            }
            else
            {
                return;
            }
            _overlayBitmap?.Dispose();
            _overlayBitmap = MakeBitmap();
            using (Canvas gridCanvas = new Canvas(_overlayBitmap))
            {
                // The do-while draws at least one wedge; with a 90° sweep and 13° steps, wedges
                // start at 180, 193 and so on up to 258, seven in all, the last ending at 270.
                do
                {
                    gridCanvas.DrawArc(_arcRectangle, start, block, true, _foregroundPaint);
                    start += gap;
                    sweep -= gap;
                } while (sweep > 0);
            }
        }

        public override void SetStyle(GaugeOverlayStyle style)
        {
            _style = style;
            MakeGridOverlay();
        }

        protected void DrawShape(Canvas canvas)
        {
            // The foreground goes through Mask with the value wedge, then Mask with the background
            // bitmap, then Union with the background; the grid is applied last to that combined
            // image.
            Bitmap mask = MakeScaledMask();
            Bitmap fore = Mask(_foregroundBitmap, mask);
            Bitmap back = Mask(fore, _backgroundBitmap);
            Bitmap empty = Union(back, _backgroundBitmap);
            if (_style == GaugeOverlayStyle.None)
            {
                canvas.DrawBitmap(empty, 0, 0, _foregroundPaint);
            }
            else
            {
                Bitmap shaped = Mask(empty, _overlayBitmap);
                canvas.DrawBitmap(shaped, 0, 0, _foregroundPaint);
                shaped?.Dispose();
            }
            // Stroked on every draw after the gauge image, so it sits on top.
            canvas.DrawPath(_outlinePath, _outlinePaint);
            mask?.Dispose();
            fore?.Dispose();
            back?.Dispose();
            empty?.Dispose();
        }
    }
}
