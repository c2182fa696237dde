using System.Collections.Generic;
using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// What a drive mode keeps for the servo of a channel group (steering, throttle/brake): its
    /// curve (standard, expo or custom), its speed and its trim, each with the control that sets
    /// it on the fly.
    /// </summary>
    public abstract class ServoCurveSettings : PropertyChangedRepeater
    {
        public const int DefaultTrimSteps = 5;

        private ECurveType _curveType = ECurveType.Standard;
        private int _servo0Expo;
        private int _servo1Expo;
        private Trimmer _expoOtfButton = Trimmer.None;
        private CurveShape _customCurveShape = CurveShape.Convex;
        private List<Point> _customCurvePoints = new List<Point> { new Point(-100, -100), new Point(0, 0), new Point(100, 100) };
        private int _servoSpeed;
        private Trimmer _speedOtfButton = Trimmer.None;
        private TrimTypes _trimMode = TrimTypes.Independent;
        private int _trimSteps = DefaultTrimSteps;
        private Trimmer _trimOtfButton = Trimmer.None;

        public ECurveType CurveType
        {
            get => _curveType;
            set => SetProperty(ref _curveType, value);
        }

        /// <summary>
        /// Expo in percent of the positive side (right, throttle) and of the negative side (left,
        /// brake).
        /// </summary>
        public int Servo0Expo
        {
            get => _servo0Expo;
            set => SetProperty(ref _servo0Expo, value);
        }

        public int Servo1Expo
        {
            get => _servo1Expo;
            set => SetProperty(ref _servo1Expo, value);
        }

        public Trimmer ExpoOtfButton
        {
            get => _expoOtfButton;
            set => SetProperty(ref _expoOtfButton, value);
        }

        public CurveShape CustomCurveShape
        {
            get => _customCurveShape;
            set => SetProperty(ref _customCurveShape, value);
        }

        /// <summary>
        /// Points of the custom curve, input (X) to output (Y), each from -100 to 100; the curve
        /// graph edits this list itself.
        /// </summary>
        public List<Point> CustomCurvePoints
        {
            get => _customCurvePoints;
            set => SetProperty(ref _customCurvePoints, value);
        }

        /// <summary>
        /// How slowly the servo follows its input; 0 is as fast as it can.
        /// </summary>
        public int ServoSpeed
        {
            get => _servoSpeed;
            set => SetProperty(ref _servoSpeed, value);
        }

        public Trimmer SpeedOtfButton
        {
            get => _speedOtfButton;
            set => SetProperty(ref _speedOtfButton, value);
        }

        public TrimTypes TrimMode
        {
            get => _trimMode;
            set => SetProperty(ref _trimMode, value);
        }

        /// <summary>
        /// How far one click of the trim moves it.
        /// </summary>
        public int TrimSteps
        {
            get => _trimSteps;
            set => SetProperty(ref _trimSteps, value);
        }

        public Trimmer TrimOtfButton
        {
            get => _trimOtfButton;
            set => SetProperty(ref _trimOtfButton, value);
        }
    }
}
