// Stand-in for the Android host (Mono.Android): Android.Views.
namespace Android.Views
{
    public class View : Java.Lang.Object
    {
    }
}
