/*
 * Shows live channel positions and the steering and throttle trims on one dashboard page.
 * OnCreateView inflates the layout, collects twelve compact channel sliders and two trim sliders,
 * and fills them from the view model's monitor status. It then subscribes to PropertyChanged, and
 * finally titles or hides the channel sliders by the model's channel count. From then on, the
 * handler refreshes one trim slider for each trim property, or all channel sliders on
 * "MONITOR_DATA". OnDestroyView unhooks that handler before the base page tears down the view
 * model and scroll handlers.
 */
using System.ComponentModel;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Pages
{
    /// <summary>
    /// The Register attribute fixes the Java class name under which Android creates this fragment.
    /// </summary>
    [Register("pritaren.ui.fragments.DashboardMonitorPage")]
    public class DashboardMonitorPage : DashboardPageBase<DashboardMonitorViewModel>
    {
        /// <summary>
        /// Holds twelve sliders in channel order; entry i shows Percent(i, true) and is titled with
        /// i + 1.
        /// </summary>
        private MonitorSliderCompact[] _monitorSliders;
        private MonitorSlider _steeringTrim;
        private MonitorSlider _throttleTrim;

        /// <summary>
        /// Passes an empty parameter string, which the base stores and later hands to
        /// InitFromBundle.
        /// </summary>
        public DashboardMonitorPage() : base(string.Empty)
        {
        }

        public DashboardMonitorPage(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must run first: the base resolves ViewModel and initializes it, and everything below
            // reads ViewModel. The base returns null, so this method sets MainView itself.
            base.OnCreateView(inflater, container, savedInstanceState);

            // MainView has to be set here, before FindControls, because GetSliders reads MainView.
            MainView = inflater.Inflate(Resource.Layout.DashboardMonitor, null);

            FindControls(MainView);
            ApplySettings();
            // Subscribing after ApplySettings means the sliders already show current values when
            // the first change arrives.
            RegisterEventHandlers();

            var enumerator = new FeatureEnumerator(Resources, ViewModel.CurrentModel, false);
            // Sliders past the model's MonitorCount are hidden. Visible ones are titled "n: abbr"
            // counting from 1.
            EnumerateFeatures(_monitorSliders, enumerator, ViewModel.CurrentModel.MonitorCount);

            return MainView;
        }

        #region Cleanup

        public override void OnDestroyView()
        {
            // Unhooked before base.OnDestroyView calls ViewModel.OnViewHiding. If it stayed
            // attached, later changes would post updates to sliders of a destroyed view.
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;

            base.OnDestroyView();
        }

        #endregion Cleanup

        #region Update UI

        private void FindControls(View view)
        {
            _steeringTrim = view.FindViewById<MonitorSlider>(Resource.Id.DashboardHomeSteeringTrim);
            _throttleTrim = view.FindViewById<MonitorSlider>(Resource.Id.DashboardHomeThrottleTrim);

            // GetSliders searches MainView, not the view passed in. Both are the same because
            // MainView is set before FindControls is called.
            _monitorSliders = GetSliders(MainView);
        }

        private void ApplySettings()
        {
            _steeringTrim.CurrentPercent = ViewModel.MonitorStatus.SteeringCurrentTrim;
            _throttleTrim.CurrentPercent = ViewModel.MonitorStatus.ThrottleCurrentTrim;

            // Slider i shows channel i, so the slider order in GetSliders must match the channel
            // order.
            for (var i = 0; i < _monitorSliders.Length; i++)
            {
                _monitorSliders[i].CurrentPercent = ViewModel.MonitorStatus.Percent(i, true);
            }
        }

        #endregion

        #region Event Handlers

        private void RegisterEventHandlers()
        {
            // Removing before adding keeps exactly one subscription when the view is created more
            // than once.
            ViewModel.MonitorStatus.PropertyChanged -= MonitorStatus_PropertyChanged;
            ViewModel.MonitorStatus.PropertyChanged += MonitorStatus_PropertyChanged;
        }

        private void MonitorStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property changes can arrive off the UI thread, so slider updates are posted to the
            // main context.
            Application.SynchronizationContext.Post((_) =>
            {
                // Names are compared as exact strings. Any other property name still posts a
                // callback, but that callback does nothing.
                if (e.PropertyName == "SteeringCurrentTrim")
                {
                    _steeringTrim.CurrentPercent = ViewModel.MonitorStatus.SteeringCurrentTrim;
                }
                else if (e.PropertyName == "ThrottleCurrentTrim")
                {
                    _throttleTrim.CurrentPercent = ViewModel.MonitorStatus.ThrottleCurrentTrim;
                }
                else if (e.PropertyName == "MONITOR_DATA")
                {
                    // Refreshes all twelve sliders, including those hidden by EnumerateFeatures.
                    for (var i = 0; i < _monitorSliders.Length; i++)
                    {
                        _monitorSliders[i].CurrentPercent = ViewModel.MonitorStatus.Percent(i, true);
                    }
                }
            }, null);
        }
        #endregion

        #region Common Utils

        /// <summary>
        /// Only the first numChannels sliders are shown. If numChannels is larger than the slider
        /// count, the extra channels are never displayed.
        /// </summary>
        private static void EnumerateFeatures(MonitorSliderCompact[] slider, FeatureEnumerator featEnum, int numChannels)
        {
            // With numChannels = 8, sliders 0 to 7 become visible and are titled "1: …" through
            // "8: …", while sliders 8 to 11 are set to Gone. A count of zero or less hides every
            // slider.
            for (int i = 0; i < slider.Length; ++i)
            {
                if (i < numChannels)
                {
                    string abbreviation = featEnum.GetAbbr(i);
                    slider[i].Title = $"{(i + 1)}: {abbreviation}";
                    slider[i].Visibility = ViewStates.Visible;
                }
                else
                {
                    slider[i].Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// The array order sets channel order: index 0 is channel 1 on screen. This page supports
        /// at most 12 channels.
        /// </summary>
        private MonitorSliderCompact[] GetSliders(View view)
        {
            // Each of these ids must exist in the DashboardMonitor layout, because the later loops
            // use every entry without a null check.
            return new MonitorSliderCompact[]
            {
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider0),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider1),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider2),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider3),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider4),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider5),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider6),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider7),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider8),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider9),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider10),
                view.FindViewById<MonitorSliderCompact>(Resource.Id.DashboardMonitorSlider11)
            };
        }
        #endregion
    }
}
