/*
 * Draws a horizontal bar gauge whose filled width follows the current value. On resize it builds
 * full-size foreground (gradient or solid color), background and shape-mask bitmaps over the graph
 * area, then rebuilds the segment overlay for the current style. Each draw builds a rectangle mask
 * scaled to the value and passes it and the cached layers through Mask and Union. It then draws
 * the result at the origin and strokes the outline path. The graph area must already be sized for
 * the new dimensions when this class's OnSizeChanged runs, because every cached layer is filled
 * from it.
 */
using Android.Content;
using Android.Graphics;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;


namespace PritaRen.UI.Views.Telemetry
{
    class LinearGauge : Gauge
    {
        /// <summary>
        /// Constant, so DrawShape strokes the outline path on every draw.
        /// </summary>
        protected const bool _drawOutline = true;
        /// <summary>
        /// Vertical segmented overlay: 4 px bars repeating every 8 px, bar plus gap.
        /// </summary>
        const int _verticalSegmentWidth = 4;
        const int _verticalSegmentGap = 4;
        /// <summary>
        /// Segmented overlay: six equal segments separated by 2 px gaps.
        /// </summary>
        const int _meteredSegmentGap = 2;
        const int _meteredSegmentCount = 6;
        /// <summary>
        /// Space reserved for the range labels; it is just the padding in preview mode.
        /// </summary>
        protected int _minLabelSpace;
        protected int _textTopPad;
        protected int _textBottomPad;
        protected string _minValueText;
        protected string _maxValueText;

        /// <summary>
        /// Cached layers, rebuilt on resize and released in Dispose; each draw creates and disposes
        /// its own temporary bitmaps from these.
        /// </summary>
        protected Bitmap _backgroundBitmap;
        protected Bitmap _foregroundBitmap;
        protected Bitmap _overlayBitmap;
        protected Bitmap _shapeMaskBitmap;
        protected Path _path;

        protected LinearGauge(Context context) : base(context)
        {
            Initialize();
        }

        protected LinearGauge(Context context, SensorGaugeModel gaugeModel, bool inPreviewMode) : base(context, gaugeModel, inPreviewMode)
        {
            Initialize();
        }
        private void Initialize()
        {
            _path = new Path();
            _backgroundBitmap = null;
            _foregroundBitmap = null;
            _overlayBitmap = null;
            _shapeMaskBitmap = null;
            // Preview mode keeps only the padding, because no title or range text is laid out.
            _minLabelSpace = _padding;
            if (!_inPreviewMode)
            {
                using (Rect titleBounds = GetTextBounds(_titleText, _titleTextPaint))
                {
                    _titlePoint.X = _padding;
                    // The title baseline sits one text height below the top padding, so the text's
                    // top lines up with the padding.
                    _titlePoint.Y = _padding + titleBounds.Height();
                }
                _minValueText = GetFormattedValue(_minValue) + " " + _unit;
                _maxValueText = GetFormattedValue(_maxValue) + " " + _unit;
                _textTopPad = _padding / 2;
                _textBottomPad = _padding / 2;
                // The label strip is half a padding above and below one minimum-size line of text;
                // padding 16 and _minTextSize 12 give 8 + 8 + 12 = 28.
                _minLabelSpace = _textBottomPad + _textTopPad + _minTextSize;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Null-conditional because these stay null until the first size change, and the
            // overlay until a segmented style is built.
            _backgroundBitmap?.Dispose();
            _foregroundBitmap?.Dispose();
            _overlayBitmap?.Dispose();
            _shapeMaskBitmap?.Dispose();
            base.Dispose(disposing);
        }

        public override void SetStyle(GaugeOverlayStyle style)
        {
            _style = style;
            // Other styles leave any earlier overlay bitmap in place; DrawShape skips it only for
            // None.
            if(_style == GaugeOverlayStyle.VerticalSegmented)
            {
                MakeVerticalSegmentOverlay();
            }
            else if (_style == GaugeOverlayStyle.Segmented)
            {
                MakeSegmentedOverlay();
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // The previous size's layers are disposed before replacement so their native bitmap
            // memory is released.
            _foregroundBitmap?.Dispose();
            _backgroundBitmap?.Dispose();
            _shapeMaskBitmap?.Dispose();
            _foregroundBitmap = MakeBitmap();
            _backgroundBitmap = MakeBitmap();
            _shapeMaskBitmap = MakeBitmap();
            using (Canvas fgCanvas = new Canvas(_foregroundBitmap))
            {
                using (Canvas bgCanvas = new Canvas(_backgroundBitmap))
                {
                    using (Canvas mkCanvas = new Canvas(_shapeMaskBitmap))
                    {
                        // Two or more colors make a gradient from graph left to graph right with
                        // both points on the top edge, so it varies only along x; Mirror reflects
                        // it beyond those ends.
                        if (_gaugeModel != null && _gaugeModel.Colors.Length > 1)
                        {
                            using (Paint paint = new Paint(PaintFlags.AntiAlias))
                            {
                                LinearGradient g = new LinearGradient(_graphArea.Left, _graphArea.Top, _graphArea.Right, _graphArea.Top, _gaugeModel.Colors, null, Shader.TileMode.Mirror);
                                paint.SetShader(g);
                                fgCanvas.DrawRect(_graphArea, paint);
                            }
                        }
                        else
                        {
                            // No model or no colors falls back to the default color; exactly one
                            // color paints the area solid.
                            if (_gaugeModel == null || _gaugeModel.Colors.Length == 0)
                            {
                                _foregroundPaint.Color = new Color(_defaultColor);
                            }
                            else if(_gaugeModel.Colors.Length > 0)
                            {
                                _foregroundPaint.Color = new Color(_gaugeModel.Colors[0]);
                            }
                            fgCanvas.DrawRect(_graphArea, _foregroundPaint);
                        }
                        bgCanvas.DrawRect(_graphArea, _backgroundPaint);
                        // The shape mask captures _path as it is at resize time; later changes to
                        // _path affect only the stroked outline until the next resize.
                        mkCanvas.DrawPath(_path, _foregroundPaint);
                    }
                }
            }
            // The overlay is rebuilt after the layers because segment positions depend on the new
            // graph area.
            if (_style == GaugeOverlayStyle.VerticalSegmented)
            {
                MakeVerticalSegmentOverlay();
            }
            else if (_style == GaugeOverlayStyle.Segmented)
            {
                MakeSegmentedOverlay();
            }
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        protected Rect MakeScaledMask()
        {
            // The filled width is the inner width (view minus padding on each side) times the
            // range fraction, clamped to [0, inner width]: inner width 200 at 0.5 gives 100, at
            // 1.2 gives 240 clamped to 200, and any negative fraction gives 0.
            float percent = GetRangePercent(Value);
            Rect original = new Rect(_padding, _padding, _width - _padding, _height - _padding);
            int editedWidth = (int)System.Math.Round(original.Width() * percent);
            if (editedWidth > original.Width())
            {
                editedWidth = original.Width();
            }
            else if (editedWidth < 0)
            {
                editedWidth = 0;
            }
            original.Right = original.Left + editedWidth;
            return original;
        }

        protected void MakeSegmentedOverlay()
        {
            // Integer division drops the remainder: a 200 px graph area has 5 gaps of 2 px, so
            // each segment is (200 - 10) / 6 = 31 px.
            int totalGapWidth = _meteredSegmentGap * (_meteredSegmentCount - 1);
            int width = (_graphArea.Width() - totalGapWidth) / _meteredSegmentCount;
            _overlayBitmap?.Dispose();
            _overlayBitmap = MakeBitmap();
            using (Canvas segmentedCanvas = new Canvas(_overlayBitmap))
            {
                // The first segment is drawn before the loop; each pass steps one gap right and
                // draws the next, so the loop ends with count at six and six segments drawn.
                int count = 1;
                Rect rect = new Rect(_graphArea.Left, _graphArea.Top, _graphArea.Left + width, _graphArea.Bottom);
                segmentedCanvas.DrawRect(rect, _foregroundPaint);
                do
                {
                    rect.Left = rect.Right + _meteredSegmentGap;
                    rect.Right = count < _meteredSegmentCount ? rect.Left + width : _graphArea.Right;
                    count++;
                    segmentedCanvas.DrawRect(rect, _foregroundPaint);
                } while (count < _meteredSegmentCount);
            }
        }

        protected void MakeVerticalSegmentOverlay()
        {
            // The do-while draws at least one bar even for an empty area; bars start every 8 px
            // and stop once a left edge reaches the right edge, so a 20 px area gets bars at 0, 8
            // and 16, the last ending at 20.
            Rect rect = new Rect(_graphArea.Left, _graphArea.Top, _graphArea.Left + _verticalSegmentWidth, _graphArea.Bottom);
            int totalGapWidth = _verticalSegmentWidth + _verticalSegmentGap;

            _overlayBitmap?.Dispose();
            _overlayBitmap = MakeBitmap();
            using (Canvas segmentedCanvas = new Canvas(_overlayBitmap))
            {
                do
                {
                    segmentedCanvas.DrawRect(rect, _foregroundPaint);
                    rect.Left += totalGapWidth;
                    rect.Right += totalGapWidth;
                } while (rect.Left < _graphArea.Right);
            }
        }

        protected void DrawShape(Canvas canvas)
        {
            // The value mask is rebuilt on every draw because Value can change between frames;
            // every bitmap made here is disposed before returning.
            Rect scaledMask = MakeScaledMask();
            Bitmap mask = MakeBitmap();
            using (Canvas c = new Canvas(mask))
            {
                c.DrawRect(scaledMask, _foregroundPaint);
            }
            // The foreground goes through Mask with the value rectangle, then Union with the
            // background, then Mask with the shape mask, and only then Mask with the overlay, so
            // the overlay applies to the combined image.
            Bitmap fore = Mask(_foregroundBitmap, mask);
            Bitmap hard = Union(fore, _backgroundBitmap);
            Bitmap shaped = Mask(hard, _shapeMaskBitmap);
            if (_style == GaugeOverlayStyle.None)
            {
                canvas.DrawBitmap(shaped, 0, 0, _foregroundPaint);
            }
            else
            {
                Bitmap b = Mask(shaped, _overlayBitmap);
                canvas.DrawBitmap(b, 0, 0, _foregroundPaint);
                b.Dispose();
            }

            if (_drawOutline)
            {
                canvas.DrawPath(_path, _strokePaint);
            }
            mask.Dispose();
            fore.Dispose();
            hard.Dispose();
            shaped.Dispose();
        }
    }
}
