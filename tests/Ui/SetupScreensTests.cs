using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidHost;
using PritaRen.Core;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.Activities.Telemetry;
using PritaRen.UI.Views;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// One app session on the dashboard of a device whose first run was done.
    /// </summary>
    public sealed class SetupScreensSession : IDisposable
    {
        public SetupScreensSession()
        {
            App = new AppSession(setupDone: true);
            // Resolved once: the tests edit this instance directly, and the setup page shows the
            // edits once rebuilt.
            Model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
        }

        public AppSession App { get; }
        public Model Model { get; }

        public void Dispose() => App.Dispose();
    }

    /// <summary>
    /// Each setup screen, opened from the dashboard's setup page, shows what the current model
    /// holds; back returns to the screen it was opened from.
    /// </summary>
    public class SetupScreensTests : IClassFixture<SetupScreensSession>
    {
        /// <summary>
        /// The session is shared by every test of the class, in any order; a test that changes what
        /// the others see undoes it in finally.
        /// </summary>
        private readonly SetupScreensSession _session;

        public SetupScreensTests(SetupScreensSession session)
        {
            _session = session;
        }

        private Host Host => _session.App.Host;
        private Model Model => _session.Model;

        private T View<T>(int id) where T : View => Host.CurrentActivity.FindViewById<T>(id);

        /// <summary>The item a spinner of the screen shows.</summary>
        private static string Shown(string screen, string spinner) =>
            Regex.Match(screen, spinner + @" visible enabled\n\s*TextView \S+ ""([^""]*)""").Groups[1].Value;

        /// <summary>
        /// Shows the setup page built anew (a screen opened and closed rebuilds the dashboard), so
        /// that it offers the screens for the model as it is now.
        /// </summary>
        private void ShowSetupPage()
        {
            // Up to four back presses, 300 ms apart, to get from any screen back to the dashboard.
            for (int i = 0; i < 4 && !Host.Screen().Contains("DashboardTabLayout"); i++)
            {
                Host.Back();
                Host.Wait(300);
            }
            Host.Wait(300);
            Host.Tap("DashboardTabLayout", 1);
            Host.Wait(200);
            Open("DashboardSetupTimers");
            Back();
        }

        /// <summary>Taps a view of the screen showing and returns the screen that follows.</summary>
        private string Open(string id)
        {
            // Tap returns an empty string when the view could be tapped, a message such as "not
            // visible" when not.
            Assert.Equal("", Host.Tap(id));
            Host.Wait(300);
            return Host.Screen();
        }

        /// <summary>The back key; checks the screen it returns to shows that view.</summary>
        private void Back(string shown = "DashboardSetupTimers")
        {
            Host.Back();
            _session.App.WaitFor(() => Host.Screen().Contains(shown));
            // The wait returns on timeout too; this assertion makes that a failure.
            Assert.Contains(shown, Host.Screen());
        }

        [Fact]
        public void ChannelScreensShowTheDriveModesSettingsAndTheirControls()
        {
            Model.CurrentDriveMode.Steering.Rate = 73;
            Model.CurrentDriveMode.Steering.TrimMode = TrimTypes.Common;
            Model.CurrentDriveMode.Steering.RateOtfButton = Trimmer.Ch3_Trim_Down;
            Model.CurrentDriveMode.ThrottleBrake.BrakeRate = 64;
            Model.GetOrAddAuxChannelSettings(1).Name = "Winch";
            ShowSetupPage();

            var screen = Open("DashboardSetupSteering");
            Assert.Equal(73, View<Slider>(Resource.Id.SetupSteeringRateFront).CurrentValue);
            Assert.Contains("TrimModeCommon \"\" checked", screen);
            Assert.Contains("SetupSteeringRateTrimmer \"Aux Trim (Down)\"", screen);
            // The control's dialog opens on the control assigned, its direction showing.
            screen = Open("SetupSteeringRateTrimmer");
            Assert.Contains("TrimmerSelectCh3TrimDirection \"\" unchecked visible", screen);
            Assert.Contains("TrimmerSelectCh1TrimDirection \"\" checked gone", screen);
            // Cancel closes the dialog and leaves the control assigned as it was.
            Open("DialogCancelButton");
            Back();

            Open("DashboardSetupThrottleBrake");
            Assert.Equal(64, View<Slider>(Resource.Id.SetupThrottleBrakeBrakeRateSlider).CurrentValue);
            Back();

            // The aux list names the channels by their defaults; the aux screen shows the name given.
            screen = Open("DashboardSetupAuxSettings");
            // Aux 1 is listed as channel 3.
            Assert.Contains("\"3: Aux 1\"", screen);
            screen = Open("AuxChannelList");
            Assert.Contains("AuxNameEditText \"Winch\"", screen);
            // Back from the aux screen returns to the aux list first, then to the setup page.
            Back("AuxChannelList");
            Back();
        }

        [Fact]
        public void MixScreensShowTheModelsMixesAndMixingFunctions()
        {
            Model.Mixes.Add(new Mix { Name = "Brake mix", MixRight = 40 });
            // Dual servo steering on aux 2 and the independent brake on aux 3 show as the steering
            // and throttle mixing functions.
            Model.GasDualServoSteering = true;
            Model.GasDualSteeringServoAuxChannel = 2;
            Model.IndependentBrake = true;
            Model.IndependentBrakeAuxChannel = 3;
            ShowSetupPage();

            var screen = Open("DashboardSetupMixes");
            Assert.Contains("\"Brake mix\"", screen);
            screen = Open("MixesList");
            Assert.Contains("MixNameText \"Brake mix\"", screen);
            Assert.Equal(40, View<Slider>(Resource.Id.MixMixRightSlider).CurrentValue);
            Back("MixesAddNew");

            screen = Open("MixesSteering");
            Assert.Equal("2 Servo", Shown(screen, "MixTypeSpinner"));
            Assert.Equal("Aux 2", Shown(screen, "TargetSpinner"));
            Back("MixesAddNew");
            screen = Open("MixesThrottle");
            Assert.Equal("Dual Brake", Shown(screen, "MixTypeSpinner"));
            Assert.Equal("Aux 3", Shown(screen, "TargetSpinner"));
            Back("MixesAddNew");
            Back();
        }

        [Fact]
        public void TimerAndAudioScreensShowTheModelsEvents()
        {
            Model.Timer2Settings.Duration = new TimeSpan(0, 7, 30);
            Model.Timer2Settings.Type = TimerType.Repeating;
            Model.Timer3Settings.Enabled = false;
            Model.AudioEventSettings.SwitchReports.Add(new SwitchReport
            {
                EventId = (int)Trimmer.Ch3_Trim_Up,
                Enable = true,
                Entries = { new IContent { type = AlertNotificationType.Voice, data = "Winch out" }, new IContent { type = AlertNotificationType.Voice, data = "Winch in" } },
            });
            Model.AudioEventSettings.TelemetryWarnings.Add(new TelemetryWarning
            {
                EventId = (int)TeleAttributes.BatVoltage,
                Enable = true,
                Content = new IContent { type = AlertNotificationType.Voice, data = "Battery low" },
                Trigger = new WarningTrigger { ComparableState = CompareableState.LessThan, Threshold = 4.8f },
            });
            ShowSetupPage();

            var screen = Open("DashboardSetupTimers");
            // 7:30 is shown in two fields, minutes and seconds.
            Assert.Contains("SetupTimersTimer2Minutes \"7\"", screen);
            Assert.Contains("SetupTimersTimer2Seconds \"30\"", screen);
            Assert.Contains("Timer2Repeating \"\" checked", screen);
            Back();

            screen = Open("DashboardSetupAlerts");
            Assert.Contains("Timer3EnabledSwitch \"\" unchecked", screen);
            Back();

            screen = Open("DashboardSetupAudioEvents");
            Assert.Contains("\"Aux Trim\"", screen);
            screen = Open("ReportList");
            Assert.Contains("InputBtn \"Aux Trim (Up)\"", screen);
            Assert.Contains("\"Winch out\"", screen);
            Back("ReportAddNew");

            // The touch on the tab strip switches to the warnings tab, where the list of warnings
            // is.
            Host.Touch("ContentTabs", 960, 20);
            screen = Open("WarningList");
            // The voltage warning is listed by its display name.
            Assert.Contains("InputAttribute \"Batt 1 Voltage\"", screen);
            Assert.Contains("WarningThreshold \"4.8\"", screen);
            Back("WarningAddNew");
            Back();
        }

        [Fact]
        public void ModelScreensShowTheModelsSettings()
        {
            Model.CurrentDriveMode.Name = "Sport";
            Model.BindingType = EBindType.DSMX;
            Model.FrameRate = EFrameRate.FrameRate22ms;
            Model.LightbarSettings.Color0Hex = "#00FF00";
            Model.LaunchSettings.SelectedCurve = 2;
            Model.AvcActive = true;
            Model.CurrentDriveMode.AvcSettings.SteeringGain = 35;
            Model.RossActive = true;
            Model.RossOtfButton = Trimmer.Ch3_Trim_Up;
            Model.Timer1Settings.OtfButton = Trimmer.Ch4_Trim_Up;
            var lights = Model.GetOrAddAuxChannelSettings(4);
            lights.Name = "Lights";
            lights.InputOtfButton = Trimmer.Knob;
            ShowSetupPage();

            var screen = Open("DashboardSetupDriveModes");
            Assert.Contains("\"Sport\"", screen);
            Back();

            screen = Open("DashboardSetupBinding");
            Assert.Contains("BindingProtocolText \"DSMX\"", screen);
            Assert.Equal("22 ms", Shown(screen, "BindingFrameRateSpinner"));
            Back();

            Open("DashboardSetupLights");
            Assert.Equal(Android.Graphics.Color.ParseColor("#00FF00"), ((ColorDrawable)View<ImageView>(Resource.Id.LightbarColor).Background).Color);
            Back();

            screen = Open("DashboardSetupLaunchControl");
            Assert.Contains("CurveLabel \"Curve: 2\"", screen);
            Back();

            Open("DashboardSetupAvc");
            Assert.Equal(35, View<Slider>(Resource.Id.SteeringGainSlider).CurrentValue);
            Back();

            screen = Open("DashboardSetupRoss");
            Assert.Contains("RossOtfButton \"Aux Trim (Up)\"", screen);
            Back();

            screen = Open("DashboardSetupMappings");
            // Aux channel 4 is listed as AX4, with the name given on the line after it.
            Assert.Matches(@"MappingsItemId ""AX4"".*\n\s*TextView MappingsItemDescription ""Lights""", screen);
            // A timer's control shows up in the mappings under the timer's name.
            Assert.Contains("\"Timer 1\"", screen);
            Back();
        }

        [Fact]
        public void TelemetryScreensShowTheModelsSettingsAndTheTextReceived()
        {
            Model.RxVoltageTelemetrySettings.MaxValue = 7.4f;
            var panel = new TelemetryPanel<SensorGaugeModel> { Name = "Race" };
            panel.Resize();
            panel.SetCellMap(0, 0, new SensorGaugeModel { Name = "Receiver", Gauge = GaugeType.Bar, InputType = GaugeInputType.RxVoltage });
            // Inserted first, so its cell (0, 0) is the one shown as previewRow1Col1; rows and
            // columns count from 1 there.
            Model.GaugePanels.Insert(0, panel);
            ShowSetupPage();

            var screen = Open("DashboardSetupTelemetry");
            Assert.Contains("TelemetryRxBattMax \"7.4\"", screen);
            Back();

            screen = Open("DashboardSetupTelemetryGauges");
            Assert.Contains("\"Race\"", screen);
            screen = Open("PanelsList");
            Assert.Contains("panelNameEdit \"Race\"", screen);
            screen = Open("previewRow1Col1");
            Assert.IsType<GaugeConfigurationActivity>(Host.CurrentActivity);
            Assert.Contains("gaugeNameEditText \"Receiver\"", screen);
            // Back from the gauge returns to the panel, then to the panel list.
            Back("panelNameEdit");
            Back("PanelsAddNew");
            Back();

            // A text generator's lines: the setup page offers its screen by the title line.
            _session.App.SendTelemetry(new[] { TextLine(0, "ESC setup"), TextLine(1, "Cells 4") });
            var monitor = Globals.IoC.Resolve<MonitorStatus>();
            // Up to 30 waits of 100 ms, until the line has arrived and the setup page offers the
            // screen by its title.
            for (int i = 0; i < 30 && !(monitor.TextGenData.Line(1) == "Cells 4" && Host.Screen().Contains("DashboardSetupTextGen \"ESC setup\" visible")); i++)
            {
                Host.Wait(100);
            }
            screen = Open("DashboardSetupTextGen");
            Assert.Contains("lblLine1 \"Cells 4\"", screen);
            Back();
        }

        [Fact]
        public void DashboardPagesComeInTheirOrderAsTheModelAndTelemetryOfferThem()
        {
            // A launch start control is what makes the Launch page appear.
            Model.LaunchSettings.StartOtfButton = Trimmer.Ch4_Trim_Up;
            var pit = new TelemetryPanel<SensorGaugeModel> { Name = "Pit" };
            Model.GaugePanels.Add(pit);
            try
            {
                ShowSetupPage();
                Assert.Contains("[Dashboard | Setup | Launch | Monitor", Host.Screen());

                _session.App.SendTelemetry(new[] { TextLine(0, "ESC setup") });
                var monitor = Globals.IoC.Resolve<MonitorStatus>();
                // The Telemetry page is only offered once telemetry is active.
                for (int i = 0; i < 30 && !monitor.TelemetryIsActive; i++)
                {
                    Host.Wait(100);
                }
                ShowSetupPage();
                var tabs = Host.Screen();
                Assert.Contains("[Dashboard | Setup | Launch | Monitor | Telemetry | ", tabs);
                // Gauge panels come after the Telemetry page.
                Assert.True(tabs.IndexOf("Pit") > tabs.IndexOf("Telemetry"));
            }
            finally
            {
                // Put back for the other tests of the shared session.
                Model.LaunchSettings.StartOtfButton = Trimmer.None;
                Model.GaugePanels.Remove(pit);
                ShowSetupPage();
            }
        }

        [Fact]
        public void VirtualSwitchesScreenShowsTheSwitchesWhereTheFeatureIsOn()
        {
            // This model's features turn virtual switches off; the screen is reached with them on.
            var features = (IXSurfaceApp.IXSurfaceAppFeatures)Globals.Features;
            features.VirtualSwitchesSupported = true;
            try
            {
                Model.VirtualSwitches.Add(new VirtualSwitch { ID = 1, ShortName = "Horn" });
                _session.App.Cp.SetVSwitchPosition(1, 2);
                ShowSetupPage();

                var screen = Open("DashboardSetupVirtualSwitches");
                Assert.Contains("TitleLabel \"Horn\"", screen);
                Assert.Contains("RadioButton2 \"\" checked", screen);
                // A switch added takes the first free id; a position picked reaches the CP.
                Open("VirtualSwitchesAddNew");
                // Ids are not kept sorted: the new switch takes the free id 0 and follows the one
                // with id 1.
                Assert.Equal(new[] { 1, 0 }, Model.VirtualSwitches.Select(v => v.ID));
                // Row 1 is the switch with id 0, and the CP keeps positions by switch id.
                Assert.Equal("", Host.Tap("RadioButton3", 1));
                Assert.Equal(3, _session.App.Cp.GetVSwitchPosition(0));
                Assert.Equal("", Host.Tap("RadioButton4"));
                Assert.Equal(4, _session.App.Cp.GetVSwitchPosition(1));
                Back();
            }
            finally
            {
                features.VirtualSwitchesSupported = false;
                Model.VirtualSwitches.Clear();
                ShowSetupPage();
            }
        }

        /// <summary>A text generator's line as the CP stand-in sends it: the line number, then its text.</summary>
        private static byte[] TextLine(byte line, string text)
        {
            // 17 bytes: the id in bytes 0 and 1, the line number in byte 3, the text from byte 4.
            // The text fits 13 bytes; a longer one makes CopyTo throw.
            var record = new byte[17];
            record[0] = record[1] = (byte)ETelemetryId.TELEM_TEXTGEN;
            record[3] = line;
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(record, 4);
            return record;
        }
    }

    /// <summary>
    /// The rules the setup screens rest on, each in a session of its own: the first-run wizard's
    /// pages, and the main screen's back stack.
    /// </summary>
    public class SetupNavigationTests
    {
        /// <summary>The wizard page showing.</summary>
        private static string Page(Host host)
        {
            // The page showing is the only visible scroll layout; an empty string means none
            // matched.
            return Regex.Match(host.Screen(), @"LinearLayout (Scroll\w+) visible").Groups[1].Value;
        }

        private static string Next(Host host)
        {
            Assert.Equal("", host.Tap("FooterForwardButton"));
            return Page(host);
        }

        private static string Previous(Host host)
        {
            Assert.Equal("", host.Tap("FooterBackButton"));
            return Page(host);
        }

        [Fact]
        public void WizardSkipsPagesThatDoNotApplyAndAMotorcycleGetsItsOwnSetupScreen()
        {
            // The overlay pages, which follow the first run, are not what this test is about.
            Android.Provider.Settings.OverlayPermitted = true;
            try
            {
                using var app = new AppSession();
                var host = app.Host;
                host.Wait(500);
                Assert.Equal("", host.Text("UserNameText", "Sam"));
                Assert.Equal("", host.Tap("ShowNextPageBtn"));
                Assert.Equal("", host.Tap("SubType_SLT_Basic"));
                Assert.Equal("ScrollModelName", Next(host));
                Assert.Equal("ScrollChannelCount", Next(host));
                Assert.Equal("ScrollAVC", Next(host));
                Assert.Equal("ScrollGasElectric", Next(host));

                // Electric: the motor pages; a function's servo page only while the function is on.
                Assert.Equal("ScrollReverse", Next(host));
                Assert.Equal("ScrollFrontRearMotors", Next(host));
                Assert.Equal("ScrollElecSteering", Next(host));
                Assert.Equal("ScrollFrontRearMotors", Previous(host));
                Assert.Equal("ScrollReverse", Previous(host));
                Assert.Equal("ScrollGasElectric", Previous(host));

                // Gas: none of the electric pages, the gas steering pages instead.
                host.Tap("PowerGroupOption0");
                Assert.Equal("ScrollReverse", Next(host));
                Assert.Equal("ScrollROSS", Next(host));
                Assert.Equal("ScrollThrottleBrake", Next(host));
                Assert.Equal("ScrollGasSteering", Next(host));
                Assert.Equal("ScrollMappingsConfirmation", Next(host));
                Assert.Equal("ScrollGasSteering", Previous(host));
                // Dual servo steering on adds its servo page, which the path had skipped before.
                host.Tap("GasDualServoSteeringGroupOption1");
                Assert.Equal("ScrollGasSteeringServo", Next(host));
                Assert.Equal("ScrollMappingsConfirmation", Next(host));
                Assert.Equal("ScrollGoToBinding", Next(host));
                host.Tap("ModelSetupSaveButton");
                host.Wait(300);
                Assert.Contains("BindingButton", host.Screen());

                // Binding comes next; back from it is the setup page, which offers the motorcycle setup.
                var model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
                // Changed in code after the wizard, so the motorcycle screen must read the model
                // rather than the wizard's choices.
                model.CurrentDriveMode.ThrottleBrake.ThrottleRate = 80;
                model.GetAuxChannelSettings(2).InputOtfButton = Trimmer.Knob;
                host.Back();
                host.Wait(500);
                var screen = host.Screen();
                Assert.Contains("DashboardSetupMotorcycle \"\" visible", screen);
                // A motorcycle gets its own screen in place of the steering and mixes screens.
                Assert.Contains("DashboardSetupSteering \"\" gone", screen);
                Assert.Contains("DashboardSetupMixes \"\" gone", screen);
                Assert.Equal("", host.Tap("DashboardSetupMotorcycle"));
                host.Wait(300);
                Assert.Equal(80, host.CurrentActivity.FindViewById<Slider>(Resource.Id.ThrottleRateSlider).CurrentValue);
                Assert.Contains("FlywheelESCTrimmerButton \"Knob\"", host.Screen());
            }
            finally
            {
                Android.Provider.Settings.OverlayPermitted = false;
            }
        }

        [Fact]
        public void ScreensBackButtonReturnsToTheSetupPageAndTheDashboardButtonClearsTheStack()
        {
            using var app = new AppSession(setupDone: true);
            var host = app.Host;
            host.Wait(300);
            host.Tap("DashboardTabLayout", 1);
            host.Wait(200);

            // A screen's own back button goes where the back key goes.
            Assert.Equal("", host.Tap("DashboardSetupLaunchControl"));
            host.Wait(300);
            Assert.Equal("", host.Tap("FooterBackButton"));
            host.Wait(300);
            Assert.Contains("DashboardSetupTimers", host.Screen());

            // The dashboard button shows the home page with nothing left to go back to: back there
            // leaves the app running in the background.
            Assert.Equal("", host.Tap("DashboardSetupLaunchControl"));
            host.Wait(300);
            Assert.Equal("", host.Tap("FooterDashboardButton"));
            host.Wait(300);
            Assert.Contains("DashboardHomeSteeringRate", host.Screen());
            // Back returns no error, and the activity is not finishing: with nothing to return to,
            // the app stays running.
            Assert.Equal("", host.Back());
            host.Wait(300);
            Assert.False(host.CurrentActivity.IsFinishing);
            Assert.Contains("DashboardHomeSteeringRate", host.Screen());
        }
    }
}
