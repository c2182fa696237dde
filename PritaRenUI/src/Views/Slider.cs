/*
 * Draws a horizontal value slider with fixed-pixel end caps, a tick track, a handle and a top row
 * of text, and turns touches into value changes. Touches go first to TryHandleDrag, which claims
 * presses on the handle and maps later moves to a value. Presses it does not claim go to a
 * GestureDetector whose listener starts a SliderData timer, so taps on the end caps and each timer
 * tick step the value by one increment. All paths end in the CurrentValue setter, which clamps to
 * the range, raises CurrentValueChanged unless a drag step suppresses it, and requests a redraw.
 * ClampTo links a second slider whose value bounds this one during drags.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using System;
using System.Threading;

namespace PritaRen.UI.Views
{
	public class Slider : View
	{
		/// <summary>
		/// All sizes are raw pixels used directly: the track occupies y from 25 down to the view
		/// height, and each end cap is 59 px wide.
		/// </summary>
		private const int _TEXT_AREA_HEIGHT = 25;
		private const int _TEXT_BASELINE = 16;
		private const int _SLIDER_HEIGHT = 45;
		private const int _HANDLE_WIDTH = 39;
		private const int _ENDS_WIDTH = 59;
		/// <summary>
		/// Drag steps raise CurrentValueChanged only on every second call; see SetHandleDraggedTo.
		/// </summary>
		private const int _RATE_LIMIT = 2;
		private const int _LABEL_MARGIN = 20;

		private string _valueFormat;
		private string _label;
		private string _labelRight;
		private string _labelLeft;

		/// <summary>
		/// Counts drag steps over the view's lifetime; its parity decides which steps raise the
		/// event.
		/// </summary>
		private float _rateLimitCounter;

		private float _increment;
		private float _maxValue;
		private float _minValue;

		/// <summary>
		/// Value and x position at touch-down on the handle. Drag steps are measured from these
		/// rather than from the previous move, and UndoDrag restores this value.
		/// </summary>
		private float _dragStartValue;
		private float _currentValue;
		private float _dragStartX;

		private bool _isDraggingHandle;
		/// <summary>
		/// Set during a rate-limited drag step so the CurrentValue setter skips the event.
		/// </summary>
		private bool _suppressCVChanged;

		private Drawable _negativeEnd;
		private Drawable _handle;
		private Drawable _positiveEnd;
		private Drawable _sliderArrow;
		private Paint _paint;
		private GestureDetector _touch;

		/// <summary>
		/// Shared with the TouchListener: holds the latest touch position and drives the
		/// hold-to-repeat timer.
		/// </summary>
		private SliderData _sharedHoldPressData;

		private Slider _clampSlider;
		private bool _preventFromGoingBelow;

		public Slider(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			GetAttributeValues(context, attrs);
			SetupPaintObjects();
			SetupTapGestureDetector(context);
		}

		private void GetAttributeValues(Context context, IAttributeSet attrs)
		{
			TypedArray a = context.Theme.ObtainStyledAttributes(attrs, _Microsoft.Android.Resource.Designer.Resource.Styleable.Slider, 0, 0);
			_valueFormat = a.GetString(_Microsoft.Android.Resource.Designer.Resource.Styleable.Slider_valueFormat);
			if (_valueFormat == null)
				_valueFormat = "{0:N0}";
			// Any plain {0} gets N0 formatting (group separators, no decimals), e.g. "{0} ms"
			// becomes "{0:N0} ms"; the default shows no decimals either.
			_valueFormat = _valueFormat.Replace("{0}", "{0:N0}");
			_label = a.GetString(_Microsoft.Android.Resource.Designer.Resource.Styleable.Slider_label);
			if (_label == null)
				_label = string.Empty;
			_labelLeft = string.Empty;
			_labelRight = string.Empty;
			// Defaults give a range of -10 to 10 in steps of 1.
			_minValue = a.GetFloat(_Microsoft.Android.Resource.Designer.Resource.Styleable.Slider_min, -10);
			_maxValue = a.GetFloat(_Microsoft.Android.Resource.Designer.Resource.Styleable.Slider_max, 10);
			_increment = a.GetFloat(_Microsoft.Android.Resource.Designer.Resource.Styleable.Slider_increment, 1);
			a.Recycle();

			// Starts at the midpoint: with the defaults, -10 + 20 / 2 = 0, and since _currentValue
			// is already 0 the setter returns early.
			CurrentValue = _minValue + (_maxValue - _minValue) / 2;
		}

		/// <summary>
		/// While dragging, a new value is accepted only if strictly above (preventFromGoingBelow
		/// true) or strictly below (false) clampSlider's current value. End-cap taps and hold ticks
		/// are not checked against it.
		/// </summary>
		public void ClampTo(Slider clampSlider, bool preventFromGoingBelow)
		{
			_clampSlider = clampSlider;
			_preventFromGoingBelow = preventFromGoingBelow;
		}

		private void SetupPaintObjects()
		{
			_negativeEnd = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetSliderNegative, Context.Theme);
			_handle = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetSliderHandle, Context.Theme);
			_positiveEnd = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetSliderPositive, Context.Theme);
			_sliderArrow = Resources.GetDrawable(_Microsoft.Android.Resource.Designer.Resource.Drawable.WidgetSliderArrowRight, Context.Theme);

			_paint = new Paint
			{
				TextSize = 19,
				AntiAlias = true,
				Dither = true,
				StrokeWidth = 1
			};
		}

		private void SetupTapGestureDetector(Context context)
		{
			_sharedHoldPressData = new SliderData();
			_sharedHoldPressData.HoldPressTick += HandleHoldPressTick;

			// Only presses that TryHandleDrag does not claim reach this detector, so the hold
			// timer does not start for a press on the handle.
			_touch = new GestureDetector(context, new TouchListener(_sharedHoldPressData));
			_touch.SingleTapConfirmed += OnSingleTap;
			_touch.DoubleTap += OnDoubleTap;
		}

		public float CurrentValue
		{
			get
			{
				return _currentValue;
			}
			set
			{
				if (_currentValue == value)
					return;

				// Out-of-range values are clamped: with max 10, setting 12.5 stores 10.
				_currentValue = value;
				if (_currentValue > _maxValue)
					_currentValue = _maxValue;
				else if (_currentValue < _minValue)
					_currentValue = _minValue;

				if (!_suppressCVChanged)
					CurrentValueChanged?.Invoke(this, EventArgs.Empty);

				// PostInvalidate, unlike Invalidate, may be called from a non-UI thread.
				PostInvalidate();
			}
		}

		public event EventHandler CurrentValueChanged;

		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
				PostInvalidate();
			}
		}

		public string LeftLabel
		{
			get
			{
				return _labelLeft;
			}
			set
			{
				_labelLeft = value;
				PostInvalidate();
			}
		}

		public string RightLabel
		{
			get
			{
				return _labelRight;
			}
			set
			{
				_labelRight = value;
				PostInvalidate();
			}
		}

		public float MinValue
		{
			get
			{
				return _minValue;
			}
			set
			{
				// Changing the range does not re-clamp CurrentValue; OnDraw then hides the handle
				// until the value is back in range.
				_minValue = value;
				PostInvalidate();
			}
		}

		public float MaxValue
		{
			get
			{
				return _maxValue;
			}
			set
			{
				_maxValue = value;
				PostInvalidate();
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			// An empty or inverted range, or a value outside it, still draws the track and text
			// but no handle.
			bool validMinMax = ValidateMinMax();

			int handleCenter = GetSliderPixelForValue(Width, CurrentValue);

			DrawSlider(canvas, handleCenter);
			DrawEnds(canvas);
			if (validMinMax)
				DrawHandle(canvas, handleCenter);
			DrawTopRow(canvas);
		}

		private bool ValidateMinMax()
		{
			if (MinValue >= MaxValue || CurrentValue < MinValue || CurrentValue > MaxValue)
				return false;

			return true;
		}

		private void DrawSlider(Canvas canvas, int handleCenter)
		{
			_paint.Color = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.Grey90);
			canvas.DrawRect(_ENDS_WIDTH, _TEXT_AREA_HEIGHT, Width - _ENDS_WIDTH, Height, _paint);

			DrawTicks(canvas);

			int center;
			// When the range spans zero, the fill runs between the zero point and the handle in
			// either direction; otherwise it starts at the left end cap.
			if (_minValue < 0 && 0 < _maxValue)
			{
				center = GetSliderPixelForValue(Width, 0);
				// flip points if "to" is to the left of "from", so the selected portion is drawn correctly
				if (center > handleCenter)
				{
					int temp = handleCenter;
					handleCenter = center;
					center = temp;
				}
			}
			else
				center = _ENDS_WIDTH;

			if (Enabled)
				_paint.Color = Context.GetPrimaryAccentColor();
			else
				_paint.Color = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.Grey50);
			canvas.DrawRect(center, _TEXT_AREA_HEIGHT, handleCenter, Height, _paint);

			DrawCenterLine(canvas);
		}

		private void DrawCenterLine(Canvas canvas)
		{
			if (_minValue < 0 && 0 < _maxValue)
			{
				_paint.Color = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.White);
				int x = GetSliderPixelForValue(Width, 0);
				canvas.DrawLine(x, _TEXT_AREA_HEIGHT, x, Height, _paint);
			}
		}

		private void DrawTicks(Canvas canvas)
		{
			_paint.Color = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.Grey50);

			int sliderWidth = Width - (_HANDLE_WIDTH * 2);
			for (float x = 1; x <= 5; x++) // use floats for easier math
			{
				// Five lines sit at 1/6 to 5/6 of Width minus twice the handle width, offset by
				// one handle width.
				float xPt = sliderWidth * (x/6) + _HANDLE_WIDTH;
				canvas.DrawLine(xPt, _TEXT_AREA_HEIGHT, xPt, Height, _paint);
			}
		}

		private void DrawEnds(Canvas canvas)
		{
			_negativeEnd.SetBounds(0, _TEXT_AREA_HEIGHT, _ENDS_WIDTH, Height);
			_negativeEnd.Draw(canvas);
			int c = Width - _ENDS_WIDTH;
			_positiveEnd.SetBounds(c, _TEXT_AREA_HEIGHT, Width, Height);
			_positiveEnd.Draw(canvas);
		}

		private void DrawHandle(Canvas canvas, int handleCenter)
		{
			// do not draw if disabled
			if (!Enabled)
				return;

			// The handle spans from handleCenter - 19 to handleCenter + 20.
			int dim = handleCenter - 19;
			_handle.SetBounds(dim, _TEXT_AREA_HEIGHT, dim + _HANDLE_WIDTH, Height);
			_handle.Draw(canvas);
		}

		private int GetSliderPixelForValue(int canvasWidth, float value)
		{
			// A zero-width range would divide by zero below, so every value maps to the left edge
			// of the track.
			if (Math.Abs(_maxValue - _minValue) <= 0.000001)
				return _ENDS_WIDTH;

			int sliderWidth = canvasWidth - (_ENDS_WIDTH * 2);
			// Linear equation for finding x at y: y = mx + b, m = (y1-y0)/(x1-x0), b = y0 - m*x0
			float m = (value - _minValue) / (_maxValue - _minValue);
			return (int)Math.Round(_ENDS_WIDTH + sliderWidth * m);
		}

		private void DrawTopRow(Canvas canvas)
		{
			int halfWidth = Width / 2;
			// The format receives the value as {0} and 100 minus it as {1}; e.g. 30 with "{0}% /
			// {1}%" gives "30% / 70%".
			string val = string.Format(_valueFormat, CurrentValue, 100 - CurrentValue);

			_paint.Color = Context.GetColorExt(_Microsoft.Android.Resource.Designer.Resource.Color.White);
			_paint.TextAlign = Paint.Align.Right;
			// The label ends at the horizontal center, the arrow sits at center + 8 to 18, and the
			// value text starts at center + 22.
			canvas.DrawText(_label, halfWidth, _TEXT_BASELINE, _paint);
			_paint.TextAlign = Paint.Align.Left;
			canvas.DrawText(val, halfWidth + 22, _TEXT_BASELINE, _paint);

			if (!string.IsNullOrEmpty(_labelLeft))
			{
				_paint.TextAlign = Paint.Align.Left;
				canvas.DrawText(_labelLeft, _LABEL_MARGIN, _TEXT_BASELINE, _paint);
			}

			if (!string.IsNullOrEmpty(_labelRight))
			{
				_paint.TextAlign = Paint.Align.Right;
				canvas.DrawText(_labelRight, Width - _LABEL_MARGIN, _TEXT_BASELINE, _paint);
			}

			_sliderArrow.SetBounds(halfWidth + 8, 4, halfWidth + 18, _TEXT_BASELINE);
			_sliderArrow.Draw(canvas);
		}

		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				PostInvalidate();
			}
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
				return false;

			// The drag handler runs first and also records every touch position for the hold
			// timer; only events it does not claim reach the gesture detector.
			bool dragHandled = TryHandleDrag(e);

			if (!dragHandled)
				dragHandled = _touch.OnTouchEvent(e);
			return dragHandled;
		}

		private bool TryHandleDrag(MotionEvent e)
		{
			bool handled = false;

			// set these early so the tick handler has access to them.
			float x = _sharedHoldPressData.X = e.GetX();
			float y = _sharedHoldPressData.Y = e.GetY();
			switch(e.Action)
			{
				case MotionEventActions.Down:
					// The hit area is twice the handle width: with the handle at x 200 it covers
					// 161 to 239, and only for y in the track region.
					int center = GetSliderPixelForValue(Width, CurrentValue);
					int hitLeft = center - _HANDLE_WIDTH;
					int hitRight = center + _HANDLE_WIDTH;

					if (IsInSliderRegion(y) && hitLeft <= x && x <= hitRight)
					{
						_isDraggingHandle = true;
						// Stops a scrolling parent from taking over the gesture while the handle
						// is held.
						Parent.RequestDisallowInterceptTouchEvent(true);
						handled = true;
						_dragStartX = x;
						_dragStartValue = CurrentValue;
					}
					break;
				case MotionEventActions.Move:
					if (_isDraggingHandle)
					{
						handled = true;
						Parent.RequestDisallowInterceptTouchEvent(true);
						// Moving more than one view height above or below returns to the start
						// value until the finger comes back into the band.
						if (IsNearSliderRegion(y))
							SetHandleDraggedTo(x, true);
						else
							UndoDrag();
					}
					break;
				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					if (_isDraggingHandle)
					{
						// Release applies the final value with the event raised.
						if (IsNearSliderRegion(y))
							SetHandleDraggedTo(x, false);
						else
							UndoDrag();
						handled = true;
					}
					// Every release or cancel stops the hold timer, whether or not a drag was
					// active.
					_sharedHoldPressData?.StopTimer();
					_isDraggingHandle = false;
					break;
			}
			return handled;
		}

		/// <summary>
		/// Runs on a thread-pool timer thread, not the UI thread, so the step is posted to the
		/// UI thread.
		/// </summary>
		private void HandleHoldPressTick(object sender, EventArgs e)
		{
			// The position is read when the posted action runs, so it uses the latest touch
			// coordinates. HandleTap changes the value only when those coordinates lie over an end
			// cap.
			Post(() => HandleTap(_sharedHoldPressData.X, _sharedHoldPressData.Y));
		}

		private void SetHandleDraggedTo(float toX, bool rateLimit)
		{
			// Odd-numbered calls with rateLimit set skip the event; a release (rateLimit false)
			// never does.
			_suppressCVChanged = rateLimit && (_rateLimitCounter % _RATE_LIMIT) != 0;

			float pixels = toX - _dragStartX;
			int sliderWidth = Width - _ENDS_WIDTH - _ENDS_WIDTH;
			float valuePerPixel = (_maxValue - _minValue) / sliderWidth;
			float ticksMoved = pixels * valuePerPixel;
			// Values snap to whole increments from the start value. With Width 418 the track is
			// 300 px, so range -10..10 gives 20/300 per px. A 50 px move is 3.33, which rounds to
			// 3 with increment 1, giving start + 3.
			float newValue = _dragStartValue + (float)Math.Round(ticksMoved / _increment) * _increment;

			// While dragging, the value is applied only when it differs from the current
			// value. On release (rateLimit false) it is always applied.
			float valueBefore = CurrentValue;
			if (newValue != CurrentValue || !rateLimit)
			{
				if (_clampSlider == null || (_preventFromGoingBelow && newValue > _clampSlider.CurrentValue) || 
					(!_preventFromGoingBelow && newValue < _clampSlider.CurrentValue))
					CurrentValue = newValue;
			}

			// A suppressed move may have set the value already, so the release raises the event
			// itself when it leaves the value unchanged.
			if (!rateLimit && CurrentValue == valueBefore)
				CurrentValueChanged?.Invoke(this, EventArgs.Empty);

			_suppressCVChanged = false;
			_rateLimitCounter++;
		}

		/// <summary>
		/// Restores the touch-down value; the event is raised only if that differs from the current
		/// value.
		/// </summary>
		private void UndoDrag()
		{
			CurrentValue = _dragStartValue;
		}

		private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
		{
			// Handled stays false when disabled or when the tap misses both end caps.
			e.Handled = false;
			if (!Enabled)
				return;

			float x = e.Event.GetX();
			float y = e.Event.GetY();
			e.Handled = HandleTap(x, y);
		}

		private void OnDoubleTap(object sender, GestureDetector.DoubleTapEventArgs e)
		{
			e.Handled = false;
			if (!Enabled)
				return;

			float x = e.Event.GetX();
			float y = e.Event.GetY();

			// A double tap steps twice; only the first step's result sets Handled.
			e.Handled = HandleTap(x, y);
			HandleTap(x, y);
		}

		private bool HandleTap(float x, float y)
		{
			bool handled = false;
			if (IsInSliderRegion(y))
			{
				// A tap on the left cap steps down and one on the right cap steps up; in a view
				// narrower than 118 px both can apply.
				if (0 <= x && x <= _ENDS_WIDTH)
				{
					handled = true;
					CurrentValue -= _increment;
				}

				if (Width - _ENDS_WIDTH <= x && x <= Width)
				{
					handled = true;
					CurrentValue += _increment;
				}
			}

			return handled;
		}

		private bool IsInSliderRegion(float y)
		{
			// The region starts at the text baseline (16), so the lower part of the text row
			// counts as track.
			return _TEXT_BASELINE <= y && y <= Height;
		}

		private bool IsNearSliderRegion(float y)
		{
			// A tolerance band of one view height above and below the view.
			return -Height <= y && y <= Height * 2;
		}
	}

	/// <summary>
	/// Hold-to-repeat timer plus the last touch position, shared between the slider and its
	/// TouchListener.
	/// </summary>
	internal class SliderData
	{
		private const int _HOLD_START = 500;
		private const int _HOLD_INTERVAL = 125;

		private Timer _holdTimer;

		public float X
		{
			get;
			set;
		}

		public float Y
		{
			get;
			set;
		}

		public event EventHandler HoldPressTick;

		internal SliderData()
		{
			// Created stopped: -1 is Timeout.Infinite, so neither a first tick nor a period is
			// scheduled.
			_holdTimer = new Timer(HandleHoldPress, null, -1, -1);
		}

		internal void StartTimer()
		{
			// First tick 500 ms after the press, then every 125 ms until StopTimer.
			_holdTimer.Change(_HOLD_START, _HOLD_INTERVAL);
		}

		internal void StopTimer()
		{
			_holdTimer.Change(-1, -1);
		}

		/// <summary>
		/// Runs on a thread-pool thread, so handlers must not touch views directly.
		/// </summary>
		private void HandleHoldPress(object state)
		{
			HoldPressTick?.Invoke(this, EventArgs.Empty);
		}

	}

	/// <summary>
	/// Each press updates the shared position and starts the hold timer. Without data
	/// (parameterless constructor), OnDown only returns true, which lets GestureDetector keep
	/// tracking the gesture and report taps.
	/// </summary>
	public class TouchListener : GestureDetector.SimpleOnGestureListener
	{
		SliderData _data;
		internal TouchListener(SliderData data)
		{
			_data = data;
		}

		public TouchListener()
		{
		}

		public override bool OnDown(MotionEvent e)
		{
			if (_data != null)
			{
				_data.X = e.GetX();
				_data.Y = e.GetY();

				_data.StartTimer();
			}
			return true;
		}
	}
}
