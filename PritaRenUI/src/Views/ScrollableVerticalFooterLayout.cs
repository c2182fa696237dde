using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// A page that scrolls, with a footer of Back and Home buttons among its children
    /// (FooterBackButton, FooterDashboardButton): their clicks are raised as BackClicked and
    /// HomeClicked, and ScrollBy scrolls its scroll view.
    /// </summary>
    public class ScrollableVerticalFooterLayout : LinearLayout
    {
        public ScrollableVerticalFooterLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler BackClicked;

        public event EventHandler HomeClicked;

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            var back = FindViewById(Resource.Id.FooterBackButton);
            if (back != null)
                back.Click += (sender, args) => BackClicked?.Invoke(this, args);
            var home = FindViewById(Resource.Id.FooterDashboardButton);
            if (home != null)
                home.Click += (sender, args) => HomeClicked?.Invoke(this, args);
        }

        public void ScrollBy(int dx, int dy)
        {
            FindScrollView(this)?.SmoothScrollBy(dx, dy);
        }

        private static ScrollView FindScrollView(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                var found = child as ScrollView ?? (child is ViewGroup inner ? FindScrollView(inner) : null);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
