using System;
using PritaRen.Core.Models;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Services;

namespace PritaRen.Core.Telemetry
{
    /// <summary>
    /// A telemetry packet turned into readings; Type says which sensor readings it carries.
    /// </summary>
    public class TelemetryPacket
    {
        public TelemetryPacket(ETelemetryId type)
        {
            Type = type;
        }

        public ETelemetryId Type { get; }
    }

    /// <summary>
    /// One smart battery packet: the realtime readings, six of the cell voltages or the pack's
    /// identity, as SensorType says. Values a packet does not carry keep their defaults.
    /// </summary>
    public class SmartBatteryPacket : TelemetryPacket
    {
        public SmartBatteryPacket(int batteryIndex, SmartBatterySensorType sensorType)
            : base(ETelemetryId.Smart_Batteries + batteryIndex)
        {
            BatteryIndex = batteryIndex;
            SensorType = sensorType;
        }

        /// <summary>
        /// 0 to 3.
        /// </summary>
        public int BatteryIndex { get; }

        public SmartBatterySensorType SensorType { get; }

        /// <summary>
        /// The unit system of Temperature, as the battery reports it.
        /// </summary>
        public Units UnitSystem { get; init; }

        public double Temperature { get; init; }

        /// <summary>
        /// Amps.
        /// </summary>
        public double DischargeCurrent { get; init; }

        /// <summary>
        /// mAh left in the battery.
        /// </summary>
        public double RemainingCapacity { get; init; }

        /// <summary>
        /// Index in the pack (0, 6 or 12) of the first of CellVoltages.
        /// </summary>
        public int FirstCell { get; init; }

        /// <summary>
        /// Volts of six cells in a row; NaN where the pack has no such cell.
        /// </summary>
        public double[] CellVoltages { get; init; }

        /// <summary>
        /// Charge cycles of the pack (identity packet).
        /// </summary>
        public int Cycles { get; init; }

        /// <summary>
        /// The pack's rated capacity in mAh (identity packet).
        /// </summary>
        public int RatedCapacity { get; init; }
    }

    /// <summary>
    /// A GPS reading: the latest location packet paired with the status packet that followed it.
    /// </summary>
    public class GPSPacket : TelemetryPacket
    {
        private const double KphPerKnot = 1.852;

        public GPSPacket() : base(ETelemetryId.GPS)
        {
        }

        /// <summary>
        /// Degrees, positive north.
        /// </summary>
        public double Latitude { get; init; }

        /// <summary>
        /// Degrees, positive east.
        /// </summary>
        public double Longitude { get; init; }

        /// <summary>
        /// Metres.
        /// </summary>
        public double Altitude { get; init; }

        /// <summary>
        /// Degrees from north.
        /// </summary>
        public double Course { get; init; }

        public double Hdop { get; init; }

        public double GroundSpeedKnots { get; init; }

        public double GroundSpeedKph => GroundSpeedKnots * KphPerKnot;

        public double GroundSpeedMph => UnitConversion.KmToMiles(GroundSpeedKph);

        /// <summary>
        /// The receiver's UTC date and time; null until it has one.
        /// </summary>
        public DateTime? Utc { get; init; }

        public int Satellites { get; init; }
    }
}
