using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace PritaRen.UI.Views.Telemetry
{
	internal class SweepGauge : LinearGauge
	{
		private int _graphCenterX;

		public SweepGauge(Context context) : base(context)
		{
			Initialize();
		}

		public SweepGauge(Context context, Core.ViewModels.SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
		{
			Initialize();
		}

		private void Initialize()
		{
			MinimumSize = new Android.Util.Size(Common.Utils.dpToPx(133), Common.Utils.dpToPx(90));
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			_width = w;
			_height = h;

			if (!_inPreviewMode)
				TruncateText(ref _titleText, _padding, _titleTextPaint);

			int topPad = _inPreviewMode ? _padding : _titlePoint.Y + _padding;

			// Define the graph geometry and point objects.
			_graphArea = new Rect(_padding, topPad, w - _padding, (h - _minLabelSpace)); //leave space for the bottom graph lables
			_graphCenterX = (int)(_graphArea.Width() * 0.5);

			// The curve's control point sits at 61% of the width, and the right edge spans from
			// the top to 63% of the height, giving the sweep its taper.
			float right = 0.61f * _graphArea.Width() + _graphArea.Left;
			float rightLineUpperY = 0.63f * _graphArea.Height() + _graphArea.Top;
			float rightLineLowerY = 0.77f * _graphArea.Height() + _graphArea.Top;

			_path.Reset();

			_path.MoveTo(_graphArea.Left, _graphArea.Bottom); // _graphArea.Bottom - gives you the bottom of rectangle/bottom right corner
			_path.LineTo(_graphArea.Left, rightLineLowerY); // determines the left straight side of the rectangle which means the left edge is now reduced by 23% of it's height 
			_path.QuadTo(right, _graphArea.Top, _graphArea.Right, _graphArea.Top); // determines the shape of the right edge of the rectangle or trapezium, from top right to to center
			_path.LineTo(_graphArea.Right, rightLineUpperY);  //determines the slope of the rectangle's right side
			_path.QuadTo(right, rightLineUpperY, _graphArea.Left, _graphArea.Bottom);  //from bottom half the rectange is the two lines shrink.
			_path.Close(); //close path at the bottom left corner

			if (!_inPreviewMode)
				DetermineTextLocations((int)rightLineUpperY);

			base.OnSizeChanged(w, h, oldw, oldh);
		}

		private void DetermineTextLocations(int rightLineLowerY)
		{
			string labelText;
			Rect minValueBounds;
			bool minMaxBoundNotIncluded;

			using (var _minMaxValueBounds = GetTextBounds(_maxValueText, _rangeTextPaint))

			{
				_minValPoint.X = _graphArea.Left;
				_minValPoint.Y = _graphArea.Bottom + _textTopPad + _minMaxValueBounds.Height();

				_maxValPoint.X = _graphArea.Right - _minMaxValueBounds.Width();
				_maxValPoint.Y = rightLineLowerY + (_textTopPad) + _minMaxValueBounds.Height();
			}

			labelText = _maxValueText;

			// here evaluate if the _valueTextPaint size overlaps the upper right line in which case we just reduce the size with 0.5 value - to standard size of 18
			var valueTextHeightAllowed = (_minValPoint.Y - (_maxValPoint.Y + _padding));

			minValueBounds = GetTextBounds(_minValueText, _rangeTextPaint);
			minMaxBoundNotIncluded = false;
			_valueTextPoint.Y = _minValPoint.Y;
			// The value text starts at the space between the max and min labels, never below the
			// standard size.
			_valueTextPaint.TextSize = valueTextHeightAllowed > _standardTextSize ? valueTextHeightAllowed : _standardTextSize;
			do

			{
				using (var _textBounds = GetTextBounds(labelText, _valueTextPaint))
				{

					// Shrinks half a pixel at a time until the max-value text clears the min label
					// or reaches the standard size; both conditions end the loop.
					if (_graphArea.Right - _textBounds.Width() < (minValueBounds.Right + _padding)) //overlaps minmax
					{
						// reduce font half a pixel
						var testIfReducable = (_valueTextPaint.TextSize - .5f);
						if (testIfReducable >= _standardTextSize)
						{
							_valueTextPaint.TextSize = testIfReducable;
						}
					}
					else
					{
						minMaxBoundNotIncluded = true;
					}
				}


			} while (!minMaxBoundNotIncluded && _valueTextPaint.TextSize > _standardTextSize);
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			string labelValue = GetFormattedValue(Value) + " " + _unit;

			DrawShape(canvas);

			if (!_inPreviewMode)
			{

				using (Rect valLabelBounds = GetTextBounds(labelValue, _valueTextPaint))
				{
					// The value text is right-aligned again every frame, because its width changes
					// with the reading.
					_valueTextPoint.X = _graphArea.Right - valLabelBounds.Width();
				}

				canvas.DrawText(_titleText, _titlePoint.X, _titlePoint.Y, _titleTextPaint);
				canvas.DrawText(_minValueText, _minValPoint.X, _minValPoint.Y, _rangeTextPaint);
				canvas.DrawText(_maxValueText, _maxValPoint.X, _maxValPoint.Y, _rangeTextPaint);
				canvas.DrawText(labelValue, _valueTextPoint.X, _valueTextPoint.Y, _valueTextPaint);
			}

		}
	}
}
