using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidHost;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Tests.App;
using PritaRen.UI;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The binding, lights, launch control and telemetry setup screens, opened from the
    /// dashboard's setup page: each edit lands in the model, is there after a restart, and
    /// reaches the CP stand-in.
    /// </summary>
    public class BindLightsLaunchTelemetrySetupTests
    {
        [DllImport("libsg3v2surface")]
        private static extern int getFrameRate(out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getLightbarColor(byte colorIdx, out byte red, out byte green, out byte blue, out byte brightness);

        [DllImport("libsg3v2surface")]
        private static extern int getLaunchStartId(out ushort value);

        [DllImport("libsg3v2surface")]
        private static extern int getLaunchCurveSelectManual(out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getLaunchBoost(out short value);

        [DllImport("libsg3v2surface")]
        private static extern int getLaunchCurve(byte curveIdx, out byte stepsActive, out uint speed);

        [Fact]
        public void EditsLandInTheModelAreStoredAndReachTheCp()
        {
            string home;
            (ushort, short) cpLaunch;
            using (var app = new AppSession(setupDone: true))
            {
                var host = app.Host;
                home = host.HomeDirectory;
                SetupPage.Show(host);
                // This model's features turn virtual switches off: the setup page doesn't offer them.
                Assert.Contains("DashboardSetupVirtualSwitches \"\" gone", host.Screen());

                // Binding: the frame rate picked; a bind begun, then aborted.
                SetupPage.Open(host, "DashboardSetupBinding");
                Assert.Equal("", host.Tap("BindingFrameRateSpinner", 2));
                Assert.Equal("", host.Tap("BeginButton"));
                Assert.Contains("BeginButton \"\" gone", host.Screen());
                Assert.Equal("", host.Tap("BindingButton"));
                Assert.Contains("BeginButton \"\" visible", host.Screen());
                SetupPage.Back(host);

                // Lights: the lightbar on in red, the flashlight on.
                SetupPage.Open(host, "DashboardSetupLights");
                Assert.Equal("", host.Tap("LightbarSwitch"));
                SetupPage.Open(host, "LightbarColorButton");
                Assert.Equal("", host.Tap("colorsContentArea"));
                Assert.Equal("", host.Tap("DialogOkButton"));
                host.Wait(200);
                Assert.Equal(Android.Graphics.Color.ParseColor("#FF0000"), ((ColorDrawable)SetupPage.View<ImageView>(host, Resource.Id.LightbarColor).Background).Color);
                Assert.Equal("", host.Tap("FlashlightSwitch"));
                Assert.True(app.Cp.GetFlashlightState());
                // Auto-off: the flashlight off after a minute, the lightbar after five.
                Assert.Contains("The flashlight turns off after 1 minute.", host.Tap("FlashlightOffAfterSpinner", 1));
                Assert.Contains("The lightbar turns off after 5 minutes.", host.Tap("LightbarOffAfterSpinner", 2));
                var lights = Globals.IoC.Resolve<LightingManager>();
                Assert.Equal((LightingTimeout.OneMinute, LightingTimeout.FiveMinutes), (lights.GetCurrentFlashlightTimer(), lights.GetCurrentLightbarTimer()));
                SetupPage.Back(host);

                // Launch control: a start control through the control dialog, curve 2.
                SetupPage.Open(host, "DashboardSetupLaunchControl");
                SetupPage.Open(host, "StartOtfButton");
                Assert.Equal("", host.Tap("TrimmerSelectCh4Trim"));
                Assert.Equal("", host.Tap("DialogOkButton"));
                host.Wait(200);
                Assert.Contains("StartOtfButton \"Channel 4 Trim\"", host.Screen());
                Assert.Equal("", host.Tap("ActiveCurveSpinner", 2));
                // Boost: a control, then a step up on its slider; a step on curve 2's speed.
                SetupPage.Open(host, "BoostOtfButton");
                Assert.Equal("", host.Tap("TrimmerSelectCh2Trim"));
                Assert.Equal("", host.Tap("DialogOkButton"));
                host.Wait(200);
                Assert.Equal("", host.Touch("BoostSlider", 1270, 20));
                Assert.Equal("", host.Touch("TimeSlider", 1270, 20));
                // A tap on the curve between its two points adds a point there; a step up on its power.
                Assert.Equal("", host.Touch("LaunchCurveGraph", 500, 150));
                Assert.Contains("CustomSurveYSlider visible enabled", host.Screen());
                Assert.Equal("", host.Touch("CustomSurveYSlider", 1270, 20));
                SetupPage.Back(host);

                // Telemetry: the receiver battery's range and the RPM's top.
                SetupPage.Open(host, "DashboardSetupTelemetry");
                Assert.Equal("", host.Text("TelemetryRxBattMin", "4.8"));
                Assert.Equal("", host.Text("TelemetryRxBattMax", "8.4"));
                Assert.Equal("", host.Text("TelemetryRpmMax", "42000"));
                SetupPage.Back(host);

                // Gauge panels: a new panel named, two rows, its first gauge on the receiver battery.
                SetupPage.Open(host, "DashboardSetupTelemetryGauges");
                Assert.Equal("", host.Tap("PanelsAddNew"));
                SetupPage.Open(host, "PanelsList");
                Assert.Equal("", host.Text("panelNameEdit", "Race"));
                Assert.Equal("", host.Tap("layout_2x1_image"));
                SetupPage.Open(host, "previewRow1Col1");
                Assert.Equal("", host.Text("gaugeNameEditText", "Receiver"));
                SetupPage.Open(host, "sensorTypeSpinner");
                Assert.Equal("", host.Tap("SpinnerOptions", 5));
                host.Wait(300);
                Assert.Contains("AirWareSpinnerText \"RX Voltage\"", host.Screen());
                SetupPage.Open(host, "BackButton");
                host.Back();
                host.Wait(300);
                Assert.Contains("\"Race\"", host.Screen());
                SetupPage.Back(host);

                var model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
                cpLaunch = AssertEdited(model);

                // The CP loses them; the next start sends them again.
                app.Cp.SetFrameRate(EFrameRate.FrameRate11ms);
                app.Cp.SetLightbarColor(0, 0, 0, 0, 0);
                app.Cp.SetLaunchStartId(Trimmer.None);
                app.Cp.SetLaunchCurveSelectManual(0);
                app.Cp.SetLaunchBoostPercent(0);
                app.Cp.SetLaunchCurveSpeed(2, 0);
            }
            using (var app = new AppSession(home))
            {
                Assert.Equal(cpLaunch, AssertEdited(Globals.IoC.Resolve<SystemSettings>().CurrentModel));
            }
        }

        /// <summary>Checks the edits in the model and the CP stand-in; returns the CP's launch start control and boost.</summary>
        private static (ushort, short) AssertEdited(Model model)
        {
            Assert.Equal(EFrameRate.FrameRate22ms, model.FrameRate);
            getFrameRate(out var frameRate);
            Assert.Equal((byte)EFrameRate.FrameRate22ms, frameRate);

            Assert.True(model.LightbarSettings.Enabled);
            Assert.Equal(Android.Graphics.Color.ParseColor("#FF0000"), Android.Graphics.Color.ParseColor(model.LightbarSettings.Color0Hex));
            getLightbarColor(0, out var red, out var green, out var blue, out var brightness);
            Assert.Equal((255, 0, 0, 255), (red, green, blue, brightness));

            Assert.Equal(2, model.LaunchSettings.SelectedCurve);
            getLaunchCurveSelectManual(out var curve);
            Assert.Equal(2, curve);
            Assert.Equal(Trimmer.Ch4_Trim_Up, (Trimmer)((int)model.LaunchSettings.StartOtfButton & ~1));
            getLaunchStartId(out var startId);
            Assert.NotEqual(0, startId);
            Assert.Equal(Trimmer.Ch2_Trim_Up, (Trimmer)((int)model.LaunchSettings.BoostOtfButton & ~1));
            Assert.Equal(1, model.LaunchSettings.BoostPercent);
            getLaunchBoost(out var boost);
            Assert.NotEqual(0, boost);
            Assert.NotEqual(SpeedUtils.DefaultLaunchSpeed, model.LaunchSettings.LaunchSpeed(2));
            Assert.Equal(new[] { (0, 0), (50, 51), (100, 100) }, model.LaunchSettings.LaunchCurve(2).OrderBy(p => p.X).Select(p => (p.X, p.Y)));
            getLaunchCurve(2, out var steps, out var speed);
            Assert.Equal((3, model.LaunchSettings.LaunchSpeed(2)), (steps, (int)speed));

            Assert.Equal((4.8f, 8.4f), (model.RxVoltageTelemetrySettings.MinValue, model.RxVoltageTelemetrySettings.MaxValue));
            Assert.Equal(42000f, model.RpmTelemetrySettings.MaxValue);

            var panel = model.GaugePanels.Single(p => p.Name == "Race");
            Assert.Equal(2, panel.RowCount);
            Assert.Equal(("Receiver", GaugeInputType.RxVoltage), (panel.CellMap(0, 0).Name, panel.CellMap(0, 0).InputType));
            return (startId, boost);
        }
    }

    /// <summary>One app session on the dashboard, shared by the rule tests.</summary>
    public sealed class BindTelemetryRulesSession : IDisposable
    {
        public BindTelemetryRulesSession()
        {
            App = new AppSession(setupDone: true);
        }

        public AppSession App { get; }

        public void Dispose() => App.Dispose();
    }

    /// <summary>
    /// The rules the binding and telemetry setup screens rest on: the frame rates offered and the
    /// one the CP gets, and the telemetry ranges typed.
    /// </summary>
    public class BindTelemetryRulesTests : IClassFixture<BindTelemetryRulesSession>
    {
        private readonly BindTelemetryRulesSession _session;

        public BindTelemetryRulesTests(BindTelemetryRulesSession session)
        {
            _session = session;
        }

        private Host Host => _session.App.Host;

        private static Model Model => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        [DllImport("libsg3v2surface")]
        private static extern int getFrameRate(out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getLaunchStartId(out ushort value);

        [Fact]
        public void EveryFrameRateIsOfferedAndOneNotKnownBecomes11ms()
        {
            Model.FrameRate = (EFrameRate)7;
            SetupPage.Show(Host);
            SetupPage.Open(Host, "DashboardSetupBinding");
            var spinner = SetupPage.View<Spinner>(Host, Resource.Id.BindingFrameRateSpinner);
            Assert.Equal(new[] { "5.5 ms", "11 ms", "22 ms", "SLT" }, Enumerable.Range(0, spinner.Adapter.Count).Select(i => ((BaseAdapter)spinner.Adapter).GetItem(i).ToString()));
            Assert.Equal(1, spinner.SelectedItemPosition);
            Assert.Equal(EFrameRate.FrameRate11ms, Model.FrameRate);

            // The rate picked is the one the CP binds at.
            Assert.Equal("", Host.Tap("BindingFrameRateSpinner", 3));
            Assert.Equal("", Host.Tap("BeginButton"));
            getFrameRate(out var frameRate);
            Assert.Equal((byte)EFrameRate.FrameRateSLT, frameRate);
            Host.Wait(500);
            SetupPage.Back(Host);
            Assert.Equal(EFrameRate.FrameRateSLT, Model.FrameRate);
        }

        [Fact]
        public void AControlInUseIsTakenOnlyWhenTheUserAgrees()
        {
            Model.Timer1Settings.OtfButton = Trimmer.Ch3_Trim_Up;
            Model.LaunchSettings.StartOtfButton = Trimmer.None;
            SetupPage.Show(Host);
            // The mappings show what the control is assigned to.
            Assert.Matches(@"""Aux Trim"" visible enabled\n\s*TextView \S+ ""Timer 1""", SetupPage.Open(Host, "DashboardSetupMappings"));
            SetupPage.Back(Host);
            SetupPage.Open(Host, "DashboardSetupLaunchControl");

            // No: the control stays with the timer.
            SetupPage.Open(Host, "StartOtfButton");
            var screen = SetupPage.Open(Host, "TrimmerSelectCh3Trim");
            Assert.Contains("DialogMessageText", screen);
            Assert.Equal("", Host.Tap("DialogCancelButton"));
            Assert.Equal("", Host.Tap("DialogOkButton"));
            Host.Wait(200);
            Assert.Equal(Trimmer.Ch3_Trim_Up, Model.Timer1Settings.OtfButton);
            Assert.Equal(Trimmer.None, Model.LaunchSettings.StartOtfButton);

            // Yes: the timer lets it go, the launch takes it, and the CP gets it when the screen closes.
            SetupPage.Open(Host, "StartOtfButton");
            SetupPage.Open(Host, "TrimmerSelectCh3Trim");
            Assert.Equal("", Host.Tap("DialogOkButton"));
            Assert.Equal("", Host.Tap("DialogOkButton"));
            Host.Wait(200);
            Assert.Contains("StartOtfButton \"Aux Trim", Host.Screen());
            Assert.Equal(Trimmer.None, Model.Timer1Settings.OtfButton);
            Assert.Equal(Trimmer.Ch3_Trim_Up, Model.LaunchSettings.StartOtfButton);
            getLaunchStartId(out var before);
            SetupPage.Back(Host);
            getLaunchStartId(out var after);
            Assert.NotEqual(before, after);
            Assert.Matches(@"""Aux Trim"" visible enabled\n\s*TextView \S+ ""Launch Start""", SetupPage.Open(Host, "DashboardSetupMappings"));
            SetupPage.Back(Host);
        }

        [Fact]
        public void TelemetryRangesOutsideTheirLimitsAreRefusedAndReversedOnesSorted()
        {
            Model.RxVoltageTelemetrySettings.MinValue = 5;
            Model.RxVoltageTelemetrySettings.MaxValue = 6;
            SetupPage.Show(Host);
            SetupPage.Open(Host, "DashboardSetupTelemetry");
            // Min above max: stored the other way round.
            Assert.Equal("", Host.Text("TelemetryTempMin", "90"));
            Assert.Equal("", Host.Text("TelemetryTempMax", "-10"));
            // Above the voltage limit (60): the field is refused, the pair stays as it was.
            Assert.Equal("", Host.Text("TelemetryRxBattMax", "75"));
            Assert.Contains("TelemetryRxBattMax \"\"", Host.Screen());
            // Not a number: the pair stays as it was.
            Assert.Equal("", Host.Text("TelemetryRpmMin", "abc"));
            var rpm = (Model.RpmTelemetrySettings.MinValue, Model.RpmTelemetrySettings.MaxValue);
            Assert.Equal("", Host.Text("TelemetryRpmMax", "9000"));
            SetupPage.Back(Host);

            Assert.Equal((-10f, 90f), (Model.TemperatureTelemetrySettings.MinValue, Model.TemperatureTelemetrySettings.MaxValue));
            Assert.Equal((5f, 6f), (Model.RxVoltageTelemetrySettings.MinValue, Model.RxVoltageTelemetrySettings.MaxValue));
            Assert.Equal(rpm, (Model.RpmTelemetrySettings.MinValue, Model.RpmTelemetrySettings.MaxValue));
        }
    }

    /// <summary>The dashboard's setup page and the screens it opens.</summary>
    internal static class SetupPage
    {
        public static T View<T>(Host host, int id) where T : Android.Views.View => host.CurrentActivity.FindViewById<T>(id);

        /// <summary>Shows the setup page, backing out of any screen open.</summary>
        public static void Show(Host host)
        {
            for (int i = 0; i < 4 && !host.Screen().Contains("DashboardTabLayout"); i++)
            {
                host.Back();
                host.Wait(300);
            }
            host.Wait(300);
            Assert.Equal("", host.Tap("DashboardTabLayout", 1));
            host.Wait(200);
        }

        /// <summary>Taps a view of the screen showing and returns the screen that follows.</summary>
        public static string Open(Host host, string id)
        {
            Assert.Equal("", host.Tap(id));
            host.Wait(300);
            return host.Screen();
        }

        /// <summary>Closes the screen showing, back to the setup page.</summary>
        public static void Back(Host host)
        {
            host.Back();
            for (int waited = 0; !host.Screen().Contains("DashboardSetupTimers") && waited < 3000; waited += 100)
                host.Wait(100);
            Assert.Contains("DashboardSetupTimers", host.Screen());
        }
    }
}
