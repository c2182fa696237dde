using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using Point = PritaRen.Core.Models.Point;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Draws one half of a servo's custom curve (the negative or the positive inputs, as
    /// VisibleArea says), input across and output up, with a line at the live input. Its points
    /// are numbered from the centre out; a tap selects a point or adds one between two neighbours,
    /// and the selected point can be moved within its neighbours or deleted.
    /// </summary>
    public class ServoCustomCurveGraph : View
    {
        const int _X_MARGIN = 40, _Y_MARGIN = 25, _DOT_RADIUS = 13, _TEXT_OFC = 7, _MAX_VAL = 100;
        /// <summary>
        /// Minimum X gap kept between a movable point and its neighbours; a new point needs twice
        /// this gap to fit.
        /// </summary>
        const int _POINT_X_MARGIN = 10;
        /// <summary>
        /// The CP takes a custom curve of seven points at most (CPService.SetCustomChannelCurve).
        /// </summary>
        const int _MAX_POINTS = 7;
        const int _TAP_DISTANCE = 30;

        Paint _axesPaint, _outlinePaint, _curvePaint;
        GestureDetector _touch;

        Point _selectedPoint;
        List<Point> _points;
        CurveShape _curveShape;
        Quadrant _visibleArea = Quadrant.PositiveX;
        int _currentPercent;

        public ServoCustomCurveGraph(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _outlinePaint = CreatePaint(Context.GetColorExt(Resource.Color.Grey50), 2f);
            _axesPaint = CreatePaint(Context.GetColorExt(Resource.Color.White), 4f);
            _curvePaint = CreatePaint(Context.GetPrimaryAccentColor(), 7f);
            _touch = new GestureDetector(context, new TouchListener());
            _touch.SingleTapConfirmed += OnSingleTap;
        }

        private static Paint CreatePaint(Color color, float strokeWidth) =>
            new Paint()
            {
                Color = color,
                StrokeWidth = strokeWidth,
                TextSize = 21,
                TextAlign = Paint.Align.Center,
                AntiAlias = true,
                Dither = true
            };

        /// <summary>
        /// The curve's points, -100 to 100 each way; the graph adds, moves and deletes points of
        /// this list itself.
        /// </summary>
        public List<Point> Points
        {
            get => _points;
            set
            {
                _points = value;
                _selectedPoint = null;
                PostInvalidate();
            }
        }

        /// <summary>
        /// How the curve bends between its points.
        /// </summary>
        public CurveShape CurveShape
        {
            get => _curveShape;
            set
            {
                _curveShape = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// The half of the curve shown; showing the other half selects its centre point.
        /// </summary>
        public Quadrant VisibleArea
        {
            get => _visibleArea;
            set
            {
                if (_visibleArea != value)
                {
                    _visibleArea = value;
                    SetSelectedPoint(0);
                }
            }
        }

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
        /// Number of the selected point, 0 at the centre.
        /// </summary>
        public int SelectedPointNum { get; private set; }

        /// <summary>
        /// The centre and end points can be neither moved across nor deleted.
        /// </summary>
        public bool SelectedPointIsRequired => _selectedPoint == null || IsRequired(_selectedPoint);

        public int SelectedX
        {
            get => _selectedPoint?.X ?? 0;
            set
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.X = Math.Clamp(value, SelectedMinX, SelectedMaxX);
                    PostInvalidate();
                }
            }
        }

        public int SelectedY
        {
            get => _selectedPoint?.Y ?? 0;
            set
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.Y = Math.Clamp(value, SelectedMinY, SelectedMaxY);
                    PostInvalidate();
                }
            }
        }

        public int SelectedMinX { get; private set; } = -_MAX_VAL;

        public int SelectedMaxX { get; private set; } = _MAX_VAL;

        public int SelectedMinY { get; private set; } = -_MAX_VAL;

        public int SelectedMaxY { get; private set; } = _MAX_VAL;

        /// <summary>
        /// Another point was selected.
        /// </summary>
        public event EventHandler SelectedPointNumChanged;

        /// <summary>
        /// The selected point, its values or its limits changed.
        /// </summary>
        public event EventHandler SelectedYChanged;

        private static bool IsRequired(Point point) => point.X == 0 || point.X == _MAX_VAL || point.X == -_MAX_VAL;

        /// <summary>
        /// The points of the half shown, from the centre out.
        /// </summary>
        private List<Point> VisiblePoints()
        {
            if (Points == null)
            {
                return new List<Point>();
            }
            return VisibleArea == Quadrant.PositiveX
                ? Points.Where(p => p.X >= 0).OrderBy(p => p.X).ToList()
                : Points.Where(p => p.X <= 0).OrderByDescending(p => p.X).ToList();
        }

        #region Draw

        protected int LeftEdge => _X_MARGIN;
        protected int RightEdge => Width - _X_MARGIN;
        protected int TopEdge => _Y_MARGIN;
        protected int BottomEdge => Height - _Y_MARGIN;

        /// <summary>
        /// Screen X of an input: the centre at the left edge for the positive half, at the right
        /// edge for the negative half.
        /// </summary>
        private float ToScreenX(double percent)
        {
            double fraction = Math.Abs(percent) / _MAX_VAL;
            return VisibleArea == Quadrant.PositiveX
                ? (float)(LeftEdge + fraction * (RightEdge - LeftEdge))
                : (float)(RightEdge - fraction * (RightEdge - LeftEdge));
        }

        private float ToScreenY(double percent) => (float)(BottomEdge - (percent + _MAX_VAL) / (2.0 * _MAX_VAL) * (BottomEdge - TopEdge));

        protected override void OnDraw(Canvas canvas)
        {
            canvas.DrawLine(LeftEdge, TopEdge, RightEdge, TopEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, BottomEdge, RightEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, TopEdge, LeftEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(RightEdge, TopEdge, RightEdge, BottomEdge, _outlinePaint);
            canvas.DrawLine(LeftEdge, ToScreenY(0), RightEdge, ToScreenY(0), _axesPaint);

            if (VisibleArea == Quadrant.PositiveX ? CurrentPercent >= 0 : CurrentPercent <= 0)
            {
                float x = ToScreenX(Math.Clamp(CurrentPercent, -_MAX_VAL, _MAX_VAL));
                canvas.DrawLine(x, TopEdge, x, BottomEdge, _outlinePaint);
            }

            var points = VisiblePoints();
            DrawCurveLine(canvas, points);
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i] != _selectedPoint)
                {
                    DrawPoint(canvas, points[i], i, _curvePaint, _axesPaint);
                }
            }
            // The selected point is drawn last so the others never cover it.
            if (_selectedPoint != null && points.Contains(_selectedPoint))
            {
                DrawPoint(canvas, _selectedPoint, SelectedPointNum, _axesPaint, _outlinePaint);
            }
        }

        /// <summary>
        /// Joins the points; a convex curve bows up between two points and a concave one bows
        /// down.
        /// </summary>
        private void DrawCurveLine(Canvas canvas, List<Point> points)
        {
            if (points.Count == 0)
            {
                return;
            }
            _curvePaint.SetStyle(Paint.Style.Stroke);
            var path = new Path();
            path.MoveTo(ToScreenX(points[0].X), ToScreenY(points[0].Y));
            for (int i = 1; i < points.Count; i++)
            {
                var from = points[i - 1];
                var to = points[i];
                var control = (CurveShape == CurveShape.Convex) == (to.Y >= from.Y) ? new Point(from.X, to.Y) : new Point(to.X, from.Y);
                path.QuadTo(ToScreenX(control.X), ToScreenY(control.Y), ToScreenX(to.X), ToScreenY(to.Y));
            }
            canvas.DrawPath(path, _curvePaint);
            _curvePaint.SetStyle(Paint.Style.FillAndStroke);
        }

        private void DrawPoint(Canvas canvas, Point point, int pointNum, Paint circlePaint, Paint textPaint)
        {
            float x = ToScreenX(point.X);
            float y = ToScreenY(point.Y);
            canvas.DrawCircle(x, y, _DOT_RADIUS, circlePaint);
            canvas.DrawText(pointNum.ToString(), x, y + _TEXT_OFC, textPaint);
        }

        #endregion

        #region Touch

        public override bool OnTouchEvent(MotionEvent e) => _touch.OnTouchEvent(e);

        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            var points = VisiblePoints();
            if (points.Count == 0)
            {
                return;
            }

            float tapX = e.Event.GetX();
            float tapY = e.Event.GetY();
            var nearest = points
                .Select((p, i) => new { Num = i, Distance = Math.Sqrt(Math.Pow(tapX - ToScreenX(p.X), 2) + Math.Pow(tapY - ToScreenY(p.Y), 2)) })
                .OrderBy(a => a.Distance)
                .First();

            if (nearest.Distance <= _TAP_DISTANCE)
            {
                SetSelectedPoint(nearest.Num);
                return;
            }

            // A tap between two points adds one halfway between them, when there is room.
            for (int i = 1; i < points.Count; i++)
            {
                float inner = ToScreenX(points[i - 1].X);
                float outer = ToScreenX(points[i].X);
                if (tapX > Math.Min(inner, outer) && tapX < Math.Max(inner, outer))
                {
                    CreateNewPointBetween(points[i - 1], points[i], i);
                    return;
                }
            }
        }

        private void CreateNewPointBetween(Point inner, Point outer, int newPointNum)
        {
            if (Math.Abs(outer.X - inner.X) < _POINT_X_MARGIN * 2)
            {
                return;
            }
            if (Points.Count >= _MAX_POINTS)
            {
                ShowMaxPointsError();
                return;
            }
            Points.Add(new Point((inner.X + outer.X) / 2, (inner.Y + outer.Y) / 2));
            SetSelectedPoint(newPointNum);
        }

        private void ShowMaxPointsError()
        {
            var fragment = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.DialogOkButton,
                Message = Resource.String.MaxCustomCurvePointsReachedError
            };
            fragment.Show((Context as AndroidX.Fragment.App.FragmentActivity).SupportFragmentManager, "MaxPointsError");
        }

        #endregion

        /// <summary>
        /// Selects the point of that number in the half shown (the centre point for a number out
        /// of range) and works out how far it may move: its output stays on its side of the
        /// centre, and a movable point stays _POINT_X_MARGIN inside its neighbours.
        /// </summary>
        public void SetSelectedPoint(int pointNum)
        {
            var points = VisiblePoints();
            if (pointNum < 0 || pointNum >= points.Count)
            {
                pointNum = 0;
            }
            _selectedPoint = points.Count > 0 ? points[pointNum] : null;
            SelectedPointNum = pointNum;

            if (_selectedPoint == null)
            {
                SelectedMinX = SelectedMaxX = SelectedMinY = SelectedMaxY = 0;
            }
            else
            {
                SelectedMinY = _selectedPoint.X > 0 ? 0 : -_MAX_VAL;
                SelectedMaxY = _selectedPoint.X < 0 ? 0 : _MAX_VAL;

                if (IsRequired(_selectedPoint))
                {
                    SelectedMinX = SelectedMaxX = _selectedPoint.X;
                }
                else
                {
                    int lower = Points.Where(p => p.X < _selectedPoint.X).Select(p => p.X).DefaultIfEmpty(-_MAX_VAL).Max();
                    int upper = Points.Where(p => p.X > _selectedPoint.X).Select(p => p.X).DefaultIfEmpty(_MAX_VAL).Min();
                    SelectedMinX = lower + _POINT_X_MARGIN;
                    SelectedMaxX = upper - _POINT_X_MARGIN;
                }
            }

            SelectedPointNumChanged?.Invoke(this, EventArgs.Empty);
            SelectedYChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// Deletes the selected point unless it is a required one, then selects the point before
        /// it.
        /// </summary>
        public void DeleteSelectedPoint()
        {
            if (SelectedPointIsRequired)
            {
                return;
            }
            Points.Remove(_selectedPoint);
            SetSelectedPoint(SelectedPointNum - 1);
        }
    }
}
