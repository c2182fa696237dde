// Stand-in for the Android host (Mono.Android): Android.Graphics and Android.Graphics.Drawables.
using System;
using System.Globalization;
using System.IO;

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

        public int ToArgb() => _argb;

        public static explicit operator int(Color color) => color._argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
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
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }

    public class Paint : Java.Lang.Object
    {
        private Style _style = Style.Fill;

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; }

        public bool AntiAlias { get; set; }

        public bool Dither { get; set; }

        public Align TextAlign { get; set; } = Align.Left;

        public void SetStyle(Style style)
        {
            _style = style;
        }

        public sealed class Style : Java.Lang.Object
        {
            private Style()
            {
            }

            public static Style Fill { get; } = new Style();

            public static Style Stroke { get; } = new Style();
        }

        public sealed class Align : Java.Lang.Object
        {
            private Align()
            {
            }

            public static Align Left { get; } = new Align();
        }
    }

    /// <summary>Draws nothing: there is no screen to draw on.</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }
    }

    public class Typeface : Java.Lang.Object
    {
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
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
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(0, -1, -1)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    /// <summary>A shape a ShapeDrawable draws.</summary>
    public abstract class Shape : Java.Lang.Object
    {
    }
}
