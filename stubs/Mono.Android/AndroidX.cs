// Stand-in for the Android host (Mono.Android): AndroidX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Uri = Android.Net.Uri;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Fragment.App
{
    /// <summary>An activity whose fragments follow its lifecycle.</summary>
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        internal override void OnStateChanged(ActivityState state)
        {
            SupportFragmentManager.MoveTo(state switch
            {
                ActivityState.Created or ActivityState.Stopped => Fragment.ViewCreated,
                ActivityState.Started or ActivityState.Paused => Fragment.Started,
                ActivityState.Resumed => Fragment.Resumed,
                _ => Fragment.Initializing,
            });
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ViewCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        internal int State { get; set; }

        public FragmentActivity Activity { get; private set; }

        /// <summary>The activity's resources; the fragment must be attached to one.</summary>
        public Resources Resources => (Activity ?? throw new InvalidOperationException($"Fragment {this} not attached to a context.")).Resources;

        public string Tag { get; internal set; }

        /// <summary>The activity's view that a transaction put this fragment's view in, or 0.</summary>
        internal int ContainerId { get; set; }

        public View View { get; private set; }

        public Context Context => Activity;

        /// <summary>The manager the fragment was added to.</summary>
        public FragmentManager FragmentManager { get; internal set; }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>Whether the fragment's menu shows: true unless a pager set it off for a page not in front.</summary>
        public bool IsMenuVisible { get; internal set; } = true;

        /// <summary>The host grants them: OnRequestPermissionsResult hears so from the main loop.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission is granted here without asking, unlike Android, which shows the
            // system dialog and reports each answer the user gives.
            var granted = Array.ConvertAll(permissions, p => Android.Content.PM.Permission.Granted);
            Android.OS.Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, granted), 0);
        }

        /// <summary>Starts the activity; its result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Android.App.ActivityThread.StartActivity(Activity, intent, requestCode, this);
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        /// <summary>The answer of an activity this fragment started for a result.</summary>
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            OnActivityResult(requestCode, (Android.App.Result)resultCode, data);
        }

        /// <summary>The same answer, with its result code as the enum (the older binding's form).</summary>
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>Called with the answer to RequestPermissions.</summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>Moves the fragment one lifecycle step up.</summary>
        internal virtual void StepUp(FragmentManager manager)
        {
            switch (State)
            {
                case Initializing:
                    FragmentManager = manager;
                    Activity = manager.Activity;
                    OnAttach(Activity);
                    OnCreate(null);
                    break;
                case Created:
                    var container = ContainerId != 0 ? Activity.FindViewById<ViewGroup>(ContainerId) : null;
                    View = OnCreateView(LayoutInflater.From(Activity), container, null);
                    if (View != null)
                    {
                        container?.AddView(View);
                        OnViewCreated(View, null);
                    }
                    break;
                case ViewCreated:
                    OnStart();
                    break;
                case Started:
                    OnResume();
                    break;
            }
            State++;
        }

        /// <summary>Moves the fragment one lifecycle step down.</summary>
        internal virtual void StepDown()
        {
            switch (State)
            {
                case Resumed:
                    OnPause();
                    break;
                case Started:
                    OnStop();
                    break;
                case ViewCreated:
                    OnDestroyView();
                    if (ContainerId != 0)
                        (View?.Parent as ViewGroup)?.RemoveView(View);
                    View = null;
                    break;
                case Created:
                    OnDestroy();
                    OnDetach();
                    Activity = null;
                    break;
            }
            State--;
        }
    }

    /// <summary>A fragment shown in its own dialog: the view it creates is the dialog's content.</summary>
    public class DialogFragment : Fragment
    {
        private FragmentManager _manager;

        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>Adds the fragment; its dialog shows once the fragment has started.</summary>
        public void Show(FragmentManager manager, string tag)
        {
            _manager = manager;
            Tag = tag;
            manager.Add(this);
        }

        /// <summary>Closes the dialog now and removes the fragment.</summary>
        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            _manager?.Remove(this);
        }

        internal override void StepUp(FragmentManager manager)
        {
            if (State == Created)
            {
                Dialog = OnCreateDialog(null);
                Dialog.Dismissed = () => manager.Remove(this);
            }
            base.StepUp(manager);
            if (State == ViewCreated && View != null)
                Dialog.SetContentView(View);
            if (State == Started)
                Dialog.Show();
        }

        internal override void StepDown()
        {
            if (State == ViewCreated)
            {
                Dialog?.Dismiss();
                Dialog = null;
            }
            base.StepDown();
        }
    }

    /// <summary>
    /// Holds an activity's fragments and moves them through their lifecycle with the activity's.
    /// Adding and removing run from the main loop, as a committed transaction does.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private int _state;

        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        internal FragmentActivity Activity { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>The fragment added with that tag (the latest, if several), or null.</summary>
        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);

        /// <summary>Takes out the fragments shown in that view, then shows this one there.</summary>
        internal void Replace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (var old in _fragments.Where(f => f.ContainerId == containerViewId && f != fragment).ToArray())
            {
                _fragments.Remove(old);
                Move(old, Fragment.Initializing);
            }
            fragment.Tag = tag;
            fragment.ContainerId = containerViewId;
            if (!_fragments.Contains(fragment))
            {
                _fragments.Add(fragment);
                Move(fragment, _state);
            }
        }

        internal void Add(Fragment fragment)
        {
            Looper.MainLooper.Post(() =>
            {
                if (_fragments.Contains(fragment))
                    return;
                _fragments.Add(fragment);
                Move(fragment, _state);
            }, 0);
        }

        internal void Remove(Fragment fragment)
        {
            Looper.MainLooper.Post(() =>
            {
                if (_fragments.Remove(fragment))
                    Move(fragment, Fragment.Initializing);
            }, 0);
        }

        internal void MoveTo(int state)
        {
            _state = state;
            foreach (var fragment in _fragments.ToArray())
                Move(fragment, state);
        }

        private void Move(Fragment fragment, int state)
        {
            while (fragment.State < state)
                fragment.StepUp(this);
            while (fragment.State > state)
                fragment.StepDown();
        }
    }

    /// <summary>Changes to the fragments shown, made together from the main loop once committed.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.Replace(containerViewId, fragment, tag));
            return this;
        }

        public int Commit()
        {
            var operations = _operations.ToArray();
            Looper.MainLooper.Post(() =>
            {
                foreach (var operation in operations)
                    operation();
            }, 0);
            // Always 0 in this stub, unlike AndroidX, which returns a negative number when the
            // transaction was not added to the back stack.
            return 0;
        }
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        private readonly FragmentManager _manager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>The page's fragment shown in the pager, in place of the one shown before.</summary>
        internal override void ShowPage(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
            _manager.BeginTransaction().Replace(pager.Id, GetItem(position), $"page:{position}").Commit();
        }
    }

    /// <summary>Shows its pages as FragmentPagerAdapter does (no page state is kept here).</summary>
    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm)
        {
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        public abstract int Count { get; }

        public virtual int GetItemPosition(Java.Lang.Object objectValue) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        internal AndroidX.ViewPager.Widget.ViewPager Pager { get; set; }

        /// <summary>The pages changed: the pager shows its page again.</summary>
        public virtual void NotifyDataSetChanged()
        {
            // Only the current page is shown again here, and GetItemPosition is never asked,
            // unlike ViewPager, which asks it for each page to decide which pages to keep, move or
            // drop.
            Pager?.ShowCurrent();
        }

        internal virtual void ShowPage(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
        }
    }

    public class ViewPager : ViewGroup
    {
        protected ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private PagerAdapter _adapter;

        /// <summary>The pages; the pager shows one at a time, its current item.</summary>
        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                    _adapter.Pager = null;
                _adapter = value;
                if (_adapter != null)
                    _adapter.Pager = this;
                CurrentItem = 0;
                ShowCurrent();
            }
        }

        /// <summary>
        /// Nothing here reads this, so only the current page is ever created, unlike ViewPager,
        /// which keeps this many pages ready on each side.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public int CurrentItem { get; private set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>Shows that page; a page other than the one shown is reported to PageSelected.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // smoothScroll is ignored here: the page changes at once, unlike ViewPager, which can
            // animate the move.
            if (item == CurrentItem)
                return;
            CurrentItem = item;
            ShowCurrent();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        internal void ShowCurrent()
        {
            int count = _adapter?.Count ?? 0;
            if (count == 0)
            {
                RemoveAllViews();
                return;
            }
            CurrentItem = Math.Clamp(CurrentItem, 0, count - 1);
            _adapter.ShowPage(this, CurrentItem);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.GetColor(id).ToArgb();

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);

        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => context.GetExternalFilesDirs(type);
    }

    /// <summary>Shares app files as content URIs: content://AUTHORITY/root/ABSOLUTE/PATH.</summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Every file maps under "root" here, whatever paths the provider declares, unlike
        /// AndroidX, which throws IllegalArgumentException for a file outside its configured roots.
        /// </summary>
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Uri.Parse($"content://{authority}/root/" + string.Join("/", file.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.EscapeDataString)));
    }
}

namespace AndroidX.LocalBroadcastManager.Content
{
    /// <summary>Broadcasts within the app, delivered from the main loop.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        private static readonly LocalBroadcastManager _instance = new LocalBroadcastManager();
        private readonly ReceiverRegistry _receivers = new ReceiverRegistry();

        private LocalBroadcastManager()
        {
        }

        public static LocalBroadcastManager GetInstance(Context context) => _instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            _receivers.Register(Android.App.Application.Context, receiver, filter);
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            _receivers.Unregister(receiver);
        }

        /// <summary>True when some receiver's filter matched.</summary>
        public bool SendBroadcast(Intent intent) => _receivers.Send(intent);
    }
}

namespace AndroidX.DocumentFile.Provider
{
    /// <summary>
    /// A document of the external storage documents provider, reached through a granted tree
    /// URI (or a single document URI); see Android.Provider.DocumentsContract.
    /// </summary>
    public class DocumentFile : Java.Lang.Object
    {
        private const string DirectoryType = "vnd.android.document/directory";

        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>
        {
            { "txt", "text/plain" }, { "json", "application/json" }, { "pdf", "application/pdf" },
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" }, { "bmp", "image/bmp" },
        };

        private readonly Uri _tree;
        private readonly string _path;

        private DocumentFile(Uri tree, string documentId, Uri uri)
        {
            _tree = tree;
            _path = DocumentsContract.FilePath(documentId);
            Uri = uri;
        }

        public static DocumentFile FromTreeUri(Context context, Uri treeUri)
        {
            var id = DocumentsContract.IsDocumentUri(context, treeUri) ? DocumentsContract.GetDocumentId(treeUri) : DocumentsContract.TreeDocumentId(treeUri);
            return new DocumentFile(treeUri, id, DocumentsContract.BuildDocumentUriUsingTree(treeUri, id));
        }

        public static DocumentFile FromSingleUri(Context context, Uri singleUri) =>
            new DocumentFile(null, DocumentsContract.GetDocumentId(singleUri), singleUri);

        public Uri Uri { get; }

        public string Name => System.IO.Path.GetFileName(_path.TrimEnd(System.IO.Path.DirectorySeparatorChar));

        public string Type => IsDirectory ? DirectoryType : File.Exists(_path) ? MimeType(_path) : null;

        public bool IsDirectory => Directory.Exists(_path);

        public bool IsFile => File.Exists(_path);

        public bool Exists() => IsDirectory || IsFile;

        /// <summary>The documents in this directory (of a tree).</summary>
        public DocumentFile[] ListFiles()
        {
            if (_tree == null)
                throw new NotSupportedException("ListFiles needs a tree document");
            return Directory.Exists(_path)
                ? Directory.GetFileSystemEntries(_path).OrderBy(p => p, StringComparer.Ordinal).Select(Child).ToArray()
                : new DocumentFile[0];
        }

        /// <summary>
        /// Makes an empty file, as the provider does: an extension for the MIME type is added when
        /// the name's own does not match it ("a.mjson" as text/plain becomes "a.mjson.txt"), and
        /// " (1)", " (2)"... when the name is taken.
        /// </summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            var extension = System.IO.Path.GetExtension(displayName).TrimStart('.').ToLowerInvariant();
            if ((MimeTypes.TryGetValue(extension, out var type) ? type : null) != mimeType)
            {
                var fromMime = MimeTypes.FirstOrDefault(m => m.Value == mimeType).Key;
                if (fromMime != null)
                    displayName += "." + fromMime;
            }
            var path = UniquePath(displayName);
            File.Create(path).Dispose();
            return Child(path);
        }

        public DocumentFile CreateDirectory(string displayName)
        {
            var path = UniquePath(displayName);
            Directory.CreateDirectory(path);
            return Child(path);
        }

        private string UniquePath(string displayName)
        {
            var path = System.IO.Path.Combine(_path, displayName);
            var stem = System.IO.Path.GetFileNameWithoutExtension(displayName);
            var extension = System.IO.Path.GetExtension(displayName);
            for (int n = 1; File.Exists(path) || Directory.Exists(path); n++)
                path = System.IO.Path.Combine(_path, $"{stem} ({n}){extension}");
            return path;
        }

        private DocumentFile Child(string path)
        {
            var id = DocumentsContract.DocumentId(path);
            return new DocumentFile(_tree, id, DocumentsContract.BuildDocumentUriUsingTree(_tree, id));
        }

        internal static string MimeType(string path) =>
            Directory.Exists(path) ? DirectoryType
            : MimeTypes.TryGetValue(System.IO.Path.GetExtension(path).TrimStart('.').ToLowerInvariant(), out var type) ? type : "application/octet-stream";
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Graphics
{
    /// <summary>Colours to and from HSL: hue 0..360, saturation and lightness 0..1.</summary>
    public static class ColorUtils
    {
        public static void ColorToHSL(int color, float[] outHsl)
        {
            float r = ((color >> 16) & 0xFF) / 255f, g = ((color >> 8) & 0xFF) / 255f, b = (color & 0xFF) / 255f;
            float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), delta = max - min;
            float l = (max + min) / 2, h = 0, s = 0;
            if (delta > 0)
            {
                h = max == r ? ((g - b) / delta) % 6 : max == g ? (b - r) / delta + 2 : (r - g) / delta + 4;
                s = delta / (1 - Math.Abs(2 * l - 1));
            }
            h = (h * 60 + 360) % 360;
            outHsl[0] = h;
            outHsl[1] = Math.Clamp(s, 0, 1);
            outHsl[2] = Math.Clamp(l, 0, 1);
        }

        /// <summary>An opaque colour.</summary>
        public static int HSLToColor(float[] hsl)
        {
            float h = hsl[0], s = hsl[1], l = hsl[2];
            float c = (1 - Math.Abs(2 * l - 1)) * s, m = l - c / 2, x = c * (1 - Math.Abs(h / 60 % 2 - 1));
            int sector = (int)h / 60;
            (float r, float g, float b) = sector switch
            {
                0 => (c, x, 0f),
                1 => (x, c, 0f),
                2 => (0f, c, x),
                3 => (0f, x, c),
                4 => (x, 0f, c),
                _ => (c, 0f, x),
            };
            int Channel(float v) => Math.Clamp((int)Math.Round((v + m) * 255), 0, 255);
            return unchecked((int)0xFF000000) | (Channel(r) << 16) | (Channel(g) << 8) | Channel(b);
        }
    }
}
