using System.IO;
using System.Runtime.InteropServices;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Tests.App;
using PritaRen.UI.Activities;

using PritaRen.UI;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The CP firmware update screen, opened as the updater setup page opens it, with the file
    /// picked in the system picker (the host's "pick") and flashed to the CP stand-in.
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>The CP stand-in's record of the firmware image it last took.</summary>
        [DllImport("libsg3v2surface")]
        private static extern int getFirmwareImageSize();

        /// <summary>
        /// Polls up to 60 times, 100 ms apart, so a toast gets about 6 s to show up. The check
        /// after the loop also counts a toast that arrived during the last wait.
        /// </summary>
        private static bool Toasted(AppSession app, string text)
        {
            for (int i = 0; i < 60 && !ToastLog.Entries.Contains(text); i++)
                app.Host.Wait(100);
            return ToastLog.Entries.Contains(text);
        }

        [Fact]
        public void PickedSaxFileIsFlashedToTheCpWithProgressToTheEnd()
        {
            using var app = new AppSession();
            var file = Path.Combine(app.Host.HomeDirectory, "CP_1_5_0.sax");
            File.WriteAllBytes(file, new byte[3000]);
            var progress = new List<int>();
            // Subscribed before the screen opens, so the first progress reports are caught. If
            // nothing is reported, progress.Last() throws.
            Globals.IoC.Resolve<IFirmwareManager>().ProgressUpdated += (s, percent) => progress.Add(percent);

            // The pick is queued before the screen opens, so the picker has its answer ready when
            // the screen asks for a file.
            app.Host.Pick(file);
            app.Open(typeof(UpdaterActivity));

            Assert.True(Toasted(app, "CP Update Successful"));
            // Gives the screen up to 3 s to close after the toast before the last page is checked.
            for (int i = 0; i < 30 && app.Host.CurrentActivity is UpdaterActivity; i++)
                app.Host.Wait(100);
            Assert.Equal(100, progress.Last());
            Assert.Equal(3000, getFirmwareImageSize());
            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
        }

        [Fact]
        public void AFileThatIsNoSaxFileIsNotFlashed()
        {
            using var app = new AppSession();
            var file = Path.Combine(app.Host.HomeDirectory, "notes.txt");
            File.WriteAllBytes(file, new byte[10]);
            int before = getFirmwareImageSize();

            app.Host.Pick(file);
            app.Open(typeof(UpdaterActivity));
            app.Host.Wait(200);

            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
            Assert.Equal(before, getFirmwareImageSize());
            Assert.DoesNotContain("CP Update Successful", app.Host.Wait(100));
        }
    }
}
