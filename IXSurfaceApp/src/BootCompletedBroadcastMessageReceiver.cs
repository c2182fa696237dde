using System;
using Android.App;
using Android.Content;
using PritaRen;
using PritaRen.Core;
using PritaRen.UI;

namespace IXSurfaceApp
{
    /// <summary>
    /// Exported so the system can deliver the boot broadcast to this receiver from outside the app.
    /// </summary>
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = 1000)]
    internal class BootCompletedBroadcastMessageReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
		{
			// Re-checks the action because an exported receiver can be handed any intent, not only
			// the filtered one.
			if (intent.Action == "android.intent.action.BOOT_COMPLETED")
			{
				SollazaLogger.WriteLine($"Syvania PritaRen - Boot Completed");
				if (System.IO.File.Exists("/sdcard/spmcommand/compliance0.cmd"))
				{
					// Don't start anything because the compliance test app should be running
					return;
				}
				else if (!Globals.IsSplashStarted)
				{
					// Any failure to launch is logged and swallowed so the receiver never crashes
					// during boot.
					try
					{
						SollazaLogger.WriteLine($"Starting Syvania PritaRen");
						Intent mainIntent = new Intent(context, typeof(SplashScreenActivity));
						// NewTask is required when starting an activity from a receiver context,
						// which has no task of its own.
						mainIntent.AddFlags(ActivityFlags.NewTask);
						context.StartActivity(mainIntent);
					}
					catch (Exception e)
					{
						SollazaLogger.WriteLine("ERROR: " + e.Message);
					}
				}
				else
				{
					SollazaLogger.WriteLine($"Syvania PritaRen - Already Started");
				}
			}
		}
    }
}
