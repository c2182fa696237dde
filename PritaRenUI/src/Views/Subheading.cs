/*
 * Inflates the Subheading layout into a vertical LinearLayout and shows the title attribute in its
 * text view. The title is copied once at construction, so later Title assignments do not change
 * the displayed text.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
	public class Subheading : LinearLayout
	{
		public string Title
		{
			get;
			set;
		}

		public Subheading(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Vertical;
			View inflated = LayoutInflater.FromContext(context)
				.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.Subheading, this, true);

			GetAttributeValues(context, attrs);
			// SetTitle needs both the inflated layout and the attribute value, so it runs last.
			SetTitle(inflated);
		}

		private void GetAttributeValues(Context context, IAttributeSet attrs)
		{
			TypedArray a = context.Theme.ObtainStyledAttributes(attrs, _Microsoft.Android.Resource.Designer.Resource.Styleable.Subheading, 0, 0);
			Title = a.GetString(_Microsoft.Android.Resource.Designer.Resource.Styleable.Subheading_title);
			a.Recycle();
		}

		private void SetTitle(View view)
		{
			TextView t = view.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.SubheadingText);
			t.Text = Title;
		}
	}
}
