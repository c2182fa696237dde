using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace PritaRen.Core.Telemetry.RawPackets
{
    /// <summary>
    /// A 16-byte telemetry packet as the CP sends it: the sensor id, a secondary id, then 14 data
    /// bytes whose multi-byte values are big-endian. Marshalled straight from the CP's payload;
    /// subclasses read their fields from the bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public abstract class RawTelemetryPacket
    {
        public const int PacketSize = 16;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PacketSize)]
        protected byte[] _bytes;

        protected RawTelemetryPacket()
        {
        }

        protected RawTelemetryPacket(ETelemetryId id)
        {
            _bytes = new byte[PacketSize];
            _bytes[0] = (byte)id;
        }

        public ETelemetryId Id => (ETelemetryId)_bytes[0];

        /// <summary>
        /// The packet as the telemetry log stores it: the two id bytes as they are, then each
        /// following byte pair swapped, as CPBackgroundMonitor does to the CP's packets.
        /// </summary>
        public byte[] ToBytes()
        {
            var bytes = (byte[])_bytes.Clone();
            for (int i = 2; i < bytes.Length - 1; i += 2)
            {
                (bytes[i], bytes[i + 1]) = (bytes[i + 1], bytes[i]);
            }
            return bytes;
        }

        /// <summary>
        /// The packet's readings; this base form carries only the sensor id.
        /// </summary>
        public virtual TelemetryPacket ToTelemetryPacket()
        {
            return new TelemetryPacket(Id);
        }

        protected ushort Word(int offset)
        {
            return BinaryPrimitives.ReadUInt16BigEndian(_bytes.AsSpan(offset));
        }

        protected short SignedWord(int offset)
        {
            return BinaryPrimitives.ReadInt16BigEndian(_bytes.AsSpan(offset));
        }

        protected int Long(int offset)
        {
            return BinaryPrimitives.ReadInt32BigEndian(_bytes.AsSpan(offset));
        }
    }

    /// <summary>
    /// RPM sensor: bytes 2-3 the microseconds per revolution, 4-5 the flight pack voltage in
    /// 0.01 V, 6-7 the temperature in °C (signed).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RawRpmPacket : RawTelemetryPacket
    {
        public ushort Microseconds => Word(2);

        public double PackVolts => Word(4) / 100.0;

        public short Temperature => SignedWord(6);
    }

    /// <summary>
    /// The wall-clock time, stamped when made, for the telemetry log: bytes 2-3 the year, then
    /// month, day, hour, minute and second one byte each, byte 9 unused, 10-11 the milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RealTimeClockPacket : RawTelemetryPacket
    {
        public RealTimeClockPacket() : base(ETelemetryId.TELEM_RTC)
        {
            var now = DateTime.Now;
            BinaryPrimitives.WriteUInt16BigEndian(_bytes.AsSpan(2), (ushort)now.Year);
            _bytes[4] = (byte)now.Month;
            _bytes[5] = (byte)now.Day;
            _bytes[6] = (byte)now.Hour;
            _bytes[7] = (byte)now.Minute;
            _bytes[8] = (byte)now.Second;
            BinaryPrimitives.WriteUInt16BigEndian(_bytes.AsSpan(10), (ushort)now.Millisecond);
        }
    }
}
