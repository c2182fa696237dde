/*
 * Base for dashboard fragments that pairs each page with a view model resolved from the container
 * and initialized from a JSON parameter string. Derived pages call the base OnCreateView first,
 * which returns no view, then inflate their own layout into MainView. On resume the base looks in
 * MainView for a footer scroll layout or a plain ScrollView; once one is found it hooks the
 * footer's back and home buttons and scrolls on two trimmer buttons, and OnDestroyView undoes that
 * wiring. Navigation helpers forward requests to the hosting MainActivity and do nothing when the
 * fragment has no activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;
using AndroidX.Core.Content;
using Java.Lang;

namespace PritaRen.UI.Pages
{
    public abstract class DashboardPageBase<TViewModel> : Fragment, IPageBase
        where TViewModel : PritaRenViewModel
    {
        public TViewModel ViewModel { get; set; }
        protected View MainView { get; set; }
        private string _jsonParams;

        /// <summary>
        /// Derived pages override this to log lifecycle calls; it is off by default.
        /// </summary>
        protected virtual bool logPageCycle { get { return false; } }

        /// <summary>
        /// Resolved when the page object is constructed, not when its view is created.
        /// </summary>
        protected ICPService _cp = IoC.Resolve<ICPService>();
        /// <summary>
        /// Random value from 1 to 998, since the upper bound of Next is exclusive.
        /// </summary>
        private int _ID = new System.Random().Next(1, 999);

        protected void LoadViewModel()
        {
            ViewModel = IoC.Resolve<TViewModel>();
        }

        public DashboardPageBase(string jsonParams)
        {
            _jsonParams = jsonParams;
        }

        public Fragment GetFragment()
        {
            return this;
        }

        /// <summary>
        /// Logs, then sets launch mode unavailable when _cp exists; a page that needs it available
        /// overrides this without calling the base.
        /// </summary>
        public virtual void OnPageView() {
            SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnPageView");

            _cp?.SetLaunchModeAvailable(false);
        }

        public virtual void OnPageHide() {
            SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnPageHide");
        }

        #region Scroll Info

        private ScrollableVerticalFooterLayout _scrollFooterLayout;
        private ScrollView _scrollLayout;
        
        /// <summary>
        /// True once either layout has been found; while neither exists, OnResume searches again on
        /// every resume.
        /// </summary>
        private bool ScrollInitialized => (_scrollFooterLayout != null) || (_scrollLayout != null);

        #endregion

        #region Page Lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view model must exist before InitFromBundle and before the derived page reads
            // it; the null return leaves the derived page to supply the view.
            LoadViewModel();

            ViewModel.InitFromBundle(_jsonParams);

            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnCreateView");
            }

            return null;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnResume");
            }
            ViewModel?.OnViewShowing();

            // MainView is only set by the derived OnCreateView, so the layout search happens here
            // rather than in this class's OnCreateView.
            if (!ScrollInitialized)
            {
                GetScrollLayout();
                // The 'pages' for monitor and launch dashboard have a scroll layout, which needs the trimmer button override
                if (ScrollInitialized)
                {
                    // Removed first so resuming again never adds a second handler.
                    ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
                    ViewModel.MonitorStatus.TrimmerClicked += HandleTrimmerClicked;
                }
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnPause");
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnStart");
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnStop");
            }
        }

        /// <summary>
        /// The footer layout is preferred; the plain ScrollView is looked up only when no footer
        /// layout exists, and both lookups give null while MainView is null.
        /// </summary>
        private void GetScrollLayout()
        {   
            _scrollFooterLayout = MainView?.FindViewById<ScrollableVerticalFooterLayout>(Resource.Id.BaseScrollLayout);
            if (_scrollFooterLayout != null)
            {
                _scrollFooterLayout.BackClicked -= ScrollFooterLayout_BackClicked;
                _scrollFooterLayout.BackClicked += ScrollFooterLayout_BackClicked;
                _scrollFooterLayout.HomeClicked -= ScrollFooterLayout_HomeClicked;
                _scrollFooterLayout.HomeClicked += ScrollFooterLayout_HomeClicked;
            }
            else
            {
                _scrollLayout = MainView?.FindViewById<ScrollView>(Resource.Id.ScrollLayout);
            }
        }

        private void ScrollFooterLayout_HomeClicked(object sender, EventArgs e)
        {
            ShowDashboardPage(DashboardPage.Monitor);
        }

        private void ScrollFooterLayout_BackClicked(object sender, EventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// The footer layout scrolls at once while the ScrollView scrolls smoothly; with neither
        /// found nothing happens.
        /// </summary>
        private void Scroll(int dx, int dy)
        {
            if (_scrollFooterLayout != null)
            {
                _scrollFooterLayout.ScrollBy(dx, dy);
                
            }
            else if(_scrollLayout != null)
            {
                _scrollLayout.SmoothScrollBy(dx, dy);
            }

        }
        /// <summary>
        /// Only single clicks count: OTF04 scrolls down 50 pixels and OTF03 scrolls up 50, each
        /// posted to the application's synchronization context so the scroll runs on the UI thread.
        /// </summary>
        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
            if (e.ClickType == ClickType.SINGLE)
            {
                if (e.Trimmer == Trimmer.OTF_OTF04_BUTTON)
                {
                    Application.SynchronizationContext.Post((_) =>
                    {
                        Scroll(0, 50);
                    }, null);
                }
                else if (e.Trimmer == Trimmer.OTF_OTF03_BUTTON)
                {
                    Application.SynchronizationContext.Post((_) =>
                    {
                        Scroll(0, -50);
                    }, null);
                }
            }
        }

        public override void OnDestroyView()
        {
            // Tells the view model the view is going away before any scroll wiring is removed.
            ViewModel.OnViewHiding();

            // Dashboard pages with scroll layouts have event handler overrides set
            if (ScrollInitialized)
            {
                if (_scrollFooterLayout != null)
                {
                    _scrollFooterLayout.BackClicked -= ScrollFooterLayout_BackClicked;
                    _scrollFooterLayout.HomeClicked -= ScrollFooterLayout_HomeClicked;
                }

                ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;

                // Clearing both fields resets ScrollInitialized, so a recreated view is searched
                // again on its next resume.
                _scrollFooterLayout = null;
                _scrollLayout = null;
            }

            base.OnDestroyView();

            if (logPageCycle)
            {
                SollazaLogger.WriteLine("PAGE: " + Class.SimpleName + ".OnDestroyView");
            }
        }

        #endregion

        protected void ShowNotYetImplementedDialog()
        {
            var yesNoDialog = new DialogYesNoFragment()
            {
                Message = Resource.String.NotYetImplementedDialogMessage,
                YesButtonText = Resource.String.DialogOkButton
            };

            yesNoDialog.Show(Activity.SupportFragmentManager, "SettingsDialog");
        }

        /// <summary>
        /// Returns false when the fragment has no activity; otherwise reports the activity's own
        /// result.
        /// </summary>
        protected virtual bool ShowFragment(FragmentId fragId, string jsonArgs = null)
        {
            var mainActivity = (MainActivity)Activity;
            if (mainActivity == null)
            {
                return false;
            }

            return mainActivity.ShowFragment(fragId, jsonArgs);
        }

        /// <summary>
        /// Like ShowFragment, this and the helpers below forward to the activity and simply return
        /// when the fragment is detached.
        /// </summary>
        protected void GoBack()
        {
            var mainActivity = (MainActivity)Activity;
            if (mainActivity == null)
            {
                return;
            }

            mainActivity.GoBack();
        }

        protected void ShowDashboardPage(DashboardPage action)
        {
            var mainActivity = (MainActivity)Activity;
            if (mainActivity == null)
            {
                return;
            }

            mainActivity.ShowDashboardPage(action);
        }
        protected void ShowModelSetup(SetupMode mode)
        {
            var mainActivity = (MainActivity)Activity;
            if (mainActivity == null)
            {
                return;
            }

            mainActivity.ShowModelSetup(mode);
        }

        /// <summary>
        /// Resolves a color resource, then passes it through the int overload, which drops its
        /// alpha.
        /// </summary>
        public Color GetColor(Context context, int colorID)
        {
            var rgb = ContextCompat.GetColor(context, colorID);
            return GetColor(rgb);
        }

        /// <summary>
        /// Rebuilds the color from its red, green and blue parts only, so the result is opaque;
        /// 0x80FF0000 becomes fully opaque red.
        /// </summary>
        public Color GetColor(int rgb)
        {
            var red = Color.GetRedComponent(rgb);
            var green = Color.GetGreenComponent(rgb);
            var blue = Color.GetBlueComponent(rgb);
            return Color.Rgb(red, green, blue);
        }
    }
}
