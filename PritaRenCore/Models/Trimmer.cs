namespace PritaRen.Core.Models
{
    /// <summary>
    /// A control of the transmitter that a function can be assigned to: trims (up and down),
    /// buttons, dial positions, virtual switches and the special selections.
    /// </summary>
    public enum Trimmer
    {
        None = 0,
        NONE = None,
        Ch1_Trim_Up,
        Ch1_Trim_Down,
        Ch2_Trim_Up,
        Ch2_Trim_Down,
        Ch3_Trim_Up,
        Ch3_Trim_Down,
        Ch4_Trim_Up,
        Ch4_Trim_Down,
        RudderTrim_Up,
        RudderTrim_Down,
        PortTrim_Up,
        PortTrim_Down,
        TkOffRevCenter_Up,
        AuxTrim1_Up,
        AuxTrim2_Up,
        AuxTrim3_Up,
        CenterReport,
        AuxTrim,
        ForwardProgramming,
        VirtualSwitch_0,
        VirtualSwitch_1,
        VirtualSwitch_2,
        VirtualSwitch_3,
        VirtualSwitch_4,
        VirtualSwitch_5,
        DialPos0,
        DialPos1,
        DialPos2,
        DialPos3,
        DialPos4,
        /// <summary>
        /// The drive mode control, as a whole.
        /// </summary>
        DriveMode,
        /// <summary>
        /// Trim positions of a boat's engine, hull, interceptor, lift and rudder, read by the
        /// voice macros.
        /// </summary>
        Engine,
        Hull,
        Interceptor,
        Lift,
        Rudder,
    }
}
