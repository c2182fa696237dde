/*
 * Asks Android's companion device manager to find Bluetooth devices whose name matches the
 * PritaRen pattern and, once candidates are found, shows the system chooser from the owning
 * activity. The chooser is started with SELECT_DEVICE_REQUEST_CODE, so the user's pick comes back
 * through that activity's activity-result handling. MakeRequest starts the flow and OnDeviceFound
 * is the framework callback that continues it. Exceptions at each step are logged rather than
 * thrown.
 */
using Android.App;
using Android.Bluetooth;
using Android.Companion;
using Android.Content;
using Android.OS;
using Java.Lang;
using _Microsoft.Android.Resource.Designer;
using Java.Util.Regex;

using System;

namespace PritaRen.UI.Common
{
	// https://stackoverflow.com/questions/39271739/devicepicker-filter-on-device-name-in-android-studio/
    // https://developer.android.com/about/versions/13/background-work?lang=en#associate-chosen-cdm
    public class BluetoothAssociationRequest : CompanionDeviceManager.Callback
	{
		/// <summary>
		/// Request code the owning activity has to match to recognise the chooser's result.
		/// </summary>
		public static int SELECT_DEVICE_REQUEST_CODE = 12321;
		private Activity _activity;
		public BluetoothAssociationRequest(Activity act)
		{
			_activity = act;
		}

		public void MakeRequest()
        {
			try
			{
				var manager = (CompanionDeviceManager)_activity.GetSystemService(Context.CompanionDeviceService);

				// match by name
				var deviceFilter = new BluetoothDeviceFilter.Builder()
				    .SetNamePattern(Pattern.Compile("PritaRen"))
				    .Build();

				var request = new AssociationRequest.Builder()
					.AddDeviceFilter(deviceFilter)
					.SetSingleDevice(false)
					.Build();

				// This object is the callback, so the system's answer arrives in OnDeviceFound or
				// OnFailure.
				manager.Associate(request, this, null);
			}
			catch (System.Exception e)
			{
				SollazaLogger.WriteLine($"EXCEPTION: {e.Message}");
				SollazaLogger.WriteLine(e.StackTrace);
			}
		}

        public override void OnDeviceFound(IntentSender chooserLauncher)
        {
			try
			{
				DeviceSelectionRequest(chooserLauncher);
			}
			catch (System.Exception e)
			{
				SollazaLogger.WriteLine($"EXCEPTION: {e.Message}");
				SollazaLogger.WriteLine(e.StackTrace);
			}
		}

        public override void OnFailure(ICharSequence error)
        {
        }

		private void DeviceSelectionRequest(IntentSender chooserLauncher)
        {
			try
			{
				var flagsMask = ActivityFlags.BroughtToFront;
				var flagsValues = ActivityFlags.NewTask;
				_activity.StartIntentSenderForResult(chooserLauncher, SELECT_DEVICE_REQUEST_CODE,
					null, flagsMask, flagsValues, 0);
			}
			catch (System.Exception e)
			{
				SollazaLogger.WriteLine($"EXCEPTION: {e.Message}");
				SollazaLogger.WriteLine(e.StackTrace);
			}
		}
	}
}
