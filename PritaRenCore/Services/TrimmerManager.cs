namespace PritaRen.Core.Services
{
    /// <summary>
    /// The service that screens assigning functions to the transmitter's controls resolve.
    /// </summary>
    public class TrimmerManager
    {
    }
}
