// Stand-in for the Android host (Mono.Android): Android.Provider.
namespace Android.Provider
{
    public class Settings
    {
    }
}
