/*
 * Shows one step of the Bluetooth flow as a message and an image. Both are passed to the
 * constructor and kept in fields until OnCreateView inflates the layout and writes them into its
 * text view and image view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.BluetoothStepDescriptionFragment")]
    public class BluetoothStepDescriptionFragment : PritaRenFragmentBase<BluetoothViewModel>
    {
        private string _messageText;
        private int _imageResId;

        /// <summary>
        /// The values are only stored here; they reach the views when OnCreateView runs.
        /// </summary>
        public BluetoothStepDescriptionFragment(string messageText, int imageResId) : base("{}")
        {
            _messageText = messageText;
            _imageResId = imageResId;
        }

        /// <summary>
        /// Built this way, the message stays null and the image id stays zero, since nothing else
        /// sets these fields.
        /// </summary>
        public BluetoothStepDescriptionFragment() : base("{}")
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.BluetoothStepDescriptionFragment, null);

            var messageTextView = MainView.FindViewById<TextView>(Resource.Id.MessageText);
            // FindViewById returns null when the layout has no view with that id, so each view is
            // filled only if it is found.
            if (messageTextView != null)
            {
                messageTextView.Text = _messageText;
            }

            var imageView = MainView.FindViewById<ImageView>(Resource.Id.ImageView);
            if (imageView != null)
            {
                imageView.SetImageResource(_imageResId);
            }

            return MainView;
        }
    }
}
