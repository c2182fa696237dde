/*
 * Lets the user choose a model image from a vertical list: the current image comes first, then a
 * tile for importing an external image, then every other bundled image, with a spacer and gradient
 * bar before each entry after the first. Tapping a selectable image marks it as current and
 * records its URI in _currentImage, and both OK and Cancel report that field. When the external
 * picker returns an image, OnActivityResult imports it, makes it current and rebuilds the whole
 * list. _storage is resolved in OnCreateView, so it has to exist before any activity result
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
    public class DialogImageSelectFragmentEventArgs : DialogResultEventArgs
    {
        public Android.Net.Uri SelectedImageUri { get; set; }
    }

    public partial class DialogImageSelectFragment : BaseDialogFragment<DialogImageSelectFragmentEventArgs>
    {
        /// <summary>
        /// Holds the image being shown as selected, updated on each tap and by an import.
        /// </summary>
        private Android.Net.Uri _currentImage;
        private Storage _storage;
        private string _currentModelName;
        /// <summary>
        /// Keeps the constructor's model name so an import can reset _currentModelName to it.
        /// </summary>
        private string _defaultModelName;
        /// <summary>
        /// This request code lets OnActivityResult tell its own picker result apart from results
        /// that storage handles.
        /// </summary>
        private static readonly int INTENT_EXTERNAL_IMAGE = 22011;
        private List<ImageSelectionView> _views;
        private View _view;

        public DialogImageSelectFragment(Android.Net.Uri currentImage, string currentModelName)
        {
            _currentImage = currentImage;
            _defaultModelName = _currentModelName = currentModelName;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            _storage = IoC.Resolve<Storage>();
            _view = inflater.Inflate(Resource.Layout.DialogImageSelect, container, false);

            WireOkCancelEvents();
            AddImageViews();

            return _view;
        }

        private void WireOkCancelEvents()
        {
            var okButton = _view.FindViewById<Button>(Resource.Id.DialogOkButton);
            okButton.Click += (sender, e) => DismissAndRaiseEvent(DialogResult.Ok, new DialogImageSelectFragmentEventArgs()
            {
                SelectedImageUri = _currentImage
            });

            var cancelButton = _view.FindViewById<Button>(Resource.Id.DialogCancelButton);
            // Cancel also sends _currentImage, which includes any image the user tapped or
            // imported before cancelling.
            cancelButton.Click += (sender, e) => DismissAndRaiseEvent(DialogResult.Cancel, new DialogImageSelectFragmentEventArgs()
            {
                SelectedImageUri = _currentImage
            });
        }

        private void AddImageViews()
        {
            List<Android.Net.Uri> resources = ImageHelpers.GetResources(this.Activity);

            // The list and the container are both reset, so rebuilding after an import does not
            // leave duplicate entries.
            _views = new List<ImageSelectionView>();

            var group = _view.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer);
            group.RemoveAllViews();

            AddCurrentView(resources, group);
            AddGradientBar(group);
            AddImportView(group);

            foreach (var resourceUri in resources)
            {
                // URIs are compared by their string form so the current image is not listed a
                // second time among the bundled ones.
                if (resourceUri.ToString() != _currentImage.ToString())
                {
                    AddGradientBar(group);

                    AddImageSelectionView(group, resourceUri);
                }
            }


        }

        private void AddImportView(LinearLayout group)
        {
            // The import tile is not added to _views, so SetSelectedView never changes its state.
            var arrowImg = new ImageSelectionView(Activity, false, ImageHelpers.ResolveUri(this.Activity, Resource.Drawable.ModelImageExternal));
            arrowImg.ImageClicked += (s, e) =>
            {
                HandleSelectExternalImageClicked();
            };

            group.AddView(arrowImg);
        }

        private void AddImageSelectionView(LinearLayout group, Android.Net.Uri uri)
        {
            var imageSelView = new ImageSelectionView(this.Activity, false, uri);
            imageSelView.ImageClicked += (s, e) =>
            {
                SetSelectedView(imageSelView, uri);
            };
            _views.Add(imageSelView);
            group.AddView(imageSelView);
        }

        private void AddCurrentView(List<Android.Net.Uri> resources, LinearLayout group)
        {
            var selectedResource = resources.FirstOrDefault(x => x == _currentImage);

            // The lambda captures this local copy, so tapping this view re-selects the URI it was
            // built with even after _currentImage has changed.
            var currentUri = _currentImage;
            var imageSelView = new ImageSelectionView(this.Activity, true, currentUri);
            imageSelView.ImageClicked += (s, e) =>
            {
                SetSelectedView(imageSelView, currentUri);
            };

            _views.Add(imageSelView);
            group.AddView(imageSelView);
        }
         
        private void AddGradientBar(LinearLayout group)
        {
            Space space = new Space(this.Activity);
            // A full-width spacer, 14 pixels tall, sits above each gradient bar.
            space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
            group.AddView(space);

            ImageView newImg = new ImageView(this.Activity);
            newImg.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            // Rotating by 180 degrees flips the gradient drawable.
            newImg.Rotation = 180;
            group.AddView(newImg);
        }

        private void SetSelectedView(ImageSelectionView selectedView, Android.Net.Uri newImageUri)
        {
            foreach (var view in _views)
            {
                // Exactly one view in _views ends up flagged as current, namely the one tapped.
                view.IsCurrent = (view == selectedView);
            }
            _currentImage = newImageUri;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // A cancelled or failed picker leaves the selection and the list unchanged.
            if (resultCode != (int)Result.Ok)
            {
                return;
            }

            // Storage gets the result first. Only an unhandled result carrying the import request
            // code is treated as a picked image.
            if (!_storage.HandleActivityResult(requestCode, data) && requestCode == INTENT_EXTERNAL_IMAGE)
            {
                // If the import yields null, the previous image stays current.
                _currentImage = _storage.ImportFileFromExternal(data.Data) ?? _currentImage;
                _currentModelName = _defaultModelName;
                AddImageViews();
            }
        }

        private void LaunchSystemFilePicker()
        {
            // Opens the system document picker, filtered by MIME type to images.
            Intent intent = new Intent(Intent.ActionOpenDocument);
            intent.SetType("image/*");
            StartActivityForResult(intent, INTENT_EXTERNAL_IMAGE);
        }
    }  
}
