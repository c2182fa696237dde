/*
 * Extension helpers that read theme attributes and color resources as Android Color values, format
 * colors as hex, and inflate view stubs on demand.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;

namespace PritaRen.UI
{
    public static class ContextExtensions
	{
		public static Color GetPrimaryAccentColor(this Context context)
		{
			TypedValue value = new TypedValue();
			// Passing true resolves references, so an attribute that points at a color resource
			// yields the final packed color in Data.
			context.Theme.ResolveAttribute(Resource.Attribute.primaryAccentColor, value, true);
			return new Color(value.Data);
		}

		public static void SetViewStubVisibilityAndInflate(this View view, Fragment fragment, ViewStates visibility)
		{
			// A stub is inflated only when it is being shown; hiding it leaves it uninflated.
			if (view is ViewStub && visibility == ViewStates.Visible) {
				var stub = (ViewStub)view;
				stub.LayoutInflater = fragment.Activity.LayoutInflater;
				stub.Inflate ();
			}
			if (view.Visibility != visibility) {
				view.Visibility = visibility;
			}
		}

		public static Color GetColor(this Android.App.Fragment fragment, int colorResource)
		{
            return new Color(ContextCompat.GetColor(fragment.Activity, colorResource));
		}

		public static Color GetColor(this Fragment fragment, int colorResource)
		{
            return new Color(ContextCompat.GetColor(fragment.Activity, colorResource));
		}

		public static Color GetColorExt(this Context context, int colorResource)
		{
            return new Color(ContextCompat.GetColor(context, colorResource));
		}

		public static string HexString(this Color col)
		{
			// Alpha is dropped: red 255, green 128 and blue 0 give #FF8000.
			return string.Format ("#{0:X2}{1:X2}{2:X2}", col.R, col.G, col.B);
		}
    }
}
