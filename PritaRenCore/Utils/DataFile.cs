using System.IO;
using Newtonsoft.Json;

namespace PritaRen.Core.Utils
{
    /// <summary>
    /// A JSON file in Globals.PritaRenDataPath. Nothing is read or written while that path is not
    /// set.
    /// </summary>
    internal static class DataFile
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Fills target from the file; false when there is no file or it is not readable JSON.
        /// </summary>
        public static bool Populate(string fileName, object target)
        {
            var path = Globals.PritaRenDataPath == null ? null : Path.Combine(Globals.PritaRenDataPath, fileName);
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(path), target,
                    new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                return true;
            }
            catch (JsonException e)
            {
                SollazaLogger.WriteLine($"{path} not read: {e.Message}");
                return false;
            }
        }

        public static void Write(string fileName, object value)
        {
            if (Globals.PritaRenDataPath == null)
            {
                return;
            }
            lock (_lock)
            {
                Directory.CreateDirectory(Globals.PritaRenDataPath);
                File.WriteAllText(Path.Combine(Globals.PritaRenDataPath, fileName), JsonConvert.SerializeObject(value, Formatting.Indented));
            }
        }
    }
}
