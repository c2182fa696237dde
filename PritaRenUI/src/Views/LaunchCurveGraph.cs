/*
 * Draws an editable launch curve as a line graph and turns taps into point selection or point
 * insertion. The Points collection holds X values from 0 to 100 across and Y power values, and the
 * draw and touch code both read it through GetPointsOnAxis, which keeps only points with X of zero
 * or more, sorted by X. Because of that shared sort, a point's number is its index in that list,
 * not in Points. SetSelectedPoint must run before the Selected* members are used, since it sets
 * the selected point and its editing bounds. Setting a value or changing the selection schedules a
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Util;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using System.Collections.ObjectModel;
using PritaRen.UI.Dialogs;
using Point = PritaRen.Core.Models.Point;

namespace PritaRen.UI.Views
{
    public class LaunchCurveGraph : View
    {
        /// <summary>
        /// _MAX_VAL is the full range for both axes: X runs 0 to 100 and power runs -100 to 100.
        /// _TEXT_OFC is used both as a pixel offset for text and as a text-size reduction.
        /// </summary>
        const int _X_MARGIN = 40, _Y_MARGIN = 25, _DOT_RADIUS = 13, _TEXT_OFC = 7, _MAX_VAL = 100;
        /// <summary>
        /// A point that is not required stays at least this far in X from its neighbours, and a new
        /// point is only inserted into a gap of twice this width.
        /// </summary>
        const int _POINT_X_MARGIN = 10;
        const int _MAX_POINTS = 8;

        Paint _axesPaint, _outlinePaint, _curvePaint;
        GestureDetector _touch;

        /// <summary>
        /// Holds the same object that sits in Points, so writes through SelectedTime and
        /// SelectedPower change the curve data directly.
        /// </summary>
        Point _selectedPoint;

        ObservableCollection<Point> _points;

        public bool TapEnabled { get; set; } = true;
        int _currentPercent = 50;

        public LaunchCurveGraph(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            SetupPaintObjects();
            SetupTapGestureDetector(context);
        }

        private void SetupPaintObjects()
        {
            _outlinePaint = CreatePaint(this.Context.GetColorExt(Resource.Color.Grey50), 2f);
            _axesPaint = CreatePaint(this.Context.GetColorExt(Resource.Color.White), 4f);
            _curvePaint = CreatePaint(this.Context.GetPrimaryAccentColor(), 7f);
        }

        private Paint CreatePaint(Color color, float strokeWidth) =>
            new Paint()
            {
                Color = color,
                StrokeWidth = strokeWidth,
                TextSize = 21,
                TextAlign = Paint.Align.Center,
                AntiAlias = true,
                Dither = true
            };

        private void SetupTapGestureDetector(Context context)
        {
            _touch = new GestureDetector(context, new TouchListener());
            _touch.SingleTapConfirmed += OnSingleTap;
        }

        public ObservableCollection<Point> Points
        {
            get { return _points; }
            set
            {
                _points = value;
                PostInvalidate();
            }
        }

        public int CurrentPercent
        {
            get { return _currentPercent; }
            set
            {
                _currentPercent = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// True for the fixed end points at X 0, 100 or -100; these cannot be deleted or moved in
        /// time.
        /// </summary>
        public bool SelectedPointIsRequired => _selectedPoint.X == 0 || _selectedPoint.X == _MAX_VAL || _selectedPoint.X == -_MAX_VAL;
        public int SelectedPointNum { get; private set; }

        public int SelectedTime
        {
            get => _selectedPoint?.X ?? 0;
            // The setter does not enforce SelectedTimeMin or SelectedTimeMax; it writes whatever
            // it is given and does nothing when no point is selected.
            set 
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.X = value;
                    PostInvalidate();
                }
            }
        }

        public int SelectedTimeMin { get; private set; }

        public int SelectedTimeMax { get; private set; }

        public int SelectedPower
        {
            get => _selectedPoint?.Y ?? 0;
            set
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.Y = value;
                    PostInvalidate();
                }
            }
        }

        public int SelectedPowerMin { get; private set; }

        public int SelectedPowerMax { get; private set; }

        public event EventHandler SelectedPointChanged;

        #region Draw

        protected int LeftEdge => _X_MARGIN;
        protected int RightEdge => this.Width - _X_MARGIN;
        protected int TopEdge => _Y_MARGIN;
        protected int BottomEdge => this.Height - _Y_MARGIN;

        /// <summary>
        /// The order is the paint order: outline, label and percent marker first, then the zero
        /// line, curve and dots so they stay on top.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            DrawAxesOutlines(canvas);
            DrawNeutralXAxisText(canvas);
            DrawCurrentPercentLine(canvas);

            List<Point> pointsToDraw = CalculateCanvasPoints(out int minYVal, out int yAxisLength);

            DrawXAxisLine(canvas, minYVal, yAxisLength);
            DrawCurveLine(canvas, pointsToDraw);
            DrawCurveDots(canvas, pointsToDraw);
        }

        private void DrawAxesOutlines(Canvas canvas)
        {
            canvas.DrawLine(LeftEdge, TopEdge, RightEdge, TopEdge, _outlinePaint);
            canvas.DrawLine(RightEdge, BottomEdge, LeftEdge, BottomEdge, _outlinePaint);
            var rightLinePaint = _outlinePaint;
            canvas.DrawLine(RightEdge, BottomEdge, RightEdge, TopEdge, rightLinePaint);
            var leftLinePaint = _axesPaint;
            canvas.DrawLine(LeftEdge, BottomEdge, LeftEdge, TopEdge, leftLinePaint);
        }

        private void DrawNeutralXAxisText(Canvas canvas)
        {
            // The anchor sits left of the left axis at mid-height, and the text is rotated around
            // it so it reads bottom to top.
            int textx = LeftEdge - _TEXT_OFC * 2 + 1;
            int texty = this.Height / 2;
            canvas.Save();
            canvas.Rotate(-90, textx, texty);
            // The size is lowered only for this call and put back straight after, because
            // _axesPaint is shared with the axis lines and the dot numbers.
            _axesPaint.TextSize -= _TEXT_OFC;
            canvas.DrawText("Neutral", textx, texty, _axesPaint);
            _axesPaint.TextSize += _TEXT_OFC;
            canvas.Restore();
        }

        private void DrawXAxisLine(Canvas canvas, int minYVal, int yAxisLength)
        {
            // Places power 0 on screen. For example, with minYVal -40 and yAxisLength 140, the
            // line sits 1 - 40/140 ≈ 0.71 of the way down from TopEdge.
            double axisValuePercent = ((double)0 - minYVal) / yAxisLength;
            axisValuePercent = 1 - axisValuePercent;
            int axisValue = (int)System.Math.Round(axisValuePercent * (BottomEdge - TopEdge)) + TopEdge;
            canvas.DrawLine(LeftEdge, axisValue, RightEdge, axisValue, _axesPaint);
        }

        private void DrawCurrentPercentLine(Canvas canvas)
        {
            // The vertical marker is skipped for 0 or less; for 50 on a 480 px wide view it lands
            // at 40 + 0.5 * 400 = 240.
            if (CurrentPercent > 0)
            {
                int xLoc = (int)System.Math.Round(((double)CurrentPercent / _MAX_VAL) * (RightEdge - LeftEdge)) + LeftEdge;
                canvas.DrawLine(xLoc, TopEdge, xLoc, BottomEdge, _outlinePaint);
            }
        }

        private List<Point> CalculateCanvasPoints(out int minYVal, out int yAxisLength)
        {
            var pointsOnAxis = GetPointsOnAxis();

            // The lowest power shown comes only from the first point, the one with the smallest X.
            // For example, Y -40 gives minYVal -40 and yAxisLength 140, while any Y of zero or
            // more gives 0 and 100.
            int yVal = pointsOnAxis.First().Y;
            minYVal = System.Math.Min(0, yVal);
            yAxisLength = _MAX_VAL + System.Math.Abs(minYVal);

            return CalculatePointsToDraw(minYVal, yAxisLength, pointsOnAxis);
        }

        private List<Point> GetPointsOnAxis()
        {
            // With no points, a single dot at (0, 0) is shown, so the draw and tap code always
            // have at least one point.
            if (Points != null && Points.Count > 0)
            {
                // Points are positive or on the x axis
                return Points.Where(p => p.X >= 0).OrderBy(p => p.X).ToList();
            }

            //Set Default Points
            return new List<Point>() {
                new Point(0,     0),
            };
        }

        private List<Point> CalculatePointsToDraw(int minYVal, int yAxisLength, List<Point> pointsOnAxis)
        {
            List<Point> pointsToDraw = Enumerable.Range(0, pointsOnAxis.Count)
                                                 .Select(x => new Point())
                                                 .ToList();

            for (int i = 0; i < pointsOnAxis.Count; i++)
            {
                var point = pointsOnAxis[i];
                double xValPercent = (double)point.X / _MAX_VAL;
                // Y is flipped because canvas Y grows downward: power 100 maps to TopEdge and
                // minYVal maps to BottomEdge.
                double yValPercent = ((double)point.Y - minYVal) / yAxisLength;
                yValPercent = 1 - yValPercent;
                int xLoc = (int)System.Math.Round(xValPercent * (RightEdge - LeftEdge)) + LeftEdge;
                int yLoc = (int)System.Math.Round(yValPercent * (BottomEdge - TopEdge)) + TopEdge;

                pointsToDraw[i] = new Point(xLoc, yLoc);
            }

            return pointsToDraw;
        }

        private void DrawCurveLine(Canvas canvas, List<Point> pointsToDraw)
        {
            // Stroke style is needed so the path is drawn as a line and not filled as a shape. The
            // paint is then set back to FillAndStroke because DrawCurveDots uses the same paint
            // for solid dots.
            _curvePaint.SetStyle(Paint.Style.Stroke);

            DrawLinearCurveLine(canvas, pointsToDraw);

            _curvePaint.SetStyle(Paint.Style.FillAndStroke);
        }

        private void DrawLinearCurveLine(Canvas canvas, List<Point> pointsToDraw)
        {
            var path = new Path();
            for (int i = 0; i < pointsToDraw.Count; i++)
            {
                var point = pointsToDraw[i];
                if (i == 0)
                {
                    path.MoveTo(point.X, point.Y);
                }
                else
                {
                    path.LineTo(point.X, point.Y);
                }
            }

            canvas.DrawPath(path, _curvePaint);
        }

        private void DrawCurveDots(Canvas canvas, List<Point> pointsToDraw)
        {
            // The selected dot is drawn a second time at the end with the paints swapped, so it
            // stands out and sits above any dot that overlaps it.
            Point selectedPoint = null;

            for (int i = 0; i < pointsToDraw.Count; i++)
            {
                var point = pointsToDraw[i];
                var pointNum = i;
                if (pointNum == SelectedPointNum)
                {
                    selectedPoint = point;
                }

                DrawPoint(canvas, point, pointNum, _curvePaint, _axesPaint);
            }

            // if this is drawn before the others it will be not show because other points are later in the canvas
            if (selectedPoint != null)
                DrawPoint(canvas, selectedPoint, SelectedPointNum, _axesPaint, _outlinePaint);
        }

        private static void DrawPoint(Canvas canvas, Point point, int pointNum, Paint circlePaint, Paint textPaint)
        {
            canvas.DrawCircle(point.X, point.Y, _DOT_RADIUS, circlePaint);
            // Moving the baseline down by _TEXT_OFC roughly centres the number inside the circle,
            // because the paint centres text only horizontally.
            int textY = point.Y + _TEXT_OFC;
            string text = pointNum.ToString();
            canvas.DrawText(text, point.X, textY, textPaint);
        }

        #endregion

        #region Touch

        public override bool OnTouchEvent(MotionEvent e) => _touch.OnTouchEvent(e);

        /// <summary>
        /// Tap positions are compared against freshly computed canvas positions, so they always
        /// match the current view size and data.
        /// </summary>
        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            if (!TapEnabled) { return; }

            float moveX = e.Event.GetX();
            float moveY = e.Event.GetY();

            List<Point> pointsToDraw = CalculateCanvasPoints(out int minYVal, out int yAxisLength);

            // DistanceToX is the tap X minus the point X, so a positive value means the point lies
            // left of the tap. The query is lazy and is evaluated again by each of the three
            // searches below.
            var distances = pointsToDraw.Select(p => new
            {
                Point = p,
                PointNum = pointsToDraw.IndexOf(p),
                DistanceToClick = System.Math.Sqrt(System.Math.Pow(moveX - p.X, 2) + System.Math.Pow(moveY - p.Y, 2)),
                DistanceToX = moveX - p.X
            });

            var firstPointToRight = distances.Where(a => a.DistanceToX > 0).OrderBy(a => a.DistanceToX).FirstOrDefault();
            var firstPointToLeft = distances.Where(a => a.DistanceToX < 0).OrderByDescending(a => a.DistanceToX).FirstOrDefault();

            var firstPointOverall = distances.OrderBy(p => p.DistanceToClick).First();

            // A tap within 30 px of a dot selects the nearest dot. Otherwise, if dots lie on both
            // sides of the tap in X, a point is inserted between them. A tap past either end does
            // nothing.
            if (firstPointOverall.DistanceToClick <= 30)
            {
                SetSelectedPoint(firstPointOverall.PointNum);
            }
            else if (firstPointToRight != null && firstPointToLeft != null)
            {
                // The first argument is the index of the neighbour on the left of the tap and the
                // second is the one on the right.
                CreateNewPointBetween(firstPointToRight.PointNum, firstPointToLeft.PointNum);
            }
        }

        private void CreateNewPointBetween(int lowerPointNum, int higherPointNum)
        {
            var pointsOnAxis = GetPointsOnAxis();

            Point lowerPoint = pointsOnAxis.Skip(System.Math.Abs(lowerPointNum)).First();
            Point higherPoint = pointsOnAxis.Skip(System.Math.Abs(higherPointNum)).First();

            // Insertion needs a gap of at least 20 so the midpoint keeps 10 from each side. The
            // 8-point limit is checked against all of Points, including any point left out of the
            // sorted list.
            if (System.Math.Abs(higherPoint.X - lowerPoint.X) >= _POINT_X_MARGIN * 2)
            {
                if (Points.Count >= _MAX_POINTS)
                {
                    ShowMaxPointsError();
                    return;
                }

                // Integer midpoint: neighbours at (0, 0) and (50, 80) give (25, 40).
                Point newPoint = new Point((higherPoint.X + lowerPoint.X) / 2, (higherPoint.Y + lowerPoint.Y) / 2);

                Points.Add(newPoint);
                // Points.Add appends at the end, but GetPointsOnAxis sorts by X again. The new
                // point therefore takes the index the right neighbour had before.
                var newPointNum = higherPointNum;
                SetSelectedPoint(newPointNum);
            }
        }

        private void ShowMaxPointsError()
        {
            DialogYesNoFragment fragment = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.DialogOkButton,
                Message = Resource.String.MaxCustomCurvePointsReachedError
            };

            // Requires the view to be hosted in an AndroidX FragmentActivity, whose fragment
            // manager shows the dialog.
            fragment.Show((this.Context as AndroidX.Fragment.App.FragmentActivity).SupportFragmentManager, "MaxPointsError");
        }

        public void SetSelectedPoint(int pointNum)
        {
            var pointsOnAxis = GetPointsOnAxis();

            // An out-of-range number falls back to the first point, so a stale index after a
            // deletion still selects something.
            if (pointNum < 0 || pointNum >= pointsOnAxis.Count)
            {
                pointNum = 0;
            }

            _selectedPoint = pointsOnAxis.Skip(System.Math.Abs(pointNum)).First();

            SelectedPointNum = pointNum;

            SelectedPowerMin = -_MAX_VAL;
            SelectedPowerMax = _MAX_VAL;
            // Power may go from -100 to 100 at X 0, only upward for positive X, and only downward
            // for negative X.
            if (_selectedPoint.X > 0)
            {
                SelectedPowerMin = 0;
            }
            else if (_selectedPoint.X < 0)
            {
                SelectedPowerMax = 0;
            }

            // A point that can move is limited to 10 inside its neighbours; for neighbours at 20
            // and 60 the range is 30 to 50. Required points are pinned to their own X.
            if (!SelectedPointIsRequired)
            {
                var pointGreaterThanOrEqualToSelectedPoint = pointsOnAxis.Where(p => p.X > _selectedPoint.X).OrderBy(p => p.X).FirstOrDefault();
                SelectedTimeMax = (pointGreaterThanOrEqualToSelectedPoint?.X ?? _MAX_VAL) - _POINT_X_MARGIN;

                var pointLessThanSelectedPoint = pointsOnAxis.Where(p => p.X < _selectedPoint.X).OrderByDescending(p => p.X).FirstOrDefault();
                SelectedTimeMin = (pointLessThanSelectedPoint?.X ?? _MAX_VAL) + _POINT_X_MARGIN;
            }
            else
            {
                SelectedTimeMin = _selectedPoint.X;
                SelectedTimeMax = _selectedPoint.X;
            }

            // Listeners are notified before the redraw, so they can read the new Selected* values
            // right away.
            SelectedPointChanged?.Invoke(this, EventArgs.Empty);

            Invalidate();
        }

        internal void DeleteSelectedPoint()
        {
            if (!SelectedPointIsRequired)
            {
                Points.Remove(_selectedPoint);
            }

            // After a removal the selection moves to point 1, or to point 0 when only one point is
            // left. A required point stays in Points and only the selection changes.
            SetSelectedPoint(1);
        }

        #endregion
    }
}
