namespace PritaRen.Core.Services
{
    /// <summary>
    /// The unit of a reading. The Unit* members are the units themselves, named by their US form;
    /// the others name the quantity and stand for the unit it is shown in.
    /// </summary>
    public enum UnitType
    {
        UnitNone,
        UnitMah,
        UnitAmps,
        UnitFeet,
        UnitFeetPerSec,
        UnitRpm,
        UnitFahrenheit,
        UnitMPH,
        UnitF,
        UnitVolts,
        UnitMl,
        UnitMlPerMin,
        UnitVPerCell,
        UnitDBm,
        UnitPercent,
        UnitDegree,
        UnitDegreePerSec,
        /// <summary>
        /// Depth below the surface: feet, or metres in metric.
        /// </summary>
        Depth,

        None = UnitNone,
        NONE = UnitNone,
        NoUnits = UnitNone,
        MilliAmpHours = UnitMah,
        Amps = UnitAmps,
        AMP = UnitAmps,
        Length = UnitFeet,
        DISTANCE = UnitFeet,
        RPM = UnitRpm,
        Rpm = UnitRpm,
        Temperature = UnitFahrenheit,
        TEMPERATURE = UnitFahrenheit,
        DegF = UnitFahrenheit,
        MPH = UnitMPH,
        Mph = UnitMPH,
        LongDistance = UnitMPH,
        VOLTAGE = UnitVolts,
        VOLTS = UnitVolts,
        Volts = UnitVolts,
        VoltageDifference = UnitVolts,
        VoltsDecimal = UnitVolts,
        STARTUP_VOLTAGE = UnitVPerCell,
        PERCENT = UnitPercent,
        PERCENTAGE = UnitPercent,
        Percent = UnitPercent,
        GPS = UnitDegree,
        Degree = UnitDegree,
        Distance = UnitFeet,
        Speed = UnitMPH,
    }
}
