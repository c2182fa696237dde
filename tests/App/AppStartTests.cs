using AndroidHost;
using IXSurfaceApp;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.RfMod;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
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
            for (int page = 0; page < 20 && !app.Host.Tap("FooterForwardButton").Contains("not visible"); page++)
            {
            }
        }

        [Fact]
        public void FirstRunGoesThroughTheWizardToBindingAndTheNextStartStraightToTheDashboard()
        {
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
                Assert.Equal(settings.CurrentModel.ModelMatch, app.Cp.GetModelMatchId());
            }

            Android.Provider.Settings.OverlayPermitted = false;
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
            Android.OS.Build.Model = "OTHER";
            try
            {
                using var host = new Host();
                host.Start();
                host.Wait(5000);

                Assert.IsType<SplashScreenActivity>(host.CurrentActivity);
                Assert.Contains("The iXSR hardware was not found.", host.Screen());
            }
            finally
            {
                Android.OS.Build.Model = "IXSR";
            }
        }
}
}
