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

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }
}
