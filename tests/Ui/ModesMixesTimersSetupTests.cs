using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The drive modes, mixes, timers, alerts, audio events and aux setup screens, each reached
    /// from the dashboard's setup page and edited as a user edits them.
    /// </summary>
    public class ModesMixesTimersSetupTests
    {
        [DllImport("libsg3v2surface")]
        private static extern int getDriveModeTable([Out] byte[] value);

        private static Model Model => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        /// <summary>
        /// Taps once the view shows (the main screen hides its content for a moment while it takes
        /// a model's colour), and fails when the tap did not reach the view.
        /// </summary>
        private static void Tap(AppSession app, string id, int index = 0)
        {
            var output = app.Host.Tap(id, index);
            for (int i = 0; i < 10 && output.EndsWith("is not visible"); i++)
            {
                app.Host.Wait(100);
                output = app.Host.Tap(id, index);
            }
            Assert.True(output == "" || output.StartsWith("toast:"), $"tap {id}: {output}\n{app.Host.Screen()}");
        }

        private static void OpenSetupScreen(AppSession app, string button)
        {
            Tap(app, "DashboardTabLayout", 1);
            Tap(app, button);
        }

        /// <summary>The drive mode names on the drive modes screen, top to bottom.</summary>
        private static string[] DriveModeRows(AppSession app) =>
            Regex.Matches(app.Host.Screen(), "EditText \\S+ \"(Drive Mode \\d)\"").Select(m => m.Groups[1].Value).ToArray();

        private static byte[] CpDriveModeTable(int count)
        {
            var table = new byte[5];
            getDriveModeTable(table);
            return table.Take(count).ToArray();
        }

        [Fact]
        public void DriveModesAreAddedReorderedAndDeletedInTheModelAndTheCp()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetupScreen(app, "DashboardSetupDriveModes");
                Tap(app, "DriveModesAddNew");
                Tap(app, "DriveModeSortDown", 0);
                Tap(app, "DriveModeDelete", 2);
                Tap(app, "DialogOkButton");
                app.Host.Back();

                Assert.Equal(new[] { "Drive Mode 2", "Drive Mode 1", "Drive Mode 4" }, Model.DriveModes.OrderBy(d => d.SortOrder).Select(d => d.Name));
                // Each position of the switch selects the drive mode at that place of the list.
                Assert.Equal(new byte[] { 1, 0, 2 }, CpDriveModeTable(3));
            }

            using (var app = new AppSession(home))
            {
                OpenSetupScreen(app, "DashboardSetupDriveModes");
                Assert.Equal(new[] { "Drive Mode 2", "Drive Mode 1", "Drive Mode 4" }, DriveModeRows(app));
                Assert.Equal(new byte[] { 1, 0, 2 }, CpDriveModeTable(3));

                // The last drive mode can't be deleted.
                for (int i = 0; i < 3; i++)
                {
                    Tap(app, "DriveModeDelete", 0);
                    Tap(app, "DialogOkButton");
                }
                Assert.Equal(new[] { "Drive Mode 4" }, DriveModeRows(app));
                Assert.Single(Model.DriveModes);
            }
        }
    }
}
