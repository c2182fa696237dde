namespace PritaRen.Core.Services
{
    /// <summary>
    /// Conversions between the metric units telemetry is read in and US units.
    /// </summary>
    public static class UnitConversion
    {
        private const double KmPerMile = 1.609344;
        private const double MetresPerFoot = 0.3048;

        public static double CelciusToFahrenheit(double celcius)
        {
            return celcius * 9 / 5 + 32;
        }

        public static double FahrenheitToCelcius(double fahrenheit)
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
    }
}
