namespace PritaRen.Core.Models
{
    /// <summary>
    /// The throttle/brake in a drive mode: the throttle and brake rates, the idle-up position,
    /// ABS and traction control, the front motor's share of a dual-motor model, and the controls
    /// that set them on the fly; with the curve, speed and trim of ServoCurveSettings.
    /// </summary>
    public class ThrottleBrakeSettings : ServoCurveSettings
    {
        private int _throttleRate = 100;
        private Trimmer _throttleRateOtfButton = Trimmer.None;
        private int _brakeRate = 100;
        private Trimmer _brakeRateOtfButton = Trimmer.None;
        private int _idleUpPosition;
        private Trimmer _idleUpOtfButton = Trimmer.None;
        private bool _absEnabled;
        private int _absPulsePerSecond;
        private int _absEngagementPoint;
        private int _absPulseWidth;
        private int _absDelayTenthsOfSecond;
        private bool _tcEnabled;
        private int _tcCutoffPoint;
        private int _tcRampRate;
        private Trimmer _tcOtfButton = Trimmer.None;
        private int _awdFrontPowerDistribution = 50;
        private Trimmer _awdOtfButton = Trimmer.None;

        public int ThrottleRate
        {
            get => _throttleRate;
            set => SetProperty(ref _throttleRate, value);
        }

        public Trimmer ThrottleRateOtfButton
        {
            get => _throttleRateOtfButton;
            set => SetProperty(ref _throttleRateOtfButton, value);
        }

        public int BrakeRate
        {
            get => _brakeRate;
            set => SetProperty(ref _brakeRate, value);
        }

        public Trimmer BrakeRateOtfButton
        {
            get => _brakeRateOtfButton;
            set => SetProperty(ref _brakeRateOtfButton, value);
        }

        /// <summary>
        /// Throttle position, in percent, held while idle-up is switched on by its control.
        /// </summary>
        public int IdleUpPosition
        {
            get => _idleUpPosition;
            set => SetProperty(ref _idleUpPosition, value);
        }

        public Trimmer IdleUpOtfButton
        {
            get => _idleUpOtfButton;
            set => SetProperty(ref _idleUpOtfButton, value);
        }

        /// <summary>
        /// ABS: the brake is pulsed, pulses a second of a width, from the engagement point (percent
        /// of brake) on, after the delay.
        /// </summary>
        public bool AbsEnabled
        {
            get => _absEnabled;
            set => SetProperty(ref _absEnabled, value);
        }

        public int AbsPulsePerSecond
        {
            get => _absPulsePerSecond;
            set => SetProperty(ref _absPulsePerSecond, value);
        }

        public int AbsEngagementPoint
        {
            get => _absEngagementPoint;
            set => SetProperty(ref _absEngagementPoint, value);
        }

        public int AbsPulseWidth
        {
            get => _absPulseWidth;
            set => SetProperty(ref _absPulseWidth, value);
        }

        public int AbsDelayTenthsOfSecond
        {
            get => _absDelayTenthsOfSecond;
            set => SetProperty(ref _absDelayTenthsOfSecond, value);
        }

        /// <summary>
        /// Traction control: the throttle is cut above the cutoff point and given back at the ramp
        /// rate.
        /// </summary>
        public bool TCEnabled
        {
            get => _tcEnabled;
            set => SetProperty(ref _tcEnabled, value);
        }

        public int TCCutoffPoint
        {
            get => _tcCutoffPoint;
            set => SetProperty(ref _tcCutoffPoint, value);
        }

        public int TCRampRate
        {
            get => _tcRampRate;
            set => SetProperty(ref _tcRampRate, value);
        }

        public Trimmer TCOtfButton
        {
            get => _tcOtfButton;
            set => SetProperty(ref _tcOtfButton, value);
        }

        /// <summary>
        /// Share of the power, in percent, that the front motor of a dual-motor model gets.
        /// </summary>
        public int AwdFrontPowerDistribution
        {
            get => _awdFrontPowerDistribution;
            set => SetProperty(ref _awdFrontPowerDistribution, value);
        }

        public Trimmer AwdOtfButton
        {
            get => _awdOtfButton;
            set => SetProperty(ref _awdOtfButton, value);
        }
    }
}
