/*
 * Draws a fixed-size horizontal monitor bar: a title and the current percentage across the top, a
 * vector background below, and an accent fill from the subtrim position to the current percentage.
 * Percentages from -150 to 150 map linearly onto the bar through GetSliderPixelForPercent, which
 * every drawn position goes through. When three range labels are set, it also draws an up-pointer
 * under the current value and three labelled vertical lines for the low, subtrim and high
 * positions. Every property setter stores its value and calls PostInvalidate, so the next OnDraw
 * repaints from the current fields.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using System;

namespace PritaRen.UI.Views
{
	public class MonitorSlider : View
	{
		#region Construction
		/// <summary>
		/// The top 30 px hold the title row. The bar sits between y 30 and 53 (_SLIDER_BOTTOM), and
		/// the pointer and range labels are drawn below it.
		/// </summary>
		const int _TEXT_AREA_HEIGHT = 30;
		const int _TEXT_BASELINE = 23;

		const int _SLIDER_HEIGHT = 23;
		const int _SLIDER_WIDTH = 440;
		const int _SLIDER_BOTTOM = _TEXT_AREA_HEIGHT + _SLIDER_HEIGHT;

		const int _ENDS_WIDTH = 17;

		/// <summary>
		/// The scale is symmetric, from -_MAX_PCT to +_MAX_PCT, so 0 % lands in the middle of the
		/// bar.
		/// </summary>
		const float _MAX_PCT = 150;
		/// <summary>
		/// Scales a raw subtrim value to a percentage, so a value of 100 gives 6 %.
		/// </summary>
		const float _SUBTRIM_TO_PCT = 0.06f;

		private string _title = _DEFAULT_TITLE;
		const string _DEFAULT_TITLE = "Monitor";

		VectorDrawable _background;
		VectorDrawable _sliderUpPointer;
		VectorDrawable _sliderArrow;
		Paint _paint;
		bool _showPointerAndRangeLabels = false;
		bool _reverseLabels = false;

		private int _lowPercent;
		private int _highPercent;
		private int _subtrimValue;
		private int _currentPercent;
		private char[] _rangeLabels;

		public MonitorSlider(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			GetAttributeValues(context, attrs);
			SetupPaintObjects();
		}

		private void GetAttributeValues(Context context, IAttributeSet attrs)
		{
			var theme = context.Theme;
			var a = theme.ObtainStyledAttributes(attrs, Resource.Styleable.MonitorSlider, 0, 0);
			if (a.HasValue(Resource.Styleable.MonitorSlider_monitorTitle))
			{
				_title = a.GetString(Resource.Styleable.MonitorSlider_monitorTitle) ?? _DEFAULT_TITLE;
			}
			a.Recycle();
		}

		private void SetupPaintObjects()
		{
			_background = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.WidgetMonitorSlider, Context.Theme);
			_sliderArrow = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.WidgetSliderArrowRight, Context.Theme);
			_sliderUpPointer = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.WidgetSliderArrowUp, Context.Theme);

			_paint = new Paint
			{
				TextSize = 19f,
				AntiAlias = true,
				Dither = true,
				StrokeWidth = 1,
			};
		}

		#endregion Construction
		#region Public Properties

		public int LowPercent
		{
			get { return _lowPercent; }
			set { _lowPercent = value; PostInvalidate(); }
		}
		public int HighPercent
		{
			get { return _highPercent; }
			set { _highPercent = value; PostInvalidate(); }
		}
		public int SubtrimValue
		{
			get { return _subtrimValue; }
			set { _subtrimValue = value; PostInvalidate(); }
		}
		public int CurrentPercent
		{
			get { return _currentPercent; }
			set { _currentPercent = value; PostInvalidate(); }
		}

		public char[] RangeLabels
		{
			get { return _rangeLabels; }
			set
			{
				_rangeLabels = value;
				// Only lengths 3 and 0 pass. Three labels turn on the pointer and the range lines,
				// and an empty array turns them off.
				if (_rangeLabels.Length != 3 && _rangeLabels.Length != 0)
				{
					throw new ArgumentOutOfRangeException("Labels must be exactly 3 chars.");
				}
				_showPointerAndRangeLabels = (_rangeLabels.Length == 3);
				PostInvalidate();
			}
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; PostInvalidate(); }
		}
		public bool ReverseLabels
		{
			get { return _reverseLabels; }
			set { _reverseLabels = value; PostInvalidate(); }
		}

		#endregion Public Properties
		#region Protected Methods

		protected override void OnDraw(Canvas canvas)
		{
			DrawSlider(canvas);

			// DrawSlider leaves the paint in the accent color, so the color is set back to white
			// before the lines and text are drawn.
			_paint.TextAlign = Paint.Align.Center;
			_paint.Color = Context.GetColorExt(Resource.Color.White);

			if (_showPointerAndRangeLabels)
			{
				DrawLSHLines(canvas);
			}
			DrawTopRow(canvas);
		}

		private void DrawSlider(Canvas canvas)
		{
			_background.SetBounds(0, _TEXT_AREA_HEIGHT, _SLIDER_WIDTH, _SLIDER_BOTTOM);
			_background.Draw(canvas);

			var subtrimPixel = GetSliderPixelForPercent(SubtrimPercent);
			var currentPercentPixel = GetSliderPixelForPercent(CurrentPercent);

			if (_showPointerAndRangeLabels)
			{
				//draws the up arrow
				_sliderUpPointer.SetBounds(currentPercentPixel - 6, _SLIDER_BOTTOM + 1, currentPercentPixel + 6, _SLIDER_BOTTOM + 11);
				_sliderUpPointer.Draw(canvas);
			}

			// Swapping keeps the rectangle's left edge to the left of its right edge, so the fill
			// spans from subtrim to current whichever side current is on.
			if (currentPercentPixel > subtrimPixel)
			{
				var tmp = subtrimPixel;
				subtrimPixel = currentPercentPixel;
				currentPercentPixel = tmp;
			}

			_paint.Color = Context.GetPrimaryAccentColor();
			canvas.DrawRect(currentPercentPixel, _TEXT_AREA_HEIGHT, subtrimPixel, _SLIDER_BOTTOM, _paint);
		}
		/// <summary>
		/// LowPercent is negated, so it is given as a positive distance below zero. With
		/// ReverseLabels the first and third labels trade ends, while the middle label stays on the
		/// subtrim line.
		/// </summary>
		private void DrawLSHLines(Canvas canvas)
		{
			//DRAW 3 VERTICAL LINES
			DrawLineAndLabel(canvas, -LowPercent, _rangeLabels[_reverseLabels ? 2 : 0]);
			DrawLineAndLabel(canvas, SubtrimPercent, _rangeLabels[1]);
			DrawLineAndLabel(canvas, HighPercent, _rangeLabels[_reverseLabels ? 0 : 2]);
		}
		private void DrawLineAndLabel(Canvas canvas, int percent, char label)
		{
			int linePixel = GetSliderPixelForPercent(percent);

			canvas.DrawLine(linePixel, _TEXT_AREA_HEIGHT, linePixel, _SLIDER_BOTTOM, _paint);

			// The label baseline sits 29 px under the bar and is centred on its line by the Center
			// alignment set in OnDraw.
			canvas.DrawText(label.ToString(), linePixel, _SLIDER_BOTTOM + 29, _paint);
		}
		public int SubtrimPercent { get { return (int)Math.Round(SubtrimValue * _SUBTRIM_TO_PCT); } }

		/// <summary>
		/// Maps -150..150 linearly onto x 17..423, inside the 17 px end caps: 0 gives 17 + 0.5 ×
		/// 406 = 220. Values outside the range are not clamped, so 200 gives 491, past the 440 px
		/// background.
		/// </summary>
		private int GetSliderPixelForPercent(int percent)
		{
			int sliderWidth = 406;
			float currentRange = _MAX_PCT - -150;
			float newRange = 1 - 0;
			float newValue = ((percent - -150) * newRange) / currentRange;
			return (int)Math.Round(_ENDS_WIDTH + (sliderWidth * newValue));
		}
		private void DrawTopRow(Canvas canvas)
		{
			// The title is right-aligned to end at the view's centre, and the percentage starts 22
			// px to the right of it. The arrow fills the gap between centre + 8 and centre + 18.
			var midpoint = Width / 2;

			var pctStr = $"{CurrentPercent}%";

			_paint.TextAlign = Paint.Align.Right;
			canvas.DrawText(_title, midpoint, _TEXT_BASELINE, _paint);

			_paint.TextAlign = Paint.Align.Left;
			canvas.DrawText(pctStr, midpoint + 22, _TEXT_BASELINE, _paint);

			_sliderArrow.SetBounds(midpoint + 8, 11, midpoint + 18, 23);
			_sliderArrow.Draw(canvas);
		}

		#endregion Protected Methods
	}
}
