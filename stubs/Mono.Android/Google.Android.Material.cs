// Stand-in for the Android host (Mono.Android): Google.Android.Material.
using Android.Content;
using Android.Util;

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : global::Android.Widget.FrameLayout
    {
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
