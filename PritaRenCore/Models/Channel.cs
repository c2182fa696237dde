using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One receiver channel of a model (servo 0 throttle, 1 steering, then the aux channels): its
    /// travel each way, subtrim and direction.
    /// </summary>
    public class Channel : PropertyChangedRepeater
    {
        private int _highPercent = 100;
        private int _lowPercent = 100;
        private int _subtrimValue;
        private bool _reverseChannel;

        public int ServoNumber { get; set; }

        /// <summary>
        /// The aux channel (1 is the first) this channel is, 0 for throttle and steering.
        /// </summary>
        public int AuxChannelNumber { get; set; }

        public int HighPercent
        {
            get => _highPercent;
            set => SetProperty(ref _highPercent, value);
        }

        public int LowPercent
        {
            get => _lowPercent;
            set => SetProperty(ref _lowPercent, value);
        }

        public int SubtrimValue
        {
            get => _subtrimValue;
            set => SetProperty(ref _subtrimValue, value);
        }

        public bool ReverseChannel
        {
            get => _reverseChannel;
            set => SetProperty(ref _reverseChannel, value);
        }
    }
}
