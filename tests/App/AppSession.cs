using Android.Content;
using AndroidHost;
using PritaRen.Core;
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
        public AppSession(string home = null)
        {
            Host = new Host(home);
            Assert.DoesNotContain("exception", Host.Start());
            for (int waited = 0; Host.CurrentActivity is SplashScreenActivity && waited < 15000; waited += 100)
                Host.Wait(100);
            Assert.IsNotType<SplashScreenActivity>(Host.CurrentActivity);
            Cp = Globals.IoC.Resolve<ICPService>();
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
