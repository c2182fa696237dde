/*
 * Configurable message dialog: callers set its properties before showing it, and OnCreateView
 * builds the view from them. DialogButtonStyle picks two buttons, one large button or none, and
 * the button labels and the fallback message are string resource ids. Yes and the single button
 * dismiss with Ok, and No dismisses with Cancel, each passing null event args.
 */
using PritaRen.UI.Common;
using _Microsoft.Android.Resource.Designer;
using Android.OS;
using Android.Views;
using Android.Widget;

using System;
using Google.Android.Material.BottomNavigation;
using System.Reactive.Concurrency;

using Android.Media;

namespace PritaRen.UI.Dialogs
{
    public enum DialogYesNoButtonStyle
    {
        /// <summary>
        /// Zero, so a fragment that never sets DialogButtonStyle gets the two-button layout.
        /// </summary>
        Double = 0,
        SingleLarge,
        /// <summary>
        /// Hides every button, so the dialog offers no way to close itself.
        /// </summary>
        None
    }

    public class DialogYesNoFragment : BaseDialogFragment<DialogResultEventArgs>
    {
        /// <summary>
        /// Shown instead of Message when it is non-null and non-empty.
        /// </summary>
        public string MessageString { get; set; }
        public int Message { get; set; }
        public int YesButtonText { get; set; }
        /// <summary>
        /// When null in the Double style, the No button is hidden and only Yes remains.
        /// </summary>
        public int? NoButtonText { get; set; }
        public DialogYesNoButtonStyle DialogButtonStyle { get; set; }
        public bool ExtraWide { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogYesNo, container, false);

            if (DialogButtonStyle == DialogYesNoButtonStyle.SingleLarge)
            {
                view.FindViewById<Button>(Resource.Id.DialogOkButton).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.DialogCancelButton).Visibility = ViewStates.Gone;
                var singleButton = view.FindViewById<Button>(Resource.Id.DialogSingleButton);
                singleButton.Visibility = ViewStates.Visible;
                // The single button uses YesButtonText and reports Ok, like the Yes button.
                singleButton.Text = this.Resources.GetString(this.YesButtonText);

                singleButton.Click += (object sender, EventArgs e) =>
                {
                    DismissAndRaiseEvent(DialogResult.Ok, null);
                };
            }
            else if (DialogButtonStyle == DialogYesNoButtonStyle.Double)
            {
                // Wire up "OK"/"Yes" button
                var okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);
                okButton.Text = this.Resources.GetString(YesButtonText);
                okButton.Click += (object sender, EventArgs e) =>
                {
                    DismissAndRaiseEvent(DialogResult.Ok, null);
                };

                // Wire up "NO"/"Cancel" button
                var cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
                if (NoButtonText != null)
                {
                    cancelButton.Text = this.Resources.GetString(NoButtonText.Value);
                    cancelButton.Click += (object sender, EventArgs e) =>
                    {
                        DismissAndRaiseEvent(DialogResult.Cancel, null); ;
                    };
                }
                else
                {
                    cancelButton.Visibility = ViewStates.Gone;
                }
            }
            else if (DialogButtonStyle == DialogYesNoButtonStyle.None)
            {
                view.FindViewById<Button>(Resource.Id.DialogOkButton).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.DialogCancelButton).Visibility = ViewStates.Gone;
                view.FindViewById<Button>(Resource.Id.DialogSingleButton).Visibility = ViewStates.Gone;
            }

            var tv = view.FindViewById<TextView>(Resource.Id.DialogMessageText);
            if ((MessageString != null) && (MessageString.Length > 0))
            {
                tv.Text = MessageString;
            }
            else
            {
                // Used whenever MessageString is null or empty, so Message then needs to hold a
                // valid string id.
                tv.Text = this.Resources.GetString(Message);
            }

            if (!CenterAlignment)
            {
                // With CenterAlignment false, the text is left-aligned but stays vertically
                // centred.
                tv.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
            }

            // make a extra wide version for "aggressive" messages
            if (ExtraWide)
            {
                // The width starts at 320 pixels, and weight 1 lets the text claim leftover space
                // in its parent; the height matches the parent.
                var lp = new LinearLayout.LayoutParams(320, LinearLayout.LayoutParams.MatchParent) { Gravity = GravityFlags.Center, Weight = 1 };
                tv.LayoutParameters = lp;
			}

            return view;
        }

        /// <summary>
        /// Defaults to true, which leaves the layout's own text gravity in place.
        /// </summary>
        public bool CenterAlignment { get; set; } = true;
	}
}
