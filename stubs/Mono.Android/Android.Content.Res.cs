// Stand-in for the Android host (Mono.Android): Android.Content.Res.
using System.IO;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's assets: files under the Assets folder beside the program.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        public static string AssetsDirectory { get; set; } = Path.Combine(System.AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName)
        {
            var path = Path.Combine(AssetsDirectory, fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}
