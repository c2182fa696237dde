using Android.Content;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.Activities;
using PritaRen.UI.Activities.Telemetry;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using Uri = Android.Net.Uri;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The dialogs and stand-alone screens, each opened the way its caller opens it and driven
    /// through the host.
    /// </summary>
    public class DialogsTests
    {
        /// <summary>
        /// The empty layout gives dialogs an activity and a fragment manager to be shown from.
        /// </summary>
        private static FragmentActivity ShowHost(AppSession app) =>
            (FragmentActivity)ViewHostActivity.Show<LinearLayout>(app, "").Context;

        [Fact]
        public void AssigningAControlThatIsInUseAsksThenMovesIt()
        {
            using var app = new AppSession();
            var model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
            // Timer 1's on-the-fly button already uses Ch3 Trim Up, so picking the Ch3 trim below
            // clashes with it.
            model.Timer1Settings.OtfButton = Trimmer.Ch3_Trim_Up;
            var button = ViewHostActivity.Show<TrimmerButton>(app,
                "<PritaRen.UI.Views.TrimmerButton android:id=\"@+id/RootLayout\" android:layout_width=\"wrap_content\" android:layout_height=\"wrap_content\" />");

            app.Host.Tap("RootLayout");
            // A button that takes any control picks the trim that is moved.
            app.Host.Trim("kCPSID_ServoCh4Trim", 5);
            // Moving the Ch4 trim shows its direction control.
            Assert.True(app.WaitFor(() => System.Text.RegularExpressions.Regex.IsMatch(app.Host.Screen(), "TrimmerSelectCh4TrimDirection [^\n]* visible")), app.Host.Screen());
            app.Host.Tap("TrimmerSelectKnob");
            app.Host.Tap("TrimmerSelectCh3Trim");
            Assert.Contains("already assigned", app.Host.Screen());
            app.Host.Tap("DialogOkButton");
            // OK on the warning takes the trim from the timer before the button has been saved.
            Assert.Equal(Trimmer.None, model.Timer1Settings.OtfButton);
            // A picked control starts in its own direction; its switch turns it the other way.
            app.Host.Tap("TrimmerSelectCh3TrimDirection");
            app.Host.Tap("DialogOkButton");

            // The direction switch turns the picked trim from Up to Down.
            Assert.Equal(Trimmer.Ch3_Trim_Down, button.SelectedTrimmer);
            Assert.Equal("Aux Trim (Down)", button.Text);
        }

        [Fact]
        public void CalibrationSavedFromTheDialogReachesTheCp()
        {
            using var app = new AppSession();
            var activity = ShowHost(app);
            new DialogCalibrateFragment().Show(activity.SupportFragmentManager, "DialogCalibrate");
            app.Host.Wait(400);

            app.SweepSticks();
            app.Host.Tap("DialogOkButton");

            // OK closes the dialog and writes the calibration to the CP.
            Assert.Null(Android.App.ActivityThread.CurrentDialog);
            Assert.Equal(8500, app.Cp.GetRadioRawCalibrationInputs()[(int)EGlueIndex.Glue2]);
        }

        [Fact]
        public void GaugeConfigurationWritesItsCellBackToThePanel()
        {
            using var app = new AppSession();
            var panel = new TelemetryPanel<SensorGaugeModel>();
            panel.SetCellMap(0, 0, new SensorGaugeModel { Name = "Gauge 1", Gauge = GaugeType.Bar, InputType = GaugeInputType.RxVoltage });
            // The screen edits the cell of this static panel at the row and column given in the
            // intent.
            GaugeConfigurationViewModel.EditingPanel = panel;
            var intent = new Intent(app.Host.Application, typeof(GaugeConfigurationActivity));
            intent.PutExtra(GaugeConfigurationActivity.INTENT_ROW_INDEX, 0);
            intent.PutExtra(GaugeConfigurationActivity.INTENT_COL_INDEX, 0);

            app.Host.StartActivity(intent);
            // An unset range takes the sensor's default, widened by a tenth of its span each way.
            Assert.Equal(3.01f, panel.CellMap(0, 0).Minimum, 3);
            Assert.Equal(8.89f, panel.CellMap(0, 0).Maximum, 3);
            app.Host.Text("gaugeNameEditText", "Receiver");
            // The second drop-down is the overlay: its second entry is the major grid.
            app.Host.Tap("spinnerLayout", 1);
            app.Host.Tap("SpinnerOptions", 1);

            // The name and overlay reach the panel's cell while the screen is still open, with
            // nothing saved.
            Assert.Equal("Receiver", panel.CellMap(0, 0).Name);
            Assert.Equal(GaugeOverlayStyle.MajorGrid, panel.CellMap(0, 0).OverlayStyle);
        }

        [Fact]
        public void RfDialogTurnsTheRadioOffAndOnThroughTheCp()
        {
            using var app = new AppSession();
            var activity = ShowHost(app);
            // RF starts on, so the first pass of the dialog turns it off.
            app.Cp.EnableRFCommunications(true);

            new DialogRFActivityFragment().Show(activity.SupportFragmentManager, "RFActivityDialog");
            app.Host.Wait(50);
            app.Host.Tap("RFStateSwitch");
            // OK acts on a long press only.
            app.Host.Tap("DialogOkButton");
            // A short tap leaves RF on and the dialog open.
            Assert.True(app.Cp.IsRFEnabled());
            app.Host.Hold("DialogOkButton");
            Assert.False(app.Cp.IsRFEnabled());
            Assert.Null(Android.App.ActivityThread.CurrentDialog);

            // A new dialog turns RF back on, so the toggle works in both directions.
            new DialogRFActivityFragment().Show(activity.SupportFragmentManager, "RFActivityDialog");
            app.Host.Wait(50);
            app.Host.Tap("RFStateSwitch");
            app.Host.Hold("DialogOkButton");
            Assert.True(app.Cp.IsRFEnabled());
        }

        [Fact]
        public void VoiceKeyboardHandsItsTextBackAndRefusesTextThatWouldBeCut()
        {
            using var app = new AppSession();
            var field = ViewHostActivity.Show<VoiceEditText>(app,
                "<PritaRen.UI.Views.VoiceEditText android:id=\"@+id/RootLayout\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />");

            app.Host.Tap("RootLayout");
            Assert.IsType<CustomKeyboardActivity>(app.Host.CurrentActivity);
            // A macro from the picker is added to the text unless the field would cut it.
            app.Host.Text("target", new string('x', 60));
            app.Host.Tap("keyboard_back");
            app.Host.Tap("gridView", 0);
            Assert.Contains(app.Host.Application.Resources.GetString(Resource.String.Msg_VoiceTextTooLong), app.Host.Tap("gridView", 0));
            // The text is unchanged: the 60 x's are still followed directly by the closing quote.
            Assert.Contains(new string('x', 60) + "\"", app.Host.Screen());
            app.Host.Tap("closeDialog");
            app.Host.Text("target", "Battery ");
            app.Host.Tap("keyboard_back");
            app.Host.Tap("gridView", 0);
            // Two taps on the grid's first entry add one macro: the text ends with a single
            // $TxVoltage.
            app.Host.Tap("gridView", 0);
            app.Host.Tap("closeDialog");
            // Back hands the text to the field and returns to the screen that opened the keyboard.
            app.Host.Back();

            Assert.Equal("Battery $TxVoltage", field.Text);
            Assert.IsType<ViewHostActivity>(app.Host.CurrentActivity);
        }

        [Fact]
        public void FileImportReturnsTheRowsPicked()
        {
            using var app = new AppSession();
            var activity = ShowHost(app);
            var files = new[] { "one.json", "two.json", "three.json" }.Select(f => Tuple.Create(f, Uri.Parse("file:///" + f))).ToList();
            List<Uri> picked = null;
            var dialog = new DialogFileImportFragment(Resource.String.DialogOkButton, Resource.String.DialogOkButton, Resource.String.DialogOkButton, true, files);
            // Dismissed carries the URIs of the picked rows.
            dialog.Dismissed += args => picked = args.SelectedModelUris;
            dialog.Show(activity.SupportFragmentManager, "Import");
            app.Host.Wait(50);

            app.Host.Tap("ModelImportButtonUnchecked", 0);
            app.Host.Tap("ModelImportButtonUnchecked", 2);
            app.Host.Tap("DialogOkButton");

            // Rows 0 and 2 give the first and third files, in list order.
            Assert.Equal(new[] { "file:///one.json", "file:///three.json" }, picked.Select(u => u.ToString()));
        }
    }
}
