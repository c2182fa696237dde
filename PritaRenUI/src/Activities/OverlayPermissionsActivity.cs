/*
 * Walks the user through three pages and then sends them to the system screen for the
 * draw-over-other-apps permission. OnViewModelSet applies the theme and inflates the layout.
 * OnCreate finds the controls, fills the pager with three fragments and wires the handlers, in
 * that order, because each step uses fields set by the one before. Next and Skip only move the
 * pager, and PageSelected keeps _curPage, the indicator dots and the Next label in step. On return
 * from the settings screen, a granted permission clears ViewModel.Settings.OverlayCheckRequired
 * and the activity finishes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Adapters;
using PritaRen.UI.Common;
using PritaRen.UI.Fragments;
using PritaRen.UI.Views;

namespace PritaRen.UI.Activities
{
    [Activity(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class OverlayPermissionsActivity : PritaRenActivity<OverlayPermissionsViewModel>
    {
        /// <summary>
        /// Page count: it sizes _indicators and the pager's offscreen limit, and reaching it in the
        /// Next handler opens the settings screen. Adding a page needs another fragment and
        /// indicator id as well.
        /// </summary>
        const int MAX_PAGES = 3;
        /// <summary>
        /// Matched in OnActivityResult to recognise the return from the overlay settings screen.
        /// </summary>
        const int OVERLAY_REQUEST_CODE = 12345;

        private Button _skipButton;
        private Button _nextButton;
        private ImageView[] _indicators;
        private NonSwipeableDashboardViewPager _viewPager;
        /// <summary>
        /// Index of the page on screen; only PageSelected writes it, and the buttons read it.
        /// </summary>
        private int _curPage = 0;
        private Switch _showHideSwitch;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();

            SetContentView(Resource.Layout.OverlayPermissions);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            FindControls();
            SetupViewPager();
            RegisterEventHandlers();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void FindControls()
        {
            _skipButton = FindViewById<Button>(Resource.Id.SkipButton);
            _nextButton = FindViewById<Button>(Resource.Id.NextButton);

            // The three lookups below must cover every index up to MAX_PAGES, because PageSelected
            // calls a method on each entry.
            _indicators = new ImageView[MAX_PAGES];
            _indicators[0] = FindViewById<ImageView>(Resource.Id.PageIndicator1);
            _indicators[1] = FindViewById<ImageView>(Resource.Id.PageIndicator2);
            _indicators[2] = FindViewById<ImageView>(Resource.Id.PageIndicator3);

            _viewPager = FindViewById<NonSwipeableDashboardViewPager>(Resource.Id.StepPager);
            // With the limit equal to the page count, all fragments stay attached while the user
            // moves between pages.
            _viewPager.OffscreenPageLimit = MAX_PAGES;

            _showHideSwitch = FindViewById<Switch>(Resource.Id.showHideSwitch);
        }

        private void SetupViewPager()
        {
            OverlayPermissionAdapter _adapter = new OverlayPermissionAdapter(SupportFragmentManager);

            // Pages show in the order added, so position 2 is the last page, the one Skip jumps
            // to.
            _adapter.AddFragment(new OverlayPageOneFragment("{}"));
            _adapter.AddFragment(new OverlayPageTwoFragment("{}"));
            _adapter.AddFragment(new OverlayPageThreeFragment("{}"));

            _viewPager.Adapter = _adapter;
        }

        private void RegisterEventHandlers()
        {
            _skipButton.Click += (s, e) => 
            {
                // Skip does not leave: it lands on the last page, where Next reads Continue and
                // opens the settings screen.
                _viewPager.SetCurrentItem(2, true);
            };

            _nextButton.Click += (s, e) => 
            {
                // Example: on page 2, newPage is 3, which is not below MAX_PAGES 3, so the
                // settings screen opens instead of the pager moving.
                int newPage = _curPage + 1;
                if (newPage >= MAX_PAGES)
                {
                    // open the settings activity
                    var intent = new Android.Content.Intent(Android.Provider.Settings.ActionManageOverlayPermission);
                    // The pager stays put; what happens next is decided in OnActivityResult.
                    StartActivityForResult(intent, OVERLAY_REQUEST_CODE);
                }
                else
                {
                    _viewPager.SetCurrentItem(newPage, true);
                }
            };

            // The only writer of _curPage; it fires for button-driven SetCurrentItem calls too.
            _viewPager.PageSelected += (s, e) =>
            {
                _curPage = e.Position;

                for(int i = 0; i < _indicators.Length; i++)
                {
                    _indicators[i].SetImageResource(_curPage == i ? Resource.Drawable.WidgetPageIndicatorOn : Resource.Drawable.WidgetPageIndicatorOff);
                }

                // On the last page Next reads Continue, matching the branch that opens settings.
                if (_curPage == (MAX_PAGES - 1))
                    _nextButton.Text = Resources.GetString(Resource.String.Label_Continue);
                else
                    _nextButton.Text = Resources.GetString(Resource.String.Next_Label);
            };

            _showHideSwitch.Click += (s, e) =>
            {
                // Checked means show, and the setting stores the inverse, so checking the switch
                // clears OverlayCheckRequired.
                bool show = _showHideSwitch.Checked;
                ViewModel.Settings.OverlayCheckRequired = !show;
            };

        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if(requestCode == OVERLAY_REQUEST_CODE)
            {
                // Reads the real permission state; resultCode is not consulted.
                bool toShow = Android.Provider.Settings.CanDrawOverlays(this);
                SollazaLogger.WriteLine($"Overlay Request: Result = {toShow}");

                // Only a grant clears the flag; a refusal leaves whatever value the switch last
                // set.
                if (toShow) ViewModel.Settings.OverlayCheckRequired = false;

                // Finishes whether or not the permission was granted.
                Finish();
            }
        }

    }
}
