namespace PritaRen.Core.Services
{
    /// <summary>
    /// Conversions between the metric units telemetry is read in and US units.
    /// </summary>
    public static class UnitConversion
    {
        private const double KmPerMile = 1.609344;
        private const double MetresPerFoot = 0.3048;

        public static double CelsiusToFahrenheit(double celsius)
        {
            return celsius * 9 / 5 + 32;
        }

        public static double FahrenheitToCelsius(double fahrenheit)
        {
            return (fahrenheit - 32) * 5 / 9;
        }

        public static double KmToMiles(double km)
        {
            return km / KmPerMile;
        }

        public static double MilesToKM(double miles)
        {
            return miles * KmPerMile;
        }

        public static double MeterToFeets(double metres)
        {
            return metres / MetresPerFoot;
        }

        public static double FeetsToMeter(double feet)
        {
            return feet * MetresPerFoot;
        }

        /// <summary>
        /// The motor's turns per minute from the electrical RPM an ESC reports: the field turns
        /// once per pole pair. The factor is twice the model's PoleCount value, as the screens
        /// pass it (TWO is 0), so the motor has factor + 2 poles.
        /// </summary>
        public static double CalcEscMechanicalRpm(double electricalRpm, double poleFactor)
        {
            return electricalRpm / (poleFactor / 2 + 1);
        }

        /// <summary>
        /// Speed in km/h of a motor turning at rpm with the roll-out in millimetres per turn.
        /// </summary>
        public static float guit_rpm2kph(float rpm, float rollOutMm)
        {
            return rpm * rollOutMm * 60 / 1000000f;
        }

        public static float guim_makeMPH(float kph)
        {
            return (float)KmToMiles(kph);
        }
    }
}
