/*
 * Edits the properties of the model held in ViewModel.EditingModel (name, thumbnail image and
 * theme color) and offers export to the SD card, Bluetooth transfer, duplicate, delete and reset.
 * OnCreateView first lets the base class load and initialize the view model, then inflates the
 * layout, resolves Storage, binds the views and wires the buttons, in that order. Edits are
 * written straight into EditingModel and mirrored onto MainActivity through ApplySettings,
 * ChangeThemeColor and UpdateModelImage. Most actions open a dialog and act in its Dismissed
 * handler only when the result is OK.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using System.Text.RegularExpressions;

namespace PritaRen.UI.Fragments
{
    public class ModelPropertiesFragment : PritaRenFragmentBase<ModelPropertiesViewModel>
    {
        private ImageView _image;
        private ImageView _color;
        private Button _imageButton;
        private Button _colorButton;
        private Button _deleteButton;
        private Button _dupButton;
        private Button _bluetoothButton;
        private Button _exportButton;
        private Button _resetButton;
        /// <summary>
        /// Uri currently shown in the thumbnail. It is set from the stored image path in
        /// OnCreateView and replaced when a new image is picked, and it is handed to the image
        /// dialog and the export notice. It may be null.
        /// </summary>
        private Android.Net.Uri? _imageUri;

        /// <summary>
        /// Resolved in each OnCreateView. It checks and requests SD permission, writes export files
        /// and receives activity results forwarded from OnActivityResult.
        /// </summary>
        private PritaRen.UI.Common.Storage _storage;

        /// <summary>
        /// The JSON is kept by the base class and later passed to ViewModel.InitFromBundle.
        /// </summary>
        public ModelPropertiesFragment(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must run first, because the base call resolves and initializes ViewModel, and
            // everything below reads ViewModel.EditingModel. The base returns null, so MainView is
            // assigned here.
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.ModelProperties, null);

            _storage = IoC.Resolve<PritaRen.UI.Common.Storage>();

            // FindViews must precede WireUIEvents, because wiring subscribes to the button fields
            // and UpdateColor reads _color.
            FindViews(MainView, container);
            WireUIEvents();

            // Whatever uri ImageHelpers reports for the stored path and vehicle type is kept for
            // the later dialogs.
            _imageUri = ImageHelpers.SetImageFromUri(_image, ViewModel.EditingModel.ModelImagePath, ViewModel.EditingModel.VehicleType);

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Kept as a field because the TextChanged handler reads its Text back.
        /// </summary>
        Views.EditTextExt _mixNameText2;

        private void FindViews(View view, ViewGroup parentView)
        {
            _mixNameText2 = view.FindViewById<Views.EditTextExt>(Resource.Id.ModelNameText);
            _mixNameText2.Text = ViewModel.EditingModel.Name;
            // The handler is attached after the initial Text assignment, so filling the field does
            // not fire it. Every later keystroke writes the name into the model and asks
            // MainActivity to reapply settings.
            _mixNameText2.TextChanged += (sender, args) =>
            {
                ViewModel.EditingModel.Name = _mixNameText2.Text;
                // Activity is null once the fragment is detached, so the cast is nullable and
                // checked.
                MainActivity? activity = (MainActivity?)Activity;
                if (activity != null)
                {
                    activity.ApplySettings();
                }
            };

            _image = view.FindViewById<ImageView>(Resource.Id.ModelPropertiesThumbnail);
            _color = view.FindViewById<ImageView>(Resource.Id.ModelPropertiesColor);
            _imageButton = view.FindViewById<Button>(Resource.Id.ModelPropertiesThumbnailButton);
            _colorButton = view.FindViewById<Button>(Resource.Id.ModelPropertiesColorButton);
            _exportButton = view.FindViewById<Button>(Resource.Id.ModelExport);
            _dupButton = view.FindViewById<Button>(Resource.Id.ModelDuplicate);
            _bluetoothButton = view.FindViewById<Button>(Resource.Id.ModelBluetoothTransfer);
            _deleteButton = view.FindViewById<Button>(Resource.Id.ModelDelete);
            _resetButton = view.FindViewById<Button>(Resource.Id.ModelReset);
        }

        private void WireUIEvents()
        {
            WireColorButtonEvent();

            _imageButton.Click += (s, e) =>
            {
                ShowImageDialog();
            };

            _exportButton.Click += (s, e) => 
            {
                HandleExport();
            };

            _dupButton.Click += (s, e) =>
            {
                DuplicateModel();
            };

            _deleteButton.Click += (s, e) =>
            {
                DeleteModel();
            };

            _resetButton.Click += (s, e) =>
            {
                ResetModel();
            };

            _bluetoothButton.Click += (s, e) =>
            {
                BluetoothTransferModel();
            };
        }

        private void BluetoothTransferModel()
        {
            // Sends the editing model's backup JSON, the same JSON that the SD export writes.
            var dialog = new PritaRen.UI.Dialogs.DialogBluetoothFragment(false, ViewModel.GetEditingModelBackupJson());
            dialog.Show(base.FragmentManager, "BluetoothImportDialog");
        }

        private void HandleExport()
        {
            // Without permission, SaveToSdCard is passed to Storage as a callback together with
            // StartActivityForResult, and nothing is written here. The permission result comes
            // back through OnActivityResult.
            if (!_storage.HasSdPermissions())
            {
                _storage.LaunchSdPermissionsDialog(this.FragmentManager, StartActivityForResult, SaveToSdCard);
                return;
            }

            SaveToSdCard();
        }
       
        private void SaveToSdCard()
        {
            // Save SD file
            string filename = Regex.Replace(ViewModel.EditingModel.Name, @"[^A-Za-z0-9]", "");
            // Every character outside A-Z, a-z and 0-9 is stripped from the name, for example "My
            // Car #2" becomes "MyCar2", before the timestamp and suffix are appended. The hh
            // format is the 12-hour clock, so the same clock time in the morning and in the
            // afternoon gives the same stamp.
            filename = filename + DateTime.Now.ToString("yyyyMMdd_hhmmss") + Storage.MODEL_JSON_SUFFIX;

            var uri = _storage.WriteModelExportTextFile(filename, ViewModel.GetEditingModelBackupJson());
            if (uri != null)
            {
                // Keeps the text between the first and second colon of the last path segment, for
                // example "primary:Download/x.json" gives "Download/x.json". With no colon the
                // result is null, and the message then ends after the line break.
                string notificationFilename = uri.LastPathSegment.Split(':').Skip(1).FirstOrDefault();
                string message = "Model saved to SD card:" + "\r\n" + notificationFilename;

                var dialog = new Dialogs.DialogModelExportNoticeFragment()
                {
                    ImageUri = _imageUri,
                    Message = message
                };
                dialog.Show(this.FragmentManager, "ExportNoticeDialog");
            }
        }

        /// <summary>
        /// On OK with a non-null selection, the field, the thumbnail, the model's image path
        /// (stored as the uri string) and MainActivity's image are all updated. Cancel changes
        /// nothing and leaves decor visibility alone.
        /// </summary>
        private void ShowImageDialog()
        {
            var dialog = new Dialogs.DialogImageSelectFragment(_imageUri, ViewModel.EditingModel.Name);
            dialog.Dismissed += (DialogImageSelectFragmentEventArgs result) =>
            {
                if (result.Result == DialogResultType.OK && result.SelectedImageUri != null)
                {
                    _imageUri = result.SelectedImageUri;
                    _image.SetImageURI(result.SelectedImageUri);
                    ViewModel.EditingModel.ModelImagePath = result.SelectedImageUri.ToString();
                    MainActivity mainActivity = (MainActivity)base.Activity;
                    mainActivity.UpdateModelImage(ViewModel.EditingModel.ModelImagePath, ViewModel.EditingModel.VehicleType);
                    UIVisibilityChangeHelper.SetDecorViewVisibility(base.Activity, false);
                }
            };
            dialog.Show(this.FragmentManager, "ImageDialog");
        }

        /// <summary>
        /// Only OK results reach Storage; cancelled or failed requests are dropped here.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent? data)
        {
            if (resultCode != (int)Result.Ok)
            {
                return;
            }
            _storage.HandleActivityResult(requestCode, data);
        }

        /// <summary>
        /// The swatch is painted once before any click so that it shows the stored color.
        /// </summary>
        private void WireColorButtonEvent()
        {
            UpdateColor();
            _colorButton.Click += (s, e) =>
            {
                var dialog = new PritaRen.UI.Dialogs.DialogColorsFragment(ViewModel.EditingModel.ModelColorHex, -1);
                dialog.Dismissed += (DialogColorResultEventArgs result) =>
                {
                    if (result.Result == DialogResultType.OK)
                    {
                        ViewModel.UpdateColor(result.ColorHex);

                        // The app theme changes only when the model being edited is also the
                        // current one; otherwise only the stored color and the swatch change.
                        if (ViewModel.EditingModel == ViewModel.CurrentModel)
                        {
                            var mainActivity = (MainActivity)this.Activity;
                            mainActivity.ChangeThemeColor(result.ColorHex);
                        }

                        UpdateColor();
                        UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
                    }   
                };
                // Unlike the other dialogs here, this one uses the activity's
                // SupportFragmentManager.
                dialog.Show(base.Activity.SupportFragmentManager, "ColorsDialog");
            };
        }

        private void DeleteModel()
        {
            // When CanDelete is false, a one-button notice is shown and nothing is deleted.
            if (ViewModel.CanDelete() == false)
            {
                var dialog = new PritaRen.UI.Dialogs.DialogYesNoFragment()
                {
                    Message = Resource.String.ModelsMustHaveOne,
                    YesButtonText = Resource.String.DialogOkButton,
                };
                dialog.Show(this.FragmentManager, "SettingsDialog");
                return;
            }


            ShowConfirmDialog(Resource.String.ModelPropertiesDelete, Resource.String.DialogYesButton, true, () =>
            {
                // Captured before Delete runs, because the continuation reads CurrentModel again
                // afterward to restyle MainActivity.
                bool isCurrent = ViewModel.CurrentModel == ViewModel.EditingModel;

                Dialogs.DialogWaitFragment waitDialog = new Dialogs.DialogWaitFragment();
                if (isCurrent)
                {
                    waitDialog.Show(this.FragmentManager, "Waiter");
                }

                // Start deleting:
                System.Threading.Tasks.Task<bool> task = System.Threading.Tasks.Task.Run<bool>(() =>
                {
                    return ViewModel.Delete();
                });
                // Delete runs on the thread pool. The continuation moves back to the UI thread
                // before it touches dialogs or the activity.
                task.ContinueWith((t) =>
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        if (isCurrent)
                        {
                            // A fault is reported through GracefulClose only when the deleted
                            // model was current. The steps below still run afterward.
                            if (task.IsFaulted)
                            {
                                PritaRen.UI.Common.CrashUtils.GracefulClose(FragmentManager, Resource.String.ErrorDeleteCurModel,
                                    new SettingsToCPObserverException("Delete Model Faulted: " + task.Exception?.ToString()));
                            }
                        }

                        // The wait dialog was shown only in this case, so it is dismissed only
                        // here. The theme and image are then taken from whichever model is now
                        // current.
                        if (isCurrent)
                        {
                            waitDialog.Dismiss();
                            var mainActivity = (MainActivity)this.Activity;
                            mainActivity.ChangeThemeColor(ViewModel.CurrentModel.ModelColorHex);
                            mainActivity.UpdateModelImage(ViewModel.CurrentModel.ModelImagePath, ViewModel.CurrentModel.VehicleType);
                        }
                        GoBack();
                    });
                });
            });
        }

        private void ResetModel()
        {
            ShowConfirmDialog(Resource.String.ModelPropertiesReset, Resource.String.DialogYesButton, true, () =>
            {
                ((MainActivity)this.Activity).ChangeThemeColor(Core.ThemeColorHelper.GetDefaultModelColorHex());
                // Blocks the calling thread for 300 ms after the theme is set back to the default
                // color and before the model is reset and setup opens in RestoreSettings mode.
                System.Threading.Tasks.Task.Delay(300).Wait();
                ViewModel.Reset();
                this.ShowModelSetup(SetupMode.RestoreSettings);
            });
        }

        /// <summary>
        /// A false result from Duplicate is reported as the model limit being reached. Both
        /// outcomes use a single OK button with no follow-up action.
        /// </summary>
        private void DuplicateModel()
        {
            if (ViewModel.Duplicate())
            {
                this.ShowConfirmDialog(Resource.String.ModelPropertiesDuplicated, Resource.String.DialogOkButton, false, () => { });
            }
            else
            {
                this.ShowConfirmDialog(Resource.String.MaximumModelsReached, Resource.String.DialogOkButton, false, () => { });
            }
        }

        /// <summary>
        /// confirmRequired adds a No button. onConfirm runs only on OK, while decor visibility is
        /// reset on every dismissal.
        /// </summary>
        private void ShowConfirmDialog(int stringId, int buttonId, bool confirmRequired, Action onConfirm)
        {
            var dialog = new Dialogs.DialogYesNoFragment()
            {
                Message = stringId,
                YesButtonText = buttonId,
                NoButtonText = confirmRequired ? Resource.String.DialogNoButton : null,
            };
            dialog.Dismissed += (x) =>
            {
                if (x.Result == DialogResultType.OK)
                {
                    onConfirm.Invoke();
                }
                UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
            };
            dialog.Show(this.FragmentManager, "SettingsDialog");
        }

        private void UpdateColor()
        {
            // Android's ParseColor accepts forms such as #RRGGBB and #AARRGGBB and throws on text
            // it cannot parse.
            _color.SetBackgroundColor(Android.Graphics.Color.ParseColor(ViewModel.EditingModel.ModelColorHex));
        }
    }
}
