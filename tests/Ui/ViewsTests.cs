using System.Collections.ObjectModel;
using Android.Graphics;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.Tests.App;
using PritaRen.UI;
using PritaRen.UI.Views;
using PritaRen.UI.Views.ColorPicker;
using PritaRen.UI.Views.Telemetry;
using CurvePoint = PritaRen.Core.Models.Point;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// The custom controls, each shown on a screen as a layout holds it and driven by touch
    /// through the host: the slider ends step 1 (59 px wide), a tap is confirmed after 300 ms.
    /// </summary>
    public class ViewsTests
    {
        /// <summary>
        /// Every slider in these tests uses this width and height, so they all map touches to the
        /// same 59 px ends.
        /// </summary>
        private const string Size = "android:layout_width=\"match_parent\" android:layout_height=\"60dp\"";

        [Fact]
        public void ChannelPropertiesEditTheChannelItsTabsShow()
        {
            using var app = new AppSession();
            var vm = new ChannelGroupViewModel();
            vm.Channels.Add(new Channel { ServoNumber = 0, HighPercent = 100 });
            vm.Channels.Add(new Channel { ServoNumber = 1, HighPercent = 80 });
            var props = ViewHostActivity.Show<ChannelProps>(app, "<PritaRen.UI.Views.ChannelProps android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
                view => view.SetViewModel(null, new[] { "Low", "Center", "High" }, vm));
            vm.OnViewShowing();

            // x 1275 lies in the right end, so the value steps up by one, from 100 to 101.
            app.Host.Touch("ChannelPropsHighSlider", 1275, 40);
            Assert.Equal(101, vm.Channels[0].HighPercent);
            // Width 1280: the handle of 101 on 0..150 sits at 59 + 1162 * 101 / 150; 116 px more is 15.
            app.Host.Drag("ChannelPropsHighSlider", 841, 40, 957, 40);
            Assert.Equal(116, vm.Channels[0].HighPercent);

            // x 1000 falls on the second tab, which shows channel 1 and its 80 %.
            app.Host.Touch("ChannelPropsTabs", 1000, 25);
            Assert.Equal(80, props.FindViewById<Slider>(Resource.Id.ChannelPropsHighSlider).CurrentValue);
            // Reverse changes only the channel whose tab is shown.
            app.Host.Tap("ChannelPropsReverse");
            Assert.True(vm.Channels[1].ReverseChannel);
            Assert.False(vm.Channels[0].ReverseChannel);

            // Servo 1 at 1365 of 0..2048 (1024 centre) is 50 % of travel.
            Globals.IoC.Resolve<MonitorStatus>().SetServoValues(new ushort[] { 1024, 1365 });
            Assert.Equal(50, props.FindViewById<MonitorSlider>(Resource.Id.ChannelPropsMonitor).CurrentPercent);
            // A servo reading moves the monitor and leaves the edited percentage as it was.
            Assert.Equal(116, vm.Channels[0].HighPercent);
        }

        [Fact]
        public void MonitorBarsShowTheModelsChannelsAndFollowTheCp()
        {
            using var app = new AppSession();
            // Three channels: ProgressBar2 is the last bar shown and ProgressBar3 is hidden.
            Globals.IoC.Resolve<SystemSettings>().CurrentModel.MonitorCount = 3;
            ViewHostActivity.Show<HorizontalMonitorControl>(app, "<PritaRen.UI.Views.HorizontalMonitorControl android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />");

            // With 1024 as centre and 1024 counts per 150 %: 2048 is 150 %, 0 is -150 %, and 1365
            // is (341 / 1024) * 150, about 50 %.
            app.Host.Channel(0, 2048);
            app.Host.Channel(1, 0);
            app.Host.Channel(2, 1365);
            var screen = app.Host.Wait(300) + app.Host.Screen();

            Assert.Contains("ProgressBar2 visible", screen);
            Assert.Contains("ProgressBar3 gone", screen);
            Assert.Contains("\"AX1\"", screen);
            Assert.Contains("\"150%\"", screen);
            Assert.Contains("\"-150%\"", screen);
            Assert.Contains("\"50%\"", screen);
        }

        [Fact]
        public void SliderStaysInItsRangeAndOnItsSideOfTheSliderItIsTiedTo()
        {
            using var app = new AppSession();
            ViewHostActivity.Show<Slider>(app,
                $"<PritaRen.UI.Views.Slider android:id=\"@+id/ChannelPropsLowSlider\" {Size} app:min=\"0\" app:max=\"10\" />"
                + $"<PritaRen.UI.Views.Slider android:id=\"@+id/ChannelPropsHighSlider\" {Size} app:min=\"0\" app:max=\"10\" />");
            var low = app.Host.CurrentActivity.FindViewById<Slider>(Resource.Id.ChannelPropsLowSlider);
            var high = app.Host.CurrentActivity.FindViewById<Slider>(Resource.Id.ChannelPropsHighSlider);
            // Low is tied to high and must stay below it.
            low.ClampTo(high, false);
            int changes = 0;
            high.CurrentValueChanged += (s, e) => changes++;

            // From the middle value 5, five touches reach 10 and the sixth is held at the max.
            // That is why at least five changes are counted.
            for (int i = 0; i < 6; i++)
                app.Host.Touch("ChannelPropsHighSlider", 1275, 40);
            Assert.Equal(10, high.CurrentValue);
            Assert.True(changes >= 5);

            // Low sits at 5 (the middle, x 640): dragged past high it follows the finger up to 9,
            // just below high (x 1105), and dragged left it moves.
            app.Host.Drag("ChannelPropsLowSlider", 640, 40, 1220, 40);
            Assert.Equal(9, low.CurrentValue);
            // Value v sits at x 59 + 1162 * v / 10, so 9 is at 1105 and 3 is at about 408.
            app.Host.Drag("ChannelPropsLowSlider", 1105, 40, 408, 40);
            Assert.Equal(3, low.CurrentValue);
        }

        [Fact]
        public void ValuesSliderStepsThroughItsKeys()
        {
            using var app = new AppSession();
            var slider = ViewHostActivity.Show<ValuesSlider>(app, $"<PritaRen.UI.Views.ValuesSlider android:id=\"@+id/ChannelPropsHighSlider\" {Size} />");
            slider.ValueDictionary = new Dictionary<int, string> { { 100, "0.1 s" }, { 250, "0.25 s" }, { 500, "0.5 s" } };

            // 200 is not a key, so it becomes 250, the nearest one.
            slider.CurrentValue = 200;
            Assert.Equal(250, slider.CurrentValue);
            app.Host.Touch("ChannelPropsHighSlider", 1275, 40);
            // The second step right is already on the last key and stays at 500.
            app.Host.Touch("ChannelPropsHighSlider", 1275, 40);
            Assert.Equal(500, slider.CurrentValue);
            app.Host.Touch("ChannelPropsHighSlider", 5, 40);
            // Two steps left from 500 go to 250 and then 100.
            app.Host.Touch("ChannelPropsHighSlider", 5, 40);
            Assert.Equal(100, slider.CurrentValue);
        }

        [Fact]
        public void DecimalSeekBarScalesTheBarToItsRangeAndDigits()
        {
            using var app = new AppSession();
            var bar = ViewHostActivity.Show<DecimalSeekBar>(app, "<PritaRen.UI.Views.DecimalSeekBar android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />");
            var changes = new List<DecimalSeekBar.ValueChangedEventArgs>();
            bar.ValueObservable.Subscribe(changes.Add);

            // The range is 1.5 to 3 with 2 digits. The middle of the bar, x 640 of 1280, is 2.25.
            bar.SetRange(1.5, 3, 2);
            app.Host.Touch("internalSlider", 640, 5);
            Assert.Equal(2.25, bar.Value, 6);
            Assert.True(changes[^1].FromUser);
            app.Host.Touch("internalSlider", 1280, 5);
            Assert.Equal(3, bar.Value, 6);
        }

        [Fact]
        public void SwitchAndChannelSelectorsTakeTheButtonTapped()
        {
            using var app = new AppSession();
            var virtualSwitch = ViewHostActivity.Show<VirtualSwitchControl>(app,
                "<PritaRen.UI.Views.VirtualSwitchControl android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />"
                + "<PritaRen.UI.Views.AuxChannelSelector android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />");
            var selector = app.Host.CurrentActivity.FindViewById<RadioGroup>(Resource.Id.BtnGroup).Parent as AuxChannelSelector;
            int position = -1, channel = -1;
            virtualSwitch.SelectedPositionChanged += (s, p) => position = p;
            selector.SelectedChannelChange += (s, c) => channel = c;

            // Starting from 0 means a change to 3 can only come from the tap.
            virtualSwitch.SelectedPosition = 0;
            app.Host.Tap("RadioButton3");
            Assert.Equal((3, 3), (position, virtualSwitch.SelectedPosition));
            Assert.False(virtualSwitch.FindViewById<RadioButton>(Resource.Id.RadioButton0).Checked);

            app.Host.Tap("Btn3");
            Assert.Equal((3, 3), (channel, selector.SelectedChannel));
            // Values outside 1 to 10 are clamped: 0 becomes 1 and 15 becomes 10.
            selector.SelectedChannel = 0;
            Assert.Equal(1, selector.SelectedChannel);
            selector.SelectedChannel = 15;
            Assert.Equal(10, selector.SelectedChannel);
        }

        [Fact]
        public void GaugesFormatTheirReadingAndPlaceItInTheirRange()
        {
            using var app = new AppSession();
            var rpm = new GaugeProbe(app, GaugeInputType.RPM, false);
            var amps = new GaugeProbe(app, GaugeInputType.Current, false);

            // RPM is shown with no decimals and is cut, not rounded: 1999.9 gives 1,999, not
            // 2,000.
            Assert.Equal("1,999", rpm.Format(1999.9f));
            Assert.Equal("999", rpm.Format(999.9f));
            Assert.Equal("12,345.60", amps.Format(12345.6f));
            Assert.Equal("999.50", amps.Format(999.5f));
            // With Maximum 50 the share is value / 50, kept within 0 to 1: 25 gives 0.5, 60 gives
            // 1, -5 gives 0.
            Assert.Equal(1f, amps.Percent(60));
            Assert.Equal(0f, amps.Percent(-5));
            Assert.Equal(0.5f, amps.Percent(25));
            // In preview, 0.8 comes back even for a reading of 0.
            Assert.Equal(0.8f, new GaugeProbe(app, GaugeInputType.Current, true).Percent(0));
        }

        [Fact]
        public void ResizedGaugePanelKeepsItsNewRowShares()
        {
            using var app = new AppSession();
            var panel = new TelemetryPanel<SensorGaugeModel> { RowCount = 2, ColumnCount = 1 };
            panel.Resize();
            panel.SetCellMap(0, 0, new SensorGaugeModel { Name = "RX", Gauge = GaugeType.Bar, InputType = GaugeInputType.RxVoltage, Maximum = 10 });
            var model = Globals.IoC.Resolve<SystemSettings>().CurrentModel;
            model.GaugePanels.Add(panel);
            // An empty layout only opens a screen; its content is replaced right after.
            ViewHostActivity.Show<LinearLayout>(app, "");
            var activity = app.Host.CurrentActivity;
            // The Id lets the host find the layout by name for the hold.
            var layout = new ResizableGaugeLayout(activity, 1) { Id = Resource.Id.RootLayout };
            activity.SetContentView(layout);

            // The rows meet at y 360 of 720; a long press there, then the finger moves 100 down.
            app.Host.Hold("RootLayout", 640, 360, 640, 460);
            layout.Pause();

            // Row 0 now spans 0 to 460 and row 1 spans 460 to 720: 460/720 ≈ 0.639 and 260/720 ≈
            // 0.361, which add up to 1.
            Assert.Equal(460f / 720, panel.RowWeight(0), 3);
            Assert.Equal(260f / 720, panel.RowWeight(1), 3);
        }

        [Fact]
        public void LaunchCurveGraphAddsAPointBetweenTwoUntilItHoldsEight()
        {
            using var app = new AppSession();
            var graph = ViewHostActivity.Show<LaunchCurveGraph>(app,
                "<PritaRen.UI.Views.LaunchCurveGraph android:id=\"@+id/RootLayout\" android:layout_width=\"match_parent\" android:layout_height=\"300dp\" />");
            graph.Points = new ObservableCollection<CurvePoint> { new CurvePoint(0, 0), new CurvePoint(100, 100) };

            // X 0..100 spans 40..1240 px; y 150 is midway between the points' heights.
            app.Host.Touch("RootLayout", 640, 150);
            Assert.Equal(3, graph.Points.Count);
            // x 640 is 40 + 1200 * 50 / 100, so the new point is time 50, power 50 and sits
            // between the two at index 1.
            Assert.Equal((1, 50, 50), (graph.SelectedPointNum, graph.SelectedTime, graph.SelectedPower));

            graph.Points = new ObservableCollection<CurvePoint>(new[] { 0, 5, 10, 15, 20, 25, 30, 100 }.Select(x => new CurvePoint(x, x)));
            // With eight points a touch adds nothing and a message appears on screen instead.
            Assert.Equal("", app.Host.Touch("RootLayout", 1000, 150));
            Assert.Equal(8, graph.Points.Count);
            Assert.Contains("maximum number of points", app.Host.Screen());
        }

        [Fact]
        public void ColorPickerHueFollowsTheAngleItsIndicatorIsDraggedTo()
        {
            using var app = new AppSession();
            var picker = ViewHostActivity.Show<HslColorPicker>(app,
                "<PritaRen.UI.Views.ColorPicker.HslColorPicker android:id=\"@+id/RootLayout\" android:layout_width=\"400dp\" android:layout_height=\"400dp\" />");
            int changes = 0;
            picker.ColorChanged += (s, e) => changes++;
            // Red sets hue 0, so the indicator starts at angle 0.
            picker.SetColor(Color.Rgb(255, 0, 0));

            // Hue 0 puts the indicator at angle 0 on a ring of radius 200 - 17 - 1 around (200, 200);
            // half of the 155 degree hue arc is hue 180.
            double angle = 77.5 * Math.PI / 180;
            // The hold starts on the indicator at 200 + 182 = 382 and ends at 77.5 degrees on the
            // same ring.
            app.Host.Hold("RootLayout", 382, 200, (float)(200 + 182 * Math.Cos(angle)), (float)(200 + 182 * Math.Sin(angle)));

            Assert.True(changes > 0);
            // Hue 180 at full saturation is cyan.
            Assert.Equal(Color.Rgb(0, 255, 255).ToArgb(), picker.Color.ToArgb());
        }

        /// <summary>A bar gauge whose formatting and range rules a test can read.</summary>
        private sealed class GaugeProbe : BarGauge
        {
            /// <summary>
            /// Maximum is fixed at 50 for every probe, which is the base of the percentages
            /// checked.
            /// </summary>
            public GaugeProbe(AppSession app, GaugeInputType input, bool preview)
                : base(app.Host.Application, new SensorGaugeModel { Name = "Gauge", Gauge = GaugeType.Bar, InputType = input, Maximum = 50 }, preview)
            {
            }

            public string Format(float value) => GetFormattedValue(value);

            public float Percent(float value) => GetRangePercent(value);
        }
    }
}
