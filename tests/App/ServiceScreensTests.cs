using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;

using PritaRen.UI;

namespace PritaRen.Tests.App
{
    /// <summary>
    /// The factory test, compliance and service screens, opened as the app opens them and driven
    /// through the host, doing their work on the CP stand-in.
    /// </summary>
    public class ServiceScreensTests
    {
        [Fact]
        public void ServiceScreenShowsTheCpRegionAndSendsTheOnePicked()
        {
            using var app = new AppSession();
            // Region 1 shows as "EU-328"; the spinner's first option is "US-247" and sends region
            // 0 to the CP.
            app.Cp.SetSystemRegion(1);

            // Open returns the screen as first shown, so this checks the region read from the CP
            // on opening.
            Assert.Contains("AirWareSpinnerText \"EU-328\"", app.Open(Globals.ServiceActivityType));
            app.Host.Tap("spinnerLayout");
            Assert.Contains("SpinnerActivity", app.Host.Screen());
            app.Host.Tap("SpinnerOptions", 0);

            Assert.Contains("AirWareSpinnerText \"US-247\"", app.Host.Screen());
            // The pick reaches the CP as soon as it is tapped, before the screen is left.
            Assert.Equal(0, app.Cp.GetSystemRegion());
            app.Host.Tap("btnExit");
            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
        }

        [Fact]
        public void ComplianceScreenSendsItsDefaultsThenEachPick()
        {
            using var app = new AppSession();

            app.Open(Globals.ComplianceActivityType);

            // Opening the screen alone sends region 1, command 255, antenna 1 and protocol 1, with
            // nothing picked.
            Assert.Equal((1, 255, 1, 1), (app.Cp.GetComplianceRegion(), app.Cp.GetComplianceCommand(), app.Cp.GetComplianceAntenna(), app.Cp.GetComplianceProtocol()));
            // The second drop-down on the screen is the mode; its second entry is command 19.
            app.Host.Tap("spinnerLayout", 1);
            app.Host.Tap("SpinnerOptions", 1);
            Assert.Equal(19, app.Cp.GetComplianceCommand());
            // The third drop-down is the antenna; its third entry sends antenna 2.
            app.Host.Tap("spinnerLayout", 2);
            app.Host.Tap("SpinnerOptions", 2);
            Assert.Equal(2, app.Cp.GetComplianceAntenna());
        }

        [Fact]
        public void FactoryScreenTestsInputsThenSavesCalibrationToTheCp()
        {
            using var app = new AppSession();
            // One position per switch slot. Six slots are set, but the screen has five switch
            // controls, so only five positions come back.
            byte[] switches = { 0, 1, 2, 0, 1, 0 };
            for (byte slot = 0; slot < switches.Length; slot++)
                app.Host.Switch(slot, switches[slot]);

            // The device keeps its flashlight from earlier sessions: the screen starts with it off.
            app.Cp.SetFlashlightState(false);
            app.Open(Globals.FactoryTestActivityType);
            // Gives the screen time to take up the switch positions before its view tree is read.
            app.Host.Wait(400);
            Assert.Equal(new[] { 0, 1, 2, 0, 1 }, ActivePositions(app.Host.Screen()));
            app.Host.Tap("switch_flashlight");
            Assert.True(app.Cp.GetFlashlightState());
            // Both the tap's output and the screen after it are searched, so the panel is found
            // whether it shows during the tap or after.
            Assert.Contains("linear_calibration visible", app.Host.Tap("btn_continue") + app.Host.Screen());
            Assert.False(app.Cp.GetFlashlightState());
            // Continue also leaves the CP's startup IsEnabled field at 1.
            Assert.Equal(1u, app.Cp.GetCPField<uint>(new FieldDataX { GroupId = ConfigGroups.Startup, SubGroupId = StartupGroups.IsEnabled }));

            app.SweepSticks();
            app.Host.Tap("btn_save");

            Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
            Assert.Equal((byte)CalibrationGroup.Has, app.Cp.GetCPField<byte>(new FieldDataX { GroupId = ConfigGroups.Calibration, SubGroupId = CalibrationGroups.Data }));
            // The stick sweep leaves 8500 as the raw Glue2 input, the same value the calibration
            // dialog test expects.
            Assert.Equal(8500, app.Cp.GetRadioRawCalibrationInputs()[(int)EGlueIndex.Glue2]);
        }

        [Fact]
        public void FactoryScreenFromTheSplashFollowsTheSwitches()
        {
            // The variable must be set before the session starts, because the splash chooses the
            // factory screen as the app comes up. It is process-wide, which the assembly-wide
            // DisableTestParallelization keeps from reaching other tests while it is set.
            AppSession.setenv("SG3_FACTORY_TEST", "1", 1);
            try
            {
                using var app = new AppSession();
                Assert.IsType(Globals.FactoryTestActivityType, app.Host.CurrentActivity);
                app.Host.Switch(0, 1);
                app.Host.Switch(1, 2);
                app.Host.Switch(2, 1);
                // The screen follows the switches over time, hence the polling. Only the first
                // three were moved. The screen dump is the failure message.
                Assert.True(app.WaitFor(() => ActivePositions(app.Host.Screen()).Take(3).SequenceEqual(new[] { 1, 2, 1 })), app.Host.Screen());
            }
            finally
            {
                // Done in finally so that later sessions in the process start on the normal
                // screens.
                AppSession.setenv("SG3_FACTORY_TEST", "0", 1);
            }
        }

        /// <summary>
        /// The position each switch test control shows as active, from the screen's view tree.
        /// </summary>
        private static int[] ActivePositions(string screen)
        {
            // The text before the first switch control is dropped. Each control's indicators are
            // taken up to the first trim control, so trim indicators after the last switch are not
            // counted. A control with no visible indicator gives -1.
            return screen.Split("SwitchTestControl").Skip(1)
                .Select(control => control.Split("ActiveIndicator").Skip(1).TakeWhile(v => !v.Contains("TrimTestControl")).ToList()
                    .FindIndex(indicator => indicator.StartsWith(" visible")))
                .ToArray();
        }
    }
}
