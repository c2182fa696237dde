using System;
using System.Runtime.InteropServices;

namespace PritaRen.Core.Telemetry.RawPackets
{
    /// <summary>
    /// GPS location: bytes 2-5 the latitude and 6-9 the longitude in 1e-7 degrees (signed,
    /// positive north and east), 10-11 the altitude in metres (signed), 12-13 the course in
    /// 0.01 degrees, 14 the HDOP in 0.1 steps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RawGPSLOCPacket : RawTelemetryPacket
    {
        public double Latitude => Long(2) / 1e7;

        public double Longitude => Long(6) / 1e7;

        public short Altitude => SignedWord(10);

        public double Course => Word(12) / 100.0;

        public double Hdop => _bytes[14] / 10.0;
    }

    /// <summary>
    /// GPS status: bytes 2-3 the ground speed in 0.01 knots, then the UTC hour, minute, second,
    /// hundredths, day, month and year since 2000 one byte each (a month of 0 while the receiver
    /// has no date), byte 11 the number of satellites.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RawGPSSTATPacket : RawTelemetryPacket
    {
        public double GroundSpeedKnots => Word(2) / 100.0;

        public DateTime? Utc => _bytes[9] == 0
            ? null
            : new DateTime(2000 + _bytes[10], _bytes[9], _bytes[8], _bytes[4], _bytes[5], _bytes[6], _bytes[7] * 10, DateTimeKind.Utc);

        public byte Satellites => _bytes[11];
    }

    /// <summary>
    /// A location packet and the status packet that followed it, read as one GPS reading. It
    /// has no bytes of its own.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RawGPSPacket : RawTelemetryPacket
    {
        public RawGPSPacket(RawGPSLOCPacket location, RawGPSSTATPacket status)
        {
            Location = location;
            Status = status;
        }

        public RawGPSLOCPacket Location { get; }

        public RawGPSSTATPacket Status { get; }

        public override TelemetryPacket ToTelemetryPacket()
        {
            return new GPSPacket
            {
                Latitude = Location.Latitude,
                Longitude = Location.Longitude,
                Altitude = Location.Altitude,
                Course = Location.Course,
                Hdop = Location.Hdop,
                GroundSpeedKnots = Status.GroundSpeedKnots,
                Utc = Status.Utc,
                Satellites = Status.Satellites,
            };
        }
    }
}
