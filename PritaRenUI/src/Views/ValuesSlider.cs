/*
 * A horizontal slider drawn on a Canvas, with end pieces that step the value, a draggable handle
 * and a label row above the track. All state lives in CurrentIndexValue, which clamps to
 * MinValue..MaxValue, raises CurrentValueChanged and redraws. With ValueDictionary set, the index
 * runs 0..Count-1 and CurrentValue maps it to a key. Touches go first to TryHandleDrag, which owns
 * drags started on the handle, and otherwise to a GestureDetector whose taps on the ends add or
 * subtract the increment. ValuesSliderData shares the touch position and a hold timer, so holding
 * an end keeps stepping.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using static Android.Views.GestureDetector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PritaRen.UI.Views
{
    public class ValuesSlider : View
    {
        /// <summary>
        /// Fixed pixel layout: a 25 px text row on top, the track below it down to Height, and 59
        /// px end pieces on both sides.
        /// </summary>
        private const int _TEXT_AREA_HEIGHT = 25;
        private const int _TEXT_BASELINE = _TEXT_AREA_HEIGHT-9;
        private const int _SLIDER_HEIGHT = 45;
        private const int _HANDLE_WIDTH = 39;//19.5 added to both sides of slider location
        private const int _ENDS_WIDTH = 59;
        /// <summary>
        /// With a value of 2, only every second rate-limited drag move raises CurrentValueChanged.
        /// </summary>
        private const int _RATE_LIMIT = 2;
        private const int _LABEL_MARGIN = 20;

        #region Attrs
        protected string _valueFormat;
        protected string _label;
        protected string _labelRight;
        protected string _labelLeft;
        /// <summary>
        /// Counts SetHandleDraggedTo calls; its parity decides whether a move's event is
        /// suppressed.
        /// </summary>
        protected float _rateLimitCounter;
        protected float _increment;
        protected float _maxValue;
        protected float _minValue;
        protected float _dragStartValue;
        protected float _currentIndexValue;
        protected float _currentValue;
        protected float _dragStartX;
        protected bool _isDraggingHandle;
        /// <summary>
        /// While true, CurrentIndexValue stores the value and redraws without raising
        /// CurrentValueChanged.
        /// </summary>
        protected bool _suppressCVChanged;
        protected Drawable _negativeEnd;
        protected Drawable _handle;
        protected Drawable _positiveEnd;
        protected Drawable _sliderArrow;

        protected Paint _paint;
        protected GestureDetector _touch;
        /// <summary>
        /// Shared with ValuesTouchListener; it holds the latest touch position and runs the
        /// hold-press timer.
        /// </summary>
        private ValuesSliderData _sharedHoldPressData;
        /// <summary>
        /// Another slider that this one must stay strictly above or below while dragging; set
        /// through ClampTo.
        /// </summary>
        protected ValuesSlider _clampSlider;
        protected bool _preventFromGoingBelow;
        #endregion

        public event EventHandler CurrentValueChanged;

        private Dictionary<int, string> _valueDictionary;
        List<string> _values = new List<string>();
        /// <summary>
        /// Dictionary keys in enumeration order, indexed by CurrentIndexValue when ValueDictionary
        /// is set.
        /// </summary>
        int[] _keys = new int[1];

        public ValuesSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            SetupPaintObjects();
            SetupTapGestureDetector(context);
        }

        public Dictionary<int, string> ValueDictionary
        {
            get => _valueDictionary;

            set
            {
                _valueDictionary = value;
                
                // Replaces the range with 0 to Count-1, so each slider step is one entry; with
                // three entries the index runs 0, 1, 2. The current index is not reset here, and
                // it is only clamped on its next assignment.
                _keys = _valueDictionary.Keys.ToArray();
                MinValue = 0; //always base min 0
                MaxValue = _valueDictionary.Count - 1;
            }
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            TypedArray arr = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Slider, 0, 0);
            _valueFormat = arr.GetString(Resource.Styleable.Slider_valueFormat);
            // Without the attribute, the value shows as a whole number with group separators in
            // the current culture, so 1234.6 reads as 1,235 in English. A plain {0} in the
            // attribute is widened to {0:N0}.
            if (_valueFormat == null)
            {
                _valueFormat = "{0:N0}";
            }
            else
            {
                _valueFormat = _valueFormat.Replace("{0}", "{0:N0}");
            }
            _label = arr.GetString(Resource.Styleable.Slider_label);
            if (_label == null)
            {
                _label = string.Empty;
            }
            _labelLeft = string.Empty;
            _labelRight = string.Empty;
            // The range defaults to -10..10 with a step of 1 when the attributes are absent.
            _minValue = arr.GetFloat(Resource.Styleable.Slider_min, -10f);
            _maxValue = arr.GetFloat(Resource.Styleable.Slider_max, 10f);
            _increment = arr.GetFloat(Resource.Styleable.Slider_increment, 1f);
            arr.Recycle();

            // Starts in the middle of the range, which is 0 for the defaults. Since
            // _currentIndexValue is already 0, that assignment returns early and raises nothing.
            CurrentIndexValue = _minValue + ((_maxValue - _minValue) / 2);
        }

        public void ClampTo(ValuesSlider clampSlider, bool preventFromGoingBelow)
        {
            // Only drags consult this. With preventFromGoingBelow true, a new value must be
            // greater than the other slider's value; otherwise it must be smaller.
            _clampSlider = clampSlider;
            _preventFromGoingBelow = preventFromGoingBelow;
        }

        private void SetupPaintObjects()
        {
            _negativeEnd = Resources.GetDrawable(Resource.Drawable.WidgetSliderNegative, Context.Theme );
            _handle = Resources.GetDrawable(Resource.Drawable.WidgetSliderHandle, Context.Theme);
            _positiveEnd = Resources.GetDrawable(Resource.Drawable.WidgetSliderPositive, Context.Theme);
            _sliderArrow = Resources.GetDrawable(Resource.Drawable.WidgetSliderArrowRight, Context.Theme);

            // One Paint is reused for every fill, line and text, so each step that draws with it
            // sets its own colour and alignment first.
            _paint = new Paint()
            {
                TextSize = 19,
                AntiAlias = true,
                Dither = true,
                StrokeWidth = 1
            };
        }

        private void SetupTapGestureDetector(Context context)
        {
            _sharedHoldPressData = new ValuesSliderData();
            _sharedHoldPressData.HoldPressTick += HandleHoldPressTick;


            // The listener gets the shared data so that its OnDown can record the position and
            // start the hold timer.
            _touch = new GestureDetector(context, new ValuesTouchListener(_sharedHoldPressData));
            _touch.SingleTapConfirmed += OnSingleTap;
            _touch.DoubleTap += OnDoubleTap;
        }

        /// <summary>
        /// Value associated with the current position of the slider, out of the min-max range.
        /// </summary>
        public float CurrentValue
        {
            get
                {
                    // Without a dictionary, the raw index is the value. With one, the index picks
                    // a key, so keys {10, 20, 30} at index 1 read as 20.
                    if (ValueDictionary == null) return CurrentIndexValue;
                    else if ((int)CurrentIndexValue >= 0 && (int)CurrentIndexValue < _keys.Count())
                    {
                        return _keys[(int)CurrentIndexValue];
                    }
                    // A position outside the key list reads as 0.
                    return 0f;
                }
            set
                {
                    if(ValueDictionary == null)
                    {
                        CurrentIndexValue = value;
                    }
                    else
                    {
                        float indexValue = 0;
                        // Picks the index of an exact key match, or of the first key whose
                        // interval from the previous key holds the value; the first two keys
                        // decide the direction. For keys {10, 20, 30} and value 25, the loop
                        // passes 10 and 20 and stops at index 2, because 25 lies in (20, 30]. A
                        // value that falls in no interval keeps index 0.
                        float testKey = _keys[0];
                        bool increasing = _keys[1] > _keys[0];

                        for(int index = 0; index < _keys.Count(); index++)
                        {
                            if (_keys[index] == value)
                            {
                                indexValue = index;
                                break;
                            }
                            else if (increasing && (value > testKey && value <= _keys[index]))
                            {
                                indexValue = index;
                                break;
                            }
                            else if(!increasing && value < testKey && value >= _keys[index]) 
                            {
                                indexValue = index;
                                break;
                            }
                            testKey = _keys[index];
                        }
                        CurrentIndexValue = indexValue;
                    }
                    
                }
        }

        /// <summary>
        /// Raw value of slider
        /// </summary>
        protected float CurrentIndexValue
        {
            get => _currentIndexValue;

            set
            {
                if (_currentIndexValue == value)
                {
                    return;
                }

                _currentIndexValue = value;

                // Out-of-range values are stored as the nearest bound, so 12 with a maximum of 10
                // becomes 10.
                if (_currentIndexValue > _maxValue)
                {
                    _currentIndexValue = _maxValue;
                }
                else if (_currentIndexValue < _minValue)
                {
                    _currentIndexValue = _minValue;
                }


                if (!_suppressCVChanged)
                {
                    CurrentValueChanged?.Invoke(this, System.EventArgs.Empty);
                }
                // PostInvalidate queues a redraw and may be called off the UI thread.
                PostInvalidate();
            }
        }

        /// <summary>
        /// Label that goes right above the midpoint
        /// </summary>
        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                PostInvalidate();
            }
        }

        public string LeftLabel
        {
            get => _labelLeft;
            set
            {
                _labelLeft = value;
                PostInvalidate();
            }
        }

        public string RightLabel
        {
            get => _labelRight;
            set
            {
                _labelRight = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// Lowest value allowed
        /// </summary>
        public float MinValue
        {
            get => _minValue;

            set
            {
                // Does not reclamp the current value; OnDraw hides the handle while the value lies
                // outside the range.
                _minValue = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// Highest value allowed
        /// </summary>
        public float MaxValue
        {
            get => _maxValue;

            set
            {
                _maxValue = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// Override of method called by OS to render View
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            // An empty or inverted range, or a value outside it, still draws the track and labels
            // but no handle.
            var isValid = ValidateMinMax();


            // Computed once and shared by track and handle, so the active fill ends exactly at the
            // handle centre.
            int handleRelativeLeftX = GetSliderPixelForValue(Width, CurrentIndexValue);

            // Draws the slider at the bottom
            DrawSlider(canvas, handleRelativeLeftX);

            // Draws the end pieces after we draw the slider
            DrawEnds(canvas);

            // Draw the handle which will allow us to drag the slider
            if (isValid)
            {
                DrawHandle(canvas, handleRelativeLeftX);
            }

            DrawTopRow(canvas);
        }


        private bool ValidateMinMax()
        {
            if (MinValue >= MaxValue || 
                CurrentIndexValue < MinValue || 
                CurrentIndexValue > MaxValue)
            {
                return false;
            }
            return true;
        }

        private void DrawSlider(Canvas canvas, int handleCenter)
        {
            // draw gray slider
            _paint.Color = Context.GetColorExt(Resource.Color.Grey90);
            // The grey track runs between the end pieces, from below the text row to the bottom.
            canvas.DrawRect(_ENDS_WIDTH, _TEXT_AREA_HEIGHT, Width - _ENDS_WIDTH, Height, _paint);

            DrawTicks(canvas);

            // draw active portion of slider
            int activeStart;
            //from midpoint to fraction of bar
            if (_minValue < 0f && 0f < _maxValue)
            {
                // For a range spanning zero, the fill runs from the zero pixel to the handle.
                // Example: width 400, range -10..10 and value -5 put zero at 200 and the handle at
                // 130, so after the swap the rectangle spans 130..200.
                activeStart = GetSliderPixelForValue(this.Width, 0f);

                //if it's on the left, flip start and end values
                if(activeStart > handleCenter)
                {
                    int temp = handleCenter;
                    handleCenter = activeStart;
                    activeStart = temp;
                }
            }
            //from very beginning to fraction of bar
            else
            {
                // Ranges that do not span zero fill from the left end to the handle.
                activeStart = _ENDS_WIDTH;
            }

            if (Enabled)
            {
                _paint.Color = Context.GetPrimaryAccentColor();
            }
            else
            {
                _paint.Color = Context.GetColorExt(Resource.Color.Grey50);
            }
            canvas.DrawRect(activeStart, _TEXT_AREA_HEIGHT, handleCenter, Height, _paint);

            DrawCenterLine(canvas);
        }


        private void DrawCenterLine(Canvas canvas)
        {
            if (_minValue < 0f && 0f < _maxValue)
            {
                _paint.Color = Context.GetColorExt(Resource.Color.White);
                int midPos = GetSliderPixelForValue(this.Width, 0f);
                canvas.DrawLine(midPos, _TEXT_AREA_HEIGHT, midPos, Height, _paint);
            }
        }

        private void DrawTicks(Canvas canvas)
        {
            const int _numTicks = 6;

            _paint.Color = Context.GetColorExt(Resource.Color.Grey50);
            // Draws five lines at sixths of the width between the handle-width margins; at width
            // 400 the area is 322 px and the first tick sits at about 92.7.
            var tickAreaTotalWidth = Width - (_HANDLE_WIDTH * 2);
            for (float seg = 1; seg <= _numTicks-1; seg++)
            {
                // segments go from 1 to 5
                var tickLocationX = (tickAreaTotalWidth * (seg / _numTicks)) + _HANDLE_WIDTH;
                canvas.DrawLine( tickLocationX, _TEXT_AREA_HEIGHT, tickLocationX, Height, _paint);
            }
        }
        
        /// <summary>
        /// Draws slider left and right ends images
        /// </summary>
        /// <param name="canvas">Where to draw on</param>
        private void DrawEnds(Canvas canvas)
        {
            // We use min X, Y of 0,0 because min/max X,Y is allowed to be outside the view's size, so by
            // having the Max X and Max Y be the width and height of the view, we can position everything
            // properly.
            _negativeEnd.SetBounds(0, _TEXT_AREA_HEIGHT, _ENDS_WIDTH, Height);
            _negativeEnd.Draw(canvas);

            int startX = Width - _ENDS_WIDTH;
            _positiveEnd.SetBounds(startX, _TEXT_AREA_HEIGHT, Width, Height);
            _positiveEnd.Draw(canvas);
        }

        private void DrawHandle(Canvas canvas, int handleCenter)
        {
            if (!Enabled)
            {
                return;
            }
            // Centres the 39 px drawable on handleCenter; integer halving puts 19 px on the left
            // and 20 px on the right.
            int handleLeftX = handleCenter - (_HANDLE_WIDTH / 2);
            int handleRightX = handleLeftX + _HANDLE_WIDTH;

            _handle.SetBounds(handleLeftX, _TEXT_AREA_HEIGHT, handleRightX, Height);
            _handle.Draw(canvas);
        }

        private int GetSliderPixelForValue(int canvasWidth, float value)
        {
            // A zero-width range pins every value to the left end and avoids dividing by zero.
            if (System.Math.Abs(_maxValue - _minValue) <= .000001)
            {
                return _ENDS_WIDTH;
            }
            int tickAreaTotalWidth = canvasWidth - (_ENDS_WIDTH * 2);
            // Maps the value linearly onto the track between the end pieces; width 400, range
            // -10..10 and value 0 give 59 + 282 × 0.5 = 200.
            float barPercentage = (value - _minValue) / (_maxValue - _minValue);
            return (int)Math.Round((_ENDS_WIDTH+(tickAreaTotalWidth * barPercentage)));
        }

        public virtual string GetValueTextFormatted()
        {
            // Dictionary text wins when the current key has an entry. Otherwise the format gets
            // the raw value as {0} and 100 minus it as {1}, so a format of "{0}%" shows 50 as
            // "50%".
            if(ValueDictionary != null && ValueDictionary.ContainsKey((int)CurrentValue))
            {
                return ValueDictionary[(int)CurrentValue];
            }
            return string.Format(_valueFormat, CurrentIndexValue, 100 - CurrentIndexValue);
        }

        /// <summary>
        /// Draws the top row of labels: 
        /// middle of the line
        ///   "Speed %:  50%" for instance
        /// left "_leftLabelText"
        /// right "_rightLabelText"
        /// </summary>
        /// <param name="canvas">Canvas to draw on</param>
        private void DrawTopRow(Canvas canvas)
        {
            var middle = Width / 2;

            // Draws the main label and current slider value at the top of the canvas
            var sliderText = GetValueTextFormatted();

            _paint.Color = Context.GetColorExt(Resource.Color.White);
            // The label ends at the midpoint and the value text starts 22 px to its right, leaving
            // room for the arrow drawn at middle+8..middle+18.
            _paint.TextAlign = Paint.Align.Right;
            canvas.DrawText(_label, middle, _TEXT_BASELINE, _paint);

            _paint.TextAlign = Paint.Align.Left;
            canvas.DrawText(sliderText, middle+22, _TEXT_BASELINE, _paint);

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

            _sliderArrow.SetBounds(middle + 8, 4, middle+18, _TEXT_AREA_HEIGHT - 9);
            _sliderArrow.Draw(canvas);
        }


        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                // Redraws because a disabled slider hides its handle and greys its active fill.
                base.Enabled = value;
                PostInvalidate();
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
            {
                // A disabled slider consumes no touches, so events pass on to other views.
                return false;
            }

            // Drag handling runs first, and the gesture detector only sees events it leaves
            // unhandled, so a press on the handle never starts the hold timer.
            var handled = TryHandleDrag(e);
            if (!handled)
            {
                handled = _touch.OnTouchEvent(e);
            }
            return handled;
        }

        private bool TryHandleDrag(MotionEvent e)
        {
            var handleChanged = false;

            // Every event updates the shared position, which the hold-press ticks read to check
            // whether the finger is still on an end.
            var x = _sharedHoldPressData.X = e.GetX();
            var y = _sharedHoldPressData.Y = e.GetY();

            switch (e.Action)
            {

                case MotionEventActions.Down:

                    // Check if we're trying to drag
                    int handleCenter = GetSliderPixelForValue(Width, CurrentIndexValue);
                    // The grab zone reaches a full handle width on either side of the centre, 78
                    // px in total, twice the drawn handle.
                    int handleLeft = (handleCenter - _HANDLE_WIDTH);
                    int handleRight = (handleCenter + _HANDLE_WIDTH);
                                        
                    if (IsInSliderRegion(y) && handleLeft <= x && x <= handleRight)
                    {
                        _isDraggingHandle = true;
                        // Keeps a scrolling parent from taking over the gesture while the handle
                        // moves.
                        Parent.RequestDisallowInterceptTouchEvent(true);

                        handleChanged = true;
                        _dragStartX = x;
                        _dragStartValue = CurrentIndexValue;
                    }
                    break;

                case MotionEventActions.Move:
                    if (_isDraggingHandle)
                    {
                        handleChanged = true;

                        Parent.RequestDisallowInterceptTouchEvent(true);

                        // Moving more than one view height above or below the slider reverts to
                        // the value at drag start.
                        if (IsNearSliderRegion(y))
                        {
                            SetHandleDraggedTo(x, true);
                        }
                        else
                        {
                            UndoDrag();
                        }
                    }
                    break;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (_isDraggingHandle)
                    {
                        if (IsNearSliderRegion(y))
                        {
                            // The release is not rate-limited, so the final position is applied
                            // even below the 0.01 threshold, and it is reported either way.
                            SetHandleDraggedTo(x, false);
                        }
                        else
                        {
                            UndoDrag();
                        }

                        handleChanged = true;
                    }
                    // Any release or cancel stops the hold timer, whether or not a drag was
                    // running.
                    _sharedHoldPressData?.StopTimer();
                    _isDraggingHandle = false;
                    break;
            }

            return handleChanged;
        }

        private void HandleHoldPressTick(object sender, EventArgs e)
        {
            // Runs on a thread-pool timer thread, so the step is posted to the UI thread.
            Post(() => HandleTap(_sharedHoldPressData.X, _sharedHoldPressData.Y));
        }

        private void SetHandleDraggedTo(float toX, bool rateLimit)
        {
            // With _RATE_LIMIT at 2, odd counts suppress the event: moves 0, 2 and 4 report, while
            // moves 1, 3 and 5 only move the handle.
            _suppressCVChanged = rateLimit && _rateLimitCounter % _RATE_LIMIT != 0;//value changes every few counts
            float dX = toX - _dragStartX;
            int width = Width - (_ENDS_WIDTH * 2);
            // Converts pixel distance into units and snaps it to whole increments. Width 400 and
            // range -10..10 give 20/282 ≈ 0.071 units per pixel, so a 30 px drag from 0 is 2.13
            // units and lands on 2.
            float unitsPerPixel = (_maxValue - _minValue) / width;
            float diffInUnits = dX * unitsPerPixel;
            // Adds a whole number of increments from the drag start.
            float newValue = _dragStartValue + (float)(Math.Round(diffInUnits / _increment) * _increment);
            float valueBefore = CurrentIndexValue;
            // Have to round the float values because floating point accuracy isn't 100% for low value differences
            if (Math.Abs(newValue - CurrentIndexValue) >= 0.01 || !rateLimit)
            {
                // The new value is dropped unless it stays strictly above the clamp slider
                // (preventFromGoingBelow) or strictly below it.
                if (_clampSlider == null || 
                    (_preventFromGoingBelow && newValue > _clampSlider.CurrentIndexValue) || 
                    (!_preventFromGoingBelow && newValue < _clampSlider.CurrentIndexValue))
                {
                    CurrentIndexValue = newValue;
                }                                
            }
            // A suppressed move may have set the value already, so the release raises the event
            // itself when it leaves the value unchanged.
            if (!rateLimit && CurrentIndexValue == valueBefore)
            {
                CurrentValueChanged?.Invoke(this, System.EventArgs.Empty);
            }
            _suppressCVChanged = false;
            _rateLimitCounter++;//counting values coming from measuring
        }

        private void UndoDrag()
        {
            // Goes through the setter, so listeners are told when the value actually changes back.
            CurrentIndexValue = _dragStartValue;
        }

        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            // Left unhandled when the slider is disabled or when the tap misses both ends.
            e.Handled = false;
            // We don't handle it if not enabled
            if (!Enabled)
            {
                return;
            }

            var x = e.Event.GetX();
            var y = e.Event.GetY();

            e.Handled = HandleTap(x, y);
        }
        private void OnDoubleTap(object sender, DoubleTapEventArgs e)
        {
            e.Handled = false;
            // We don't handle it if not enabled
            if (!Enabled)
            {
                return;
            }

            float x = e.Event.GetX();
            float y = e.Event.GetY();

            e.Handled = HandleTap(x, y);
            HandleTap(x, y);
        }

        private bool HandleTap(float x, float y)
        {
            bool handled = false;
            if (IsInSliderRegion(y))
            {
                // The 59 px end pieces act as step buttons: the left one subtracts one increment
                // and the right one adds one, both clamped by the setter.
                if (0 <= x && x <= _ENDS_WIDTH)
                {
                    handled = true;
                    CurrentIndexValue -= _increment;
                }
                if (Width-_ENDS_WIDTH <= x && x <= Width)
                {
                    handled = true;
                    CurrentIndexValue = CurrentIndexValue + _increment;
                }
            }

            return handled;
        }

        private bool IsInSliderRegion(float y)
        {
            // The tappable band starts at the text baseline, 16 px down, slightly above the track.
            return _TEXT_BASELINE <= y && y <= Height;
        }

        private bool IsNearSliderRegion(float y)
        {
            // Allows one view height of slack above and below, so a 45 px tall view accepts
            // -45..90.
            return -Height <= y && y <= (Height * 2);
        }

    }


    // Handles tracking the hold-down on the valuesslider arrow so it can ++/-- while it is down.
    internal class ValuesSliderData
    {
        private const int _HOLD_START = 500;
        private const int _HOLD_INTERVAL = 125;

        private System.Threading.Timer _holdTimer;

        public event EventHandler HoldPressTick;

        public float X { get; set; }
        public float Y { get; set; }

        internal ValuesSliderData()
        {
            // Created with an infinite due time and period, so it does not fire until StartTimer
            // runs.
            _holdTimer = new System.Threading.Timer(HandleHoldPress,
                                                    null,
                                                    Timeout.Infinite,
                                                    Timeout.Infinite);
        }

        internal void StartTimer()
        {
            // The first tick comes 500 ms after the press, then one every 125 ms until StopTimer.
            _holdTimer.Change(_HOLD_START, _HOLD_INTERVAL);
        }

        internal void StopTimer()
        {
            _holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void HandleHoldPress(Object state)
        {
            HoldPressTick?.Invoke(this, EventArgs.Empty);
        }
    }


    public class ValuesTouchListener : GestureDetector.SimpleOnGestureListener
    {

        private ValuesSliderData _data;

        internal ValuesTouchListener(ValuesSliderData data)
        {
            _data = data;
        }

        /// <summary>
        /// Without data, OnDown only returns true and no hold timer starts.
        /// </summary>
        public ValuesTouchListener()
        {

        }

        public override bool OnDown(MotionEvent e)
        {
            /// OnDown must return true to allow OnDoubleTap to get called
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
