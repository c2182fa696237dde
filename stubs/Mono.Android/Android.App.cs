// Stand-in for the Android host (Mono.Android): Android.App and Android.App.Admin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public string Theme { get; set; }

        public bool Exported { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public string Label { get; set; }

        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        /// <summary>The order receivers of the same broadcast hear it in, highest first.</summary>
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Resource { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public class Application : ContextWrapper
    {
        public Application()
        {
        }

        protected Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static Context Context { get; set; }

        /// <summary>Posts to the main loop (Looper.MainLooper).</summary>
        public static SynchronizationContext SynchronizationContext { get; } = new MainLoopSynchronizationContext();

        public virtual void OnCreate()
        {
        }

        private sealed class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Looper.MainLooper.Post(() => d(state), 0);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Looper.MainLooper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Looper.MainLooper.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : ContextWrapper
    {
        private Window _window;

        public Intent Intent { get; set; }

        public Window Window => _window ??= new Window(this);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        private sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }

        /// <summary>Grants the permissions; the answer comes from the main loop, as a user's would.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions,
                permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray()), 0);
        }

        public bool IsFinishing { get; internal set; }

        internal ActivityState State { get; private set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Called when the user leaves the app by the home key; there is none here.</summary>
        protected virtual void OnUserLeaveHint()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>The window gained focus (after each resume) or lost it.</summary>
        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        private FragmentManager _fragmentManager;

        /// <summary>The platform fragments' manager (dialogs shown from a plain activity).</summary>
        public FragmentManager FragmentManager => _fragmentManager ??= new FragmentManager(this);

        /// <summary>Called with the answer to a permission request; nothing asks one here.</summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>The back key: finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public override void StartActivity(Intent intent)
        {
            ActivityThread.StartActivity(this, intent, -1);
        }

        /// <summary>The started activity's SetResult reaches OnActivityResult when it finishes.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityThread.StartActivity(this, intent, requestCode);
        }

        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, ActivityFlags flagsMask, ActivityFlags flagsValues, int extraFlags)
        {
            StartActivityForResult(intent.Intent, requestCode);
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            ActivityThread.Finish(this);
        }

        /// <summary>Finishes this activity and every one below it in the task: the app closes.</summary>
        public void FinishAffinity()
        {
            foreach (var activity in ActivityThread.Activities.Reverse())
                activity.Finish();
        }

        /// <summary>Runs the action now on the main thread, else posts it to the main loop.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action, 0);
        }

        internal void PerformCreate()
        {
            OnCreate(null);
            MoveTo(ActivityState.Created);
        }

        internal void PerformStart()
        {
            OnStart();
            MoveTo(ActivityState.Started);
        }

        internal void PerformResume()
        {
            OnResume();
            MoveTo(ActivityState.Resumed);
            if (!Window.DecorView.IsAttached)
                Window.DecorView.DispatchAttachedToWindow();
            OnWindowFocusChanged(true);
        }

        internal void PerformPause()
        {
            OnPause();
            MoveTo(ActivityState.Paused);
        }

        internal void PerformStop()
        {
            OnStop();
            MoveTo(ActivityState.Stopped);
        }

        internal void PerformDestroy()
        {
            OnDestroy();
            MoveTo(ActivityState.Destroyed);
            if (Window.DecorView.IsAttached)
                Window.DecorView.DispatchDetachedFromWindow();
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        private void MoveTo(ActivityState state)
        {
            State = state;
            OnStateChanged(state);
        }

        /// <summary>After each lifecycle step; fragment activities move their fragments along.</summary>
        internal virtual void OnStateChanged(ActivityState state)
        {
        }
    }

    /// <summary>
    /// The app's activities, bottom to top, and its showing dialogs. Starting and finishing go
    /// through the main loop, as on Android: the activity below is paused, the new one created,
    /// started and resumed, then the one below stopped (unless the new one is a dialog-themed
    /// activity that leaves it visible), and finished when it is a NoHistory activity. Finishing
    /// runs the reverse and resumes the one below, which first gets the result it asked for.
    /// </summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> _activities = new List<Activity>();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();

        public static IReadOnlyList<Activity> Activities => _activities.ToArray();

        public static Activity CurrentActivity => _activities.LastOrDefault();

        /// <summary>The dialog showing on top, or null.</summary>
        public static Dialog CurrentDialog => _dialogs.LastOrDefault();

        /// <summary>
        /// What the system's viewers (browser, PDF reader) showed: the data URI of each
        /// ACTION_VIEW intent the app started.
        /// </summary>
        public static List<string> Viewed { get; } = new List<string>();

        internal static void StartActivity(Context from, Intent intent, int requestCode, AndroidX.Fragment.App.Fragment fragment = null)
        {
            if (intent.Component == null && (intent.Action == Intent.ActionOpenDocument || intent.Action == Intent.ActionOpenDocumentTree) && from is Activity caller)
            {
                PickDocument(caller, requestCode, fragment, intent.Action == Intent.ActionOpenDocumentTree);
                return;
            }
            if (intent.Component == null && intent.Action == Intent.ActionView && intent.Data != null)
            {
                Viewed.Add(intent.Data.ToString());
                return;
            }
            if (intent.Component == null && intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable)
            {
                // The system asks the user, who allows it.
                Android.Bluetooth.BluetoothAdapter.DefaultAdapter.MakeDiscoverable(intent.GetIntExtra(Android.Bluetooth.BluetoothAdapter.ExtraDiscoverableDuration, 120));
                return;
            }
            if (intent.Component == null && intent.Action == Android.Provider.Settings.ActionManageOverlayPermission && from is Activity asker)
            {
                // The system's settings screen: the user allows drawing over other apps and goes back.
                asker.PerformPause();
                Looper.MainLooper.Post(() =>
                {
                    Android.Provider.Settings.OverlayPermitted = true;
                    asker.PerformActivityResult(requestCode, Result.Canceled, null);
                    asker.PerformResume();
                }, 0);
                return;
            }
            if (intent.Component == null && intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
            {
                // The home screen comes to the front: the app's activity showing goes to the
                // background, stopped but not finished.
                Looper.MainLooper.Post(() =>
                {
                    var top = CurrentActivity;
                    if (top?.State == ActivityState.Resumed)
                        top.PerformPause();
                    if (top?.State == ActivityState.Paused)
                        top.PerformStop();
                }, 0);
                return;
            }
            var type = intent.Component ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            Looper.MainLooper.Post(() => Launch(type, intent, from as Activity, requestCode), 0);
        }

        /// <summary>
        /// The system's document picker (of a file, or of a folder for ACTION_OPEN_DOCUMENT_TREE):
        /// the caller pauses, and gets back the path the host named for the pick (Ok, see
        /// PickedUri) or nothing (Canceled), then resumes.
        /// </summary>
        private static void PickDocument(Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment, bool folder)
        {
            var picked = Microsoft.Maui.Storage.FilePicker.NextPick;
            Microsoft.Maui.Storage.FilePicker.NextPick = null;
            caller.PerformPause();
            Looper.MainLooper.Post(() =>
            {
                var result = picked == null ? Result.Canceled : Result.Ok;
                var data = picked == null ? null : new Intent { Data = PickedUri(picked, folder) };
                if (fragment != null)
                    fragment.OnActivityResult(requestCode, (int)result, data);
                else
                    caller.PerformActivityResult(requestCode, result, data);
                caller.PerformResume();
            }, 0);
        }

        /// <summary>
        /// What the picker gives for a path: a folder as its tree URI, a file of the external
        /// storage as its document URI (both of the external storage provider), another file as a
        /// file URI.
        /// </summary>
        private static Android.Net.Uri PickedUri(string path, bool folder)
        {
            var storage = Android.OS.Environment.ExternalStorageDirectory.Path;
            if (folder)
                return Android.Provider.DocumentsContract.BuildTreeDocumentUri(Android.Provider.DocumentsContract.DocumentId(path));
            if (System.IO.Path.GetRelativePath(storage, path).StartsWith(".."))
                return Android.Net.Uri.Parse("file://" + path);
            return Android.Provider.DocumentsContract.BuildDocumentUri(Android.Provider.DocumentsContract.DocumentId(path));
        }

        private static ActivityAttribute Attribute(Activity activity) => activity.GetType().GetCustomAttribute<ActivityAttribute>();

        private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            var below = CurrentActivity;
            if (below?.State == ActivityState.Resumed)
                below.PerformPause();
            _activities.Add(activity);
            activity.PerformCreate();
            if (activity.IsFinishing)
            {
                Destroy(activity);
                return;
            }
            activity.PerformStart();
            activity.PerformResume();
            var theme = Attribute(activity)?.Theme ?? "";
            if (below != null && !theme.Contains("Dialog") && !theme.Contains("Translucent"))
            {
                below.PerformStop();
                // An activity with no history is finished once it leaves the screen.
                if (Attribute(below)?.NoHistory == true)
                    Finish(below);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Looper.MainLooper.Post(() => Destroy(activity), 0);
        }

        private static void Destroy(Activity activity)
        {
            if (!_activities.Contains(activity))
                return;
            bool wasTop = activity == CurrentActivity;
            if (activity.State == ActivityState.Resumed)
                activity.PerformPause();
            _activities.Remove(activity);
            if (activity.RequestCode >= 0 && _activities.Contains(activity.Caller))
                activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            var next = CurrentActivity;
            if (wasTop && next != null)
            {
                if (next.State == ActivityState.Stopped)
                    next.PerformStart();
                if (next.State != ActivityState.Resumed)
                    next.PerformResume();
            }
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused)
                activity.PerformStop();
            foreach (var dialog in _dialogs.Where(d => d.Context == activity).ToArray())
                dialog.Dismiss();
            activity.PerformDestroy();
        }

        internal static void Showing(Dialog dialog, bool showing)
        {
            _dialogs.Remove(dialog);
            if (showing)
                _dialogs.Add(dialog);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public virtual void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
        }

        public void SetCancelable(bool cancelable)
        {
            Cancelable = cancelable;
        }

        internal bool Cancelable { get; private set; } = true;

        /// <summary>Called once, when the dialog is first shown.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        private bool _created;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            IsShowing = true;
            ActivityThread.Showing(this, true);
            Window.DecorView.DispatchAttachedToWindow();
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            ActivityThread.Showing(this, false);
            Window.DecorView.DispatchDetachedFromWindow();
            Dismissed?.Invoke();
        }

        public bool RequestWindowFeature(int featureId) => true;

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, Window.Content, true);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>Takes the dialog off the screen without dismissing it.</summary>
        public void Hide()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            ActivityThread.Showing(this, false);
        }

        /// <summary>The back key: cancels (dismisses) the dialog.</summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Dismiss();
        }

        /// <summary>Told when the dialog closes (its DialogFragment removes itself then).</summary>
        internal Action Dismissed { get; set; }
    }

}

namespace Android.App.Admin
{
    public class DeviceAdminReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "android.app.action.DEVICE_ADMIN_ENABLED")
                OnEnabled(context, intent);
            else if (intent.Action == "android.app.action.DEVICE_ADMIN_DISABLED")
                OnDisabled(context, intent);
        }

        public virtual void OnEnabled(Context context, Intent intent)
        {
        }

        public virtual void OnDisabled(Context context, Intent intent)
        {
        }
    }

    public class DevicePolicyManager : Java.Lang.Object
    {
        internal DevicePolicyManager()
        {
        }

        /// <summary>Locks the device: the screen goes off, which is broadcast.</summary>
        public void LockNow()
        {
            Android.OS.PowerManager.ScreenOn = false;
            Android.App.Application.Context?.SendBroadcast(new Intent(Intent.ActionScreenOff));
        }
    }
}

namespace Android.App
{
    using Android.OS;
    using Android.Views;

    /// <summary>The platform's own fragment (deprecated in favour of AndroidX's): its activity, arguments and view.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        public View View { get; internal set; }

        public FragmentManager FragmentManager => Activity?.FragmentManager;

        public virtual void OnAttach(Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>A platform fragment shown in its own dialog, made when it is shown and closed when dismissed.</summary>
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.Remove(this);
        }

        internal void Open(Activity activity)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(Arguments);
            Dialog = OnCreateDialog(null);
            View = OnCreateView(LayoutInflater.From(activity), null, null);
            if (View != null)
                Dialog.SetContentView(View);
            Dialog.Show();
        }
    }

    /// <summary>An activity's platform fragments by tag; a committed transaction runs from the main loop.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;
        private readonly System.Collections.Generic.List<Fragment> _fragments = new System.Collections.Generic.List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _fragments.FindLast(f => f.Tag == tag);

        internal void Add(Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            _fragments.Add(fragment);
            (fragment as DialogFragment)?.Open(_activity);
        }

        internal void Remove(Fragment fragment)
        {
            if (_fragments.Remove(fragment))
                fragment.OnDestroy();
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly System.Collections.Generic.List<Action> _steps = new System.Collections.Generic.List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _steps.Add(() => _manager.Add(fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _steps.Add(() => _manager.Remove(fragment));
            return this;
        }

        /// <summary>Nothing goes back here: the back key closes the dialog showing.</summary>
        public FragmentTransaction AddToBackStack(string name) => this;

        public int Commit()
        {
            var steps = _steps.ToArray();
            Looper.MainLooper.Post(() =>
            {
                foreach (var step in steps)
                    step();
            }, 0);
            return 0;
        }
    }

    /// <summary>The action bar; only its layout parameters are used, to size views.</summary>
    public class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : Android.Views.ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}
