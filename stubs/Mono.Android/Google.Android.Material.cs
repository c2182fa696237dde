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

namespace Google.Android.Material.Tabs
{
    /// <summary>A strip of tabs; keeps its colours and gravity.</summary>
    public class TabLayout : global::Android.Widget.FrameLayout
    {
        public const int GravityFill = 0;
        public const int GravityCenter = 1;
        public const int GravityStart = 2;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int TabGravity { get; set; } = GravityFill;

        internal (int Normal, int Selected) TabTextColors { get; private set; }

        internal int SelectedTabIndicatorColor { get; private set; }

        public void SetTabTextColors(int normalColor, int selectedColor)
        {
            TabTextColors = (normalColor, selectedColor);
        }

        /// <summary>The pager whose pages the tabs name and select.</summary>
        internal AndroidX.ViewPager.Widget.ViewPager ViewPager { get; private set; }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => ViewPager = viewPager;

        /// <summary>The tabs: each page's title, as the pager's adapter gives it.</summary>
        public IReadOnlyList<string> TabTitles
        {
            get
            {
                var adapter = ViewPager?.Adapter;
                var titles = new List<string>();
                for (int i = 0; i < (adapter?.Count ?? 0); i++)
                    titles.Add(adapter.GetPageTitleFormatted(i)?.ToString());
                return titles;
            }
        }

        /// <summary>A tap on the tab: its page shows.</summary>
        public void SelectTab(int position) => ViewPager?.SetCurrentItem(position, true);

        public void SetSelectedTabIndicatorColor(int color)
        {
            SelectedTabIndicatorColor = color;
        }
    }
}
