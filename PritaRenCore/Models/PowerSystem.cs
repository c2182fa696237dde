namespace PritaRen.Core.Models
{
    /// <summary>
    /// What drives the model, in the order of the model setup screen's power buttons.
    /// </summary>
    public enum PowerSystem
    {
        PistonEngine = 0,
        Electric = 1,
    }
}
