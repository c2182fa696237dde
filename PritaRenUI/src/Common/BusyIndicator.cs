using Android.App;
using Android.Widget;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Shows one busy dialog with a message while a long task runs; the back key does not close
    /// it.
    /// </summary>
    public static class BusyIndicator
    {
        private static BusyDialog _dialog;

        public static void showBusyIndicator(Activity activity, string message)
        {
            DismissBusyIndicator();
            _dialog = new BusyDialog(activity);
            _dialog.SetContentView(new TextView(activity) { Text = message });
            _dialog.SetCancelable(false);
            _dialog.Show();
        }

        public static void DismissBusyIndicator()
        {
            _dialog?.Dismiss();
            _dialog = null;
        }
    }
}
