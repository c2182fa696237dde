using Android.Text;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Tests.App;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The rules of the UI helpers: units, the numeric input filters, the storage listings and the
    /// transmitter input packets of the telemetry log.
    /// </summary>
    public class HelperRulesTests
    {
        [Fact]
        public void UnitsFollowTheUnitSystem()
        {
            using var app = new AppSession();
            var settings = Globals.IoC.Resolve<SystemSettings>();

            Assert.Equal(("Feet", "Meters"), (UnitsUtils.GetLabel(UnitType.UnitFeet, Units.US), UnitsUtils.GetLabel(UnitType.UnitFeet, Units.Metric)));
            settings.UnitsMode = Units.US;
            TelemetryWarningProcessor.ResetPowerOnCheck();
            // A warning's threshold is set in display units and compared in metric ones.
            Assert.Equal(37.78f, TelemetryWarningProcessor.GetProperValue(100, true, UnitType.Temperature), 2);
            // The other way, 100 °C shows as 100 × 9 / 5 + 32 = 212 °F; the line above is (100 −
            // 32) × 5 / 9 = 37.78, compared to two decimals.
            Assert.Equal(212f, TelemetryWarningProcessor.GetProperValue(100, false, UnitType.Temperature), 2);
            settings.UnitsMode = Units.Metric;
            // In metric the value passes through unchanged in either direction.
            Assert.Equal(100f, TelemetryWarningProcessor.GetProperValue(100, true, UnitType.Temperature));
        }

        [Fact]
        public void NumericFiltersRefuseTextOutsideTheRangeOrPastTheOtherField()
        {
            using var app = new AppSession();
            var context = app.Host.Application;
            var entry = new EditText(context, null);
            entry.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0, 100) });
            var low = new EditText(context, null) { Text = "30" };
            var high = new EditText(context, null);
            high.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0, 100, low, false) });

            entry.Text = "150";
            // 150 lies outside 0 to 100, so the edit is refused and the field keeps its earlier,
            // empty text.
            Assert.Equal("", entry.Text);
            entry.Text = "-";
            // A lone minus sign gets through as the start of a number still being typed, though
            // the range starts at 0.
            Assert.Equal("-", entry.Text);
            entry.Text = "50";
            Assert.Equal("50", entry.Text);
            high.Text = "20";
            // This filter also refuses a value below the other field's 30, though 20 is inside 0
            // to 100.
            Assert.Equal("", high.Text);
            high.Text = "40";
            Assert.Equal("40", high.Text);
        }

        [Fact]
        public void StorageListsBackupsAndImagesOfTheGrantedFolderAndTheAppsFiles()
        {
            using var app = new AppSession();
            var context = app.Host.Application;
            var folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Backups");
            Directory.CreateDirectory(Path.Combine(folder, "old"));
            // A backup in a subfolder counts too, with or without the .txt ending; notes.txt
            // matches no listing.
            foreach (var name in new[] { "buggy.mjson", "old/truck.mjson.txt", "tx.sysjson", "car.png", "notes.txt" })
                File.WriteAllText(Path.Combine(folder, name), "{}");
            File.WriteAllText(Path.Combine(context.FilesDir.Path, "mine.JPG"), "");
            var storage = new Storage(context);
            // The tree URI names the Backups folder on primary storage, the one filled above.
            storage.SavePermissions(Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ABackups"));

            // Sorted here, since the order the listing returns is not part of the rule.
            Assert.Equal(new[] { "buggy.mjson", "truck.mjson.txt" }, storage.ListAllModelBackups().Select(f => f.Item1).OrderBy(n => n));
            Assert.Equal(new[] { "tx.sysjson" }, storage.ListAllSystemBackups().Select(f => f.Item1));
            Assert.Equal(new[] { "car.png" }, storage.ListAllImagesInSdStorage().Select(f => f.Item1));
            // The extension is matched whatever its case.
            Assert.Equal(new[] { "mine.JPG" }, Storage.ListAllImagesInLocalStorage(context).Select(f => f.Item1));
        }

        [Fact]
        public void TxInputPacketsAlternateSwitchesAndTrimsWithSticks()
        {
            using var app = new AppSession();
            // A monitor of its own: the app's is written by the CP polling meanwhile.
            var monitor = new MonitorStatus();
            monitor.SetSwitchValues(new byte[] { 1, 2, 0, 0, 1 });
            monitor.SetTrimValues(new byte[] { 1, 0, 2, 0, 0, 3 });
            monitor.SetServoValues(new ushort[] { 1500, 500, 1024 });
            var logger = new TxInputLogger();

            logger.ApplyRuntimeData(monitor);
            var digital = logger.GetNextPacket();
            var analog = logger.GetNextPacket();

            // The first packet after new data is the digital one, second byte 0; the analog one
            // follows with 1.
            Assert.Equal(new byte[] { 122, 0 }, digital.Take(2));
            // Trims A-D at bits 0-7, F-G at 10-13; switches E at 8, H-K at 14-21.
            ulong expected = 1 | (2 << 4) | (3 << 12) | (1 << 8) | (2 << 14) | (1 << 20);
            // Each input takes two bits: trims 1, 0, 2, 0, 0, 3 sit at bits 0, 2, 4, 6, 10, 12 and
            // switches 1, 2, 0, 0, 1 at 8, 14, 16, 18, 20, which sums to 1093921.
            Assert.Equal(expected, BitConverter.ToUInt64(digital, 2));
            Assert.Equal(16, digital.Length);
            // Servos 1500, 500 and 1024 land in analog slots 1, 4 and 0; the other slots stay 0.
            Assert.Equal(new short[] { 1024, 1500, 0, 0, 500, 0, 0 }, Enumerable.Range(0, 7).Select(i => BitConverter.ToInt16(analog, 2 + 2 * i)));
            Assert.Equal(new byte[] { 122, 1 }, analog.Take(2));
            // A third call starts the cycle again with a digital packet.
            Assert.Equal(0, logger.GetNextPacket()[1]);
        }
    }
}
