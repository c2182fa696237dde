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
            return (trimmer >= Trimmer.Ch1_Trim_Up && trimmer <= Trimmer.Ch4_Trim_Down)
                || (trimmer >= Trimmer.RudderTrim_Up && trimmer <= Trimmer.PortTrim_Down);
        }

        /// <summary>
        /// The odd value of a control's pair is its reversed direction (a trim's down).
        /// </summary>
        public static bool IsReversed(this Trimmer trimmer)
        {
            return trimmer <= Trimmer.DialPos4_Rev && (int)trimmer % 2 == 1;
        }

        public static bool IsButton(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.TkOffRevCenter_Up && trimmer <= Trimmer.OTF_OTF04_BUTTON_Rev;
        }

        public static bool IsVirtualSwitch(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.VirtualSwitch_0 && trimmer <= Trimmer.VirtualSwitch_5_Rev;
        }

        public static bool IsDriveMode(this Trimmer trimmer)
        {
            return trimmer == Trimmer.DMode;
        }

        /// <summary>
        /// The boat's trim positions (engine, hull, interceptor, lift, rudder), which the CP steps
        /// through as a sequence; they are read, not assigned to functions.
        /// </summary>
        public static bool IsSequencer(this Trimmer trimmer)
        {
            return trimmer >= Trimmer.Engine && trimmer <= Trimmer.Rudder;
        }

        /// <summary>
        /// This transmitter has no scroll wheel: no control is one.
        /// </summary>
        public static bool IsScrollWheel(this Trimmer trimmer)
        {
            return false;
        }
    }
}
