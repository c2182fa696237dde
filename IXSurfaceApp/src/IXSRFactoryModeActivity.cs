using System;
using System.Linq;
using System.Threading;
using System.Timers;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Views;
using PritaRen.UI.Common;
using Java.Lang;

namespace IXSurfaceApp
{
	// NOTE: This activity is only for the Factory Test (DFT) process.

    [Activity(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
	public class IXSRFactoryModeActivity : PritaRenActivity<GenericViewModel>
	{
		private static object syncLock = new object();

		private LinearLayout _inputsLayout;
		private Button _continueBtn;
		private LinearLayout _calibrationLayout;
		private Button _saveCalibBtn;
		private Button _resetCalibBtn;
		/// <summary>
		/// When true, saving needs calibration slots 0 and 1 both reported as OK; when false,
		/// IsComplete is always true.
		/// </summary>
		private bool STRICT_CALIB_COMPLETENESS = true;
		/// <summary>
		/// When true, Continue starts hidden and appears only once every switch and trim control
		/// reports complete.
		/// </summary>
		private bool STRICT_INPUT_COMPLETENESS = false;
		private NewCalibrationView _calibView;
		private SwitchTestControl[] _switchControls = new SwitchTestControl[NUM_SWITCHES];
		private TrimTestControl[] _trimControls = new TrimTestControl[NUM_TRIMMERS];
        private Switch _flashlightSwitch;
        private LightingManager _lightManager;

		private const int NUM_SWITCHES = 5;
		private const int NUM_TRIMMERS = 6;

        private Drawable _greyBtnBackground;
        private Drawable _greenBtnBackground;

		/// <summary>
		/// A start of -1 makes the first capture count every position as changed.
		/// </summary>
		private int[] _curSwitchPos = new int[] { -1, -1, -1, -1, -1 };
		private int[] _curTrimPos = new int[] { -1, -1, -1, -1, -1, -1 };

		private IFieldData _calibFieldData = new FieldDataX
		{
			GroupId = ConfigGroups.Calibration,
			GroupIndex = 0,
			SubGroupId = CalibrationGroups.Data,
			SubGroupIndex = 0
		};
		protected static IFieldData _isEnabledFieldData = new FieldDataX() { GroupId = ConfigGroups.Startup, SubGroupId = StartupGroups.IsEnabled };

        private bool[] _okToSave;
		private MonitorStatus _monitor;
		private ICPService _cp;

		private System.Timers.Timer _posCheckTimer;

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
            LoadAndSetTheme();
			SetContentView(Resource.Layout.activity_ix_sr_factorymode);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

			_monitor = Globals.IoC.Resolve<MonitorStatus>();
			_cp = Globals.IoC.Resolve<ICPService>();

			FindViews();
			WireEvents();
			SetupButtons();
			CaptureSwitchPositions();
			ApplySwitchPositions();
			SetupFlashlight();

			StartPositionCheckTimer();
		}

		/// <summary>
		/// The flashlight is turned off and the timer stopped before the base teardown; the
		/// calibration is stopped without saving.
		/// </summary>
		protected override void OnDestroy()
		{
			if (_lightManager != null)
			    _lightManager.SetFlashlightState(false);

			_calibView.OnOkToSave -= HandleOnOkToSave;

			// A tick already running can still post one UI update after the timer stops.
			_posCheckTimer?.Stop();

			base.OnDestroy();

			_calibView.StopCalibration(false);
		}

		private void FindViews()
		{
			_inputsLayout = FindViewById<LinearLayout>(Resource.Id.linear_inputs_test);
			_continueBtn = FindViewById<Button>(Resource.Id.btn_continue);
			_calibrationLayout = FindViewById<LinearLayout>(Resource.Id.linear_calibration);
			_calibView = FindViewById<NewCalibrationView>(Resource.Id.calibration_view);
			_saveCalibBtn = FindViewById<Button>(Resource.Id.btn_save);
			_resetCalibBtn = FindViewById<Button>(Resource.Id.btn_reset);

			_switchControls = GetSwitchControls();
			_trimControls = GetTrimControls();

            _flashlightSwitch = FindViewById<Switch>(Resource.Id.switch_flashlight);
        }

        private void SetupFlashlight()
        {
            _lightManager = Globals.IoC.Resolve<LightingManager>();

			bool isEnabled = _lightManager.GetFlashlightState();
            _flashlightSwitch.Checked = isEnabled;


            _flashlightSwitch.CheckedChange += (s, e) =>
            {
                bool isChecked = _flashlightSwitch.Checked;
                _lightManager.SetFlashlightState(isChecked);
            };
        }

		private SwitchTestControl[] GetSwitchControls()
		{

			// Order must match the index the monitor uses in SwitchPos and TrimPos;
			// ApplySwitchPositions pairs them by index.
			int[] ids = { Resource.Id.IXSwitch_AIL,
						  Resource.Id.IXSwitch_ELE,
						  Resource.Id.IXSwitch_A,
						  Resource.Id.IXSwitch_B,
						  Resource.Id.IXSwitch_C };

			return ids.Select(id => FindViewById<SwitchTestControl>(id)).ToArray();
		}

		private TrimTestControl[] GetTrimControls()
		{
			int[] ids = { Resource.Id.trim_inputs_IXTrimAil,
                          Resource.Id.trim_inputs_IXTrimEle,
						  Resource.Id.trim_inputs_IXtrimA,
						  Resource.Id.trim_inputs_IXtrimB,
						  Resource.Id.trim_inputs_IXtrimC,
						  Resource.Id.trim_inputs_IXTrimD };

			return ids.Select(id => FindViewById<TrimTestControl>(id)).ToArray();
		}

		private void WireEvents()
		{
			_saveCalibBtn.Click += (s, e) => HandleClose();
			_resetCalibBtn.Click += (s, e) =>
			{
				_calibView.ClearCalibration();
			};
			_calibView.OnOkToSave += HandleOnOkToSave;
			_continueBtn.Click += (s, e) =>
			{
                // Writes 1 to the startup IsEnabled field before moving on from the input test to
                // calibration.
                if (_cp != null)
					_cp.SetField<uint>(_isEnabledFieldData, 1, 0);  // IsEnabled (ON)

                // Disable the flashlight...
                if (_lightManager != null)
                    _lightManager.SetFlashlightState(false);

                _inputsLayout.Visibility = Android.Views.ViewStates.Gone;
				_calibrationLayout.Visibility = Android.Views.ViewStates.Visible;
            };
		}

        private void SetupButtons()
        {
            _greenBtnBackground = _saveCalibBtn.Background;

            _greyBtnBackground = Resources.GetDrawable(Resource.Drawable.btn_continue, null);
			_saveCalibBtn.Background = _greyBtnBackground;
			if (STRICT_INPUT_COMPLETENESS)
				_continueBtn.Visibility = Android.Views.ViewStates.Invisible;
        }

        private void HandleOnOkToSave(object sender, NewCalibrationView.ExSaveArgs args)
        {
            // The array is cloned so later changes the view makes to its own array do not change
            // the stored state.
            _okToSave = (bool[])args.OkToSave.Clone();
            if (IsComplete())
                _saveCalibBtn.Background = _greenBtnBackground;
            else
                _saveCalibBtn.Background = _greyBtnBackground;

        }

		private void CheckForCompleteness()
		{
			bool isComplete = true;

			foreach (var switchControl in _switchControls)
				if (switchControl != null) 
					if (!switchControl.IsComplete()) isComplete = false;

			foreach (var trimControl in _trimControls)
				if (trimControl != null)
					if (!trimControl.IsComplete()) isComplete = false;

            // Continue is only ever shown, never hidden again, once every control has been
            // complete.
            if (isComplete)
			    _continueBtn.Visibility = (isComplete) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
		}

		private bool IsComplete()
		{
			bool result = false;
            try
            {
                if (!STRICT_CALIB_COMPLETENESS)
                    result = true;
                // When _okToSave is shorter than 2, the index exception is caught and the result
                // is false.
                if (_okToSave != null && result == false)
                {
                    if (_okToSave[0] && _okToSave[1])
                        result = true;
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
			return result;
		}

		private void HandleClose()
		{
			// Calibration is stopped on every press, but the data is kept and the activity closes
			// only when IsComplete is true.
			_calibView.StopCalibration(IsComplete());
			if (IsComplete())
			{
				if (_cp != null)
					_cp.SetField<byte>(_calibFieldData, (byte)CalibrationGroup.Has);
				Finish();
			}
		}

		private bool CaptureSwitchPositions()
		{
			bool posChanged = false;
			// Holds the same lock as ApplySwitchPositions, because the timer thread writes these
			// arrays while the UI thread reads them.
			lock (syncLock)
			{
				for (int i = 0; i < NUM_SWITCHES; i++)
				{
					var newValue = _monitor.SwitchPos(i);
					if (newValue != _curSwitchPos[i])
					{
						_curSwitchPos[i] = newValue;
						posChanged = true;
					}
				}
				for (int i = 0; i < NUM_TRIMMERS; i++)
				{
					var newValue = _monitor.TrimPos(i);
					if (newValue != _curTrimPos[i])
					{
						_curTrimPos[i] = newValue;
						posChanged = true;
					}
				}
			}
			return posChanged;
		}

		private void ApplySwitchPositions()
		{
			lock (syncLock)
			{
				for (int i = 0; i < NUM_SWITCHES; i++)
				{
					_switchControls[i].SetActiveButton(_curSwitchPos[i]);
				}
				for (int i = 0; i < NUM_TRIMMERS; i++)
				{
					_trimControls[i].SetActiveButton(_curTrimPos[i]);
				}
			}
		}

		public void StartPositionCheckTimer()
		{
			// Polls every 200 ms on a thread-pool thread; the controls are updated on the UI
			// thread, and only when a position has changed.
			_posCheckTimer = new System.Timers.Timer(200);
			_posCheckTimer.Elapsed += HandleTimerElapsed;
			_posCheckTimer.Start();
		}

		private void HandleTimerElapsed(object sender, EventArgs args)
		{
			try
			{
				if (CaptureSwitchPositions())
				{
					// The post is needed because views may only be touched on the UI thread.
					Application.SynchronizationContext.Post(_ =>
					{
						ApplySwitchPositions();
						CheckForCompleteness();
					}, null);
				}
			}
			catch (System.Exception e)
			{
				// Exceptions are logged so a failed poll does not stop later ticks.
				System.Console.WriteLine($"HandleTimerElapsed: Exception: {e}");
			}
		}
	}
}
