/*
 * Hosts one gauge panel from the selected model, creating a gauge view for each occupied grid cell
 * and refreshing telemetry on a 100 ms timer. Timer ticks arrive on a worker thread and are posted
 * to the view's UI handler. Pause and Resume stop and restart the timer, and Resume also rebuilds
 * the cells.
 */
using Android.Content;
using Android.Views;
using PritaRen.Core.Audio;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using Java.Util;

namespace PritaRen.UI.Views.Telemetry
{
    public class ResizableGaugeLayout : ResizableTelemetryLayout<SensorGaugeModel>
    {
        /// <summary>
        /// Stays null when the panel number is out of range, hence the null-conditional calls in
        /// Resume and Pause.
        /// </summary>
        protected readonly System.Timers.Timer _timer;
        /// <summary>
        /// Set while a posted update is pending, so ticks do not pile up on the UI queue when
        /// processing takes longer than 100 ms.
        /// </summary>
        bool _updateActive = false;

        public ResizableGaugeLayout(Context context, int panelNumber) : base(context)
        {
            var gaugePanels = _selectedModel.GaugePanels;
            // panelNumber is 1-based: panel 1 reads index 0.
            if (gaugePanels != null && gaugePanels.Count >= panelNumber)
            {
                _panel = gaugePanels[panelNumber - 1];
                CreateUI(new CellCreator(CreateView));
                _timer = new System.Timers.Timer();
                _timer.Elapsed += TelemTimer_Elapsed;
                _timer.Interval = 100;
                _timer.Start();
            }
        }

        protected void TelemTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_updateActive) return;
            var handler = Handler;
            // There is no handler until the view is attached, so those ticks are dropped.
            if (handler == null) return;
            _updateActive = true;
            handler.Post(() =>
            {
                ProcessTelemetry();
                // Cleared on the UI thread only after processing, which lets the next tick post
                // again.
                _updateActive = false;
            });
        }

        public void Resume()
        {
            if (_panel != null)
            {
                CreateUI(new CellCreator(CreateView));
            }
            _timer?.Start();
        }

        public void Pause()
        {
            _timer?.Stop();
        }

        private TelemetryView CreateGauge(SensorGaugeModel model)
        {
            switch (model.Gauge)
            {
                case GaugeType.Sweep:
                    return new SweepGauge(_context, model, false);
                case GaugeType.Upsweep:
                    return new UpsweepGauge(_context, model, false);
                case GaugeType.Bar:
                    return new BarGauge(_context, model, false);
                case GaugeType.QuarterRadial:
                    return new QuarterRadialGauge(_context, model, false);
                case GaugeType.FullRadial:
                    return new FullRadialGauge(_context, model, false);
                case GaugeType.Smart:
                    return new SmartGauge(_context, model, false);
            }
            // Unknown gauge types yield null, the same as empty cells.
            return null;
        }
        private TelemetryView CreateView(int row, int col)
        {
            TelemetryView view = null;
            if (_panel.CellMap(row, col) != null)
            {
                view = CreateGauge(_panel.CellMap(row, col));
            }
            return view;
        }
    }
}
