// Stand-in for the Android host (Mono.Android): Microsoft.Maui.ApplicationModel (MAUI Essentials).
namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        /// <summary>The application the Essentials APIs run in.</summary>
        internal static global::Android.App.Application Application { get; private set; }

        public static void Init(global::Android.App.Application application)
        {
            Application = application;
        }
    }
}
