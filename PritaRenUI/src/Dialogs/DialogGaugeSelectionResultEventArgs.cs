/*
 * Result data for a gauge selection dialog, adding the chosen gauge type to the base dialog
 * result.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Views;
using PritaRen.Core.Telemetry.Configuration;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PritaRen.UI.Dialogs
{
    public class DialogGaugeSelectionResultEventArgs : DialogResultEventArgs
    {
        public GaugeType SelectedGaugeType { get; set; }
    }
}
