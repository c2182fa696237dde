/*
 * Draws a radial gauge whose arc ends lie below the center, 30 degrees either side of straight
 * down, with a band-shaped background bar, an outline with inward end tics, and the min, max,
 * value and unit texts around it. Initialize reserves room under the graph area for the range
 * labels. OnSizeChanged then calls MakeRectangles to fit a square drawing area and the outline,
 * bar and tic radii, builds the outline and fill paths from those radii, places the text anchors,
 * and paints the fill path into a new background bitmap. Beyond the base drawing and DrawShape,
 * OnDraw only recenters the value text and draws the strings, so layout work happens once per size
 * change.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;

namespace PritaRen.UI.Views.Telemetry
{
    /// <summary>
    /// RadialGauge with an outline, a filled bar and value text below the center.
    /// </summary>
    class FullRadialGauge : RadialGauge
    {
        const int _halfGapAngle = 30; // in degrees
        /// <summary>
        /// Bar thickness as a percentage of half the square side. With a 200 px side the bar is 20
        /// px wide, so its inner edge sits at radius 80.
        /// </summary>
        const int _barWidthPercent = 20;
        /// <summary>
        /// Depth of the end tics as a percentage of half the square side. The same 200 px side
        /// gives 30 px, so the outline ends run inward to radius 70, deeper than the bar's inner
        /// edge.
        /// </summary>
        const int _ticWidthPercent = 30;
        /// <summary>
        /// Square inset from _viewableMask by the bar width. Its arc is the inner edge of the
        /// filled band, and its half-width equals _barRadius.
        /// </summary>
        RectF _barBoundingBox;
		/// <summary>
		/// Baseline start of the unit text, set in OnSizeChanged below the value text.
		/// </summary>
		Point _valueUnitPoint;
        float _doubleTextSize;
        float _realPadding;
        int _textTopPad;
        int _textBottomPad;
        /// <summary>
        /// Width of the unit string, measured once in Initialize at the standard text size. It is
        /// used to center the unit under the gauge center.
        /// </summary>
        int _unitWidth;
        /// <summary>
        /// These three radii are computed by MakeRectangles and turned into arc end points by
        /// GetCoordOffsets in OnSizeChanged.
        /// </summary>
        int _barRadius;
        int _ticRadius;
        int _outlineRadius;
        public FullRadialGauge(Context context)
            : base(context)
        {
            this.Initialize();
        }

        public FullRadialGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode)
            : base(context, gaugeModel, inPreviewMode)
        {
            this.Initialize();
        }

        /// <summary>
        /// Runs after the base constructors, so _padding, _valueTextPaint and _unit are already
        /// set. The label space starts at _padding. Outside preview mode it grows to both text pads
        /// plus the smallest text size, and MakeRectangles subtracts it from the height of the
        /// graph area.
        /// </summary>
        private void Initialize()
        {
            MinimumSize = new Android.Util.Size(133.dpToPx(), 90.dpToPx());
            SetAngles(120, 60);

            this._valueUnitPoint = new Point();
            this._minLabelSpace = this._padding;
			this._doubleTextSize = this.Resources.GetDimension(Resource.Dimension.DoubleStandardText);
            this._realPadding = this.Resources.GetDimension(Resource.Dimension.padding);

            if (!this._inPreviewMode)
            {
                // The value paint is sized here because the unit width measured next depends on
                // it. OnDraw measures and draws the value with the same size.
                this._valueTextPaint.TextSize = this.Resources.GetDimension(Resource.Dimension.StandardText);
                using (Rect textBound = this.GetTextBounds(this._unit, this._valueTextPaint))
                {
                    this._unitWidth = textBound.Width();
                }
                // The padding is split evenly above and below the labels; for example, 16 px
                // padding gives 8 px each.
                this._textTopPad = this._padding / 2;
                this._textBottomPad = this._padding / 2;
                this._minLabelSpace = this._textBottomPad + this._textTopPad + this._minTextSize;
            }

        }

        /// <summary>
        /// Returns the x and y distance from the center to a point hypLength away along a ray 30
        /// degrees off straight down: x = h·sin 30°, y = h·cos 30°. For h = 100 that is (50, 86.6).
        /// Callers subtract or add x and add y (downward on screen) to reach the left and right arc
        /// ends.
        /// </summary>
        private PointF GetCoordOffsets(int hypLength)
        {
            // 30 degrees in radians
            double lenRatioY = 0.5235987755982988;
            double opp = hypLength * Math.Cos(lenRatioY);

            return new PointF((float)(hypLength * Math.Sin(lenRatioY)), (float)opp);
        }

        /// <summary>
        /// MakeRectangles must run first because the radii it sets feed GetCoordOffsets. The paths
        /// and text anchors built here are reused by every OnDraw until the next size change.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            this._width = w;
            this._height = h;
            this.MakeRectangles();

            PointF offsetBar = this.GetCoordOffsets(this._barRadius);
            PointF offsetTic = this.GetCoordOffsets(this._ticRadius);
            PointF offsetBorder = this.GetCoordOffsets(this._outlineRadius);
            using (var lHighTicPt = new PointF(this._radialCenter.X - offsetTic.X, this._radialCenter.Y + offsetTic.Y))
            using (var rHighTicPt = new PointF(this._radialCenter.X + offsetTic.X, this._radialCenter.Y + offsetTic.Y))
            using (var lHighBarPt = new PointF(this._radialCenter.X - offsetBar.X, this._radialCenter.Y + offsetBar.Y))
            using (var rHighBarPt = new PointF(this._radialCenter.X + offsetBar.X, this._radialCenter.Y + offsetBar.Y))
            using (var lHighOutPt = new PointF(this._radialCenter.X - offsetBorder.X, this._radialCenter.Y + offsetBorder.Y))
            using (var rHighOutPt = new PointF(this._radialCenter.X + offsetBorder.X, this._radialCenter.Y + offsetBorder.Y))
            {
                // The outline runs from the left tic point out to the outer radius, along the
                // outer arc, then back in to the right tic point. ArcTo adds a line from the
                // current point to the arc start.
                this._outlinePath.Reset();
                this._outlinePath.MoveTo(lHighTicPt.X, lHighTicPt.Y);
                this._outlinePath.LineTo(lHighOutPt.X, lHighOutPt.Y);
                this._outlinePath.ArcTo(this._arcRectangle, (float)this._startAngle, (float)this._sweep);
                this._outlinePath.LineTo(rHighTicPt.X, rHighTicPt.Y);

                // The fill is a closed band between the outer arc and the bar's inner arc. The
                // inner arc runs from the end angle back with a negative sweep, so the contour
                // returns toward its start and Close seals it.
                this._fillPath.Reset();
                this._fillPath.MoveTo(lHighBarPt.X, lHighBarPt.Y);
                this._fillPath.LineTo(lHighOutPt.X, lHighOutPt.Y);
                this._fillPath.ArcTo(this._arcRectangle, (float)this._startAngle, (float)this._sweep);
                this._fillPath.LineTo(rHighBarPt.X, rHighBarPt.Y);
                this._fillPath.ArcTo(this._barBoundingBox, (float)this._endAngle, (float)(-this._sweep));
                this._fillPath.Close();

                if (!this._inPreviewMode)
                {
                    // minimum
                    using (var minTextBound = this.GetTextBounds(this._minValueText, this._rangeTextPaint))
                    {
                        // The minimum label ends at the left outer end point and sits below it by
                        // the top pad plus its own height. It is then clamped so it never starts
                        // left of the graph area.
                        this._minValPoint.X = (int)lHighOutPt.X - minTextBound.Width();
                        this._minValPoint.Y = (int)lHighOutPt.Y + this._textTopPad + minTextBound.Height();
                        if (this._minValPoint.X < this._graphArea.Left)
                        {
                            this._minValPoint.X = this._graphArea.Left;
                        }
                    }
                    //maximum
                    using (var maxTextBound = this.GetTextBounds(this._maxValueText, this._rangeTextPaint))
                    {
                        var widthTextBounds = maxTextBound.Width();
                        var maxPointX = (int)rHighOutPt.X + widthTextBounds;
                        this._maxValPoint.Y = this._minValPoint.Y;
                        // The maximum label starts at the right outer end point unless that would
                        // overflow the graph area. In that case it is right-aligned to the area's
                        // right edge. It shares the minimum label's baseline.
                        this._maxValPoint.X = maxPointX > _graphArea.Right ? _graphArea.Right - widthTextBounds : (int)rHighOutPt.X;
                    }
                    // value & unit
                    using (var valTextBnd = this.GetTextBounds("###", this._valueTextPaint))
                    {
                        // A fixed three-character sample gives a stable text height, so the value
                        // baseline stays put as digits change. That baseline sits half a text
                        // height below the center, and the unit baseline goes one more text height
                        // plus the bottom pad lower.
                        var extraNumTextHeight = valTextBnd.Height();
                        this._valueTextPoint.Y = this._radialCenter.Y + extraNumTextHeight / 2;
                        this._valueUnitPoint.Y = this._valueTextPoint.Y + extraNumTextHeight + this._textBottomPad;
                        this._valueUnitPoint.X = this._radialCenter.X - (this._unitWidth / 2);
                    }
                }
            }

            // The previous bitmap matches the old size, so it is released before one of the new
            // size is made. The fill path is then drawn into the new bitmap with the background
            // paint.
            if (this._backgroundBitmap != null)
            {
                this._backgroundBitmap.Dispose();
            }
            this._backgroundBitmap = this.MakeBitmap();
            using (Canvas bitCanvas = new Canvas(this._backgroundBitmap))
            {
                bitCanvas.DrawPath(this._fillPath, this._backgroundPaint);
            }

            base.OnSizeChanged(w, h, oldw, oldh);
        }

        /// <summary>
        /// Fits a square into the graph area, sized by its smaller side and centered along the
        /// longer one. Example: a 300×200 area gives a 200 px side and left = 50, so the square
        /// shifts 50 px right. Half the side is 100, making the outline, bar and tic radii 100, 80
        /// and 70.
        /// </summary>
        private void MakeRectangles()
        {
            // Outside preview mode the title is drawn at _titlePoint, so the area starts one
            // padding below its baseline.
            var topPad = this._inPreviewMode ? this._padding : this._titlePoint.Y + this._padding;
                
            // create a drawing area that scales well
            if (this._graphArea != null)
            {
                this._graphArea.Dispose();
            }
            // The bottom keeps _minLabelSpace free for the range labels.
            this._graphArea = new Rect(this._padding, topPad, this._width - this._padding, this._height - this._minLabelSpace);
            var graphAreaWidth = this._graphArea.Width();
            var graphAreaHeight = this._graphArea.Height();

            int longestSide = graphAreaHeight;
            int left = 0;
            int right = 0;
            if (graphAreaHeight > graphAreaWidth)
            {
                longestSide = graphAreaWidth;
                right = (graphAreaHeight - longestSide) / 2;
            }
            else
            {
                longestSide = graphAreaHeight;
                left = (graphAreaWidth - longestSide) / 2;
            }
            // square DrawingArea with gauge in the center
            int halfLongestSide = longestSide / 2;
            int barWidth = _barWidthPercent * halfLongestSide / 100;
            int ticWidth = _ticWidthPercent * halfLongestSide / 100;
            this._outlineRadius = halfLongestSide;
            this._barRadius = halfLongestSide - barWidth;
            this._ticRadius = halfLongestSide - ticWidth;
            // this rectangle marks the part of [_graphArea] that is visible
            if (this._viewableMask != null)
            {
                this._viewableMask.Dispose();
            }
            this._viewableMask = new RectF(this._graphArea.Left, this._graphArea.Top, this._graphArea.Left + longestSide, this._graphArea.Top + longestSide);
            // left shifts the square horizontally and right shifts it vertically; at most one of
            // them is non-zero.
            this._viewableMask.Offset(left, right);
            // used for the BoundingBox for the background and value sweep
            if (this._barBoundingBox != null)
            {
                this._barBoundingBox.Dispose();
            }
            this._barBoundingBox = new RectF(this._viewableMask.Left + barWidth, this._viewableMask.Top + barWidth, this._viewableMask.Right - barWidth, this._viewableMask.Bottom - barWidth);
            // used for the outline arc
            if (this._arcRectangle != null)
            {
                this._arcRectangle.Dispose();
            }
            // The outline arc uses the full square, so its radius is _outlineRadius.
            this._arcRectangle = new RectF(this._viewableMask);
            this._radialCenter.X = (int)((this._viewableMask.Left + this._viewableMask.Right) / 2.0F);
            this._radialCenter.Y = (int)((this._viewableMask.Top + this._viewableMask.Bottom) / 2.0F);
        }

		/// <summary>
		/// Only the value string changes between size changes, so its horizontal position is
		/// recomputed each frame to keep it centered. All other anchors come from OnSizeChanged.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
            base.OnDraw(canvas);

            this.DrawShape(canvas);

            if (!this._inPreviewMode)
            {
                var value = this.GetFormattedValue(this.Value);

                using (var txtBounds = this.GetTextBounds(value, this._valueTextPaint))
                {
                    this._valueTextPoint.X = this._radialCenter.X - (txtBounds.Width() / 2);
                }

                canvas.DrawText(this._titleText, this._titlePoint.X, this._titlePoint.Y, this._titleTextPaint);
                canvas.DrawText(this._minValueText, this._minValPoint.X, this._minValPoint.Y, this._rangeTextPaint);
                canvas.DrawText(this._maxValueText, this._maxValPoint.X, this._maxValPoint.Y, this._rangeTextPaint);
                canvas.DrawText(value, this._valueTextPoint.X, this._valueTextPoint.Y, this._valueTextPaint);
                canvas.DrawText(this._unit, this._valueUnitPoint.X, this._valueUnitPoint.Y, this._valueTextPaint);
            }
		}
    }
}
