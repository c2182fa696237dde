using System;
using System.Linq;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Models.Smart
{
    /// <summary>
    /// Kind of smart battery packet; the numbers are the type the packet carries. The other names
    /// say which readings a packet of that kind brings (SmartBattery.LatestType).
    /// </summary>
    public enum SmartBatterySensorType : byte
    {
        Unknown = 0,
        Realtime = 1,
        Cells1To6 = 2,
        Cells7To12 = 3,
        Cells13To18 = 4,
        /// <summary>
        /// The pack's identity: its charge cycles and rated capacity.
        /// </summary>
        Identity = 5,

        /// <summary>
        /// Temperature, discharge current and the capacity left and used.
        /// </summary>
        MahCurrent = Realtime,
        /// <summary>
        /// Cell voltages, and the pack voltage and imbalance from them (any of the cell packets).
        /// </summary>
        VoltsTemp = Cells1To6,
        Cycles = Identity,
    }

    /// <summary>
    /// What the packets of one smart battery have reported so far. LatestType stays Unknown until
    /// the first packet arrives; after a cells packet it is VoltsTemp whichever cells it carried.
    /// </summary>
    public class SmartBattery
    {
        private const int MaxCells = 18;

        private double _remainingMah = double.NaN;
        private int _ratedMah;

        public SmartBattery(int index)
        {
            Index = index;
        }

        /// <summary>
        /// The battery number the packets carry (0 or 1).
        /// </summary>
        public int Index { get; }

        public SmartBatterySensorType LatestType { get; private set; } = SmartBatterySensorType.Unknown;

        /// <summary>
        /// The unit system of Temperature.
        /// </summary>
        public Units UnitSystem { get; private set; } = Units.Metric;

        public VerifiableField<double> Temperature { get; } = new VerifiableField<double>();

        /// <summary>
        /// Amps.
        /// </summary>
        public VerifiableField<double> DischargeCurrent { get; } = new VerifiableField<double>();

        /// <summary>
        /// Percent of the rated capacity left; known once the pack's identity has been reported.
        /// </summary>
        public VerifiableField<int> CapacityLevel { get; } = new VerifiableField<int>();

        /// <summary>
        /// mAh used of the rated capacity.
        /// </summary>
        public VerifiableField<int> CapacityUsage { get; } = new VerifiableField<int>();

        /// <summary>
        /// Charge cycles the pack has been through.
        /// </summary>
        public VerifiableField<int> Cycles { get; } = new VerifiableField<int>();

        /// <summary>
        /// Pack volts: the sum of the cells reported, in whole millivolts as the cells are.
        /// </summary>
        public VerifiableField<double> Voltage { get; } = new VerifiableField<double>();

        /// <summary>
        /// Volts between the highest and the lowest cell.
        /// </summary>
        public VerifiableField<double> Imbalance { get; } = new VerifiableField<double>();

        /// <summary>
        /// Volts of each cell, the first cell first; valid for the cells the pack has reported.
        /// </summary>
        public VerifiableField<double>[] CellVoltages { get; } = Enumerable.Range(0, MaxCells).Select(_ => new VerifiableField<double>()).ToArray();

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
                _remainingMah = packet.RemainingCapacity;
                UpdateCapacity();
                LatestType = SmartBatterySensorType.MahCurrent;
            }
            else if (packet.SensorType == SmartBatterySensorType.Identity)
            {
                Cycles.Set(packet.Cycles);
                _ratedMah = packet.RatedCapacity;
                UpdateCapacity();
                LatestType = SmartBatterySensorType.Cycles;
            }
            else if (packet.CellVoltages != null)
            {
                for (int i = 0; i < packet.CellVoltages.Length && packet.FirstCell + i < MaxCells; i++)
                {
                    var cell = CellVoltages[packet.FirstCell + i];
                    if (double.IsNaN(packet.CellVoltages[i]))
                    {
                        cell.Invalidate();
                    }
                    else
                    {
                        cell.Set(packet.CellVoltages[i]);
                    }
                }
                var present = CellVoltages.Where(c => c.IsValid).Select(c => c.Value).ToArray();
                CellCount = present.Length;
                if (CellCount > 0)
                {
                    Voltage.Set(Math.Round(present.Sum(), 3));
                    Imbalance.Set(present.Max() - present.Min());
                }
                LatestType = SmartBatterySensorType.VoltsTemp;
            }
        }

        /// <summary>
        /// The capacity left and used, once both the mAh left and the rated capacity are known.
        /// </summary>
        private void UpdateCapacity()
        {
            if (double.IsNaN(_remainingMah) || _ratedMah <= 0)
            {
                return;
            }
            CapacityLevel.Set((int)Math.Clamp(Math.Round(_remainingMah * 100 / _ratedMah), 0, 100));
            CapacityUsage.Set((int)Math.Max(0, Math.Round(_ratedMah - _remainingMah)));
        }
    }
}
