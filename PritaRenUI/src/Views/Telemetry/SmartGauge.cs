/*
 * Draws a scrolling history graph of a sensor value over the frame drawn by SmartGaugeBackground.
 * ProcessGraph must run for each new Value. It tracks the running max and min and, once the
 * stopwatch passes gaugeUpdateRate, shifts a new scaled sample into a fixed-length window.
 * initGraph then maps the samples to screen points and BuildCurve turns them into mCurve. OnDraw
 * strokes and fills that path into an offscreen bitmap and adds the title, value and max text.
 * Changing the timing window through setTimingWindow reallocates every sample array, and mCurve is
 * built and drawn under a lock shared by all instances.
 */
using System;
using System.Diagnostics;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidRectF = Android.Graphics.RectF;

namespace PritaRen.UI.Views.Telemetry
{
	public class SmartGauge : SmartGaugeBackground
	{
		/// <summary>
		/// Left end and height of the baseline, recomputed by initGraph; samples rise above lineY
		/// and negative ones fall below it.
		/// </summary>
		private float lineX;

		private float lineY;

		/// <summary>
		/// Milliseconds ProcessGraph waits between samples, set only as a side effect of reading
		/// window_xAxis: 0 for windows of up to 300 samples, otherwise the uncapped sample count.
		/// </summary>
		private int gaugeUpdateRate;

		//Points and Paths stuff
		private PointF[] points;
		/// <summary>
		/// Bezier control points per segment, allocated only when curved graphs are enabled;
		/// pointsCon1 keeps the previous point's height and pointsCon2 the current one's, both at
		/// the segment's horizontal midpoint.
		/// </summary>
		private PointF[] pointsCon1;
		private PointF[] pointsCon2;
		/// <summary>
		/// Initialize replaces these with arrays sized to window_xAxis, so these starting lengths
		/// are not kept.
		/// </summary>
		private float[] xPoints = { 10, 40, 70, 100, 130, 160, 190, 220, 240, 270 };
		/// <summary>
		/// yPoints holds samples already multiplied by yDensity or yDensityNeg, while actualYPoints
		/// keeps the raw values so a rescale can recompute yPoints; both share indices, with the
		/// oldest sample at 0.
		/// </summary>
		private float[] yPoints = new float[10];
		private float[] actualYPoints = new float[10];
		/// <summary>
		/// Offscreen bitmap that receives the baseline and curve each frame; OnDraw recreates it
		/// when the canvas size changes.
		/// </summary>
		Bitmap Bmp;
		Canvas BmpCanvas;

		// Smart Gauge properties
		private string GaugeName = "RPM";
		Core.Models.SensorType sensorType;

		/// <summary>
		/// Set by a new extreme in ProcessGraph or by a size change; the next initGraph clears it
		/// after rescaling every stored sample.
		/// </summary>
		private bool rescale = false;

		/// <summary>
		/// Times the gap since the last sample; it is restarted only when a sample is added.
		/// </summary>
		private Stopwatch stopwatch = new Stopwatch();
		public int window_mins { get; set; }
		public int window_secs { get; set; } = 30;

		// either 0.5s data per sec or 1 sec data per sec
		private int window_xAxis
		{
			// Two samples per second of window: 30 s gives 60 samples with gaugeUpdateRate 0,
			// while 3 min gives 360, so gaugeUpdateRate becomes 360 ms and the window is capped at
			// 300. Every read rewrites gaugeUpdateRate.
			get
			{
				var _window = ((window_mins * 60) + window_secs) * 2;

				if (_window > 300)
				{
					gaugeUpdateRate = _window;
					_window = 300;
				}
				else
				{
					gaugeUpdateRate = 0;
				}

				return _window;
			}
		}

		public bool rescaleRequired
		{
			set
			{
				rescale = value;
			}
		}

		/// <summary>
		/// Running extremes that initGraph uses to scale the samples; Initialize sets both to the
		/// current Value.
		/// </summary>
		private float _currentMax = float.MinValue;

		private float _currentMin = float.MaxValue;

		private Rect r = new Rect();

		private string _currentMaxFormatted = "";

		/// <summary>
		/// Each pair holds the normal and the zoomed text size in dp, multiplied by density when
		/// drawn.
		/// </summary>
		private float[] _noDataTextSize = new float[] { 16, 25 };
		private float[] _titleTextSize = new float[] { 15, 25 };
		private float[] _valueTextSize = new float[] { 24, 48 };
		private float[] _maxValueTextSize = new float[] { 15, 25 };

		private bool _isZoom;
		/// <summary>
		/// Zoom enlarges graphLimit and moves the text, and the layout request lets the view be
		/// measured again for it.
		/// </summary>
		public bool IsZoom
		{
			get => _isZoom;
			set
			{
				_isZoom = value;
				RequestLayout();
			}
		}

		// Device specific properties
		Path mCurve = new Path();
		protected Paint clearBitmap = new Paint
		{
			Color = Color.White,
			AntiAlias = true,
			StrokeWidth = 4f
		};
		/// <summary>
		/// Pixel heights that the peak above the baseline and the deepest value below it are scaled
		/// to; initGraph sets both.
		/// </summary>
		private float graphLimit;
		private float graphLimitNeg;

		public SmartGauge(Context context) : base(context)
		{
			Initialize();
		}

		public SmartGauge(Context context, Core.ViewModels.SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
		{
			Initialize();
		}

		/// <summary>
		/// Layout-inflated gauges build their own model and read the title and max from styled
		/// attributes, using "Not Bound" for a missing title and 20 for a missing max.
		/// </summary>
		public SmartGauge(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_gaugeModel = new Core.ViewModels.SensorGaugeModel();
			_gaugeModel.Gauge = Core.Telemetry.Configuration.GaugeType.SmartGauge;
			TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.SmartGauge, 0, 0);
			_titleText = a.GetString(Resource.Styleable.SmartGauge_title);
			if (_titleText == "" || _titleText == null)
			{
				_titleText = "Not Bound";
			}
			SetMaxValue(a.GetFloat(Resource.Styleable.SmartGauge_maxvalue, 20.0f));
			Initialize();
			_inputType = Core.Telemetry.Configuration.GaugeInputType.RPM;
		}

		/// <summary>
		/// Initialize runs only when the window actually changes, because it reallocates the sample
		/// arrays and drops the history.
		/// </summary>
		public void setTimingWindow(int Mins, int Secs)
		{
			var reInitRequired = false;
			if (Mins != window_mins || Secs != window_secs)
				reInitRequired = true;


			window_mins = Mins;
			window_secs = Secs;

			if (reInitRequired)
			{
				Initialize();
			}
		}


		/// <summary>
		/// Clears the history and sets the peak to the current Value; the loop covers window_xAxis
		/// entries, which match the array lengths while the window was last applied through
		/// Initialize.
		/// </summary>
		public void Reset(bool invalidateRequired)
		{
			_currentMax = Value;
			for (var i = 0; i < window_xAxis; i++)
			{
				yPoints[i] = 0;
				actualYPoints[i] = 0;
			}
			if (invalidateRequired) 
				Invalidate();
		}

		/// <summary>
		/// Choosing a sensor type also switches the input type to Custom.
		/// </summary>
		public void SetSensorType(Core.Models.SensorType sensorType)
		{
			this.sensorType = sensorType;
			_inputType = Core.Telemetry.Configuration.GaugeInputType.Custom;
		}

		public Core.Models.SensorType GetSensorType()
		{
			return sensorType;
		}

		public void SetGaugeName(string GaugeName)
		{
			this.GaugeName = GaugeName;
		}

		public string GetGaugeName()
		{
			return GaugeName;
		}

		/// <summary>
		/// The unit comes from GetUnitValue for the default input type; a non-empty unit is
		/// appended in parentheses, so title T with unit u becomes "T(u)".
		/// </summary>
		public void SetTitleText(string _titleText)
		{
			_unit = GetUnitValue(default(Core.Telemetry.Configuration.GaugeInputType));
			if (string.IsNullOrEmpty(_unit))
			{
				this._titleText = _titleText;
			}
			else
			{
				this._titleText = _titleText + "(" + _unit + ")";
			}
		}

		public string GetTitleText()
		{
			return _titleText;
		}

		public void SetGaugeInputType(Core.Telemetry.Configuration.GaugeInputType gaugeInput)
		{
			_inputType = gaugeInput;
			ResetMacro();
		}

		/// <summary>
		/// Sizes all sample arrays to window_xAxis and spaces xPoints across the box, then starts
		/// the stopwatch so ProcessGraph can take its first sample.
		/// </summary>
		private void Initialize()
		{
			var currentX = 1f;
			// This spacing is overwritten: coordinateX recomputes xPoints from the box width
			// straight after the loop.
			var requiredPointDistance = 300.0f / window_xAxis;
			MinimumSize = new Android.Util.Size(Common.Utils.dpToPx(133), Common.Utils.dpToPx(90));
			xPoints = new float[window_xAxis];
			yPoints = new float[window_xAxis];
			actualYPoints = new float[window_xAxis];
			_currentMax = Value;
			_currentMin = Value;

			for (var i = 0; i < xPoints.Length; i++)
			{
				xPoints[i] = i;
				currentX += requiredPointDistance;
			}

			coordinateX();
			clearBitmap.SetStyle(Paint.Style.Fill);

			stopwatch.Start();
		}


		/// <summary>
		/// Timer callback; each elapsed event only requests a redraw.
		/// </summary>
		public void HandleGaugeUpdate(Object sender, ElapsedEventArgs arg)
		{
			Invalidate();
		}
		public override void SetStyle(Core.Telemetry.Configuration.GaugeOverlayStyle style)
		{
			_style = style;
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			// The base size handling is not called here; the flag only makes the next initGraph
			// rescale stored samples to the new box.
			rescaleRequired = true;
		}

		/// <summary>
		/// Spreads yPoints.Length positions evenly over the box width, starting one step in: width
		/// 300 with 60 samples gives a step of 5 and positions 5, 10 … 300. The last slot is pinned
		/// to the box width so float rounding leaves no gap at the right edge.
		/// </summary>
		private void coordinateX()
		{
			var distance = box.Width() / yPoints.Length;

			if (xPoints.Length != yPoints.Length)
				xPoints = new float[yPoints.Length];

			var currentX = distance;
			for (var i = 0; i < yPoints.Length; i++)
			{
				xPoints[i] = currentX;
				currentX += distance;
			}

			xPoints[xPoints.Length - 1] = box.Width();
		}

		/// <summary>
		/// Reallocates points, and the control arrays when curves are on, only when the needed
		/// length changes; otherwise initControls overwrites the existing PointF objects.
		/// </summary>
		private void clearPointArrays()
		{
			bool newAssignmentRequired = false;

			// creating entire point array size:
			// yPoints represent the data,
			// xPoints = 0.5s data per second/unit, each unit represent 0.5 second, and 1 is 1 second.
			// we force a 0 left to right to indicate we are not receiving telemetry.
			// we add 3 points (Left,Left,Data), to keep visually uniform data
			var currentPointsLength = xPoints.Length + 3 + 1;

			if (points == null)
				newAssignmentRequired = true;
			else if (points.Length != currentPointsLength)
				newAssignmentRequired = true;

			if (newAssignmentRequired)
			{
				// new arrays with start + data, And reset
				points = new PointF[currentPointsLength];
				if (Core.Globals.Features.SmartDashboardCurvedGraphs)
				{
					pointsCon1 = new PointF[points.Length];
					pointsCon2 = new PointF[points.Length];
				}

				for (var i = 0; i < points.Length; i++)
				{
					points[i] = new PointF();
					if (Core.Globals.Features.SmartDashboardCurvedGraphs)
					{
						pointsCon1[i] = new PointF();
						pointsCon2[i] = new PointF();
					}
				}
			}

		}

		private void initGraph()
		{
			coordinateX();
			lineX = box.Left;
			// A negative range lifts the baseline by dividing by 1.25: with top 3 and height 200
			// it sits at 147, or at 117.6 when negatives are possible, leaving room below.
			if(_minValue< 0)
			{
				lineY = (box.Top + (box.Height() * 0.72f))/1.25f;
			}
			else
			{
				lineY = box.Top + (box.Height() * 0.72f);
			}
			clearPointArrays();
			// Points are placed from yPoints before the rescale further down, so rescaled heights
			// reach the screen on the following call.
			initControls();
			if(_minValue<0)
			{
				graphLimit = box.Height() * (IsZoom ? 0.315f : 0.215f);
			}
			else
			{
				graphLimit = box.Height() * (IsZoom ? 0.42f : 0.32f);
			}
			graphLimitNeg =  box.Height() - (box.Height()*0.07f)- lineY;

			// Density is multiplied in here and again in dpToPx, so it cancels: with peak 100,
			// graphLimit 64 and density 2, yDensity is 0.32, a Value of 50 is stored as 16 and
			// drawn 32 px high, half of graphLimit.
			var attainedMax = _currentMax * density;
			var attainedMin = _currentMin * density;

			// Scale factors map the peak to graphLimit pixels and the minimum to graphLimitNeg; a
			// zero peak or minimum gives a factor of zero.
			yDensity = attainedMax != 0 ? graphLimit / attainedMax : 0;
			yDensityNeg = attainedMin != 0 ? graphLimitNeg / Math.Abs(attainedMin) : 0;
			if (rescale)
			{
				rescale = false;
				for (var i = 0; i < yPoints.Length; i++)
				{
					yPoints[i] = (actualYPoints[i] >= 0) ? actualYPoints[i] * yDensity : actualYPoints[i] * yDensityNeg;
				}
			}

			// The two control points of each segment sit at its horizontal midpoint, one at the
			// start height and one at the end height, so the cubic leaves and enters every point
			// flat.
			if (Core.Globals.Features.SmartDashboardCurvedGraphs)
			{
				for (var i = 1; i < points.Length; i++) {
					pointsCon1[i].Set((points[i].X + points[i - 1].X) / 2, points[i - 1].Y);
					pointsCon2[i].Set((points[i].X + points[i - 1].X) / 2, points[i].Y);
				}
			}

		}

		/// <summary>
		/// xPoints[0] is never read, because the first sample is drawn at box.Left.
		/// </summary>
		private void initControls()
		{

			// first three point to initlaize
			for (var i = 0; i < 3; i++)
			{
				// The three baseline anchors and the final baseline point make the path start and
				// end on lineY, so the fill closes along the baseline.
				points[i].Set((float)(box.Left), lineY);
			}

			// 4th point = first point from data, the data reaches out from left 
			points[3].Set((float)(box.Left), (float)(lineY - dpToPx(yPoints[0])));

			// from 5 to last second last with the second graph values ..this is based on first three points circling back to initial lineY value.
			for (var i = 4; i < points.Length - 1; i++)
			{
				// Point i takes sample i-3, so samples 1 to N-1 land on xPoints 1 to N-1 and the
				// newest sample reaches the right edge.
				points[i].Set((float)(box.Left + xPoints[i - 3]), (float)(lineY - dpToPx(yPoints[i - 3])));
			}

			//last point
			points[points.Length - 1].Set((float)(box.Left + xPoints[xPoints.Length - 1]), lineY);
		}

		/// <summary>
		/// Call once per new Value, before the next draw.
		/// </summary>
		public void ProcessGraph()
		{
			// A new peak is also mirrored into the minimum, so after 80 the minimum becomes -80
			// unless a lower Value follows; either change flags a rescale.
			if (_currentMax < Value)
			{
				_currentMax = Value;
				_currentMin = _currentMax * -1.0f;
				rescale = true;
			}

			if(_currentMin > Value)
			{
				_currentMin = Value;
				rescale = true;
			}

			// Invalid or disabled telemetry wipes the history on every call, so the graph stays
			// flat until the data is valid again.
			if (!IsTelemetryValid  || !isEnabled)
			{
				Reset(false);
			}

			// With gaugeUpdateRate 0 a sample is taken whenever at least a millisecond has passed;
			// longer windows wait that many milliseconds. Shifting left drops the oldest sample
			// and frees the last slot for the newest.
			if (stopwatch.ElapsedMilliseconds > gaugeUpdateRate)
			{
				Array.Copy(yPoints, 1, yPoints, 0, yPoints.Length - 1);
				Array.Copy(actualYPoints, 1, actualYPoints, 0, actualYPoints.Length - 1);

				// Value itself is clamped, so the text drawn later also shows the clamped value.
				Value = Value < _minValue ? _minValue : Value;
				yPoints[yPoints.Length - 1] = (Value >= 0) ? Value * yDensity : Value * yDensityNeg;
				actualYPoints[yPoints.Length - 1] = Value;


				stopwatch.Restart();
			}

			initGraph();
			BuildCurve();
		}

		/// <summary>
		/// Rebuilds mCurve under the static lock, so drawCurvedLineAndPath never reads a half-built
		/// path from another instance or thread.
		/// </summary>
		private void BuildCurve()
		{
			lock (curveSyncLock)
			{
				mCurve.Reset();
				mCurve.MoveTo(points[0].X, points[0].Y);

				if (Core.Globals.Features.SmartDashboardCurvedGraphs)
				{
					for (var i = 1; i < points.Length; i++)
					{
						mCurve.CubicTo(pointsCon1[i].X, pointsCon1[i].Y, pointsCon2[i].X, pointsCon2[i].Y, points[i].X, points[i].Y);
					}
				}
				else
				{
					for (var i = 1; i < points.Length; i++)
					{
						mCurve.LineTo(points[i].X, points[i].Y);
					}
				}
			}
		}


		/// <summary>
		/// The base draws the frame first. The baseline and curve go into the transparent bitmap
		/// while the text goes straight onto the canvas, and the bitmap is composited last, so the
		/// graph appears above the text.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// this is finally how we draw - a bitmap is drawn to a  normal canvas
			if (Bmp == null)
			{

				Bmp = Bitmap.CreateBitmap(canvas.Width, canvas.Height, Bitmap.Config.Argb8888);
			}

			if (Bmp.Width != canvas.Width || Bmp.Height != canvas.Height)
			{
				// canvas.width/height = actual drawn area on the layout - the bitmapped gauge 
				Bmp = Bitmap.CreateBitmap(canvas.Width, canvas.Height, Bitmap.Config.Argb8888);
			}

			Bmp.EraseColor(Color.Transparent);
			BmpCanvas = new Canvas(Bmp);

			drawLine(canvas);
			drawCurvedLineAndPath(canvas);

			string label = GetFormattedValue(Value);
			_currentMaxFormatted = GetFormattedValue(_currentMax);

			drawText(canvas, label);
			// The no-data message shows only on an enabled gauge; a disabled gauge shows the setup
			// prompt instead.
			if (!IsTelemetryValid && isEnabled)
			{
				drawNoData(canvas, _context.Resources.GetString(Resource.String.SensorLang_30776_82332));
			}

			if (!isEnabled)
			{
				drawNoData(canvas, _context.Resources.GetString(Resource.String.PRESS_AND_HOLD));
			}


			// Final how we draw - a bitmap is drawn to a  normal canvas
			canvas.DrawBitmap(Bmp, 0, 0, null);
		}

		/// <summary>
		/// Centres msg in the box using centre alignment.
		/// </summary>
		private void drawNoData(Canvas canvas, string msg)
		{
			string noDataText = msg;

			canvas.GetClipBounds(r);
			// now drawing the No Text...

			// these should go in OnDraw as they are mostly computation - only draw actions should take place in the paint action
			var cHeight = (int)box.Height();
			var cWidth = (int)box.Width();

			mPaint.Color = TextColor;
			mPaint.TextSize = _noDataTextSize[0] * density;
			mPaint.TextAlign = Paint.Align.Center;
			mPaint.GetTextBounds(noDataText, 0, noDataText.Length, r);
			var xPos = ((float)cWidth / 2.0f) - r.Left;
			var yPos = (float)cHeight / 2.0f;
			if (IsZoom)
				mPaint.TextSize = _noDataTextSize[1] * density;
			canvas.DrawText(noDataText, xPos, yPos, mPaint);

		}

		/// <summary>
		/// Draws the title, the current value and the MAX label; zoom gives each its own size and
		/// place.
		/// </summary>
		private void drawText(Canvas canvas, string labelValue)
		{
			var noTelemetryColor = Color.LightGray;
			var noTelemetryColor2 = Color.LightGray;
			
			// name is read before the disabled branch rewrites _titleText, so the replacement
			// shows from the next draw and stays until the title is set again.
			var name = _titleText;

			if (!isEnabled)
			{
				_titleText = "NOT SETUP";
			}

			canvas.GetClipBounds(r);
			// now drawing the Title...

			// these should go in OnDraw as they are mostly computation - only draw actions should take place in the paint action
			var cHeight = (int)box.Height();
			var cWidth = (int)box.Width();

			{
				mPaint.Color = IsTelemetryValid ? TextColor : noTelemetryColor;
				mPaint.TextSize = _titleTextSize[0] * density;
				mPaint.TextAlign = Paint.Align.Left;
				mPaint.GetTextBounds(name, 0, name.Length, r); // bounds rect r is filled
				var xPos = ((float)cWidth / 2.0f) - (r.Width() / 2.0f) - r.Left;
				var yPos = box.Top + Common.Utils.dpToPx(15);

				if (IsZoom)
				{
					mPaint.TextSize = _titleTextSize[1] * density;
					xPos = cWidth * 0.05f;
					yPos = cHeight * 0.15f;
				}
				canvas.DrawText(name, xPos, yPos, mPaint);

			}
			{
				mPaint.TextSize = _valueTextSize[0] * density;
				mPaint.TextAlign = Paint.Align.Left;
				mPaint.Color = IsTelemetryValid ? TextColor : noTelemetryColor2;
				mPaint.GetTextBounds(labelValue, 0, labelValue.Length, r);
				var xPos = (cWidth / 2.0f) - (r.Width() / 2.0f) - r.Left;
				var yPos = (cHeight * 0.2f) + r.Height();


				if (IsZoom)
				{
					mPaint.TextSize = _valueTextSize[1] * density;
					mPaint.GetTextBounds(labelValue, 0, labelValue.Length, r);
					xPos = (cWidth * 0.9f) - r.Width();
					yPos = (cHeight * 0.1f) + r.Height();
				}

				// A disabled gauge keeps the value's position but draws a blank.
				if (!isEnabled)
				{
					labelValue = " ";
				}
				canvas.DrawText(labelValue, xPos, yPos, mPaint);
			}
			{
				var maxLabel = "MAX: " + _currentMaxFormatted;
				if (!isEnabled)
				{
					maxLabel = " ";
				}

				// constant as the bottom text of OTT 
				mPaint.TextSize = _maxValueTextSize[0] * density;
				mPaint.Color = IsTelemetryValid ? TextColor : noTelemetryColor2;
				mPaint.TextAlign = Paint.Align.Left;
				mPaint.GetTextBounds(maxLabel, 0, maxLabel.Length, r);
				var xPos = (float)cWidth / 2.0f - r.Width() / 2.0f - r.Left;
				var yPos = box.Bottom * 0.98f;

				if (_isZoom)
				{
					mPaint.TextSize = _maxValueTextSize[1] * density;
					xPos = cWidth * 0.05f;
					yPos = cHeight * 0.25f;
				}
				canvas.DrawText(maxLabel, xPos, yPos, mPaint);
			}
		}

		/// <summary>
		/// Draws the baseline into the bitmap across the box at lineY.
		/// </summary>
		private void drawLine(Canvas canvas)
		{

			mPaint.Color = BaseLineColor;
			mPaint.SetStyle(Paint.Style.Stroke);
			mPaint.StrokeWidth = 3.0f * density;

			BmpCanvas.DrawLine(lineX, lineY, box.Right, lineY, mPaint);
		}

		/// <summary>
		/// The path is stroked first and then filled with GraphFill, both within one lock hold.
		/// </summary>
		private void drawCurvedLineAndPath(Canvas canvas)
		{
			lock (curveSyncLock)
			{
				mPaint.Color = MainColor;
				mPaint.SetStyle(Paint.Style.Stroke);
				mPaint.StrokeWidth = 2.0f * density;
				mPaint.AntiAlias = true;

				BmpCanvas.DrawPath(mCurve, mPaint);

				mPaint.Color = GraphFill;
				mPaint.SetStyle(Paint.Style.Fill);

				BmpCanvas.DrawPath(mCurve, mPaint);
			}
		}


		/// <summary>
		/// Static, so it guards mCurve across every instance.
		/// </summary>
		static object curveSyncLock = new object();
	}

}
