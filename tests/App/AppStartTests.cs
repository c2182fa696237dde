using AndroidHost;
using IXSurfaceApp;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.RfMod;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;

namespace PritaRen.Tests.App
{
    public class AppStartTests
    {
        [Fact]
        public void OnCreateRegistersEveryServiceAndMakesTheDataFolder()
        {
            using var host = new Host();

            var output = host.Start();

            Assert.DoesNotContain("exception", output);
            Assert.IsType<PritaRenApplication>(host.Application);
            Assert.True(Directory.Exists(Globals.PritaRenDataPath));
            // The data folder has to lie under this host's own home folder.
            Assert.StartsWith(host.HomeDirectory, Globals.PritaRenDataPath);
            Assert.IsType<IXSurfaceAppFeatures>(Globals.Features);
            Assert.Equal(typeof(IXSRFactoryModeActivity), Globals.FactoryTestActivityType);
            var services = new[]
            {
                typeof(IMessageService), typeof(IServiceFactory), typeof(IFirmwareManager), typeof(IRfUpdater),
                typeof(ILocalizedStringService), typeof(IWarningManager), typeof(ICPBackgroundMonitor),
                typeof(ModelFeatureStringService), typeof(ILogging), typeof(SystemSettings), typeof(MonitorStatus),
                typeof(ModelManager), typeof(DriveModeManager), typeof(TrimmerManager), typeof(TimerService),
                typeof(TimerManager), typeof(AlertManager), typeof(GenericViewModel),
            };
            foreach (var service in services)
            {
                Assert.True(Globals.IoC.Resolve(service) != null, $"{service.Name} does not resolve");
            }
        }
    
        /// <summary>Walks the first-run wizard from the user name page to its last page.</summary>
        private static void WalkWizard(AppSession app)
        {
            app.Host.Tap("ShowNextPageBtn");
            // Tap returns the host's report, and "not visible" marks the last page; the 20-page
            // cap ends the loop if the button never hides.
            for (int page = 0; page < 20 && !app.Host.Tap("FooterForwardButton").Contains("not visible"); page++)
            {
            }
        }

        [Fact]
        public void FirstRunGoesThroughTheWizardToBindingAndTheNextStartStraightToTheDashboard()
        {
            // OverlayPermitted is static, so each test sets it before its sessions start.
            Android.Provider.Settings.OverlayPermitted = true;
            string home;
            using (var app = new AppSession())
            {
                home = app.Host.HomeDirectory;
                Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
                app.Host.Text("UserNameText", "Sam");
                app.Host.Text("ModelNameText", "Buggy");
                WalkWizard(app);
                app.Host.Tap("ModelSetupSaveButton");

                Assert.IsType<MainActivity>(app.Host.CurrentActivity);
                Assert.Contains("BindingButton", app.Host.Screen());
                var settings = Globals.IoC.Resolve<SystemSettings>();
                Assert.True(settings.OobeCompleted);
                Assert.Equal("Buggy", settings.CurrentModel.Name);
                // The saved model has to carry the match id the CP now holds, which is what
                // binding leaves behind.
                Assert.Equal(settings.CurrentModel.ModelMatch, app.Cp.GetModelMatchId());
            }

            Android.Provider.Settings.OverlayPermitted = false;
            // Reusing the first home reloads the saved settings, so this start has to skip the
            // wizard.
            using var again = new AppSession(home);
            Assert.IsType<MainActivity>(again.Host.CurrentActivity);
            var screen = again.Host.Screen();
            Assert.Contains("DashboardHomeSteeringRate", screen);
            Assert.Contains("\"Buggy\"", screen);
            Assert.Contains("\"Sam\"", screen);
        }

        [Fact]
        public void UnknownHardwareModelStopsAtTheSplashScreensError()
        {
            // Build.Model is static; the finally block puts back "IXSR" so later tests see the
            // known hardware.
            Android.OS.Build.Model = "OTHER";
            try
            {
                using var host = new Host();
                host.Start();
                // Gives the splash screen up to 5 s to show its error.
                host.Wait(5000);

                Assert.IsType<SplashScreenActivity>(host.CurrentActivity);
                Assert.Contains("The iXSR hardware was not found.", host.Screen());
            }
            finally
            {
                Android.OS.Build.Model = "IXSR";
            }
        }

        [Fact]
        public void BootStartsTheSplashOnceAndABootBroadcastAfterTheStartOpensNothing()
        {
            using var app = new AppSession(boot: true);
            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);

            app.Host.Broadcast("BOOT_COMPLETED");
            // Leaves time for a wrongly opened activity to appear before the check.
            app.Host.Wait(300);
            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
        }

        [Fact]
        public void CommandFilesOnTheCardOpenTheirModeAndTheUpdaterComesFirst()
        {
            var home = Path.Combine(Path.GetTempPath(), "pritaren-" + Guid.NewGuid().ToString("N"));
            // A fresh home per run, with the command folder the app scans on the card.
            var commands = Directory.CreateDirectory(Path.Combine(home, "extsd", "spmcommand")).FullName;
            File.WriteAllText(Path.Combine(commands, "service1.cmd"), "");
            using (var app = new AppSession(home))
            {
                Assert.IsType(Globals.ServiceActivityType, app.Host.CurrentActivity);
            }

            // With both service1.cmd and updater0.cmd on the card, the update has to run.
            File.WriteAllText(Path.Combine(commands, "updater0.cmd"), "");
            var firmware = Path.Combine(home, "CP.sax");
            File.WriteAllBytes(firmware, new byte[1000]);
            // The picker returns this 1000-byte file instead of asking.
            Microsoft.Maui.Storage.FilePicker.NextPick = firmware;
            // The toast log is shared, so only toasts after this count are checked.
            int toasts = Android.Widget.ToastLog.Entries.Count;
            using var again = new AppSession(home);
            // Polls up to 60 × 100 ms = 6 s for the update to finish.
            for (int i = 0; i < 60 && !Android.Widget.ToastLog.Entries.Skip(toasts).Contains("CP Update Successful"); i++)
                again.Host.Wait(100);
            Assert.Contains("CP Update Successful", Android.Widget.ToastLog.Entries.Skip(toasts));
        }

        [Fact]
        public void OverlayPagesLeadToTheSystemScreenAndAreNotShownOnceAllowed()
        {
            Android.Provider.Settings.OverlayPermitted = false;
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                Globals.IoC.Resolve<SystemSettings>().OverlayCheckRequired = true;
                // Saving writes the flag to disk so the next session in this home reads it.
                Globals.IoC.Resolve<SystemSettings>().SaveChanges(true);
            }

            using var again = new AppSession(home);
            Assert.IsType<OverlayPermissionsActivity>(again.Host.CurrentActivity);
            again.Host.Tap("SkipButton");
            Assert.Contains("NextButton \"Continue\"", again.Host.Screen());
            again.Host.Tap("NextButton");
            again.Host.Wait(200);

            Assert.IsType<MainActivity>(again.Host.CurrentActivity);
            Assert.False(Globals.IoC.Resolve<SystemSettings>().OverlayCheckRequired);
            // Restores the static flag for the tests that follow.
            Android.Provider.Settings.OverlayPermitted = false;
        }
}
}
