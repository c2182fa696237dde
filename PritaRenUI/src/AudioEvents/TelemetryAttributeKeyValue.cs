using PritaRen.Core;
using PritaRen.Core.Telemetry;
using PritaRen.UI.Common;
using System;

namespace PritaRen.UI.AudioEvents
{
    /// <summary>
    /// One reading with both unit values, its unit and an error state. Value, UnitLabel and
    /// UnitShortLabel pick the unit system at read time from settings.
    /// </summary>
    public sealed class TelemetryAttributeKeyValue
    {
        /// <summary>
        /// Static and reassigned by every constructor, so all instances share the most recently
        /// resolved settings.
        /// </summary>
        private static PritaRen.Core.Models.SystemSettings _settings;

        //-----
        public TeleAttributesDataType DataType { get; set; }

        /// <summary>
        /// Current unit system.
        /// </summary>
        public PritaRen.Core.Models.Units UnitsMode
        {
            get
            {
                return _settings.UnitsMode;
            }
        }

        /// <summary>
        /// Attribute now has to be valid to PritaRen.Net
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Is this attribute coming from the Telemetry Receiver.
        /// </summary>
        public bool IsRxTelemetry { get; set; }
        /// <summary>
        /// For the json.
        /// </summary>
        public string MacroName { get; set; }

        /// <summary>
        /// Object to display on choosefrom menu.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Value returned in US Metrics
        /// </summary>
        public object ValueUS { get; set; }
        /// <summary>
        /// Value in Metric Metrics.
        /// </summary>
        public object ValueMetric { get; set; }
        /// <summary>
        /// To display on UI
        /// </summary>
        public string SensorName { get; set; }
        /// <summary>
        /// Sensor that the object belongs to!
        /// </summary>
        public ETelemetryId TypeSensor { get; set; }
        /// <summary>
        /// The Macro item represented by this piece of Data. 
        /// </summary>
        public TeleAttributes TypeAttrib { get; set; }

        /// <summary>
        /// 0=Value Updated Successfully.
        /// >0 = Error, telemetry is not defined on TelemetryDefaults or it is but
        /// value couldn't be obtained. Look at ErrMsg
        /// 
        /// </summary>
        public int ErrFlag { get; set; }
        /// <summary>
        /// Error Message detailing what happened.
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// Units type, if any
        /// </summary>
        public Core.Services.UnitType Units { get; set; }

        /// <summary>
        /// What the value is, regardless on Unit System, for computes purposes only.
        /// </summary>
        public object Value
        {
            get
            {
                // Any mode other than US reads ValueMetric.
                return UnitsMode == Core.Models.Units.US ? ValueUS : ValueMetric;
            }
        }
        //----------
        //returns Formatted Label for the UnitType

        public string UnitLabel
        {
            get
            {
                return UnitsUtils.GetLabel(Units,UnitsMode);
            }
        }
        /// <summary>
        /// Returns short version of the label
        /// </summary>
        public string UnitShortLabel
        {
            get
            {
                return UnitsUtils.GetLabelShort(Units, UnitsMode);
            }
        }
        //----------------------
        public TelemetryAttributeKeyValue()
        {
            // Resolving settings here makes every new instance depend on SystemSettings being
            // registered.
            _settings = Core.Globals.IoC.Resolve<Core.Models.SystemSettings>();
            // Starts valid; the fill methods clear it only on the error paths shown, so an
            // unhandled attribute stays valid with no value.
            IsValid = true;
            DataType = TeleAttributesDataType.Numeric;
            MacroName = "No Data";
            SensorName = "No Data";
            DisplayName = "No Data";
        }
    }
}
