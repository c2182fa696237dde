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
        private static extern int getTrimSteps(ushort id, byte driveMode, out byte steps);

        [DllImport("libsg3v2surface")]
        private static extern int getServoTravel(byte servo, out short subtrim, out short high, out short low);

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

        [DllImport("libsg3v2surface")]
        private static extern int getSteeringRateOTFId(out ushort id);

        [DllImport("libsg3v2surface")]
        private static extern int getThrottleRateOTFId(out ushort id);

        [DllImport("libsg3v2surface")]
        private static extern int getBrakeRateOTFId(out ushort id);

        [DllImport("libsg3v2surface")]
        private static extern int getExpoOTFId(ushort expoId, out ushort id);

        [DllImport("libsg3v2surface")]
        private static extern int getServoSpeedOTFId(byte servo, out ushort id);

        [DllImport("libsg3v2surface")]
        private static extern int getAWS(out byte enabled, out byte servo);

        [DllImport("libsg3v2surface")]
        private static extern int getAWSSettings(byte driveMode, out byte awsMode, out byte trim, out short right, out short left);

        [DllImport("libsg3v2surface")]
        private static extern int getChannelCurveType(ushort id, byte driveMode, out byte curveType);

        [DllImport("libsg3v2surface")]
        private static extern int getChannelCurve(ushort id, byte driveMode, out byte points, short[] x, short[] y);

        /// <summary>The control the CP stand-in took through a read-back of one control id.</summary>
        private delegate int ControlId(out ushort id);

        private static ECPSIDS Cp(ControlId read)
        {
            read(out var id);
            return (ECPSIDS)id;
        }

        /// <summary>Whether the CP stand-in has the function on, and the servo it drives.</summary>
        private delegate int Assignment(out byte enabled, out byte servo);

        private static (bool, int) Cp(Assignment read)
        {
            read(out var enabled, out var servo);
            return (enabled == 1, servo);
        }

        private static Model CurrentModel => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        /// <summary>Opens a screen of the dashboard's setup page.</summary>
        private static void OpenSetup(AppSession app, string button)
        {
            app.Tap("DashboardTabLayout", 1);
            app.Tap(button);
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
                app.Tap("CurveTypeSpinner", 1);
                Step(app, "ExpoRightSlider", true);
                app.Tap("ChannelPropsReverse");
                Step(app, "ChannelPropsSubtrimSlider", true);
                Step(app, "ChannelPropsHighSlider", false);
                PickControl(app, "ExpoOtfButton", "TrimmerSelectAuxTrim2");
                PickControl(app, "SetupSteeringRateTrimmer", "TrimmerSelectAuxTrim1");
                PickControl(app, "SpeedOtfButton", "TrimmerSelectAuxTrim3");
                app.Host.Back();

                OpenSetup(app, "DashboardSetupThrottleBrake");
                Step(app, "ThrottleRateSlider", false);
                Step(app, "SetupThrottleBrakeBrakeRateSlider", false);
                Step(app, "TCRampRateSlider", true);
                app.Tap("AbsEnabledSwitch");
                PickControl(app, "ThrottleRateOtfButton", "TrimmerSelectCh3Trim");
                PickControl(app, "BrakeRateOtfButton", "TrimmerSelectCh4Trim");
                app.Host.Back();

                var steering = CurrentModel.CurrentDriveMode.Steering;
                var throttle = CurrentModel.CurrentDriveMode.ThrottleBrake;
                Assert.Equal((99, ECurveType.Expo, 1), (steering.Rate, steering.CurveType, steering.Servo0Expo));
                Assert.True(CurrentModel.SteeringChannels[0].ReverseChannel);
                var channel = CurrentModel.SteeringChannels[0];
                Assert.Equal((1, 99), (channel.SubtrimValue, channel.HighPercent));
                Assert.Equal((99, 99, true), (throttle.ThrottleRate, throttle.BrakeRate, throttle.AbsEnabled));
                Assert.Equal((Trimmer.AuxTrim2_Up, Trimmer.AuxTrim1_Up, Trimmer.AuxTrim3_Up), (steering.ExpoOtfButton, steering.RateOtfButton, steering.SpeedOtfButton));
                Assert.Equal((Trimmer.Ch3_Trim_Up, Trimmer.Ch4_Trim_Up), (throttle.ThrottleRateOtfButton, throttle.BrakeRateOtfButton));

                Assert.Equal(99, app.Cp.GetSteeringRate());
                Assert.Equal(steering.ServoSpeed, app.Cp.GetServoSpeed(1));
                app.Cp.GetExpoCurveRates(1, out var right, out _);
                Assert.Equal(1, right);
                getServoReverse(1, out var reversed);
                Assert.Equal(1, reversed);
                getServoTravel(1, out var subtrim, out var high, out _);
                Assert.Equal((1, 99), (subtrim, high));
                Assert.Equal((99, 99), (app.Cp.GetThrottleRate(), app.Cp.GetBrakeRate()));
                Assert.Equal(throttle.TCRampRate, app.Cp.GetTractionRampRate());
                Assert.Equal(ECPSIDS.kCPSID_CenterSmokeSelect, Cp((out ushort id) => getExpoOTFId((ushort)ECPSIDS.kCPSID_SteeringExpo, out id)));
                Assert.Equal(ECPSIDS.kCPSID_LeftSmokeSelect, Cp(getSteeringRateOTFId));
                Assert.Equal(ECPSIDS.kCPSID_RightSmokeSelect, Cp((out ushort id) => getServoSpeedOTFId(1, out id)));
                Assert.Equal((ECPSIDS.kCPSID_AuxTrim, ECPSIDS.kCPSID_ServoCh4Trim), (Cp(getThrottleRateOTFId), Cp(getBrakeRateOTFId)));
            }

            using var again = new AppSession(home);
            OpenSetup(again, "DashboardSetupSteering");
            Assert.Contains("\"Expo\"", again.Host.Screen());
            Assert.Equal(99, Slider(again, "SetupSteeringRateFront").CurrentValue);
            Assert.Equal(1, Slider(again, "ExpoRightSlider").CurrentValue);
            Assert.Contains("ChannelPropsReverse \"\" checked", again.Host.Screen());
            Assert.Equal((1, 99), (Slider(again, "ChannelPropsSubtrimSlider").CurrentValue, Slider(again, "ChannelPropsHighSlider").CurrentValue));
            Assert.Contains("ExpoOtfButton \"Center Button (Up)\"", again.Host.Screen());
            Assert.Contains("SetupSteeringRateTrimmer \"Left Button (Up)\"", again.Host.Screen());
            Assert.Contains("SpeedOtfButton \"Right Button (Up)\"", again.Host.Screen());
            again.Host.Back();
            OpenSetup(again, "DashboardSetupThrottleBrake");
            Assert.Equal(99, Slider(again, "SetupThrottleBrakeBrakeRateSlider").CurrentValue);
            Assert.Contains("AbsEnabledSwitch \"\" checked", again.Host.Screen());
            Assert.Contains("ThrottleRateOtfButton \"Aux Trim (Up)\"", again.Host.Screen());
            Assert.Contains("BrakeRateOtfButton \"Channel 4 Trim (Up)\"", again.Host.Screen());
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
                app.Tap("ChannelPropsReverse");
                app.Host.Back();
                OpenSetup(app, "DashboardSetupMixes");
                app.Tap("MixesSteering");
                // Two servos: the second takes the first free aux channel; then aux channel 3.
                app.Tap("MixTypeSpinner", 1);
                Assert.Equal((true, 1), (CurrentModel.GasDualServoSteering, CurrentModel.GasDualSteeringServoAuxChannel));
                app.Tap("TargetSpinner", 3);
                Assert.Equal(3, CurrentModel.GasDualSteeringServoAuxChannel);
                // Sent when the screen closes (the edits are stored).
                app.Host.Back();
                Assert.Equal((true, 4), Cp(getDualSteering));

                // A dual brake takes aux channel 1, the first free one; aux channel 3 is not offered.
                app.Tap("MixesThrottle");
                app.Tap("MixTypeSpinner", 1);
                Assert.Equal((true, 1), (CurrentModel.IndependentBrake, CurrentModel.IndependentBrakeAuxChannel));
                Assert.Equal("TargetSpinner has no item 4", app.Host.Tap("TargetSpinner", 4));
                app.Host.Back();
                Assert.Equal((true, 2), Cp(getIndependentBrake));

                // Dual motors instead: the brake's channel is free again and the motors take it.
                app.Tap("MixesThrottle");
                app.Tap("MixTypeSpinner", 2);
                Step(app, "AwdFrontPowerDistributionSlider", false);
                app.Host.Back();
                Assert.Equal((false, true, 1), (CurrentModel.IndependentBrake, CurrentModel.DualElecMotors, CurrentModel.DualFrontMotorAuxChannel));
                Assert.False(Cp(getIndependentBrake).Item1);
                Assert.Equal((true, 2), Cp(getMOA));
                Assert.Equal(49, app.Cp.GetMoaRearRate());
                app.Host.Back();
                // In the aux list the motors' channel is inactive: its row opens nothing.
                OpenSetup(app, "DashboardSetupAuxSettings");
                app.Tap("AuxChannelList");
                Assert.DoesNotContain("AuxNameEditText", app.Host.Screen());
                app.Host.Back();

                // The steering screen's second channel is the second servo's.
                OpenSetup(app, "DashboardSetupSteering");
                app.Host.Touch("ChannelPropsTabs", 1000, 25);
                app.Tap("ChannelPropsReverse");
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
            again.Tap("MixesSteering");
            Assert.Contains("\"2 Servo\"", again.Host.Screen());
            Assert.Contains("\"Aux 3\"", again.Host.Screen());

            // The second servo's channel also has a control, so it leaves the list once another
            // channel is picked: the spinner shows the channel picked.
            again.Host.Back();
            CurrentModel.GetOrAddAuxChannelSettings(3).InputOtfButton = Trimmer.AuxTrim1_Up;
            again.Tap("MixesSteering");
            again.Tap("TargetSpinner", 3);
            Assert.Equal(4, CurrentModel.GasDualSteeringServoAuxChannel);
            Assert.Matches("Spinner TargetSpinner .*\n *TextView .*\"Aux 4\"", again.Host.Screen());
        }

        /// <summary>Touches the custom curve graph at a point of the curve (input, output in percent) of the half shown.</summary>
        private static void TouchCurve(AppSession app, int x, int y)
        {
            var graph = app.Host.CurrentActivity.FindViewById<ServoCustomCurveGraph>(Resource.Id.ServoCustomCurveGraph);
            // The graph's margins: 40 pixels each side, 25 above and below.
            Assert.Equal("", app.Host.Touch("ServoCustomCurveGraph", 40 + x * (graph.Width - 80) / 100, graph.Height - 25 - (y + 100) * (graph.Height - 50) / 200));
        }

        [Fact]
        public void AllWheelSteeringAndTheCustomCurveAreStoredAndReachTheCp()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetup(app, "DashboardSetupMixes");
                app.Tap("MixesSteering");
                // All-wheel steering: the rear servo takes the first free aux channel.
                app.Tap("MixTypeSpinner", 2);
                app.Tap("AwsModeSpinner", (int)EAWSMode.Symmetric);
                Step(app, "SetupSteeringMixingRateRear", false);
                app.Tap("MatchRearWheelTrim");
                app.Host.Back();
                app.Host.Back();

                // A custom steering curve: two points added between the centre and the end, the
                // first moved up and out, the second deleted; a concave shape.
                OpenSetup(app, "DashboardSetupSteering");
                app.Tap("CurveTypeSpinner", (int)ECurveType.Custom);
                TouchCurve(app, 50, 50);
                Step(app, "CustomSurveXSlider", true);
                Step(app, "CustomSurveYSlider", true);
                TouchCurve(app, 75, 75);
                Assert.Contains("DeletePointButton \"Delete P2\"", app.Host.Screen());
                app.Tap("DeletePointButtonClickable");
                app.Tap("CurveShapeConcave");
                app.Host.Back();

                Assert.Equal((true, 1), (CurrentModel.ElecAws, CurrentModel.ElecAwsRearServoAuxChannel));
                var steering = CurrentModel.CurrentDriveMode.Steering;
                Assert.Equal((EAWSMode.Symmetric, 99, true), (steering.AwsMode, steering.AwsRearRate, steering.MatchRearWheelTrim));
                Assert.Equal((ECurveType.Custom, CurveShape.Concave), (steering.CurveType, steering.CustomCurveShape));
                Assert.Equal("-100:-100 0:0 51:51 100:100", string.Join(" ", steering.CustomCurvePoints.OrderBy(p => p.X).Select(p => $"{p.X}:{p.Y}")));

                Assert.Equal((true, 2), Cp(getAWS));
                getAWSSettings(0, out var mode, out var trim, out var right, out var left);
                Assert.Equal(((byte)EAWSMode.Symmetric, (byte)EAWSTrim.MatchTrims, 99, -99), (mode, trim, (int)right, (int)left));
                getChannelCurveType((ushort)ECPSIDS.kCPSID_SteeringCurveSelect, 0, out var curveType);
                Assert.Equal((byte)ECurveType.Custom, curveType);
                var x = new short[7];
                var y = new short[7];
                getChannelCurve((ushort)ECPSIDS.kCPSID_SteeringCurveSelect, 0, out var points, x, y);
                Assert.Equal((byte)(4 | (byte)ECurvePoints._ECurve6OrMoreMask), points);
                Assert.Equal(new short[] { -100, 0, 51, 100, 0, 0, 0 }, x);
                Assert.Equal(new short[] { -100, 0, 51, 100, 0, 0, 0 }, y);
            }

            using var again = new AppSession(home);
            Assert.Equal((true, 2), Cp(getAWS));
            OpenSetup(again, "DashboardSetupMixes");
            again.Tap("MixesSteering");
            var screen = again.Host.Screen();
            Assert.Contains("\"AWS\"", screen);
            Assert.Contains("\"Symmetric\"", screen);
            Assert.Contains("MatchRearWheelTrim \"\" checked", screen);
            Assert.Equal(99, Slider(again, "SetupSteeringMixingRateRear").CurrentValue);
            // In rear mode the slider sets the steering rate, here to the rear rate's value.
            again.Tap("AwsModeSpinner", (int)EAWSMode.Rear);
            Step(again, "SetupSteeringMixingRateRear", false);
            Assert.Equal(99, CurrentModel.CurrentDriveMode.Steering.Rate);
            again.Host.Back();
            again.Host.Back();
            OpenSetup(again, "DashboardSetupSteering");
            Assert.Contains("CurveShapeConcave \"\" checked", again.Host.Screen());
            // The first point out from the centre is the one moved.
            TouchCurve(again, 51, 51);
            Assert.Equal((51, 51), ((int)Slider(again, "CustomSurveXSlider").CurrentValue, (int)Slider(again, "CustomSurveYSlider").CurrentValue));
            // Shown again, the panel selects the first point, in the graph and the sliders alike.
            again.Tap("CurveTypeSpinner", (int)ECurveType.Expo);
            again.Tap("CurveTypeSpinner", (int)ECurveType.Custom);
            Assert.Contains("DeletePointButton \"Delete P0\"", again.Host.Screen());
            Assert.Equal((0, 0), ((int)Slider(again, "CustomSurveXSlider").CurrentValue, (int)Slider(again, "CustomSurveYSlider").CurrentValue));

            // The drive mode changes while the steering screen shows, and back after it closed:
            // a later change of the AWS mode leaves the closed screen alone.
            again.Host.DriveMode(1);
            Assert.True(again.WaitFor(() => CurrentModel.CurrentDriveModeIndex == 1));
            again.Host.Back();
            again.Host.DriveMode(0);
            Assert.True(again.WaitFor(() => CurrentModel.CurrentDriveModeIndex == 0));
            OpenSetup(again, "DashboardSetupMixes");
            again.Tap("MixesSteering");
            again.Tap("AwsModeSpinner", (int)EAWSMode.Symmetric);
            Assert.Equal(EAWSMode.Symmetric, CurrentModel.CurrentDriveMode.Steering.AwsMode);
        }

        [Fact]
        public void ACustomCurveTakesNoMorePointsThanTheCpHolds()
        {
            using var app = new AppSession(setupDone: true);
            OpenSetup(app, "DashboardSetupThrottleBrake");
            app.Tap("CurveTypeSpinner", (int)ECurveType.Custom);
            // Each tap adds a point halfway between its neighbours: seven points in all.
            foreach (var input in new[] { 50, 25, 75, 12 })
            {
                TouchCurve(app, input, input);
            }
            TouchCurve(app, 62, 62);
            Assert.Contains("maximum number of points", app.Host.Screen());
            app.Tap("DialogOkButton");
            app.Host.Back();

            Assert.Equal(7, CurrentModel.CurrentDriveMode.ThrottleBrake.CustomCurvePoints.Count);
            var x = new short[7];
            var y = new short[7];
            getChannelCurve((ushort)ECPSIDS.kCPSID_ThrottleCurveSelect, 0, out var points, x, y);
            Assert.Equal(7, points);
            Assert.Equal(new short[] { -100, 0, 12, 25, 50, 75, 100 }, x);
        }

        /// <summary>Picks a control in the control selection dialog that a control button opens.</summary>
        private static void PickControl(AppSession app, string button, string control)
        {
            app.Tap(button);
            app.Tap(control);
            app.Tap("DialogOkButton");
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
                app.Tap("SubType_SLT_Basic");
                for (int page = 0; page < 20 && app.Host.Tap("FooterForwardButton") == ""; page++)
                {
                    app.Host.Tap("AvcActiveGroupOption1");
                    app.Host.Tap("RossActiveGroupOption1");
                    // ROSS on aux channel 4 (the third of the aux channel selectors).
                    app.Host.Tap("Btn4", 2);
                }
                // Saved, it goes on to the binding screen.
                app.Tap("ModelSetupSaveButton");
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
                app.Tap("ChannelPropsReverse");
                PickControl(app, "FrontBrakeTrimTrimmerButton", "TrimmerSelectCh3Trim");
                Step(app, "FrontBrakeTrimStepsSlider", true);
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
                getTrimSteps((ushort)ECPSIDS.kCPSID_AuxTrim, (byte)CurrentModel.CurrentDriveModeIndex, out var steps);
                Assert.Equal(frontBrake.TrimSteps, steps);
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
