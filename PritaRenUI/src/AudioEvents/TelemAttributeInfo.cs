/*
 * Describes one telemetry attribute's naming, units, defaults, value ranges and warning alert
 * text. It can produce a copy whose ranges are separate objects.
 */
using PritaRen.Core.Audio;
using PritaRen.Core.Services;
using UnitType = PritaRen.Core.Services.UnitType;

namespace PritaRen.UI.AudioEvents
{
    public class TelemAttributeInfo
    {
        public string MacroName { get; set; }
        public string DisplayName { get; set; }
        public UnitType Units { get; set; } = UnitType.None;
        public TeleAttributesDataType DataType { get; set; }
        public float DefaultValue { get; set; }
        public CompareableState DefaultTrigger { get; set; }
        public Range InputRange { get; set; }
        public Range ExpectedRage { get; set; }
        public string WarningVoiceAlert { get; set; } = string.Empty;

        public TelemAttributeInfo Copy()
        {
            // Scalar, enum and string members are assigned directly. Strings are immutable, so the
            // copy can share them.
            TelemAttributeInfo copy = new TelemAttributeInfo()
            {
                MacroName = MacroName,
                DisplayName = DisplayName,
                Units = Units,
                DataType = DataType,
                DefaultValue = DefaultValue,
                DefaultTrigger = DefaultTrigger,
                WarningVoiceAlert = WarningVoiceAlert
            };
            // Ranges are duplicated through Range.Copy so the copy and the original do not share
            // them. A null range stays null in the copy.
            if (InputRange != null)
            {
                copy.InputRange = InputRange.Copy();
            }
            if (ExpectedRage != null)
            {
                copy.ExpectedRage = ExpectedRage.Copy();
            }
            return copy;
        }
    }
}
