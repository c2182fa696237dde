/*
 * Lays out and draws a quarter-circle gauge whose arc runs clockwise from the left side (180°) to
 * the top (270°) around the bottom-right corner of a square fitted into the graph area.
 * OnSizeChanged computes the square, an oversized arc rectangle, the band-shaped fill path, the
 * outline path, the background bitmap and the text positions. It then calls RadialGauge, which
 * builds the foreground and grid overlay from them. OnDraw reuses RadialGauge.DrawShape and then
 * draws the title, range labels and current value on top.
 */
using Android.Content;
using Android.Graphics;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using Android.Text.Method;
using Android.Util;

namespace PritaRen.UI.Views.Telemetry
{
    class QuarterRadialGauge : RadialGauge
    {
        /// <summary>
        /// Bar and tick thicknesses as percentages of the square's side.
        /// </summary>
        const int _barWidthPercent = 12;
        const int _ticWidthPercent = 18;
        float _doubleTextSize;
        float _realPadding;
        /// <summary>
        /// Set when the room for the value text is less than the double text size; the text then
        /// shrinks to fit and is right-aligned to the graph area instead of the square.
        /// </summary>
        bool _valueOnEdge;

        public QuarterRadialGauge(Context context) : base(context)
        {
            Initialize();
        }

        public QuarterRadialGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode) 
            : base(context, gaugeModel, inPreviewMode)
        {
            Initialize();
        }
        private void Initialize()
        {
            // Minimum of 133 by 90 dp; angles 180 to 270 give a 90° sweep.
            MinimumSize = new Android.Util.Size(Common.Utils.dpToPx(133), Common.Utils.dpToPx(90));
            SetAngles(180, 270);
            _minLabelSpace = _padding;
            _doubleTextSize = Resources.GetDimension(Resource.Dimension.DoubleStandardText);
            _realPadding = Resources.GetDimension(Resource.Dimension.padding);
            if (!_inPreviewMode)
            {
                using (Rect titleBounds = GetTextBounds(_titleText, _titleTextPaint))
                {
                    _titlePoint.X = _padding;
                    _titlePoint.Y = _padding + titleBounds.Height();
                }
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            _width = w;
            _height = h;
            // Preview mode has no title laid out, so the graph starts at the padding; otherwise it
            // starts one padding below the title baseline.
            int top = _inPreviewMode ? _padding : _titlePoint.Y + _padding;
            _graphArea?.Dispose();
            _graphArea = new Rect(_padding, top, w - _padding, h - _minLabelSpace);

            int graphWidth = _graphArea.Width();
            int graphHeight = _graphArea.Height();
            int diameter = graphHeight;
            int insetX = 0;
            int insetY = 0;

            // The square takes the shorter side and is centered along the longer one: a 300 by 100
            // area gives diameter 100 and insetX 100.
            if (graphHeight > graphWidth)
            {
                diameter = graphWidth;
                insetY = (graphHeight - diameter) / 2;
            }
            else
            {
                diameter = graphHeight;
                insetX = (graphWidth - diameter) / 2;
            }

            // Integer percentages: diameter 100 gives a 12 px bar and 18 px ticks.
            int barThickness = (_barWidthPercent * diameter) / 100;
            int ticThickness = (_ticWidthPercent * diameter) / 100;
            _viewableMask?.Dispose();
            _viewableMask = new RectF(_graphArea.Left, _graphArea.Top, _graphArea.Left + diameter, _graphArea.Top + diameter);
            _viewableMask.Offset(insetX, insetY);


            _arcRectangle?.Dispose();
            // The arc rectangle is four diameters wide, centered on the square's bottom-right
            // corner with a radius of two diameters, so wedges drawn from it cover the whole
            // square: a square at 0..100 gives -100..300 and center (100, 100).
            _arcRectangle = new RectF(_viewableMask.Left - diameter, _viewableMask.Top - diameter, _viewableMask.Right + (2 * diameter), _viewableMask.Bottom + (2 * diameter));

            _radialCenter.X = (int)_viewableMask.Right;
            _radialCenter.Y = (int)_viewableMask.Bottom;

            // A band between an outer quadratic curve (bottom-left to top-right, control point at
            // top-left) and an inner curve inset by barThickness; it is the shape of the
            // background bitmap.
            _fillPath.Reset();
            _fillPath.MoveTo(_viewableMask.Left, _viewableMask.Bottom);
            _fillPath.QuadTo(_viewableMask.Left, _viewableMask.Top, _viewableMask.Right, _viewableMask.Top);
            _fillPath.LineTo(_viewableMask.Right, _viewableMask.Top + barThickness);
            _fillPath.QuadTo(_viewableMask.Left + barThickness, _viewableMask.Top + barThickness, _viewableMask.Left + barThickness, _viewableMask.Bottom);
            _fillPath.Close();

            // An open outline: a tick along the bottom, the outer curve, then a tick down the
            // right edge.
            _outlinePath.Reset();
            _outlinePath.MoveTo(_viewableMask.Left + ticThickness, _viewableMask.Bottom);
            _outlinePath.LineTo(_viewableMask.Left, _viewableMask.Bottom);
            _outlinePath.QuadTo(_viewableMask.Left, _viewableMask.Top, _viewableMask.Right, _viewableMask.Top);
            _outlinePath.LineTo(_viewableMask.Right, _viewableMask.Top + ticThickness);

            _backgroundBitmap?.Dispose();
            _backgroundBitmap = MakeBitmap();
            using (Canvas bgCanvas = new Canvas(_backgroundBitmap))
            {
                bgCanvas.DrawPath(_fillPath, _backgroundPaint);
            }

            if (!_inPreviewMode)
            {
                // The min label starts just right of the bottom tick on the square's bottom edge;
                // the max label is right-aligned below the top tick.
                _minValPoint.X = (int)_viewableMask.Left + ticThickness + _padding;
                _minValPoint.Y = (int)_viewableMask.Bottom;
                using (Rect maxL = GetTextBounds(_maxValueText, _rangeTextPaint))
                {
                    _maxValPoint.X = (int)_viewableMask.Right - maxL.Width();
                    _maxValPoint.Y = (int)_viewableMask.Top + ticThickness + _padding + maxL.Height();
                    // The value text fits between the max label baseline and one label height
                    // above the min label, less padding on both sides; centerHeight 80, valuePos
                    // 30 and _realPadding 8 give allHeight 34, so with a double size of 40 the
                    // text shrinks to 34 and its baseline is centerLine 55 plus 17 = 72.
                    int centerHeight = _minValPoint.Y - maxL.Height();
                    int valuePos = _maxValPoint.Y;
                    int centerLine = (centerHeight + valuePos) / 2;
                    float allHeight = centerHeight - valuePos - (_realPadding * 2);
                    _valueOnEdge = allHeight < _doubleTextSize;
                    _valueTextPaint.TextSize = _valueOnEdge ? allHeight : _doubleTextSize;
                    int vHalf = (int)(_valueTextPaint.TextSize / 2);
                    _valueTextPoint.Y = centerLine + vHalf;
                }
            }
            // The base call runs last because RadialGauge builds its gradient and grid from
            // _radialCenter and _arcRectangle set above.
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Formatted on each frame because Value changes; the X position is recomputed below
            // for the same reason, since the text width varies.
            string displayValue = GetFormattedValue(Value) + " " + _unit;

            DrawShape(canvas);
            if (!_inPreviewMode)
            {
                using (Rect value = GetTextBounds(displayValue, _valueTextPaint))
                {
                    _valueTextPoint.X = _valueOnEdge ? _graphArea.Right - value.Width() : (int)(_viewableMask.Right) - value.Width();
                }
                canvas.DrawText(_titleText, _titlePoint.X, _titlePoint.Y, _titleTextPaint);
                canvas.DrawText(_minValueText, _minValPoint.X, _minValPoint.Y, _rangeTextPaint);
                canvas.DrawText(_maxValueText, _maxValPoint.X, _maxValPoint.Y, _rangeTextPaint);
                canvas.DrawText(displayValue, _valueTextPoint.X, _valueTextPoint.Y, _valueTextPaint);
            }
        }
    }
}
