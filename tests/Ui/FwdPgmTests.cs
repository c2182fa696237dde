using System.Reflection;
using System.Runtime.InteropServices;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.FwdPgm;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// One app session with the CP monitor started and the forward-programming manager registered,
    /// as the splash screen does it; the CP stand-in plays the receiver.
    /// </summary>
    public sealed class FwdPgmSession : IDisposable
    {
        /// <summary>
        /// A class fixture, so one session and one manager serve every test in FwdPgmTests. Tests
        /// run in no set order, so each one starts with Connect or Terminate and ends with the
        /// session closed.
        /// </summary>
        public FwdPgmSession()
        {
            App = new AppSession();
            // The same manager instance the app uses, so its page and state are what the screens
            // show.
            Manager = Globals.IoC.Resolve<FwdPgmManager>();
        }

        public AppSession App { get; }
        public FwdPgmManager Manager { get; }

        /// <summary>Opens the screen as the setup page does and waits for the receiver's root page.</summary>
        public string Connect()
        {
            App.Open(typeof(FwdPgmEditActivity));
            // Polls for up to 30 × 100 ms until the root page has at least three lines, then waits
            // 200 ms more for the screen to show them.
            for (int i = 0; i < 30 && Manager.Page.pageLines < 3; i++)
                App.Host.Wait(100);
            App.Host.Wait(200);
            return App.Host.Screen();
        }

        /// <summary>A message from the receiver, handed to the app as the CP library calls it back.</summary>
        public void Receive(FwdPgmRx.Cmd command, params byte[] data)
        {
            // The first byte counts the command byte plus the data. For example, the 14 data bytes
            // of a field info give 15.
            var packet = new[] { (byte)(data.Length + 1), (byte)command }.Concat(data).ToArray();
            // The handler takes a pointer, as the CP library passes it. The buffer is freed only
            // after Invoke returns, because the handler runs synchronously.
            var buffer = Marshal.AllocHGlobal(packet.Length);
            Marshal.Copy(packet, 0, buffer, packet.Length);
            // The handler is private and static, so it is reached through reflection.
            typeof(CPBackgroundMonitor).GetMethod("OnFwdPgmEvent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { buffer });
            Marshal.FreeHGlobal(buffer);
            // Gives the app time to act on the message before anything is checked.
            App.Host.Wait(100);
        }

        public void Dispose() => App.Dispose();
    }

    public class FwdPgmTests : IClassFixture<FwdPgmSession>
    {
        private readonly FwdPgmSession _session;

        public FwdPgmTests(FwdPgmSession session)
        {
            _session = session;
        }

        private string Label(int id) => _session.App.Host.Application.Resources.GetString(id);

        [Fact]
        public void SessionShowsTheRootPageAndTheLinkOpensTheSecondPage()
        {
            var screen = _session.Connect();
            Assert.Contains("Type SR6100AT 1.02.03", screen);
            Assert.Contains(Label(Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL), screen);
            Assert.Contains(Label(Resource.String.FWDPGM_MSG_FWD_GAIN_SENSITIVITY), screen);
            Assert.Contains(Label(Resource.String.FWDPGM_MSG_FWD_PANIC), screen);

            // Row 2 of the root page links to page 0x1001.
            _session.App.Host.Tap("lineList", 2);
            _session.App.Host.Wait(500);
            screen = _session.App.Host.Screen();
            Assert.Equal(0x1001, _session.Manager.Page.page);
            Assert.Contains(Label(Resource.String.FWDPGM_MSG_FWD_MIN_TRAVEL), screen);
            // The second page's line is signed, with one decimal: the receiver's 0xFFEC is -2.0%.
            Assert.Contains("\"-2.0%\"", screen);

            _session.App.Host.Tap("BackButton");
            _session.App.Host.Wait(500);
            // Back on the second page returns to the root page, 0x1000, and does not end the
            // session.
            Assert.Equal(0x1000, _session.Manager.Page.page);
            Assert.Contains(Label(Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL), _session.App.Host.Screen());

            // Back at the root ends the session and closes the screen.
            _session.App.Host.Tap("BackButton");
            _session.App.WaitFor(() => !_session.App.Host.Screen().Contains("FwdPgmEditActivity"));
            Assert.Equal(FwdPgmManager.EUIState.Idle, _session.Manager.UIState);
            Assert.DoesNotContain("FwdPgmEditActivity", _session.App.Host.Screen());
        }

        /// <summary>
        /// Opens the line's editor from the root page, taps its buttons and OK, ends the session, and
        /// connects again, so that what is shown is read back from the receiver.
        /// </summary>
        private string EditAndReconnect(int row, string editor, params string[] buttons)
        {
            _session.App.Host.Tap("lineList", row);
            _session.App.Host.Wait(300);
            Assert.Contains(editor, _session.App.Host.Screen());
            // A user's taps are apart: each value's echo from the receiver comes before the next tap.
            foreach (var button in buttons.Append("okButton"))
            {
                _session.App.Host.Tap(button);
                _session.App.Host.Wait(300);
            }
            // The editor's OK leaves the root page shown; Back there ends the session.
            _session.App.Host.Tap("BackButton");
            _session.App.Host.Wait(300);
            // A fresh connect reads every value again from the receiver, so the check below is not
            // met by the app's own copy.
            return _session.Connect();
        }

        [Fact]
        public void NumberChangedInTheSliderReachesTheReceiver()
        {
            _session.Connect();
            // Read at run time, because the shared session keeps whatever value an earlier test
            // left.
            int before = _session.Manager.Page.line[0].currentValue;
            var screen = EditAndReconnect(0, "FwdPgmNumericSliderActivity", "button_plus_1", "button_plus_1");
            Assert.Equal(before + 2, _session.Manager.Page.line[0].currentValue);
            // The shown value starts with the new number; the unit or suffix after it is not
            // checked.
            Assert.Contains($"\"{before + 2}", screen);

            // A screen shown over the slider and closed again: its steps still reach the receiver.
            _session.App.Tap("lineList", 0);
            _session.App.Host.Wait(300);
            // Covers the slider with another screen and closes it again before the step below.
            ViewHostActivity.Show<Android.Views.View>(_session.App, "<View android:layout_width=\"match_parent\" android:layout_height=\"match_parent\" />");
            _session.App.Host.Back();
            _session.App.Host.Wait(300);
            _session.App.Tap("button_minus_1");
            Assert.True(_session.App.WaitFor(() => _session.Manager.Page.line[0].currentValue == before + 1));
            _session.App.Tap("okButton");
            _session.App.Host.Wait(300);
            // Ends the session so the shared session is idle for the next test.
            _session.App.Host.Tap("BackButton");
        }

        [Fact]
        public void NumberTypedInTheBoxReachesTheReceiverOnceItIsInRange()
        {
            _session.Connect();
            int before = _session.Manager.Page.line[0].currentValue;
            // The receiver gives the numeric line a range of 10 to 100.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDINFO, 0x10, 0x00, 0, 0x00, 0, 137, 0x20, 0x01, 0, 10, 0, 100, 0, 50);
            _session.App.Tap("lineList", 0);
            _session.App.Host.Wait(300);
            var box = _session.App.Host.CurrentActivity.FindViewById<Android.Widget.EditText>(Resource.Id.editBox);

            // The box cleared, then "5" on the way to "57": kept in the box, not sent.
            _session.App.Host.Text("editBox", "");
            _session.App.Host.Text("editBox", "5");
            _session.App.Host.Wait(300);
            Assert.Equal("5", box.Text);
            // "5" is below the minimum of 10, so the receiver keeps the old value.
            Assert.Equal(before, _session.Manager.Page.line[0].currentValue);

            _session.App.Host.Text("editBox", "57");
            // An in-range number is sent as typed, before OK is tapped.
            Assert.True(_session.App.WaitFor(() => _session.Manager.Page.line[0].currentValue == 57));
            _session.App.Tap("okButton");
            _session.App.Host.Wait(300);
            _session.App.Host.Tap("BackButton");
        }

        [Fact]
        public void GraphicalListOpensWhenNeitherTheValueNorTheDefaultIsOnIt()
        {
            _session.Connect();
            // A control-assignment line (86 to 93) whose value and default are both off the list.
            var line = new STRU_LINE { modeUnits = 12, promptID = 138, variableID = 0x2005, minValue = 86, maxValue = 93, defaultValue = 0, currentValue = 40 };
            var intent = new Android.Content.Intent(_session.App.Host.Application, typeof(FwdPgmGraphicalListActivity));
            intent.PutExtra(FwdPgmGraphicalListActivity.SPINNER_OPTIONS_JSON, Newtonsoft.Json.JsonConvert.SerializeObject(line));
            intent.PutExtra(FwdPgmGraphicalListActivity.LINE_INDEX, 1);
            // StartActivity returns its output, so a throw while opening would show up there.
            Assert.DoesNotContain("exception", _session.App.Host.StartActivity(intent));
            var screen = _session.App.Host.Screen();
            Assert.Contains("FwdPgmGraphicalListActivity", screen);
            Assert.Contains(FwdMsgPD.Message(_session.App.Host.Application.Resources, 86), screen);
            Assert.Contains(FwdMsgPD.Message(_session.App.Host.Application.Resources, 93), screen);

            _session.App.Host.Back();
            Assert.True(_session.App.WaitFor(() => !_session.App.Host.Screen().Contains("FwdPgmGraphicalListActivity")));
            _session.App.Host.Tap("BackButton");
        }

        [Fact]
        public void ListValueChangedInTheListScreenReachesTheReceiver()
        {
            _session.Connect();
            int before = _session.Manager.Page.line[1].currentValue;
            // The direction depends on the current value, which an earlier test may have changed.
            var screen = EditAndReconnect(1, "FwdPgmListActivity", before < 2 ? "button_plus" : "button_minus");
            int after = before < 2 ? before + 1 : before - 1;
            Assert.Equal(after, _session.Manager.Page.line[1].currentValue);
            // The list value is an offset from the line's minimum (1): the message shown is 1 + offset.
            Assert.Contains(FwdMsgPD.Message(_session.App.Host.Application.Resources, after + 1), screen);
            _session.App.Host.Tap("BackButton");
        }

        [Fact]
        public void FieldInfoKeepsItsModeBitsSignedRangesAndTheLineLimit()
        {
            // With no session running, the messages below reach the manager directly and no page
            // is asked for.
            _session.Manager.Terminate();
            _session.App.Host.Wait(300);
            // Page 0x3000 with prompt 136.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_NEWPAGE, 0x30, 0x00, 0, 136, 0, 0, 0, 0, 0, 0);
            // Line 0: signed, scroll, on exit, one decimal, -50 to 50, default -5.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDINFO, 0x30, 0x00, 0, 0xE4, 0, 137, 0x20, 0x10, 0xFF, 0xCE, 0, 50, 0xFF, 0xFB);
            // Line 1: the same range unsigned.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDINFO, 0x30, 0x00, 1, 0x0C, 0, 138, 0x20, 0x11, 0xFF, 0xCE, 0, 50, 0, 0);
            // Line 7 is past the page's seven lines.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDINFO, 0x30, 0x00, 7, 0x00, 0, 139, 0x20, 0x12, 0, 0, 0, 9, 0, 0);
            // 0xFFFF reads as -1 on the signed line and stays 0xFFFF on the unsigned one.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDVALUE, 0x30, 0x00, 0x20, 0x10, 0xFF, 0xFF);
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDVALUE, 0x30, 0x00, 0x20, 0x11, 0xFF, 0xFF);
            // A value for another page is not taken.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_FIELDVALUE, 0x30, 0x01, 0x20, 0x11, 0, 7);

            var page = _session.Manager.Page;
            Assert.Equal(2, page.pageLines);
            var signed = page.line[0];
            Assert.Equal((1, 1, 1, 4), (signed.modeSigned, signed.modeScroll, signed.modeOnExit, signed.modeUnits));
            Assert.Equal((-50, 50, -5, -1), (signed.minValue, signed.maxValue, signed.defaultValue, signed.currentValue));
            var unsigned = page.line[1];
            Assert.Equal((0, 0, 0, 12), (unsigned.modeSigned, unsigned.modeScroll, unsigned.modeOnExit, unsigned.modeUnits));
            Assert.Equal((0xFFCE, 0xFFFF), (unsigned.minValue, unsigned.currentValue));
            Assert.DoesNotContain(page.line, l => l.variableID == 0x2012);
            _session.Manager.Terminate();
        }

        [Fact]
        public void InitAckBelowVersion16IsNotAcknowledged()
        {
            _session.Manager.Terminate();
            _session.App.Host.Wait(300);
            // The third byte, 15, is the receiver's forward programming version.
            _session.Receive(FwdPgmRx.Cmd.FWDRX_INITACK, 0x1F, 0x00, 15, 1, 0, 0);
            // Acknowledged, the receiver would answer with its root page.
            _session.App.Host.Wait(500);
            // The session stays idle and no page arrives, but the version is still recorded.
            Assert.Equal(FwdPgmManager.EUIState.Idle, _session.Manager.UIState);
            Assert.Equal(0, _session.Manager.Page.page);
            Assert.Equal(15, _session.Manager.DeviceInfo.rxFwdProgVersion);
        }

        [Fact]
        public void PageChangeWithNoAnswerEndsTheSessionAfterItsResend()
        {
            _session.Connect();
            Assert.Equal(FwdPgmManager.EUIState.Connected, _session.Manager.UIState);
            // Times the whole timeout, including the resend.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The stand-in receiver has no page 0x1234.
            _session.Manager.FwdSimple((int)FwdPgmRx.Command_Directive.Change_Page, 6, 0x1234, (int)FwdPgmTx.Reason.GoNext_c);
            while (_session.Manager.UIState == FwdPgmManager.EUIState.Connected && clock.ElapsedMilliseconds < 6000)
                _session.App.Host.Wait(50);
            // The out timer is re-armed by the resend half a second in.
            Assert.InRange(clock.ElapsedMilliseconds, FwdPgmManager.PAGE_NAVIGATION_TIMEOUT + 300, 5000);
            _session.App.Host.Wait(200);
            // The timeout leaves a message on the screen; Back closes it.
            Assert.Contains(Label(Resource.String.Untranslated_57), _session.App.Host.Screen());
            _session.App.Host.Tap("BackButton");
        }

        [Fact]
        public void ParserRefusesShortMessagesAndReadsBigEndianFields()
        {
            static RawFwdPgmReturn Raw(params byte[] packet)
            {
                var buffer = Marshal.AllocHGlobal(packet.Length);
                Marshal.Copy(packet, 0, buffer, packet.Length);
                try { return RawFwdPgmReturn.ParsePacket(buffer); }
                finally { Marshal.FreeHGlobal(buffer); }
            }

            // A zero length byte and a length byte of 16 with no data after it both throw.
            Assert.Throws<InvalidDataException>(() => Raw(0));
            Assert.Throws<InvalidDataException>(() => Raw(16));
            var needed = new Dictionary<FwdPgmRx.Cmd, int>
            {
                [FwdPgmRx.Cmd.FWDRX_INITACK] = 6, [FwdPgmRx.Cmd.FWDRX_NEWPAGE] = 10, [FwdPgmRx.Cmd.FWDRX_FIELDINFO] = 14,
                [FwdPgmRx.Cmd.FWDRX_FIELDVALUE] = 6, [FwdPgmRx.Cmd.FWDRX_CHANASSIGN_ACK] = 5, [FwdPgmRx.Cmd.FWDRX_CAPABILITIES] = 4,
            };
            // The counts are data bytes after the command. A packet one byte short gives null; the
            // full length parses. For example, field info needs 14: a length byte of 14 with 13
            // data bytes is refused, and 15 with 14 data bytes parses.
            foreach (var (command, length) in needed)
            {
                Assert.Null(FwdPgmParser.ParsePacket(Raw(new[] { (byte)length, (byte)command }.Concat(new byte[length - 1]).ToArray())));
                Assert.NotNull(FwdPgmParser.ParsePacket(Raw(new[] { (byte)(length + 1), (byte)command }.Concat(new byte[length]).ToArray())));
            }
            // An unknown command gives null instead of throwing.
            Assert.Null(FwdPgmParser.ParsePacket(Raw(1, 0x0F)));

            var value = (STRU_FWD_FIELDVALUE)FwdPgmParser.ParsePacket(Raw(7, (byte)FwdPgmRx.Cmd.FWDRX_FIELDVALUE, 0x10, 0x01, 0x20, 0x03, 0xFF, 0xEC))!;
            // The pairs read big-endian, and the value 0xFFEC stays unsigned in this structure.
            Assert.Equal((0x1001, 0x2003, 0xFFEC), (value.page, value.variableID, value.currentValue));
            var caps = (STRU_FWD_RXCAPS)FwdPgmParser.ParsePacket(Raw(5, (byte)FwdPgmRx.Cmd.FWDRX_CAPABILITIES, 0x80, 0, 0x02, 0x06))!;
            // The four capability bytes form one big-endian uint: 0x80, 0x00, 0x02, 0x06 give
            // 0x80000206.
            Assert.Equal(0x80000206u, caps.capabilities);
        }
    }
}
