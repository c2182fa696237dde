/*
 * An Android Button that sets its own background and text color from resources chosen by
 * _lightTheme, with the altTextColor attribute swapping the enabled text color. Overriding Enabled
 * re-applies the enabled or disabled color on every change.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;

namespace PritaRen.UI.Views
{
	public class PritaRenButton : Button
	{
		int _bkg;
		int _enabledTxtColor;
		int _disabledTxtColor;

		Context _context;
		bool _lightTheme;

		public PritaRenButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
			_bkg = (_lightTheme) ? Resource.Drawable.button_box : Resource.Drawable.button_box_dark;
			_enabledTxtColor = (_lightTheme) ? Resource.Color.BurntOrange : Resource.Color.PumpkinOrange;
			_disabledTxtColor = (_lightTheme) ? Resource.Color.LightGrey : Resource.Color.LightGrey;

			var attribs = context.ObtainStyledAttributes(attrs, Resource.Styleable.PritaRenButton);
			bool ColorTextOnUp = attribs.GetBoolean(Resource.Styleable.PritaRenButton_altTextColor, false);
			attribs.Recycle();

			if (ColorTextOnUp)
			{
				_enabledTxtColor = (_lightTheme) ? Resource.Color.DarkGrey : Resource.Color.White;
			}
			SetBackgroundResource(_bkg);
			// The text starts in the enabled color whatever the button's initial enabled state.
			SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, _enabledTxtColor)));
		}

		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				// The color is resolved again from its resource id through ContextCompat on each
				// change.
				int newTextColor = (value) ? _enabledTxtColor : _disabledTxtColor;
				SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, newTextColor)));
			}
		}
	}
}
