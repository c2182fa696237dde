/*
 * Styles a Material tab bar at construction: a dark background, white text for unselected tabs,
 * the theme's primary accent color for the selected text and indicator, and tabs aligned to the
 * start.
 */
using Google.Android.Material.Tabs;
using Android.Content;
using AndroidX.Core.Content;
using Android.Util;
using Android.Graphics;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    // This constructor is essential for using this custom control in the Preview feature. Do not delete.
    public class CustomTabLayout : TabLayout
    {
        public CustomTabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var backgroundColor = Resource.Color.ButtonDarkBkg;
            SetBackgroundResource(backgroundColor);

            var primaryAccentColor = context.GetPrimaryAccentColor();
            var tabOffColor = ContextCompat.GetColor(context, Resource.Color.White);
            // The first argument is the normal text color and the second is the selected one.
            SetTabTextColors(tabOffColor, (int)primaryAccentColor);
            SetSelectedTabIndicatorColor((int)primaryAccentColor);

            TabGravity = GravityStart;
        }
    }
}
