using System;
using System.Runtime.InteropServices;

namespace PritaRen.Core.Telemetry.RawPackets
{
    /// <summary>
    /// Reads the CP's 16-byte telemetry payloads into raw packets.
    /// </summary>
    public static class TelemetryParser
    {
        /// <summary>
        /// The packet for the given telemetry id, or null for a sensor that has no raw packet.
        /// </summary>
        public static RawTelemetryPacket ParsePacket(EEventId eventId, IntPtr payload)
        {
            switch ((ETelemetryId)eventId)
            {
                case ETelemetryId.TELEM_RPM:
                    return Marshal.PtrToStructure<RawRpmPacket>(payload);
                case ETelemetryId.TELEM_GPS_LOC:
                    return Marshal.PtrToStructure<RawGPSLOCPacket>(payload);
                case ETelemetryId.TELEM_GPS_STAT:
                    return Marshal.PtrToStructure<RawGPSSTATPacket>(payload);
                case ETelemetryId.TELEM_SMARTBATT:
                    return Marshal.PtrToStructure<RawSmartBatteryPacket>(payload);
                default:
                    return null;
            }
        }
    }
}
