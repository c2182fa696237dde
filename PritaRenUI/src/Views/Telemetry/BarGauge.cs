/*
 * Draws a telemetry gauge as a horizontal rounded bar centred in the view, with the minimum and
 * maximum range labels under the bar's ends and the value and unit in the bottom-right corner.
 * OnSizeChanged does the layout work: it picks the bar thickness, rebuilds _path, places the label
 * points and sizes the value text, all in fields inherited from LinearGauge. OnDraw then only
 * renders the shape and text at those positions. In preview mode no title, labels or value text
 * are placed or drawn.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using PritaRen.Core.ViewModels;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views.Telemetry
{
    class BarGauge : LinearGauge
    {
        /// <summary>
        /// Half the bar's thickness in pixels; OnSizeChanged uses one of these as the offset above
        /// and below the centre line and as the corner radius.
        /// </summary>
        private float _smallRadius;
        private float _largeRadius;
        private float _realPadding;

        public BarGauge(Context context) : base(context)
        {
            Initialize();
        }

        public BarGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Both constructors run this after the base constructor, so the radii and padding are
            // set before any size change reaches OnSizeChanged.
            MinimumSize = new Size(Common.Utils.dpToPx(133), Common.Utils.dpToPx(90));
            _smallRadius = Resources.GetDimension(Resource.Dimension.HalfMargin);
            _largeRadius = Resources.GetDimension(Resource.Dimension.StandardMargin);
            _realPadding = Resources.GetDimension(Resource.Dimension.padding);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            _width = w;
            _height = h;

            //Get space for the title
            if (!_inPreviewMode)
            {
                TruncateText(ref _titleText, _padding, _titleTextPaint);
            }

            float barHeight = _largeRadius;
            // Falls back to the small radius when the large bar would take more than a fifth of
            // the view height. For example, a 16px radius in a 150px tall view gives 150 / 32 ≈
            // 4.7, which is under 5.
            if (_height / (2 * barHeight) < 5)
            {
                barHeight = _smallRadius;
            }

            var graphAreaTop = _inPreviewMode ? _padding : _titlePoint.Y + _padding;
            _graphArea = new Rect(_padding, graphAreaTop, w - _padding, h - _minLabelSpace);

            int yAxis = (int)(_height * 0.5f);

            var rectTop = yAxis - barHeight;
            var rectBot = yAxis + barHeight;

            _path.Reset();
            // Corner radii equal to the half-thickness make both ends full semicircles.
            _path.AddRoundRect(_graphArea.Left + _realPadding, rectTop, _graphArea.Right - _realPadding, rectBot, barHeight, barHeight, Path.Direction.Cw);

            if (!_inPreviewMode)
            {
                //Figure out where to put the minimum and maximum labels
                using (var maxBounds = GetTextBounds(_maxValueText, _rangeTextPaint))
                {
                    //Minimum
                    _minValPoint.X = _graphArea.Left + (int)_realPadding;
                    // Both labels use the maximum label's height, so they share one baseline just
                    // below the bar.
                    _minValPoint.Y = (int)(rectBot) + _textTopPad + maxBounds.Height();

                    //Maximum
                    _maxValPoint.X = _graphArea.Right - maxBounds.Width() - (int)_realPadding;
                    _maxValPoint.Y = _minValPoint.Y;
                }

                //And resize the value text if we have room
                _valueTextPoint.Y = _height - _textBottomPad;
                int availableTextSpace = _valueTextPoint.Y - (_maxValPoint.Y + _padding);
                // Clamps the value text size to the space between the range labels and the bottom
                // padding. For example, 40px of space with limits of 30 and 60 gives 40.
                if (availableTextSpace <= _standardTextSize)
                {
                    _valueTextPaint.TextSize = _standardTextSize;
                }
                else if (availableTextSpace >= _maxTextSize)
                {
                    _valueTextPaint.TextSize = _maxTextSize;
                }
                else {
                    _valueTextPaint.TextSize = availableTextSpace;
                }
                
            }

            base.OnSizeChanged(w, h, oldw, oldh);
        }
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            string value = GetFormattedValue(Value) + " " + _unit;

            DrawShape(canvas);
            if (!_inPreviewMode)
            {
                using (var valueBounds = GetTextBounds(value, _valueTextPaint))
                {
                    // This is recomputed on every draw because the text width changes with the
                    // value, and it keeps the text right-aligned to _graphArea.
                    _valueTextPoint.X = _graphArea.Right - valueBounds.Width();
                }

                canvas.DrawText(_titleText, _titlePoint.X, _titlePoint.Y, _titleTextPaint);
                canvas.DrawText(_minValueText, _minValPoint.X, _minValPoint.Y, _rangeTextPaint);
                canvas.DrawText(_maxValueText, _maxValPoint.X, _maxValPoint.Y, _rangeTextPaint);
                canvas.DrawText(value, _valueTextPoint.X, _valueTextPoint.Y, _valueTextPaint);
            }
        }
    }
}
