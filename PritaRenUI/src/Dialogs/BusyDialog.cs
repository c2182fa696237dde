/*
 * A dialog that applies a fixed system UI visibility value to its own window and listens for
 * visibility changes on it. When a change arrives with the hide-navigation bit cleared, it posts a
 * delayed task that reapplies the same value to the current activity's window. Content views that
 * contain a RootLayout get a gray border background. BackPressed is raised after the default back
 * handling.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Services;
using PritaRen.UI.Activities;

namespace PritaRen.UI.Dialogs
{
    public class BusyDialog : Dialog, Android.Views.View.IOnSystemUiVisibilityChangeListener
    {
        public event EventHandler BackPressed;

        /// <summary>
        /// The parameterless Handler binds to the looper of the thread that constructs the dialog,
        /// so the delayed updates run there.
        /// </summary>
        private Handler _Handler = new Handler();

        public BusyDialog(Context context) : base(context)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var decor = Window.DecorView;
            int flags = 5894;
            decor.SystemUiVisibility = (StatusBarVisibility)flags;

            // Registering this dialog means OnSystemUiVisibilityChange fires for changes on its
            // own decor view.
            decor.SetOnSystemUiVisibilityChangeListener(this);
        }

        public override void SetContentView(View view)
        {
            // When the view has no RootLayout this is null and the background step is skipped; a
            // RootLayout of another type makes the cast throw.
            LinearLayout root = (LinearLayout)view.FindViewById(Resource.Id.RootLayout);

            if (root != null)
            {
                int layout_id = Resource.Drawable.dialog_border_gray_dark;
                root.SetBackgroundResource(layout_id);
            }
            base.SetContentView(view);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // EventArgs is null, so handlers must not read it.
            BackPressed?.Invoke(this, null);
        }

        public void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility)
        {
            try
            {
                // A reapply is scheduled 500 ms later only when the navigation bit is clear; each
                // such change posts another task.
                if (((int)visibility & (int)SystemUiFlags.HideNavigation) == 0)
                {
                    _Handler.PostDelayed(UpdateDecorSettings, 500);
                }
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine("On System Visibility Change: " + ex.Message);
            }
        }

        /// <summary>
        /// Static, so it targets the current activity's window rather than this dialog's. It skips
        /// when there is no activity, when it is finishing, or when it has no window, and it logs
        /// errors instead of rethrowing.
        /// </summary>
        static void UpdateDecorSettings()
        {
            try
            {
                if ((PritaRenActivityManager.CurrentActivity != null) && !PritaRenActivityManager.CurrentActivity.IsFinishing && (PritaRenActivityManager.CurrentActivity.Window != null))
                {
                    View decor = PritaRenActivityManager.CurrentActivity.Window.DecorView;
                    if (decor != null)
                    {
                        int flags = 5894;
                        decor.SystemUiVisibility = (StatusBarVisibility)flags;
                    }
                }
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine("UpdateDecorSettings: " + ex.Message);
            }
        }
    }
}
