using System.Runtime.InteropServices;
using PritaRen.Core.Models;
using PritaRen.Core.Models.Smart;

namespace PritaRen.Core.Telemetry.RawPackets
{
    /// <summary>
    /// Smart battery packet. Byte 2 holds the packet type (SmartBatterySensorType) in its high
    /// four bits and the battery index (0-3) in its low two bits.
    /// Realtime: byte 3 bit 0 set when the temperature is in °F (else °C), bytes 4-5 the
    /// temperature in 0.1 degrees (signed), 6-9 the discharge current in mA, 10-11 the remaining
    /// capacity in mAh.
    /// Cells: bytes 4-15 six cell voltages in mV, 0xFFFF where the pack has no such cell.
    /// Identity: bytes 4-5 the charge cycles, 6-7 the rated capacity in mAh.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RawSmartBatteryPacket : RawTelemetryPacket
    {
        private const int CellsPerPacket = 6;
        private const ushort NoCell = 0xFFFF;

        public SmartBatterySensorType SensorType => (SmartBatterySensorType)(_bytes[2] >> 4);

        public int BatteryIndex => _bytes[2] & 0x03;

        public override TelemetryPacket ToTelemetryPacket()
        {
            switch (SensorType)
            {
                case SmartBatterySensorType.Realtime:
                    return new SmartBatteryPacket(BatteryIndex, SensorType)
                    {
                        UnitSystem = (_bytes[3] & 0x01) != 0 ? Units.US : Units.Metric,
                        Temperature = SignedWord(4) / 10.0,
                        DischargeCurrent = Long(6) / 1000.0,
                        RemainingCapacity = Word(10),
                    };

                case SmartBatterySensorType.Cells1To6:
                case SmartBatterySensorType.Cells7To12:
                case SmartBatterySensorType.Cells13To18:
                    var cells = new double[CellsPerPacket];
                    for (int i = 0; i < CellsPerPacket; i++)
                    {
                        ushort millivolts = Word(4 + 2 * i);
                        cells[i] = millivolts == NoCell ? double.NaN : millivolts / 1000.0;
                    }
                    return new SmartBatteryPacket(BatteryIndex, SensorType)
                    {
                        FirstCell = (SensorType - SmartBatterySensorType.Cells1To6) * CellsPerPacket,
                        CellVoltages = cells,
                    };

                case SmartBatterySensorType.Identity:
                    return new SmartBatteryPacket(BatteryIndex, SensorType)
                    {
                        Cycles = Word(4),
                        RatedCapacity = Word(6),
                    };

                default:
                    return new SmartBatteryPacket(BatteryIndex, SensorType);
            }
        }
    }
}
