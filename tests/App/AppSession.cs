using Android.Content;
using AndroidHost;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.UI;

namespace PritaRen.Tests.App
{
    /// <summary>
    /// The app started through the host, with the CP link bound and registered as the splash
    /// screen does it.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public AppSession()
        {
            Host = new Host();
            Assert.DoesNotContain("exception", Host.Start());
            var factory = Globals.IoC.Resolve<IServiceFactory>();
            factory.StartService(null);
            Assert.True(factory.BindService(null));
            Globals.IoC.Register<ICPService, ICPService>(factory.Comms, LifecycleScope.Singleton, true);
            Globals.IoC.Register<LightingManager, LightingManager>(new LightingManager(), LifecycleScope.Singleton, true);
            Cp = factory.Comms;
        }

        public Host Host { get; }

        public ICPService Cp { get; }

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

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
