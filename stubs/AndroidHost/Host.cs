// Stand-in for the Android host: starts the app the way Android does and carries out the typed
// commands that stand in for the touch screen, the transmitter's controls and the system's
// broadcasts. Tests drive the app through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core;

namespace AndroidHost
{
    /// <summary>
    /// The device: its home folder, the app's Application and activities, and the main loop. The
    /// thread that calls a method is the app's main thread for that call; posted work runs only
    /// inside a call (after each command, and for "wait MS").
    /// </summary>
    public sealed class Host : IDisposable
    {
        private const string AppAssembly = "IXSurfaceApp";

        /// <summary>The CP device stand-in, by the name CPApi imports it.</summary>
        private const string DeviceLibrary = "libsg3v2surface";

        /// <summary>The screen, in pixels (1 a dp).</summary>
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;
        private int _toastsShown;

        /// <summary>Makes the device's home folder (a fresh one under the temp folder when none is given).</summary>
        public Host(string homeDirectory = null)
        {
            HomeDirectory = homeDirectory ?? Path.Combine(Path.GetTempPath(), "pritaren-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(HomeDirectory);
            Android.OS.Environment.HomeDirectory = HomeDirectory;
            // A device starts with its screen on.
            Android.OS.PowerManager.ScreenOn = true;
            Looper.PrepareMainLooper();
            _toastsShown = ToastLog.Entries.Count;
        }

        /// <summary>Holds "storage" (external storage) and "data" (the app's private files).</summary>
        public string HomeDirectory { get; }

        /// <summary>
        /// When set, an exception that escapes the app goes to its
        /// AndroidEnvironment.UnhandledExceptionRaiser handlers, as on a device (where the app's
        /// handler ends the process); otherwise it is only reported in the command's output.
        /// </summary>
        public bool RaiseUnhandledExceptions { get; set; }

        /// <summary>The last exception that escaped the app, or null.</summary>
        public Exception LastException { get; private set; }

        public Android.App.Application Application { get; private set; }

        public Activity CurrentActivity => ActivityThread.CurrentActivity;

        /// <summary>
        /// Starts the account server stand-in (once a process), creates the app's [Application]
        /// class through its (IntPtr, JniHandleOwnership) constructor, calls OnCreate, sends the
        /// battery state, and starts the [Activity(MainLauncher = true)] activity when the build
        /// has one; or, for a device boot, sends BOOT_COMPLETED instead.
        /// </summary>
        public string Start(bool boot = false)
        {
            AccountServer.AccountServer.Start();
            return Run(() =>
            {
                var assemblies = AppAssemblies();
                var type = assemblies.SelectMany(Types).FirstOrDefault(t =>
                    typeof(Android.App.Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
                if (type == null)
                    return "The application class is not in the build yet.";
                Application = (Android.App.Application)Activator.CreateInstance(type,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                Android.App.Application.Context = Application;
                SetBattery(100, 100, 8400);
                Application.OnCreate();
                if (boot)
                {
                    SendBroadcast("BOOT_COMPLETED");
                    return "";
                }
                var launcher = assemblies.SelectMany(Types).FirstOrDefault(t =>
                    typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher == null)
                    return "The launcher activity is not in the build yet; only 'screen' has something to show.";
                Application.StartActivity(new Intent(Application, launcher) { Action = Intent.ActionMain });
                return "";
            });
        }

        /// <summary>Starts an activity as the app does (from the current activity, else the application).</summary>
        public string StartActivity(Intent intent)
        {
            return Run(() =>
            {
                ((Context)CurrentActivity ?? Application).StartActivity(intent);
                return "";
            });
        }

        /// <summary>Sends the battery state, as the system does, to receivers now and later.</summary>
        public void SetBattery(int level, int scale, int voltageMillivolts)
        {
            var intent = new Intent(Intent.ActionBatteryChanged);
            intent.PutExtra("level", level);
            intent.PutExtra("scale", scale);
            intent.PutExtra("voltage", voltageMillivolts);
            intent.PutExtra("status", 3);
            Application.SendStickyBroadcast(intent);
        }

        /// <summary>
        /// Carries out one command line: "tap ID [N]", "text ID VALUE", "back", "screen",
        /// "wait MS", "touch ID X Y", "hold ID [X Y [X2 Y2]]", "drag ID X1 Y1 X2 Y2",
        /// "pick PATH", "power [N]", "button ID POSITION", "trim ID VALUE", "drivemode N",
        /// "broadcast ACTION", "battery PERCENT MILLIVOLTS" or "wifi on|off". Returns what it prints.
        /// </summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            var numbers = parts.Length == 3 ? parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(n => float.TryParse(n, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray()
                : new float[0];
            bool points = !numbers.Any(float.IsNaN);
            switch (parts[0])
            {
                case "touch" when numbers.Length == 2 && points:
                    return Touch(parts[1], numbers[0], numbers[1]);
                case "hold" when parts.Length == 2:
                    return Hold(parts[1]);
                case "hold" when (numbers.Length == 2 || numbers.Length == 4) && points:
                    return Hold(parts[1], numbers[0], numbers[1], numbers.Length == 4 ? numbers[2] : numbers[0], numbers.Length == 4 ? numbers[3] : numbers[1]);
                case "drag" when numbers.Length == 4 && points:
                    return Drag(parts[1], numbers[0], numbers[1], numbers[2], numbers[3]);
                case "pick" when parts.Length >= 2:
                    Pick(line.Trim().Substring(4).Trim());
                    return "";
                case "tap" when parts.Length >= 2:
                    return Tap(parts[1], parts.Length == 3 && int.TryParse(parts[2], out var index) ? index : 0);
                case "text" when parts.Length >= 2:
                    return Text(parts[1], parts.Length == 3 ? parts[2] : "");
                case "back":
                    return Back();
                case "screen":
                    return Screen();
                case "wait" when parts.Length == 2 && int.TryParse(parts[1], out var ms):
                    return Wait(ms);
                case "power" when parts.Length == 1:
                    return Power();
                case "power" when parts.Length == 2 && int.TryParse(parts[1], out var clicks):
                    return Power(clicks);
                case "button" when parts.Length == 3 && byte.TryParse(parts[2], out var position):
                    return Button(parts[1], position);
                case "trim" when parts.Length == 3 && short.TryParse(parts[2], out var value):
                    return Trim(parts[1], value);
                case "switch" when parts.Length == 3 && byte.TryParse(parts[1], out var slot) && byte.TryParse(parts[2], out var switchPosition):
                    return Switch(slot, switchPosition);
                case "channel" when parts.Length == 3 && byte.TryParse(parts[1], out var channel) && ushort.TryParse(parts[2], out var output):
                    return Channel(channel, output);
                case "drivemode" when parts.Length == 2 && byte.TryParse(parts[1], out var mode):
                    return DriveMode(mode);
                case "broadcast" when parts.Length == 2:
                    return Broadcast(parts[1]);
                case "battery" when parts.Length == 3 && int.TryParse(parts[1], out var percent) && int.TryParse(parts[2], out var millivolts):
                    return Run(() => { SetBattery(percent, 100, millivolts); return ""; });
                case "wifi" when parts.Length == 2 && (parts[1] == "on" || parts[1] == "off"):
                    Android.Net.Wifi.WifiManager.Enabled = parts[1] == "on";
                    return "";
                default:
                    return $"unknown command: {line.Trim()}";
            }
        }

        /// <summary>
        /// Taps the view with that Resource.Id name (the Nth one when several share it), in the
        /// dialog showing or else the current activity. The touch goes to the view when it takes
        /// clicks, else to a child that does, else to a parent that does; in a row of a list it is
        /// an item click. Tapping a list taps its Nth row; tapping a spinner picks its Nth item.
        /// </summary>
        public string Tap(string id, int index = 0)
        {
            return WhenShown(() => TapShown(id, index));
        }

        /// <summary>
        /// As a user waits for what to touch (a screen fills its views a moment after it opens),
        /// the step is tried again for up to three seconds while its view, row, tab or item is not
        /// there yet (a view there but hidden is answered at once).
        /// </summary>
        private string WhenShown(Func<string> step)
        {
            var output = step();
            for (int waited = 0; waited < 3000 && (output.StartsWith("no view ") || Regex.IsMatch(output, " has no (row|tab|item) \\d+$")); waited += 100)
            {
                Wait(100);
                output = step();
            }
            return output;
        }

        private string TapShown(string id, int index)
        {
            return Run(() =>
            {
                var view = FindView(id, index, out var error);
                if (view == null)
                    return error;
                if (!Shown(view))
                    return $"{id} is not visible";
                if (view is AbsListView list)
                {
                    var row = list.GetChildAt(index);
                    if (row == null)
                        return $"{id} has no row {index}";
                    return ItemClick(list, row);
                }
                if (view is Google.Android.Material.Tabs.TabLayout tabs)
                {
                    if (index >= tabs.TabTitles.Count)
                        return $"{id} has no tab {index}";
                    tabs.SelectTab(index);
                    return "";
                }
                if (view is Spinner spinner)
                {
                    if (index >= (spinner.Adapter?.Count ?? 0))
                        return $"{id} has no item {index}";
                    spinner.SetSelection(index);
                    return "";
                }
                var target = TakesClicks(view) ? view : Descendants(view).FirstOrDefault(v => TakesClicks(v) && Shown(v));
                for (var v = view; target == null && v.Parent != null; v = v.Parent)
                {
                    if (v.Parent is AbsListView rows)
                        return ItemClick(rows, v);
                    if (TakesClicks(v.Parent))
                        target = v.Parent;
                }
                if (target == null)
                    return $"{id} takes no tap";
                if (!target.Enabled)
                    return $"{id} is disabled";
                target.PerformClick();
                return "";
            });
        }

        private static string ItemClick(AbsListView list, View row)
        {
            if (!list.Enabled)
                return "the list is disabled";
            int position = list.GetPositionForView(row);
            list.PerformItemClick(row, position, list.Adapter.GetItemId(position));
            return "";
        }

        /// <summary>
        /// A finger pressed and lifted at (x, y) of the view with that Resource.Id name, through
        /// the view's own touch handling; then the main loop runs until a tap is confirmed.
        /// </summary>
        public string Touch(string id, float x, float y) => Gesture(id, x, y, x, y, 0, 0, GestureDetector.DoubleTapTimeout + 50);

        /// <summary>
        /// A long press at (x, y) of the view (its centre when no point is given), held past the
        /// long-press timeout; the finger then moves to (toX, toY) when that is another point,
        /// and lifts.
        /// </summary>
        public string Hold(string id, float x = float.NaN, float y = float.NaN, float toX = float.NaN, float toY = float.NaN) =>
            Gesture(id, x, y, float.IsNaN(toX) ? x : toX, float.IsNaN(toY) ? y : toY, GestureDetector.LongPressTimeout + 50, 10, 50);

        /// <summary>A finger pressed at (x1, y1), moved to (x2, y2) in ten steps, and lifted there.</summary>
        public string Drag(string id, float x1, float y1, float x2, float y2) => Gesture(id, x1, y1, x2, y2, 0, 10, 50);

        private string Gesture(string id, float x1, float y1, float x2, float y2, int holdMillis, int moves, int settleMillis)
        {
            return WhenShown(() => Run(() =>
            {
                LayoutWindows();
                var view = FindView(id, 0, out var error);
                if (view == null)
                    return error;
                if (!Shown(view))
                    return $"{id} is not visible";
                if (float.IsNaN(x1))
                {
                    x1 = x2 = view.Width / 2f;
                    y1 = y2 = view.Height / 2f;
                }
                long downTime = System.Environment.TickCount64;
                void Send(MotionEventActions action, float x, float y)
                {
                    view.DispatchTouchEvent(MotionEvent.Obtain(downTime, System.Environment.TickCount64, action, x, y, 0));
                    Looper.MainLooper.RunPending();
                    LayoutWindows();
                }
                Send(MotionEventActions.Down, x1, y1);
                Looper.MainLooper.RunFor(holdMillis);
                for (int step = 1; step <= moves; step++)
                    Send(MotionEventActions.Move, x1 + (x2 - x1) * step / moves, y1 + (y2 - y1) * step / moves);
                Send(MotionEventActions.Up, x2, y2);
                Looper.MainLooper.RunFor(settleMillis);
                return "";
            }));
        }

        /// <summary>
        /// Measures, lays out and draws the current activity's window and the dialog's, at the
        /// screen's size, as a frame does.
        /// </summary>
        private void LayoutWindows()
        {
            foreach (var window in new[] { CurrentActivity?.Window, ActivityThread.CurrentDialog?.Window })
            {
                if (window == null)
                    continue;
                window.DecorView.Measure(MeasureSpec.MakeMeasureSpec(ScreenWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(ScreenHeight, MeasureSpecMode.Exactly));
                window.DecorView.Layout(0, 0, ScreenWidth, ScreenHeight);
                window.DecorView.Draw(new Android.Graphics.Canvas(Android.Graphics.Bitmap.CreateBitmap(ScreenWidth, ScreenHeight, Android.Graphics.Bitmap.Config.Argb8888)));
            }
        }

        /// <summary>
        /// The file that the next system file picker the app opens answers with (a picker opened
        /// with none named is cancelled).
        /// </summary>
        public void Pick(string path)
        {
            Microsoft.Maui.Storage.FilePicker.NextPick = System.IO.Path.GetFullPath(path, HomeDirectory);
        }

        /// <summary>Types a text into the EditText or TextView with that Resource.Id name.</summary>
        public string Text(string id, string value)
        {
            return WhenShown(() => Run(() =>
            {
                var view = FindView(id, 0, out var error);
                if (view == null)
                    return error;
                if (!(view is TextView textView))
                    return $"{id} is a {view.GetType().Name}, not a text view";
                textView.Text = value;
                return "";
            }));
        }

        /// <summary>The back key: OnBackPressed on the dialog showing, else on the current activity.</summary>
        public string Back()
        {
            return Run(() =>
            {
                if (ActivityThread.CurrentDialog != null)
                    ActivityThread.CurrentDialog.OnBackPressed();
                else if (CurrentActivity != null)
                    CurrentActivity.OnBackPressed();
                else
                    return "(no activity)";
                return "";
            });
        }

        /// <summary>
        /// The current activity's type and view tree, then the dialog showing: one view a line,
        /// indented, with its type, id name, text, checked state, visibility and enabled state.
        /// </summary>
        public string Screen()
        {
            return Run(() =>
            {
                var activity = CurrentActivity;
                if (activity == null)
                    return "(no activity)";
                var text = new StringBuilder($"activity {activity.GetType().FullName}");
                AppendChildren(text, activity.Window.DecorView, 1);
                var dialog = ActivityThread.CurrentDialog;
                if (dialog != null)
                {
                    text.Append($"\ndialog {dialog.GetType().FullName}");
                    AppendChildren(text, dialog.Window.DecorView, 1);
                }
                return text.ToString();
            });
        }

        /// <summary>Runs the main loop for that long.</summary>
        public string Wait(int milliseconds)
        {
            return Run(() =>
            {
                Looper.MainLooper.RunFor(milliseconds);
                return "";
            });
        }

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_clickPower(int clicks);

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_setButton(byte switchId, byte position);

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_setTrim(byte trimId, short value);

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_setDriveMode(byte driveMode);

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_setSwitch(byte slot, byte position);

        [DllImport(DeviceLibrary)]
        private static extern CPServiceError standin_setChannel(byte channel, ushort value);

        /// <summary>
        /// The power button clicked that many times, 100 ms apart (2: a double click): each click
        /// a press and a release, sent by the CP device as it sends them.
        /// </summary>
        public string Power(int clicks = 1) => Device(() => standin_clickPower(clicks));

        /// <summary>
        /// A button or switch of the transmitter moved to a position; id is an ECPSIDS value, by
        /// number or by name.
        /// </summary>
        public string Button(string id, byte position) =>
            DeviceId(id, out var switchId) ?? Device(() => standin_setButton(switchId, position));

        /// <summary>A trim (an ECPSIDS value, by number or name) moved to a value in the current drive mode.</summary>
        public string Trim(string id, short value) =>
            DeviceId(id, out var trimId) ?? Device(() => standin_setTrim(trimId, value));

        /// <summary>A switch (slot 0 to 5 of the switch data the CP reports) moved to a position.</summary>
        public string Switch(byte slot, byte position) => Device(() => standin_setSwitch(slot, position));

        /// <summary>The output the CP reports for a channel (0 to 15; 1024 is the centre).</summary>
        public string Channel(byte channel, ushort value) => Device(() => standin_setChannel(channel, value));

        /// <summary>The drive mode switch moved to that drive mode (0 to 4).</summary>
        public string DriveMode(byte mode) => Device(() => standin_setDriveMode(mode));

        /// <summary>
        /// A device id by number or by ECPSIDS name; null when it is one (the device's events
        /// carry it in a byte), else what is wrong.
        /// </summary>
        private static string DeviceId(string id, out byte value)
        {
            if (byte.TryParse(id, out value))
                return null;
            if (Enum.TryParse<ECPSIDS>(id, true, out var named) && Enum.IsDefined(named) && (ushort)named <= byte.MaxValue)
            {
                value = (byte)named;
                return null;
            }
            return $"no such control id: {id}";
        }

        /// <summary>
        /// Gives the CP device an input, whose events then reach the app from the device's own
        /// thread; prints what the device answered when it did not take it.
        /// </summary>
        private string Device(Func<CPServiceError> input) => Run(() => input() switch
        {
            CPServiceError.NO_ERROR => "",
            CPServiceError.ERR_NOT_INITIALIZED => "the CP device is not started",
            var error => $"the CP device refused it: {error}",
        });

        /// <summary>
        /// Sends a broadcast as the system does: to the receivers the app registered, then to its
        /// manifest receivers ([BroadcastReceiver] classes with an [IntentFilter] naming the
        /// action), highest priority first, each a new instance. A short name (BOOT_COMPLETED)
        /// is an android.intent.action one.
        /// </summary>
        public string Broadcast(string action)
        {
            return Run(() =>
            {
                if (Application == null)
                    return "(no application)";
                SendBroadcast(action);
                return "";
            });
        }

        private void SendBroadcast(string action)
        {
            var intent = new Intent(action.Contains('.') ? action : "android.intent.action." + action);
            Application.SendBroadcast(intent);
            var receivers = AppAssemblies().SelectMany(Types)
                .Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null)
                .Select(t => (Type: t, Filters: t.GetCustomAttributes<IntentFilterAttribute>().Where(f => f.Actions.Contains(intent.Action)).ToList()))
                .Where(r => r.Filters.Count > 0)
                .OrderByDescending(r => r.Filters.Max(f => f.Priority));
            var main = new Handler();
            foreach (var (type, _) in receivers)
                main.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type, true)).OnReceive(Application, intent));
        }

        /// <summary>Finishes the activities still open, with their lifecycle, and closes the dialogs left.</summary>
        public void Dispose()
        {
            Run(() =>
            {
                foreach (var activity in ActivityThread.Activities.Reverse())
                    activity.Finish();
                // Dialogs of other contexts go with the app too.
                for (int i = 0; i < 20 && ActivityThread.CurrentDialog != null; i++)
                    ActivityThread.CurrentDialog.Dismiss();
                return "";
            });
        }

        /// <summary>
        /// Runs a step on this thread as the main thread, then what the main loop holds that is
        /// due; the output gets the toasts shown meanwhile and any exception that escaped.
        /// </summary>
        private string Run(Func<string> step)
        {
            Looper.PrepareMainLooper();
            var output = new List<string>();
            try
            {
                output.Add(step());
                Looper.MainLooper.RunPending();
                LayoutWindows();
                Looper.MainLooper.RunPending();
            }
            catch (Exception e)
            {
                LastException = e;
                if (!(RaiseUnhandledExceptions && AndroidEnvironment.NotifyUnhandledException(e)))
                    output.Add($"exception: {e.GetType().FullName}: {e.Message}");
            }
            var toasts = ToastLog.Entries;
            output.AddRange(toasts.Skip(_toastsShown).Select(t => $"toast: {t}"));
            _toastsShown = toasts.Count;
            return string.Join("\n", output.Where(o => o.Length > 0));
        }

        private static List<Assembly> AppAssemblies()
        {
            var app = Assembly.Load(AppAssembly);
            var android = typeof(Activity).Assembly.GetName().Name;
            var assemblies = new List<Assembly> { app };
            foreach (var name in app.GetReferencedAssemblies())
            {
                var referenced = Assembly.Load(name);
                if (referenced.GetReferencedAssemblies().Any(r => r.Name == android))
                    assemblies.Add(referenced);
            }
            return assemblies;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private View FindView(string id, int index, out string error)
        {
            error = null;
            var root = ActivityThread.CurrentDialog?.Window.DecorView ?? CurrentActivity?.Window.DecorView;
            if (root == null)
            {
                error = "(no activity)";
                return null;
            }
            int resId = Android.App.Application.Context.Resources.GetIdentifier(id, "id", Android.App.Application.Context.PackageName);
            // A view whose id the app set at run time, by the number the screen shows.
            if (resId == 0 && id.StartsWith("0x"))
                int.TryParse(id.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out resId);
            if (resId == 0)
            {
                error = $"no such id: {id}";
                return null;
            }
            var views = Descendants(root).Where(v => v.Id == resId).ToList();
            if (views.FirstOrDefault() is AbsListView or Spinner or Google.Android.Material.Tabs.TabLayout)
                return views[0];
            if (index >= views.Count)
            {
                error = $"no view {id}" + (index > 0 ? $" {index}" : "") + " on the screen";
                return null;
            }
            return views[index];
        }

        private static IEnumerable<View> Descendants(View view)
        {
            if (!(view is ViewGroup group))
                yield break;
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>Buttons take clicks, as do views with a click listener or made clickable.</summary>
        private static bool TakesClicks(View view) => view is Button || view.Clickable || view.HasOnClickListeners;

        private static bool Shown(View view)
        {
            for (var v = view; v != null; v = v.Parent)
                if (v.Visibility != ViewStates.Visible)
                    return false;
            return true;
        }

        private void AppendChildren(StringBuilder text, View parent, int depth)
        {
            if (!(parent is ViewGroup group))
                return;
            for (int i = 0; i < group.ChildCount; i++)
            {
                var view = group.GetChildAt(i);
                text.Append('\n').Append(new string(' ', depth * 2)).Append(view.GetType().Name)
                    .Append(' ').Append(view.Id == -1 ? "-" : IdName(view.Id));
                if (view is TextView textView)
                    text.Append(" \"").Append(textView.Text).Append('"');
                if (view is Google.Android.Material.Tabs.TabLayout tabs)
                    text.Append(" [").Append(string.Join(" | ", tabs.TabTitles)).Append(']');
                if (view is CompoundButton button)
                    text.Append(button.Checked ? " checked" : " unchecked");
                text.Append(' ').Append(view.Visibility.ToString().ToLowerInvariant())
                    .Append(view.Enabled ? " enabled" : " disabled");
                AppendChildren(text, view, depth + 1);
            }
        }

        private static string IdName(int id)
        {
            try
            {
                return Android.App.Application.Context.Resources.GetResourceEntryName(id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return $"0x{id:x8}";
            }
        }
    }
}
