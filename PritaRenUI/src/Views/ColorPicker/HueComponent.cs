/*
 * Hue slider over Hsl[0], ranging 0 to 360, with 360 stops that stay fully colored whatever the
 * current color; the indicator starts mid-arc.
 */
using AndroidX.Core.Graphics;

namespace PritaRen.UI.Views.ColorPicker
{
    public class HueComponent : ArcComponent
    {
        public HueComponent(Metrics metrics, Paints paints, float arcLength, float arcStartAngle) : base(metrics, paints)
        {
            SetArcRange(arcStartAngle, arcLength);
            InitializeColors(0, 360, 360.0F);

            Angle = _arcStartAngle + (_arcLength / 2.0F);
        }

        protected override int[] GetColorArray(float[] hsl)
        {
            hsl[1] = 1.0F;
            hsl[2] = 0.5F;

            for (int i = 0; i < _numOfColors; i++)
            {
                // Hue takes the index itself in degrees, 0 to 359, not a fraction.
                hsl[_hslIndex] = i;
                _colors[i] = ColorUtils.HSLToColor(hsl);
            }

            return _colors;
        }
    }
}
