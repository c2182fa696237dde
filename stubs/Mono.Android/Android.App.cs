// Stand-in for the Android host (Mono.Android): Android.App.
namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        public Application()
        {
        }

        protected Application(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static Android.Content.Context Context { get; set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Android.Content.ContextWrapper
    {
    }
}
