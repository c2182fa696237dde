namespace PritaRen.Core.Services
{
    /// <summary>
    /// A value and its running average.
    /// </summary>
    public class AveragedValue
    {
        public double Value { get; set; }

        public double AverageValue { get; set; }
    }

    /// <summary>
    /// One line of the telemetry priority monitor: a sensor, its device address, its share of the
    /// telemetry frames in percent, and the time between its frames.
    /// </summary>
    public class PriorityMonitorData
    {
        public string Sensor { get; set; }

        public byte Device { get; set; }

        public int Percent { get; set; }

        public AveragedValue TimeDelta { get; set; } = new AveragedValue();
    }
}
