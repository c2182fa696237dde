namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// The kind of gauge a panel cell shows. The second names of a kind are the ones the gauge
    /// selection dialog and the gauge configuration screen use.
    /// </summary>
    public enum GaugeType
    {
        Sweep,
        Upsweep,
        Bar,
        QuarterRadial,
        FullRadial,
        Smart,
        /// <summary>
        /// The reading as a number only.
        /// </summary>
        CurrentValue,
        /// <summary>
        /// The dashboard's speed gauge.
        /// </summary>
        Speed,

        Bargauge = Bar,
        ProgressBar = Bar,
        TopQuarter = QuarterRadial,
        Quadrant = QuarterRadial,
        Full = FullRadial,
        Radial = FullRadial,
        SmartGauge = Smart,
    }

    /// <summary>
    /// The reading a gauge shows. The second names are those of the gauge configuration screen.
    /// </summary>
    public enum GaugeInputType
    {
        None,
        /// <summary>
        /// A reading the gauge's owner feeds it.
        /// </summary>
        Custom = 2,
        Current,
        RPM,
        MPH,
        Temperature,
        PackVoltage,
        RxVoltage,
        EscCurrentMotor,
        EscTempFet,
        EscVoltsInput,
        Bat1Current,
        Bat1Imbalance,
        Bat1Temp,
        Bat1Volts,
        Bat1Percent,
        Bat2Current,
        Bat2Imbalance,
        Bat2Temp,
        Bat2Volts,
        Bat2Percent,
        EngineSpeed,

        /// <summary>
        /// A new gauge's sensor until another is chosen: the first the gauge configuration offers.
        /// </summary>
        Sensor = Current,
        Amps = Current,
        Rpm = RPM,
        Mph = MPH,
        Speed = MPH,
        Temp = Temperature,
        FlightPackVoltage = PackVoltage,
        RxVolts = RxVoltage,
        Esc_currentMotor = EscCurrentMotor,
        Esc_tempFET = EscTempFet,
        Esc_voltsInput = EscVoltsInput,
        Batt1_Current = Bat1Current,
        Batt1_Imballance = Bat1Imbalance,
        Batt1_Temp = Bat1Temp,
        Batt1_Voltage = Bat1Volts,
        Batt1_PercentCapacity = Bat1Percent,
        Batt2_Current = Bat2Current,
        Batt2_Imballance = Bat2Imbalance,
        Batt2_Temp = Bat2Temp,
        Batt2_Voltage = Bat2Volts,
        Batt2_PercentCapacity = Bat2Percent,
    }

    /// <summary>
    /// What is drawn over a gauge's fill. The configuration screen offers SolidFill (no overlay),
    /// MajorGrid (segments) and MinorGrid (vertical segments).
    /// </summary>
    public enum GaugeOverlayStyle
    {
        None,
        Normal,
        Segmented,
        VerticalSegmented,
        Radial,

        SolidFill = None,
        MajorGrid = Segmented,
        MinorGrid = VerticalSegmented,
    }
}
