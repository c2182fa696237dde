/*
 * Lets the user start or abort binding, shows the bound protocol and frame rate, and picks a
 * preferred frame rate from a spinner. OnCreateView loads resource strings first, because the
 * spinner items and the status texts both read them, then wires the controls and asks the view
 * model for the current status. A click either starts binding, with a thread-pool timer cycling
 * the button backgrounds, or aborts it. The view model reports the outcome through
 * HandleBindingStatus, which moves back to the UI thread to stop the animation and show the
 * result. Start, abort and teardown lock on the ViewModel, so they do not overlap.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.AudioEvents;
using System;
using System.Text;
using System.Threading;

namespace PritaRen.UI.Fragments
{
	[global::Android.Runtime.Register("pritaren.ui.fragments.SetupBindingFragment")]
	public class SetupBindingFragment : PritaRenFragmentBase<SetupBindingViewModel>
	{
		private Button _beginButton;
		private Button _bindingButton;
		private Timer _timer;
		/// <summary>
		/// Timer tick counter that picks the next background frame; reset to 0 on each start.
		/// </summary>
		private int _countRotations;
		private bool _isBinding = false;
		private string[] _protocols;
		/// <summary>
		/// Set in OnDestroyView so that late status callbacks leave the torn-down views alone.
		/// </summary>
		private bool _isDisposed;
		private Spinner _spinner;

		private string _frameRate_SLT;
		private string _frameRate_5_5ms;
		private string _frameRate_11ms;
		private string _frameRate_22ms;

		/// <summary>
		/// Positions of the spinner entries; WireUpFrameRateSpinner, GetFrameRateIndex and
		/// SetFrameRateIndex all rely on this order.
		/// </summary>
		const int FRINDEX_5_5_MS = 0;
		const int FRINDEX_11_MS = 1;
		const int FRINDEX_22_MS = 2;
		const int FRINDEX_SLT = 3;
		const int FRINDEX_COUNT = 4;

		private int[] _buttonBackgroundsList =
				new int[] { Resource.Drawable.BindingProgress1,
					Resource.Drawable.BindingProgress2,
					Resource.Drawable.BindingProgress3,
					Resource.Drawable.BindingProgress4,
					Resource.Drawable.BindingProgress5,
					Resource.Drawable.BindingProgress6,
					Resource.Drawable.BindingProgress7 };

		public SetupBindingFragment(string jsonParams)
				: base(jsonParams)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = inflater.Inflate(Resource.Layout.SetupBinding, null);

			GetResourceStrings();
			WireUpBindButton(MainView);
			WireUpFrameRateSpinner(MainView);
			// The status can arrive before the user clicks, which fills the protocol and
			// frame-rate texts from the current binding.
			ViewModel.CheckBindingStatus(HandleBindingStatus);

			return MainView;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			_isDisposed = true;
			// Takes the same lock as the click handler, so a click cannot start a new timer while
			// teardown disposes the old one.
			lock (ViewModel)
			{
				if (_timer != null)
				{
					StopBindingButton();
					_isBinding = false;
				}
			}
		}

		private int GetFrameRateIndex()
		{
			// Any value outside the four known rates falls back to the 11 ms entry.
			return ViewModel.PreferredFrameRate switch
			{
				EFrameRate.FrameRate5_5ms => FRINDEX_5_5_MS,
				EFrameRate.FrameRate11ms => FRINDEX_11_MS,
				EFrameRate.FrameRate22ms => FRINDEX_22_MS,
				EFrameRate.FrameRateSLT => FRINDEX_SLT,
				_ => FRINDEX_11_MS,
			};
		}

		/// <summary>
		/// Positions other than the four known indices leave PreferredFrameRate unchanged.
		/// </summary>
		private void SetFrameRateIndex(int value)
		{
			switch (value)
			{
				case FRINDEX_5_5_MS: ViewModel.PreferredFrameRate = EFrameRate.FrameRate5_5ms; break;
				case FRINDEX_11_MS: ViewModel.PreferredFrameRate = EFrameRate.FrameRate11ms; break;
				case FRINDEX_22_MS: ViewModel.PreferredFrameRate = EFrameRate.FrameRate22ms; break;
				case FRINDEX_SLT: ViewModel.PreferredFrameRate = EFrameRate.FrameRateSLT; break;
			}
		}

		private void WireUpBindButton(View view)
		{
			_bindingButton = view.FindViewById<Button>(Resource.Id.BindingButton);
			_bindingButton.Click += HandleBindingButtonClicked;

			_beginButton = view.FindViewById<Button>(Resource.Id.BeginButton);
			// Both buttons share one handler, so either one toggles between starting and aborting.
			_beginButton.Click += HandleBindingButtonClicked;
		}

		private void WireUpFrameRateSpinner(View view)
		{
			string[] items = new string[FRINDEX_COUNT];
			items[FRINDEX_5_5_MS] = _frameRate_5_5ms;
			items[FRINDEX_11_MS] = _frameRate_11ms;
			items[FRINDEX_22_MS] = _frameRate_22ms;
			items[FRINDEX_SLT] = _frameRate_SLT;

			_spinner = view.FindViewById<Spinner>(Resource.Id.BindingFrameRateSpinner);

			var dataAdapter = new ArrayAdapter<string>(_spinner.Context, Resource.Layout.WidgetSpinnerItem, items);
			dataAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
			_spinner.Adapter = dataAdapter;

			// Validation runs before the selection is read, so the spinner starts on the validated
			// rate.
			ViewModel.ValidateFrameRate();
			_spinner.SetSelection(GetFrameRateIndex());
			_spinner.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
			{
				// Reads the spinner's own selected position rather than the event arguments; the
				// handler is attached after SetSelection.
				SetFrameRateIndex(_spinner.SelectedItemPosition);
			};
		}

		private void GetResourceStrings()
		{
			_frameRate_5_5ms = this.GetString(Resource.String.FrameRateOptions_5_5ms);
			_frameRate_11ms = this.GetString(Resource.String.FrameRateOptions_11ms);
			_frameRate_22ms = this.GetString(Resource.String.FrameRateOptions_22ms);
			_frameRate_SLT = this.GetString(Resource.String.FrameRateOptions_SLT);

			// Indexed directly by GetProtocolTextFromBindType, so the array must have at least six
			// entries.
			_protocols = this.Resources.GetStringArray(Resource.Array.BindingProtocols);
		}

		private void HandleBindingButtonClicked(object sender, EventArgs e)
		{
			lock (ViewModel)
			{
				// A non-null timer means binding is in progress, so the same click aborts instead
				// of starting.
				if (_timer == null)
				{
					Console.WriteLine("<==> BEGINNING BIND ------------------------");

					// Runs before _isBinding is set, so SetBindingStatus sees the previous value
					// when it decides whether the failed text is shown.
					SetBindingStatus(EBindType.Detecting);

					SpinBindingButton();
					ViewModel.StartBinding(HandleBindingStatus);
					_isBinding = true;
					TelemetryWarningProcessor.ResetPowerOnCheck();
				}
				else
				{
					ViewModel.AbortBinding();
					StopBindingButton();
					_isBinding = false;
				}
			}
		}

		private void SpinBindingButton()
		{
			_countRotations = 0;
			// Fires at once and then every 166 ms; with seven frames, one full cycle takes about
			// 1.16 s.
			_timer = new Timer(RotateBindingImage, null, 0, 166);

			// Hides the begin button during binding; StopBindingButton restores it.
			_beginButton.Visibility = ViewStates.Gone;
		}

		private void StopBindingButton()
		{
			_beginButton.Visibility = ViewStates.Visible;
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

		/// <summary>
		/// Runs on a timer thread, so the background change is posted to the UI thread. It is
		/// skipped when the fragment has no Activity.
		/// </summary>
		protected void RotateBindingImage(object o)
		{
			if (_bindingButton == null)
				return;

			_countRotations++;
			// The counter is incremented before use, so the first tick shows frame 1, and frame 0
			// returns on the seventh tick (7 % 7 = 0).
			int nextImageId = _buttonBackgroundsList[_countRotations % _buttonBackgroundsList.Length];
			this.Activity?.RunOnUiThread(() => _bindingButton.SetBackgroundResource(nextImageId));
		}

		/// <summary>
		/// Callback from CheckBindingStatus and StartBinding. It runs without the ViewModel lock
		/// and ends any animation, whatever the result.
		/// </summary>
		private void HandleBindingStatus(EBindState status, EBindType type)
		{
			if (this.Activity == null)
				return;


			this.Activity.RunOnUiThread(() =>
			{
				StopBindingButton();
				SetBindingStatus(type);

				_isBinding = false;
			});
		}

		private void SetBindingStatus(EBindType type)
		{
			if (_isDisposed)
				return;

			TextView bindingFailed = View.FindViewById<TextView>(Resource.Id.BindingFailedText);
			// The failed text is visible only when the type is Detecting and a binding is marked
			// in progress; every other type hides it.
			bindingFailed.Visibility = type != EBindType.Detecting ? ViewStates.Gone
					: _isBinding ? ViewStates.Visible
					: ViewStates.Gone;

			View.FindViewById<TextView>(Resource.Id.BindingProtocolText).Text = GetProtocolTextFromBindType(type);
			View.FindViewById<TextView>(Resource.Id.BindingFrameRateText).Text = GetFrameRateTextFromBindType(type);

			//Override MonitorCount
			if (Globals.Features.DSMRPLUSSupported && type == EBindType.DSMRPlus)
			{
				// Applied only when the DSMR-plus feature flag is on and the reported type
				// matches.
				ViewModel.CurrentModel.MonitorCount = 12;
			}

			// Fixed to false, so both telemetry views are always set invisible.
			var hasTelemetry = false;
			View.FindViewById<TextView>(Resource.Id.BindingTelemetryText).Visibility = hasTelemetry ? ViewStates.Visible : ViewStates.Invisible;
			View.FindViewById<ImageView>(Resource.Id.BindingTelemetryIcon).Visibility = hasTelemetry ? ViewStates.Visible : ViewStates.Invisible;
		}

		private string GetProtocolTextFromBindType(EBindType type)
		{
			switch (type)
			{
				case EBindType.Spektrum5:
				case EBindType.Spektrum11:
				case EBindType.DSMX: return _protocols[0];
				case EBindType.Futaba: return _protocols[1];
				case EBindType.DSMRPlus: return _protocols[4];
				case EBindType.FuturusTrans: return _protocols[5];
				// Types with no case here, Futaba included in the frame-rate lookup below, show
				// "?".
				default: return "?";
			}
		}

		private string GetFrameRateTextFromBindType(EBindType type)
		{
			switch (type)
			{
				case EBindType.Spektrum5: return _frameRate_5_5ms;
				case EBindType.Spektrum11: return _frameRate_11ms;
				case EBindType.DSMX: return _frameRate_22ms;
				case EBindType.DSMRPlus: return _frameRate_11ms;
				case EBindType.FuturusTrans: return _frameRate_SLT;
				default: return "?";
			}
		}
	}
}
