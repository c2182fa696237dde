/*
 * Edits a list of up to three gauge colours using three fixed slots and a shared palette. The
 * constructor clones the incoming colours twice, keeping one copy for Cancel and one as the
 * working list. SetColors shows one slot per colour, hides the rest and selects the first slot.
 * Taps select a slot and load its colour into the palette, palette changes recolour the selected
 * slot, and the add and delete buttons show or hide the last slot. After each change SaveColors
 * rebuilds the working list from the visible slots in slot order, and Save returns a copy of it.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;
using Color = Android.Graphics.Color;

namespace PritaRen.UI.Dialogs
{
    public class DialogGaugeColorSelectionResultEventArgs : DialogResultEventArgs
    {
        public int[] SelectedColors { get; set; }
    }

    public class DialogGaugeColorSelectionFragment : BaseDialogFragment<DialogGaugeColorSelectionResultEventArgs>
    {
        private View _mainView;
        /// <summary>
        /// Cloned so that edits never touch the caller's array and Cancel can return the original
        /// list.
        /// </summary>
        private int[] _initialColors;
        private int[] _selectedColors;
        private Button _cancelButton;
        private Button _saveButton;
        private ColorPaletteControl _colorPicker;
        private RelativeLayout _addBtnLayout;
        private ImageView _addButton;
        private ColorSelectionItem[] _colorItems;
        /// <summary>
        /// Slot index of the selected item; SelectItem reads it to clear the old selection before
        /// setting the new one.
        /// </summary>
        private int _selectedItemIndex;
        /// <summary>
        /// Count of visible slots. Only the last visible slot is made deletable, so the visible
        /// slots stay contiguous from slot 0 and this count is also the index of the next slot to
        /// show.
        /// </summary>
        private int _itemsShown;

        public DialogGaugeColorSelectionFragment(int[] initialColors)
        {
            _initialColors = (int[])initialColors.Clone();
            _selectedColors = (int[])initialColors.Clone();
        }

        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _mainView = inflater.Inflate(Resource.Layout.DialogGaugeColorSelection, container, false);
            FindControls(_mainView);
            SetHandlers();
            SetColors();

            return _mainView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion Overrides

        #region Private Methods
        private void FindControls(View view)
        {
            _cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            _saveButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);

            _colorPicker = view.FindViewById<ColorPaletteControl>(Resource.Id.colorPalette);
            _addButton = view.FindViewById<ImageView>(Resource.Id.addButton);
            _addBtnLayout = view.FindViewById<RelativeLayout>(Resource.Id.addItemLayout);

            int addImageResource = Resource.Drawable.add_dark;

            _addButton.SetImageResource(addImageResource);

            _colorItems = new ColorSelectionItem[]
            {
                view.FindViewById<ColorSelectionItem>(Resource.Id.colorItem1),
                view.FindViewById<ColorSelectionItem>(Resource.Id.colorItem2),
                view.FindViewById<ColorSelectionItem>(Resource.Id.colorItem3)
            };
        }

        private void SetHandlers()
        {
            _cancelButton.Click += (sender, e) =>            
            {
                DialogGaugeColorSelectionResultEventArgs args = new DialogGaugeColorSelectionResultEventArgs()
                {
                    SelectedColors = (int[])_initialColors.Clone()
                };
                DismissAndRaiseEvent(DialogResult.Cancel, args);
            };

            _saveButton.Click += (sender, e) =>
            {
                SaveColors();
                DialogGaugeColorSelectionResultEventArgs args = new DialogGaugeColorSelectionResultEventArgs()
                {
                    SelectedColors = (int[])_selectedColors.Clone()
                };
                DismissAndRaiseEvent(DialogResult.Ok, args);
            };

            // color item handlers
            for (int i=0; i< _colorItems.Length; i++)
            {
                // The stored index lets the shared handlers map a tapped item back to its slot.
                _colorItems[i].Index = i;
                _colorItems[i].Tap += (s, e) =>
                {
                    SelectItem(s as ColorSelectionItem);
                };

                // Only the last visible slot is deletable, so hiding it keeps the rest contiguous.
                // If it was selected, the selection moves to the slot before it. The new last slot
                // becomes deletable unless it is slot 0; e.g. deleting slot 2 makes slot 1
                // deletable, while deleting slot 1 leaves slot 0 fixed.
                _colorItems[i].DeleteTap += (s, e) =>
                {
                    ColorSelectionItem item = s as ColorSelectionItem;
                    int index = item.Index;
                    _itemsShown--;

                    item.Visibility = ViewStates.Gone;
                    // With a slot freed, adding becomes possible again.
                    _addBtnLayout.Visibility = ViewStates.Visible;

                    if (item.IsSelected)
                    {
                        _colorItems[index - 1].IsSelected = true;
                        item.IsSelected = false;
                        _selectedItemIndex = index - 1;
                    }

                    if (index > 1)
                    {
                        _colorItems[index - 1].IsDeletable = true;
                    }

                    SaveColors();
                };
            }

            _addButton.Click += (s,e) =>
            {
                // The current last slot stops being deletable before the next one appears, so only
                // the newest slot can be removed. The new slot takes the palette's current colour;
                // e.g. with two shown, slot 2 appears, the count becomes 3 and the add button
                // hides.
                _colorItems[_itemsShown - 1].IsDeletable = false;

                _colorItems[_itemsShown].Visibility = ViewStates.Visible;
                _colorItems[_itemsShown].IsDeletable = true;
                _colorItems[_itemsShown].Color = _colorPicker.Color;

                _itemsShown++;
                if (_itemsShown == _colorItems.Length)
                {
                    _addBtnLayout.Visibility = ViewStates.Gone;
                }

                SelectItem(_colorItems[_itemsShown - 1]);
                SaveColors();
            };

            // color picker
            _colorPicker.ColorChanged += (s,e) =>
            {
                // Checks that the index lies within the slots before writing the colour.
                if (_selectedItemIndex >=0 && _selectedItemIndex < _colorItems.Length)
                {
                    _colorItems[_selectedItemIndex].Color = _colorPicker.Color;
                    SaveColors();
                }
            };
        }

        /// <summary>
        /// Rebuilds the colour from its red, green and blue parts only, so the result is fully
        /// opaque whatever alpha the stored int had.
        /// </summary>
        public static Android.Graphics.Color GetColorFromRGB(int rgb)
        {
            int red = Android.Graphics.Color.GetRedComponent(rgb);
            int green = Android.Graphics.Color.GetGreenComponent(rgb);
            int blue = Android.Graphics.Color.GetBlueComponent(rgb);

            return Android.Graphics.Color.Rgb(red, green, blue);
        }

        private void SetColors()
        {
            _itemsShown = 0;
            for (int i = 0; i < _colorItems.Length ; i++)
            {
                if (i < _selectedColors.Length)
                {
                    _colorItems[i].Color = GetColorFromRGB(_selectedColors[i]);
                    // Only the last colour of a list longer than one can be deleted; e.g. with two
                    // colours slot 1 is deletable and slot 0 is not, and with one colour nothing
                    // is.
                    _colorItems[i].IsDeletable = ((i + 1) == _selectedColors.Length) && (i != 0);
                    _colorItems[i].Visibility = ViewStates.Visible;
                    _itemsShown++;
                }
                else
                {
                    _colorItems[i].Visibility = ViewStates.Gone;
                }
            }

            if (_itemsShown == _colorItems.Length)
            {
                _addBtnLayout.Visibility = ViewStates.Gone;
            }

            // The first slot starts selected, and its colour seeds the palette.
            _selectedItemIndex = 0;
            _colorItems[_selectedItemIndex].IsSelected = true;
            _colorPicker.SetColor(_colorItems[_selectedItemIndex].Color);
        }

        private void SaveColors()
        {
            List<int> retVal = new List<int>();

            for (int i=0; i<_colorItems.Length; i++)
            {
                // Hidden slots are skipped, so the result holds only the shown colours, in slot
                // order, as ARGB ints.
                if (_colorItems[i].Visibility == ViewStates.Visible)
                {
                    int colorInt = _colorItems[i].Color.ToArgb();

                    retVal.Add(colorInt);
                }
            }

            _selectedColors = retVal.ToArray();
        }

        private void SelectItem(ColorSelectionItem which)
        {
            // Clears the previous selection first so that only one slot appears selected.
            _colorItems[_selectedItemIndex].IsSelected = false;
            which.IsSelected = true;
            _selectedItemIndex = which.Index;
            _colorPicker.SetColor(which.Color);
        }

        #endregion Private methods
    }
}
