namespace PritaRen.Core.Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// Maps value from the range [fromMin, fromMax] onto [toMin, toMax], linearly.
        /// </summary>
        public static double Interpolate(double fromMin, double fromMax, double toMin, double toMax, double value)
        {
            if (fromMax == fromMin)
                return toMin;
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }

        public static double mm2in(double mm) => mm / 25.4;
        public static double in2mm(double inches) => inches * 25.4;
        public static double mm2cm(double mm) => mm / 10.0;
        public static double cm2mm(double cm) => cm * 10.0;
    }
}
