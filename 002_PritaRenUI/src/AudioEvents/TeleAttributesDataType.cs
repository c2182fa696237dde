using PritaRen.Core;
using PritaRen.Core.Databases.Controls;
using PritaRen.Core.ExtensionMethods.Language;
using PritaRen.Core.Models;
using PritaRen.Core.Objects;
using PritaRen.Core.Objects.Models;
using PritaRen.Core.Services.Audio;
using PritaRen.UI.Services.Speech;

namespace PritaRen.UI.AudioEvents
{
    /// <summary>
    /// The numeric values are explicit, so reordering members does not change stored or compared
    /// values.
    /// </summary>
    public enum TeleAttributesDataType
    {
        Numeric = 0,
        ShortDate = 1,
        LongDate = 2,
        Text = 3,
        Time = 4,
    }
}
