/*
 * Lists the value kinds a telemetry attribute can hold, numbered from zero.
 */
using PritaRen.Core;
using PritaRen.Core.Models;

namespace PritaRen.UI.AudioEvents
{
    public enum TeleAttributesDataType
    {
        Numeric = 0,
        ShortDate = 1,
        LongDate = 2,
        Text = 3,
        Time = 4,
    }
}
