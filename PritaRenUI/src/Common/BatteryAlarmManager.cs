/*
 * Polls the battery on a one-shot timer that keeps re-arming itself, and raises an audio alert
 * while the voltage is low. Each tick compares BatteryService.CurrentVoltage with
 * SystemSettings.TxBattAlarmInfo.Threshold. At or below the threshold, with the alarm enabled, it
 * queues the configured alert and re-arms for 5 seconds; otherwise it re-arms for 60. SetAlarm
 * starts polling and CancelAlarm stops it.
 */
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;
using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
	public class BatteryAlarmManager : IBatteryAlarmManager
    {
		System.Timers.Timer _timer;

		public BatteryAlarmManager()
		{
		}

		private void HandleTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				BatteryService batteryService = IoC.Resolve<BatteryService>();
				SystemSettings settings = IoC.Resolve<SystemSettings>();
				// If either service is missing, or an exception is caught, no timer is re-armed
				// and polling stops until SetAlarm is called again.
				if ((batteryService != null) && (settings != null))
				{
					var ifilter = new IntentFilter(Intent.ActionBatteryChanged);
					// A null receiver returns the sticky battery-changed intent without
					// registering anything.
					long status = Android.App.Application.Context.RegisterReceiver(null, ifilter).GetIntExtra("status", -1);
					bool isCharging = false;

					var currentVoltage = batteryService.CurrentVoltage;
					var threshold = settings.TxBattAlarmInfo.Threshold;

					if ((currentVoltage <= threshold) && !isCharging && settings.TxBattAlarmInfo.Enabled)
					{
						try
						{
							AudioEventProcessor.QueueInAudioEvent(new IContent { type = settings.TxBattAlarmInfo.AlertType, data = settings.TxBattAlarmInfo.AlertText });
							SetAlarm(5);
						}
						catch (Exception exc)
						{
							exc.ToString();
						}
					}
					else
					{
						SetAlarm(60);
					}
				}
            }
			catch (Exception ex)
			{
				SollazaLogger.WriteLine(ex.Message);
			}
		}

		public void SetAlarm(long seconds)
		{
			CancelAlarm();

			// The interval is in milliseconds, so SetAlarm(5) gives 5000 ms. With AutoReset off
			// the timer fires once, and the handler schedules the next tick.
			_timer = new System.Timers.Timer(seconds * 1000);
			_timer.AutoReset = false;
			_timer.Elapsed += HandleTimerElapsed;
			_timer.Start();
		}

		public void CancelAlarm()
		{
			_timer?.Stop();
			_timer = null;
		}
	}
}
