using PritaRen.Core.Models;

namespace PritaRen.Core.Extensions
{
    /// <summary>
    /// What kind of control a Trimmer is.
    /// </summary>
    public static class TrimmerHelper
    {
        public static bool IsTrimmer(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.Ch1_Trim_Up && trimmer <= Trimmer.PortTrim_Down;
        }

        /// <summary>
        /// Down trims count as reversed.
        /// </summary>
        public static bool IsReversed(this Trimmer trimmer)
        {
            return trimmer.IsTrimmer() && (trimmer - Trimmer.Ch1_Trim_Up) % 2 == 1;
        }

        public static bool IsButton(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.TkOffRevCenter_Up && trimmer <= Trimmer.ForwardProgramming;
        }

        public static bool IsVirtualSwitch(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.VirtualSwitch_0 && trimmer <= Trimmer.VirtualSwitch_5;
        }

        public static bool IsDriveMode(this Trimmer trimmer)
        {
            return trimmer == Trimmer.DriveMode;
        }
    }
}
