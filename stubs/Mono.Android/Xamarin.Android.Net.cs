// Stand-in for the Android host (Mono.Android): Xamarin.Android.Net.
namespace Xamarin.Android.Net
{
    /// <summary>The HTTP handler of Android's network stack; here, .NET's own.</summary>
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}
