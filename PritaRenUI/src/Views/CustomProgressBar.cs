/*
 * Draws a track with a thumb, an optional numeric label and tick marks, either horizontal or
 * vertical, and publishes each progress assignment through an observable. The constructor reads
 * the orientation, thumb, tick count and an optional array of extra ticks from styled attributes,
 * then creates the paints. Measuring sizes the view from the thumb and a fixed 192 dp track
 * length. Drawing derives the track rectangle from the measured size and maps Progress from the
 * MinPosition to MaxPosition range onto that track. Subclasses can replace the default thumb,
 * track, tick and size calculations through the virtual members.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Util;
using PritaRen.Core.Utils;
using System.Reactive.Subjects;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    internal class CustomProgressBar : View
    {
        /// <summary>
        /// Read from the numTicks attribute, with a default of 5. It counts the evenly spaced
        /// marks, including both ends of the track.
        /// </summary>
        public int NumberOfTickMarks { get; protected set; }
        public bool IsHorizontal => Orientation == Orientation.Horizontal;
        public bool IsVertical => Orientation == Orientation.Vertical;

        /// <summary>
        /// The value is not clamped to MinPosition..MaxPosition. Every assignment, even of the
        /// current value, is pushed to subscribers and schedules a redraw.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                _positionSubject.OnNext(value);
                // PostInvalidate, unlike Invalidate, may be called from a thread other than the UI
                // thread.
                PostInvalidate();
            }
        }

        /// <summary>
        /// Backed by a BehaviorSubject, so a new subscriber receives the latest value at once.
        /// Before any assignment, that value is the constructor's 50.
        /// </summary>
        public IObservable<int> ProgressObservable => _positionSubject;
        public int MaxPosition { get; set; }
        public int MinPosition { get; set; }

        public bool ShouldDrawLabel
        {
            get => _shouldShowLabel;
            set
            {
                // Only a real change triggers a redraw.
                if (value != _shouldShowLabel)
                {
                    _shouldShowLabel = value;
                    PostInvalidate();
                }
            }
        }

        private bool _shouldShowLabel = false;
        /// <summary>
        /// This is in raw pixels and is not converted from dp.
        /// </summary>
        private const int LabelMargin = 5;
        private int _progress;
        private readonly BehaviorSubject<int> _positionSubject; // Observable for progress value
        /// <summary>
        /// Holds positions in MinPosition to MaxPosition units, which are mapped through
        /// CalculatePositionOffset just like the thumb. The array is empty when the attribute is
        /// absent or resolves to a non-positive id.
        /// </summary>
        private int[] _additionalTickMarks; // Array to store additional tick mark positions

        /// <summary>
        /// Called from the constructor only when no thumb attribute is set. An override therefore
        /// runs before any subclass constructor body and cannot rely on subclass fields.
        /// </summary>
        protected virtual int DefaultThumb()
        {
            return Resource.Drawable.seekbar_thumb_dark;
        }

        // This constructor is essential for using this custom control in the Preview feature. Do not delete.
        public CustomProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.CustomProgressBar, 0, 0);
            // The attribute defaults to 0 and is cast straight to the enum, in which Horizontal is
            // 0.
            Orientation = (Orientation)a.GetInt(Resource.Styleable.CustomProgressBar_orientation, 0);
            Thumb = a.GetDrawable(Resource.Styleable.CustomProgressBar_thumb) ?? ContextCompat.GetDrawable(context, DefaultThumb());
            NumberOfTickMarks = a.GetInt(Resource.Styleable.CustomProgressBar_numTicks, 5);

            // Retrieve the integer array resource ID from custom attributes
            int additionalTickMarksId = a.GetResourceId(Resource.Styleable.CustomProgressBar_additionalTicks, -1);

            // Retrieve the integer array resource
            _additionalTickMarks = additionalTickMarksId > 0 ? Resources.GetIntArray(additionalTickMarksId) : new int[0];
            MaxPosition = 100;
            MinPosition = 0;
            // _progress is assigned directly rather than through Progress, so construction issues
            // no OnNext and no redraw. The subject and the field both start at 50.
            _positionSubject = new BehaviorSubject<int>(50);
            _progress = 50;

            InitializePaints();
        }

        private void InitializePaints()
        {
            // Stroke widths and the text size are raw pixels; only the track size properties
            // convert from dp.
            TickPaint = new Paint
            {
                Color = Color.ParseColor("#737373"),
                StrokeWidth = 4
            };

            TrackPaint = new Paint
            {
                Color = Color.ParseColor("#CDCDCD")
            };

            TrackBorderPaint = new Paint
            {
                Color = Color.ParseColor("#ababab"),
                StrokeWidth = 2
            };

            // Stroke style makes the second DrawRect in DrawTrack outline the filled track instead
            // of painting over it.
            TrackBorderPaint.SetStyle(Paint.Style.Stroke);

            LabelPaint = new Paint
            {
                Color = Color.ParseColor("#CDCDCD"),
                TextSize = 16,
                AntiAlias = true,
                Dither = true,
                TextAlign = Paint.Align.Left
            };
        }

        public void SetTrackColor(string rgb)
        {
            // rgb must be a string that Color.ParseColor accepts. No redraw is requested here, so
            // the new color appears at the next invalidation.
            TrackPaint.Color = Color.ParseColor(rgb);
        }

        /// <summary>
        /// The call order sets the stacking: the track is at the bottom, then the thumb and label.
        /// Tick marks come last, so they stay visible on top of the thumb.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            DrawTrack(canvas);
            DrawThumb(canvas);

            if (ShouldDrawLabel)
            {
                DrawLabel(canvas);
            }

            DrawTickMarks(canvas);
        }

        protected virtual void DrawThumb(Canvas canvas)
        {
            Thumb.Bounds = CalculateThumbBounds();
            Thumb.Draw(canvas);
        }

        /// <summary>
        /// Shows the raw progress integer. Its text baseline sits at the thumb's bottom edge,
        /// LabelMargin pixels to the right of the thumb, in either orientation.
        /// </summary>
        protected void DrawLabel(Canvas canvas)
        {
            Rect thumbBounds = CalculateThumbBounds();
            string value = $"{_progress}";

            int x = thumbBounds.Right + LabelMargin; // Position to the right of the thumb
            int y = thumbBounds.Bottom;

            canvas.DrawText(value, x, y, LabelPaint);
        }

        /// <summary>
        /// In vertical mode the intrinsic width and height are swapped, so the drawable's height
        /// spans across the track. The thumb is centred on the cross axis and on the progress
        /// offset along the track. It gets one extra pixel on the Right edge (horizontal) or the
        /// Bottom edge (vertical).
        /// </summary>
        private Rect CalculateThumbBounds()
        {
            var thumbWidth = IsHorizontal ? Thumb.IntrinsicWidth : Thumb.IntrinsicHeight;
            var thumbHeight = IsHorizontal ? Thumb.IntrinsicHeight : Thumb.IntrinsicWidth;

            int positionOffset = CalculatePositionOffset(Progress);

            if (IsHorizontal)
            {
                return new Rect
                {
                    Left = positionOffset - DivideByTwo(thumbWidth),
                    Top = (int)(CenterY - DivideByTwo(thumbHeight)),
                    Right = positionOffset + DivideByTwo(thumbWidth) + 1,
                    Bottom = (int)(CenterY + DivideByTwo(thumbHeight)),
                };
            }
            else
            {
                return new Rect
                {
                    Left = (int)(CenterX - (DivideByTwo(thumbWidth))),
                    Top = positionOffset - DivideByTwo(thumbHeight),
                    Right = (int)(CenterX + DivideByTwo(thumbWidth)),
                    Bottom = positionOffset + DivideByTwo(thumbHeight) + 1,
                };
            }

        }

        /// <summary>
        /// Passes the pixel span as the first pair and MinPosition..MaxPosition as the second pair
        /// to MathUtils.Interpolate. In vertical mode the span runs from TrackBottom to TrackTop,
        /// so MinPosition sits at the bottom and larger values move the thumb up.
        /// </summary>
        private int CalculatePositionOffset(int position)
        {
            float start = IsHorizontal ? TrackLeft : TrackBottom;
            float end = IsHorizontal ? TrackRight : TrackTop;

            return MathUtils.Interpolate((int)start, (int)end, MinPosition, MaxPosition, position);
        }

        protected virtual void DrawTrack(Canvas canvas)
        {
            canvas.DrawRect(TrackLeft, TrackTop, TrackRight, TrackBottom, TrackPaint);
            canvas.DrawRect(TrackLeft, TrackTop, TrackRight, TrackBottom, TrackBorderPaint);
        }

        /// <summary>
        /// Example: a horizontal bar with MeasuredWidth 300 and a 40 px wide thumb has a track from
        /// 20 to 280. With 5 ticks the interval is 65, and marks fall at 20, 85, 150, 215 and 280.
        /// </summary>
        protected virtual void DrawTickMarks(Canvas canvas)
        {
            float start = IsHorizontal ? TrackLeft : TrackTop;
            float end = IsHorizontal ? TrackRight : TrackBottom;

            // With NumberOfTickMarks at 0 the interval turns negative. The loop condition checks
            // the count, so that case draws no evenly spaced marks instead of never ending.
            float interval = (end - start) / (NumberOfTickMarks - 1);

            for (float position = start; NumberOfTickMarks > 0 && position <= end; position += interval)
            {
                DrawTickMark(canvas, position);
            }

            // Extra marks use the same mapping as the thumb, so they line up with the progress
            // values they name, including the bottom-to-top direction in vertical mode.
            foreach (var position in _additionalTickMarks)
            {
                DrawTickMark(canvas, CalculatePositionOffset(position));
            }
        }

        /// <summary>
        /// position lies along the track axis. The mark is drawn TickSize long across the track,
        /// centred on the middle of the view.
        /// </summary>
        private void DrawTickMark(Canvas canvas, float position)
        {
            var axis = position;
            float start;
            float end;

            if (IsHorizontal)
            {
                start = CenterY - DivideByTwo(TickSize);
                end = CenterY + DivideByTwo(TickSize);
                canvas.DrawLine(axis, start, axis, end, TickPaint);
            }
            else
            {
                // In vertical mode the mark's left end reaches further out by the border stroke
                // width.
                start = CenterX - DivideByTwo(TickSize) - (float)TrackBorderPaint.StrokeWidth;
                end = CenterX + DivideByTwo(TickSize);
                canvas.DrawLine(start, axis, end, axis, TickPaint);
            }
        }

        /// <summary>
        /// ResolveSize applies the parent's constraints, and the padding is then added on top of
        /// the resolved size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            int measuredWidth = ResolveSize(CalculateDesiredWidth(), widthMeasureSpec) + PaddingLeft + PaddingRight;
            int measuredHeight = ResolveSize(CalculateDesiredHeight(), heightMeasureSpec) + PaddingTop + PaddingBottom;

            SetMeasuredDimension(measuredWidth, measuredHeight);
        }

        /// <summary>
        /// TrackWidth is the track's 192 dp length and TrackHeight its 7 dp thickness. The cross
        /// axis is sized to the thumb's intrinsic height in both orientations.
        /// </summary>
        protected virtual int CalculateDesiredHeight()
        {
            return IsHorizontal ? ThumbHeight : TrackWidth;
        }

        protected virtual int CalculateDesiredWidth()
        {
            return IsHorizontal ? TrackWidth : ThumbHeight;
        }

        protected int ConvertDevicePixelsToPixels(int pixels)
        {
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even number,
            // rather than truncating.
            return System.Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, pixels, Resources.DisplayMetrics));
        }

        protected Drawable Thumb { get; set; } // Thumb instance
        protected Paint LabelPaint { get; set; }
        protected Paint TickPaint { get; set; } // Paint for tick marks
        protected Paint TrackPaint { get; set; } // Paint for slider track
        protected Paint TrackBorderPaint { get; set; }
        protected Orientation Orientation { get; set; }
        protected int TrackWidth => ConvertDevicePixelsToPixels(192);
        protected int TrackHeight => ConvertDevicePixelsToPixels(7);
        protected int ThumbWidth => Thumb.IntrinsicWidth;
        protected int ThumbHeight => Thumb.IntrinsicHeight;
        protected float CenterX => MeasuredWidth / 2f;
        protected float CenterY => MeasuredHeight / 2f;

        /// <summary>
        /// The track is inset by half the thumb at each end of its length, so a thumb centred at
        /// either end stays inside the view. Across the view, the track is TrackHeight thick and
        /// centred.
        /// </summary>
        protected virtual float TrackLeft
        {
            get
            {
                return !IsHorizontal
                    ? CenterX - (TrackHeight/2f) // Vertical
                    : ThumbWidth / 2f; // Horizontal
            }
        }

        protected virtual float TrackRight
        {
            get
            {
                return !IsHorizontal
                    ? CenterX + (TrackHeight/2f) // Vertical
                    : MeasuredWidth - (ThumbWidth/2f); // Horizontal
            }
        }

        protected virtual float TrackTop
        {
            get
            {
                return !IsHorizontal
                    ? ThumbHeight/2f  // Vertical
                    : CenterY - (TrackHeight/2f); // Horizontal
            }
        }

        protected virtual float TrackBottom
        {
            get
            {
                return !IsHorizontal
                    ? MeasuredHeight - (ThumbHeight/2f) // Vertical
                    : CenterY +(TrackHeight/2f); // Horizontal
            }
        }

        protected virtual int TickSize => TrackHeight;

        /// <summary>
        /// Convert.ToInt32 rounds halves to even. So 5 gives 2 while 7 gives 4, and for odd thumb
        /// sizes the two halves around the centre can differ by a pixel.
        /// </summary>
        private int DivideByTwo(int value)
        {
            return System.Convert.ToInt32(value / 2f);
        }
    }
}
