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
    }
}
