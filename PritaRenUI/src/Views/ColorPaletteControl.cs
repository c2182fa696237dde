/*
 * Shows a grid of color buttons and tracks which one is selected. Child 0 of the color frame is
 * not a color button; child i is tinted with ColorWheel entry i-1, so a button index is one more
 * than its color index. The selected button carries a check overlay drawable. Clicks change the
 * selection and raise ColorChanged, while SetColor changes it without raising the event.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Graphics;
using Android.Views;
using Android.Util;
using Android.Widget;
using Android.Graphics.Drawables;
using System;

namespace PritaRen.UI.Views
{
	public class ColorPaletteControl : FrameLayout
	{
		#region Fields
		private Android.Content.Res.Resources.Theme _theme;
		private View _view;
		private int _selectedButtonIndex = 0;
		private Color _selectedColor;
		private Drawable _checkOverlay;
		private FrameLayout _colorsFrame;
		#endregion

		#region Public properties
		/// <summary>
		/// Fixed palette shared by every instance; its order decides which button shows which
		/// color.
		/// </summary>
		public static List<Color> ColorWheel { get; } = new List<Color>()
    {
      new Color(-65536), new Color(-3014494), new Color(-890590),
      new Color(-4128549), new Color(-32640), new Color(-29184),
      new Color(-2064147), new Color(-14464), new Color(-9568001),
      new Color(-1), new Color(-12288), new Color(-7765782),
      new Color(-384), new Color(-15597355), new Color(-7936128),
      new Color(-1024), new Color(-16734294), new Color(-5767424),
      new Color(-15937792)
    };
		public Color Color { get { return _selectedColor; } }
		public EventHandler ColorChanged;
		#endregion

		#region Constructor
		public ColorPaletteControl(Context context) : this(context, null) { }
		public ColorPaletteControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.ColorPaletteControl, this, true);
			_colorsFrame = _view.FindViewById<FrameLayout>(Resource.Id.colorsContentArea);
			WireUpColorButtons(_view);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Reloads the overlay for the given theme and reapplies it to the selected button; index 0
		/// means nothing has been selected yet.
		/// </summary>
		public void SetTheme(Android.Content.Res.Resources.Theme theme)
		{
			_theme = theme;
			_checkOverlay = Resources.GetDrawable(Resource.Drawable.ColorPickerSelectedOverlay, _theme);
			if(_selectedButtonIndex != 0)
				SelectButton(_selectedButtonIndex);
		}


		public void SetColor(Color color)
		{
			DeselectButton(_selectedButtonIndex);
			int index = GetColorIndex(color);
			// The +1 turns a palette index into a child index; SetColor does not raise
			// ColorChanged.
			SelectButton(index + 1);
		}
		/// <summary>
		/// Returns 0 for a color not in the palette, so SetColor then selects the first color.
		/// </summary>
		private int GetColorIndex(Color color)
		{
			int colorNum = 0;
			for(int j = 0; j < ColorWheel.Count; j++)
			{
				if(ColorWheel[j] == color)
				{
					colorNum = j;
					break;
				}
			}
			return colorNum;
		}
		#endregion

		#region Private methods
		private void WireUpColorButtons(View view)
		{
			_checkOverlay = Resources.GetDrawable(Resource.Drawable.ColorPickerSelectedOverlay);
			FrameLayout frame = view.FindViewById<FrameLayout>(Resource.Id.colorsContentArea);
			for(int i = 0; i < frame.ChildCount; i++)
			{
				// Child 0 is skipped, matching the one-slot offset between children and palette
				// entries.
				if(i != 0)
				{
					var btn = frame.GetChildAt(i) as Button;
					btn.Click += HandleColorButtonClick;
					var color = ColorWheel[i - 1];
					btn.Background.SetTint(color);

					if(_selectedColor == color)
					{
						_selectedButtonIndex = i;
						btn.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
					}
				}
			}
		}
		private void HandleColorButtonClick(object sender, EventArgs e)
		{
			DeselectButton(_selectedButtonIndex);
			var btn = sender as Button;
			// The clicked button's position in the frame is its child index, which SelectButton
			// maps back to a palette entry.
			SelectButton(_colorsFrame.IndexOfChild(btn));
			ColorChanged?.Invoke(this, EventArgs.Empty);
		}
		private void SelectButton(int btnIndex)
		{
			_selectedButtonIndex = btnIndex;
			var index = _selectedButtonIndex - 1;
			_selectedColor = ColorWheel[index];
			var button = _colorsFrame.GetChildAt(_selectedButtonIndex) as Button;
			button?.SetCompoundDrawablesWithIntrinsicBounds(null, _checkOverlay, null, null);
		}
		private void DeselectButton(int btnIndex)
		{
			var button = _colorsFrame.GetChildAt(btnIndex) as Button;
			button?.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
		}
		#endregion
	}
}
