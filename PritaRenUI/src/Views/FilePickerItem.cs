/*
 * A picker row built from a FilePickerViewModel entry. The row layout is inflated without a
 * parent, so callers place it through GetView. Files and directories get their own selected,
 * unselected and unavailable icons, and any other entry hides the icon. Colors are resolved once
 * in the constructor. IsSelected changes the background, text color and icon only for available
 * entries.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Views
{
    internal class FilePickerItem : RelativeLayout
    {
        #region members
        private View _view;
        private ImageView _icon;
        private TextView _label;
        private Color _layoutSelectedColor;
        private Color _layoutUnselectedColor;
        private Color _textSelectedColor;
        private Color _textUnselectedColor;
        private bool _selected;

        private readonly bool _iconIsDisplayable;
        private readonly bool _available;
        private readonly int _drawableSelected;
        private readonly int _drawableUnavailable;
        private readonly int _drawableUnselected;
        #endregion

        public bool IsFile { get; private set;}
        public bool IsDirectory { get; private set;}
        public string Path { get; private set;}
        public string FileName { get; private set; }

        /// <summary>
        /// Gets and sets the selected state of this item
        /// </summary>
        public bool IsSelected
        {
            get => _selected;
            set
            {
                _selected = value;
                // For an unavailable entry the flag is stored, but its appearance keeps the
                // unavailable icon and the layout's own colors.
                if (_available)
                {
                    if (_selected)
                    {
                        _view.SetBackgroundColor(_layoutSelectedColor);
                        _label.SetTextColor(_textSelectedColor);
                        if (_iconIsDisplayable) _icon.SetImageResource(_drawableSelected);
                    }
                    else
                    {
                        _view.SetBackgroundColor(_layoutUnselectedColor);
                        _label.SetTextColor(_textUnselectedColor);
                        if (_iconIsDisplayable) _icon.SetImageResource(_drawableUnselected);
                    }
                }
            }
        }

        public View GetView() => _view;

        /// <summary>
        /// Returns a <see cref="Color"/> based on the context and colorId provided.
        /// </summary>
        /// <param name="context">Application Context.</param>
        /// <param name="colorID">Id of the color to convert.</param>
        /// <returns><see cref="Color"/>of the color value.</returns>
        public Color GetColor(Context context, int colorID)
        {
            // ContextCompat returns a packed ARGB int, which the overload below turns into a
            // Color.
            int rgb = global::AndroidX.Core.Content.ContextCompat.GetColor(context, colorID);
            return GetColor(rgb);
        }

        /// <summary>
        /// Returns a <see cref="Color"/> based on the rgb value provided.
        /// </summary>
        /// <param name="rgb">Integer rgb array.</param>
        /// <returns><see cref="Color"/>of the color value.</returns>
        public Color GetColor(int rgb)
        {
            int red = Color.GetRedComponent(rgb);
            int green = Color.GetGreenComponent(rgb);
            int blue = Color.GetBlueComponent(rgb);
            // Alpha is dropped, so 0x80FF8000 becomes an opaque Rgb(255,128,0).
            return Color.Rgb(red, green, blue);
        }

        public FilePickerItem(Activity context, FilePickerViewModel viewModel) : base(context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // A null root means the row is not added to this RelativeLayout, and the caller adds
            // GetView() wherever it is needed.
            _view = inflater.Inflate(Resource.Layout.FilePickerItem, null);
            _icon = _view.FindViewById<ImageView>(Resource.Id.icon);
            _label = _view.FindViewById<TextView>(Resource.Id.itemName);

            _layoutSelectedColor = GetColor(context, Resource.Color.BurntOrange);
            _layoutUnselectedColor = GetColor(context, Resource.Color.themeDark);
            _textUnselectedColor = GetColor(context, Resource.Color.White);
            // Both text colors are White, so selection changes only the background and icon and
            // never the label color.
            _textSelectedColor = GetColor(context, Resource.Color.White);

            Path = viewModel.Path;
            IsFile = viewModel.IsFile;
            IsDirectory = viewModel.IsDirectory;
            _available = viewModel.IsAvailable;
            // Entries that are neither a file nor a directory leave the drawable ids at 0, which
            // is why the icon calls are guarded.
            _iconIsDisplayable = IsFile || IsDirectory;

            if (IsFile)
            {
                _drawableSelected = Resource.Drawable.file_selected;
                _drawableUnavailable = Resource.Drawable.file_unavailable;
                _drawableUnselected = Resource.Drawable.file_unselected;
            }
            else if (IsDirectory)
            {
                _drawableSelected = Resource.Drawable.folder_selected;
                _drawableUnavailable = Resource.Drawable.folder_unavailable;
                _drawableUnselected = Resource.Drawable.folder_unselected;
            }
            else _icon.Visibility = ViewStates.Gone;

            // For entries that are neither a file nor a directory, the icon is already Gone.
            if (!_available) _icon.SetImageResource(_drawableUnavailable);

            // Applies the unselected colors and icon to available entries at startup.
            IsSelected = false;

            _label.Text = viewModel.Filename;
            FileName = viewModel.Filename;
        }
    }
}
