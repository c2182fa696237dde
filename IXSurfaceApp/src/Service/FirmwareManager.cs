using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.Content;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.Services;

namespace IXSurfaceApp.Service
{
    /// <summary>
    /// Flashes the CP's firmware: the file that ships in the app's assets, or a .sax file that the
    /// user picks. Progress is reported in percent.
    /// </summary>
    public class FirmwareManager : IFirmwareManager
    {
        /// <summary>
        /// Path inside the app's assets, opened through the AssetManager rather than the file
        /// system.
        /// </summary>
        private const string SaxFileName = "Firmware/CP.sax";

        private readonly Context _context;

        /// <summary>
        /// Kept in a field so the delegate stays alive while the library calls it.
        /// </summary>
        private readonly CPProgressCallback _progressCallback;

        public FirmwareManager(Context context)
        {
            _context = context;
            // ProgressUpdated is read on each call, so handlers added after construction still get
            // progress. They run on whatever thread the library reports from.
            _progressCallback = percent => ProgressUpdated?.Invoke(this, percent);
        }

        public event EventHandler<int> ProgressUpdated;

        public Task<bool> UpdateCP()
        {
            // Reading the asset and flashing both run on a pool thread, off the caller's thread.
            return Task.Run(() =>
            {
                byte[] contents;
                try
                {
                    using (var stream = _context.Assets.Open(SaxFileName))
                    using (var memory = new MemoryStream())
                    {
                        stream.CopyTo(memory);
                        contents = memory.ToArray();
                    }
                }
                catch (Java.IO.IOException e)
                {
                    SollazaLogger.WriteLine($"CP firmware not found: {e.Message}");
                    return false;
                }
                return Flash(contents);
            });
        }

        public Task<bool> UpdateCPFromFile(string filePath)
        {
            // A path that does not exist gives false without touching the library.
            return Task.Run(() => File.Exists(filePath) && Flash(File.ReadAllBytes(filePath)));
        }

        private bool Flash(byte[] contents)
        {
            // At least one byte, so an empty file still gets a real allocation. The length passed
            // on stays 0.
            var buffer = Marshal.AllocHGlobal(Math.Max(contents.Length, 1));
            try
            {
                // The library gets a pointer, so the bytes go to unmanaged memory first, where
                // they cannot move.
                Marshal.Copy(contents, 0, buffer, contents.Length);
                var result = CPApi.updateUsingSaxFile(buffer, contents.Length,
                    Marshal.GetFunctionPointerForDelegate(_progressCallback));
                SollazaLogger.WriteLine($"CP firmware update: {result}");
                // Every result is logged, and any CPServiceError other than NO_ERROR counts as
                // failure.
                return result == CPServiceError.NO_ERROR;
            }
            finally
            {
                // Freed once updateUsingSaxFile has returned, or thrown.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
