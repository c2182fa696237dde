using System;

namespace PritaRen.Core.Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// Maps value from the range [fromMin, fromMax] onto [toMin, toMax], linearly. The range
        /// mapped onto comes first, as the callers write it.
        /// </summary>
        public static double Interpolate(double toMin, double toMax, double fromMin, double fromMax, double value)
        {
            if (fromMax == fromMin)
                return toMin;
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }

        /// <summary>
        /// As the double form, rounded to the nearest whole number.
        /// </summary>
        public static int Interpolate(int toMin, int toMax, int fromMin, int fromMax, int value)
        {
            return (int)Math.Round(Interpolate(toMin, toMax, fromMin, fromMax, (double)value));
        }

        /// <summary>
        /// Lengths between millimetres, centimetres and inches.
        /// </summary>
        public static float mm2in(float mm)
        {
            return mm / 25.4f;
        }

        public static float in2mm(float inches)
        {
            return inches * 25.4f;
        }

        public static float mm2cm(float mm)
        {
            return mm / 10f;
        }

        public static float cm2mm(float cm)
        {
            return cm * 10f;
        }
    }
}
