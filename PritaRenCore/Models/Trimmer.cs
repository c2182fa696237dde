namespace PritaRen.Core.Models
{
    /// <summary>
    /// A control of the transmitter that a function can be assigned to. Each control has two
    /// values, its own (even) and its reversed direction (odd, the next one): a trim's up and down,
    /// or a button, switch or dial position used the other way round. The values run without gaps,
    /// in the order the control selection dialog and the TrimmerNames array list them, and the
    /// special selections follow the controls.
    /// </summary>
    public enum Trimmer
    {
        None = 0,
        Disabled,
        Ch1_Trim_Up,
        Ch1_Trim_Down,
        Ch2_Trim_Up,
        Ch2_Trim_Down,
        Ch3_Trim_Up,
        Ch3_Trim_Down,
        Ch4_Trim_Up,
        Ch4_Trim_Down,
        Knob,
        Knob_Rev,
        RudderTrim_Up,
        RudderTrim_Down,
        PortTrim_Up,
        PortTrim_Down,
        TkOffRevCenter_Up,
        TkOffRevCenter_Down,
        AuxTrim1_Up,
        AuxTrim1_Down,
        AuxTrim2_Up,
        AuxTrim2_Down,
        AuxTrim3_Up,
        AuxTrim3_Down,
        CenterReport,
        CenterReport_Rev,
        AuxTrim,
        AuxTrim_Rev,
        ForwardProgramming,
        ForwardProgramming_Rev,
        OTF_OTF03_BUTTON,
        OTF_OTF03_BUTTON_Rev,
        OTF_OTF04_BUTTON,
        OTF_OTF04_BUTTON_Rev,
        Switch,
        Switch_Rev,
        /// <summary>
        /// The drive mode control, as a whole.
        /// </summary>
        DMode,
        DMode_Rev,
        VirtualSwitch_0,
        VirtualSwitch_0_Rev,
        VirtualSwitch_1,
        VirtualSwitch_1_Rev,
        VirtualSwitch_2,
        VirtualSwitch_2_Rev,
        VirtualSwitch_3,
        VirtualSwitch_3_Rev,
        VirtualSwitch_4,
        VirtualSwitch_4_Rev,
        VirtualSwitch_5,
        VirtualSwitch_5_Rev,
        DialPos0,
        DialPos0_Rev,
        DialPos1,
        DialPos1_Rev,
        DialPos2,
        DialPos2_Rev,
        DialPos3,
        DialPos3_Rev,
        DialPos4,
        DialPos4_Rev,
        /// <summary>
        /// Trim positions of a boat's engine, hull, interceptor, lift and rudder, read by the
        /// voice macros.
        /// </summary>
        Engine,
        Hull,
        Interceptor,
        Lift,
        Rudder,
        /// <summary>
        /// The curve tuning input of a forward-programmed receiver.
        /// </summary>
        CURVETUNE,
        /// <summary>
        /// A rate control that is bypassed: the full rate always applies.
        /// </summary>
        BYPASS_MODE,
        /// <summary>
        /// The launch sequencer's state: 0 ready, 1 running, 2 finished.
        /// </summary>
        LAUNCH_STATE,
    }
}
