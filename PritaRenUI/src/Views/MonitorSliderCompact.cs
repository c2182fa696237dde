/*
 * Draws a single-row monitor: the title at the left, a 290 px slider background starting at x 95,
 * and the current percentage right-aligned at x 440. The fill grows from the 0 % position towards
 * CurrentPercent, so negative values fill to the left of that point and positive values to the
 * right. Setters store the value and call PostInvalidate. OnDraw draws the slider first, then
 * resets the paint to white for the text.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using System;

namespace PritaRen.UI.Views
{
	public class MonitorSliderCompact : View
	{
		#region Construction

		/// <summary>
		/// The horizontal layout is a 95 px title area plus a 290 px slider plus a 55 px percentage
		/// area, 440 px in total.
		/// </summary>
		const int _CONTROL_WIDTH = 440;
		const int _CONTROL_HEIGHT = 23;

		const int _LEFT_TEXT_WIDTH = 95;
		const int _SLIDER_WIDTH = 290;
		const int _RIGHT_TEXT_WIDTH = 55;

		const int _ENDS_WIDTH = 17;

		const float _MAX_PCT = 150f;

		private string _title = _DEFAULT_TITLE;
		const string _DEFAULT_TITLE = "Monitor";

		VectorDrawable _background;
		Paint _paint;

		private int _lowPercent;
		private int _highPercent;
		private int _currentPercent;

		public MonitorSliderCompact(Context context, IAttributeSet attrs) : base(context, attrs)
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
			_background = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.WidgetMonitorSliderCompact, Context.Theme);

			_paint = new Paint
			{
				TextSize = 19f,
				AntiAlias = true,
				Dither = true,
				StrokeWidth = 1,
			};
		}

		#endregion Constructuion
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
		public int CurrentPercent
		{
			get { return _currentPercent; }
			set { _currentPercent = value; PostInvalidate(); }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; PostInvalidate(); }
		}

		#endregion Public Properties
		#region Protected Methods

		protected override void OnDraw(Canvas canvas)
		{
			DrawSlider(canvas);

			_paint.TextAlign = Paint.Align.Center;
			_paint.Color = Context.GetColorExt(Resource.Color.White);
			DrawTextLabels(canvas);
		}

		private void DrawSlider(Canvas canvas)
		{
			int left = _LEFT_TEXT_WIDTH;
			_background.SetBounds(left, 0, left + _SLIDER_WIDTH, _CONTROL_HEIGHT);
			_background.Draw(canvas);

			// The fill is anchored at 0 %, which is pixel 240. The swap puts the smaller pixel
			// first so that DrawRect gets left < right.
			var leftPixel = GetSliderPixelForPercent(0);
			var currentPixel = GetSliderPixelForPercent(CurrentPercent);

			if (currentPixel > leftPixel)
			{
				var tmp = leftPixel;
				leftPixel = currentPixel;
				currentPixel = tmp;
			}
			_paint.Color = Context.GetPrimaryAccentColor();
			canvas.DrawRect(currentPixel, 0, leftPixel, _CONTROL_HEIGHT, _paint);
		}

		/// <summary>
		/// Maps -150..150 onto x 112..368 as 95 + 17 + 256 × (p + 150) / 300. So 0 gives 240, 150
		/// gives 368, and values outside the range are not clamped.
		/// </summary>
		private int GetSliderPixelForPercent(int percent)
		{
			int left = _LEFT_TEXT_WIDTH;
			int sliderWidth = 256;
			float currentRange = _MAX_PCT - -150;
			float newRange = 1 - 0;
			float newValue = ((percent - -150) * newRange) / currentRange;
			return (int)Math.Round(left + _ENDS_WIDTH + (sliderWidth * newValue));
		}

		private void DrawTextLabels(Canvas canvas)
		{
			Rect bounds = new Rect();
			_paint.GetTextBounds(_title, 0, _title.Length, bounds);

			// Centres text vertically in the 23 px row: baseline = 11.5 + half the title's bounds
			// height, so a height of 13 gives 18. The percentage text reuses the title's bounds.
			var y = 11.5;
			var text_bottom_from_mid = (double)bounds.Height() / 2;

			int yp = (int)Math.Round(y + text_bottom_from_mid);

			_paint.TextAlign = Paint.Align.Left;
			canvas.DrawText(_title, 0, yp, _paint);

			_paint.TextAlign = Paint.Align.Right;
			var pctStr = $"{CurrentPercent}%";
			canvas.DrawText(pctStr, _CONTROL_WIDTH, yp, _paint);
		}

		#endregion Protected Methods
	}
}
