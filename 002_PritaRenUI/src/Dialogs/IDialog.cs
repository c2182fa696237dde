using Android.App;

namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Result a dialog reports to its caller.
    /// </summary>
    public enum DialogResult
    {
        Ok, Cancel,
        Yes = Ok, Okay = Ok, OK = Ok, ok = Ok
    }


}
