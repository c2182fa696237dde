using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Core
{
    /// <summary>
    /// The model operations the model list, model properties and settings screens rest on: the
    /// last model stays, a copy gets its own model match id, an export comes back as an import,
    /// and a backup restores the settings and models it holds.
    /// </summary>
    public class ModelRulesTests
    {
        [Fact]
        public void LastModelStaysCopiesGetTheirOwnIdAndExportsImportBack()
        {
            using var app = new AppSession();
            var manager = Globals.IoC.Resolve<ModelManager>();
            var settings = Globals.IoC.Resolve<SystemSettings>();
            var first = settings.CurrentModel;
            // The only model can't be deleted: Delete returns false and the model stays.
            Assert.False(manager.Delete(first));

            first.Name = "Buggy";
            Assert.True(manager.Duplicate(first));
            var copy = manager.Models[1];
            Assert.Equal("Buggy", copy.Name);
            // The copy keeps the name but gets a new ModelMatch and is placed second, with sort
            // order 2.
            Assert.NotEqual(first.ModelMatch, copy.ModelMatch);
            Assert.Equal(2, copy.SortOrder);

            // Text that is not a model is refused with false, not an exception.
            Assert.False(manager.Import("not a model"));
            Assert.True(manager.Import(ModelManager.ToJson(first)));
            // An import of an existing model also gets its own ModelMatch: three models give three
            // distinct ids.
            Assert.Equal(3, manager.Models.Select(m => m.ModelMatch).Distinct().Count());

            // Deleting the model in use hands the app another one.
            Assert.True(manager.Delete(first));
            Assert.Same(manager.Models[0], settings.CurrentModel);
        }

        [Fact]
        public void BackupRestoresSettingsAndModelsAndRefusesOtherFiles()
        {
            using var app = new AppSession();
            var manager = Globals.IoC.Resolve<ModelManager>();
            var settings = Globals.IoC.Resolve<SystemSettings>();
            settings.Username = "Driver";
            settings.CurrentModel.Name = "Truggy";
            // Taken before the changes below, so the restore must undo all of them.
            var backup = manager.GetBackupJson();

            settings.Username = "Someone else";
            Assert.True(manager.Duplicate(settings.CurrentModel));
            settings.CurrentModel.Name = "Renamed";
            // A backup with no content is refused by an exception, not by a return value.
            Assert.ThrowsAny<Exception>(() => manager.RestoreBackup("{}"));

            manager.RestoreBackup(backup);
            Assert.Equal("Driver", settings.Username);
            // The copy made after the backup is gone: a restore replaces the model list, it does
            // not merge into it.
            Assert.Single(manager.Models);
            Assert.Equal("Truggy", settings.CurrentModel.Name);
        }

        [Fact]
        public void ModelReportsTheDriveModeInUseChangesByTheirPath()
        {
            var model = new Model();
            model.DriveModes.Add(new DriveMode());
            model.DriveModes.Add(new DriveMode());
            var first = model.CurrentDriveMode;
            var changes = new List<string>();
            // Changes are reported with their full path from the model, such as
            // "CurrentDriveMode.Steering.Rate".
            model.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            first.ThrottleBrake.ThrottleRate = 80;
            model.CurrentDriveModeIndex = 1;
            model.CurrentDriveMode.Steering.Rate = 70;
            // This mode is no longer current, so this change raises nothing.
            first.ThrottleBrake.ThrottleRate = 60;

            Assert.Equal(new[] { "CurrentDriveMode.ThrottleBrake.ThrottleRate", "CurrentDriveMode.Steering.Rate" }, changes);
        }

        [Fact]
        public void DriveTimesGoOnFromWhatWasWrittenThroughAndReset()
        {
            using var app = new AppSession();
            var settings = Globals.IoC.Resolve<SystemSettings>();
            // Set before the TimerManager is made, so its timers start from these times.
            settings.TotalDriveTime = TimeSpan.FromHours(2);
            settings.CurrentModel.ModelDriveTime = TimeSpan.FromHours(1);
            var timers = new TimerManager();
            var service = Globals.IoC.Resolve<TimerService>();
            // At least, not equal: the timer keeps running from where it started.
            Assert.True(service.GetTimer(TimerManager.TOTAL_ID).Value >= TimeSpan.FromHours(2));

            timers.WriteThrough();
            Assert.True(settings.TotalDriveTime >= TimeSpan.FromHours(2));
            Assert.True(settings.CurrentModel.ModelDriveTime >= TimeSpan.FromHours(1));

            timers.ResetModelDriveTime();
            Assert.Equal(TimeSpan.Zero, settings.CurrentModel.ModelDriveTime);
            // The reset restarts the model timer too; a minute allows for the time the test takes.
            Assert.True(service.GetTimer(TimerManager.MODEL_ID).Value < TimeSpan.FromMinutes(1));
        }
    }
}
