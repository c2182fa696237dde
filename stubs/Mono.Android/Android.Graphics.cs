// Stand-in for the Android host (Mono.Android): Android.Graphics and Android.Graphics.Drawables.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Android.Graphics
{
    /// <summary>A colour as 32-bit ARGB.</summary>
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color Transparent => new Color(0);

        public static Color Gray => new Color(unchecked((int)0xFF888888));

        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public static bool operator ==(Color a, Color b) => a._argb == b._argb;

        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public override bool Equals(object obj) => obj is Color other && other._argb == _argb;

        public override int GetHashCode() => _argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are read here; Android also accepts colour names such as "red".
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                throw new ArgumentException($"Unknown color: {colorString}");
            return new Color(unchecked((int)(colorString.Length == 7 ? 0xFF000000 | value : value)));
        }

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;

        public static int GetBlueComponent(int color) => color & 0xFF;
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        /// <summary>
        /// Division rounds toward zero here, so a negative odd sum differs from Android's shift:
        /// Left -3 and Right 0 give -1 here and -2 on Android.
        /// </summary>
        public int CenterX() => (Left + Right) / 2;

        public int CenterY() => (Top + Bottom) / 2;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Left and top inclusive, right and bottom exclusive; an empty rect holds nothing.</summary>
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Offset(int dx, int dy)
        {
            Set(Left + dx, Top + dy, Right + dx, Bottom + dy);
        }

        public void Inset(int dx, int dy)
        {
            Set(Left + dx, Top + dy, Right - dx, Bottom - dy);
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Set(left, top, right, bottom);
        }

        public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public float CenterX() => (Left + Right) / 2;

        public float CenterY() => (Top + Bottom) / 2;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Offset(float dx, float dy)
        {
            Set(Left + dx, Top + dy, Right + dx, Bottom + dy);
        }

        public void Inset(float dx, float dy)
        {
            Set(Left + dx, Top + dy, Right - dx, Bottom - dy);
        }
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public void Set(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A 2D affine transform: x' = a*x + b*y + c, y' = d*x + e*y + f.</summary>
    public class Matrix : Java.Lang.Object
    {
        private float[] _m = { 1, 0, 0, 0, 1, 0 };

        public void Reset()
        {
            _m = new float[] { 1, 0, 0, 0, 1, 0 };
        }

        /// <summary>A rotation by degrees about (px, py).</summary>
        public void SetRotate(float degrees, float px, float py)
        {
            double rad = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            _m = new[] { cos, -sin, px - cos * px + sin * py, sin, cos, py - sin * px - cos * py };
        }

        /// <summary>Then a rotation by degrees about (px, py).</summary>
        public bool PostRotate(float degrees, float px, float py)
        {
            var before = _m;
            SetRotate(degrees, px, py);
            var r = _m;
            _m = new[]
            {
                r[0] * before[0] + r[1] * before[3], r[0] * before[1] + r[1] * before[4], r[0] * before[2] + r[1] * before[5] + r[2],
                r[3] * before[0] + r[4] * before[3], r[3] * before[1] + r[4] * before[4], r[3] * before[2] + r[4] * before[5] + r[5],
            };
            return true;
        }

        public void SetTranslate(float dx, float dy)
        {
            _m = new float[] { 1, 0, dx, 0, 1, dy };
        }

        /// <summary>Maps the (x, y) pairs in place.</summary>
        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _m[0] * x + _m[1] * y + _m[2];
                pts[i + 1] = _m[3] * x + _m[4] * y + _m[5];
            }
        }
    }

    /// <summary>
    /// A path as the points its segments pass through (curves by their end and control points,
    /// arcs by their ends); its bounds are computed from them.
    /// </summary>
    public class Path : Java.Lang.Object
    {
        private readonly System.Collections.Generic.List<PointF> _points = new System.Collections.Generic.List<PointF>();

        public enum Direction
        {
            Cw,
            Ccw,
        }

        public bool IsEmpty => _points.Count == 0;

        public void Reset() => _points.Clear();

        public void MoveTo(float x, float y) => _points.Add(new PointF(x, y));

        public void LineTo(float x, float y) => _points.Add(new PointF(x, y));

        public void QuadTo(float x1, float y1, float x2, float y2)
        {
            _points.Add(new PointF(x1, y1));
            _points.Add(new PointF(x2, y2));
        }

        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            _points.Add(new PointF(x1, y1));
            _points.Add(new PointF(x2, y2));
            _points.Add(new PointF(x3, y3));
        }

        /// <summary>Adds the arc of the oval from startAngle through sweepAngle degrees (0 is 3 o'clock, clockwise).</summary>
        public void ArcTo(RectF oval, float startAngle, float sweepAngle)
        {
            // Only the ends are kept, so an arc that passes an extreme gives smaller bounds than
            // Android's. For example, 0 through 180 degrees on oval (0, 0, 100, 100) reaches y 50
            // here and y 100 on Android.
            foreach (var angle in new[] { startAngle, startAngle + sweepAngle })
            {
                double rad = angle * Math.PI / 180;
                _points.Add(new PointF(oval.CenterX() + (float)Math.Cos(rad) * oval.Width() / 2, oval.CenterY() + (float)Math.Sin(rad) * oval.Height() / 2));
            }
        }

        public void ArcTo(RectF oval, float startAngle, float sweepAngle, bool forceMoveTo) => ArcTo(oval, startAngle, sweepAngle);

        public void AddRect(float left, float top, float right, float bottom, Direction dir)
        {
            MoveTo(left, top);
            // Only two opposite corners are kept, which is enough for ComputeBounds; Android adds
            // a closed four-sided contour.
            LineTo(right, bottom);
        }

        public void AddRoundRect(float left, float top, float right, float bottom, float rx, float ry, Direction dir) => AddRect(left, top, right, bottom, dir);

        public void AddCircle(float x, float y, float radius, Direction dir) => AddRect(x - radius, y - radius, x + radius, y + radius, dir);

        public void Close()
        {
        }

        public void ComputeBounds(RectF bounds, bool exact)
        {
            if (_points.Count == 0)
            {
                bounds.Set(0, 0, 0, 0);
                return;
            }
            bounds.Set(_points.Min(p => p.X), _points.Min(p => p.Y), _points.Max(p => p.X), _points.Max(p => p.Y));
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp,
            Repeat,
            Mirror,
        }

        public Matrix LocalMatrix { get; private set; }

        public void SetLocalMatrix(Matrix matrix)
        {
            // The matrix is kept by reference here, so later changes to it still show; Android
            // copies it.
            LocalMatrix = matrix;
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile)
        {
            Colors = colors;
        }

        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile)
        {
            Colors = new[] { color0, color1 };
        }

        public int[] Colors { get; }
    }

    public class SweepGradient : Shader
    {
        public SweepGradient(float cx, float cy, int[] colors, float[] positions)
        {
            Colors = colors;
        }

        public int[] Colors { get; }
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            Clear,
            Src,
            Dst,
            SrcOver,
            DstOver,
            SrcIn,
            DstIn,
        }
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
            Mode = mode;
        }

        public PorterDuff.Mode Mode { get; }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        Dither = 4,
    }

    /// <summary>Keeps what is set; text measures TextSize / 2 a character.</summary>
    public class Paint : Java.Lang.Object
    {
        private Style _style = Style.Fill;

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            AntiAlias = flags.HasFlag(PaintFlags.AntiAlias);
            Dither = flags.HasFlag(PaintFlags.Dither);
        }

        public Paint(Paint paint)
        {
            _style = paint._style;
            Color = paint.Color;
            StrokeWidth = paint.StrokeWidth;
            TextSize = paint.TextSize;
            AntiAlias = paint.AntiAlias;
            Dither = paint.Dither;
            TextAlign = paint.TextAlign;
            StrokeCap = paint.StrokeCap;
            Typeface = paint.Typeface;
            Shader = paint.Shader;
            Xfermode = paint.Xfermode;
        }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12;

        public bool AntiAlias { get; set; }

        public bool Dither { get; set; }

        public Align TextAlign { get; set; } = Align.Left;

        public Cap StrokeCap { get; set; } = Cap.Butt;

        public Typeface Typeface { get; private set; }

        public Shader Shader { get; private set; }

        public Xfermode Xfermode { get; private set; }

        public void SetStyle(Style style)
        {
            _style = style;
        }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }

        public Xfermode SetXfermode(Xfermode xfermode)
        {
            Xfermode = xfermode;
            return xfermode;
        }

        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize / 2;

        /// <summary>From the baseline: top at -TextSize, bottom at 0, right at the measured width.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Set(0, -(int)Math.Ceiling(TextSize), (int)Math.Ceiling(MeasureText(text.Substring(start, end - start))), 0);
        }

        public sealed class Style : Java.Lang.Object
        {
            private Style()
            {
            }

            public static Style Fill { get; } = new Style();

            public static Style Stroke { get; } = new Style();

            public static Style FillAndStroke { get; } = new Style();
        }

        public sealed class Align : Java.Lang.Object
        {
            private Align()
            {
            }

            public static Align Left { get; } = new Align();

            public static Align Center { get; } = new Align();

            public static Align Right { get; } = new Align();
        }

        public sealed class Cap : Java.Lang.Object
        {
            private Cap()
            {
            }

            public static Cap Butt { get; } = new Cap();

            public static Cap Round { get; } = new Cap();

            public static Cap Square { get; } = new Cap();
        }
    }

    /// <summary>Draws nothing: there is no screen to draw on. Its size is its bitmap's.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap) : this(bitmap.Width, bitmap.Height)
        {
        }

        /// <summary>A canvas of a view's size, as the window gives each view it draws.</summary>
        internal Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawRect(Rect rect, Paint paint)
        {
        }

        public void DrawRect(RectF rect, Paint paint)
        {
        }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawOval(RectF oval, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
        }

        public void DrawColor(Color color)
        {
        }

        /// <summary>
        /// This always returns 1, and Restore does nothing. On Android the count grows with each
        /// unbalanced Save, and a Restore with nothing saved throws IllegalStateException.
        /// </summary>
        public int Save() => 1;

        public void Restore()
        {
        }

        public void Rotate(float degrees)
        {
        }

        public void Rotate(float degrees, float px, float py)
        {
        }

        public void Scale(float sx, float sy)
        {
        }

        public void Translate(float dx, float dy)
        {
        }

        /// <summary>The whole canvas.</summary>
        public bool GetClipBounds(Rect bounds)
        {
            bounds.Set(0, 0, Width, Height);
            return Width > 0 && Height > 0;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(TypefaceStyle style)
        {
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);

        public TypefaceStyle Style { get; }

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);

        /// <summary>A font of the app's assets; its file must be there (no glyphs are read).</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path)
        {
            assets.Open(path).Dispose();
            return new Typeface(TypefaceStyle.Normal);
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
    }

    /// <summary>
    /// An image as its file's bytes. There is no image codec here, so compressing writes those
    /// bytes unchanged.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] _data;

        internal Bitmap(byte[] data)
        {
            _data = data;
            // A PNG names its size in its header; other formats are not read.
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
                Height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>A blank image of that size (no pixels are kept: nothing is drawn here).</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new byte[0]) { Width = width, Height = height };
        }

        /// <summary>Fills the image with one colour (no pixels are kept here).</summary>
        public void EraseColor(int color)
        {
        }

        public sealed class Config : Java.Lang.Object
        {
            private Config()
            {
            }

            public static Config Argb8888 { get; } = new Config();
        }

        /// <summary>The same image at another size (the bytes are kept: nothing is drawn here).</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src._data) { Width = dstWidth, Height = dstHeight };
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(_data, 0, _data.Length);
            return true;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat()
            {
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        private readonly int _width;
        private readonly int _height;

        internal Drawable(int resourceId, int width, int height)
        {
            ResourceId = resourceId;
            _width = width;
            _height = height;
        }

        /// <summary>The drawable resource it was read from (0 for none).</summary>
        internal int ResourceId { get; }

        /// <summary>The image's own size in pixels; -1 for a drawable without one.</summary>
        public int IntrinsicWidth => _width;

        public int IntrinsicHeight => _height;

        public Rect Bounds { get; set; } = new Rect();

        internal int? Tint { get; private set; }

        public virtual void Draw(Canvas canvas)
        {
        }

        public void SetTint(int tintColor)
        {
            Tint = tintColor;
        }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new Rect(left, top, right, bottom);
        }

        /// <summary>0..10000; what a level means is the drawable's own.</summary>
        public int Level { get; private set; }

        public bool SetLevel(int level)
        {
            bool changed = Level != level;
            Level = level;
            return changed;
        }
    }

    /// <summary>A drawable read from a &lt;vector&gt; resource.</summary>
    public class VectorDrawable : Drawable
    {
        internal VectorDrawable(int resourceId) : base(resourceId, -1, -1)
        {
        }
    }

    /// <summary>A drawable read from a &lt;clip&gt; resource: its level says how much of it shows.</summary>
    public class ClipDrawable : Drawable
    {
        internal ClipDrawable(int resourceId) : base(resourceId, -1, -1)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(0, -1, -1)
        {
            Color = color;
        }

        public Color Color { get; private set; }

        public void SetAlpha(int alpha)
        {
            // The alpha replaces the colour's own here. Android scales the base colour's alpha by
            // it, so a half-transparent colour given SetAlpha(255) stays half-transparent on
            // Android.
            Color = Color.Argb(alpha, Color.R, Color.G, Color.B);
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    /// <summary>A shape a ShapeDrawable draws.</summary>
    public abstract class Shape : Java.Lang.Object
    {
    }
}
