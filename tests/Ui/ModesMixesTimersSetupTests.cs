using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Android.Media;
using PritaRen.Core;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The drive modes, mixes, timers, alerts, audio events and aux setup screens, each reached
    /// from the dashboard's setup page and edited as a user edits them.
    /// </summary>
    public class ModesMixesTimersSetupTests
    {
        [DllImport("libsg3v2surface")]
        private static extern int getDriveModeTable([Out] byte[] value);

        [DllImport("libsg3v2surface")]
        private static extern int getServoReverse(byte servo, out byte value);

        [DllImport("libsg3v2surface")]
        private static extern int getPMix(ushort pmixID, out ushort inputID, out byte trimIncluded, out ushort outChan, out short mixRight, out short mixLeft);

        [DllImport("libsg3v2surface")]
        private static extern int getDriveModeSwitch(out ushort value);

        [DllImport("libsg3v2surface")]
        private static extern int getServoSourceId(byte servo, out ushort value);

        private const ushort FirstMixSlot = 146;

        /// <summary>The aux speed the slider's drag and tap give.</summary>
        private const int AuxSpeed = 99;

        private static Model Model => Globals.IoC.Resolve<SystemSettings>().CurrentModel;

        private static void OpenSetupScreen(AppSession app, string button)
        {
            app.Tap("DashboardTabLayout", 1);
            app.Tap(button);
        }

        /// <summary>The drive mode names on the drive modes screen, top to bottom.</summary>
        private static string[] DriveModeRows(AppSession app) =>
            Regex.Matches(app.Host.Screen(), "EditText \\S+ \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>Picks a control in the control selection that the trimmer button opens.</summary>
        private static void PickControl(AppSession app, string trimmerButton, string control)
        {
            app.Tap(trimmerButton);
            app.Tap(control);
            app.Tap("DialogOkButton");
        }

        private static TrimmerUse? UseOf(Trimmer control) => Globals.IoC.Resolve<TrimmerManager>().GetTrimmerAssignment(control);

        private static ECPSIDS CpDriveModeSwitch()
        {
            getDriveModeSwitch(out var control);
            return (ECPSIDS)control;
        }

        private static byte[] CpDriveModeTable(int count)
        {
            var table = new byte[5];
            getDriveModeTable(table);
            return table.Take(count).ToArray();
        }

        [Fact]
        public void DriveModesAreAddedReorderedDeletedRenamedAndColouredInTheModelAndTheCp()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetupScreen(app, "DashboardSetupDriveModes");
                app.Tap("SpokenEnabledSwitch");
                PickControl(app, "OtfButton", "TrimmerSelectCh3Trim");
                app.Tap("DriveModesAddNew");
                app.Tap("DriveModeSortDown", 0);
                app.Tap("DriveModeDelete", 2);
                app.Tap("DialogOkButton");
                // The name field's id is set at run time; the screen shows it as a number.
                var nameField = Regex.Match(app.Host.Screen(), "EditText (0x[0-9a-f]+) \"Drive Mode 4\"").Groups[1].Value;
                Assert.Equal("", app.Host.Text(nameField, "Crawl"));
                app.Tap("DriveModeFlagColor", 2);
                // The third swatch of the colour dialog.
                Assert.Equal("", app.Host.Touch("colorsContentArea", 110, 20));
                app.Tap("DialogOkButton");
                app.Host.Back();

                Assert.Equal(new[] { "Drive Mode 2", "Drive Mode 1", "Crawl" }, Model.DriveModes.OrderBy(d => d.SortOrder).Select(d => d.Name));
                Assert.Equal(ThemeColorHelper.ColorsHexOrdered[2], Model.DriveModes.Last().FlagColorHex);
                // Each position of the switch selects the drive mode at that place of the list.
                Assert.Equal(new byte[] { 1, 0, 2 }, CpDriveModeTable(3));
                Assert.Equal((true, Trimmer.Ch3_Trim_Up), (Model.SpokenDriveModeEnabled, Model.DriveModeOtfButton));
                Assert.Equal(ECPSIDS.kCPSID_AuxTrim, CpDriveModeSwitch());
                app.Cp.SetDriveModeTable(new[] { EDriveMode.Normal, EDriveMode.Normal, EDriveMode.Normal, EDriveMode.Normal, EDriveMode.Normal });
                app.Cp.SetDriveModeSwitch(Trimmer.None, 1);
            }

            using (var app = new AppSession(home))
            {
                // The switch moved to the second drive mode of the list: its name is spoken.
                PlaybackLog.Clear();
                app.Host.DriveMode(1);
                app.WaitFor(() => PlaybackLog.Entries.Any(e => e.Contains("Drive Mode 2")));
                Assert.Contains(PlaybackLog.Entries, e => e.Contains("Drive Mode 2"));

                OpenSetupScreen(app, "DashboardSetupDriveModes");
                Assert.Equal(new[] { "Drive Mode 2", "Drive Mode 1", "Crawl" }, DriveModeRows(app));
                Assert.Equal(ThemeColorHelper.ColorsHexOrdered[2], Model.DriveModes.Last().FlagColorHex);
                Assert.Equal(new byte[] { 1, 0, 2 }, CpDriveModeTable(3));
                var screen = app.Host.Screen();
                Assert.Contains("TrimmerButton OtfButton \"Aux Trim (Up)\"", screen);
                Assert.Contains("Switch SpokenEnabledSwitch \"\" checked", screen);
                Assert.Equal(ECPSIDS.kCPSID_AuxTrim, CpDriveModeSwitch());

                // The last drive mode can't be deleted.
                for (int i = 0; i < 3; i++)
                {
                    app.Tap("DriveModeDelete", 0);
                    app.Tap("DialogOkButton");
                }
                Assert.Equal(new[] { "Crawl" }, DriveModeRows(app));
                Assert.Single(Model.DriveModes);
            }
        }

        [Fact]
        public void AMixsControlsAreFreedByItsSourceActivationAndRemoval()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetupScreen(app, "DashboardSetupMixes");

                // A removed mix frees its control.
                app.Tap("MixesAddNew");
                app.Tap("MixesList");
                PickControl(app, "MixInputOtfButton", "TrimmerSelectAuxTrim3");
                Assert.Equal(TrimmerUse.MixSource, UseOf(Trimmer.AuxTrim3_Up));
                app.Tap("DeleteMix");
                app.Tap("DialogOkButton");
                Assert.Null(UseOf(Trimmer.AuxTrim3_Up));

                app.Tap("MixesAddNew");
                app.Tap("MixesList");
                PickControl(app, "MixInputOtfButton", "TrimmerSelectAuxTrim1");
                Assert.Equal(TrimmerUse.MixSource, UseOf(Trimmer.AuxTrim1_Up));

                // A control in use is taken from its other use only when the user agrees.
                app.Tap("MixActTypeButton");
                app.Tap("MixActivationOtfButton");
                app.Tap("TrimmerSelectAuxTrim1");
                Assert.Contains("DialogMessageText", app.Host.Screen());
                app.Tap("DialogOkButton");
                app.Tap("DialogOkButton");
                var mix = Model.Mixes.Single();
                Assert.Equal((Trimmer.None, TrimmerUse.MixActivation), (mix.InputOtfButton, UseOf(Trimmer.AuxTrim1_Up)));

                // Activation no longer by button frees the activation control.
                app.Tap("MixActTypeAlways");
                Assert.Null(UseOf(Trimmer.AuxTrim1_Up));

                // A group as the source frees the input control.
                PickControl(app, "MixInputOtfButton", "TrimmerSelectAuxTrim2");
                Assert.Equal(TrimmerUse.MixSource, UseOf(Trimmer.AuxTrim2_Up));
                app.Tap("MixSourceType");
                Assert.Null(UseOf(Trimmer.AuxTrim2_Up));
                app.Tap("MixTargetGroup", 2);
                app.Host.Back();
                app.Host.Back();

                Assert.Equal((MixSourceType.Group, 0, 2), (mix.SourceType, mix.SourceChannelGroup, mix.TargetChannelGroup));
                Assert.Equal((Trimmer.None, Trimmer.None), (mix.InputOtfButton, mix.ActivationOtfButton));
                AssertCpMixesSteeringIntoAux1();
                // The start pushes the stored mix again.
                app.Cp.SetMixDisabled(0);
            }

            using (var app = new AppSession(home))
            {
                var mix = Model.Mixes.Single();
                Assert.Equal((MixSourceType.Group, 2, MixActivationType.Always), (mix.SourceType, mix.TargetChannelGroup, mix.ActivationType));
                AssertCpMixesSteeringIntoAux1();
            }
        }

        private static void AssertCpMixesSteeringIntoAux1()
        {
            getPMix(FirstMixSlot, out var input, out _, out var target, out _, out _);
            // The steering expo output (2) into the servo output of aux channel 1 (32 + servo 2).
            Assert.Equal((2, 34), (input, target));
        }

        [Fact]
        public void TimersAlertsAudioEventsAndAuxEditsAreStored()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenSetupScreen(app, "DashboardSetupTimers");
                // Minutes go to 599 and seconds to 59: a longer entry is refused.
                app.Host.Text("SetupTimersTimer1Minutes", "600");
                app.Host.Text("SetupTimersTimer1Seconds", "60");
                app.Host.Text("SetupTimersTimer2Minutes", "599");
                app.Host.Text("SetupTimersTimer2Seconds", "59");
                PickControl(app, "Timer1SettingsOft", "TrimmerSelectAuxTrim1");
                app.Tap("Timer1Ascending");
                app.Tap("SetupTimersResetTotalDriveTime");
                app.Tap("DialogOkButton");
                app.Host.Back();
                Assert.Equal(TimeSpan.FromMinutes(5), Model.Timer1Settings.Duration);
                Assert.Equal(new TimeSpan(0, 599, 59), Model.Timer2Settings.Duration);
                Assert.Equal((Trimmer.AuxTrim1_Up, TimerType.Ascending), (Model.Timer1Settings.OtfButton, Model.Timer1Settings.Type));
                // The total drive time started again; the model's drive time went on.
                Assert.True(Timer(TimerManager.TOTAL_ID).Value < Timer(TimerManager.MODEL_ID).Value);
                // Timer 1 counts up from now on, and its control starts it.
                app.Host.Button("kCPSID_LeftSmokeSelect", 1);
                app.Host.Button("kCPSID_LeftSmokeSelect", 0);
                app.WaitFor(() => Timer(TimerManager.TIMER1_ID).IsRunning);
                Assert.Equal((TimerType.Ascending, true), (Timer(TimerManager.TIMER1_ID).Type, Timer(TimerManager.TIMER1_ID).IsRunning));

                app.Tap("DashboardSetupAlerts");
                app.Tap("Timer2EnabledSwitch");
                app.Tap("AlertsTimer1Notification", (int)AlertNotificationType.Tone);
                app.Host.Back();

                app.Tap("DashboardSetupAudioEvents");
                // The screen shows the tab last chosen while the app runs.
                app.Host.Touch("ContentTabs", 100, 10);
                app.Tap("ReportAddNew");
                app.Tap("ReportList");
                app.Tap("EnableldSwitch");
                PickControl(app, "InputBtn", "TrimmerSelectCenterReport");
                // A new report offers the notification of its message.
                app.Tap("ReportSpinner0", (int)AlertNotificationType.Voice);
                Assert.Equal("", app.Host.Text("ReportExitText0", "Centre"));
                app.Host.Back();
                app.Host.Touch("ContentTabs", 1000, 10);
                app.Tap("WarningAddNew");
                app.Tap("WarningList");
                // The warning switched on, then a reading picked: a new reading takes its
                // defaults, the warning off.
                app.Tap("EnableldSwitch");
                app.Tap("InputAttribute");
                app.Tap("attributeList", 11);
                app.Tap("DialogOkButton");
                Assert.False(Model.AudioEventSettings.TelemetryWarnings.Single().Enable);
                app.Tap("EnableldSwitch");
                app.Host.Text("WarningThreshold", "7.2");
                app.Host.Back();
                app.Host.Touch("ContentTabs", 100, 10);
                app.Host.Back();

                app.Tap("DashboardSetupAuxSettings");
                app.Tap("AuxChannelList");
                app.Host.Text("AuxNameEditText", "Winch");
                app.Tap("ChannelPropsReverse");
                PickControl(app, "InputOtfBtn", "TrimmerSelectAuxTrim3");
                // The handle (at 0, the track's left end) dragged past the right end, then the
                // left end tapped: one step down from the top.
                Assert.Equal("", app.Host.Drag("AuxServoSpeedSlider", 59, 40, 1280, 40));
                Assert.Equal("", app.Host.Touch("AuxServoSpeedSlider", 20, 40));
                app.Host.Back();
                // A channel given a control opens again from the list.
                app.Tap("AuxChannelList");
                Assert.Contains("AuxNameEditText \"Winch\"", app.Host.Screen());
                app.Host.Back();
                app.Host.Back();
                // The screens closed since stored unchanged timers: timer 1 runs on.
                Assert.True(Timer(TimerManager.TIMER1_ID).IsRunning);
                var servo = Model.GetOrAddAuxChannel(1).ServoNumber;
                Assert.Equal(1, CpServoReverse(servo));
                AssertAux1InputAndSpeed(app, servo);
                app.Cp.SetServoReverse((byte)servo, false);
                app.Cp.SetServoSourceId(servo, Trimmer.None, false);
                app.Cp.SetServoSpeed(EDriveMode.Normal, servo, 0);
            }

            using (var app = new AppSession(home))
            {
                OpenSetupScreen(app, "DashboardSetupTimers");
                var screen = app.Host.Screen();
                Assert.Contains("SetupTimersTimer1Minutes \"5\"", screen);
                Assert.Contains("SetupTimersTimer2Minutes \"599\"", screen);
                Assert.Contains("SetupTimersTimer2Seconds \"59\"", screen);
                Assert.Contains("TrimmerButton Timer1SettingsOft \"Left Button (Up)\"", screen);
                Assert.Contains("RadioButton Timer1Ascending \"\" checked", screen);
                app.Host.Back();

                app.Tap("DashboardSetupAudioEvents");
                app.Host.Touch("ContentTabs", 1000, 10);
                app.Tap("WarningList");
                Assert.Contains("TeleAttributeButton InputAttribute \"ESC Motor Current\"", app.Host.Screen());
                Assert.Contains("WarningThreshold \"7.2\"", app.Host.Screen());
                // The tab chosen stays for the next session in this process: the reports tab again.
                app.Host.Back();
                app.Host.Touch("ContentTabs", 100, 10);

                Assert.Equal((true, false), (Model.Timer1Settings.Enabled, Model.Timer2Settings.Enabled));
                Assert.Equal(AlertNotificationType.Tone, Model.Timer1Settings.Notification);
                var report = Model.AudioEventSettings.SwitchReports.Single();
                Assert.Equal((true, (int)Trimmer.CenterReport), (report.Enable, report.EventId));
                Assert.Equal((AlertNotificationType.Voice, "Centre"), (report.Entries[0].type, report.Entries[0].data));
                var warning = Model.AudioEventSettings.TelemetryWarnings.Single();
                Assert.Equal((true, 7.2f), (warning.Enable, warning.Trigger.Threshold));
                Assert.Equal(TeleAttributes.ESC_MotorCurrent, (TeleAttributes)warning.EventId);
                Assert.Equal("Winch", Model.GetAuxChannelSettings(1).Name);
                Assert.True(Model.GetOrAddAuxChannel(1).ReverseChannel);
                // The start pushes the stored direction, input and speed again.
                Assert.Equal(1, CpServoReverse(Model.GetOrAddAuxChannel(1).ServoNumber));
                AssertAux1InputAndSpeed(app, Model.GetOrAddAuxChannel(1).ServoNumber);

                // A stored report with no messages yet: a notification can be chosen for it.
                var stored = new SwitchReport { EventId = (int)Trimmer.AuxTrim1_Up, Enable = true };
                Model.AudioEventSettings.SwitchReports.Insert(0, stored);
                app.Host.Back();
                app.Tap("DashboardSetupAudioEvents");
                app.Tap("ReportList");
                app.Tap("ReportSpinner0", (int)AlertNotificationType.Voice);
                Assert.Equal(AlertNotificationType.Voice, stored.Entries[0].type);
            }
        }

        private static PritaRen.Core.Services.ITimer Timer(int id) => Globals.IoC.Resolve<TimerService>().GetTimer(id);

        /// <summary>
        /// Aux channel 1 follows the right button, at the speed the slider's touch gave, in the
        /// model and in the CP.
        /// </summary>
        private static void AssertAux1InputAndSpeed(AppSession app, int servo)
        {
            var aux = Model.GetAuxChannelSettings(1);
            Assert.Equal((Trimmer.AuxTrim3_Up, AuxSpeed), (aux.InputOtfButton, aux.ServoSpeed));
            getServoSourceId((byte)servo, out var source);
            Assert.Equal((ECPSIDS.kCPSID_RightSmokeSelect, AuxSpeed), ((ECPSIDS)source, app.Cp.GetServoSpeed(servo)));
        }

        private static byte CpServoReverse(int servo)
        {
            getServoReverse((byte)servo, out var reversed);
            return reversed;
        }
    }
}
