using System.Runtime.InteropServices;
using Android.Media;
using PritaRen.Core;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.RawPackets;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// One app session, with the telemetry services joined as the splash and main screens join
    /// them (the warning and voice processors keep the services they first find; the shared
    /// telemetry attributes are made anew for this session, as in a new process).
    /// </summary>
    public sealed class TelemetrySession : IDisposable
    {
        public TelemetrySession()
        {
            typeof(TelemetryAttributes).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            App = new AppSession();
            Globals.IoC.Register<INotificationService, TonePlayer>(new TonePlayer(App.Host.Application), LifecycleScope.Singleton, true);
            Monitor = Globals.IoC.Resolve<MonitorStatus>();
            Model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
        }

        public AppSession App { get; }
        public MonitorStatus Monitor { get; }
        public Model Model { get; }

        /// <summary>Waits (running the main loop) until the stand-in has spoken the phrase.</summary>
        public bool Spoken(string phrase)
        {
            for (int i = 0; i < 60 && !PlaybackLog.Entries.Any(e => e.Contains(phrase)); i++)
                App.Host.Wait(100);
            return PlaybackLog.Entries.Any(e => e.Contains(phrase));
        }

        public void Dispose() => App.Dispose();
    }

    public class TelemetryTests : IClassFixture<TelemetrySession>
    {
        private readonly TelemetrySession _session;

        public TelemetryTests(TelemetrySession session)
        {
            _session = session;
        }

        /// <summary>A smart-battery cells packet: six cells of the given millivolts.</summary>
        private static byte[] CellsPacket(int battery, ushort millivolts)
        {
            var packet = new byte[16];
            packet[0] = (byte)ETelemetryId.TELEM_SMARTBATT;
            packet[2] = (byte)(0x20 | battery);
            for (int i = 0; i < 6; i++)
            {
                packet[4 + 2 * i] = (byte)(millivolts >> 8);
                packet[5 + 2 * i] = (byte)millivolts;
            }
            return packet;
        }

        private static TelemetryWarning LowVoltageWarning(TeleAttributes attribute, string phrase) => new TelemetryWarning
        {
            EventId = (int)attribute,
            Enable = true,
            Content = new IContent { type = AlertNotificationType.Voice, data = phrase },
            Trigger = new WarningTrigger { ComparableState = CompareableState.LessThan, Threshold = 20 },
        };

        [Fact]
        public void TelemetryFromTheCpIsLoggedAndALowBatteryIsSpoken()
        {
            var model = _session.Model;
            model.TelemFileSettings.Enabled = true;
            model.TelemFileSettings.FileName = "Run";
            model.TelemFileSettings.TriggerOtfButton = Trimmer.AuxTrim1_Up;
            model.AudioEventSettings.TelemetryWarnings.Add(LowVoltageWarning(TeleAttributes.BatVoltage, "Battery one low"));
            _session.Monitor.SetTelemetryActivity(true);
            // The driver presses the logging button.
            _session.Monitor.HandleCPButtonEvent(Trimmer.AuxTrim1_Up, 1);
            Assert.True(Globals.IoC.Resolve<TelemFileManager>().IsLogging);

            var packet = CellsPacket(0, 3000);
            _session.App.SendTelemetry(Enumerable.Repeat(new[] { packet[0] }.Concat(packet).ToArray(), 5));

            Assert.True(_session.Spoken("speak Battery one low"));
            Assert.Equal(18, _session.Monitor.SmartBatteries[0].Voltage.Value, 3);
            var log = File.ReadAllBytes(Path.Combine(Globals.DownloadsPath, "Run.tlm"));
            // The log holds each packet as the CP monitor hands it on: byte pairs after the ids swapped.
            var swapped = packet.Take(2).Concat(Enumerable.Range(1, 7).SelectMany(i => new[] { packet[2 * i + 1], packet[2 * i] })).ToArray();
            Assert.Contains(Convert.ToHexString(swapped), Convert.ToHexString(log));
        }

        [Fact]
        public void WarningSpeaksOnlyOnceTheReadingIsPastItsLimit()
        {
            _session.Model.AudioEventSettings.TelemetryWarnings.Add(LowVoltageWarning(TeleAttributes.Bat2Voltage, "Battery two low"));

            foreach (var millivolts in new ushort[] { 4000, 3000 })
            {
                var bytes = GCHandle.Alloc(CellsPacket(1, millivolts), GCHandleType.Pinned);
                var reading = TelemetryParser.ParsePacket((EEventId)ETelemetryId.TELEM_SMARTBATT, bytes.AddrOfPinnedObject()).ToTelemetryPacket();
                bytes.Free();
                _session.Monitor.HandleTelemetrySmartBattEvent((SmartBatteryPacket)reading, 0);
                TelemetryWarningProcessor.ParseWarning(reading);
                Assert.Equal(millivolts < 3500, _session.Spoken("speak Battery two low"));
            }
        }

        [Fact]
        public void VoiceMacrosAreFilledFromTheMonitorAndTelemetry()
        {
            // The throttle trim moved on the transmitter; the CP reports it.
            _session.App.Host.Trim("kCPSID_ThrottleTrim", -5);
            _session.Monitor.TxVoltage = 8.4f;
            _session.App.WaitFor(() => _session.Monitor.ThrottleCurrentTrim == -5);

            VoiceEventProcessor.ProcessVoiceEvent("Throttle $THROTTLETRIM battery $TxVoltage", 1);

            Assert.True(_session.Spoken("speak Throttle 5Down battery 8.4"), string.Join("\n", PlaybackLog.Entries.TakeLast(3)));
            // The device keeps its trim where it was left, for the tests that follow.
            _session.App.Host.Trim("kCPSID_ThrottleTrim", 0);
        }
    }
}
