// Stand-in for the Android host (Mono.Android): Android.Util.
namespace Android.Util
{
    /// <summary>The attributes a layout element gives the view made from it.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string attribute);
    }

    /// <summary>The screen: 1 pixel a dp.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => 1f;

        public int WidthPixels => 1280;

        public int HeightPixels => 720;

        /// <summary>The baseline density (160 dots an inch), which Density 1 stands for.</summary>
        public int DensityDpi => 160;

        public float ScaledDensity => Density;

        public float Xdpi => DensityDpi;

        public float Ydpi => DensityDpi;
    }

    /// <summary>Patterns text is checked against.</summary>
    public static class Patterns
    {
        /// <summary>An e-mail address: a local part, "@", and a domain with a dot in it.</summary>
        public static Java.Util.Regex.Pattern EmailAddress { get; } = Java.Util.Regex.Pattern.Compile(@"[a-zA-Z0-9+._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
    }

    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }

        /// <summary>The resource an attribute named, when it named one.</summary>
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }
}
