/*
 * Holds one activity that the static UpdateDecorSettings callbacks act on.
 */
using Android.App;

namespace PritaRen.UI.Activities
{
    public static class PritaRenActivityManager
    {
        public static PritaRenActivityBase CurrentActivity { get; set; }
    }
}
