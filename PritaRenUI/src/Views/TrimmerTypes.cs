/*
 * Combinable bit flags for trimmer kinds; All is 128, not 63, the union of the other flags.
 */
using System;

namespace PritaRen.UI.Views
{
    [Flags]
    public enum TrimmerTypes
    {
        Trimmers = 1,
        Buttons = 2,
        Switch = 4,
        Knob = 8,
        DMode = 16,
        VSwitch = 32,
        All = 128
    }
}
