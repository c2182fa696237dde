/*
 * Generic activity base that resolves its view model from the IoC container, initializes it from
 * JSON carried in the launching Intent, and starts it during creation. Each lifecycle callback
 * runs the base behavior first, tells the view model when it is showing or hiding, and reports an
 * app-state event carrying the view model through Globals.
 */
using Android.OS;
using PritaRen.Core;
using PritaRen.Core.Utils;

namespace PritaRen.UI
{
	public class PritaRenActivityParams
	{
		/// <summary>
		/// Intent extra key for the serialized view-model arguments; SplashScreenActivity uses it
		/// when it opens the setup activity.
		/// </summary>
		public static readonly string JSON_PARAMS = "JsonParams";

        public PritaRenActivityParams()
		{
		}
	}

	public abstract class PritaRenActivity<TViewModel> : PritaRenActivityBase
		where TViewModel : PritaRenViewModel
	{
		public TViewModel ViewModel { get; set; }

		protected void LoadViewModel()
		{
			ViewModel = Globals.IoC.Resolve<TViewModel>();
		}

		protected virtual void OnViewModelSet()
		{
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			LoadViewModel();

			// A missing extra becomes an empty JSON object, so InitFromBundle always gets a
			// string.
			string paramJson = Intent.GetStringExtra (PritaRenActivityParams.JSON_PARAMS) ?? "{}";
			ViewModel.InitFromBundle (paramJson);
            ViewModel.Start();
            // Runs after Start, so overrides such as the splash screen's layout setup see a
            // started view model.
            OnViewModelSet();

			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityCreated, ViewModel);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityDestroyed, ViewModel);
		}

		protected override void OnStart()
		{
			base.OnStart();

			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityStarted, ViewModel);
		}

		protected override void OnResume()
		{
			base.OnResume();

			ViewModel.OnViewShowing();
			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityResumed, ViewModel);
		}

		protected override void OnPause()
		{
			base.OnPause();

			ViewModel.OnViewHiding();
			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityPaused, ViewModel);
		}

		protected override void OnStop()
		{
			base.OnStop();

			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityStopped, ViewModel);
		}

		protected override void OnUserLeaveHint()
		{
			base.OnUserLeaveHint();

			Globals.NotifyAppStateChanged (this, AppStateEventType.ActivityUserLeave, ViewModel);
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			base.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}
	}
}
