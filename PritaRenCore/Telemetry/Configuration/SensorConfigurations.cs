namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// Default range of the flight (drive) pack voltage sensor, in volts: a two-cell pack from
    /// empty to charged.
    /// </summary>
    public static class PackVoltageSensorConfiguration
    {
        public const float MinVal = 6.0f;
        public const float MaxVal = 8.4f;
    }

    /// <summary>
    /// Default ranges of the RPM sensor, as revolutions a minute and as a speed in miles an hour.
    /// </summary>
    public static class RpmSensorConfiguration
    {
        public const float DefaultMinRPMValue = 0f;
        public const float DefaultMaxRPMValue = 100000f;
        public const float DefaultMinMPHValue = 0f;
        public const float DefaultMaxMPHValue = 100f;
    }

    /// <summary>
    /// Default range of the receiver voltage sensor, in volts.
    /// </summary>
    public static class RxVoltageSensorConfiguration
    {
        public const float RXVoltMinVal = 3.5f;
        public const float RXVoltMaxVal = 8.4f;
    }

    /// <summary>
    /// Default range of the temperature sensor, in degrees Fahrenheit.
    /// </summary>
    public static class TemperatureSensorConfiguration
    {
        public const float MinVal = 0f;
        public const double MaxVal = 300;
    }
}
