using Android.App;

namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Result a dialog reports to its caller.
    /// </summary>
    public enum DialogResult
    {
        Ok, Cancel
    }

    /// <summary>
    /// How the dialog's confirm/cancel buttons are laid out.
    /// </summary>
    public enum DialogYesNoButtonStyle
    {
        Dual,
        SingleLarge,
        None
    }

}
