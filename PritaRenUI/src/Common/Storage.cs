using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using AndroidX.DocumentFile.Provider;
using AndroidX.Fragment.App;
using PritaRen.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static _Microsoft.Android.Resource.Designer.ResourceConstant;
using Uri = Android.Net.Uri;
using Path = System.IO.Path;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Wraps Storage Access Framework tree grants and app-private files; only the first persisted
    /// tree is used for writing, while every persisted tree is searched when listing.
    /// </summary>
    public class Storage
    {
        public static readonly string MODEL_JSON_SUFFIX = ".mjson";
        public static readonly string SYSTEM_BACKUP_SUFFIX = ".sysjson";
        /// <summary>
        /// Request code matched in HandleActivityResult; it only has to differ from the other
        /// request codes the host activity handles.
        /// </summary>
        private static readonly int INTENT_SELECT_TREE = 11087;
        private static readonly string MODEL_EXPORT_DIR = "model_exports";
        private static readonly string SYSTEM_BACKUP_DIR = "pritaren_backups";

        /// <summary>
        /// Any Context works for the content resolver, but LaunchSdPermissionsDialog needs a host
        /// activity that forwards its results to HandleActivityResult.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Set by LaunchSdPermissionsDialog and never cleared, so a later tree-selection result
        /// calls the last stored handler again.
        /// </summary>
        private Action _onActivityResultHandler;

        public Storage(Context context)
        {
            _context = context;
        }

        public IEnumerable<Uri> GetPersistedUris()
        {
            // Lists every grant the app holds, so trees from earlier selections stay in the list
            // until ClearPersistedUris releases them.
            return _context.ContentResolver.PersistedUriPermissions.Select(x => x.Uri);
        }

        public void ClearPersistedUris()
        {
            foreach (var uri in GetPersistedUris())
            {
                // The flags must match those given when the grant was taken, or the grant stays in
                // place.
                _context.ContentResolver.ReleasePersistableUriPermission(uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            }
        }

        public void SavePermissions(Uri uri)
        {
            // Without a persistable grant, access to the tree ends once the app process dies, and
            // the folder would have to be picked again.
            _context.ContentResolver.TakePersistableUriPermission(uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
        }

        /// <summary>
        /// Recursively explore the given directory and collect files.
        /// Callback argument provides a condition for selecting a file.
        /// </summary>
        /// <param name="uri">The root of the directory to explore</param>
        /// <param name="mimeTypeCondition">Condition for selecting a file</param>
        private List<Tuple<string, Uri>> ListFilesInUri(Uri uri, Func<string, string, bool> mimeTypeCondition)
        {
            // Expects a tree URI from ActionOpenDocumentTree; a single-document URI does not list
            // its children.
            DocumentFile root = DocumentFile.FromTreeUri(_context, uri);

            List<Tuple<string, Uri>> files = new List<Tuple<string, Uri>>();
            // An empty base name is passed at the top level; Traverse never uses it when building
            // results.
            Traverse(root, "", files, mimeTypeCondition);
            return files;
        }

        /// <summary>
        /// Enumerate all image files in the SD card area.
        /// </summary>
        /// <returns>list of file name and URI tuples</returns>
        public IEnumerable<Tuple<string, Uri>> ListAllImagesInSdStorage()
        {
            List<Tuple<string, Uri>> itemUris = new List<Tuple<string, Uri>>();
            foreach (var uri in GetPersistedUris())
            {
                // Selects by MIME type, so images with an unrecognised extension are skipped and
                // the file name is ignored.
                var files = ListFilesInUri(uri, (name, type) => type.StartsWith("image/"));
                itemUris.AddRange(files);
            }
            return itemUris;
        }

        /// <summary>
        /// Enumerate all image files in the app data area.
        /// </summary>
        /// <param name="context">Context of the app</param>
        /// <returns>A list of file name and URI tuples</returns>
        public static IEnumerable<Tuple<string, Uri>> ListAllImagesInLocalStorage(Context context)
        {
            List<Tuple<string, Uri>> itemUris = new List<Tuple<string, Uri>>();
            // FileList returns bare names from the app files directory, without subfolders.
            var files = context.FileList();
            foreach (var fileName in files)
            {
                var ext = Path.GetExtension(fileName).ToLower();
                // The match is on extension only, lower-cased so ".JPG" counts; files written by
                // ImportFileFromExternal always end in whatever extension the source name had.
                if (ext == ".jpg" || ext == ".png" || ext == ".bmp" || ext == ".gif")
                {
                    // Builds a scheme-less path URI such as "/data/.../files/a.jpg", not a content
                    // URI, so it opens as a plain file path.
                    itemUris.Add(new Tuple<string, Uri>(Path.GetFileName(fileName), Uri.Parse(context.FilesDir?.ToString() + "/" + fileName)));
                }
            }
            return itemUris;
        }

        /// <summary>
        /// List all the available model backup files in the SD card area.
        /// </summary>
        public IEnumerable<Tuple<string, Uri>> ListAllModelBackups()
        {
            List<Tuple<string, Uri>> itemUris = new List<Tuple<string, Uri>>();
            foreach (var uri in GetPersistedUris())
            {
                // Contains rather than EndsWith, so "x.mjson.txt" also matches; RemoveSuffix
                // strips both suffixes for display.
                var files = ListFilesInUri(uri, (name, type) => name.Contains(MODEL_JSON_SUFFIX));
                itemUris.AddRange(files);
            }
            return itemUris;
        }

        /// <summary>
        /// List all the available system backup files in the SD card area.
        /// </summary>
        public IEnumerable<Tuple<string, Uri>> ListAllSystemBackups()
        {
            List<Tuple<string, Uri>> itemUris = new List<Tuple<string, Uri>>();
            foreach (var uri in GetPersistedUris())
            {
                // Contains rather than EndsWith, so legacy names with ".txt" appended after the
                // suffix are still listed.
                var files = ListFilesInUri(uri, (name, type) => name.Contains(SYSTEM_BACKUP_SUFFIX));
                itemUris.AddRange(files);
            }
            return itemUris;
        }

        /// <summary>
        /// Recursively list all the files in a directory.
        /// </summary>
        /// <param name="root">Root directory</param>
        /// <param name="baseName">Base directory of a file being traversed</param>
        /// <param name="files">Out list of files in this directory</param>
        /// <param name="mimeTypeCondition">Condition callback for
        /// selecting a file</param>
        private void Traverse(
            DocumentFile root,
            string baseName,
            List<Tuple<string, Uri>> files,
            Func<string, string, bool> mimeTypeCondition)
        {
            // ListFiles makes a provider query per directory, so deep trees make listing slow.
            foreach (var file in root.ListFiles())
            {
                // Each subfolder is searched fully and results come back flat, so the same name
                // can appear more than once with different URIs.
                if (file.IsDirectory)
                    Traverse(file, file.Name, files, mimeTypeCondition);
                else if (file.IsFile && mimeTypeCondition(file.Name, file.Type))
                {
                    // The tuple holds just the file name, not the relative path, so callers tell
                    // files apart by URI.
                    files.Add(new  Tuple<string, Uri>(file.Name, file.Uri));
                }
            }
        }

        /// <summary>
        /// Check if we have persistent permissions to the SD card area.
        /// </summary>
        /// <returns>True or false</returns>
        internal bool HasSdPermissions()
        {
            // A leftover grant whose folder was deleted or unmounted counts as no permission, so
            // the dialog can be shown again.
            return GetPersistedUris().Count() > 0 &&
                PersistedUriExists();
        }

        /// <summary>
        /// Remove configured suffix from a file name
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>File name without suffix</returns>
        internal static string RemoveSuffix(string fileName)
        {
            // remove legacy suffix for pritaren-exported files
            if (fileName.EndsWith(".txt"))
                fileName = fileName.Substring(0, fileName.Length - 4);

            // Runs after the ".txt" check, so "a.mjson.txt" becomes "a"; a bare ".txt" name ends
            // up empty.
            if (fileName.EndsWith(MODEL_JSON_SUFFIX))
                fileName = fileName.Substring(0, fileName.Length - MODEL_JSON_SUFFIX.Length);

            if (fileName.EndsWith(SYSTEM_BACKUP_SUFFIX))
                fileName = fileName.Substring(0, fileName.Length - SYSTEM_BACKUP_SUFFIX.Length);

            return fileName;
        }

        /// <summary>
        /// Show a dialog to request an SD card access permission with a
        /// custom message.
        /// </summary>
        /// <param name="fragmentManager">Fragment manager</param>
        /// <param name="startActivityForResult">Callback provided by the
        /// host activity</param>
        /// <param name="onActivityResultHandler">Callback provided by the
        /// parent activity to complete the request</param>
        internal void LaunchSdPermissionsDialog(
            FragmentManager fragmentManager,
            Action<Intent, int> startActivityForResult,
            Action onActivityResultHandler)
        {
            // Any dismissal, not just a "yes" answer, goes on to open the folder picker.
            var dialog = new DialogYesNoFragment()
            {
                Message = Resource.String.StorageAccessPermissionMessage,
                YesButtonText = Resource.String.DialogOkButton
            };
            dialog.Dismissed += (result) =>
            {
                // The picker opens at the system default folder and returns a tree URI used by
                // SavePermissions.
                Intent intent = new Intent(Intent.ActionOpenDocumentTree);
                startActivityForResult(intent, INTENT_SELECT_TREE);

                // allow user to interact with the file system
                UIVisibilityChangeHelper.SetDecorViewVisibility(dialog.Activity, false);
            };

            // Stored before Show so it is in place whenever the picker result comes back.
            _onActivityResultHandler = onActivityResultHandler;

            dialog.Show(fragmentManager, "PermDialog");
        }

        /// <summary>
        /// Create a model export file in SD card area.
        /// </summary>
        /// <param name="fileName">Export file's name</param>
        /// <param name="jsonBackup">Content of the exported file</param>
        /// <returns>URI of the created file</returns>
        internal Uri WriteModelExportTextFile(string fileName, string jsonBackup)
        {
            return WriteTextFile(fileName, jsonBackup, MODEL_EXPORT_DIR);
        }

        /// <summary>
        /// Create a system backup file in SD card area.
        /// </summary>
        /// <param name="fileName">Backup file's name</param>
        /// <param name="jsonBackup">Content of the backup file</param>
        /// <returns>URI of the created file</returns>
        internal Uri WriteSystemBackupTextFile(string fileName, string jsonBackup)
        {
            return WriteTextFile(fileName, jsonBackup, SYSTEM_BACKUP_DIR);
        }

        /// <summary>
        /// Create a text file in SD card area
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="jsonBackup">Content of the file</param>
        /// <param name="backupDir">Target directory to write</param>
        private Uri WriteTextFile(string fileName, string jsonBackup, string backupDir)
        {
            // Uses only the first grant; with several trees, which one is chosen depends on the
            // order the resolver returns them.
            var sdRoot = GetPersistedUris().FirstOrDefault();
            // A null result means no folder has been granted; callers must handle it.
            if (sdRoot == null)
                return null;

            var targetDir = GetBackupDir(sdRoot, backupDir);

            // CreateFile can return null on failure, and the provider may add " (1)" to the name
            // instead of overwriting an existing file.
            var backupFile = targetDir.CreateFile("text/plain", fileName);
            // Writes UTF-16 LE without BOM; ReadTextFile decodes the same way, so files from other
            // tools must match.
            WriteFile(backupFile, jsonBackup);

            return backupFile.Uri;
        }

        internal string ReadTextFile(Uri fileUri)
        {
            var file = DocumentFile.FromSingleUri(_context, fileUri);
            // Opens through the resolver with the document's URI; the stream is not closed if
            // ReadFile throws.
            Stream reader = _context.ContentResolver.OpenInputStream(file.Uri);
            var content = ReadFile(reader);
            reader.Close();
            // Must use the same encoding as WriteFile, or the text is garbled.
            return Encoding.Unicode.GetString(content);
        }

        /// <summary>
        /// Get SD card backup directory.
        /// </summary>
        /// <param name="sdRoot">SD card root URI</param>
        private DocumentFile GetBackupDir(Uri sdRoot, string dirName)
        {
            
            // The granted root may already be the export folder itself, if the user picked it
            // directly.
            var dir = DocumentFile.FromTreeUri(_context, sdRoot);

            // check if the given URI is our target directory;
            // if not, find the target directory
            if (!dir.Uri.Path.Contains(dirName))
            {
                // Only direct children are searched; the first match on the name substring wins.
                var pritaRenDir = dir.ListFiles().FirstOrDefault(x => x.Uri.Path.Contains(dirName));
                if (pritaRenDir == null)
                    dir = dir.CreateDirectory(dirName);
                else
                    dir = pritaRenDir;
            }
            return dir;
        }

        internal bool PersistedUriExists()
        {
            var sdRoot = GetPersistedUris().FirstOrDefault();
            if (sdRoot == null)
                return false;

            var baseDir = DocumentFile.FromTreeUri(_context, sdRoot);
            // Exists returns false when the granted tree was removed or its volume is gone.
            return baseDir.Exists();
        }

        /// <summary>
        /// Handle activity results for actions triggered programmatically
        /// </summary>
        /// <param name="requestCode">Request code</param>
        /// <param name="data">Intent data returned by external activity</param>
        internal bool HandleActivityResult(int requestCode, Intent data)
        {
            // A cancelled picker sends null data, and the stored handler is then not called.
            if (requestCode == INTENT_SELECT_TREE && _onActivityResultHandler != null && data != null)
            {
                // The grant is taken before the handler runs, so the handler can already list or
                // write files.
                SavePermissions(data.Data);
                _onActivityResultHandler();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Read the whole data from stream
        /// </summary>
        /// <param name="stream">The stream to read</param>
        /// <returns>File contents as raw bytes</returns>
        public static byte[] ReadFile(Stream stream)
        {
            List<byte> contents = new List<byte>();
            var read = ReadChunk(stream, contents);
            // Stops at the first read of 0 bytes; with a stream returning -1 the ArraySegment in
            // ReadChunk throws.
            while (read > 0)
                read = ReadChunk(stream, contents);
            return contents.ToArray();
        }

        /// <summary>
        /// Read a chunk of data from stream. We read 1024 bytes at a time.
        /// </summary>
        /// <param name="stream">Stream to read</param>
        /// <param name="contents">List to append</param>
        /// <returns>Number of bytes read</returns>
        private static int ReadChunk(Stream stream, List<byte> contents)
        {
            // A fresh buffer per chunk; only the bytes actually read are added, so short reads are
            // fine.
            byte[] bytes = new byte[1024];
            var read = stream.Read(bytes, 0, 1024);
            contents.AddRange(new ArraySegment<byte>(bytes, 0, read).ToArray());
            return read;
        }

        private void WriteFile(DocumentFile backupFile, string content)
        {
            Stream writer = _context.ContentResolver.OpenOutputStream(backupFile.Uri);
            // Encoding.Unicode output, e.g. "ab" gives 4 bytes: 61 00 62 00.
            var bytes = Encoding.Unicode.GetBytes(content);
            writer.Write(bytes, 0, bytes.Length);
            // Not called if Write throws, which leaves the stream open.
            writer.Close();
        }

        /// <summary>
        /// Copy an external file to local app storage
        /// </summary>
        /// <param name="externalFile">External file to copy</param>
        /// <returns>Local file URI of the image</returns>
        public Uri ImportFileFromExternal(Uri externalFile)
        {
            try
            {
                var fileName = GetLocalStorageFilePath(externalFile);
                // The image is resized to 146 by the helper's rules and saved as JPEG whatever the
                // source format, though the name keeps its original extension.
                var jpgBitmap = ImageHelpers.ResizeImage(MediaStore.Images.Media.GetBitmap(_context.ContentResolver, externalFile), 146, true);
                Stream writer = _context.OpenFileOutput(fileName, FileCreationMode.Private);
                jpgBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, writer);
                writer.Close();
                return Uri.Parse(_context.FilesDir.Path + "/" + fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Choose an unused file name in local app space. We aim to match
        /// file names of origin
        /// </summary>
        /// <param name="extUri">External file URI</param>
        /// <returns>File name to write</returns>
        private string GetLocalStorageFilePath(Uri extUri)
        {
            var documentId = DocumentsContract.GetDocumentId(extUri);
            // Document IDs such as "primary:DCIM/a.jpg" keep the text after the last colon, which
            // can still hold '/' and so point into a subfolder.
            var filename = documentId.Contains(':') ? documentId.Split(':').Last() : documentId;

            var ext = Path.GetExtension(filename);
            filename = Path.GetFileNameWithoutExtension(filename);

            var newFilename = filename + ext;
            var i = 1;
            // Adds a counter until the name is free: with a.jpg and a1.jpg taken, a2.jpg is used.
            while (File.Exists(Path.Combine(_context.FilesDir.Path, newFilename)))
            {
                newFilename = filename + (i.ToString()) + ext;
                ++i;
            }

            return newFilename;
        }

        public static string GetPath(Context context, Uri uri)
        {
            char[] split = new char[1] { ':' };
            if (DocumentsContract.IsDocumentUri(context, uri))
            {
                if (isExternalStorageDocument(uri))
                {
                    string[] array = DocumentsContract.GetDocumentId(uri).Split(split);
                    // Only the primary volume maps to a path; other volumes fall through to null.
                    if (array[0].ToLower() == "primary")
                    {
                        return Android.OS.Environment.ExternalStorageDirectory?.ToString() + "/" + array[1];
                    }
                }
                else
                {
                    if (IsDownloadsDocument(uri))
                    {
                        string documentId = DocumentsContract.GetDocumentId(uri);
                        // Download IDs that are not numbers, such as "raw:" or "msf:" forms, are
                        // not mapped to a path.
                        if (!long.TryParse(documentId, out long downloadId))
                            return null;
                        Uri contentUri = ContentUris.WithAppendedId(Uri.Parse("content://downloads/public_downloads"), downloadId);
                        return GetDataColumn(context, contentUri, null, null);
                    }
                    if (IsMediaDocument(uri))
                    {
                        string[] array2 = DocumentsContract.GetDocumentId(uri).Split(split);
                        string text = array2[0];
                        Uri uri2 = null;
                        if (text == "image")
                        {
                            uri2 = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if (text == "video")
                        {
                            uri2 = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if (text == "audio")
                        {
                            uri2 = MediaStore.Audio.Media.ExternalContentUri;
                        }
                        // If the type is not image, video or audio, uri2 stays null and the query
                        // is made with a null URI.
                        string selection = "_id=?";
                        string[] selectionArgs = new string[1] { array2[1] };
                        return GetDataColumn(context, uri2, selection, selectionArgs);
                    }
                }
            }
            else
            {
                if (uri.Scheme.ToLower() == "content")
                {
                    if (IsGooglePhotosUri(uri))
                    {
                        // For these content URIs the last path segment is given back, not a
                        // file-system path.
                        return uri.LastPathSegment;
                    }
                    return GetDataColumn(context, uri, null, null);
                }
                if (uri.Scheme == "file")
                {
                    return uri.Path;
                }
            }
            return null;
        }

        public static string GetDataColumn(Context context, Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string text = "_data";
            string[] projection = new string[1] { text };
            try
            {
                // The "_data" column may be missing or empty for some providers, giving null or an
                // exception.
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int columnIndexOrThrow = cursor.GetColumnIndexOrThrow(text);
                    return cursor.GetString(columnIndexOrThrow);
                }
            }
            finally
            {
                // The cursor is closed in finally, including when GetColumnIndexOrThrow throws.
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            return null;
        }
        public static bool isExternalStorageDocument(Uri uri)
        {
            return "com.android.externalstorage.documents" == uri.Authority;
        }

        /// <param name="uri">The Uri to check.</param>
        /// <returns>Whether the Uri authority is DownloadsProvider.</returns>
        public static bool IsDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents" == uri.Authority;
        }

        /// <param name="uri">The Uri to check.</param>
        /// <returns>Whether the Uri authority is MediaProvider.</returns>
        public static bool IsMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents" == uri.Authority;
        }

        /// <param name="uri">The Uri to check.</param>
        /// <returns>Whether the Uri authority is Google Photos.</returns>
        public static bool IsGooglePhotosUri(Uri uri)
        {
            return "com.google.android.apps.photos.content" == uri.Authority;
        }
    }
}
