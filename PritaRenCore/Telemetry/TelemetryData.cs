using System;
using System.Buffers.Binary;
using System.Text;

namespace PritaRen.Core.Telemetry
{
    /// <summary>
    /// The CP sends multi-byte values big-endian; the event structs that hand them to the data
    /// classes below read them in host order, so each value is put back in wire order first.
    /// </summary>
    internal static class WireOrder
    {
        public static ushort FromHost(ushort value)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(value) : value;
        }

        public static short FromHost(short value)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(value) : value;
        }
    }

    /// <summary>
    /// RPM sensor reading: the revolution period, the flight pack voltage (0.01 V steps) and the
    /// temperature (whole °C).
    /// </summary>
    public class TelemetryRpmData
    {
        public TelemetryRpmData(ushort flightPackVolts, ushort microseconds, short temperature)
        {
            PackVolts = WireOrder.FromHost(flightPackVolts) / 100.0;
            Microseconds = WireOrder.FromHost(microseconds);
            Temperature = WireOrder.FromHost(temperature);
        }

        /// <summary>
        /// Microseconds per revolution; 0 or 0xFFFF while the sensor sees no rotation.
        /// </summary>
        public ushort Microseconds { get; }

        /// <summary>
        /// Revolutions per minute of the sensed shaft, before any pole-count scaling.
        /// </summary>
        public double Rpm => Microseconds == 0 || Microseconds == ushort.MaxValue ? 0 : 60000000.0 / Microseconds;

        public double PackVolts { get; }

        public short Temperature { get; }
    }

    /// <summary>
    /// Current sensor reading, sent in 0.01 A steps.
    /// </summary>
    public class TelemetryAmpsData
    {
        public TelemetryAmpsData(short current)
        {
            Amps = WireOrder.FromHost(current) / 100.0;
        }

        public double Amps { get; }
    }

    /// <summary>
    /// ESC reading. Sent as: RPM in steps of 10, input volts and motor amps in 0.01 steps, FET
    /// and BEC temperatures in 0.1 °C, BEC volts in 0.05 V, BEC amps in 0.1 A, throttle and power
    /// out in 0.5 % steps.
    /// </summary>
    public class TelemetryEscData
    {
        public TelemetryEscData(ushort rpm, ushort voltsInput, ushort tempFET, ushort currentMotor, ushort tempBEC,
            byte voltsBEC, byte currentBEC, byte powerOut, byte throttle)
        {
            Rpm = WireOrder.FromHost(rpm) * 10;
            VoltsInput = WireOrder.FromHost(voltsInput) / 100.0;
            TempFET = WireOrder.FromHost(tempFET) / 10.0;
            CurrentMotor = WireOrder.FromHost(currentMotor) / 100.0;
            TempBEC = WireOrder.FromHost(tempBEC) / 10.0;
            VoltsBEC = voltsBEC * 0.05;
            CurrentBEC = currentBEC / 10.0;
            PowerOut = powerOut / 2.0;
            Throttle = throttle / 2.0;
        }

        public int Rpm { get; }
        public double VoltsInput { get; }
        public double TempFET { get; }
        public double CurrentMotor { get; }
        public double TempBEC { get; }
        public double VoltsBEC { get; }
        public double CurrentBEC { get; }
        public double PowerOut { get; }
        public double Throttle { get; }
    }

    /// <summary>
    /// Link quality counts from the receiver and its voltage (0.01 V steps).
    /// </summary>
    public class TelemetryQosData
    {
        public TelemetryQosData(ushort receiverVoltage, ushort frameLosses, ushort holds, ushort fadesA)
        {
            ReceiverVolts = WireOrder.FromHost(receiverVoltage) / 100.0;
            FrameLosses = WireOrder.FromHost(frameLosses);
            Holds = WireOrder.FromHost(holds);
            FadesA = WireOrder.FromHost(fadesA);
        }

        public double ReceiverVolts { get; }
        public int FrameLosses { get; }
        public int Holds { get; }
        public int FadesA { get; }
    }

    /// <summary>
    /// One line of text a device sends: packet holds the 14 data bytes, the line number first,
    /// then up to 13 ASCII characters padded with NULs.
    /// </summary>
    /// <summary>
    /// A text generator's screen: each packet carries one line, its number in packet[0] and its
    /// text (ASCII, NUL-padded) after it. Line 0 is the title.
    /// </summary>
    public class TelemetryTextGenData
    {
        public const int LineCount = 13;

        private readonly string[] _lines = new string[LineCount];

        public int DeviceType { get; set; }
        public int DeviceAddress { get; set; }
        public byte[] packet { get; set; }

        /// <summary>
        /// The text of that line; empty until the device has sent it.
        /// </summary>
        public string Line(int index)
        {
            return index >= 0 && index < LineCount ? _lines[index] ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// Takes the lines the same device sent before (in previous), then the line this packet
        /// carries.
        /// </summary>
        public void UpdateLines(TelemetryTextGenData previous)
        {
            if (previous != null && previous.DeviceType == DeviceType && previous.DeviceAddress == DeviceAddress)
            {
                Array.Copy(previous._lines, _lines, LineCount);
            }
            if (packet != null && packet.Length > 0 && packet[0] < LineCount)
            {
                _lines[packet[0]] = Encoding.ASCII.GetString(packet, 1, packet.Length - 1).TrimEnd('\0', ' ');
            }
        }
    }
}
