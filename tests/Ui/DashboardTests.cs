using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Views;
using PritaRen.UI.Views.Telemetry;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The main screen: its header, the transmitter's power button, telemetry warnings and the
    /// dashboard's pages, each driven from a start on a device whose first run was done.
    /// </summary>
    public class DashboardTests : IDisposable
    {
        /// <summary>
        /// Each test's app stands for a process of its own: the telemetry and audio helpers, which
        /// keep the services they first find, are made to find the next app's.
        /// </summary>
        public void Dispose() => ForgetServices();

        private static void ForgetServices()
        {
            var fields = new[]
            {
                (typeof(TelemetryAttributes), "_instance"), (typeof(AudioEventProcessor), "_soundService"),
                (typeof(VoiceEventProcessor), "_settings"), (typeof(VoiceEventProcessor), "_monitor"), (typeof(VoiceEventProcessor), "_soundService"),
            };
            foreach (var (type, name) in fields)
                type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Starts the app on the dashboard, with the pages built and shown.</summary>
        private static AppSession StartOnDashboard()
        {
            ForgetServices();
            var app = new AppSession(setupDone: true);
            Assert.IsType<MainActivity>(app.Host.CurrentActivity);
            app.Host.Wait(600);
            return app;
        }

        private static Model CurrentModel => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        /// <summary>A 16-byte telemetry payload: the sensor id, then big-endian fields (offset, value, bytes).</summary>
        private static byte[] Packet(ETelemetryId id, params (int At, long Value, int Bytes)[] fields)
        {
            var packet = new byte[16];
            packet[0] = (byte)id;
            foreach (var (at, value, bytes) in fields)
            {
                for (int i = 0; i < bytes; i++)
                    packet[at + i] = (byte)(value >> (8 * (bytes - 1 - i)));
            }
            return packet;
        }

        /// <summary>Has the CP stand-in send these payloads, each as a record (its event id, then the payload).</summary>
        private static void Send(AppSession app, params byte[][] packets)
        {
            app.SendTelemetry(packets.Select(p => new[] { p[0] }.Concat(p).ToArray()));
            app.Host.Wait(300);
        }

        /// <summary>
        /// Whether the screen shows that text, the packet sent again while it does not: a packet
        /// that comes while a warning pass still runs is not scanned.
        /// </summary>
        private static bool ShownAfter(AppSession app, byte[] packet, string text) =>
            app.WaitFor(() => { Send(app, packet); return app.Host.Screen().Contains(text); });

        /// <summary>Smart battery cells: three cells of the given millivolts, the other three absent.</summary>
        private static byte[] Cells(int battery, int millivolts) => Packet(ETelemetryId.TELEM_SMARTBATT,
            (2, 0x20 | battery, 1), (4, millivolts, 2), (6, millivolts, 2), (8, millivolts, 2), (10, 0xFFFF, 2), (12, 0xFFFF, 2), (14, 0xFFFF, 2));

        /// <summary>Smart battery identity: 42 charge cycles, 5000 mAh rated.</summary>
        private static byte[] Identity(int battery) => Packet(ETelemetryId.TELEM_SMARTBATT, (2, 0x50 | battery, 1), (4, 42, 2), (6, 5000, 2));

        /// <summary>Whether the screen (or the dialog) shows that view with that text, looked at for a while (a device event reaches the screen a moment later).</summary>
        private static bool Shows(AppSession app, string id, string text) => app.WaitFor(() => app.Host.Screen().Contains($" {id} \"{text}\""));

        private static T View<T>(AppSession app, int id) where T : Android.Views.View =>
            app.Host.CurrentActivity.FindViewById<T>(id);

        /// <summary>The first view of that type on the screen.</summary>
        private static T Find<T>(AppSession app) where T : Android.Views.View
        {
            var views = new Stack<Android.Views.View>(new[] { app.Host.CurrentActivity.Window.DecorView });
            while (views.Count > 0)
            {
                var view = views.Pop();
                if (view is T found)
                    return found;
                if (view is Android.Views.ViewGroup group)
                    for (int i = group.ChildCount - 1; i >= 0; i--)
                        views.Push(group.GetChildAt(i));
            }
            return null;
        }

        /// <summary>The dashboard's tabs, as the screen shows them.</summary>
        private static string Tabs(AppSession app)
        {
            var screen = app.Host.Screen();
            int start = screen.IndexOf("DashboardTabLayout [") + "DashboardTabLayout ".Length;
            return screen.Substring(start, screen.IndexOf(']', start) - start + 1);
        }

        /// <summary>Selects a tab; the sensors go on sending while the page shows.</summary>
        private static void ShowTab(AppSession app, int index, byte[][] telemetry)
        {
            Assert.Equal("", app.Host.Tap("DashboardTabLayout", index));
            Send(app, telemetry);
        }

        /// <summary>
        /// A smart ESC: 300 (x10) electrical RPM, 12 V in, FET 50 °C, motor 10 A, BEC 40 °C, 2 A
        /// and 6 V, throttle 50 %, power out 25 %.
        /// </summary>
        private static byte[] Esc() => Packet(ETelemetryId.TELEM_ESC,
            (2, 300, 2), (4, 1200, 2), (6, 500, 2), (8, 1000, 2), (10, 400, 2), (12, 20, 1), (13, 120, 1), (14, 100, 1), (15, 50, 1));

        /// <summary>A GPS location (47.1234567 N, 8.5 E, 120 m, course 90°) and status (10 knots, 7 satellites).</summary>
        private static byte[][] Gps() => new[]
        {
            Packet(ETelemetryId.TELEM_GPS_LOC, (2, 471234567, 4), (6, 85000000, 4), (10, 120, 2), (12, 9000, 2), (14, 9, 1)),
            Packet(ETelemetryId.TELEM_GPS_STAT, (2, 1000, 2), (4, 12, 1), (5, 30, 1), (6, 15, 1), (8, 1, 1), (9, 6, 1), (10, 24, 1), (11, 7, 1)),
        };

        [Fact]
        public void HeaderShowsTheModelFollowsTheDriveModeAndOpensModelManagement()
        {
            using var app = StartOnDashboard();
            var model = CurrentModel;
            Assert.True(Shows(app, "ModelTextView", model.Name));
            Assert.True(Shows(app, "DriveModeTextView", "  " + model.DriveModes[0].Name));
            model.DriveModes[1].Name = "Wet";
            model.DriveModes[1].FlagColorHex = "#FF8000";

            app.Host.DriveMode(1);
            app.Host.Wait(300);
            Assert.True(Shows(app, "DriveModeTextView", "  Wet"));
            Assert.Equal(Android.Graphics.Color.ParseColor("#FF8000"), View<ImageView>(app, Resource.Id.DriveModeColoredBackground).ColorFilter);

            app.Host.Tap("MainModelThumbnail");
            Assert.Contains("ModelCreateNewBtn", app.Host.Screen());
            // Back from a setup screen, the header shows what was changed there.
            Globals.IoC.Resolve<SystemSettings>().Username = "Ann";
            model.Name = "Buggy";
            model.BindingType = EBindType.DSMX;
            model.CurrentDriveMode.Name = "Dry";
            app.Host.Back();
            Assert.True(Shows(app, "DriveModeTextView", "  Dry"));
            Assert.True(Shows(app, "UsernameTextView", "Ann"));
            Assert.True(Shows(app, "ModelTextView", "Buggy"));
            Assert.True(Shows(app, "BindTypeTextView", "DSMX"));
            // The device keeps its switch where it was left, for the tests that follow.
            app.Host.DriveMode(0);
            app.Host.Wait(300);
        }

        [Fact]
        public void PowerButtonDoubleClickOpensTheRfDialogWhoseSwitchTurnsRfOffAndOn()
        {
            using var app = StartOnDashboard();
            bool rfWasOn = app.Cp.IsRFEnabled();

            foreach (var rfOn in new[] { !rfWasOn, rfWasOn })
            {
                app.Host.Power(2);
                app.Host.Wait(600);
                Assert.Contains("RFStateSwitch", app.Host.Screen());
                app.Host.Tap("RFStateSwitch");
                app.Host.Hold("DialogOkButton");
                app.Host.Wait(300);
                Assert.Equal(rfOn, app.Cp.IsRFEnabled());
                Assert.Null(Android.App.ActivityThread.CurrentDialog);
            }
        }

        [Fact]
        public void TelemetryWarningShowsOnceAndIsClearedByTheModelsClearButtonOrATap()
        {
            using var app = StartOnDashboard();
            var model = CurrentModel;
            model.WarningClearButton = Trimmer.AuxTrim2_Up;
            foreach (var (text, compare, threshold) in new[] { ("Pack low", CompareableState.LessThan, 10), ("Pack high", CompareableState.GreaterThan, 12.5f) })
                model.AudioEventSettings.TelemetryWarnings.Add(new TelemetryWarning
                {
                    EventId = (int)TeleAttributes.BatVoltage,
                    Enable = true,
                    Content = new IContent { type = AlertNotificationType.Voice, data = text },
                    Trigger = new WarningTrigger { ComparableState = compare, Threshold = threshold },
                });

            Send(app, Identity(0), Cells(0, 3500));
            Assert.DoesNotContain("DialogClearButton", app.Host.Screen());
            Assert.True(ShownAfter(app, Cells(0, 3250), "Pack low: 9.75 V"), app.Host.Screen());
            // The driver presses the model's warning-clear button; the reading stays low, and the
            // warning stays cleared.
            app.Host.Button("kCPSID_CenterSmokeSelect", 1);
            app.Host.Button("kCPSID_CenterSmokeSelect", 0);
            app.Host.Wait(300);
            Send(app, Cells(0, 3250));
            Assert.DoesNotContain("DialogClearButton", app.Host.Screen());

            // Back above its limit and below again: it shows again, and a tap clears it.
            var low = model.AudioEventSettings.TelemetryWarnings[0];
            Assert.True(app.WaitFor(() => { Send(app, Cells(0, 3500)); return !low.IsWarningCleared; }));
            Assert.True(ShownAfter(app, Cells(0, 3000), "Pack low: 9 V"), app.Host.Screen());
            app.Host.Tap("DialogClearButton");
            Assert.Null(Android.App.ActivityThread.CurrentDialog);
            // The pack's volts are the cells' whole millivolts: three 4.2 V cells make 12.6 V.
            Assert.True(ShownAfter(app, Cells(0, 4200), "Pack high: 12.6 V"), app.Host.Screen());
        }

        [Fact]
        public void DashboardPagesShowTheModelTheMonitorAndTelemetry()
        {
            using var app = StartOnDashboard();
            var model = CurrentModel;
            model.LaunchSettings.StartOtfButton = Trimmer.AuxTrim1_Up;
            model.PriorityMonitorEnabled = true;
            var panel = new TelemetryPanel<SensorGaugeModel> { Name = "Receiver" };
            panel.SetCellMap(0, 0, new SensorGaugeModel { Name = "Rx", Gauge = GaugeType.Bar, InputType = GaugeInputType.RxVoltage });
            model.GaugePanels.Add(panel);
            var qos = Packet(ETelemetryId.TELEM_QOS, (2, 3, 2), (10, 1, 2), (14, 612, 2));
            var textGen = Packet(ETelemetryId.TELEM_TEXTGEN, (2, 0, 1), (3, 0x45534320, 4), (7, 0x53657475, 4), (11, 'p', 1));
            var telemetry = new[] { Esc(), Identity(0), Cells(0, 4000), qos, textGen }.Concat(Gps()).ToArray();

            Send(app, telemetry);
            Assert.Equal("[Dashboard | Setup | Launch | Monitor | Telemetry | Receiver | Smart ESC | Smart Battery | GPS | Priority Monitor]", Tabs(app));

            model.CurrentDriveMode.Steering.Rate = 80;
            app.Host.Trim("kCPSID_SteeringTrim", 12);
            app.Host.Wait(300);
            Assert.True(Shows(app, "DashboardHomeSteeringRate", "80"));
            Assert.Equal(12, View<MonitorSlider>(app, Resource.Id.DashboardHomeSteeringTrim).CurrentPercent);

            ShowTab(app, 1, telemetry);
            Assert.True(Shows(app, "DashboardSetupTextGen", "ESC Setup"));
            ShowTab(app, 2, telemetry);
            Assert.True(Shows(app, "StartLabel", "Left Button"));
            app.Host.Channel(2, 1536);
            ShowTab(app, 3, telemetry);
            Assert.Equal(75, View<MonitorSliderCompact>(app, Resource.Id.DashboardMonitorSlider2).CurrentPercent);
            ShowTab(app, 4, telemetry);
            Assert.True(Shows(app, "valRxVoltage", "6.12 V"));
            Assert.True(Shows(app, "DisplayedMaxFlightPackVoltage", "12.0V"));
            ShowTab(app, 5, telemetry);
            Assert.Equal(6.12f, Find<BarGauge>(app).Value, 2);
            ShowTab(app, 6, telemetry);
            Assert.True(Shows(app, "EscThrottle", "50%") && Shows(app, "EscBecVolts", "6.0V"));
            ShowTab(app, 7, telemetry);
            Assert.True(Shows(app, "voltLabel1", "12.00 V") && Shows(app, "cyclesLabel1", "42") && Shows(app, "cellValueA1", "4.00 V"));
            ShowTab(app, 8, telemetry);
            Assert.True(Shows(app, "DisplayedSatellites", "7") && Shows(app, "DisplayedLatitude", "47.1234567°"));
            ShowTab(app, 9, telemetry);
            Assert.True(Shows(app, "sensorLabel", "ESC"));
            // Shown a second time, the page builds its view again and still shows the sensors.
            ShowTab(app, 0, telemetry);
            ShowTab(app, 9, telemetry);
            Assert.Null(app.Host.LastException);
            Assert.True(Shows(app, "sensorLabel", "ESC"));
            // The device keeps its controls where they were left, for the tests that follow.
            app.Host.Trim("kCPSID_SteeringTrim", 0);
            app.Host.Channel(2, 1024);
            app.Host.Wait(300);
        }

        [Fact]
        public void PagesFollowTheLaunchButtonTheModelsTelemetryAndTheModulesThatReport()
        {
            using var app = StartOnDashboard();
            var model = CurrentModel;
            Assert.Equal("[Dashboard | Setup | Monitor]", Tabs(app));

            // The first packet comes from a smart battery alone: its pages appear on the dashboard,
            // even when the rebuild the new module posts runs before the CP thread goes on.
            var monitor = Globals.IoC.Resolve<MonitorStatus>();
            EventHandler<TelemModule> uiRunsFirst = (_, _) => Android.App.Application.SynchronizationContext.Send(_ => { }, null);
            monitor.NewTelemetryModulePresent += uiRunsFirst;
            Send(app, Cells(0, 4000));
            monitor.NewTelemetryModulePresent -= uiRunsFirst;
            Assert.Equal("[Dashboard | Setup | Monitor | Telemetry | Smart Battery]", Tabs(app));

            // The pages are made again when another module reports: a launch button and gauge
            // panels set meanwhile are taken in; a panel switched off has no page.
            model.LaunchSettings.StartOtfButton = Trimmer.AuxTrim1_Up;
            foreach (var (name, enabled) in new[] { ("Off", false), ("Receiver", true) })
            {
                var panel = new TelemetryPanel<SensorGaugeModel> { Name = name, Enabled = enabled };
                panel.SetCellMap(0, 0, new SensorGaugeModel { Name = "Rx", Gauge = GaugeType.Bar, InputType = GaugeInputType.RxVoltage });
                model.GaugePanels.Add(panel);
            }
            Send(app, Gps());
            Assert.Equal("[Dashboard | Setup | Launch | Monitor | Telemetry | Receiver | Smart Battery | GPS]", Tabs(app));

            // A model without telemetry has no telemetry pages, whatever reports.
            model.SupportsTelemetry = false;
            Send(app, Esc());
            Assert.Equal("[Dashboard | Setup | Launch | Monitor]", Tabs(app));
        }

        [Fact]
        public void SleepModeTriggerChoosesTheClickThatOpensTheRfDialogAndTheOneThatSleeps()
        {
            using var app = StartOnDashboard();
            var settings = Globals.IoC.Resolve<SystemSettings>();
            settings.SleepModeTriggerKey = (int)PritaRen.UI.Dialogs.DialogRFActivityFragment.Triggers.SingleClick;

            app.Host.Power(2);
            app.Host.Wait(600);
            Assert.Null(Android.App.ActivityThread.CurrentDialog);
            app.Host.Power();
            app.Host.Wait(600);
            Assert.Contains("RFStateSwitch", app.Host.Screen());
            app.Host.Tap("DialogCancelButton");
            Assert.True(Android.OS.PowerManager.ScreenOn);

            settings.SleepModeTriggerKey = (int)PritaRen.UI.Dialogs.DialogRFActivityFragment.Triggers.DoubleClick;
            app.Host.Power();
            app.Host.Wait(600);
            Assert.Null(Android.App.ActivityThread.CurrentDialog);
            Assert.False(Android.OS.PowerManager.ScreenOn);
        }

        [Fact]
        public void SmartPagesShowTwoBatteriesAndLeaveOutAThird()
        {
            using var app = StartOnDashboard();
            Send(app, Esc(), Identity(0), Cells(0, 4000));
            Assert.Equal("[Dashboard | Setup | Monitor | Telemetry | Smart ESC | Smart Battery]", Tabs(app));
            var batteries = new[] { Identity(0), Cells(0, 4000), Identity(1), Cells(1, 3800), Identity(2), Cells(2, 3600) };

            ShowTab(app, 5, batteries);
            Assert.Null(app.Host.LastException);
            Assert.True(Shows(app, "voltLabel1", "12.00 V") && Shows(app, "voltLabel2", "11.40 V"));
            ShowTab(app, 4, batteries);
            Assert.Null(app.Host.LastException);
            Assert.Contains("voltageLabel2 \"11.40 V", app.Host.Screen());

            // Shown again, each page hands out its slots anew: the first pack then reported takes
            // the first, whatever its own index.
            ShowTab(app, 5, new[] { Identity(1), Cells(1, 3800) });
            Assert.True(Shows(app, "voltLabel1", "11.40 V"));
            Send(app, batteries);
            Assert.True(Shows(app, "voltLabel2", "12.00 V"));
            ShowTab(app, 4, batteries);
            Assert.Contains("voltageLabel2 \"11.40 V", app.Host.Screen());
        }

        [Fact]
        public void BatteryIndicatorTogglesBetweenPercentAndVoltageAndKeepsTheChoice()
        {
            string home;
            using (var app = StartOnDashboard())
            {
                var battery = View<BatteryIndicator>(app, Resource.Id.DashboardHomeBattery);
                Assert.Equal(BatteryIndicatorDisplay.Percent, battery.DisplayType);
                app.Host.Touch("DashboardHomeBattery", 10, 10);
                Assert.Equal(BatteryIndicatorDisplay.MonitorVoltage, battery.DisplayType);
                home = app.Host.HomeDirectory;
            }

            using (var app = new AppSession(home))
            {
                app.Host.Wait(600);
                var battery = View<BatteryIndicator>(app, Resource.Id.DashboardHomeBattery);
                Assert.Equal(BatteryIndicatorDisplay.MonitorVoltage, battery.DisplayType);
                app.Host.Touch("DashboardHomeBattery", 10, 10);
                Assert.Equal(BatteryIndicatorDisplay.Percent, battery.DisplayType);
            }
        }
    }
}
