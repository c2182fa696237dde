using System;
using System.Linq;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Models.Smart
{
    /// <summary>
    /// Kind of smart battery packet; the numbers are the type the packet carries.
    /// </summary>
    public enum SmartBatterySensorType : byte
    {
        Unknown = 0,
        Realtime = 1,
        Cells1To6 = 2,
        Cells7To12 = 3,
        Cells13To18 = 4,
    }

    /// <summary>
    /// A battery reading, not valid until a packet has carried it.
    /// </summary>
    public class SmartReading
    {
        public bool IsValid { get; private set; }

        public double Value { get; private set; }

        internal void Set(double value)
        {
            Value = value;
            IsValid = true;
        }
    }

    /// <summary>
    /// What the packets of one smart battery have reported so far. LatestType stays Unknown until
    /// the first packet arrives.
    /// </summary>
    public class SmartBattery
    {
        private const int MaxCells = 18;

        private readonly double[] _cells = Enumerable.Repeat(double.NaN, MaxCells).ToArray();

        public SmartBatterySensorType LatestType { get; private set; } = SmartBatterySensorType.Unknown;

        /// <summary>
        /// The unit system of Temperature.
        /// </summary>
        public Units UnitSystem { get; private set; } = Units.Metric;

        public SmartReading Temperature { get; } = new SmartReading();

        /// <summary>
        /// Amps.
        /// </summary>
        public SmartReading DischargeCurrent { get; } = new SmartReading();

        /// <summary>
        /// mAh left.
        /// </summary>
        public SmartReading CapacityLevel { get; } = new SmartReading();

        /// <summary>
        /// Pack volts: the sum of the cells reported.
        /// </summary>
        public SmartReading Voltage { get; } = new SmartReading();

        /// <summary>
        /// Volts between the highest and the lowest cell.
        /// </summary>
        public SmartReading Imbalance { get; } = new SmartReading();

        public int CellCount { get; private set; }

        /// <summary>
        /// Takes in one packet of this battery; packets of an unknown type change nothing.
        /// </summary>
        public void Update(SmartBatteryPacket packet)
        {
            if (packet.SensorType == SmartBatterySensorType.Realtime)
            {
                UnitSystem = packet.UnitSystem;
                Temperature.Set(packet.Temperature);
                DischargeCurrent.Set(packet.DischargeCurrent);
                CapacityLevel.Set(packet.RemainingCapacity);
            }
            else if (packet.CellVoltages != null)
            {
                Array.Copy(packet.CellVoltages, 0, _cells, packet.FirstCell, packet.CellVoltages.Length);
                var present = _cells.Where(v => !double.IsNaN(v)).ToArray();
                CellCount = present.Length;
                if (CellCount > 0)
                {
                    Voltage.Set(present.Sum());
                    Imbalance.Set(present.Max() - present.Min());
                }
            }
            else
            {
                return;
            }

            LatestType = packet.SensorType;
        }
    }
}
