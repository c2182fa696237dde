/*
 * Shows up to twelve vertical sliders, each filled from the shared MonitorStatus reading at the
 * same index and titled from a FeatureEnumerator for the current model. The constructor inflates
 * the layout. OnFinishInflate then collects the sliders, loads their current percents, subscribes
 * to MonitorStatus changes and sets titles and visibility. The subscription follows the window: it
 * is dropped on detach and restored, with a fresh read, on reattach. Change notifications refresh
 * every slider on the main thread when the MONITOR_DATA property changes.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.UI.Common;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    public class HorizontalMonitorControl : LinearLayout
    {
        private SystemSettings _settings;
        private MonitorStatus _monitor;
        private ICPService _cp;
        private VerticalMonitorSlider[] _monitorSliders;

        public HorizontalMonitorControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _cp = IoC.Resolve<ICPService>();
            _monitor = IoC.Resolve<MonitorStatus>();
            _settings = IoC.Resolve<SystemSettings>();
            InitializeViews(context);
        }

        private void InitializeViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.HorizontalMonitorControl, this);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            _monitorSliders = GetSliders();

            ApplySettings();

            RegisterEventHandlers();

            EnumerateFeatures();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Subscribe again when reattached, and refresh readings that changed while detached.
            if (_monitorSliders != null)
            {
                // Skipped until OnFinishInflate has filled the slider array.
                RegisterEventHandlers();
                ApplySettings();
            }
        }

        protected override void OnDetachedFromWindow()
        {
            _monitor.PropertyChanged -= MonitorStatus_PropertyChanged;
            base.OnDetachedFromWindow();
        }

        private void RegisterEventHandlers()
        {
            // Removing before adding leaves exactly one subscription, even when this runs again on
            // reattach.
            _monitor.PropertyChanged -= MonitorStatus_PropertyChanged;
            _monitor.PropertyChanged += MonitorStatus_PropertyChanged;
        }
        
        private void ApplySettings()
        {
            for (int i = 0; i < _monitorSliders.Length; i++)
                _monitorSliders[i].CurrentPercent = _monitor.Percent(i, true);
        }
        public void EnumerateFeatures()
        {
            FeatureEnumerator enumerator = new FeatureEnumerator(Resources, _settings.CurrentModel, false);
            // Example: a model with 8 monitors and an enumerator listing 10 features shows sliders
            // 0 to 7 and sets 8 to 11 to Gone, so they take no space.
            int count = Math.Min(_settings.CurrentModel.MonitorCount, enumerator.Count);
            for (int i = 0; i < _monitorSliders.Length; i++)
            {
                if (i < count)
                {
                    _monitorSliders[i].Title = enumerator.GetAbbr(i);
                    _monitorSliders[i].Visibility = ViewStates.Visible;
                }
                else
                    _monitorSliders[i].Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Array order defines the index passed to Percent and GetAbbr, so ProgressBar0 shows
        /// monitor 0.
        /// </summary>
        private VerticalMonitorSlider[] GetSliders() => new VerticalMonitorSlider[]
        {
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar0),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar1),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar2),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar3),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar4),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar5),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar6),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar7),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar8),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar9),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar10),
            FindViewById<VerticalMonitorSlider>(Resource.Id.ProgressBar11) 
        };

        #region Event Handlers

        private void MonitorStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Posting to the application's synchronization context runs the slider updates on the
            // main thread, whichever thread raised the event.
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                if (e.PropertyName == "MONITOR_DATA")
                {
                    for (int i = 0; i < _monitorSliders.Length; i++)
                        _monitorSliders[i].CurrentPercent = _monitor.Percent(i, true);
                }
            }, null);
        }
        #endregion
    }
}
