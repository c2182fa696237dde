/*
 * Shows a grid of fixed theme colours and reports the chosen one as a hex string. Child 0 of the
 * colour container is skipped, and child i is tinted with entry i - 1 of
 * ThemeColorHelper.ColorsHexOrdered, so child and palette indexes differ by one throughout. The
 * button whose colour equals the current hex gets a check overlay above its text, and its child
 * index is stored. A click clears the overlay on the stored child, stores the clicked one and
 * moves the overlay there. Ok and Cancel both close with the hex held at that moment.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using PritaRen.Core;

namespace PritaRen.UI.Dialogs
{
    public class DialogColorResultEventArgs : DialogResultEventArgs
    {
        public string ColorHex { get; set; }
    }

    public class DialogColorsFragment : BaseDialogFragment<DialogColorResultEventArgs>
    {
        #region Private Members
        /// <summary>
        /// Child index inside the colour container, not palette index; it starts at 0 and stays
        /// there when no button matches the starting hex.
        /// </summary>
        private int _selectedButtonIndex;
        private string _selectedColorHex;
        private Drawable _checkOverlay;
        /// <summary>
        /// Defaults to -1, and only a positive id replaces the title set in the layout.
        /// </summary>
        private int _dialogTitleResID;
        #endregion Private Members

        public DialogColorsFragment(string currentColorHex, int dialogTitleResID = -1)
        {
            _selectedColorHex = currentColorHex;
            _dialogTitleResID = dialogTitleResID;
        }

        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogColors, container, false);

            if (_dialogTitleResID > 0)
            {
                TextView title = view.FindViewById<TextView>(Resource.Id.DialogColorsTitle);
                title.SetText(_dialogTitleResID);
            }

            view.FindViewById<Button>(Resource.Id.DialogOkButton).Click += (sender, e) =>
            {
                DialogColorResultEventArgs args = new DialogColorResultEventArgs() { ColorHex = _selectedColorHex };
                DismissAndRaiseEvent(DialogResult.Ok, args);
            };

            view.FindViewById<Button>(Resource.Id.DialogCancelButton).Click += (sender, e) =>
            {
                DialogColorResultEventArgs args = new DialogColorResultEventArgs() { ColorHex = _selectedColorHex };
                DismissAndRaiseEvent(DialogResult.Cancel, args);
            };

            WireUpColorButtons(view);

            return view;
        }
        #endregion Overrides

        #region Private Methods
        private void WireUpColorButtons(View view)
        {
            _checkOverlay = Resources.GetDrawable(Resource.Drawable.ColorPickerSelectedOverlay, Activity.Theme);
            FrameLayout colorsContainer = view.FindViewById<FrameLayout>(Resource.Id.colorsContentArea);

            // Child 0 is not a colour button, so buttons are taken from child 1 on and child i
            // reads colour i - 1; e.g. child 3 is tinted with ColorsHexOrdered[2].
            for (int i = 0; i < colorsContainer.ChildCount; i++)
            {
                if (i != 0)
                {
                    Button btn = colorsContainer.GetChildAt(i) as Button;
                    btn.Click += HandleColorButtonClick;

                    string colorHex = ThemeColorHelper.ColorsHexOrdered[i - 1];
                    var color = Color.ParseColor(colorHex);
                    btn.Background.SetTint(color);

                    // Exact string comparison, so a hex that differs from the palette entry only
                    // in letter case or format marks no button.
                    if (_selectedColorHex == colorHex)
                    {
                        _selectedButtonIndex = i;
                        btn.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
                    }
                }
            }
        }

        private void HandleColorButtonClick(object sender, EventArgs e)
        {
            // Looks the container up again through the fragment's View, since no field keeps it.
            FrameLayout colorsFrame = View.FindViewById<FrameLayout>(Resource.Id.colorsContentArea);

            DeselectCurrentButton(colorsFrame);

            Button button = sender as Button;
            // Subtracting one below turns the child index back into the palette index, mirroring
            // WireUpColorButtons.
            _selectedButtonIndex = colorsFrame.IndexOfChild(button);
            int selectedColorIndex = _selectedButtonIndex - 1;
            _selectedColorHex = ThemeColorHelper.ColorsHexOrdered[selectedColorIndex];

            button.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
        }


        private void DeselectCurrentButton(FrameLayout colorsFrame)
        {
            // Clearing all compound drawables on the stored child removes its check overlay.
            Button button = colorsFrame.GetChildAt(_selectedButtonIndex) as Button;
            button.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
        }
        #endregion Private Methods
    }
}
