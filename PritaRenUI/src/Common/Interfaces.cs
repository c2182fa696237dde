/*
 * Declares ushort identifiers for analog and switch inputs, grouped into ranges with base and last
 * markers, and a one-method interface that takes a string.
 */
namespace PritaRen.UI.Common
{
    internal enum DEVID : ushort
    {
        /// <summary>
        /// Analog ids run from 96 to 111, which is 16 values; ID_ANALOG_BASE and ID_ANALOG_LAST
        /// mark both ends of that range.
        /// </summary>
        ID_THROTTLE_STICK = 96,
        ID_AILERON_STICK,
        ID_ELEVATOR_STICK,
        ID_RUDDER_STICK,
        ID_LEFT_KNOB,
        ID_RIGHT_KNOB,
        ID_SLIDER_A,
        ID_SLIDER_B,
        ID_SLIDER_C,
        ID_SLIDER_D,
        ID_SLIDER_E,
        ID_SLIDER_F,
        ID_SPOILER_STICK,
        ID_ANALOG_13,
        ID_ANALOG_14,
        ID_ANALOG_15,
        ID_ANALOG_BASE = ID_THROTTLE_STICK,
        ID_ANALOG_LAST = ID_ANALOG_15,

        ID_SWITCH_A = 120,
        ID_SWITCH_B,
        ID_SWITCH_C,
        ID_SWITCH_D,

        ID_SWITCH_E,
        ID_SWITCH_F,
        ID_SWITCH_G,
        ID_SWITCH_H,

        ID_LEFT_LEVER_BUTTON,
        ID_RIGHT_LEVER_BUTTON,

        ID_SWITCH_I,
        ID_SWITCH_J,
        ID_SWITCH_K,
        ID_SWITCH_L,

        ID_SWITCH_M,
        ID_SWITCH_N,

        /// <summary>
        /// S and T are aliases of O (136) and P (137). P is still 137 because an implicit value
        /// counts on from the member just before it.
        /// </summary>
        ID_SWITCH_O, ID_SWITCH_S= ID_SWITCH_O,
        ID_SWITCH_P, ID_SWITCH_T= ID_SWITCH_P,
        ID_SWITCH_L_TIP,
        ID_SWITCH_R_TIP,

        ID_SWITCH_L_STICK,
        ID_SWITCH_R_STICK,

        /// <summary>
        /// Setting 148 explicitly leaves 142–147 unused, so the range from ID_SWITCH_BASE (120) to
        /// ID_SWITCH_LAST (149) has gaps.
        /// </summary>
        ID_SWITCH_TRAINER = 148,
        ID_SWITCH_ALWAYS_P1,

        ID_SWITCH_BASE = ID_SWITCH_A,
        ID_SWITCH_LAST = ID_SWITCH_ALWAYS_P1,
    }

    public interface ICustomKeyboardDataPass
    {
        void OnDataPass(string data);
    }
}
