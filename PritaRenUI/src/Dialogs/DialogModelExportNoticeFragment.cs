/*
 * Shows a notice with a message, an image and a single OK button that dismisses with Ok. Message
 * and ImageUri are read once, when the view is created, so they must be set before the dialog is
 * shown.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Dialogs
{
    public class DialogModelExportNoticeFragment : BaseDialogFragment<DialogResultEventArgs>
    {
        public Android.Net.Uri ImageUri { get; set; }
        public string Message { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogModelExportNotice, container, false);
            WireUiElements(view);

            return view;
        }

        private void WireUiElements(View view)
        {
            var okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);
            okButton.Text = this.Resources.GetString(Resource.String.DialogOkButton);
            // No event args are passed, so listeners receive null alongside the Ok result.
            okButton.Click += (sender, e) => DismissAndRaiseEvent(DialogResult.Ok, null);
            var elem2 = view.FindViewById<TextView>(Resource.Id.DialogMessageText);
            elem2.Text = this.Message;

            var elem = view.FindViewById<ImageView>(Resource.Id.ModelImageSelectionImage);
            elem.SetImageURI(ImageUri);
        }
    }
}
