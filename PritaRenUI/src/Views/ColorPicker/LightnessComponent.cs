/*
 * Lightness slider over Hsl[2], 0 to 1, with 11 stops at the current hue and saturation; the
 * indicator starts mid-arc.
 */
namespace PritaRen.UI.Views.ColorPicker
{
    public class LightnessComponent : ArcComponent
    {
        public LightnessComponent(Metrics metrics, Paints paints, float arcLength, float arcStartAngle) : base(metrics, paints)
        {
            SetArcRange(arcStartAngle, arcLength);
            InitializeColors(2, 11, 1.0F);

            Angle = _arcStartAngle + (_arcLength / 2.0F);
        }
    }
}
