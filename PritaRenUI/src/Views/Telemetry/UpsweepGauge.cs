/*
 * Draws a gauge whose filled shape rises from a low left edge through a curve to full height near
 * the right, inside a rectangle below the title. Each size change rebuilds the outline path and,
 * outside preview mode, truncates the title and places the range labels and the value text. OnDraw
 * draws the shape with DrawShape, then the labels and the value; preview mode shows only the
 * shape.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;

using PritaRen.Core.ViewModels;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;

using AColor = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using Size = Android.Util.Size;

namespace PritaRen.UI.Views.Telemetry
{
    class UpsweepGauge : LinearGauge
    {
        public UpsweepGauge(Context context) : base(context)
        {
            Initialize();
        }

        public UpsweepGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Minimum 133 by 90 dp, in pixels.
            MinimumSize = new Size(Common.Utils.dpToPx(133), Common.Utils.dpToPx(90));
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            _width = w;
            _height = h;

            if (!_inPreviewMode)
            {
                TruncateText(ref _titleText, _padding, _titleTextPaint);
            }

            // Preview mode has no title, so the graph starts at the padding; otherwise it starts
            // below the title baseline.
            int verticalTitlePos = _inPreviewMode ? _padding : _titlePoint.Y + _padding;

            // _minLabelSpace stays free under the graph for the range labels.
            _graphArea = new Rect(_padding, verticalTitlePos, w - _padding, h - _minLabelSpace);

            // Example: graph top 40, bottom 240, right 300: the divot is at 190, side 50, initialX
            // 250, control point y 167.2.
            float verticalDivot = 0.75f * _graphArea.Height() + _graphArea.Top;
            float side = _graphArea.Bottom - verticalDivot;
            float initialX = _graphArea.Right - side;
            float quadrantPoint = 0.636f * _graphArea.Height() + _graphArea.Top;

            _path.Reset();
            _path.MoveTo(_graphArea.Left, _graphArea.Bottom);
            _path.LineTo(_graphArea.Left, verticalDivot);
            // Curves from the left edge at the divot up to (initialX, top), pulled toward a
            // control point straight below that end.
            _path.QuadTo(initialX, quadrantPoint, initialX, _graphArea.Top);
            _path.LineTo(_graphArea.Right, _graphArea.Top);
            _path.LineTo(_graphArea.Right, _graphArea.Bottom);
            _path.LineTo(_graphArea.Left, _graphArea.Bottom);
            _path.Close();

            // Labels are placed only when they will be drawn.
            if (!_inPreviewMode)
            {
                float midPointY = 0.5f * _graphArea.Height() + _graphArea.Top;
                DetermineTextLocations((int)midPointY);
            }

            base.OnSizeChanged(w, h, oldw, oldh);
        }

        private void DetermineTextLocations(int midPointY)
        {
            Rect tmpRect;

            // Both range labels share one baseline under the graph, taken from the max text's
            // height; the max label is right-aligned by its measured width.
            using (tmpRect = GetTextBounds(_maxValueText, _rangeTextPaint))
            {
                _minValPoint.X = _graphArea.Left;
                _minValPoint.Y = _graphArea.Bottom + _textTopPad + tmpRect.Height();

                _maxValPoint.X = _graphArea.Right - tmpRect.Width();
                _maxValPoint.Y = _minValPoint.Y;
            }

            using (tmpRect = GetTextBounds(_titleText, _titleTextPaint))
            {
                // The value size is the space from below the title line down to the graph's
                // midpoint, clamped to the standard and max sizes. Example: top 40, standard 30,
                // padding 8 give 78; a midpoint of 140 gives 62.
                int subPointY = _graphArea.Top + _standardTextSize + _padding;
                int textSize = midPointY - subPointY;

                if (textSize <= _standardTextSize)
                {
                    _valueTextPaint.TextSize = _standardTextSize;
                }
                else if (textSize >= _maxTextSize)
                {
                    _valueTextPaint.TextSize = _maxTextSize;
                }
                else
                {
                    _valueTextPaint.TextSize = textSize;
                }
            }

            // Get height of value text since it never changes
            using (var valueBounds = GetTextBounds("0.00V", _valueTextPaint))
            {
                // Measured after TextSize is set above, so the baseline fits the new size.
                _valueTextPoint.Y = _titlePoint.Y + _padding + valueBounds.Height();
                _valueTextPoint.X = _graphArea.Left;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Formatted value, a space, then the unit.
            string value = GetFormattedValue(Value) + " " + _unit;

            DrawShape(canvas);

            if (!_inPreviewMode)
            {
                canvas.DrawText(_titleText, _titlePoint.X, _titlePoint.Y, _titleTextPaint);
                canvas.DrawText(_minValueText, _minValPoint.X, _minValPoint.Y, _rangeTextPaint);
                canvas.DrawText(_maxValueText, _maxValPoint.X, _maxValPoint.Y, _rangeTextPaint);
                canvas.DrawText(value, _valueTextPoint.X, _valueTextPoint.Y, _valueTextPaint);
            }
        }
    }
}
