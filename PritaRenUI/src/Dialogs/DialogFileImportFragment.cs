/*
 * Lists files as checkable rows and returns the Uris of the checked ones. The constructor takes
 * pairs of display name and Uri, plus string ids for the buttons and the title. OnCreateView sets
 * the texts, wires Ok and Cancel, then builds one FileImportView per pair, maps each view to its
 * Uri in _importViews and follows it with a spacer and a gradient bar. When multi-select is off,
 * checking one row unchecks every other row. Ok returns the Uris of the checked rows and Cancel
 * returns an empty list.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;
using Uri = Android.Net.Uri;
using System.Collections.Generic;

namespace PritaRen.UI.Dialogs
{
    public class DialogFileImportFragmentEventArgs : DialogResultEventArgs
    {
        public List<Uri> SelectedModelUris { get; set; }
    }

    public class DialogFileImportFragment : BaseDialogFragment<DialogFileImportFragmentEventArgs>
    {
        private View _view;
        /// <summary>
        /// Item1 is the file name shown to the user; Item2 is the Uri returned when that row is
        /// checked.
        /// </summary>
        private IEnumerable<Tuple<string,Uri>> _files;
        private int _buttonStringId;
        private int _selectButtonStringId;
        private int _dialogTitleStringId;
        private bool _multiSelect;

        /// <summary>
        /// Keyed by row view so a checked row leads straight to its Uri; Dictionary enumeration
        /// order is not guaranteed, so the returned list need not follow the display order.
        /// </summary>
        private Dictionary<FileImportView, Uri> _importViews = new Dictionary<FileImportView, Uri>();

        public DialogFileImportFragment(int saveButtonStringId, int selectButtonStringId, int dialogTitleStringId, 
            bool multiSelect, IEnumerable<Tuple<string, Uri>> files)
        {
            _files = files;
            _buttonStringId = saveButtonStringId;
            _selectButtonStringId = selectButtonStringId;
            _multiSelect = multiSelect;
            _dialogTitleStringId = dialogTitleStringId;
        }

        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.DialogFileImport, container, false);

            _view.FindViewById<Button>(Resource.Id.DialogOkButton).SetText(_buttonStringId);
            _view.FindViewById<TextView>(Resource.Id.DialogFilePickerTitle).SetText(_dialogTitleStringId);

            WireOkCancelEvents();
            AddImportViews();

            return _view;
        }
        #endregion Overrides

        #region Private Methods
        private void WireOkCancelEvents()
        {
            _view.FindViewById<Button>(Resource.Id.DialogOkButton).Click += (sender, e) =>
            {
                DialogFileImportFragmentEventArgs args = new DialogFileImportFragmentEventArgs()
                {
                    SelectedModelUris = GetModelsToImport(DialogResult.Ok)
                };
                DismissAndRaiseEvent(DialogResult.Ok, args);
            };

            _view.FindViewById<Button>(Resource.Id.DialogCancelButton).Click += (sender, e) =>
            {
                DialogFileImportFragmentEventArgs args = new DialogFileImportFragmentEventArgs()
                {
                    SelectedModelUris = GetModelsToImport(DialogResult.Cancel)
                };
                DismissAndRaiseEvent(DialogResult.Cancel, args);
            };
        }

        /// <summary>
        /// Ok collects the Uris of checked rows; any other result gets an empty list, so listeners
        /// receive a list in every case.
        /// </summary>
        private List<Uri> GetModelsToImport(DialogResult result)
        {
            List<Uri> result1 = new List<Uri>();

            if (result == DialogResult.Ok)
                foreach (KeyValuePair<FileImportView, Uri> kpm in _importViews)
                {
                    if (kpm.Key.IsChecked)
                    {
                        result1.Add(kpm.Value);
                    }
                }

            return result1;
        }

        private void AddImportViews()
        {
            // Clearing both the map and the container first makes a repeated call rebuild the rows
            // instead of adding duplicates.
            _importViews.Clear();
            LinearLayout buttonGroup = _view.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer);
            buttonGroup.RemoveAllViews();

            foreach (Tuple<string,Uri> item in _files)
            {
                // Storage.RemoveSuffix changes only the displayed name; the Uri stored for the row
                // is untouched.
                var modelView = new FileImportView(Activity, _selectButtonStringId, Storage.RemoveSuffix(item.Item1));
                modelView.ButtonChecked += UpdateButtonCheckState;

                _importViews[modelView] = item.Item2;

                buttonGroup.AddView(modelView);
                AddGradientBar(buttonGroup);
            }
        }

        /// <summary>
        /// Runs on a row's ButtonChecked event. In single-select mode every row except the sender
        /// is unchecked; e.g. with A and B checked, checking C leaves only C checked. In
        /// multi-select mode the other rows keep their state.
        /// </summary>
        private void UpdateButtonCheckState(object sender, EventArgs e)
        {
            FileImportView view = sender as FileImportView;
            if (!_multiSelect)
            {
                foreach (KeyValuePair<FileImportView, Uri> kpm in _importViews)
                {
                    if (kpm.Key != view)
                    {
                        kpm.Key.IsChecked = false;
                    }
                }
            }
        }

        private void AddGradientBar(LinearLayout group)
        {
            // add the spacer first.
            var space = new Android.Widget.Space(Activity);
            space.LayoutParameters = new ViewGroup.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                10);

            // A 10-pixel-high spacer separates each row from the bar that follows.
            group.AddView(space);

            var gradient = new ImageView(Activity);
            var gradImgParams = new ViewGroup.MarginLayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            gradImgParams.TopMargin = -8;

            gradient.SetPadding(0, 8, 0, 0);

            gradient.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            // Rotated 180 degrees, so the gradient drawable appears upside down.
            gradient.Rotation = 180;

            group.AddView(gradient);
        }
        #endregion Private Methods
    }
}
