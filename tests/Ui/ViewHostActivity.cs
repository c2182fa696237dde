using System.IO;
using System.Linq;
using System.Xml;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// A screen that shows the layout XML a test gives it, inflated as a screen inflates its
    /// layout, so a view is driven through the host before the screens that hold it are built.
    /// </summary>
    public class ViewHostActivity : PritaRen.UI.PritaRenActivityBase
    {
        private static string _layout;
        private static Action<Activity> _setUp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var xml = "<LinearLayout xmlns:android=\"http://schemas.android.com/apk/res/android\" xmlns:app=\"http://schemas.android.com/apk/res-auto\""
                + " android:layout_width=\"match_parent\" android:layout_height=\"match_parent\" android:orientation=\"vertical\">" + _layout + "</LinearLayout>";
            SetContentView(LayoutInflater.Inflate(XmlReader.Create(new StringReader(xml)), null));
            _setUp?.Invoke(this);
        }

        /// <summary>
        /// Opens the screen with that layout and returns the first view of type T on it; setUp
        /// runs on it while the screen is created, as a screen binds its views before they show.
        /// </summary>
        public static T Show<T>(AppSession app, string layout, Action<T> setUp = null) where T : View
        {
            _layout = layout;
            _setUp = activity => setUp?.Invoke(Views(activity.Window.DecorView).OfType<T>().First());
            var output = app.Host.StartActivity(new Intent(app.Host.Application, typeof(ViewHostActivity)));
            Assert.True(output == "", output + app.Host.LastException);
            return Views(app.Host.CurrentActivity.Window.DecorView).OfType<T>().First();
        }

        private static System.Collections.Generic.IEnumerable<View> Views(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Views(group.GetChildAt(i)))
                        yield return child;
        }
    }
}
