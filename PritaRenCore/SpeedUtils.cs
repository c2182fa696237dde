using System;
using System.Collections.Generic;
using System.Globalization;

namespace PritaRen.Core
{
    /// <summary>
    /// The launch curve speeds the CP takes, with the time each one runs a curve in.
    /// </summary>
    public static class SpeedUtils
    {
        /// <summary>
        /// The CP's trip position at the end of a launch curve (100 % on its 16-times analog
        /// scale); each millisecond of a launch it moves on by the curve's speed.
        /// </summary>
        public const int LaunchTripEnd = 2047 * 16;

        /// <summary>
        /// The times, in milliseconds, a launch curve can run in.
        /// </summary>
        private static readonly int[] LaunchTimesMs = { 250, 500, 750, 1000, 1500, 2000, 2500, 3000, 4000, 5000 };

        /// <summary>
        /// The speed that runs a launch curve in about one second, the speed of a new curve.
        /// </summary>
        public static int DefaultLaunchSpeed => LaunchSpeedFromTime(1000);

        /// <summary>
        /// The CP speed that runs a curve in that many milliseconds.
        /// </summary>
        public static int LaunchSpeedFromTime(int milliseconds)
        {
            return (int)Math.Round(LaunchTripEnd / (double)milliseconds);
        }

        /// <summary>
        /// Each launch speed and the time it runs a curve in ("0.5 s"), fastest first, so the
        /// speeds fall as the times grow.
        /// </summary>
        public static Dictionary<int, string> LaunchSpeedDictionary()
        {
            var speeds = new Dictionary<int, string>();
            foreach (var ms in LaunchTimesMs)
            {
                speeds[LaunchSpeedFromTime(ms)] = string.Format(CultureInfo.CurrentCulture, "{0:0.##} s", ms / 1000.0);
            }
            return speeds;
        }
    }
}
