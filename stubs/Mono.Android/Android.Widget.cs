// Stand-in for the Android host (Mono.Android): Android.Widget.
namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
    }
}
