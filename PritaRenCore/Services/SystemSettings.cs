using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// The transmitter's own settings and the model in use.
    /// </summary>
    public class SystemSettings
    {
        public Model CurrentModel { get; set; }

        public string SerialNumber { get; set; }
    }
}
