// Stand-in for the Android host (Mono.Android): Android.Provider.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Uri = Android.Net.Uri;

namespace Android.Provider
{
    public class Settings
    {
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";

        /// <summary>
        /// Host setting: whether the app may draw over other apps (the user grants it on the
        /// system screen that ActionManageOverlayPermission opens).
        /// </summary>
        public static bool OverlayPermitted { get; set; }

        public static bool CanDrawOverlays(Android.Content.Context context) => OverlayPermitted;
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/images/media");

                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Uri url)
                {
                    using var stream = cr.OpenInputStream(url);
                    using var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    return new Android.Graphics.Bitmap(memory.ToArray());
                }
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get; } = Uri.Parse("content://media/external/audio/media");
            }
        }
    }

    /// <summary>
    /// Document URIs. The one documents provider here is external storage
    /// ("com.android.externalstorage.documents"): document id "primary:a/b" is the file a/b under
    /// Environment.ExternalStorageDirectory.
    /// </summary>
    public static class DocumentsContract
    {
        internal const string ExternalStorageAuthority = "com.android.externalstorage.documents";

        public static string GetDocumentId(Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            if (segments.Length >= 2 && segments[0] == "document")
                return segments[1];
            if (segments.Length >= 4 && segments[0] == "tree" && segments[2] == "document")
                return segments[3];
            throw new ArgumentException($"Invalid URI: {documentUri}");
        }

        public static bool IsDocumentUri(Context context, Uri uri)
        {
            // Only the external storage authority counts here; Android takes a document URI of any
            // installed documents provider.
            if (uri?.Scheme != "content" || uri.Authority != ExternalStorageAuthority)
                return false;
            var segments = uri.PathSegments;
            return (segments.Length == 2 && segments[0] == "document")
                || (segments.Length == 4 && segments[0] == "tree" && segments[2] == "document");
        }

        /// <summary>The document a tree URI was granted for ("primary:Download" for .../tree/primary%3ADownload).</summary>
        internal static string TreeDocumentId(Uri treeUri)
        {
            var segments = treeUri.PathSegments;
            return segments.Length >= 2 && segments[0] == "tree" ? segments[1] : throw new ArgumentException($"Invalid URI: {treeUri}");
        }

        internal static Uri BuildDocumentUriUsingTree(Uri treeUri, string documentId) =>
            Uri.Parse($"content://{ExternalStorageAuthority}/tree/{System.Uri.EscapeDataString(TreeDocumentId(treeUri))}/document/{System.Uri.EscapeDataString(documentId)}");

        /// <summary>The URI of a folder's tree, as the folder picker grants it.</summary>
        internal static Uri BuildTreeDocumentUri(string documentId) =>
            Uri.Parse($"content://{ExternalStorageAuthority}/tree/{System.Uri.EscapeDataString(documentId)}");

        internal static Uri BuildDocumentUri(string documentId) =>
            Uri.Parse($"content://{ExternalStorageAuthority}/document/{System.Uri.EscapeDataString(documentId)}");

        /// <summary>The file of an external storage document id.</summary>
        internal static string FilePath(string documentId)
        {
            if (!documentId.StartsWith("primary:"))
                throw new FileNotFoundException($"Missing file for {documentId}");
            var relative = documentId.Substring("primary:".Length);
            return Path.Combine(new[] { Android.OS.Environment.ExternalStorageDirectory.Path }.Concat(relative.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        internal static string DocumentId(string filePath)
        {
            var relative = Path.GetRelativePath(Android.OS.Environment.ExternalStorageDirectory.Path, filePath).Replace(Path.DirectorySeparatorChar, '/');
            return "primary:" + (relative == "." ? "" : relative);
        }
    }
}
