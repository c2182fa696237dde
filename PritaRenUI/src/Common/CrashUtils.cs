using AndroidX.Fragment.App;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Closing the app after an error it cannot go on from: the error is reported, the user is told
    /// why, and the app closes when they confirm.
    /// </summary>
    public static class CrashUtils
    {
        public static void GracefulClose(FragmentManager fragmentManager, int messageId, Exception exception)
        {
            SollazaLogger.WriteLine($"Closing after error: {exception}");
            Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
            var dialog = new DialogYesNoFragment
            {
                Message = messageId,
                YesButtonText = Resource.String.DialogQuitButton,
                DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge,
            };
            dialog.Dismissed += (DialogResultEventArgs args) => dialog.Activity?.FinishAffinity();
            dialog.Show(fragmentManager, "GracefulClose");
        }
    }
}
