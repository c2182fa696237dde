namespace PritaRen.Core.Models
{
    /// <summary>
    /// How the roll-out (the distance the model travels for one turn the RPM sensor counts) is
    /// found: from a magnetic sensor's turns.
    /// </summary>
    public enum RollOutType
    {
        Magnetic,
    }
}
