using System.Runtime.InteropServices;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Core
{
    /// <summary>
    /// The current model's values reach the CP stand-in: at the start, as a screen edits them,
    /// and when another model is activated.
    /// </summary>
    public class SettingsToCPObserverTests
    {
        private const ushort FirstMixSlot = 146;

        [DllImport("libsg3v2surface")]
        private static extern int getServoReverse(byte servo, out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getPMix(ushort pmixID, out ushort inputID, out byte trimIncluded, out ushort outChan, out short mixRight, out short mixLeft);

        [Fact]
        public void TheStartPushesTheStoredCurrentModel()
        {
            var home = Path.Combine(Path.GetTempPath(), "pritaren-" + Guid.NewGuid().ToString("N"));
            ICPService cp;
            using (var before = new AppSession(home))
            {
                var model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
                model.DriveModes[0].Steering.Rate = 73;
                model.ThrottleBrakeChannels[0].ReverseChannel = true;
                // Steering mixed into aux channel 1 (the mix screen's group 2).
                model.Mixes.Add(new Mix { SourceType = MixSourceType.Group, SourceChannelGroup = 0, TargetChannelGroup = 2, MixRight = 40, MixLeft = -30 });
                Globals.IoC.Resolve<SystemSettings>().SaveChanges(true);
                cp = before.Cp;
            }
            cp.SetSteeringRate(EDriveMode.Normal, 10);
            cp.SetServoReverse(0, false);
            cp.SetMixDisabled(0);

            using var app = new AppSession(home);

            Assert.Equal(73, app.Cp.GetSteeringRate());
            getServoReverse(0, out var reversed);
            Assert.Equal(1, reversed);
            getPMix(FirstMixSlot, out var input, out _, out var target, out var right, out var left);
            // The steering expo output (2) into the servo output of aux channel 1 (32 + servo 2).
            Assert.Equal((2, 34, 40, -30), (input, target, right, left));
        }

        [Fact]
        public void AScreensEditReachesTheCp()
        {
            using var app = new AppSession();

            // A value that reports its change goes at once; a plain one when the edits are stored.
            Globals.IoC.Resolve<SetupSteeringViewModel>().Values.Rate = 61;
            Assert.Equal(61, app.Cp.GetSteeringRate());
            Globals.IoC.Resolve<SetupAvcViewModel>().Values.SteeringGain = 23;
            Globals.IoC.Resolve<SystemSettings>().SaveChanges(true);
            app.Host.Wait(100);

            app.Cp.GetAvcSettings(out _, out var steeringGain, out _);
            Assert.Equal(23, steeringGain);
        }

        [Fact]
        public void ActivatingAnotherModelPushesIt()
        {
            using var app = new AppSession();
            var manager = Globals.IoC.Resolve<ModelManager>();
            var other = manager.NewModel();
            other.DriveModes[0].Steering.Rate = 44;
            other.SteeringChannels[0].ReverseChannel = true;
            Assert.True(manager.Add(other));

            manager.Activate(other);

            Assert.Equal(other.ModelMatch, app.Cp.GetModelMatchId());
            Assert.Equal(44, app.Cp.GetSteeringRate());
            getServoReverse(1, out var reversed);
            Assert.Equal(1, reversed);
            // Its own changes follow it from now on.
            other.CurrentDriveMode.Steering.Rate = 45;
            Assert.Equal(45, app.Cp.GetSteeringRate());
        }
    }
}
