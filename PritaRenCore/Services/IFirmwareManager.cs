using System;
using System.Threading.Tasks;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Updates the CP's firmware.
    /// </summary>
    public interface IFirmwareManager
    {
        event EventHandler<int> ProgressUpdated;

        Task<bool> UpdateCP();

        Task<bool> UpdateCPFromFile(string filePath);
    }
}
