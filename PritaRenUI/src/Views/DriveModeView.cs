/*
 * Edits one DriveMode as a row with a name field, a sort-order number, up and down buttons, a
 * delete button and a flag-color button. The constructor inflates the layout, wires the buttons
 * and copies the model into the view. Name edits and colors picked in a dialog are written
 * straight back into the same DriveMode object. Button clicks are raised as events with the view
 * as sender, leaving reordering and deletion to the owner, which calls SetSortOrder and
 * ToggleSortArrows.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.Core.Models;
using _Microsoft.Android.Resource.Designer;
using ADialogFragment = AndroidX.Fragment.App.DialogFragment;
using PritaRen.UI.Dialogs;
using Color = Android.Graphics.Color;

namespace PritaRen.UI.Views
{
    public class DriveModeView : FrameLayout
    {
        public DriveMode DriveMode { get; }

        private TextView _sortOrderTextView;
        private EditText _text;

        public event EventHandler SortUpClicked;
        public event EventHandler SortDownClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler ColorChanged;
        public event EventHandler TextChanged;

        public DriveModeView(Context context, DriveMode mode) : base(context)
        {
            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.DriveModeView, this, true);

            WireUpClickEvents(view);

            _text = view.FindViewById<EditText>(Resource.Id.DriveModeEditText);
            // Replaces the layout id with the mode's hash code, so each row's field gets its own
            // id instead of a shared one.
            _text.Id = mode.GetHashCode();

            DriveMode = mode;

            PopulateViewFromModel(view);
        }

        private void WireUpClickEvents(View view)
        {
            view.FindViewById<ImageButton>(Resource.Id.DriveModeSortUp).Click += (s, e) => { SortUpClicked?.Invoke(this, e); };
            view.FindViewById<ImageButton>(Resource.Id.DriveModeSortDown).Click += (s, e) => { SortDownClicked?.Invoke(this, e); };
            view.FindViewById<Button>(Resource.Id.DriveModeDelete).Click += (s, e) => { DeleteClicked?.Invoke(this, e); };
            view.FindViewById<Button>(Resource.Id.DriveModeFlagColor).Click += HandleFlagButtonClick;
        }

        public Color FlagColor => Color.ParseColor(DriveMode.FlagColorHex);

        /// <summary>
        /// Depends on _sortOrderTextView, which PopulateViewFromModel assigns only when
        /// FlagColorHex is non-null.
        /// </summary>
        public void SetSortOrder(int value)
        {
            DriveMode.SortOrder = value;
            _sortOrderTextView.Text = value.ToString();
        }

        private void PopulateViewFromModel(View view)
        {
            // Without a color hex, the name, its change handler, the sort number and the colors
            // are all left unset.
            if (DriveMode.FlagColorHex == null)
                return;

            _text.Text = DriveMode.Name;
            _text.AfterTextChanged += (s, e) =>
            {
                DriveMode.Name = _text.Text;
                TextChanged?.Invoke(this, EventArgs.Empty);
            };

            _sortOrderTextView = view.FindViewById<TextView>(Resource.Id.DriveModeSortNumber);
            _sortOrderTextView.Text = DriveMode.SortOrder.ToString();

            SetFlagColorsInUI(view);
        }

        private void SetFlagColorsInUI(View view)
        {
            _text.SetTextColor(FlagColor);
            view.FindViewById<ImageView>(Resource.Id.DriveModeSortOverlay).Drawable.SetTint((int)FlagColor);
            view.FindViewById<Button>(Resource.Id.DriveModeFlagColor).Background.SetTint((int)FlagColor);
            // This also runs from the constructor, before any handler can be attached, so only
            // later color picks reach ColorChanged subscribers.
            ColorChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleFlagButtonClick(object sender, EventArgs e)
        {
            // The current hex is passed into the dialog, and the model and UI change only on an Ok
            // result. The cast requires the view's Context to be a FragmentActivity.
            var colorsFragment = new DialogColorsFragment(DriveMode.FlagColorHex, -1);
            colorsFragment.Dismissed += result =>
            {
                if (result.Result == DialogResult.Ok)
                {
                    DriveMode.FlagColorHex = result.ColorHex;
                    // FindViewById on this view searches its inflated children, so passing this
                    // reaches the same controls as passing the inflated root.
                    SetFlagColorsInUI(this);
                }
            };
            colorsFragment.Show(((FragmentActivity)Context).SupportFragmentManager, "ColorsDialog");
        }

        public void ToggleSortArrows(bool isFirst, bool isLast)
        {
            if (RootView == null)
                return;
            
            // Invisible rather than Gone keeps the arrow's space, so rows stay aligned when the
            // first row has no up arrow and the last row has no down arrow.
            FindViewById<ImageButton>(Resource.Id.DriveModeSortUp).Visibility = isFirst ? ViewStates.Invisible : ViewStates.Visible;
            FindViewById<ImageButton>(Resource.Id.DriveModeSortDown).Visibility = isLast ? ViewStates.Invisible : ViewStates.Visible;
        }
    }
}
