using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// A model's launch control: the controls that start a launch, boost it and pick the curve,
    /// the launch curves (points of time and power, both in percent, from 0 % to 100 % of the
    /// run) with the speed each runs at, and the alert given while a launch is ready.
    /// </summary>
    public class LaunchSettings
    {
        public const int CurveCount = 5;

        public Trimmer StartOtfButton { get; set; } = Trimmer.None;

        public Trimmer BoostOtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// Power added while the boost control is held, in percent.
        /// </summary>
        public int BoostPercent { get; set; }

        public Trimmer CurveSelectOtfButton { get; set; } = Trimmer.None;

        /// <summary>
        /// The curve used when no control picks it.
        /// </summary>
        public int SelectedCurve { get; set; }

        /// <summary>
        /// The start control also opens the G-force page.
        /// </summary>
        public bool JumpActive { get; set; }

        public bool AlertEnabled { get; set; }

        public AlertNotificationType AlertNotification { get; set; } = AlertNotificationType.Tone;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<ObservableCollection<Point>> Curves { get; set; } =
            Enumerable.Range(0, CurveCount).Select(_ => DefaultCurve()).ToList();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<int> Speeds { get; set; } =
            Enumerable.Repeat(SpeedUtils.DefaultLaunchSpeed, CurveCount).ToList();

        /// <summary>
        /// The points of a curve (0 is the first), which the curve editor changes in place.
        /// </summary>
        public ObservableCollection<Point> LaunchCurve(int curveIdx)
        {
            return Curves[Math.Clamp(curveIdx, 0, Curves.Count - 1)];
        }

        public int LaunchSpeed(int curveIdx)
        {
            return Speeds[Math.Clamp(curveIdx, 0, Speeds.Count - 1)];
        }

        public void SetLaunchSpeed(int curveIdx, int speed)
        {
            Speeds[Math.Clamp(curveIdx, 0, Speeds.Count - 1)] = speed;
        }

        /// <summary>
        /// No power at the start, full power at the end of the run.
        /// </summary>
        private static ObservableCollection<Point> DefaultCurve()
        {
            return new ObservableCollection<Point> { new Point(0, 0), new Point(100, 100) };
        }
    }
}
