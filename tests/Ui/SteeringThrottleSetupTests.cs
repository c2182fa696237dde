using System.Runtime.InteropServices;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.Views;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The steering, throttle/brake, mixing, AVC, ROSS and motorcycle screens, reached from the
    /// dashboard's setup page and edited as a user edits them: a slider's ends step its value by
    /// one. Plain values of the model reach the CP when a screen closes (the edits are stored).
    /// </summary>
    public class SteeringThrottleSetupTests
    {
        [DllImport("libsg3v2surface")]
        private static extern int getServoReverse(byte servo, out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getDualSteering(out byte enabled, out byte servo);

        [DllImport("libsg3v2surface")]
        private static extern int getIndependentBrake(out byte enabled, out byte servo);

        [DllImport("libsg3v2surface")]
        private static extern int getMOA(out byte enabled, out byte servo);

        [DllImport("libsg3v2surface")]
        private static extern int getROSS(out byte enabled, out byte servo);

        [DllImport("libsg3v2surface")]
        private static extern int getROSSOTFId(out ushort id);

        /// <summary>Whether the CP stand-in has the function on, and the servo it drives.</summary>
        private delegate int Assignment(out byte enabled, out byte servo);

        private static (bool, int) Cp(Assignment read)
        {
            read(out var enabled, out var servo);
            return (enabled == 1, servo);
        }

        private static Model CurrentModel => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        /// <summary>Taps once the view shows (the main screen hides its content for a moment).</summary>
        private static void Tap(AppSession app, string id, int index = 0)
        {
            var output = app.Host.Tap(id, index);
            for (int i = 0; i < 10 && output.EndsWith("is not visible"); i++)
            {
                app.Host.Wait(100);
                output = app.Host.Tap(id, index);
            }
            Assert.True(output == "", $"tap {id}: {output}\n{app.Host.Screen()}");
        }

        /// <summary>Opens a screen of the dashboard's setup page.</summary>
        private static void OpenSetup(AppSession app, string button)
        {
            Tap(app, "DashboardTabLayout", 1);
            Tap(app, button);
        }

        private static Slider Slider(AppSession app, string id) =>
            app.Host.CurrentActivity.FindViewById<Slider>((int)typeof(Resource.Id).GetField(id).GetValue(null));

        /// <summary>Touches the slider's right end (up) or left end (down): one step.</summary>
        private static void Step(AppSession app, string id, bool up)
        {
            var slider = Slider(app, id);
            Assert.Equal("", app.Host.Touch(id, up ? slider.Width - 5 : 5, slider.Height - 5));
        }

        [Fact]
        public void SteeringAndThrottleEditsAreStoredAndReachTheCp()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetup(app, "DashboardSetupSteering");
                Step(app, "SetupSteeringRateFront", false);
                Step(app, "ServoSpeedSlider", true);
                Tap(app, "CurveTypeSpinner", 1);
                Step(app, "ExpoRightSlider", true);
                Tap(app, "ChannelPropsReverse");
                app.Host.Back();

                OpenSetup(app, "DashboardSetupThrottleBrake");
                Step(app, "ThrottleRateSlider", false);
                Step(app, "SetupThrottleBrakeBrakeRateSlider", false);
                Step(app, "TCRampRateSlider", true);
                Tap(app, "AbsEnabledSwitch");
                app.Host.Back();

                var steering = CurrentModel.CurrentDriveMode.Steering;
                var throttle = CurrentModel.CurrentDriveMode.ThrottleBrake;
                Assert.Equal((99, ECurveType.Expo, 1), (steering.Rate, steering.CurveType, steering.Servo0Expo));
                Assert.True(CurrentModel.SteeringChannels[0].ReverseChannel);
                Assert.Equal((99, 99, true), (throttle.ThrottleRate, throttle.BrakeRate, throttle.AbsEnabled));

                Assert.Equal(99, app.Cp.GetSteeringRate());
                Assert.Equal(steering.ServoSpeed, app.Cp.GetServoSpeed(1));
                app.Cp.GetExpoCurveRates(1, out var right, out _);
                Assert.Equal(1, right);
                getServoReverse(1, out var reversed);
                Assert.Equal(1, reversed);
                Assert.Equal((99, 99), (app.Cp.GetThrottleRate(), app.Cp.GetBrakeRate()));
                Assert.Equal(throttle.TCRampRate, app.Cp.GetTractionRampRate());
            }

            using var again = new AppSession(home);
            OpenSetup(again, "DashboardSetupSteering");
            Assert.Contains("\"Expo\"", again.Host.Screen());
            Assert.Equal(99, Slider(again, "SetupSteeringRateFront").CurrentValue);
            Assert.Equal(1, Slider(again, "ExpoRightSlider").CurrentValue);
            Assert.Contains("ChannelPropsReverse \"\" checked", again.Host.Screen());
            again.Host.Back();
            OpenSetup(again, "DashboardSetupThrottleBrake");
            Assert.Equal(99, Slider(again, "SetupThrottleBrakeBrakeRateSlider").CurrentValue);
            Assert.Contains("AbsEnabledSwitch \"\" checked", again.Host.Screen());
            Assert.Equal(99, again.Cp.GetThrottleRate());
        }

        [Fact]
        public void MixingTakesAFreeAuxChannelWhoseSettingsFollowIt()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetup(app, "DashboardSetupSteering");
                Tap(app, "ChannelPropsReverse");
                app.Host.Back();
                OpenSetup(app, "DashboardSetupMixes");
                Tap(app, "MixesSteering");
                // Two servos: the second takes the first free aux channel; then aux channel 3.
                Tap(app, "MixTypeSpinner", 1);
                Assert.Equal((true, 1), (CurrentModel.GasDualServoSteering, CurrentModel.GasDualSteeringServoAuxChannel));
                Tap(app, "TargetSpinner", 3);
                Assert.Equal(3, CurrentModel.GasDualSteeringServoAuxChannel);
                // Sent when the screen closes (the edits are stored).
                app.Host.Back();
                Assert.Equal((true, 4), Cp(getDualSteering));

                // A dual brake takes aux channel 1, the first free one; aux channel 3 is not offered.
                Tap(app, "MixesThrottle");
                Tap(app, "MixTypeSpinner", 1);
                Assert.Equal((true, 1), (CurrentModel.IndependentBrake, CurrentModel.IndependentBrakeAuxChannel));
                Assert.Equal("TargetSpinner has no item 4", app.Host.Tap("TargetSpinner", 4));
                app.Host.Back();
                Assert.Equal((true, 2), Cp(getIndependentBrake));

                // Dual motors instead: the brake's channel is free again and the motors take it.
                Tap(app, "MixesThrottle");
                Tap(app, "MixTypeSpinner", 2);
                Step(app, "AwdFrontPowerDistributionSlider", false);
                app.Host.Back();
                Assert.Equal((false, true, 1), (CurrentModel.IndependentBrake, CurrentModel.DualElecMotors, CurrentModel.DualFrontMotorAuxChannel));
                Assert.False(Cp(getIndependentBrake).Item1);
                Assert.Equal((true, 2), Cp(getMOA));
                Assert.Equal(49, app.Cp.GetMoaRearRate());
                app.Host.Back();

                // The steering screen's second channel is the second servo's.
                OpenSetup(app, "DashboardSetupSteering");
                app.Host.Touch("ChannelPropsTabs", 1000, 25);
                Tap(app, "ChannelPropsReverse");
                app.Host.Back();
                Assert.True(CurrentModel.SteeringChannels.Single(c => c.ServoNumber == 4).ReverseChannel);
                getServoReverse(4, out var reversed);
                Assert.Equal(1, reversed);
                // The steering's own servo kept its settings.
                getServoReverse(1, out reversed);
                Assert.Equal(1, reversed);
            }

            using var again = new AppSession(home);
            Assert.Equal((true, 4), Cp(getDualSteering));
            Assert.Equal((true, 2), Cp(getMOA));
            OpenSetup(again, "DashboardSetupMixes");
            Tap(again, "MixesSteering");
            Assert.Contains("\"2 Servo\"", again.Host.Screen());
            Assert.Contains("\"Aux 3\"", again.Host.Screen());
        }

        /// <summary>Picks a control in the control selection dialog that a control button opens.</summary>
        private static void PickControl(AppSession app, string button, string control)
        {
            Tap(app, button);
            Tap(app, control);
            Tap(app, "DialogOkButton");
        }

        [Fact]
        public void AvcRossAndMotorcycleScreensEditTheModelAndTheCp()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                // The model setup makes the model a motorcycle with stability control and ROSS.
                OpenSetup(app, "DashboardShowModelSetup");
                Tap(app, "SubType_SLT_Basic");
                for (int page = 0; page < 20 && app.Host.Tap("FooterForwardButton") == ""; page++)
                {
                    app.Host.Tap("AvcActiveGroupOption1");
                    app.Host.Tap("RossActiveGroupOption1");
                    // ROSS on aux channel 4 (the third of the aux channel selectors).
                    app.Host.Tap("Btn4", 2);
                }
                // Saved, it goes on to the binding screen.
                Tap(app, "ModelSetupSaveButton");
                app.Host.Back();
                Assert.Equal((true, 5), Cp(getROSS));

                OpenSetup(app, "DashboardSetupAvc");
                Step(app, "SteeringGainSlider", true);
                Step(app, "PrioritySlider", false);
                app.Host.Back();
                OpenSetup(app, "DashboardSetupRoss");
                PickControl(app, "RossOtfButton", "TrimmerSelectAuxTrim1");
                app.Host.Back();
                OpenSetup(app, "DashboardSetupMotorcycle");
                Step(app, "ThrottleRateSlider", false);
                Tap(app, "ChannelPropsReverse");
                PickControl(app, "FrontBrakeTrimTrimmerButton", "TrimmerSelectCh3Trim");
                app.Host.Back();

                var avc = CurrentModel.CurrentDriveMode.AvcSettings;
                Assert.Equal((51, 49), (avc.SteeringGain, avc.Priority));
                Assert.Equal(Trimmer.AuxTrim1_Up, CurrentModel.RossOtfButton);
                app.Cp.GetAvcSettings(out var priority, out var steeringGain, out _);
                Assert.Equal((51, 49), (steeringGain, priority));
                getROSSOTFId(out var ross);
                Assert.Equal((ushort)ECPSIDS.kCPSID_LeftSmokeSelect, ross);
                // The front brake is aux channel 3's function.
                var frontBrake = CurrentModel.CurrentDriveMode.AuxFeatures.Single(a => a.AuxChannelNumber == 3);
                Assert.Equal((Trimmer.Ch3_Trim_Up, AuxBehavior.LimitRate), (frontBrake.InputOtfButton, frontBrake.AuxType));
                Assert.Equal(99, CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate);
                Assert.Equal(99, app.Cp.GetThrottleRate());
                getServoReverse(1, out var reversed);
                Assert.Equal(1, reversed);
            }

            using var again = new AppSession(home);
            OpenSetup(again, "DashboardSetupRoss");
            Assert.Contains("RossOtfButton \"Left Button (Up)\"", again.Host.Screen());
            again.Host.Back();
            OpenSetup(again, "DashboardSetupAvc");
            Assert.Equal(51, Slider(again, "SteeringGainSlider").CurrentValue);
            Assert.Contains("AvcEnabledSwitch \"\" checked", again.Host.Screen());
            again.Host.Back();
            OpenSetup(again, "DashboardSetupMotorcycle");
            Assert.Equal(99, Slider(again, "ThrottleRateSlider").CurrentValue);
            Assert.Contains("FrontBrakeTrimTrimmerButton \"Aux Trim", again.Host.Screen());
        }
    }
}
