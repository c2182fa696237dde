using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Bluetooth;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Tests.App;
using PritaRen.UI;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The model list, the model properties, the Bluetooth transfer and the system settings, each
    /// reached from the dashboard as a user reaches it.
    /// </summary>
    public class ModelsAndSettingsTests
    {
        /// <summary>
        /// The sender appends this after the model's JSON; it is stripped before the JSON is
        /// parsed.
        /// </summary>
        private const string EndMarker = "END_MODEL_TRANSMISSION_MARKER";

        private static ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        private static SystemSettings Settings => Globals.IoC.Resolve<SystemSettings>();

        /// <summary>
        /// Fails the test when the condition is not met within the session's wait.
        /// </summary>
        private static void WaitFor(AppSession app, Func<bool> condition) => Assert.True(app.WaitFor(condition));

        private static bool Shows(AppSession app, string text) => app.Host.Screen().Contains(text);

        /// <summary>The names in the model list, top to bottom.</summary>
        private static string[] ModelNames(AppSession app) =>
            Regex.Matches(app.Host.Screen(), "ModelName \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();

        private static void OpenModelList(AppSession app) => app.Tap("MainModelThumbnail");

        private static void OpenProperties(AppSession app, int row)
        {
            OpenModelList(app);
            app.Tap("ModelEditButton", row);
        }

        private static void OpenSetupPage(AppSession app)
        {
            // Tab 1 of the dashboard is the setup page.
            app.Tap("DashboardTabLayout", 1);
        }

        private static void OpenSettings(AppSession app)
        {
            OpenSetupPage(app);
            app.Tap("DashboardShowSettings");
        }

        /// <summary>Answers the storage permission notice by picking the Download folder.</summary>
        private static void GrantDownloadFolder(AppSession app)
        {
            app.Host.Pick("storage/Download");
            app.Tap("DialogOkButton");
        }

        /// <summary>What a phone in range sends over the link (its "in" file, put there whole).</summary>
        private static void SendFromPhone(string phone, string text)
        {
            // Written under another name and then moved, so "in" only ever appears with its full
            // text.
            File.WriteAllText(Path.Combine(phone, "in.new"), text);
            File.Move(Path.Combine(phone, "in.new"), Path.Combine(phone, "in"));
        }

        /// <summary>
        /// The folder's name is the device name the Bluetooth test reports as found.
        /// </summary>
        private static string NearbyPhone(AppSession app) =>
            Directory.CreateDirectory(Path.Combine(app.Host.HomeDirectory, "bluetooth", "PritaRen Phone")).FullName;

        private static void WalkWizard(AppSession app)
        {
            // Taps forward until the button is hidden; the cap of 20 ends the loop should it never
            // hide.
            for (int page = 0; page < 20 && !app.Host.Tap("FooterForwardButton").Contains("not visible"); page++)
            {
            }
        }

        [Fact]
        public void ModelsAreCreatedActivatedAndReorderedAndStayThatWay()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                OpenModelList(app);
                app.Tap("ModelCreateNewBtn");
                Assert.IsType<ModelSetupActivity>(app.Host.CurrentActivity);
                app.Host.Text("ModelNameText", "Truck");
                WalkWizard(app);
                app.Tap("ModelSetupSaveButton");
                Assert.Equal("Truck", Settings.CurrentModel.Name);
                // The new model is in use, and its match id 1 has reached the CP; the default
                // model holds 0.
                Assert.Equal(1, app.Cp.GetModelMatchId());

                OpenModelList(app);
                Assert.Equal(new[] { "Model 1", "Truck" }, ModelNames(app));
                app.Tap("ModelActivateButton", 0);
                WaitFor(app, () => Shows(app, "DashboardTabLayout"));
                Assert.Contains("ModelTextView \"Model 1\"", app.Host.Screen());
                Assert.Equal(0, app.Cp.GetModelMatchId());

                OpenModelList(app);
                app.Tap("ModelSortDown", 0);
                Assert.Equal(new[] { "Truck", "Model 1" }, ModelNames(app));
                app.Host.Back();
            }

            // A second start on the same home reads back what the first one stored: the model in
            // use and the order.
            using var again = new AppSession(home);
            Assert.Contains("ModelTextView \"Model 1\"", again.Host.Screen());
            OpenModelList(again);
            Assert.Equal(new[] { "Truck", "Model 1" }, ModelNames(again));
        }

        [Fact]
        public void ModelPropertiesAreStoredAndAnExportedModelImportsBack()
        {
            string home;
            using (var app = new AppSession(setupDone: true))
            {
                home = app.Host.HomeDirectory;
                Directory.CreateDirectory(Path.Combine(home, "storage", "Pictures"));
                File.WriteAllText(Path.Combine(home, "storage", "Pictures", "car.png"), "picture");
                OpenProperties(app, 0);
                app.Host.Text("ModelNameText", "Buggy");
                app.Tap("ModelPropertiesColorButton");
                // The touch picks the color that is checked after the restart as the third of the
                // ordered list.
                app.Host.Touch("colorsContentArea", 120, 20);
                app.Tap("DialogOkButton");
                app.Tap("ModelPropertiesThumbnailButton");
                app.Host.Pick("storage/Pictures/car.png");
                app.Tap("ModelImageSelectionButton", 1);
                // Another image, then the imported one again: the imported one is what OK keeps.
                app.Tap("ModelImageSelectionButton", 2);
                app.Tap("ModelImageSelectionButton", 0);
                app.Tap("DialogOkButton");
                app.Tap("ModelDuplicate");
                app.Tap("DialogOkButton");
                app.Tap("ModelExport");
                GrantDownloadFolder(app);
                Assert.Contains("Model saved to SD card", app.Host.Screen());
                app.Tap("DialogOkButton");
            }
            // One file, though two models exist: only the model exported is written, named after
            // it.
            var export = Assert.Single(Directory.GetFiles(Path.Combine(home, "storage", "Download", "model_exports")));
            Assert.StartsWith("Buggy", Path.GetFileName(export));

            using var again = new AppSession(home);
            Assert.Contains("ModelTextView \"Buggy\"", again.Host.Screen());
            var models = Manager.Models;
            Assert.All(models, m => Assert.Equal(ThemeColorHelper.ColorsHexOrdered[2], m.ModelColorHex));
            // The picked image is copied into the app's files, and the copy shares its path.
            Assert.All(models, m => Assert.Equal(Path.Combine(home, "data", "files", "car.png"), m.ModelImagePath));
            // The copy gets a match id of its own.
            Assert.NotEqual(models[0].ModelMatch, models[1].ModelMatch);

            OpenModelList(again);
            again.Tap("ModelImportFromSDBtn");
            // The only file listed is the one exported above, so no row is given.
            again.Tap("ModelImportButtonUnchecked");
            again.Tap("DialogOkButton");
            Assert.Equal(new[] { "Buggy", "Buggy", "Buggy" }, ModelNames(again));
            Assert.Equal(3, Manager.Models.Select(m => m.ModelMatch).Distinct().Count());

            // A reset puts the defaults back; the model keeps its name, id and place. A model not
            // in use becomes the one in use, and the wizard that follows sets it up.
            var last = Manager.Models[2];
            again.Tap("ModelEditButton", 2);
            again.Tap("ModelReset");
            again.Tap("DialogOkButton");
            Assert.IsType<ModelSetupActivity>(again.Host.CurrentActivity);
            var reset = Manager.Models[2];
            // The third row's sort order is 3.
            Assert.Equal(("Buggy", last.ModelMatch, 3), (reset.Name, reset.ModelMatch, reset.SortOrder));
            Assert.Equal(ThemeColorHelper.GetDefaultModelColorHex(), reset.ModelColorHex);
            Assert.Null(reset.ModelImagePath);
            Assert.Same(reset, Settings.CurrentModel);
            again.Host.Text("ModelNameText", "Fresh");
            WalkWizard(again);
            again.Tap("ModelSetupSaveButton");
            Assert.Equal(new[] { "Buggy", "Buggy", "Fresh" }, Manager.Models.Select(m => m.Name));
        }

        [Fact]
        public void AModelSentOverBluetoothIsReceivedByASecondStart()
        {
            string sent;
            var phoneName = BluetoothAdapter.DefaultAdapter.Name;
            using (var app = new AppSession(setupDone: true))
            {
                var phone = NearbyPhone(app);
                OpenProperties(app, 0);
                app.Host.Text("ModelNameText", "Buggy");
                app.Tap("ModelBluetoothTransfer");
                WaitFor(app, () => Shows(app, "BluetoothStatusHeader \"Connected\""));
                app.Tap("BluetoothStatusButton");
                var output = Path.Combine(phone, "out");
                // The output grows as it is sent; only the marker at its end shows the model is
                // all there.
                WaitFor(app, () => File.Exists(output) && File.ReadAllText(output).EndsWith(EndMarker));
                sent = File.ReadAllText(output);
                Assert.Equal("Buggy", ModelManager.FromJson(sent.Replace(EndMarker, "")).Name);
                // The phone's answer ends the transfer; without it the completion notice is not
                // shown.
                SendFromPhone(phone, "TRANSMISSION_SUCCESSFUL");
                WaitFor(app, () => Shows(app, "\"Transfer complete\""));
                app.Tap("DialogOkButton");

                // The Bluetooth test finds the phone.
                app.Host.Back();
                app.Host.Back();
                OpenSetupPage(app);
                app.Tap("DashboardTestFragment");
                app.Tap("TestButton");
                WaitFor(app, () => Shows(app, "Device Found!  Name = PritaRen Phone"));
            }

            // The phone's data is there before the dialog links, so the link reads it at once; the
            // request shows all the same (the read races the link's start: five receives).
            using var second = new AppSession(setupDone: true);
            var sender = NearbyPhone(second);
            OpenModelList(second);
            for (int i = 0; i < 5; i++)
            {
                SendFromPhone(sender, sent);
                second.Tap("ModelReceiveByBTBtn");
                WaitFor(second, () => Shows(second, "wants to send you models."));
                second.Tap("BluetoothStatusButton");
                second.Tap("DialogOkButton");
            }
            // Every receive answers the phone, and the answers are appended with nothing between
            // them.
            Assert.Equal(string.Concat(Enumerable.Repeat("TRANSMISSION_SUCCESSFUL", 5)), File.ReadAllText(Path.Combine(sender, "out")));
            Assert.Equal(new[] { "Model 1" }.Concat(Enumerable.Repeat("Buggy", 5)), ModelNames(second));
            // Each copy received gets its own match id: six models, six ids.
            Assert.Equal(6, Manager.Models.Select(m => m.ModelMatch).Distinct().Count());
            // The adapter's name after the transfers is the one read before the first session.
            Assert.Equal(phoneName, BluetoothAdapter.DefaultAdapter.Name);

            // A name whose "é" straddles two reads of the link (1024 bytes each) arrives whole.
            var at = Encoding.UTF8.GetByteCount(sent[..sent.IndexOf("\"Buggy\"")]) + 1;
            var name = new string('x', 1023 - at) + "é";
            SendFromPhone(sender, sent.Replace("\"Buggy\"", "\"" + name + "\""));
            second.Tap("ModelReceiveByBTBtn");
            WaitFor(second, () => Shows(second, "wants to send you models."));
            second.Tap("BluetoothStatusButton");
            second.Tap("DialogOkButton");
            Assert.Equal(name, Manager.Models.Last().Name);
        }

        [Fact]
        public void SystemSettingsAreStoredAndTheScreenOffersItsTools()
        {
            // A transmitter registered before, with the manual downloaded.
            var home = Path.Combine(Path.GetTempPath(), "pritaren-" + Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(home, "storage", "Download", "PritaRenData")).FullName;
            // First run done and the transmitter registered, so the settings screen shows the
            // registered state.
            File.WriteAllText(Path.Combine(data, SystemSettings.FileName), "{\"OobeCompleted\":true,\"OverlayCheckRequired\":false,\"RadioIsRegistered\":true}");
            File.WriteAllText(Path.Combine(home, "storage", "Download", "manual_en.pdf"), "%PDF-1.4");
            using (var app = new AppSession(home))
            {
                OpenSettings(app);
                app.Host.Text("UserNameText", "Driver");
                app.Tap("UnitsGroupMetric");
                app.Tap("spinnerLayout");
                app.Tap("SpinnerOptions", 1);
                var screen = app.Host.Screen();
                Assert.Contains("UsernameTextView \"Driver\"", screen);
                Assert.Contains("TransmitterRegisteredLabel \"\" visible", screen);
                Assert.Contains("RegisterTransmitterBtn \"\" gone", screen);

                app.Tap("ManualButton");
                // The manual opened is the file found in the Download folder.
                Assert.EndsWith("/manual_en.pdf", ActivityThread.Viewed.Last());
                app.Tap("ELabelButton");
                Assert.Contains("CenterView", app.Host.Screen());
                app.Tap("DialogCloseButton");
                app.Tap("RecalibrateButton");
                Assert.Contains("CalibrateView", app.Host.Screen());
                app.SweepSticks();
                app.Tap("DialogOkButton");
                Assert.Null(ActivityThread.CurrentDialog);
                app.Host.Back();
            }

            using var again = new AppSession(home);
            Assert.Contains("UsernameTextView \"Driver\"", again.Host.Screen());
            OpenSettings(again);
            var shown = again.Host.Screen();
            Assert.Contains("UnitsGroupMetric \"\" checked", shown);
            Assert.Contains("AirWareSpinnerText \"Single Click\"", shown);
            // Spinner option 1 is "Single Click" and is stored as sleep trigger 1.
            Assert.Equal((Units.Metric, 1), (Settings.UnitsMode, Settings.SleepModeTriggerKey));
        }

        [Fact]
        public void TheLastModelIsNeverDeletedAndDeletingTheOneInUseActivatesAnother()
        {
            using var app = new AppSession(setupDone: true);
            OpenProperties(app, 0);
            app.Tap("ModelDelete");
            // Deleting the only model is refused with a notice and leaves the model in place.
            Assert.Contains("There must be at least one model.", app.Host.Screen());
            app.Tap("DialogOkButton");
            Assert.Single(Manager.Models);

            // The copy gets match id 1; deleting the original, which is in use, leaves the copy in
            // use, and its id reaches the CP.
            app.Tap("ModelDuplicate");
            app.Tap("DialogOkButton");
            app.Tap("ModelDelete");
            app.Tap("DialogOkButton");
            // The activation that follows the delete finishes after the tap, so the test waits for
            // it.
            WaitFor(app, () => Manager.Models.Count == 1 && ActivityThread.CurrentDialog == null);
            var left = Manager.Models[0];
            Assert.Same(left, Settings.CurrentModel);
            Assert.Equal(1, left.ModelMatch);
            Assert.Equal(1, app.Cp.GetModelMatchId());
        }

        [Fact]
        public void ImportsOfOneFileGetIdsOfTheirOwnAndAFileThatIsNoModelIsRefused()
        {
            using var app = new AppSession(setupDone: true);
            // A model exported on another transmitter, and files that are no model.
            var exports = Directory.CreateDirectory(Path.Combine(app.Host.HomeDirectory, "storage", "Download", "model_exports")).FullName;
            // A copy through JSON, so editing it leaves the model in use untouched.
            var other = ModelManager.FromJson(ModelManager.ToJson(Settings.CurrentModel));
            other.Name = "Other";
            // An id the imports must not keep as it is: each import below gets a distinct one.
            other.ModelMatch = 254;
            // Written as the app writes its files: UTF-16, no byte order mark.
            File.WriteAllBytes(Path.Combine(exports, "A-Broken.mjson.txt"), Encoding.Unicode.GetBytes("{\"Name\": \"Bro"));
            File.WriteAllBytes(Path.Combine(exports, "B-Backup.mjson.txt"), Encoding.Unicode.GetBytes(Manager.GetBackupJson()));
            File.WriteAllBytes(Path.Combine(exports, "C-Other.mjson.txt"), Encoding.Unicode.GetBytes(ModelManager.ToJson(other)));

            OpenModelList(app);
            app.Tap("ModelImportFromSDBtn");
            GrantDownloadFolder(app);
            // The letters before the names fix the rows: A-Broken is row 0, B-Backup row 1,
            // C-Other row 2.
            for (int row = 0; row < 3; row++)
                app.Tap("ModelImportButtonUnchecked", row);
            app.Tap("DialogOkButton");
            // The broken file and the backup, which holds no single model, are refused with one
            // notice; the other model still comes in.
            Assert.Contains("The model could not be imported.", app.Host.Screen());
            app.Tap("DialogOkButton");
            for (int again = 0; again < 2; again++)
            {
                app.Tap("ModelImportFromSDBtn");
                app.Tap("ModelImportButtonUnchecked", 2);
                app.Tap("DialogOkButton");
            }

            // Importing the same file again brings no notice and adds another copy each time.
            Assert.Null(ActivityThread.CurrentDialog);
            Assert.Equal(new[] { "Model 1", "Other", "Other", "Other" }, ModelNames(app));
            Assert.Equal(4, Manager.Models.Select(m => m.ModelMatch).Distinct().Count());
        }

        [Fact]
        public void RestoringABackupPutsBackItsSettingsAndModels()
        {
            using var app = new AppSession(setupDone: true);
            OpenSettings(app);
            app.Host.Text("UserNameText", "Driver");
            app.Tap("BackupButton");
            GrantDownloadFolder(app);
            Assert.Contains("Backup completed:", app.Host.Screen());
            app.Tap("DialogOkButton");
            // Changed after the backup, so only a restore can bring "Driver" back.
            app.Host.Text("UserNameText", "Someone");
            app.Host.Back();

            // Another model, in use.
            OpenProperties(app, 0);
            app.Tap("ModelDuplicate");
            app.Tap("DialogOkButton");
            app.Host.Back();
            app.Tap("ModelActivateButton", 1);
            // Row 1 is the copy, id 1; the restore below must put id 0 back in use.
            WaitFor(app, () => app.Cp.GetModelMatchId() == 1 && ActivityThread.CurrentDialog == null);

            OpenSettings(app);
            var before = app.Host.CurrentActivity;
            app.Tap("RestoreButton");
            app.Tap("ModelImportButtonUnchecked");
            app.Tap("DialogOkButton");
            // A restore starts a new main activity; waiting on a new instance shows it has
            // happened.
            WaitFor(app, () => app.Host.CurrentActivity is MainActivity main && main != before);
            Assert.Contains("UsernameTextView \"Driver\"", app.Host.Screen());
            // The copy made after the backup is gone, and the model restored is in use again.
            Assert.Single(Manager.Models);
            Assert.Equal(0, app.Cp.GetModelMatchId());
            // The restored settings are written to the settings file as well.
            Assert.Contains("\"Driver\"", File.ReadAllText(Path.Combine(app.Host.HomeDirectory, "storage", "Download", "PritaRenData", SystemSettings.FileName)));
        }
    }
}
