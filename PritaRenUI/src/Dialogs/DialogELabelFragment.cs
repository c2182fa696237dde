/*
 * Shows a dialog with a close button and, when Globals.ELabelResourceId is set, an extra layout
 * inflated into its centre area. The window first copies the activity's system UI visibility
 * flags, then the centre content and the close handler are set up.
 */
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using PritaRen.Core;
using PritaRen.Core.Telemetry;
using PritaRen.UI.Views;
using Microsoft.Maui;
using Color = Android.Graphics.Color;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Content.Res;
using Android.Views;
using Android.Graphics;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace PritaRen.UI.Dialogs
{
    public class DialogELabelFragment : DialogFragment
    {
        private Button _closeBtn;
        private LinearLayout _centerLayout;
        public DialogELabelFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.Window.DecorView.SystemUiVisibility = ((Android.App.Activity)Activity).Window.DecorView.SystemUiVisibility;

            View view = inflater.Inflate(Resource.Layout.DialogELabel, container, false);

            SetupCenterLayout(view);
            SetupButtons(view);

            return view;

        }

        private void SetupCenterLayout(View view)
        {
            // -1 means no layout is configured, and the centre view is then left as the dialog
            // layout defines it.
            if (Globals.ELabelResourceId != -1)
            {
                _centerLayout = view.FindViewById<LinearLayout>(Resource.Id.CenterView);
                LayoutInflater inf = (LayoutInflater)this.Context.GetSystemService("layout_inflater");
                // Passing _centerLayout as the root attaches the inflated content to it directly,
                // so the returned view isn't needed.
                inf.Inflate(Globals.ELabelResourceId, _centerLayout);
            }
        }

        private void SetupButtons(View view)
        {
            _closeBtn = view.FindViewById<Button>(Resource.Id.DialogCloseButton);
            _closeBtn.Click += (sender, e) => Dismiss();
        }
    }
}
