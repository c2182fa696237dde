using System;
using System.Threading.Tasks;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Checks and flashes the RF module's firmware.
    /// </summary>
    public interface IRfUpdater
    {
        event EventHandler<int> ProgressUpdated;

        bool RfModIsUpToDate();

        string EmbeddedRfVersionString();

        Task<bool> UpdateFirmware();

        Task<bool> UpdateFirmwareFromFile(string filepath);
    }
}
