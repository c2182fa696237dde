using System;

namespace PritaRen.Core
{
    public static class FilterExtensions
    {
        /// <summary>
        /// Moving median: the window drops its oldest sample and takes value as its newest, and the
        /// median of the window is returned (the window starts as zeros).
        /// </summary>
        public static short MedianFilter(this short[] window, short value)
        {
            Array.Copy(window, 1, window, 0, window.Length - 1);
            window[window.Length - 1] = value;
            var sorted = (short[])window.Clone();
            Array.Sort(sorted);
            return sorted[sorted.Length / 2];
        }
    }
}
