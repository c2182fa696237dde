/*
 * Lets the user pick one colour from a palette and reports it as a hex string. The constructor
 * stores the starting hex twice: once to hand back on cancel and once as the working selection.
 * OnCreateView finds the controls, wires the handlers, then parses the working hex into the
 * palette. Each palette change and the save click copy the palette colour back into the working
 * hex, and save then closes with Ok and that hex, while cancel returns the starting hex.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;
using Color = Android.Graphics.Color;

namespace PritaRen.UI.Dialogs
{
    public class DialogColorPaletteResultEventArgs : DialogResultEventArgs
    {
        public string SelectedColorHex { get; set; }
    }

    internal class DialogColorPaletteFragment : BaseDialogFragment<DialogColorPaletteResultEventArgs>
    {
        private View _mainView;
        private string _initialColorHex;
        private string _selectedColorHex;
        private Button _cancelButton;
        private Button _saveButton;
        private ColorPaletteControl _colorPicker;

        public DialogColorPaletteFragment(string initialColorHex)
        {
            // Kept unchanged so Cancel can hand back the colour the dialog opened with.
            _initialColorHex = initialColorHex;
            _selectedColorHex = initialColorHex;
        }

        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _mainView = inflater.Inflate(Resource.Layout.DialogColorPalette, container, false);
            FindControls(_mainView);
            SetHandlers();
            SetColor();

            return _mainView;
        }
        #endregion Overrides

        #region Private Methods
        private void FindControls(View view)
        {
            _cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            _saveButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);

            _colorPicker = view.FindViewById<ColorPaletteControl>(Resource.Id.colorPalette);
        }

        private void SetHandlers()
        {
            _cancelButton.Click += (sender, e) =>
            {
                DialogColorPaletteResultEventArgs args = new DialogColorPaletteResultEventArgs()
                {
                    SelectedColorHex = _initialColorHex
                };
                DismissAndRaiseEvent(DialogResult.Cancel, args);
            };

            _saveButton.Click += (sender, e) =>
            {
                // Reads the palette once more at click time so the result is the colour the
                // palette holds at that moment.
                SaveColor();
                DialogColorPaletteResultEventArgs args = new DialogColorPaletteResultEventArgs()
                {
                    SelectedColorHex = _selectedColorHex
                };
                DismissAndRaiseEvent(DialogResult.Ok, args);
            };

            _colorPicker.ColorChanged += (s, e) =>
            {
                SaveColor();
            };
        }

        private void SetColor()
        {
            // Color.ParseColor accepts forms such as "#RRGGBB" or "#AARRGGBB" and throws
            // IllegalArgumentException for a string it can't parse.
            Color color = Color.ParseColor(_selectedColorHex);
            _colorPicker.SetColor(color);
        }

        private void SaveColor()
        {
            _selectedColorHex = _colorPicker.Color.HexString();
        }
        #endregion Private Methods
    }
}
