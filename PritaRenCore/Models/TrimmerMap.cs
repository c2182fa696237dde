namespace PritaRen.Core.Models
{
    /// <summary>
    /// The control of the transmitter that a CP switch or trim id stands for. Trims map to their
    /// up direction.
    /// </summary>
    public static class TrimmerMap
    {
        /// <summary>
        /// Ids not listed give Trimmer.None, which callers must handle. TrimmerManager takes values
        /// sharing the same value divided by 2 as one control. So returning only the Up direction
        /// of a trim still identifies the whole trim there.
        /// </summary>
        public static Trimmer TrimmerFromDevID(ECPSIDS id)
        {
            switch (id)
            {
                case ECPSIDS.kCPSID_ThrottleTrim:
                    return Trimmer.Ch1_Trim_Up;
                case ECPSIDS.kCPSID_SteeringTrim:
                    return Trimmer.Ch2_Trim_Up;
                case ECPSIDS.kCPSID_AuxTrim:
                    return Trimmer.Ch3_Trim_Up;
                case ECPSIDS.kCPSID_ServoCh4Trim:
                    return Trimmer.Ch4_Trim_Up;
                case ECPSIDS.kCPSID_BoatRudderTrim:
                    return Trimmer.RudderTrim_Up;
                case ECPSIDS.kCPSID_PropPortTrim:
                    return Trimmer.PortTrim_Up;
                case ECPSIDS.kCPSID_BoatTakeoffRevCenter:
                    return Trimmer.TkOffRevCenter_Up;
                // The three smoke selects take the three aux trims, left to right.
                case ECPSIDS.kCPSID_LeftSmokeSelect:
                    return Trimmer.AuxTrim1_Up;
                case ECPSIDS.kCPSID_CenterSmokeSelect:
                    return Trimmer.AuxTrim2_Up;
                case ECPSIDS.kCPSID_RightSmokeSelect:
                    return Trimmer.AuxTrim3_Up;
                // This id and the two below map to values that are not an Up direction.
                case ECPSIDS.kCPSID_CenterReportPending:
                    return Trimmer.CenterReport;
                case ECPSIDS.kCPSID_AuxTrimSelect:
                    return Trimmer.AuxTrim;
                case ECPSIDS.kCPSID_IXButtonForwardProgrammingEnableWithRadio:
                    return Trimmer.ForwardProgramming;
                case ECPSIDS.kCPSID_IXVirtualSwitch_0:
                    return Trimmer.VirtualSwitch_0;
                case ECPSIDS.kCPSID_IXVirtualSwitch_1:
                    return Trimmer.VirtualSwitch_1;
                case ECPSIDS.kCPSID_IXVirtualSwitch_2:
                    return Trimmer.VirtualSwitch_2;
                case ECPSIDS.kCPSID_IXVirtualSwitch_3:
                    return Trimmer.VirtualSwitch_3;
                case ECPSIDS.kCPSID_IXVirtualSwitch_4:
                    return Trimmer.VirtualSwitch_4;
                case ECPSIDS.kCPSID_IXVirtualSwitch_5:
                    return Trimmer.VirtualSwitch_5;
                case ECPSIDS.kCPSID_IXDialPosition0:
                    return Trimmer.DialPos0;
                case ECPSIDS.kCPSID_IXDialPosition1:
                    return Trimmer.DialPos1;
                case ECPSIDS.kCPSID_IXDialPosition2:
                    return Trimmer.DialPos2;
                case ECPSIDS.kCPSID_IXDialPosition3:
                    return Trimmer.DialPos3;
                case ECPSIDS.kCPSID_IXDialPosition4:
                    return Trimmer.DialPos4;
                case ECPSIDS.kCPSID_IXVirtualSwitchLaunch:
                    return Trimmer.LAUNCH_STATE;
                // Includes every down-direction trim id, since only Up directions are returned
                // above.
                default:
                    return Trimmer.None;
            }
        }
    }
}
