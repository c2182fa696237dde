using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using PritaRen.UI.Common;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Draws a servo's standard or expo curve, input -100 to 100 across and output -100 to 100 up,
    /// with each side's expo in percent, and a line at the live input.
    /// </summary>
    public class ServoCurveGraph : View
    {
        const int _X_MARGIN = 40, _Y_MARGIN = 25, _MAX_VAL = 100, _STEPS = 50;

        Paint _axesPaint, _outlinePaint, _curvePaint;
        int _posXPercentExpo, _negXPercentExpo, _currentPercent;

        public ServoCurveGraph(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _outlinePaint = CreatePaint(Context.GetColorExt(Resource.Color.Grey50), 2f);
            _axesPaint = CreatePaint(Context.GetColorExt(Resource.Color.White), 4f);
            _curvePaint = CreatePaint(Context.GetPrimaryAccentColor(), 7f);
            _curvePaint.SetStyle(Paint.Style.Stroke);
        }

        private static Paint CreatePaint(Color color, float strokeWidth) =>
            new Paint()
            {
                Color = color,
                StrokeWidth = strokeWidth,
                AntiAlias = true,
                Dither = true
            };

        /// <summary>
        /// Expo of the positive inputs (right, throttle) and of the negative ones (left, brake), in
        /// percent: above 0 softens the curve about the centre, under 0 sharpens it.
        /// </summary>
        public int PosXPercentExpo
        {
            get => _posXPercentExpo;
            set
            {
                _posXPercentExpo = value;
                PostInvalidate();
            }
        }

        public int NegXPercentExpo
        {
            get => _negXPercentExpo;
            set
            {
                _negXPercentExpo = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// The live input, in percent.
        /// </summary>
        public int CurrentPercent
        {
            get => _currentPercent;
            set
            {
                _currentPercent = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// The output, in percent, of an input in percent: out = (1 - k) x + k x³ with x and out
        /// as fractions of full travel and k the side's expo as a fraction, kept within the travel.
        /// </summary>
        public static double ExpoOutput(double inputPercent, int expoPercent)
        {
            double x = inputPercent / _MAX_VAL;
            double k = expoPercent / (double)_MAX_VAL;
            double output = (1 - k) * x + k * x * x * x;
            return Math.Clamp(output, -1, 1) * _MAX_VAL;
        }

        protected int LeftEdge => _X_MARGIN;
        protected int RightEdge => Width - _X_MARGIN;
        protected int TopEdge => _Y_MARGIN;
        protected int BottomEdge => Height - _Y_MARGIN;

        protected override void OnDraw(Canvas canvas)
        {
            DrawAxes(canvas);
            DrawCurrentPercentLine(canvas);
            DrawCurve(canvas);
        }

        private float ToScreenX(double percent) => (float)(LeftEdge + (percent + _MAX_VAL) / (2.0 * _MAX_VAL) * (RightEdge - LeftEdge));

        private float ToScreenY(double percent) => (float)(BottomEdge - (percent + _MAX_VAL) / (2.0 * _MAX_VAL) * (BottomEdge - TopEdge));

        private void DrawAxes(Canvas canvas)
        {
            canvas.DrawLine(LeftEdge, TopEdge, RightEdge, TopEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, BottomEdge, RightEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, TopEdge, LeftEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(RightEdge, TopEdge, RightEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, ToScreenY(0), RightEdge, ToScreenY(0), _axesPaint);
            canvas.DrawLine(ToScreenX(0), TopEdge, ToScreenX(0), BottomEdge, _axesPaint);
        }

        private void DrawCurrentPercentLine(Canvas canvas)
        {
            float x = ToScreenX(Math.Clamp(CurrentPercent, -_MAX_VAL, _MAX_VAL));
            canvas.DrawLine(x, TopEdge, x, BottomEdge, _outlinePaint);
        }

        private void DrawCurve(Canvas canvas)
        {
            var path = new Path();
            for (int i = 0; i <= _STEPS; i++)
            {
                double input = -_MAX_VAL + i * 2.0 * _MAX_VAL / _STEPS;
                double output = ExpoOutput(input, input < 0 ? NegXPercentExpo : PosXPercentExpo);
                if (i == 0)
                {
                    path.MoveTo(ToScreenX(input), ToScreenY(output));
                }
                else
                {
                    path.LineTo(ToScreenX(input), ToScreenY(output));
                }
            }
            canvas.DrawPath(path, _curvePaint);
        }
    }
}
