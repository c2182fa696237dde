// Stand-in for the Android host (Mono.Android): Android.Content and Android.Content.PM.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Provider;
using Android.Util;
using Uri = Android.Net.Uri;
using Path = System.IO.Path;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NewDocument = 0x80000,
        BroughtToFront = 0x400000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    /// <summary>
    /// What the app runs in. Every context of the app shares one data folder
    /// (Environment.HomeDirectory/data), one Resources, and the broadcast receivers.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string PowerService = "power";
        public const string VibratorService = "vibrator";
        public const string InputMethodService = "input_method";
        public const string DevicePolicyService = "device_policy";
        public const string WifiService = "wifi";
        public const string CompanionDeviceService = "companiondevice";

        private static readonly Resources _resources = new Resources();
        private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>
        {
            { PowerService, new Android.OS.PowerManager() },
            { VibratorService, new Android.OS.Vibrator() },
            { InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
            { DevicePolicyService, new Android.App.Admin.DevicePolicyManager() },
            { WifiService, new Android.Net.Wifi.WifiManager() },
            { CompanionDeviceService, new Android.Companion.CompanionDeviceManager() },
            { ClipboardService, new ClipboardManager() },
        };

        private Resources.Theme _theme;

        protected Context()
        {
        }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        internal static ReceiverRegistry Receivers { get; } = new ReceiverRegistry();

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;

        public virtual AssetManager Assets { get; } = new AssetManager();

        public virtual Resources Resources => _resources;

        public virtual Resources.Theme Theme => _theme ??= new Resources.Theme { Resources = Resources };

        public virtual string PackageName => "com.talmetor.pritaren";

        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual Java.IO.File FilesDir => DataFolder("files");

        private static Java.IO.File DataFolder(string name)
        {
            var path = Path.Combine(Android.OS.Environment.AppDataDirectory.Path, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual void SetTheme(int resid)
        {
            Theme.Style = ResourceTable.EntryName(resid);
        }

        /// <summary>The system service of that name, or null when this device has none.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
                return Android.Views.LayoutInflater.From(this);
            return _services.TryGetValue(name, out var service) ? service : null;
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Open(Path.Combine(DataFolder("shared_prefs").Path, name + ".xml"));
        }

        /// <summary>The host grants the app every permission it asks for.</summary>
        public Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.Content.PM.Permission.Granted;

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Color GetColor(int id) => ResourceTable.ParseColor(ResourceTable.Value("color", id));

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(Resources, set, attrs);

        /// <summary>
        /// defStyleAttr and defStyleRes are ignored here; Android also applies the default style
        /// they name.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);

        /// <summary>Starts the activity the intent names; see Android.App.ActivityThread.</summary>
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Receivers.Unregister(receiver);

        public const string ClipboardService = "clipboard";

        public virtual void StartActivity(Intent intent)
        {
            Android.App.ActivityThread.StartActivity(this, intent, -1);
        }

        /// <summary>
        /// Registers a receiver for the broadcasts the filter matches, and returns the last sticky
        /// broadcast it matches (the receiver also gets that one). A null receiver only asks for it.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Receivers.Register(this, receiver, filter);

        /// <summary>Delivers the intent to the receivers whose filter matches, from the main loop.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            Receivers.Send(intent);
        }

        /// <summary>Like SendBroadcast, and keeps the intent for receivers registered later (as the battery state is).</summary>
        public virtual void SendStickyBroadcast(Intent intent)
        {
            Receivers.Send(intent, true);
        }

        public virtual string[] FileList() => Directory.GetFiles(FilesDir.Path).Select(Path.GetFileName).ToArray();

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode) => File.Create(Path.Combine(FilesDir.Path, name));

        /// <summary>The app's folder on each storage volume; here there is one, the primary.</summary>
        public virtual Java.IO.File[] GetExternalFilesDirs(string type)
        {
            // The device's storage, then the removable card when one is in (the home folder's extsd).
            var card = Path.Combine(Android.OS.Environment.HomeDirectory, "extsd");
            var volumes = Directory.Exists(card) ? new[] { Android.OS.Environment.ExternalStorageDirectory.Path, card } : new[] { Android.OS.Environment.ExternalStorageDirectory.Path };
            return volumes.Select(volume =>
            {
                var path = Path.Combine(volume, "Android", "data", PackageName, "files");
                if (type != null)
                    path = Path.Combine(path, type);
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }).ToArray();
        }
    }

    /// <summary>An application component: its package and class.</summary>
    public sealed class ComponentName : Java.Lang.Object, Android.OS.IParcelable
    {
        public ComponentName(Context context, Java.Lang.Class cls)
        {
            PackageName = context.PackageName;
            ClassName = cls.Type.FullName;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        /// <summary>The context this one wraps; none for the host's own contexts.</summary>
        public Context BaseContext { get; internal set; }

        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>What to do: an action or an activity class to start, with extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action, Uri uri) : this(action)
        {
            Data = uri;
        }

        public const string CategoryHome = "android.intent.category.HOME";

        public List<string> Categories { get; } = new List<string>();

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Uri Data { get; set; }

        /// <summary>The activity class the intent names, or null.</summary>
        internal Type Component { get; }

        internal string MimeType { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";

        public Intent SetType(string type)
        {
            MimeType = type;
            return this;
        }

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Uri data, string type)
        {
            Data = data;
            MimeType = type;
            return this;
        }

        public override string ToString() =>
            "Intent { " + (Action != null ? $"act={Action} " : "") + (Data != null ? $"dat={Data} " : "")
            + (MimeType != null ? $"typ={MimeType} " : "") + (Component != null ? $"cmp={Component.FullName} " : "") + "}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        internal List<string> Actions { get; } = new List<string>();

        public void AddAction(string action) => Actions.Add(action);

        /// <summary>
        /// Only the action is compared here. Android's filters also check the intent's categories
        /// and data, so an intent with a category the filter lacks matches here but not on Android.
        /// </summary>
        internal bool Matches(Intent intent) => Actions.Contains(intent.Action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }

        public string Permission { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>An intent that another component lets the app send as its own.</summary>
    public class IntentSender : Java.Lang.Object
    {
        internal IntentSender(Intent intent)
        {
            Intent = intent;
        }

        internal Intent Intent { get; }
    }

    /// <summary>Receivers with their filters; broadcasts reach them from the main loop.</summary>
    internal sealed class ReceiverRegistry
    {
        private readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        private readonly Dictionary<string, Intent> _sticky = new Dictionary<string, Intent>();

        public Intent Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            Intent sticky;
            lock (_receivers)
            {
                sticky = filter.Actions.Select(a => _sticky.TryGetValue(a, out var i) ? i : null).LastOrDefault(i => i != null);
                if (receiver != null)
                    _receivers.Add((context, receiver, filter));
            }
            if (receiver != null && sticky != null)
                Android.OS.Looper.MainLooper.Post(() => receiver.OnReceive(context, sticky), 0);
            return sticky;
        }

        public void Unregister(BroadcastReceiver receiver)
        {
            lock (_receivers)
                _receivers.RemoveAll(r => r.Receiver == receiver);
        }

        /// <summary>True when some receiver's filter matched.</summary>
        public bool Send(Intent intent, bool sticky = false)
        {
            (Context Context, BroadcastReceiver Receiver, IntentFilter Filter)[] matched;
            lock (_receivers)
            {
                if (sticky)
                    _sticky[intent.Action] = intent;
                matched = _receivers.Where(r => r.Filter.Matches(intent)).ToArray();
            }
            foreach (var (context, receiver, _) in matched)
                Android.OS.Looper.MainLooper.Post(() => receiver.OnReceive(context, intent), 0);
            return matched.Length > 0;
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        bool Commit();
    }

    /// <summary>Preferences kept in an XML file of the app's data folder, in Android's format.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> _open = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        private SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
                foreach (var element in XDocument.Load(path).Root.Elements("string"))
                    _values[(string)element.Attribute("name")] = element.Value;
        }

        public static SharedPreferences Open(string path)
        {
            lock (_open)
            {
                if (!_open.TryGetValue(path, out var preferences))
                    _open[path] = preferences = new SharedPreferences(path);
                return preferences;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                lock (_changes)
                    _changes[key] = value;
                return this;
            }

            /// <summary>Applies the changes and writes the file; true when it was written.</summary>
            public bool Commit()
            {
                lock (_preferences._values)
                {
                    lock (_changes)
                    {
                        foreach (var change in _changes)
                            _preferences._values[change.Key] = change.Value;
                        _changes.Clear();
                    }
                    var map = new XElement("map", _preferences._values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)));
                    Directory.CreateDirectory(Path.GetDirectoryName(_preferences._path));
                    File.WriteAllText(_preferences._path, "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n" + map);
                    return true;
                }
            }
        }
    }

    public class UriPermission : Java.Lang.Object
    {
        internal UriPermission(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id) => Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }

    /// <summary>
    /// Opens content by URI: file URIs, and the documents of the external storage provider (see
    /// DocumentsContract). The folder grants the app keeps are stored in its data folder.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly object _lock = new object();

        internal ContentResolver()
        {
        }

        private static string GrantsFile => Path.Combine(Android.OS.Environment.AppDataDirectory.Path, "uri_grants.txt");

        private static List<string> Grants() => File.Exists(GrantsFile) ? File.ReadAllLines(GrantsFile).Where(l => l.Length > 0).ToList() : new List<string>();

        public IList<UriPermission> PersistedUriPermissions
        {
            get
            {
                lock (_lock)
                    return Grants().Select(g => new UriPermission(Uri.Parse(g))).ToList();
            }
        }

        /// <summary>
        /// modeFlags is ignored and any URI is stored here; Android throws SecurityException when
        /// the app holds no persistable grant for the URI.
        /// </summary>
        public void TakePersistableUriPermission(Uri uri, ActivityFlags modeFlags)
        {
            lock (_lock)
            {
                var grants = Grants();
                if (!grants.Contains(uri.ToString()))
                    File.WriteAllLines(GrantsFile, grants.Append(uri.ToString()));
            }
        }

        public void ReleasePersistableUriPermission(Uri uri, ActivityFlags modeFlags)
        {
            lock (_lock)
                File.WriteAllLines(GrantsFile, Grants().Where(g => g != uri.ToString()));
        }

        /// <summary>
        /// A missing file raises System.IO.FileNotFoundException from File.OpenRead here, unlike
        /// Android, which throws Java.IO.FileNotFoundException.
        /// </summary>
        public Stream OpenInputStream(Uri uri) => File.OpenRead(FilePath(uri));

        public Stream OpenOutputStream(Uri uri) => File.Create(FilePath(uri));

        /// <summary>
        /// Rows of the external storage provider (document_id, _display_name, mime_type, _size;
        /// other columns asked for are null), or null for an authority no provider serves here.
        /// </summary>
        public Android.Database.ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri?.Scheme != "content" || uri.Authority != DocumentsContract.ExternalStorageAuthority)
                return null;
            var id = DocumentsContract.GetDocumentId(uri);
            var path = DocumentsContract.FilePath(id);
            var columns = projection ?? new[] { "document_id", "_display_name", "mime_type", "_size" };
            var row = columns.Select(c => c switch
            {
                "document_id" => id,
                "_display_name" => Path.GetFileName(path),
                "mime_type" => AndroidX.DocumentFile.Provider.DocumentFile.MimeType(path),
                "_size" => File.Exists(path) ? new FileInfo(path).Length.ToString() : null,
                _ => null,
            }).ToArray();
            return new Android.Database.MatrixCursor(columns, File.Exists(path) || Directory.Exists(path) ? new[] { row } : new string[0][]);
        }

        private static string FilePath(Uri uri)
        {
            if (uri.Scheme == "file")
                return uri.Path;
            if (uri.Scheme == "content" && uri.Authority == DocumentsContract.ExternalStorageAuthority)
                return DocumentsContract.FilePath(DocumentsContract.GetDocumentId(uri));
            throw new Java.IO.FileNotFoundException($"No content provider: {uri}");
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo()
        {
        }

        /// <summary>The app's version.</summary>
        public string VersionName => "1.0.0";
    }

    /// <summary>
    /// GetPackageInfo ignores the package name and flags here; Android throws
    /// PackageManager.NameNotFoundException for a package that is not installed.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        /// <summary>The app is the one package installed here.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
    }
}

namespace Android
{
    /// <summary>The permission names the app asks for (the host grants them).</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    /// <summary>Clipped text.</summary>
    public class ClipData : Java.Lang.Object
    {
        private ClipData(string label, string text)
        {
            Label = label;
            Text = text;
        }

        public string Label { get; }

        public string Text { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }

    /// <summary>The device's clipboard (GetSystemService(Context.ClipboardService)): holds one clip.</summary>
    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }
}
