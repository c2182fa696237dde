/*
 * Edits one numeric value of a line in a dialog-styled activity, using a slider, a text entry,
 * step buttons and a reset button. The line options arrive as JSON in the intent, and the raw
 * integer currentValue is the shared state that every control and handler reads and writes. User
 * changes are sent through FwdPgmManager.FwdSimple, either at once or only on pause, depending on
 * modeOnExit and modeScroll. Field updates from the manager move the slider. Connection loss or
 * timer expiry closes the dialog. While the activity is resumed, a 100 ms timer sends FwdSimple
 * with code 26 for the line.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using static PritaRen.Core.FwdPgm.FwdPgmRx;
using PritaRen.UI.Activities;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.FwdPgm
{
    [Activity(Exported = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Dialog")]
    class FwdPgmNumericSliderActivity : PritaRenSimpleActivity
    {
        /// <summary>
        /// Intent extra keys: the JSON form of STRU_LINE, and the line index that the timer and
        /// pause messages use.
        /// </summary>
        public static readonly string 
            LOAD_OPTIONS_JSON = "LoadOptions",
            LINE_INDEX        = "LineIdx";

        /// <summary>
        /// Defaults used when the intent carries no JSON, giving a range of 0 to 1 with current
        /// value 0.
        /// </summary>
        private STRU_LINE _lineOptions = new STRU_LINE
        {
            occupied = 0,
            modeSigned = 0,
            modeScroll = 0,
            modeOnExit = 0,
            modeUnits = 0x4,
            promptID = 0,
            variableID = 0,
            minValue = 0,
            maxValue = 1,
            defaultValue = 0,
            currentValue = 0
        };

        FwdPgmManager _fwdPgmManager;
        TextView _npLabel;
        NumericalTextEntry _editText;
        TextView _minLabel, _maxLabel;
        DecimalSeekBar _slider;
        IDisposable _sliderObservable;
        Button _button_minus_001, _button_minus_01, _button_minus_1, _button_plus_1, _button_plus_01, _button_plus_001;
        Button _okButton, _resetButton;

        /// <summary>
        /// Each change handler sets this flag while it writes to the other control. If that write
        /// raises the other control's event in the same call, the event sees the flag and returns
        /// instead of writing back.
        /// </summary>
        bool _updateInProgress = false;
		/// <summary>
		/// ushort.MaxValue means no line index was supplied; the timer then sends nothing.
		/// </summary>
		ushort _line;
		protected int _numDigits;
        System.Threading.Timer _openEditTimer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _fwdPgmManager = Globals.IoC.Resolve<FwdPgmManager>();
            String lineOptionsS = Intent.GetStringExtra(LOAD_OPTIONS_JSON);
            if (!String.IsNullOrEmpty(lineOptionsS))
            {
                _lineOptions = JsonConvert.DeserializeObject<STRU_LINE>(lineOptionsS);
            }
            // The ushort.MaxValue default marks a missing extra, which is the same value _line is
            // checked against later.
            _line = (ushort)Intent.GetIntExtra(LINE_INDEX, ushort.MaxValue);

            // The order matters: the window feature must be requested before the content view is
            // set, controls must be found before they are configured, and handlers are attached
            // last so the initial values are not sent.
            SetupDialogWindow();
	        FindControls();
            SetupControls();
            RegisterEventHandlers();
        }

        protected override void OnDestroy()
        {
			// Detaches the same four handlers that RegisterEventHandlers attached, so a finished
			// dialog no longer receives manager events.
			if (_fwdPgmManager != null)
			{
                _fwdPgmManager.FieldValueUpdated -= HandleFieldValueUpdated;
				_fwdPgmManager.ConnectionTerminated -= HandleConnectionTerminated;
				_fwdPgmManager.InTimerExpired -= HandleConnectionTerminated;
				_fwdPgmManager.OutTimerExpired -= HandleConnectionTerminated;
			}
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Slider changes are observed only between OnResume and OnPause.
            if (_sliderObservable == null)
            {
                _sliderObservable = _slider.ValueObservable.Subscribe(args =>
                    HandleSeekBarProgressChanged(args));
            }
            // The first tick comes after 100 ms and then repeats every 100 ms on a thread-pool
            // thread.
            StartOpenEditTimer(100);
        }

        protected override void OnPause()
        {
            base.OnPause();

			// Sends the current value on every pause. This is the only place a value is sent when
			// modeOnExit is 1.
			NotifyUpdate();

			// The timer is stopped before the code 27 messages for the line are sent.
			StopOpenEditTimer();
            _fwdPgmManager.FwdSimple(27, 4, _line, 0);
            _fwdPgmManager.FwdSimple(27, 4, _line, 0);

			// Disposing the subscription lets OnResume subscribe again, since it only
			// does so while the field is null.
			_sliderObservable?.Dispose();
			_sliderObservable = null;
        }

        void NotifyUpdate()
        {
            // The cast wraps negative values. For example, -5 is sent as 65531, and
            // HandleFieldValueUpdated turns it back with a short cast in signed mode.
            ushort newValue = (ushort)_lineOptions.currentValue;
            _fwdPgmManager.FwdSimple(24, 6, _lineOptions.variableID, newValue);
            _fwdPgmManager.FwdSimple(25, 4, _lineOptions.variableID, 0);
        }

        void SetupDialogWindow()
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.FwdPgmNumericSliderActivity);
            Window.Attributes.Gravity = GravityFlags.Center;
        }

        void FindControls()
        {
            _npLabel = FindViewById<TextView>(Resource.Id.pageLabel);
            _editText = FindViewById<NumericalTextEntry>(Resource.Id.text_value);
            _minLabel = FindViewById<TextView>(Resource.Id.sliderValueMin);
            _maxLabel = FindViewById<TextView>(Resource.Id.sliderValueMax);
            _slider = FindViewById<DecimalSeekBar>(Resource.Id.decimalSeekbar);

            _button_minus_1 = FindViewById<Button>(Resource.Id.button_minus_1);
            _button_minus_01 = FindViewById<Button>(Resource.Id.button_minus_01);
            _button_minus_001 = FindViewById<Button>(Resource.Id.button_minus_001);
            _button_plus_1 = FindViewById<Button>(Resource.Id.button_plus_1);
            _button_plus_01 = FindViewById<Button>(Resource.Id.button_plus_01);
            _button_plus_001 = FindViewById<Button>(Resource.Id.button_plus_001);

            _okButton = FindViewById<Button>(Resource.Id.okButton);
            _resetButton = FindViewById<Button>(Resource.Id.ResetButton);
        }

        /// <summary>
        /// Mode values other than the three cases leave the buttons as the layout sets them,
        /// _numDigits at 0 and the height at 375.
        /// </summary>
        void SetupControls()
        {
            int width = 310;
            int height = 375;

            switch ((ushort)_lineOptions.modeUnits)
            {
                case (ushort)FwdPgmNumMode.PGM_NUM_INTEGER:
                    _button_minus_01.Visibility = ViewStates.Invisible;
                    _button_plus_01.Visibility = ViewStates.Invisible;
                    _button_minus_001.Visibility = ViewStates.Invisible;
                    _button_plus_001.Visibility = ViewStates.Invisible;
                    _numDigits = 0;
                    height = 290;
                    break;

                case (ushort)FwdPgmNumMode.PGM_NUM_TENTH:
                    _button_minus_01.Visibility = ViewStates.Visible;
                    _button_plus_01.Visibility = ViewStates.Visible;
                    _button_minus_001.Visibility = ViewStates.Invisible;
                    _button_plus_001.Visibility = ViewStates.Invisible;
                    _numDigits = 1;
                    height = 330;
                    break;

                case (ushort)FwdPgmNumMode.PGM_NUM_HUNDREDTH:
                    _button_minus_01.Visibility = ViewStates.Visible;
                    _button_plus_01.Visibility = ViewStates.Visible;
                    _button_minus_001.Visibility = ViewStates.Visible;
                    _button_plus_001.Visibility = ViewStates.Visible;
                    _numDigits = 2;
                    height = 370;
                    break;
            }

            Utils.SetWindowLayout(Window, width, height);

            // The raw min, max and current values are each paired with the digit count, and their
            // Decimal values feed the labels and ranges.
            FwdPgmNumSplitter minSplit = new FwdPgmNumSplitter(_lineOptions.minValue, _numDigits);
            FwdPgmNumSplitter maxSplit = new FwdPgmNumSplitter(_lineOptions.maxValue, _numDigits);
            FwdPgmNumSplitter curSplit = new FwdPgmNumSplitter(_lineOptions.currentValue, _numDigits);

            // The labels always show one decimal place, whatever _numDigits is.
            _minLabel.Text = $"{minSplit.Decimal:F1}";
            _maxLabel.Text = $"{maxSplit.Decimal:F1}";

            _slider.SetRange(minSplit.Decimal, maxSplit.Decimal, _numDigits);
            _editText.SetRange(minSplit.Decimal, maxSplit.Decimal);
            // The slider takes the raw integer and the text entry copies the slider's decimal
            // value. At this point neither the slider subscription nor TextChanged is attached, so
            // nothing is sent.
            _slider.IntValue = _lineOptions.currentValue;
            _editText.Value = (float) _slider.Value;

            _npLabel.Text = FwdMsg.Message(Resources, _lineOptions.promptID);
        }

        void RegisterEventHandlers()
        {
            _okButton.Click += (sender, args) =>
            {
                // Finishing leads to OnPause, which sends the final value.
                Finish();
            };

            _editText.TextChanged += (sender, args) =>
            {
                if (_updateInProgress)
                    return;
                // A partial entry, such as "5" on the way to "50", is not sent until it is in range.
                if (_editText.Value < _slider.MinimumValue || _editText.Value > _slider.MaximumValue)
                    return;
                // Guards the slider write so that the slider handler does not write back into the
                // text being typed.
                _updateInProgress = true;

                _slider.Value = _editText.Value;

                _updateInProgress = false;
                // Called after the flag is cleared, so this text change is still compared and
                // sent.
                HandleValueChanged();
            };

            // These events may be raised off the UI thread; each handler posts its UI work to the
            // application context.
            _fwdPgmManager.FieldValueUpdated += HandleFieldValueUpdated;
            _fwdPgmManager.ConnectionTerminated += HandleConnectionTerminated;
            _fwdPgmManager.InTimerExpired += HandleConnectionTerminated;
            _fwdPgmManager.OutTimerExpired += HandleConnectionTerminated;

            // The six step buttons add ±1, ±0.1 or ±0.01. The finer ones are hidden by
            // SetupControls in integer or tenth mode.
            _button_minus_1.Click += (sender, args) =>
            {
                HandleIncrement(-1);
            };
            _button_minus_01.Click += (sender, args) =>
            {
                HandleIncrement(-0.1);
            };
            _button_minus_001.Click += (sender, args) =>
            {
                HandleIncrement(-0.01);
            };
            _button_plus_1.Click += (sender, args) =>
            {
                HandleIncrement(1);
            };
            _button_plus_01.Click += (sender, args) =>
            {
                HandleIncrement(0.1);
            };
            _button_plus_001.Click += (sender, args) =>
            {
                HandleIncrement(0.01);
            };

            _resetButton.Click += HandleResetButtonClicked;
        }

        void HandleResetButtonClicked(object sender, EventArgs e)
        {
            // Setting the raw value goes through the slider observable, so the text and the
            // sending logic follow as for any slider change.
            _slider.IntValue = _lineOptions.defaultValue;
        }

        /// <summary>
        /// Clamps to the slider range. For example, 9.95 + 0.1 with a maximum of 10 gives 10.05,
        /// which becomes 10. If the value is already at the limit, the slider is left untouched and
        /// no change event follows.
        /// </summary>
        void HandleIncrement(double delta)
        {
            double newValue = _slider.Value + delta;
            if (newValue > _slider.MaximumValue)
                newValue = _slider.MaximumValue;
            else
            if (newValue < _slider.MinimumValue)
                newValue = _slider.MinimumValue;
            if (newValue != _slider.Value)
                _slider.Value = newValue;
        }

        void HandleSeekBarProgressChanged(DecimalSeekBar.ValueChangedEventArgs args)
        {
            // Set while TextChanged writes the slider; the text already holds the value then.
            if (_updateInProgress)
                return;
            _updateInProgress = true;

            _editText.Value = (float) _slider.Value;

            _updateInProgress = false;
            // Both the text path and the slider path end here, so the send rules live in one
            // place.
            HandleValueChanged();
        }

        protected void HandleValueChanged()
        {
            // Compares raw integers. When HandleFieldValueUpdated stores a device value before it
            // moves the slider, the resulting slider change compares equal and nothing is echoed
            // back.
            int newValue = _slider.IntValue;
            if (newValue == _lineOptions.currentValue)
                return;
            _lineOptions.currentValue = newValue;

            // With modeOnExit 1, the value is only stored here and is sent by NotifyUpdate in
            // OnPause.
            if (_lineOptions.modeOnExit != 1)
            {
                // In scroll mode only the code 24 message is sent on each change. Otherwise
                // NotifyUpdate also sends code 25.
                if (_lineOptions.modeScroll == 1)
                {
                    ushort uNewValue = (ushort)_lineOptions.currentValue;
                    _fwdPgmManager.FwdSimple(24, 6, _lineOptions.variableID, uNewValue);
                }
                else
                {
                    NotifyUpdate();
                }
            }
        }

        /// <summary>
        /// Shared by three manager events. Finish is posted to the UI thread's synchronization
        /// context because the event may arrive on another thread.
        /// </summary>
        void HandleConnectionTerminated(object sender, EventArgs e)
        {
            SollazaLogger.WriteLine("NumSliderActivity: Connection Terminated");
            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                SollazaLogger.WriteLine("NumSliderActivity: Connection Terminated, Finishing");
                Finish();
            }, null);
        }

        void HandleFieldValueUpdated(object sender, FwdPgmReturn tlm)
        {
            STRU_FWD_FIELDVALUE fieldValue = (STRU_FWD_FIELDVALUE) tlm;

            // Only an update for the page the manager currently shows and for this line's variable
            // is applied.
            if (_fwdPgmManager.Page.page == fieldValue.page &&
                _lineOptions.variableID == fieldValue.variableID)
            {
                int newValue = fieldValue.currentValue;
                // In signed mode the raw 16-bit value is read as a short. For example, 65531
                // becomes -5, matching the wrap done when values are sent.
                if (_lineOptions.modeSigned == 1)
                    newValue = (short) fieldValue.currentValue;

                if (_lineOptions.currentValue != newValue)
                {
                    // The state is updated at once, before the posted slider change, so that
                    // change reaches HandleValueChanged as equal and is not re-sent.
                    _lineOptions.currentValue = newValue;
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        _slider.IntValue = _lineOptions.currentValue;
                    }, null);
                }
            }
        }

        /// <summary>
        /// The timer is created disabled (-1 means never) and reused across resumes. Change then
        /// sets both the first delay and the repeat period to dueTime.
        /// </summary>
        public void StartOpenEditTimer(int dueTime)
        {
            if (_openEditTimer == null)
            {
                _openEditTimer = new System.Threading.Timer(HandleOpenEditTimerExpire, null, -1, -1);
            }
            _openEditTimer.Change(dueTime, dueTime);
        }

        public void StopOpenEditTimer()
        {
            // The null check covers a pause that happens before any resume has created the timer.
            _openEditTimer?.Change(-1, -1);
        }

        void HandleOpenEditTimerExpire(object state)
        {
            // Runs on a thread-pool thread and sends code 26 for the line only when a line index
            // was given.
            if (_line != ushort.MaxValue)
                _fwdPgmManager.FwdSimple(26, 4, _line, 0);
        }
    }
}
