/*
 * Row created in code that shows one image from a URI with a selection button, and marks itself as
 * the current choice with an overlay and caption. The constructor inflates the layout, gives the
 * row full width with a 20 px bottom margin, loads the image, forwards button clicks as
 * ImageClicked and sets the overlay from isCurrent. Setting IsCurrent later updates the overlay
 * the same way.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static Android.Graphics.Bitmap;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    internal class ImageSelectionView : FrameLayout
    {
        private bool _isCurrent;
        private View _view;

        public event EventHandler ImageClicked; // Raised when the selection button is clicked.

        public ImageSelectionView(Context context, bool isCurrent, Android.Net.Uri imageUri) : base(context)
        {
            _isCurrent = isCurrent;
            _view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.ImageSelectionView, this, true);
            SetLayoutParameters();
            SetImage(imageUri);
            WireEvents();
            UpdateOverlayVisibility();
        }

        private void SetLayoutParameters()
        {
            ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
            {
                BottomMargin = 20
            };
            LayoutParameters = layoutParams;            
        }

        private void WireEvents()
        {
            _view.FindViewById<Button>(Resource.Id.ModelImageSelectionButton).Click += (s, e) =>
            {
                // The sender is this view rather than the button, so listeners can tell rows
                // apart.
                ImageClicked?.Invoke(this, EventArgs.Empty);
            };
        }

        private void SetImage(Android.Net.Uri imageUri)
        {
            ImageView modelImage = _view.FindViewById<ImageView>(Resource.Id.ModelImageSelectionImage);
            // Clearing first drops any earlier image; if loading the URI throws, the exception is
            // swallowed and the image stays empty.
            modelImage.SetImageURI(null);
            try
            {
                modelImage.SetImageURI(imageUri);
            }
            catch
            {
                //ignore.
            }
        }

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                UpdateOverlayVisibility();
            }
        }

        private void UpdateOverlayVisibility()
        {
            if (_isCurrent)
            {
                _view.FindViewById<ImageView>(Resource.Id.ModelImageThumbnailOverlayCurrent).Visibility = ViewStates.Visible;
                _view.FindViewById<TextView>(Resource.Id.ModelImageSelectedText).Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible rather than Gone keeps the overlay's space, so rows keep their size
                // when the current choice moves.
                _view.FindViewById<ImageView>(Resource.Id.ModelImageThumbnailOverlayCurrent).Visibility = ViewStates.Invisible;
                _view.FindViewById<TextView>(Resource.Id.ModelImageSelectedText).Visibility = ViewStates.Invisible;
            }
        }
    }
}
