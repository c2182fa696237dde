using System;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// A telemetry reading a view shows, named by its telemetry macro ("$RxVoltage", ...).
    /// </summary>
    public class SensorConfigurationModel
    {
        public string MacroName { get; set; }
    }

    /// <summary>
    /// One gauge of a telemetry panel: its title, kind, reading, range, overlay and colours (ARGB;
    /// two or more make a gradient).
    /// </summary>
    public class SensorGaugeModel : SensorConfigurationModel, ICloneable
    {
        public string Name { get; set; }

        public GaugeType Gauge { get; set; }

        public GaugeInputType InputType { get; set; }

        public float Minimum { get; set; }

        public float Maximum { get; set; }

        public GaugeOverlayStyle OverlayStyle { get; set; }

        public int[] Colors { get; set; } = new int[0];

        public object Clone()
        {
            var copy = (SensorGaugeModel)MemberwiseClone();
            copy.Colors = (int[])Colors.Clone();
            return copy;
        }
    }
}
