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

    /// <summary>The system browser: the pages it was asked to open, in order.</summary>
    public static class Browser
    {
        public static System.Collections.Generic.List<string> Opened { get; } = new System.Collections.Generic.List<string>();

        public static System.Threading.Tasks.Task<bool> OpenAsync(string uri)
        {
            Opened.Add(uri);
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}

namespace Microsoft.Maui.Storage
{
    using System.Threading.Tasks;

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => System.IO.Path.GetFileName(FullPath);
    }

    /// <summary>
    /// The system file picker: the current activity pauses while it shows, and it answers with
    /// the file the host named for it (null, cancelled, when none was named); the activity
    /// resumes after the answer.
    /// </summary>
    public static class FilePicker
    {
        /// <summary>Host hook: the file the next pick answers with.</summary>
        public static string NextPick { get; set; }

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var picked = NextPick == null ? null : new FileResult(NextPick);
            NextPick = null;
            var activity = global::Android.App.ActivityThread.CurrentActivity;
            activity?.PerformPause();
            var answer = new TaskCompletionSource<FileResult>();
            global::Android.OS.Looper.MainLooper.Post(() =>
            {
                answer.SetResult(picked);
                global::Android.OS.Looper.MainLooper.Post(() => activity?.PerformResume(), 0);
            }, 0);
            return answer.Task;
        }
    }
}
