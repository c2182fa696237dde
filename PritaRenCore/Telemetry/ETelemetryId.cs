namespace PritaRen.Core.Telemetry
{
    /// <summary>
    /// Telemetry sensor ids. The TELEM_ values are the ids the CP sends (the event id of the
    /// telemetry callback and the first byte of each 16-byte packet), so they match EEventId's
    /// telemetry values; TELEM_RTC is the app's own clock record in the telemetry log. The values
    /// from 0x100 name kinds of readings that packets feed (a GPS reading pairs a location and a
    /// status packet) and are never sent by the CP.
    /// </summary>
    public enum ETelemetryId
    {
        TELEM_NONE = 0x00,
        TELEM_RTC = 0x0B,
        TELEM_AMPS = 0x0C,
        TELEM_TEXTGEN = 0x0D,
        TELEM_POWERBOX = 0x0E,
        TELEM_GFORCE = 0x12,
        TELEM_GYRO = 0x13,
        TELEM_ATTITUDE = 0x14,
        TELEM_GPS_LOC = 0x16,
        TELEM_GPS_STAT = 0x17,
        TELEM_ESC = 0x20,
        TELEM_SMARTBATT = 0x30,
        TELEM_USER_1 = 0x70,
        TELEM_USER_2 = 0x71,
        TELEM_USER_3 = 0x72,
        TELEM_USER_4 = 0x73,
        TELEM_RPM = 0x7E,
        TELEM_QOS = 0x7F,

        GPS = 0x100,
        Speed,
        Lean,
        A1Sensor,
        Alt,
        vSpeed,
        UniSens,
        Rx_Sensor,
        Tx_Sensor,
        TRx_Sensor,
        /// <summary>
        /// Smart battery 1; batteries 2 to 4 follow in order.
        /// </summary>
        Smart_Batteries,
        Smart_Batteries2,
        Smart_Batteries3,
        Smart_Batteries4,
    }
}
