/*
 * Draws one slider of a circular HSL color picker as a gradient arc with a round draggable
 * indicator, and turns drags along the arc into one HSL component. Subclasses call SetArcRange,
 * then InitializeColors, then set Angle. SetRadius must run before the first DrawComponent,
 * because the arc's bounding square is built once from Radius. A drag maps the touch point to an
 * angle, turns that angle into a component value stored in the Hsl array of the Metrics object,
 * and raises ColorComponentChanged; release raises ColorChangeDone. UpdateAngle does the reverse
 * mapping when a value is set from outside.
 */
using Android.Graphics;
using Android.Views;

using AndroidX.Core.Graphics;

using Color = Android.Graphics.Color;

namespace PritaRen.UI.Views.ColorPicker
{
    public abstract class ArcComponent
    {
        protected int _numOfColors;
        protected int[] _colors;
        /// <summary>
        /// Slot of the HSL array this arc edits: 0 hue, 1 saturation, 2 lightness, as the
        /// subclasses pass it.
        /// </summary>
        protected int _hslIndex;
        protected float _arcLength;
        /// <summary>
        /// Degrees, clockwise from the positive x axis as Canvas.DrawArc counts them; SetArcRange
        /// wraps the end below 360, so the end can be smaller than the start.
        /// </summary>
        protected float _arcStartAngle;
        protected float _arcEndAngle;

        /// <summary>
        /// Indicator center in pixels from the last DrawIndicator call; PointWithin hit-tests
        /// against it, so grabbing works only after a draw.
        /// </summary>
        private Point _indicatorPos;
        private Metrics _metrics;
        private Paints _paints;
        private Matrix _matrix;
        private Shader _shader;
        /// <summary>
        /// Bounding square of the arc's circle, created on first draw from Radius and the center
        /// and reused after that.
        /// </summary>
        private RectF _innerCircleArcReference;
        private Paint _indicatorPaint;
        private bool _isTouched;
        /// <summary>
        /// Component value reached at the arc's end: 360 for hue, 1 for saturation and lightness.
        /// </summary>
        private float _range;
        /// <summary>
        /// Gradient stop positions as fractions of a full turn, filled once by InitializeColors.
        /// </summary>
        private float[] _colorPosition;
        private readonly float[] _borderColor = { 0.0F, 0.8F, 1.0F };

        public float Radius;
        public float StrokeWidth;
        public Color StrokeColor;
        public float BorderWidth;
        public float IndicatorRadius;
        public float IndicatorStrokeWidth;
        public Color IndicatorStrokeColor;
        /// <summary>
        /// Indicator position in degrees, in the arc's convention; after UpdateAngle it can exceed
        /// 360, which cos and sin accept.
        /// </summary>
        public double Angle;
        public EventHandler ColorComponentChanged;
        public EventHandler ColorChangeDone;

        public ArcComponent(Metrics m, Paints p)
        {
            Radius = 0.0F;
            StrokeWidth = 0.0F;
            StrokeColor = Color.Black;
            BorderWidth = 0.0F;
            IndicatorRadius = 0.0F;
            IndicatorStrokeWidth = 0.0F;
            IndicatorStrokeColor = Color.Black;

            _indicatorPos = new Point(0, 0);
            Angle = 0.0;
            _isTouched = false;

            _metrics = m;
            _paints = p;

            _matrix = new Matrix();
            _indicatorPaint = _paints.IndicatorPaint;
            _indicatorPaint.SetStyle(Paint.Style.Fill);
        }

        public void DrawComponent(Canvas canvas)
        {
            DrawArc(canvas);
            DrawIndicator(canvas);
        }

        private void DrawArc(Canvas canvas)
        {
            // The paint belongs to the shared Paints object, so its shader, color and width are
            // set again on every draw.
            Paint shaderPaint = _paints.ShaderPaint;
            shaderPaint.SetStyle(Paint.Style.Stroke);
            shaderPaint.StrokeCap = Paint.Cap.Round;

            // Using RectF, because Rect will accept only Int values.
            if (_innerCircleArcReference == null)
            {
                _innerCircleArcReference = new RectF(
                    _metrics.CenterX - Radius, _metrics.CenterY - Radius,
                    _metrics.CenterX + Radius, _metrics.CenterY + Radius
                );
            }

            // The border is a wider solid arc drawn first, and the gradient arc on top leaves
            // BorderWidth showing on each side. Example: stroke 20 and border 2 give a 24-pixel
            // under-arc.
            if (BorderWidth > 0.0F)
            {
                // Clears the gradient left from the previous draw so the solid StrokeColor shows.
                shaderPaint.SetShader(null);
                shaderPaint.Color = StrokeColor;
                shaderPaint.StrokeWidth = StrokeWidth + (BorderWidth * 2);

                canvas.DrawArc(_innerCircleArcReference, _arcStartAngle, _arcLength, false, shaderPaint);
            }

            shaderPaint.StrokeWidth = StrokeWidth;

            shaderPaint.SetShader(GetShader());
            canvas.DrawArc(_innerCircleArcReference, _arcStartAngle, _arcLength, false, shaderPaint);
        }

        private void DrawIndicator(Canvas canvas)
        {
            // Converts degrees to radians for Math.Cos and Math.Sin.
            double angle = 0.017453292519943295 * Angle;

            _indicatorPos.X = (int)(_metrics.CenterX + Radius * Math.Cos(angle));
            _indicatorPos.Y = (int)(_metrics.CenterY + Radius * Math.Sin(angle));

            _indicatorPaint.SetStyle(Paint.Style.Fill);
            _indicatorPaint.Color = new Color((int)Android.Graphics.Color.White);

            canvas.DrawCircle(_indicatorPos.X, _indicatorPos.Y, IndicatorRadius, _indicatorPaint);

            // The outline goes over the white fill only when IndicatorStrokeWidth is positive.
            if (IndicatorStrokeWidth > 0.0F)
            {
                _indicatorPaint.SetStyle(Paint.Style.Stroke);
                _indicatorPaint.Color = StrokeColor;
                _indicatorPaint.StrokeWidth = IndicatorStrokeWidth;

                canvas.DrawCircle(_indicatorPos.X, _indicatorPos.Y, IndicatorRadius, _indicatorPaint);
            }
        }

        private Shader GetShader()
        {
            float[] hsl = new float[3];

            // Works on a copy, so GetColorArray can overwrite one slot without changing the picked
            // color.
            _metrics.Hsl.CopyTo(hsl, 0);
            GetColorArray(hsl);
            // SweepGradient stops start at 0 degrees and run clockwise, so positions covering only
            // a share of 360 color just the arc.
            _shader = new SweepGradient(_metrics.CenterX, _metrics.CenterY, _colors, _colorPosition);

            // Turns the gradient so it starts at the arc's start angle, less StrokeWidth / 3 /
            // Density degrees. Example: start 135, stroke 30, density 2 put position 0 at 130
            // degrees.
            _matrix.SetRotate(_arcStartAngle - StrokeWidth / 3.0f / _metrics.Density, _metrics.CenterX, _metrics.CenterY);
            _shader.SetLocalMatrix(_matrix);

            return _shader;
        }

        /// <summary>
        /// Sets only the edited slot, at evenly spaced fractions from 0 to 1, and keeps the other
        /// two slots from the copy. Example: 11 colors give 0, 0.1 ... 1.0. Needs at least two
        /// colors to avoid dividing by zero.
        /// </summary>
        protected virtual int[] GetColorArray(float[] hsl)
        {
            for (int i = 0; i < _numOfColors; i++)
            {
                hsl[_hslIndex] = (float)i / (_numOfColors - 1);
                _colors[i] = ColorUtils.HSLToColor(hsl);
            }

            return _colors;
        }

        /// <summary>
        /// Spreads the stops evenly over the arc, as fractions of 360 degrees. Example: arc length
        /// 90 with 11 colors steps 9 degrees, giving 0, 0.025 ... 0.25.
        /// </summary>
        protected float[] GetColorPositionArray()
        {
            for (int i = 0; i < _numOfColors; i++)
            {
                _colorPosition[i] = i * (_arcLength / (_numOfColors - 1)) / 360.0f;
            }

            return _colorPosition;
        }

        /// <summary>
        /// Acos of the x offset over the distance gives 0 to 180 degrees. A touch above the center
        /// (negative y, since screen y grows downward) is mirrored into 180 to 360. Example: a
        /// touch straight above the center gives 90, then 270. A touch exactly on the center gives
        /// NaN, which no range accepts.
        /// </summary>
        private void CalculateAngle(float x1, float y1)
        {
            float deltaX = x1 - _metrics.CenterX;
            float deltaY = y1 - _metrics.CenterY;

            double distance = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
            double angle = 57.29577951308232 * Math.Acos(deltaX / distance);
            if (deltaY < 0.0F)
            {
                angle = 360.0 - angle;
            }

            // An arc crossing 0 degrees ends below its start, so both pieces are checked. Example:
            // start 300 and length 120 give end 60, and a touch at 20 is accepted. Angles off the
            // arc leave Angle unchanged, so the indicator stays at its last spot on the arc.
            if (_arcEndAngle > _arcStartAngle)
            {
                if (InRange(_arcStartAngle, angle, _arcEndAngle))
                {
                    Angle = angle;
                }
            }
            else if (InRange(_arcStartAngle, angle, 360.0F) || InRange(0.0F, angle, _arcEndAngle))
            {
                Angle = angle;
            }
        }

        private bool InRange(float lower, double value, float upper)
        {
            return lower <= value && value <= upper;
        }

        /// <summary>
        /// Must follow SetArcRange, because the stop positions are computed here from _arcLength
        /// and never recomputed.
        /// </summary>
        protected void InitializeColors(int hslIndex, int colorCount, float colorRange)
        {
            _range = colorRange;
            _hslIndex = hslIndex;
            _numOfColors = colorCount;

            _colors = new int[colorCount];
            _colorPosition = new float[colorCount];

            GetColorPositionArray();
        }

        protected void SetArcRange(float angle, float length)
        {
            _arcStartAngle = angle;
            _arcLength = length;
            _arcEndAngle = _arcStartAngle + _arcLength;

            // Wraps an arc that crosses 0 degrees. Example: start 300 with length 120 gives 420,
            // stored as 60.
            if (_arcEndAngle > 360.0F)
            {
                _arcEndAngle -= 360.0F;
            }
        }

        /// <summary>
        /// Maps the angle linearly over the arc and writes the result into the shared Hsl; angles
        /// below the start count as past 360. Example: start 300, length 120, range 360, angle 20:
        /// (380 - 300) / 120 * 360 = 240.
        /// </summary>
        public void UpdateComponent(double angle)
        {
            double localAngle = angle;
            if (angle < _arcStartAngle)
            {
                localAngle += 360.0;
            }

            double result = (localAngle - _arcStartAngle) / _arcLength * _range;
            _metrics.Hsl[_hslIndex] = (float)result;
        }

        /// <summary>
        /// Inverse of UpdateComponent: 240 on that same arc gives 240 / 360 * 120 + 300 = 380
        /// degrees, left unwrapped.
        /// </summary>
        public void UpdateAngle(float component)
        {
            float result = component / _range * _arcLength + _arcStartAngle;
            Angle = result;
        }

        private float GetLuminance(double contrastDifference)
        {
            if (contrastDifference > 16.0)
            {
                return 0.0F;
            }

            if (contrastDifference > 10.0)
            {
                return 0.1F;
            }

            if (contrastDifference > 6.0)
            {
                return 0.2F;
            }

            if (contrastDifference > 4.0)
            {
                return 0.3F;
            }

            if (contrastDifference > 2.0)
            {
                return 0.4F;
            }

            if (contrastDifference > 0.0)
            {
                return 0.5F;
            }

            if (contrastDifference > -2.0)
            {
                return 0.6F;
            }

            if (contrastDifference > -4.0)
            {
                return 0.7F;
            }

            if (contrastDifference > -8.0)
            {
                return 0.8F;
            }

            if (contrastDifference > -12.0)
            {
                return 0.9F;
            }

            return 1.0F;
        }

        /// <summary>
        /// Down grabs the indicator only when it lands in the hit box. Move updates the angle, the
        /// shared HSL and the listeners while grabbed. Up always releases and raises
        /// ColorChangeDone, grabbed or not; other actions change nothing. Returns true while a drag
        /// is in progress.
        /// </summary>
        public bool OnTouchEvent(View v, MotionEvent e)
        {
            float realX = e.GetX();
            float realY = e.GetY();

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (PointWithin(realX, realY))
                    {
                        _isTouched = true;
                    }
                    break;
                case MotionEventActions.Move:
                    if (_isTouched)
                    {
                        CalculateAngle(realX, realY);
                        UpdateComponent(Angle);
                        ColorComponentChanged?.Invoke(this, new EventArgs());
                    }
                    break;
                case MotionEventActions.Up:
                    _isTouched = false;
                    ColorChangeDone?.Invoke(this, new EventArgs());
                    break;
            }

            return _isTouched;
        }

        private bool PointWithin(float x, float y)
        {
            // The hit box extends four indicator radii on each side of the center. Example: radius
            // 10 at (200, 100) accepts x 160 to 240 and y 60 to 140.
            float offset = IndicatorRadius * 4;

            float posXMinus = _indicatorPos.X - offset;
            float posXPlus = _indicatorPos.X + offset;
            float posYMinus = _indicatorPos.Y - offset;
            float posYPlus = _indicatorPos.Y + offset;

            return posXMinus <= x && x <= posXPlus && posYMinus <= y && y <= posYPlus;
        }

        /// <summary>
        /// Insets the arc by the larger of indicator size and stroke width, plus offset. Example:
        /// outer 300, indicator 20 + 4, stroke 30, offset 10 give Radius 260. Set the indicator and
        /// stroke sizes first.
        /// </summary>
        public void SetRadius(float outerRadius, float offset)
        {
            Radius = outerRadius - Math.Max(IndicatorRadius + IndicatorStrokeWidth, StrokeWidth) - offset;
        }
    }
}
