namespace PritaRen.Core.Models
{
    public enum ModelType : byte
    {
        Car = 0,
        Boat = 1,
    }

    /// <summary>
    /// The model's RPM sensor, in the order the telemetry setup screen lists the kinds.
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// The motor's own turns, counted over its poles (the model's pole count).
        /// </summary>
        Brushless,
    }

    /// <summary>
    /// What the dashboard's battery indicator shows: the charge in percent or the voltage.
    /// </summary>
    public enum BatteryIndicatorDisplay
    {
        Percent,
        MonitorVoltage,

        VehiclePercentage = Percent,
    }

    public enum CurveShape
    {
        Convex,
        Concave,
    }

    /// <summary>
    /// What an input does when it is a trimmer or button assigned to a function.
    /// </summary>
    public enum TrimmerBehavior
    {
        TRIMMER_POSITION,
        TrimStepping,
        Neutral,
        Linear,
        Momentary,
        Toggle,
    }

    public enum TrimmerMomentaryOption
    {
        Off,
        On,
        Bidirectional,
    }

    /// <summary>
    /// How an aux channel follows its input.
    /// </summary>
    public enum AuxBehavior
    {
        Button,
        Center,
        EndToEnd,
        Extended,
        ExtendedEndToEnd,
        TravelTrim,
        LimitRate,
        FlywheelEsc,
    }

    /// <summary>
    /// A point of a curve.
    /// </summary>
    public class Point
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// How a servo's trim is kept, in the order of the trim mode buttons: each drive mode its own,
    /// or one trim common to all drive modes.
    /// </summary>
    public enum TrimTypes
    {
        Independent,
        Common,
    }

    /// <summary>
    /// The half of a custom curve that the curve graph shows, in the order of its tabs: the
    /// negative inputs (left, brake) or the positive ones (right, throttle).
    /// </summary>
    public enum Quadrant
    {
        NegativeX,
        PositiveX,
    }
}

namespace PritaRen.Core.Models
{
    /// <summary>The telemetry modules that have a dashboard page of their own.</summary>
    public enum TelemModule
    {
        ESC,
        BMS,
        GPS,
    }
}
