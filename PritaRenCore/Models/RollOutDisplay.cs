namespace PritaRen.Core.Models
{
    /// <summary>
    /// The unit the telemetry setup shows the roll-out in; it is kept in millimetres.
    /// </summary>
    public enum RollOutDisplay
    {
        CM,
        Inches,
    }
}
