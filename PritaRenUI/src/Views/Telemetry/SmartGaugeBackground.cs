/*
 * Draws the frame behind a smart gauge and picks its colours from where Value sits between the min
 * and max. Each OnDraw reads the display density and insets the measured size by 3 dp to form box.
 * It fills the outer rounded rectangle with MainColor, paints box with a vertical gradient and
 * adds a corner triangle. UpdateColors runs from each constructor and whenever SetMaxValue or
 * SetMinValue changes a bound, mapping the value to one of five colour bands or a sixth grey entry
 * for invalid or disabled telemetry. Subclasses reuse box, density, mPaint, the colours and
 * yDensity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Content;
using AndroidRectF = Android.Graphics.RectF;

namespace PritaRen.UI.Views.Telemetry
{
	public class SmartGaugeBackground : Gauge
	{
		private const int _step = 5;

		private Core.ViewModels.SensorGaugeModel gaugeModel;
		private bool inPreviewMode;

		public bool isTelemetryActive { get; set; }
		public bool isReverse { get; set; }

		public bool isEnabled { get; set; }

		#region Layout properties
		protected int width { get; set; }
		protected int height { get; set; }
		#endregion

		#region Device Size variables

		protected float yDensity { get; set; }
		protected float yDensityNeg { get; set; }

		#endregion

		#region Color/styling
		/// <summary>
		/// True only when telemetry is flagged active and ErrFlag is zero; it drives the grey
		/// colours and the no-data text.
		/// </summary>
		public bool IsTelemetryValid
		{
			get { return isTelemetryActive && ErrFlag == 0; }
		}
		/// <summary>
		/// Each palette lists five bands by the index from getPalletIndex, plus a sixth entry at
		/// index 5 for invalid or disabled telemetry.
		/// </summary>
		protected string[] _mainColorPalette = 
		{ 
			"#1B75BC", //blue
			"#39B54A", //green
			"#FDB913", //yellow
			"#F37021", //orange
			"#EE3124", //red
			"#C2CDD3" //(grey set) not connected 
		};

		protected string[] _graphBaseLinePalette = 
		{ 
			"#A5BAE0",
			"#B6DCAE",
			"#FFDFA4",
			"#FCC198",
			"#F9AE91",
			"#D2DBE0" //not connected light gray
		};

		protected string[] _graphFillPalette =  
		{ 
			"#E5E9F6",
			"#EAF4E7",
			"#FFF5E4",
			"#FFEDE0",
			"#FEE8DD",
			"#C2CDD3" //not connected light gray
		};

		protected string[] _graphFillPalette_dark =  
		{
			"#021d43",
			"#003f0a",
			"#563c00",
			"#541b00",
			"#540200",
			"#69747b" //not connected light gray
		};

		protected string[] _graphFill_GradientPalette = 
		{ 
			"#eceff8",
			"#f0f7ee",
			"#fff8e6",
			"#fff0e6",
			"#feeee6",
			"#E4E9EC" //not connected light gray
		};

		protected string _graphFill_GradientPalette_dark = "#060606";

		protected Color MainColor { get; set; } = Color.Rgb(228, 233, 236);
		protected Color BaseLineColor { get; set; } = Color.Rgb(228, 233, 236);
		protected Color GraphFill { get; set; } = Color.Rgb(228, 233, 236);
		protected Color GraphFillGrad1{ get; set; } = Color.Rgb(228, 233, 236);
		protected Color GraphFillGrad2 { get; set; } = Color.Rgb(228, 233, 236);
		#endregion

		#region Drawing properties
		/// <summary>
		/// Pixels per dp, refreshed from display metrics on each draw and 1 until the first draw.
		/// </summary>
		protected float density = 1.0f;
		protected Paint _GradientPaint = new Paint()
		{
			AntiAlias = true
		};
		protected Paint mPaint = new Paint
		{
			Color = Color.Rgb(228, 233, 236),
			AntiAlias = true,
			StrokeWidth = 4f
		};

		/// <summary>
		/// box is outerRect inset by 3 dp on each side, the area the subclass graph uses.
		/// </summary>
		protected RectF box = new RectF();
		protected RectF outerRect = new RectF();
		#endregion
		public SmartGaugeBackground(Context context) : base(context)
		{
			UpdateColors();
		}

		public SmartGaugeBackground(Context context, Core.ViewModels.SensorGaugeModel gaugeModel, bool inPreviewMode) : this(context)
		{
			this.gaugeModel = gaugeModel;
			this.inPreviewMode = inPreviewMode;
			UpdateColors();
		}

		public SmartGaugeBackground(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			UpdateColors();
		}

		public override void SetStyle(Core.Telemetry.Configuration.GaugeOverlayStyle style)
		{

		}

		/// <summary>
		/// Colours are refreshed only when the bound actually changes.
		/// </summary>
		public void SetMaxValue(float _maxValue)
		{
			if (this._maxValue != _maxValue)
			{
				this._maxValue = _maxValue;
				UpdateColors();
			}
		}

		public void SetMinValue(float _minValue)
		{
			if(this._minValue!=_minValue)
			{
				this._minValue = _minValue;
				UpdateColors();
			}
		}

		public float GetMaxValue()
		{
			return _maxValue;
		}

		/// <summary>
		/// Fixes all colours for the current Value; GraphFill uses the dark fill palette, and the
		/// gradient runs from the theme's dark colour to a fixed dark shade.
		/// </summary>
		protected override void UpdateColors()
		{
			base.UpdateColors();

			// Color Pallete using max or min value from freshly recived Value data.
			var colorIndex = getPalletIndex(_maxValue, _minValue, Value);

			//gradient background
			GraphFillGrad1 = new Color(AndroidX.Core.Content.ContextCompat.GetColor(_context, Resource.Color.themeDark));
			GraphFillGrad2 = Color.ParseColor(_graphFill_GradientPalette_dark);

			//Main and base line
			MainColor = Color.ParseColor(_mainColorPalette[colorIndex]);
			BaseLineColor = Color.ParseColor(_graphBaseLinePalette[colorIndex]);

			//Graphfill = Shadow image
			GraphFill = Color.ParseColor(_graphFillPalette_dark[colorIndex]); //Shadow image
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// initPoints must run first, because it refreshes the density and box used by both
			// boxes and by the subclass.
			initPoints();

			// Box geometry
			outerBox(canvas);
			innerBox(canvas);
		}


		/// <summary>
		/// With density 2 and a 200 × 120 measure, box spans 6 to 194 across and 6 to 114 down.
		/// </summary>
		private void initPoints()
		{
			density = Resources.DisplayMetrics.Density;

			// Box geometry
			outerRect.Left = 0;
			outerRect.Top = 0;
			outerRect.Right = width;
			outerRect.Bottom = height;

			box.Left = outerRect.Left + 3 * density;
			box.Top = outerRect.Top + 3 * density;
			box.Right = outerRect.Right - 3 * density;
			box.Bottom = outerRect.Bottom - 3 * density;
		}
		private void innerBox(Canvas canvas)
		{
			// The gradient runs top to bottom over the full outer height, behind the subclass
			// graph.
			LinearGradient _gradient = new LinearGradient(0, 0, 0, outerRect.Bottom, GraphFillGrad1, GraphFillGrad2, Shader.TileMode.Mirror);
			_GradientPaint.SetShader(_gradient);
			canvas.DrawRoundRect(box, 10f, 10f, _GradientPaint);
			drawPath(canvas);
		}

		/// <summary>
		/// A right triangle in the bottom-right corner with legs a tenth of box.Right: for Right
		/// 200 it starts at x 180 on the bottom and rises 20 px up the right edge.
		/// </summary>
		private void drawPath(Canvas canvas)
		{
			// Draw threshold color
			mPaint.Color = MainColor;
			mPaint.AntiAlias = true;
			Path path = new Path();
			path.MoveTo(box.Right * 0.9f, box.Bottom);
			path.LineTo(box.Right, box.Bottom - (box.Right - (box.Right * 0.9f)));
			path.LineTo(box.Right, box.Bottom);
			path.LineTo(box.Right * 0.9f, box.Bottom);
			path.Close();
			canvas.DrawPath(path, mPaint);
		}
		/// <summary>
		/// Fills the whole measured area; the inner box painted over it leaves a 3 dp MainColor
		/// border.
		/// </summary>
		private void outerBox(Canvas canvas)
		{
			// Draw threshold color
			mPaint.Color = MainColor;
			mPaint.AntiAlias = true;
			mPaint.SetStyle(Paint.Style.Fill);
			canvas.DrawRoundRect(outerRect, 10, 10, mPaint);

		}
		/// <summary>
		/// Splits the range into five bands: with max 100 and min 0, a value of 50 gives floor(2.5)
		/// = 2, and 100 gives 5, capped to 4. Below the minimum the absolute value is taken, so -10
		/// gives band 1. Reverse maps band b to 4 - b, floored at 0.
		/// </summary>
		public int getPalletIndex(float _maxRange, float _minRange, float value)
		{
			var colorIndex = 0;
			float rangeDiff = _maxRange - _minRange;

			//split the range into color bands of "5"
			colorIndex = Math.Abs((int)Math.Floor(5.0f * (value - _minRange) / rangeDiff));

			//reverse colors
			if (isReverse)
			{
				colorIndex = 4 - colorIndex;
				colorIndex = colorIndex < 0 ? 0 : colorIndex;
			}

			//Disable and/or telemetry connected
			if (!IsTelemetryValid || !isEnabled)
			{
				// Invalid or disabled telemetry overrides any band with the grey entry.
				return 5;
			}

			return colorIndex > 4 ? 4 : colorIndex;
		}

		/// <summary>
		/// Keeps the spec sizes for initPoints; these are the sizes passed in, not the dimensions
		/// the base sets.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			width = MeasureSpec.GetSize(widthMeasureSpec);
			height = MeasureSpec.GetSize(heightMeasureSpec);
		}
		/// <summary>
		/// Rounds to whole pixels: 2.4 dp at density 2 gives 5.
		/// </summary>
		protected float dpToPx(float dp)
		{
			// Converts dp pixel to actual pixel based on device resolution
			return (float)Math.Round(dp * density);
		}
	}
}
