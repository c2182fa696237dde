// Stand-in for the Android host (Mono.Android): Android.Net and Android.Net.Wifi.
using System.Linq;

namespace Android.Net
{
    /// <summary>A URI as android.net.Uri parses it: leniently, a bare path being a URI without a scheme.</summary>
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            int colon = text.IndexOf(':');
            int slash = text.IndexOf('/');
            var rest = text;
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = text.Substring(0, colon);
                rest = text.Substring(colon + 1);
            }
            int end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
                rest = rest.Substring(0, end);
            if (rest.StartsWith("//"))
            {
                int pathStart = rest.IndexOf('/', 2);
                Authority = System.Uri.UnescapeDataString(pathStart < 0 ? rest.Substring(2) : rest.Substring(2, pathStart - 2));
                rest = pathStart < 0 ? "" : rest.Substring(pathStart);
            }
            EncodedPath = rest;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme { get; }

        public string Authority { get; }

        internal string EncodedPath { get; }

        public string Path => System.Uri.UnescapeDataString(EncodedPath);

        /// <summary>The decoded path segments.</summary>
        internal string[] PathSegments => EncodedPath.Split('/').Where(s => s.Length > 0).Select(System.Uri.UnescapeDataString).ToArray();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public override string ToString() => _text;
    }
}

namespace Android.Net.Wifi
{
    /// <summary>The Wi-Fi radio: a switch that remembers its state (there is no network to join).</summary>
    public class WifiManager : Java.Lang.Object
    {
        internal WifiManager()
        {
        }

        /// <summary>Whether Wi-Fi is on: a host setting, off until set, as the user sets it in the system settings.</summary>
        public static bool Enabled { get; set; }

        public bool IsWifiEnabled => Enabled;

        public bool SetWifiEnabled(bool enabled)
        {
            Enabled = enabled;
            return true;
        }
    }
}
