/*
 * Broadcast receiver that turns battery-changed intents into a cached percentage and voltage,
 * copies the voltage into MonitorStatus.TxVoltage and raises BatteryLevelChanged with both values.
 */
using System;

using Android.Content;
using Android.OS;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
	public class BatteryService : BroadcastReceiver
	{
		public event Action<int, double> BatteryLevelChanged;

		public int CurrentPercent { get; private set; }

		public double CurrentVoltage { get; private set; }

		private MonitorStatus _monitor;

		public BatteryService()
		{
			_monitor = IoC.Resolve<MonitorStatus>();
		}

		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == Intent.ActionBatteryChanged)
			{
				int percentage = intent.GetIntExtra("level", 0);
				int totalLevel = intent.GetIntExtra("scale", 1);

				// The voltage extra is in millivolts and is rounded to one decimal volt: 3847
				// becomes 3.8.
				CurrentVoltage = Math.Round(((double)intent.GetIntExtra("voltage", 0)) / 1000.0, 1);
				// Level over scale as a percent, clamped to 0–100: a level of 45 on a scale of 50
				// gives 90.
				CurrentPercent = Math.Min(Math.Max((int)(percentage / (float)totalLevel * 100f), 0), 100);

				_monitor.TxVoltage = Convert.ToSingle(CurrentVoltage);

				BatteryLevelChanged?.Invoke(CurrentPercent, CurrentVoltage);
			}
		}
	}
}
