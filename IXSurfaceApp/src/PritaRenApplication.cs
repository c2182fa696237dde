/*
 * Sets up the process when the platform creates this Application subclass. The constructor
 * initializes MAUI's Platform helpers. OnCreate then works in order: it builds the data and
 * download paths, creates the data folder, and points the logger at it. Next it fills Globals with
 * the app's activity types, features, model name, initial RF and screen flags, and manual links.
 * It then registers singleton services with the IoC container and registers view models. Finally
 * it hooks the unhandled-exception handler, configures App Center crash reporting, and starts App
 * Center. Dispose removes the same exception handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Java.IO;
using Java.Lang;
using Exception = System.Exception;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using PritaRen.Core.simple_ioc;
using PritaRen.UI;
using PritaRen.UI.Common;

namespace IXSurfaceApp
{
    /// <summary>
    /// This is used to start up the app.
    /// Setup the App Center and IoC singletons.
    /// </summary>
    [Application]
    public class PritaRenApplication : Android.App.Application
    {
        /// <summary>
        /// App Center app secret, passed to AppCenter.Start as the last step of OnCreate.
        /// </summary>
        public static readonly string _AppSecret = "<APP_CENTER_SECRET>";

        /// <summary>
        /// OnCreate adds only the first entry to Globals.ModelNames.
        /// </summary>
        private static string[] _SupportedModelNames = new string[] { "IXSR" };

        /// <summary>
        /// This (IntPtr, JniHandleOwnership) constructor is the one the Android runtime uses to
        /// wrap the Java-side application object. Platform.Init must receive the application before
        /// MAUI helpers are used.
        /// </summary>
        protected PritaRenApplication(IntPtr ptr, JniHandleOwnership transfer) : base(ptr, transfer)
        {
            Platform.Init(this);
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Resolves to <external storage>/<Downloads folder>/PritaRenData. It serves as both
            // the data path and the log directory set below.
            Globals.PritaRenDataPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path,
                Android.OS.Environment.DirectoryDownloads, "PritaRenData");

            // The log directory must exist before SollazaLogger is pointed at it below.
            VerifyDirectory(Globals.PritaRenDataPath);

            // This is the parent of PritaRenData, and ManualPath reuses it further down.
            Globals.DownloadsPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path,
                Android.OS.Environment.DirectoryDownloads);

            Context context = ApplicationContext;
            // The package's versionName is handed to the logger as the version it records.
            string versionNumber =
                context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

            SollazaLogger.SetFileLogDirectory(Globals.PritaRenDataPath);
            SollazaLogger.SetVersion(versionNumber);

            // Only the activity types are stored in Globals here; no activity is created at this
            // point.
            Globals.FactoryTestActivityType = typeof(IXSRFactoryModeActivity);
            Globals.ComplianceActivityType = typeof(IXSRComplianceActivity);

            Globals.ServiceActivityType = typeof(IXSRServiceActivity);

            // With this instance, the twelve initialized features take their fixed values and the
            // other five read as false.
            Globals.Features = new IXSurfaceAppFeatures();
            
            Globals.HwModel = Build.Model;
            Globals.TxName = "iXSR";
            Globals.ModelNames.Add(_SupportedModelNames[0]);

            // These are the startup values of the RF and screen state flags: Bluetooth is ON and
            // the other RF flags are false.
            Globals.BluetoothState = HibernateRfState.ON;
            Globals.IsAutoRFOn = false;
            Globals.IsRFStateSelectionDisabled = false;
            Globals.IsRFScreenAlreadyOpened = false;
            Globals.IsScreenOn = true;

            Globals.ELabelResourceId = Resource.Layout.app_info;

            Globals.ManualPath = Globals.DownloadsPath;
            Globals.ManualEnResId = Resource.String.startup_iXSR_partM_en_url;
            // Manual links are keyed by two-letter language code (en, de, fr, it). The English
            // resource id is held separately in ManualEnResId.
            Globals.ManualUrls = new Dictionary<string, string>
            {
                {"en", "https://downloads.example/manuals/MANUAL_EN.pdf"},
                {"de", "https://downloads.example/manuals/MANUAL_DE.pdf"},
                {"fr", "https://downloads.example/manuals/MANUAL_FR.pdf"},
                {"it", "https://downloads.example/manuals/MANUAL_IT.pdf"}
            };

            // Most Service and Usage classes are the same as iX12. We deviate as needed:
            Globals.IoC.Register<IMessageService, MessageService>(new MessageService(), LifecycleScope.Singleton, true);
            // The instance overload constructs the object right away during OnCreate. Later
            // registrations pass a factory delegate instead. Every registration uses Singleton
            // scope.
            Globals.IoC.Register<IServiceFactory, Service.IXServiceFactory>(new Service.IXServiceFactory(), LifecycleScope.Singleton, true);
            Globals.IoC.Register<IFirmwareManager, Service.FirmwareManager>(
                new Service.FirmwareManager(ApplicationContext), LifecycleScope.Singleton, true);

            // IXSRRfModInfo receives the application context rather than an activity. That context
            // is what it uses to open the bundled firmware asset.
            Globals.IoC.Register<IRfUpdater, IXSRRfModInfo>(new IXSRRfModInfo(ApplicationContext),
                LifecycleScope.Singleton, true);

            Globals.IoC.Register<ILocalizedStringService, LocalizedStringService>(
                new LocalizedStringService(ApplicationContext.Resources), LifecycleScope.Singleton, true);
            Globals.IoC.Register<IWarningManager, WarningManager>(new WarningManager(ApplicationContext.Resources),
                LifecycleScope.Singleton, true);
            Globals.IoC.Register<ICPBackgroundMonitor, CPBackgroundMonitor>(() =>
            {
                return new CPBackgroundMonitor();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<ModelFeatureStringService, ModelFeatureStringService>(() =>
            {
                return new ModelFeatureStringService(ApplicationContext.Resources);
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<ILogging, ConsoleLogger>(() =>
            {
                return new ConsoleLogger();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<SystemSettings, SystemSettings>(() =>
            {
                return new SystemSettings();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<MonitorStatus, MonitorStatus>(() =>
            {
                return new MonitorStatus();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<ModelManager, ModelManager>(() =>
            {
                return new ModelManager();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<DriveModeManager, DriveModeManager>(() =>
            {
                return new DriveModeManager();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<TrimmerManager, TrimmerManager>(() =>
            {
                return new TrimmerManager();
            }, LifecycleScope.Singleton, true);

            Globals.IoC.Register<TimerService, TimerService>(() => { return new TimerService(); },
                LifecycleScope.Singleton, true);

            Globals.IoC.Register<TimerManager, TimerManager>(() => { return new TimerManager(); },
                LifecycleScope.Singleton, true);

            Globals.IoC.Register<AlertManager, AlertManager>(() => { return new AlertManager(); },
                LifecycleScope.Singleton, true);

            // This runs after every service registration above.
            Globals.RegisterViewModels();

            // Dispose removes this subscription.
            AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionHandler;

            // Returning true makes App Center hold crash reports for a user confirmation instead
            // of sending them automatically.
            Microsoft.AppCenter.Crashes.Crashes.ShouldAwaitUserConfirmation = () =>
            {
                return true;
            };

            // Set the crash callback to gather the log information to include as
            // an attachment in the crash logs that are published to App Center
            Microsoft.AppCenter.Crashes.Crashes.GetErrorAttachments = (ErrorReport report) =>
            {
                // Each crash report carries the logcat dump produced by getCrashDescription,
                // attached as Log.txt.
                return new[] { ErrorAttachmentLog.AttachmentWithText(getCrashDescription(), "Log.txt") };
            };

            // App Center starts only after both crash callbacks are assigned.
            AppCenter.Start(_AppSecret, typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        protected override void Dispose(bool disposing)
        {
            // This removes the handler added in OnCreate, so a disposed application no longer
            // receives exception callbacks.
            AndroidEnvironment.UnhandledExceptionRaiser -= UnhandledExceptionHandler;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Logs the exception, then reports it to App Center with the logcat attachment. After that
        /// it ends the process with exit code 10, trying four termination calls in turn, each of
        /// which only runs if the previous one returns.
        /// </summary>
        private void UnhandledExceptionHandler(object sender, RaiseThrowableEventArgs args)
        {
            Exception ex = args.Exception;

            // Kill the process when an uncaught exception was thrown
            SollazaLogger.WriteLine($"========= Exception caught({Android.OS.Process.MyPid()}) : {ex.Message}");

            ErrorAttachmentLog[] attaches = new[] { ErrorAttachmentLog.AttachmentWithText(getCrashDescription(), "Log.txt") };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attaches);

            System.Environment.Exit(10);
            Java.Lang.JavaSystem.Exit(10);
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Runs logcat in dump mode (-d) with timestamps, keeping mono-stdout at debug level and
        /// silencing every other tag (*:S). The lines are joined with newlines. Because log is
        /// assigned only after the loop finishes, an IOException yields "" rather than partial
        /// output. Other exception types propagate to the caller.
        /// </summary>
        protected string getCrashDescription()
        {
            string log = "";
            try
            {
                var process = Java.Lang.Runtime.GetRuntime().Exec("logcat -d -v time mono-stdout:D *:S");
                var inputStreamReader = new InputStreamReader(process.InputStream);
                var bufferedReader = new BufferedReader(inputStreamReader);
                var log1 = new Java.Lang.StringBuilder();
                var line2 = default(string);
                while ((line2 = bufferedReader.ReadLine()) != null)
                {
                    log1.Append(line2);
                    log1.Append(System.Environment.NewLine);
                }
                bufferedReader.Close();
                log = log1.ToString();
            }
            catch (Java.IO.IOException)
            {
            }

            return log;
        }

        /// <summary>
        /// Mkdirs creates any missing parent folders as well, and its result is ignored. An
        /// existing directory is left as is.
        /// </summary>
        private void VerifyDirectory(string dirPath)
        {
            var dir = new Java.IO.File(dirPath);

            if (!dir.Exists())
            {
                dir.Mkdirs();
            }
        }
    }
}
