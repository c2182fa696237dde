/*
 * Saturation slider over Hsl[1], 0 to 1, with 11 stops at the current hue and lightness; the
 * indicator starts mid-arc.
 */
namespace PritaRen.UI.Views.ColorPicker
{
    public class SaturationComponent : ArcComponent
    {
        public SaturationComponent(Metrics metrics, Paints paints, float arcLength, float arcStartAngle) : base(metrics, paints)
        {
            SetArcRange(arcStartAngle, arcLength);
            InitializeColors(1, 11, 1.0F);

            Angle = _arcStartAngle + (_arcLength / 2.0F);
        }
    }
}
