/*
 * Shows the dashboard as a tabbed pager whose pages are rebuilt from the current model and live
 * telemetry state, plus an animated SD logging indicator. OnCreateView binds a new adapter and tab
 * strip to the pager and subscribes to logging and new-module events, and OnResume rebuilds the
 * pages on the UI thread and selects the default or last page. OnPageSelected hides the old page,
 * records the new page kind on the view model and shows the new page, while _currentPageIndex
 * holds the page last signalled. While logging, a 500 ms timer cycles four indicator images;
 * OnDestroyView stops it and unsubscribes.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Pages;
using PritaRen.UI.Views;
using Google.Android.Material.Tabs;
using _Fragment = AndroidX.Fragment.App.Fragment;
using _PagerAdapter = AndroidX.ViewPager.Widget.PagerAdapter;
using TelemPanel = PritaRen.Core.Telemetry.Configuration.TelemetryPanel<PritaRen.Core.ViewModels.SensorGaugeModel>;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Android.App;
using AndroidX.ViewPager.Widget;
using PritaRen.Core.Telemetry.Configuration;
using System.Timers;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.DashboardFragment")]
    public class DashboardFragment : PritaRenFragmentBase<DashboardViewModel>
    {
        public NonSwipeableDashboardViewPager _pager;               // Do NOT move this down.
        DashboardFragmentPagerAdapter _adapter;                     // Do NOT move this down.
        TabLayout _tabLayout;
        ImageView _sdIndicator;
        
        TelemFileManager _telemFileMgr;
        /// <summary>
        /// Created by StartSDLoggingTimer and set back to null by StopSDLoggingTimer, so null means
        /// the indicator is not animating.
        /// </summary>
        System.Timers.Timer _sdLoggingTimer;
        /// <summary>
        /// System.Timers.Timer intervals are in milliseconds, so each of the four indicator frames
        /// shows for half a second and a full cycle takes two seconds.
        /// </summary>
        const int TimerDuration = 500;

        public static DashboardFragment _dashFragment;              // To allow access from child fragments. 
        /// <summary>
        /// Drawable id of the frame now shown; -1 matches none of the four frames, so the first
        /// NextSDLoggingImage call moves it to SD_Logging_1.
        /// </summary>
        int _curSDLoggingImgRes = -1;
        /// <summary>
        /// Pager position last passed to SignalFragmentView; -1 means nothing has been signalled,
        /// so the next SignalFragmentView call goes through for any index.
        /// </summary>
        int _currentPageIndex = -1;


        public DashboardFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.Dashboard, null);

            _dashFragment = this;

            SetupViewPagerAndIndicators(view);
            _adapter = new DashboardFragmentPagerAdapter(Activity.SupportFragmentManager);
            _pager.Adapter = _adapter;
            _pager.PageSelected += OnPageSelected;
            // OffscreenPageLimit counts the pages kept alive on each side of the current one, so
            // the page count keeps every page built; UpdateFragmentPager sets it again after each
            // rebuild.
            _pager.OffscreenPageLimit = _adapter._pagerItemList.Count;
            _tabLayout.SetupWithViewPager(_pager);

            _telemFileMgr = Globals.IoC.Resolve<TelemFileManager>();
            // When no TelemFileManager is resolved, no logging events arrive and the indicator
            // stays Gone.
            if (_telemFileMgr != null)
            {
                _telemFileMgr.IsLoggingChanged += TelemFileMgr_IsLoggingChanged;
            }

            // Removing before adding keeps a single subscription if the view is created again on
            // this instance, so one event does not rebuild the pager twice.
            ViewModel.MonitorStatus.NewTelemetryModulePresent -= MonitorStatus_NewTelemetryModulePresent;
            ViewModel.MonitorStatus.NewTelemetryModulePresent += MonitorStatus_NewTelemetryModulePresent;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The pool task only posts back to the UI thread, so the rebuild runs after OnResume
            // has returned and touches the pager and adapter on the UI thread.
            Task.Run(() =>
            {
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Globals.PriorityMon?.Reset();
                        UpdateFragmentPager();      // Call here to build all there fragment pages.
                        _currentPageIndex = -1;     // The rebuilt pages have not been signalled yet.
                        DashboardPage page = ViewModel.CurrentPage;
                        // A pending DefaultPage wins over the last page seen, and it is cleared at
                        // the end so it applies to this resume only.
                        if (ViewModel.DefaultPage != null) 
                            page = ViewModel.DefaultPage.GetValueOrDefault();
                        int index = PageToIndex(page);
                        // If SetCurrentItem raises PageSelected, OnPageSelected signals this index
                        // first, and the call below then sees an equal _currentPageIndex and does
                        // nothing, so OnPageView runs once.
                        _pager.SetCurrentItem(index, true);
                        SignalFragmentView(index);
                        ViewModel.DefaultPage = null;
                    });
                }
            });
        }
        /// <summary>
        /// Returns the first position holding the page kind, or 0 when none matches or there is no
        /// adapter. TelemetryGauges is looked up as Dashboard because the gauge, ESC, battery, GPS
        /// and priority monitor items all share that kind. Example: with Dashboard, DashboardSetup
        /// and OtfMonitor only, a request for OtfLaunch gives 0.
        /// </summary>
        private int PageToIndex(DashboardPage page)
        {
            int index = 0;
            if (page == DashboardPage.TelemetryGauges)
                page = DashboardPage.Dashboard;

            if (_adapter != null)
            {
                int count = _adapter.Count;
                for (int i = 0; i < count; i++)
                {
                    if (_adapter.GetItemPage(i) == page)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }
        /// <summary>
        /// Gives None when there is no adapter; gauge-type positions all come back as
        /// TelemetryGauges.
        /// </summary>
        private DashboardPage IndexToPage(int index)
        {
            var page = DashboardPage.None;
            if (_adapter != null)
            {
                page = _adapter.GetItemPage(index);
            }
            return page;
        }

        void SetupViewPagerAndIndicators(View view)
        {
            _pager = view.FindViewById<NonSwipeableDashboardViewPager>(Resource.Id.viewPager);
            _tabLayout = view.FindViewById<TabLayout>(Resource.Id.DashboardTabLayout);
            _sdIndicator = view.FindViewById<ImageView>(Resource.Id.SDLogIndicator);
            UpdateSDLoggingIndicator();
        }

        /// <summary>
        /// Rebuilds the list in a fixed order: Dashboard, DashboardSetup, OtfLaunch when a start
        /// trimmer is set, OtfMonitor, then telemetry pages only when the model supports telemetry
        /// and it is active. Positions shift with these conditions, which is why pages are found
        /// through PageToIndex.
        /// </summary>
        void UpdateFragmentPager()
        {
            _adapter.RemoveAllFragments();
            _adapter.AddItem(new GenericPagerItem(new DashboardHomePage(), DashboardPage.Dashboard, GetString(Resource.String.FooterDashboard)));
            _adapter.AddItem(new GenericPagerItem(new DashboardSetupPage(), DashboardPage.DashboardSetup, GetString(Resource.String.DashboardSetupTitle)));
            if (ViewModel.CurrentModel.LaunchSettings.StartOtfButton != Trimmer.None)
            {
                _adapter.AddItem(new GenericPagerItem(new DashboardLaunchPage(), DashboardPage.OtfLaunch, GetString(Resource.String.DashboardLaunchTitle)));
            }

            _adapter.AddItem(new GenericPagerItem(new DashboardMonitorPage(), DashboardPage.OtfMonitor, GetString(Resource.String.DashboardMonitorTitle)));

            if (ViewModel.CurrentModel.SupportsTelemetry && ViewModel.MonitorStatus.TelemetryIsActive)
            {
                _adapter.AddItem(new GenericPagerItem(new DashboardTelemetryPage(), DashboardPage.TelemetryCombined, GetString(Resource.String.DashboardTelemetry)));

                if (Globals.Features.TelemetryGaugePagesSupported)
                {
                    // i starts at 1, so each gauge page gets its panel's 1-based list position; a
                    // disabled panel is skipped but still uses its number. Example: panels A
                    // enabled, B disabled and C enabled give pages 1 and 3.
                    for (int i = 1; i <= ViewModel.CurrentModel.GaugePanels.Count; i++)
                    {
                        var panel = ViewModel.CurrentModel.GaugePanels[i - 1];
                        var name = panel.Name;
                        if (panel.Enabled)
                            _adapter.AddItem(new GenericPagerItem(
                                new TelemetryGaugePanelPage(i), 
                                DashboardPage.TelemetryGauges, 
                                string.IsNullOrEmpty(name) ? GetString(Resource.String.GaugePanel) : name)
                            );
                    }
                }

                // With the "MOCK" hardware model the ESC and battery pages are added without
                // module telemetry; the GPS page still needs a GPS module.
                bool mockMode = false;
                if (Globals.HwModel == "MOCK")
                    mockMode = true;

                if (ViewModel.MonitorStatus.IsModuleTelemetryPresent(TelemModule.ESC) || mockMode)
                    _adapter.AddItem(new GenericPagerItem(new TelemetrySmartEscPage(), DashboardPage.TelemetryGauges, GetString(Resource.String.SensorLang_SmartESCTitle)));

                if (ViewModel.MonitorStatus.IsModuleTelemetryPresent(TelemModule.BMS) || mockMode)
                    _adapter.AddItem(new GenericPagerItem(new TelemetrySmartBattPage(), DashboardPage.TelemetryGauges, GetString(Resource.String.SensorLang_SmartBattery)));

                if (ViewModel.MonitorStatus.IsModuleTelemetryPresent(TelemModule.GPS))
                    _adapter.AddItem(new GenericPagerItem(new TelemetryGPSPage(), DashboardPage.TelemetryGauges, GetString(Resource.String.SensorLang_GPS)));

                if (Globals.PriorityMon != null && Globals.PriorityMon.Enabled)
                    _adapter.AddItem(new GenericPagerItem(new TelemetryPriorityMonitorPage(), DashboardPage.TelemetryGauges, GetString(Resource.String.PriorityMonitor)));
            }
            // The pager sees the new items only after this notification, and the offscreen limit
            // is raised to match so the added pages stay alive.
            _adapter.NotifyDataSetChanged();
            _pager.OffscreenPageLimit = _adapter._pagerItemList.Count;
        }

        public override void RemovingFragment()
        {
            _adapter.RemoveAllFragments();
            _adapter.NotifyDataSetChanged();
            base.RemovingFragment();
        }

        public override void OnDestroyView()
        {
            // Stopping the timer keeps Elapsed from posting updates to the indicator after the
            // view is gone.
            base.OnDestroyView();
            StopSDLoggingTimer();
            if (_telemFileMgr != null)
            {
                _telemFileMgr.IsLoggingChanged -= TelemFileMgr_IsLoggingChanged;
            }
            ViewModel.MonitorStatus.NewTelemetryModulePresent -= MonitorStatus_NewTelemetryModulePresent;
        }

        /// <summary>
        /// The page last signalled is hidden before CurrentPage changes and the new position is
        /// shown.
        /// </summary>
        void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            SignalFragmentHide(_currentPageIndex);
            ViewModel.CurrentPage = IndexToPage(e.Position);
            SignalFragmentView(e.Position);
        }

        public void SetActivePage(DashboardPage page)
        {
            int destIndex = PageToIndex(page);
            _pager.SetCurrentItem(destIndex, true);
        }

        /// <summary>
        /// Records the index before calling OnPageView, and skips it when the index equals the one
        /// last signalled. Any exception from the lookup or the page is swallowed, so a failing
        /// page does not stop navigation.
        /// </summary>
        void SignalFragmentView(int index)
        {
            try
            {
                if (_currentPageIndex != index)
                {
                    _currentPageIndex = index;

                    var pageItem = _adapter.GetGenericPagerItem(index);
                    if (pageItem != null)
                    {
                        pageItem.Base.OnPageView();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Has no guard and leaves _currentPageIndex unchanged; an exception for -1 or any other
        /// index is swallowed.
        /// </summary>
        void SignalFragmentHide(int index)
        {
            try
            {
                var pageItem = _adapter.GetGenericPagerItem(index);
                if (pageItem != null)
                {
                    pageItem.Base.OnPageHide();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Visibility comes from _telemFileMgr.IsLogging when the post runs, not from the event
        /// argument.
        /// </summary>
        protected void UpdateSDLoggingIndicator()
        {
            // Need to force it to update the UI on the UI thread
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                try
                {
                    ViewStates visible = ViewStates.Gone;
                    if (_telemFileMgr != null)
                    {
                        visible = _telemFileMgr.IsLogging ? ViewStates.Visible : ViewStates.Gone;
                    }

                    _sdIndicator.Visibility = visible;
                    _sdIndicator.SetImageResource(_curSDLoggingImgRes);
                }
                catch (Exception e)
                {
                    SollazaLogger.WriteLine(e.Message ?? "");
                }
            }, null);
        }

        /// <summary>
        /// Cycles the frames 1, 2, 3, 4 and back to 1; any other value, including the initial -1,
        /// restarts at SD_Logging_1.
        /// </summary>
        private void NextSDLoggingImage()
        {
            int imageRes = _curSDLoggingImgRes;
            if (imageRes == Resource.Drawable.SD_Logging_1)
                imageRes = Resource.Drawable.SD_Logging_2;
            else if (imageRes == Resource.Drawable.SD_Logging_2)
                imageRes = Resource.Drawable.SD_Logging_3;
            else if (imageRes == Resource.Drawable.SD_Logging_3)
                imageRes = Resource.Drawable.SD_Logging_4;
            else
                imageRes = Resource.Drawable.SD_Logging_1;
            _curSDLoggingImgRes = imageRes;
        }

        /// <summary>
        /// The timer is created once and reused by later starts until StopSDLoggingTimer clears it;
        /// with the default AutoReset, Elapsed fires every 500 ms on a pool thread.
        /// </summary>
        private void StartSDLoggingTimer()
        {
            if (_sdLoggingTimer == null)
            {
                _sdLoggingTimer = new System.Timers.Timer(TimerDuration);
                _sdLoggingTimer.Elapsed += SDLoggingTimer_Elapsed;
            }
            _sdLoggingTimer.Start();
        }

        /// <summary>
        /// Detaching before Stop keeps later ticks of this timer from reaching the indicator, and
        /// clearing the field makes the next start build a new timer.
        /// </summary>
        private void StopSDLoggingTimer()
        {
            if (_sdLoggingTimer != null)
            {
                _sdLoggingTimer.Elapsed -= SDLoggingTimer_Elapsed;
                _sdLoggingTimer.Stop();
                _sdLoggingTimer = null;
            }
        }

        private void SDLoggingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            NextSDLoggingImage();
            UpdateSDLoggingIndicator();
        }

        /// <summary>
        /// Also advances a frame and refreshes at once, so the indicator appears or hides without
        /// waiting for the first tick.
        /// </summary>
        private void TelemFileMgr_IsLoggingChanged(object sender, bool isLogging)
        {
            if (isLogging)
                StartSDLoggingTimer();
            else
                StopSDLoggingTimer();

            NextSDLoggingImage();
            UpdateSDLoggingIndicator();
        }
        private void MonitorStatus_NewTelemetryModulePresent(object? sender, TelemModule e)
        {
            // The rebuild touches the adapter and pager, so it is posted to the main thread; the
            // new module's page is added when IsModuleTelemetryPresent reports it.
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                UpdateFragmentPager();
            }, null);
        }
    }
}
