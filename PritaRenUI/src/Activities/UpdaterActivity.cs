/*
 * Lets the user pick a .SAX file and applies it as a CP update through IFirmwareManager, showing a
 * status line and a percent. OnCreate resolves the manager and starts InitiateProcessAsync. That
 * method opens either the system picker or FilePickerActivity, and both paths end in
 * PerformUpdate. PerformUpdate takes a static lock and runs PerformCPUpdateTaskAsync on the thread
 * pool. That task listens to progress events only while the update runs and sends every UI change
 * back through RunOnUiThread. Success or failure clears the lock, shows a toast and finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using Microsoft.Maui.Storage;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;

namespace PritaRen.UI.Activities
{
    [Activity(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class UpdaterActivity : PritaRenActivity<UpdaterViewModel>
    {
        /// <summary>
        /// Set by the first OnResume, so later resumes can tell they are returns from the picker.
        /// </summary>
        private bool _initialStartupDone = false;
        /// <summary>
        /// Set when PerformUpdate starts. A later resume with this still false means no file was
        /// taken.
        /// </summary>
        private bool _importStarted = false;
        private WaitUiHelper _waitHelper;
        private IFirmwareManager _firmwareMgr;

        private TextView _statusMsg;
        private TextView _percentMsg;

        /// <summary>
        /// Static, so it spans activity instances: while it is true, PerformUpdate in any instance
        /// does nothing. Only the success, failure and empty-list paths clear it.
        /// </summary>
        private static bool UpdateIsLocked { get; set; }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            
            SetContentView(Resource.Layout.Updater);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Example: the user cancels the picker, and the next resume sees _initialStartupDone
            // true and _importStarted false, so it stops the spinner and finishes.
            if ((_initialStartupDone) && (!_importStarted))
            {
                // the file picker must have been cancelled.
                _waitHelper.Stop();
                Finish();
            }

            _initialStartupDone = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            _firmwareMgr = Core.Globals.IoC.Resolve<IFirmwareManager>();
            // Fails at once, before the views and wait helper are set; DoCpUpdateFail uses
            // neither, and OnDestroy's null-conditional Stop covers the null helper.
            if (_firmwareMgr == null)
            {
                DoCpUpdateFail();
                return;
            }

            _statusMsg = FindViewById<TextView>(Resource.Id.LoadingStatusMessage);
            _percentMsg = FindViewById<TextView>(Resource.Id.LoadingPercentMessage);
            // The completion callback is the empty handler below, so the helper's rotation count
            // has no effect.
            _waitHelper = new WaitUiHelper(this, null, new System.Action<int>(CompletionCheckHandler));

            // Not awaited: OnCreate returns while the picker opens.
            InitiateProcessAsync();
        }

        protected override void OnDestroy()
        {
            _waitHelper?.Stop();
            base.OnDestroy();
        }

        private void CompletionCheckHandler(int _countRotations)
        {
        }

        private async Task InitiateProcessAsync()
        {
            List<string> spStorageDirectories = getStorageDirectories(this);
            string spDirectory = string.Empty;
            // GetExternalFilesDirs lists primary storage first, so a second root, a secondary
            // volume, becomes the picker's start folder. With only one root the start folder stays
            // empty.
            if (spStorageDirectories.Count > 1)
            {
                spDirectory = spStorageDirectories[1].ToString() + "/";
            }

            if (Core.Globals.Features.UseSAFForImportExport)
            {
                FileResult file = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = $"Select SAX File"
                });

                // A cancelled pick yields null, which PerformUpdateViaSAF ignores, leaving
                // OnResume to finish.
                PerformUpdateViaSAF(file);
            }
            else
            {
                // PerformUpdate is passed as the picker's callback for the chosen files.
                FilePickerActivity.Show(this, spDirectory, FilePickerActivity.Mode.SingleFile, PerformUpdate, false);
            }
        }

        private void PerformUpdateViaSAF(FileResult fileResult)
        {
            List<string> selectedFileList = new List<string>();
            if (fileResult != null && AcceptedFileName(fileResult.FileName))
            {
                SollazaLogger.WriteLine("Accepted Filename: " + fileResult.FileName);
                selectedFileList.Add(fileResult.FullPath);
            }

            if (selectedFileList.Count() > 0)
            {
                PerformUpdate(selectedFileList.ToArray());
            }
        }

        protected bool AcceptedFileName(string filename)
        {
            // A case-insensitive substring test, not an extension check: both "fw.sax" and
            // "FW.SAX.old" pass.
            return filename.ToUpper().Contains(".SAX");
        }

        public static List<string> getStorageDirectories(Context pContext)
        {
            List<string> storageDirectories = new List<string>();

            // Holds one entry per storage volume; an unavailable volume gives null, which the loop
            // skips.
            Java.IO.File[] externalFilesDirs = ContextCompat.GetExternalFilesDirs(pContext, null);

            for (int idx = 0; idx < externalFilesDirs.Length; idx++)
            {
                if (externalFilesDirs[idx] != null)
                {
                    string path = externalFilesDirs[idx].AbsolutePath;
                    // Example: "/storage/emulated/0/Android/data/pkg/files" finds the marker at
                    // 19, so the root is "/storage/emulated/0".
                    int androidDataIndex = path.IndexOf("/Android/data/");
                    if ((androidDataIndex >= 0) && (androidDataIndex <= path.Length))
                    {
                        storageDirectories.Add(path.Substring(0, androidDataIndex));
                    }
                }
            }

            return storageDirectories.ToList();
        }

        private void PerformUpdate(string[] selectedFileList)
        {
            if (selectedFileList == null)
            {
                return;
            }
            if (selectedFileList.Count() == 0)
            {
                return;
            }

            // Only a caller that finds the lock free goes on. Otherwise the selection is dropped
            // with no toast and no finish.
            if (!UpdateIsLocked)
            {
                UpdateIsLocked = true;
                _importStarted = true;
                _waitHelper.Start();
            

                // Only the first selected file is used.
                string filepath = selectedFileList[0];

                RunOnUiThread(() =>
                {
                    string filename = System.IO.Path.GetFileName(filepath);
                    _statusMsg.SetText(Resources.GetString(Resource.String.UpdatingCPFromSAX, filename), TextView.BufferType.Normal);
                    _statusMsg.Visibility = Android.Views.ViewStates.Visible;
                });

                List<string> localList = new List<string>();
                localList.Add(filepath);
                // Hands the update to the thread pool. Because the method is async void, nothing
                // here waits for it or observes its exceptions.
                ThreadPool.QueueUserWorkItem(o => PerformCPUpdateTaskAsync(localList));
            }
        }

        private void DoCpUpdateSuccess()
        {
            // Blocks the UI thread for a second; with the sleep before it is posted, the success
            // path waits about two seconds before the toast.
            System.Threading.Thread.Sleep(1000);
            UpdateIsLocked = false;
            Toast.MakeText(this, "CP Update Successful", ToastLength.Long).Show();
            Finish();
        }

        private void DoCpUpdateFail()
        {
            UpdateIsLocked = false;
            Toast.MakeText(this, "CP Update Failed!", ToastLength.Long).Show();
            Finish();
        }

        private async void PerformCPUpdateTaskAsync(List<string> selectedFileList)
        {
            // PerformUpdate always passes one path. An empty list would free the lock and finish
            // without a toast.
            if (selectedFileList.Count == 0)
            {
                UpdateIsLocked = false;
                Finish();
                return;
            }

            var filepath = selectedFileList[0];
            SollazaLogger.WriteLine("Updating CP using "+filepath);

            RunOnUiThread(() =>
            {
                SetProgressMessage(0);
            });

            // Subscribed only for this call and removed after it, so this activity's handler does
            // not stay on the shared manager.
            _firmwareMgr.ProgressUpdated += HandleProgressUpdated;
            bool success = await _firmwareMgr.UpdateCPFromFile(filepath);
            _firmwareMgr.ProgressUpdated -= HandleProgressUpdated;

            if (success)
            {
                System.Threading.Thread.Sleep(1000);
                // The outcome handlers touch the UI, so they are posted to the UI thread.
                RunOnUiThread(DoCpUpdateSuccess);
            }
            else
            {
                RunOnUiThread(DoCpUpdateFail);
            }
        }

        private void HandleProgressUpdated(object sender, int progress)
        {
            // Each progress value is sent to the UI thread before the text is set.
            RunOnUiThread(() => 
            {
                SetProgressMessage(progress);
            });
            
        }

        private void SetProgressMessage(int progress)
        {
            // The progress value fills the resource string's format argument, e.g. 42 is shown in
            // the UpdatingCPProgress text.
            _percentMsg.SetText(Resources.GetString(Resource.String.UpdatingCPProgress, progress), TextView.BufferType.Normal);
            _percentMsg.Visibility = Android.Views.ViewStates.Visible;
        }
    }
}
