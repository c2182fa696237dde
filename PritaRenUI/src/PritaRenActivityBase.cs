/*
 * Common base for the app's activities: it keeps the screen on, logs each lifecycle callback, and
 * uses static flags shared by all activities to track whether the app is in the foreground. A
 * resume in one activity and a stop in another together decide whether that stop means the app
 * went to the background. Each stop also briefly holds a partial wake lock and publishes a
 * SettingsPersistedMessage.
 */
using System;
using Android.OS;
using PritaRen.UI.Activities;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using PritaRen.Core.Utils;

namespace PritaRen.UI
{
   	public abstract class PritaRenActivityBase : AndroidX.Fragment.App.FragmentActivity
	{
		private PowerManager.WakeLock _wakeLock;
        IMessageService _messageSvc;
        /// <summary>
        /// Static, so every activity instance reads and writes the same values.
        /// </summary>
        public static Boolean isAppInForeGround;
        private static Boolean isCurrentActivityInForeGround;
        private static Boolean isChangeInActivityForeGround;

        /// <summary>
        /// Always true, so every callback below logs.
        /// </summary>
        bool logActivityCycle { get { return true; } }
        
        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
            _messageSvc = Globals.IoC.Resolve<IMessageService>();
			this.Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
			PowerManager pm = (PowerManager)this.GetSystemService(Android.Content.Context.PowerService);
            this._wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "PritaRen");

            if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnCreate");
			}
		}

		protected void LoadAndSetTheme()
		{
			if (Globals.IoC.IsRegistered (typeof(SystemSettings))) {
				SystemSettings _settings = Globals.IoC.Resolve<SystemSettings> ();
				if (_settings != null && _settings.CurrentModel != null) {
					string modelColor = _settings.CurrentModel.ModelColorHex;
					// The current model's color hex string selects the theme; nothing changes when
					// SystemSettings is unregistered or has no current model.
					int themeRes = Resource.Style.PritaRen_Theme.GetResourceId (modelColor);
					this.SetTheme (themeRes);
				}
			}
		} 

		protected override void OnDestroy()
		{
			if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnDestroy");
			}
			base.OnDestroy();
		}

		protected override void OnStart()
		{
			if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnStart");
			}
			base.OnStart();
		}

		protected override void OnResume()
		{
			if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnResume");
			}

			base.OnResume();

            PritaRenActivityManager.CurrentActivity = this;
            if(!isAppInForeGround)
            {
                isAppInForeGround = true;
                isChangeInActivityForeGround = false;
                OnEnterForeGround();
            } else
            {
                isChangeInActivityForeGround = true;
            }
            isCurrentActivityInForeGround = true;
        }

		protected override void OnPause()
		{
			if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnPause");
			}
			base.OnPause();
		}

		protected override void OnStop()
		{
			if (logActivityCycle)
			{
				SollazaLogger.WriteLine("ACTIVITY: "+Class.SimpleName+".OnStop");
			}
            base.OnStop();
            
			// The 1000 ms timeout releases the wake lock by itself, so no Release call is needed.
			_wakeLock.Acquire(1000);
            _messageSvc.Publish(new SettingsPersistedMessage()); 
            // Example: A resumes first with the app flag false, so it is set. Starting B, B
            // resumes with the app flag true, which sets the switch flag; A then stops with both
            // flags true, and the app stays in the foreground. When B later stops, the current
            // flag is false, so the app enters the background.
            if (!isCurrentActivityInForeGround || !isChangeInActivityForeGround)
            {
                OnEnterBackGround();
            }
            isCurrentActivityInForeGround = false;
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			base.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}

        private void OnEnterBackGround() {
            isAppInForeGround = false;
        }

        private void OnEnterForeGround() {
        }
    }
}
