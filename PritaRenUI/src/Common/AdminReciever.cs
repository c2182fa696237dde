/*
 * Device-admin receiver whose enable and disable callbacks announce the change inside the app as
 * local broadcasts carrying ACTION_ENABLED or ACTION_DISABLED, so listeners registered with
 * LocalBroadcastManager can react; the enable callback also locks the screen at once.
 */
using Android.App;
using Android.App.Admin;
using Android.Content;
using AndroidX.LocalBroadcastManager.Content;

namespace PritaRen.UI.Common
{
	[BroadcastReceiver(Exported = true, Permission = "android.permission.BIND_DEVICE_ADMIN")]
	[IntentFilter(new[] { "android.app.action.DEVICE_ADMIN_ENABLED", Intent.ActionMain })]
	[MetaData("android.app.device_admin", Resource = "@xml/device_admin")]
	public class AdminReciever : DeviceAdminReceiver
	{
		public static string ACTION_DISABLED = "device_admin_action_disabled";
		public static string ACTION_ENABLED = "device_admin_action_enabled";

		public override void OnReceive(Context context, Intent intent)
		{
		}

		public override void OnDisabled(Context context, Intent intent)
		{
			base.OnDisabled(context, intent);
			// Only receivers registered with LocalBroadcastManager in this process see this
			// intent.
			LocalBroadcastManager.GetInstance(context).SendBroadcast(new Intent(ACTION_DISABLED));
		}

		public override void OnEnabled(Context context, Intent intent)
		{
			base.OnEnabled(context, intent);
			LocalBroadcastManager.GetInstance(context).SendBroadcast(new Intent(ACTION_ENABLED));
			var devPolicyManager = (DevicePolicyManager)context.GetSystemService(Context.DevicePolicyService);
			// Runs after the enabled broadcast has been sent.
			devPolicyManager.LockNow();
		}
	}
}
