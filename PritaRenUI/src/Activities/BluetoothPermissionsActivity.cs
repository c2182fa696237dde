/*
 * Runs a four-page, portrait-only Bluetooth permissions walkthrough and returns Result.Ok to the
 * caller once Next is pressed on the last page. FindControls must run before SetupViewPager and
 * RegisterEventHandlers, because both use the fields it fills. The current page index lives in
 * _curPage, which only the pager's PageSelected handler updates. The Next button, the indicator
 * dots and the button label all work from that index.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Adapters;
using PritaRen.UI.Fragments;
using System;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace PritaRen.UI.Activities
{
    [Activity(
       Exported = false,
       ScreenOrientation = ScreenOrientation.Portrait
   )]
    public class BluetoothPermissionsActivity : PritaRenActivity<BluetoothViewModel>
    {
        /// <summary>
        /// Must match the four fragments added in SetupViewPager and the four indicator views.
        /// Skip, Next and the label logic all treat MAX_PAGES - 1 = 3 as the last page.
        /// </summary>
        private const int MAX_PAGES = 4;

        private Button _skipButton;
        private Button _nextButton;

        private ImageView[] _indicators;
        private Views.NonSwipeableDashboardViewPager _viewPager;

        /// <summary>
        /// Starts at 0, the first page, and changes only when PageSelected reports a new position.
        /// </summary>
        private int _curPage;


        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            SetContentView(Resource.Layout.BluetoothPermissions);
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

            _indicators = new ImageView[MAX_PAGES];
            _indicators[0] = FindViewById<ImageView>(Resource.Id.PageIndicator1);
            _indicators[1] = FindViewById<ImageView>(Resource.Id.PageIndicator2);
            _indicators[2] = FindViewById<ImageView>(Resource.Id.PageIndicator3);
            _indicators[3] = FindViewById<ImageView>(Resource.Id.PageIndicator4);

            _viewPager = FindViewById<Views.NonSwipeableDashboardViewPager>(Resource.Id.StepPager);
            // OffscreenPageLimit counts pages kept on each side of the current one, so 4 keeps
            // every page alive and no fragment is rebuilt while paging.
            _viewPager.OffscreenPageLimit = MAX_PAGES;
        }

        private void SetupViewPager()
        {
            BluetoothPermissionAdapter adapter = new BluetoothPermissionAdapter(SupportFragmentManager);
            var image1 = Resource.Drawable.BluetoothScreen1;
            var image2 = Resource.Drawable.BluetoothScreen2;
            var image3 = Resource.Drawable.BluetoothScreen3;

            // Insertion order fixes the page indices: 0 is the intro, and 1 to 3 pair step
            // messages 1 to 3 with screens 1 to 3.
            adapter.AddFragment(new BluetoothIntroFragment());
            adapter.AddFragment(new BluetoothStepDescriptionFragment(Resources.GetString(Resource.String.Bluetooth_StepMessage_1), Resource.Drawable.BluetoothScreen1));
            adapter.AddFragment(new BluetoothStepDescriptionFragment(Resources.GetString(Resource.String.Bluetooth_StepMessage_2), Resource.Drawable.BluetoothScreen2));
            adapter.AddFragment(new BluetoothStepDescriptionFragment(Resources.GetString(Resource.String.Bluetooth_StepMessage_3), Resource.Drawable.BluetoothScreen3));
            _viewPager.Adapter = adapter;
        }

        private void RegisterEventHandlers()
        {
            // skip button skips to the last page
            _skipButton.Click += (s, e) =>
            {
                _viewPager.SetCurrentItem(MAX_PAGES - 1, true);
            };

            // next button takes you to the next page
            // unless you're on the last page, in which case it returns you back
            _nextButton.Click += (s, e) =>
            {
                var next = _curPage + 1;
                // For example, on page 3 next becomes 4, which reaches MAX_PAGES, so the activity
                // returns Result.Ok with its launching Intent and closes instead of paging.
                if (next >= MAX_PAGES)
                {
                    SetResult(Result.Ok, Intent);
                    Finish();
                }
                else
                {
                    _viewPager.SetCurrentItem(next, true);
                }
            };

            // ViewPager.PageSelected event is fired off after the 
            // view finishes transitioning
            _viewPager.PageSelected += (s, e) =>
            {
                _curPage = e.Position;

                // Exactly one dot is switched on: the one whose index equals the newly selected
                // position.
                for (int i = 0; i < _indicators.Length; i++)
                {
                    _indicators[i].SetImageResource(_curPage == i ? Resource.Drawable.WidgetPageIndicatorOn : Resource.Drawable.WidgetPageIndicatorOff);
                }


                // If the user is on the last page, change the next 
                // button text to say Continue
                if (_curPage == MAX_PAGES - 1)
                {
                    _nextButton.Text = Resources.GetString(Resource.String.Label_Continue);
                }
                else
                {
                    _nextButton.Text = Resources.GetString(Resource.String.Next_Label);
                }
            };
        }
    }
}
