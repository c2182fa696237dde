using System;

namespace PritaRen.Core.Utils
{
    public static class TimeUtils
    {
        /// <summary>
        /// Whole minutes and seconds, e.g. "12:05"; a negative time starts with '-', e.g. "-0:07".
        /// </summary>
        public static string DisplayText(TimeSpan time)
        {
            var abs = time.Duration();
            var sign = time < TimeSpan.Zero && abs.TotalSeconds >= 1 ? "-" : "";
            return $"{sign}{(int)abs.TotalMinutes}:{abs.Seconds:00}";
        }
    }
}
