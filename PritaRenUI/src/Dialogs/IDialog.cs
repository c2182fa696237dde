using Android.App;

namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Result a dialog reports to its caller; Button0 is its first (positive) button.
    /// </summary>
    public enum DialogResult
    {
        Ok, Cancel,
        Yes = Ok, Okay = Ok, OK = Ok, ok = Ok,
        Button0 = Ok,
    }


}
