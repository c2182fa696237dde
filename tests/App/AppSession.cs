using Android.Content;
using AndroidHost;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.UI;

namespace PritaRen.Tests.App
{
    /// <summary>
    /// The app started through the host, as Android starts it, and run until the splash screen
    /// has linked the CP, pushed the model and opened the next screen.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>Where the CP stand-in takes telemetry from, one file for the test run.</summary>
        private static readonly string TelemetryFile = Path.Combine(Path.GetTempPath(), $"pritaren-telemetry-{Environment.ProcessId}.bin");

        /// <summary>Sets a variable of the process's environment, where the CP stand-in reads it.</summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        internal static extern int setenv(string name, string value, int overwrite);

        static AppSession()
        {
            setenv("SG3_TELEMETRY_FILE", TelemetryFile, 1);
        }

        /// <param name="setupDone">On a new device: the first-run setup was done before (the
        /// start goes to the dashboard) and the overlay pages were seen.</param>
        /// <param name="boot">Started as after a device boot (the boot broadcast starts the app).</param>
        public AppSession(string home = null, bool setupDone = false, bool boot = false)
        {
            // A start is a new process: nothing registered, the splash screen not yet started.
            var registrations = typeof(SimpleIoC).GetField("_registrations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((System.Collections.IDictionary)registrations.GetValue(Globals.IoC)).Clear();
            Globals.IsSplashStarted = false;
            // Nor has the voice macro processor taken the services it keeps (it takes them at its first use).
            foreach (var field in new[] { "_settings", "_monitor", "_soundService" })
                typeof(PritaRen.UI.AudioEvents.VoiceEventProcessor).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Host = new Host(home);
            if (setupDone)
            {
                var data = Path.Combine(Host.HomeDirectory, "storage", Android.OS.Environment.DirectoryDownloads, "PritaRenData");
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, SystemSettings.FileName), "{\"OobeCompleted\":true,\"OverlayCheckRequired\":false}");
            }
            Assert.DoesNotContain("exception", Host.Start(boot));
            for (int waited = 0; Host.CurrentActivity is SplashScreenActivity && waited < 15000; waited += 100)
                Host.Wait(100);
            Assert.IsNotType<SplashScreenActivity>(Host.CurrentActivity);
            // The main screen fills the dashboard's tabs a moment after it shows.
            for (int waited = 0; Host.CurrentActivity is MainActivity && Host.Screen().Contains("DashboardTabLayout [] ") && waited < 5000; waited += 100)
                Host.Wait(100);
            Cp = Globals.IoC.Resolve<ICPService>();
        }

        public Host Host { get; }

        public ICPService Cp { get; }

        /// <summary>
        /// Taps once the view shows (the main screen hides its content for a moment while it takes
        /// a model's colour), and fails when the tap did not reach the view (a toast may show).
        /// </summary>
        public void Tap(string id, int index = 0)
        {
            var output = Host.Tap(id, index);
            for (int i = 0; i < 50 && (output.EndsWith("is not visible") || output.Contains(" has no tab ")); i++)
            {
                Host.Wait(100);
                output = Host.Tap(id, index);
            }
            Assert.True(output == "" || output.StartsWith("toast:"), $"tap {id}: {output}\n{Host.Screen()}");
        }

        /// <summary>Runs the main loop until the condition holds (at most ten seconds); whether it holds.</summary>
        public bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Host.Wait(100);
            return condition();
        }

        public string Open(Type activityType)
        {
            return Host.StartActivity(new Intent(Host.Application, activityType)) + Host.Screen();
        }

        /// <summary>
        /// Moves throttle and steering end to end and lets them rest in the middle (the CP
        /// stand-in reports each raw input at the centre stored for it), as a calibration asks.
        /// </summary>
        public void SweepSticks()
        {
            foreach (short position in new short[] { 7000, 10000, 8500 })
            {
                Cp.SetChannelCalibrationValues(PritaRen.Core.EGlueIndex.RightWheel, 0, 0, position);
                Cp.SetChannelCalibrationValues(PritaRen.Core.EGlueIndex.Knob, 0, 0, position);
                Host.Wait(300);
            }
            Host.Wait(900);
        }

        /// <summary>Has the CP stand-in send these telemetry records (an event id, then a 16-byte payload).</summary>
        public void SendTelemetry(IEnumerable<byte[]> records)
        {
            File.WriteAllBytes(TelemetryFile + ".new", records.SelectMany(r => r).ToArray());
            File.Move(TelemetryFile + ".new", TelemetryFile, true);
            for (int waited = 0; File.Exists(TelemetryFile) && waited < 2000; waited += 50)
                Host.Wait(50);
            Host.Wait(200);
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
