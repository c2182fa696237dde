/*
 * Lists the stored models as ModelView rows ordered by SortOrder and lets the user create, import
 * from SD storage, receive over Bluetooth, reorder, edit and activate them. OnCreateView resolves
 * Storage, wires the three buttons and builds the list, and each import path ends by rebuilding
 * the list with ShowModels. ToggleViewsElements runs after each list change: it renumbers every
 * row's SortOrder to its 1-based position, sets its arrows and marks the current model as
 * equipped. Activation runs on a pool thread behind a wait dialog, then applies theme, image and
 * settings back on the UI thread.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using PritaRen.UI.Common;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.ModelManagementFragment")]
    public class ModelManagementFragment : PritaRenFragmentBase<ModelManagementViewModel>
    {
        private LinearLayout _modelsList;
        private Storage _storage;
        private Button _createNewBtn;
        private Button _importBtn;
        private Button _receiveBTBtn;
        private const int _MAX_DRIVE_MODES = 5;


        public ModelManagementFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _storage = Core.Globals.IoC.Resolve<Storage>();

            MainView = inflater.Inflate(Resource.Layout.ModelManagement, null);
            _createNewBtn = MainView.FindViewById<Button>(Resource.Id.ModelCreateNewBtn);
            _importBtn = MainView.FindViewById<Button>(Resource.Id.ModelImportFromSDBtn);
            _receiveBTBtn = MainView.FindViewById<Button>(Resource.Id.ModelReceiveByBTBtn);

            WireViewModelEvents();
            ShowModels(MainView);

            return MainView;
        }

        /// <summary>
        /// Detaches before attaching, so calling this again, as HandleCreateNewModelClicked does,
        /// never leaves a button with two handlers. Only the three button Click events are touched.
        /// </summary>
        void WireViewModelEvents()
        {
            ClearViewModelEvents();
            _createNewBtn.Click -= HandleCreateNewModelClicked;
            _createNewBtn.Click += HandleCreateNewModelClicked;
            _importBtn.Click -= HandleImportFromSDClicked;
            _importBtn.Click += HandleImportFromSDClicked;
            _receiveBTBtn.Click -= HandleReceiveByBluetoothClicked;
            _receiveBTBtn.Click += HandleReceiveByBluetoothClicked;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ClearViewModelEvents();
        }

        void ClearViewModelEvents()
        {
            _createNewBtn.Click -= HandleCreateNewModelClicked;
            _importBtn.Click -= HandleImportFromSDClicked;
            _receiveBTBtn.Click -= HandleReceiveByBluetoothClicked;
        }

        private void HandleCreateNewModelClicked(object sender, EventArgs e)
        {
            // The buttons are unhooked right away, so a second tap before navigation cannot open
            // another setup or dialog. They are wired again when the view is recreated, or at once
            // when only the limit notice is shown.
            ClearViewModelEvents();
            if (ViewModel.CanCreate())
            {
                ShowModelSetup(SetupMode.General);
            }
            else
            {
                WireViewModelEvents();
                // Passing false leaves only the OK button, and the empty action means that
                // dismissing the dialog only hides the navigation bar.
                ShowConfirmDialog(Resource.String.MaximumModelsReached, Resource.String.DialogOkButton, false, () => {} );
            }
        }

        /// <summary>
        /// NoButtonText is null unless confirmRequired is true, so the dialog has a No button only
        /// then. onConfirm runs only for a Yes result, and the navigation bar is hidden after any
        /// dismissal.
        /// </summary>
        private void ShowConfirmDialog(int stringId, int buttonId, bool confirmRequired, Action onConfirm)
        {
            var dialog = new DialogYesNoFragment
            {
                Message = stringId,
                YesButtonText = buttonId,
                NoButtonText = confirmRequired ? Resource.String.DialogNoButton : null,
            };
            dialog.Dismissed += (x) =>
            {
                if (x.Result == DialogResults.Yes)
                    onConfirm();
                // Hide the Android navigation bar
                UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
            };
            dialog.Show(FragmentManager, "SettingsDialog");
        }

        private void HandleImportFromSDClicked(object sender, EventArgs e)
        {
            // Without SD access, the permission flow is started with StartActivityForResult and
            // ShowImportDialog as its continuation; the activity result comes back through
            // OnActivityResult to Storage.HandleActivityResult.
            if (_storage.HasSdPermissions())
                ShowImportDialog();
            else
                _storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, ShowImportDialog);
        }

        private void ShowImportDialog()
        {
            // The dialog offers every backup URI Storage lists, and the user's picks come back to
            // ImportSelectedModels.
            var modelUris = _storage.ListAllModelBackups();
            var dialog = new DialogFileImportFragment(Resource.String.ImportButton, Resource.String.SelectButton, Resource.String.ModelImportTitle, true, modelUris);
            dialog.Dismissed += ImportSelectedModels;
            dialog.Show(FragmentManager, "ImportModelDialog");
        }

        /// <summary>
        /// Each selected file is read and imported on its own, and a failure is counted rather than
        /// ending the loop. Example: three files with one bad one import two and show a single
        /// notice. After a Yes result the list is rebuilt either way.
        /// </summary>
        private void ImportSelectedModels(DialogFileImportFragmentEventArgs args)
        {
            if (args.Result != DialogResults.Yes)
                return;

            var errors = 0;
            foreach (var uri in args.SelectedModelUris)
            {
                var content = _storage.ReadTextFile(uri);
                if (!ViewModel.ImportModel(content))
                    errors++;
            }
            if (errors > 0)
            {
                var dialog = new DialogYesNoFragment
                {
                    Message = Resource.String.UnableToImportModel,
                    YesButtonText = Resource.String.DialogOkButton
                };
                dialog.Show(FragmentManager, "UnableToImportDialog");
            }
            ShowModels(MainView);
        }

        private void HandleReceiveByBluetoothClicked(object sender, EventArgs e)
        {
            var dialog = new DialogBluetoothFragment(isReceiver: true, modelJson: null);
            dialog.Dismissed += ReceiveBluetoothModel;
            dialog.Show(FragmentManager, "BluetoothImportDialog");
        }

        /// <summary>
        /// Works like the SD path for a single JSON payload: a failed import shows the notice, and
        /// the list is rebuilt after any Yes result.
        /// </summary>
        private void ReceiveBluetoothModel(DialogBluetoothFragmentEventArgs args)
        {
            if (args.Result != DialogResults.Yes)
                return;

            if (!ViewModel.ImportModel(args.modelJSON))
            {
                var alert = new DialogYesNoFragment
                {
                    Message = Resource.String.UnableToImportModel,
                    YesButtonText = Resource.String.DialogOkButton
                };
                alert.Show(FragmentManager, "UnableToImportDialog");
            }
            ShowModels(MainView);
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode != Result.Ok)
                base.OnActivityResult(requestCode, resultCode, data);
            if (!_storage.HandleActivityResult(requestCode, data))
                base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Rebuilds the rows from scratch: old rows are removed, models are added by SortOrder, and
        /// ToggleViewsElements renumbers them. Example: stored orders 2, 5 and 7 become 1, 2 and 3
        /// in list order.
        /// </summary>
        private void ShowModels(View view)
        {
            _modelsList = view.FindViewById<LinearLayout>(Resource.Id.ModelsList);
            _modelsList.RemoveAllViews();
            foreach (var model in ViewModel.Models.OrderBy(x => x.SortOrder))
            {
                var mView = new ModelView(view.Context, model);
                AddModelView(mView);
            }
            ToggleViewsElements();
        }

        /// <summary>
        /// Each row sends its five button events here with the ModelView itself as sender, and the
        /// handlers below cast it back.
        /// </summary>
        private void AddModelView(ModelView model)
        {
            model.SortUpClicked += HandleSortUpClicked;
            model.SortDownClicked += HandleSortDownClicked;
            model.EditClicked += HandleEditClicked;
            model.ActivateClicked += HandleActivateClicked;
            model.WarningClicked += HandleWarningClicked;
            _modelsList.AddView(model);
        }

        /// <summary>
        /// Expects every child of _modelsList to be a ModelView. Position i holds SortOrder i + 1,
        /// and ToggleSortArrows is told whether the row is first and whether it is last.
        /// </summary>
        private void ToggleViewsElements()
        {
            for (var i = 0; i < _modelsList.ChildCount; ++i)
            {
                var model = _modelsList.GetChildAt(i) as ModelView;
                if (model.Model.SortOrder != i + 1)
                {
                    // Keep list sort order in sync with model order
                    model.SetSortOrder(i + 1); 
                }
                model.ToggleSortArrows(i == 0, i == _modelsList.ChildCount - 1);
                model.IsEquipped = ViewModel.Settings.CurrentModel == model.Model;
            }
        }

        /// <summary>
        /// Swaps the tapped row with the one below. Example: a row at position 1 with SortOrder 2
        /// becomes SortOrder 3, so orderIndex is 2; the row below moves from 2 to 1, the tapped row
        /// ends at 2, and renumbering gives the neighbour SortOrder 2. Needs a row below.
        /// </summary>
        private void HandleSortDownClicked(object sender, EventArgs e)
        {
            (sender as ModelView).SetSortOrder( (sender as ModelView).Model.SortOrder + 1);
            int orderIndex = (sender as ModelView).Model.SortOrder - 1;
            var childAtIndex = _modelsList.GetChildAt(orderIndex);
            _modelsList.RemoveViewAt(orderIndex);
            _modelsList.AddView(childAtIndex, orderIndex - 1);
            ToggleViewsElements();
        }

        /// <summary>
        /// Mirrors the down move. Example: a row at position 1 with SortOrder 2 becomes SortOrder
        /// 1, so orderIndex is 0; the row above moves from 0 to 1, and renumbering gives it
        /// SortOrder 2. Needs a row above.
        /// </summary>
        private void HandleSortUpClicked(object sender, EventArgs e)
        {
            (sender as ModelView).SetSortOrder((sender as ModelView).Model.SortOrder - 1);
            int orderIndex = (sender as ModelView).Model.SortOrder - 1;
            var childAtIndex = _modelsList.GetChildAt(orderIndex);
            _modelsList.RemoveViewAt(orderIndex);
            _modelsList.AddView(childAtIndex, orderIndex + 1);
            ToggleViewsElements();
        }

        private void HandleEditClicked(object sender, EventArgs e)
        {
            var model = (sender as ModelView).Model;
            // EditModel prepares the model on the shared view model before ModelSetup opens with
            // no extra parameters.
            ViewModel.EditModel(model);
            ShowFragment(FragmentId.ModelSetup, string.Empty);
        }

        private void HandleActivateClicked(object sender, EventArgs e)
        {
            var mView = sender as ModelView;
            // Only the first warning is shown, and activation follows whatever the dialog result,
            // so the warning does not block activation.
            if (mView.HasWarning)
            {
                var dialog = new DialogYesNoFragment
                {
                    MessageString = ViewModel.GetWarningDescription(mView.Model.Warnings.First<EWarning>()),
                    YesButtonText = Resource.String.DialogOkButton,
                    DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge
                };
                dialog.Dismissed += (DialogResultEventArgs args) => { DoActivation(sender, e); };
                dialog.Show(FragmentManager, "Warning");
            }
            else
                DoActivation(sender, e);
        }

        /// <summary>
        /// The wait dialog is shown before the pool work starts. On success, the UI thread
        /// recolours the theme, updates the model image, applies settings and opens the Dashboard
        /// page before dismissing the wait dialog.
        /// </summary>
        private void DoActivation(object sender, EventArgs e)
        {
            ModelView mv = sender as ModelView;
            MainActivity act = (MainActivity)Activity;
            DialogWaitFragment waitDialog = new DialogWaitFragment();
            waitDialog.Show(FragmentManager, "Waiter");

            Task.Run(() => { return ViewModel.ActivateModel(mv.Model); })
                .ContinueWith(t =>
                    {
                        // A fault is wrapped with its exception text and passed to GracefulClose
                        // on the UI thread; the wait dialog is not dismissed on this path.
                        if (t.IsFaulted)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                CrashUtils.GracefulClose(FragmentManager, Resource.String.ErrorModelActivate, new SettingsToCPObserverException("Model Activate Faulted: " + t.Exception?.ToString()));
                            });

                            return; // CrashUtils.GracefulClose provides the necessary code for exit.
                        }

                        Activity.RunOnUiThread(() =>
                        {
                            act.ChangeThemeColor(mv.Model.ModelColorHex);
                            act.UpdateModelImage(mv.Model.ModelImagePath, mv.Model.VehicleType);
                            act.ApplySettings();
                            ShowDashboardPage(DashboardPage.Dashboard);
                            waitDialog.Dismiss();
                        });
                    }
                );
        }

        private void HandleWarningClicked(object sender, EventArgs e)
        {
            // Ignores a sender that is not a ModelView. Only the first entry of Warnings is shown,
            // so First expects at least one entry.
            var mView = sender as ModelView;
            if (mView == null) return;
            var dialog = new DialogYesNoFragment
            {
                MessageString = ViewModel.GetWarningDescription(mView.Model.Warnings.First<EWarning>()),
                YesButtonText = Resource.String.DialogOkButton,
                DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge
            };
            dialog.Show(FragmentManager, "Warning");
        }

    }
}
