/*
 * Lets the user browse the file system and pick folders or files, then hands the chosen paths to a
 * callback set by Show. Show stores the callback in a static field and starts the activity with
 * the search path, mode and None-row flag as extras, which OnCreate reads back. ShowDirectory
 * lists a folder through FindEntries and records it in _searchPath, which the Up and Confirm
 * handlers use. Selections live in _selectedFiles, keyed by file name with full paths as values.
 * Confirm passes the collected paths to the callback and closes the activity, while Back closes
 * without calling it.
 */
using System;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Adapters;
using PritaRen.UI.Views;
using System.Linq;
using System.Collections.Generic;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace PritaRen.UI.Activities
{
    [Android.App.Activity(
        Exported = false,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class FilePickerActivity : PritaRenSimpleActivity
    {
        /// <summary>
        /// Extra keys shared by Show, which writes them, and OnCreate, which reads them.
        /// </summary>
        public static readonly string SEARCH_PATH_INTENT_LABEL = "SearchPath";
        public static readonly string MODE_INTENT_LABEL = "FilePickerMode";
        public static readonly string SELECTED_FILES_INTENT_LABEL = "SelectedFiles";
        public static readonly string HAS_NONE_INTENT_LABEL = "HasNoneOption";

        private ImageButton _folderUpButton;
        private TextView _pathLabel;
        private Button _backButton;
        private Button _doAllButton;
        private Button _confirmButton;

        private ListView _fileList;
        private FilePickerAdapter _adapter;

        private Mode _mode;
        private string _searchPath;
        private bool _displayNoneCommand;
        private Dictionary<string, string> _selectedFiles;
        /// <summary>
        /// The most recently selected file, used in SingleFile mode to deselect the previous
        /// choice. It is null after a deselect.
        /// </summary>
        private FilePickerItem _lastSelected;


        /// <summary>
        /// Static, so each Show call replaces the callback of the previous one. It is null-checked
        /// when confirming.
        /// </summary>
        private static System.Action<string[]> _action;


        public enum Mode
        {
            DirectoriesOnly,
            SingleFile,
            MultipleFiles
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FilePickerActivity);

            // default to root when not specifying the search path

            var searchPath = Intent.GetStringExtra(SEARCH_PATH_INTENT_LABEL);
            // A missing mode extra falls back to MultipleFiles. The int maps through Mode's
            // values: 0 DirectoriesOnly, 1 SingleFile, 2 MultipleFiles.
            _mode = (Mode)Intent.GetIntExtra(MODE_INTENT_LABEL, (int)Mode.MultipleFiles);
            _displayNoneCommand = Intent.GetBooleanExtra(HAS_NONE_INTENT_LABEL, false);

            if (string.IsNullOrEmpty(searchPath))
            {
                searchPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            }

            _selectedFiles = new Dictionary<string, string>();
            _lastSelected = null;

            FindControls();
            RegisterEventHandlers();


            // If the requested folder throws DirectoryNotFoundException, the external storage root
            // is shown instead.
            try
            {
                ShowDirectory(searchPath);
            }
            catch (DirectoryNotFoundException ex)
            {
                searchPath = Android.OS.Environment.ExternalStorageDirectory.Path;
                ShowDirectory(searchPath);
            }
        }

        private void FindControls()
        {
            _folderUpButton = FindViewById<ImageButton>(Resource.Id.goUpButton);
            _pathLabel = FindViewById<TextView>(Resource.Id.pathTextView);
            _backButton = FindViewById<Button>(Resource.Id.FooterBackButton);
            _doAllButton = FindViewById<Button>(Resource.Id.doAllButton);
            _confirmButton = FindViewById<Button>(Resource.Id.confirmButton);
            _fileList = FindViewById<ListView>(Resource.Id.fileSystemEntryList);

            // Select-all applies only when several files may be picked.
            if (_mode == Mode.SingleFile || _mode == Mode.DirectoriesOnly)
            {
                _doAllButton.Visibility = ViewStates.Invisible;
            }

            if (_mode != Mode.DirectoriesOnly)
            {
                // default has no selection, so disable confirm button
                _confirmButton.Enabled = false;
            }
        }


        private void RegisterEventHandlers()
        {
            _backButton.Click += (s, e) =>
            {
                Finish();
            };

            _doAllButton.Click += (s, e) =>
            {
                // Adds every file in the current listing by name. A name that is already held
                // keeps its earlier path.
                foreach (var item in _adapter.Items)
                {
                    if (item.IsFile)
                    {
                        item.IsSelected = true;
                        if (!_selectedFiles.ContainsKey(item.FileName))
                        {
                            _selectedFiles.Add(item.FileName, item.Path);
                        }
                    }
                }

                _confirmButton.Enabled = true;
            }; 

            _confirmButton.Click += (s, e) =>
            {
                var list = new List<string>();
                // Returns paths in dictionary order, with duplicate paths removed. Confirming with
                // nothing selected passes an empty array, except in directory mode, which passes
                // the current folder.
                if (_mode == Mode.DirectoriesOnly)
                {
                    list.Add(_searchPath);
                }
                foreach (var item in _selectedFiles.Keys)
                {
                    if (!list.Contains(_selectedFiles[item]))
                    {
                        list.Add(_selectedFiles[item]);
                    }
                }
                _action?.Invoke(list.ToArray());
                Finish();
            };

            // Opening a directory clears the selection. In DirectoriesOnly mode Confirm stays
            // enabled, because confirming then picks the folder being shown.
            _fileList.ItemClick += (object sender, AdapterView.ItemClickEventArgs itemClickEventArg) =>
            {
                var fileSystemItem = _adapter.GetFilePickerItem(itemClickEventArg.Position);
                if (fileSystemItem != null)
                {
                    if (fileSystemItem.IsDirectory)
                    {
                        _selectedFiles.Clear();
                        _confirmButton.Enabled = _mode == Mode.DirectoriesOnly;
                        ShowDirectory(fileSystemItem.Path);
                    }
                    else if (_mode != Mode.DirectoriesOnly)
                    {
                        // Any non-directory row toggles here, including the None row, which is
                        // neither file nor directory. That row is stored under its display name
                        // with an empty path, so confirming returns "" for it. In DirectoriesOnly
                        // mode, clicks on file and None rows are ignored.
                        fileSystemItem.IsSelected = !fileSystemItem.IsSelected;
                        if (fileSystemItem.IsSelected)
                        {
                            // In SingleFile mode, selecting B after A deselects A and drops its
                            // entry, leaving only B.
                            if (_mode == Mode.SingleFile && _lastSelected != null)
                            {
                                _lastSelected.IsSelected = false;
                                _selectedFiles.Remove(_lastSelected.FileName);
                            }

                            _lastSelected = fileSystemItem;

                            // Assigning by name replaces an entry already held under the same
                            // name, for example one kept from another folder after Up.
                            _selectedFiles[fileSystemItem.FileName] = fileSystemItem.Path;
                            _confirmButton.Enabled = true;
                        }
                        else
                        {
                            _lastSelected = null;

                            _selectedFiles.Remove(fileSystemItem.FileName);
                            // Confirm stays enabled while any entry remains, including one kept
                            // from another folder.
                            _confirmButton.Enabled = _selectedFiles.Count > 0;
                        }
                    }
                }
            };

            _folderUpButton.Click += (s, e) =>
            {
                // Directory.GetParent returns null at the root, such as "/", so Up does nothing
                // there. Up keeps the current selection and the Confirm state.
                var parentDir = Directory.GetParent(_searchPath);
                if (parentDir != null)
                {
                    ShowDirectory(parentDir.FullName);
                }
            };
        }


        public static void Show(Android.App.Activity activity, string searchPath, Mode mode, System.Action<string[]> action, bool DisplayNone = false)
        {
            var intent = new Intent(activity, typeof(FilePickerActivity));
            intent.PutExtra(SEARCH_PATH_INTENT_LABEL, searchPath);
            intent.PutExtra(MODE_INTENT_LABEL, (int)mode);
            intent.PutExtra(HAS_NONE_INTENT_LABEL, DisplayNone);
            _action = action;
            activity.StartActivity(intent);
        }

        private List<FilePickerViewModel> FindEntries(string pathToSearch) 
        {
            List<FilePickerViewModel> list = new List<FilePickerViewModel>();
            // Hidden and system entries are skipped and subfolders are not searched. Because
            // IgnoreInaccessible is false, access failures throw, and the catches below then leave
            // out that kind of entry.
            EnumerationOptions options = new EnumerationOptions()
            {
                RecurseSubdirectories = false,
                IgnoreInaccessible = false,
                AttributesToSkip = FileAttributes.Hidden | FileAttributes.System,
                ReturnSpecialDirectories = false,
            };

            try
            {
                // Directories are listed first, then files, then the None row last.
                var dirs = Directory.GetDirectories(pathToSearch, "*", options);
                foreach (var path in dirs)
                {
                    var fileSystemItem = new FilePickerViewModel()
                    {
                        Filename = Path.GetFileName(path),
                        Path = path,
                        IsFile = false,
                        IsDirectory = true,
                        IsAvailable = true,
                    };
                    list.Add(fileSystemItem);
                }
            }
            catch (Exception e) { }


            try
            {
                var files = Directory.GetFiles(pathToSearch, "*", options);
                // In DirectoriesOnly mode files are still listed, but with IsAvailable set to
                // false.
                var ifVisible = _mode != Mode.DirectoriesOnly;
                foreach (var path in files)
                {
                    var fileSystemItem = new FilePickerViewModel()
                    {
                        Filename = Path.GetFileName(path),
                        Path = path,
                        IsFile = true,
                        IsDirectory = false,
                        IsAvailable = ifVisible,
                    };
                    list.Add(fileSystemItem);
                }
            }
            catch (Exception e) { }

            // This is used to pass an None Path cmd back. 
            if (_displayNoneCommand)
            {
                var fileSystemItem = new FilePickerViewModel()
                {
                    Filename = Resources.GetString(Resource.String.TrimmerNone),
                    Path = "",
                    IsFile = false,
                    IsDirectory = false,
                    IsAvailable = true,
                };
                list.Add(fileSystemItem);
            }

            return list;
        }


        private void ShowDirectory(string pathToSearch)
        {
            // A fresh adapter is built for each folder. On UnauthorizedAccessException, the label,
            // adapter and _searchPath all keep their previous values.
            try
            {
                var items = FindEntries(pathToSearch);

                _pathLabel.Text = pathToSearch;
                _adapter = new FilePickerAdapter(this, items);
                _fileList.Adapter = _adapter;
                _fileList.Invalidate();
                // _searchPath is set only here, after the listing is in place, so Up and Confirm
                // work from the folder on screen.
                _searchPath = pathToSearch;
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                return;
            }
        }
    }
}
