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

        /// <summary>
        /// Frames of this sensor counted since the monitor was reset.
        /// </summary>
        public int Count { get; set; }

        public PriorityMonitorData Copy()
        {
            return new PriorityMonitorData
            {
                Sensor = Sensor,
                Device = Device,
                Percent = Percent,
                TimeDelta = new AveragedValue { Value = TimeDelta.Value, AverageValue = TimeDelta.AverageValue },
                Count = Count,
            };
        }
    }
}
