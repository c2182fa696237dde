/*
 * Base activity that keeps the system bars hidden. Each resume applies the hidden-UI flags and
 * registers the activity as the visibility listener. When the navigation bar reappears, it posts a
 * restore half a second later.
 */
using System;
using Android.OS;
using Android.Views;
using PritaRen.UI.Common;

namespace PritaRen.UI.Activities
{
    public class PritaRenSimpleActivity : PritaRenActivityBase, View.IOnSystemUiVisibilityChangeListener
    {
        /// <summary>
        /// The parameterless Handler binds to the constructing thread's looper, which for an
        /// activity is the main thread, so the delayed restore runs on the UI thread.
        /// </summary>
        private Android.OS.Handler _Handler = new Android.OS.Handler();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadAndSetTheme();
        }

        protected override void OnResume()
        {
            base.OnResume();

            View _DecorView = this.Window.DecorView;
            // Applied on every resume, so flags cleared while the activity was in the background
            // come back when it returns.
            int _UiOptions = UIVisibilityChangeHelper.HiddenUIOptions;
            _DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)_UiOptions;
            _DecorView.SetOnSystemUiVisibilityChangeListener(this);
        }

        public void OnSystemUiVisibilityChange([Android.Runtime.GeneratedEnum] StatusBarVisibility visibility)
        {
            try
            {
                // Acts only when the HideNavigation bit is clear, meaning the bar is showing.
                // Example: visibility 0 gives 0 after the mask, so a restore is posted; a change
                // that keeps the bit set posts nothing.
                if (((int)visibility & (int)SystemUiFlags.HideNavigation) == 0)
                {
                    // The bar stays visible for 500 ms before the flags are applied again.
                    _Handler.PostDelayed(UpdateDecorSettings, 500);
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, so nothing propagates out of the framework
                // callback.
                SollazaLogger.WriteLine("On System Visibility Change"+e.Message);
            }
        }
        /// <summary>
        /// Static, so it acts on PritaRenActivityManager.CurrentActivity, which may be a different
        /// activity from the one that posted it.
        /// </summary>
        static void UpdateDecorSettings()
        {
            try
            {
                if ((PritaRenActivityManager.CurrentActivity != null) && (!PritaRenActivityManager.CurrentActivity.IsFinishing) && (PritaRenActivityManager.CurrentActivity.Window != null))
                {
                    Android.Views.View _DecorView = PritaRenActivityManager.CurrentActivity.Window.DecorView;
                    if (_DecorView != null)
                    {
                        int _UiOptions = UIVisibilityChangeHelper.HiddenUIOptions;
                        _DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)_UiOptions;
                    }
                }
            }
            catch (Exception e)
            {
                SollazaLogger.WriteLine("UpdateDecorSettings: "+e.Message);
            }
        }
    }
}
