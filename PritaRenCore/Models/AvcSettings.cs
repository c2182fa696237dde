namespace PritaRen.Core.Models
{
    /// <summary>
    /// The stability control (AVC) in a drive mode: whether it is on, the steering and throttle
    /// gains and the steering priority (percent), and the controls that set each on the fly.
    /// </summary>
    public class AvcSettings
    {
        public bool Enabled { get; set; }

        public int SteeringGain { get; set; } = 50;

        public int ThrottleGain { get; set; } = 50;

        public int Priority { get; set; } = 50;

        public Trimmer SteeringOtfButton { get; set; } = Trimmer.None;

        public Trimmer ThrottleOtfButton { get; set; } = Trimmer.None;

        public Trimmer PriorityOtfButton { get; set; } = Trimmer.None;
    }
}
