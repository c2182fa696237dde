/*
 * Edits one list-type line in a dialog: plus, minus and reset move the value between minValue and
 * maxValue, and the value text shows each value's message. The line's STRU_LINE arrives as JSON in
 * the intent, and currentValue is held as an offset from minValue throughout. While the dialog is
 * resumed, a repeating timer sends 0x1A for the line; OnPause sends the value with 0x18 and 0x19,
 * stops the timer and sends 0x1B. Field-value events from FwdPgmManager refresh the display, and
 * termination or timer-expiry events close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;

using PritaRen.UI.Common;
using System.Threading;
using PritaRen.UI.Activities;

namespace PritaRen.UI.FwdPgm
{
    /// <summary>
    /// This is the custom Activity that is used as the List page. It 
    /// inherits from the Activity Parent class
    /// and is used to interact with a list item.
    /// </summary>
    [ActivityAttribute(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Dialog")]
    class FwdPgmListActivity : PritaRenSimpleActivity
    {

        /// <summary>
        /// Intent extra keys: the caller passes the line's STRU_LINE as JSON under
        /// LOAD_OPTIONS_JSON and the line index as an int under LINE_INDEX.
        /// </summary>
        public static readonly String LOAD_OPTIONS_JSON = "LoadOptions";
        public static readonly string LINE_INDEX = "LineIdx";

        private FwdPgmManager _fwdPgmManager;
        protected int _numDigits;

        /// <summary>
        /// Used only when the intent carries no JSON: a two-value range of 0 to 1 with currentValue
        /// 0.
        /// </summary>
        private STRU_LINE _lineOptions = new STRU_LINE
        {
            occupied = 0,
            modeSigned = 0,
            modeScroll = 0,
            modeOnExit = 0,
            modeUnits = 4,
            promptID = 0,
            variableID = 0,
            minValue = 0,
            maxValue = 1,
            defaultValue = 0,
            currentValue = 0
        };

        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState) 
        {
            base.OnCreate(savedInstanceState);

            _fwdPgmManager = Globals.IoC.Resolve<FwdPgmManager>();
            var jsonString = Intent.GetStringExtra(LOAD_OPTIONS_JSON);
            if (!string.IsNullOrEmpty(jsonString))
            {
                _lineOptions = Newtonsoft.Json.JsonConvert.DeserializeObject<STRU_LINE>(jsonString);
            }

            // A missing index defaults to 65535, which HandleOpenEditTimerExpire treats as no
            // line, so it sends nothing.
            _line = (System.UInt16)(Intent.GetIntExtra(LINE_INDEX, 65535));

            SetupDialogWindow();

            FindControls();
            SetupControls();

            RegisterEventHandlers();
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy() 
        {
            // Detaches the handlers attached in RegisterEventHandlers so the manager no longer
            // calls into this activity; the null check covers _fwdPgmManager never having been
            // assigned.
            if (_fwdPgmManager != null)
            {
                _fwdPgmManager.FieldValueUpdated -= HandleFieldValueUpdated;
                _fwdPgmManager.ConnectionTerminated -= HandleConnectionTerminated;
                _fwdPgmManager.InTimerExpired -= HandleConnectionTerminated;
                _fwdPgmManager.OutTimerExpired -= HandleConnectionTerminated;
            }
           
            base.OnDestroy();
        }

        /// <summary>
        /// Raises the resume event.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // Starts the repeating 100 ms open-edit timer each time the dialog comes to the front;
            // OnPause stops it again.
            StartOpenEditTimer(100);
        }

        /// <summary>
        /// Raises the pause event.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            // Sends the current offset before stopping the timer and sending 0x1B. Finish leads
            // through OnPause, so OK, reset and termination all report the value here.
            NotifyUpdate();

            StopOpenEditTimer();
            _fwdPgmManager.FwdSimple(0x1B, 4, _line, 0);
            _fwdPgmManager.FwdSimple(0x1B, 4, _line, 0);
        }

        private void NotifyUpdate() 
        {
            //Notify WSP of updates
            UInt16 _value = (ushort)_lineOptions.currentValue;
            // currentValue is an offset from minValue. It is sent as an unsigned 16-bit value with
            // 0x18 for the variable, followed by 0x19 for the same variable.
            _fwdPgmManager.FwdSimple(0x18, 6, _lineOptions.variableID, _value);
            _fwdPgmManager.FwdSimple(0x19, 4, _lineOptions.variableID, 0);
        }

        /// <summary>
        /// Setups the dialog window.
        /// </summary>
        private void SetupDialogWindow()
        {
            // Remove the window title bar
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Set the layout.
            SetContentView(Resource.Layout.FwdPgmListActivity);

            // Set the dialog location and size.
            Utils.SetWindowLayout(Window, 310, 275);
            Window.Attributes.Gravity = GravityFlags.Center;
        }

        /// <summary>
        /// Finds the controls.
        /// </summary>
        private void FindControls()
        {
            _pageLabel = FindViewById<TextView>(Resource.Id.pageLabel);
            _valueText = FindViewById<TextView>(Resource.Id.valueText);
            _plusBtn = FindViewById<ImageButton>(Resource.Id.button_plus);
            _minusBtn = FindViewById<ImageButton>(Resource.Id.button_minus);
            _okButton = FindViewById<Button>(Resource.Id.okButton);
            _resetButton = FindViewById<Button>(Resource.Id.ResetButton);
        }

        /// <summary>
        /// Setups the controls.
        /// </summary>
        private void SetupControls()
        {
            UpdateValueText();

            _pageLabel.Text = FwdMsg.Message(this.Resources, _lineOptions.promptID);
        }

        /// <summary>
        /// Updates the value text.
        /// </summary>
        private void UpdateValueText()
        {
            // Shows the message for the absolute value, minValue plus the offset: min 3 with
            // offset 1 looks up message 4.
            var text = _lineOptions.minValue + _lineOptions.currentValue;
            _valueText.Text = FwdMsgPD.Message(this.Resources, text);
        }

        /// <summary>
        /// Checks the value. Makes sure the new value is within the bounds, and returns the corrected value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="offset">The user selected value.</param>
        private int CheckValue(int offset)
        {
            // offset is relative to minValue; the absolute value is clamped to the range and
            // turned back into an offset. With min 3 and max 4, offset 2 gives 5, which is clamped
            // to 4 and returns 1, while offset -1 gives 2, which is clamped to 3 and returns 0.
            var newValue = _lineOptions.minValue + offset;

            if (newValue > _lineOptions.maxValue)
            {
                newValue = _lineOptions.maxValue;
            }
            else if (newValue < _lineOptions.minValue)
            {
                newValue = _lineOptions.minValue;
            }

            return newValue - _lineOptions.minValue;
        }


        /// <summary>
        /// Registers the event handlers.
        /// </summary>
        private void RegisterEventHandlers()
        {

            _okButton.Click += (object sender, EventArgs args) =>
            {
                Finish();
            };

            _plusBtn.Click += (object sender, EventArgs args) =>
            {
                // Plus and minus step the offset by one. CheckValue stops them at the range ends,
                // and HandleValueChanged then ignores the unchanged value.
                int newValue = CheckValue(_lineOptions.currentValue + 1);
                HandleValueChanged(newValue);
            };
            _minusBtn.Click += (object sender, EventArgs args) =>
            {
                int newValue = CheckValue(_lineOptions.currentValue -1);
                HandleValueChanged(newValue);
            };

            _resetButton.Click += HandleResetButtonClicked;

            _fwdPgmManager.FieldValueUpdated += HandleFieldValueUpdated;
            _fwdPgmManager.ConnectionTerminated += HandleConnectionTerminated;
            _fwdPgmManager.InTimerExpired += HandleConnectionTerminated;
            _fwdPgmManager.OutTimerExpired += HandleConnectionTerminated;
        }

        /// <summary>
        /// Handles the reset button clicked event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleResetButtonClicked(object sender, EventArgs e)
        {
            // Converts defaultValue to an offset and clamps it, so a default outside the range
            // resets to the nearest end.
            var newValue = CheckValue(_lineOptions.defaultValue - _lineOptions.minValue);
            HandleValueChanged(newValue);
        }

        /// <summary>
        /// Handles the value changed.
        /// </summary>
        /// <param name="newValue">New value.</param>
        protected void HandleValueChanged(int newValue)
        {
            // Returning on an unchanged value keeps repeated clicks at a range end from sending
            // anything.
            if (newValue == _lineOptions.currentValue)
            {
                return;
            }

            _lineOptions.currentValue = newValue;

            // With modeOnExit 1, only the display changes, and sending is left to NotifyUpdate in
            // OnPause. With modeScroll 1, the value goes out with 0x18 at once. Otherwise, both
            // 0x18 and 0x19 are sent.
            if (_lineOptions.modeOnExit == 1)
            {
                UpdateValueText();
            }
            else if (_lineOptions.modeScroll == 1)
            {
                UInt16 _value = (ushort)_lineOptions.currentValue;
                _fwdPgmManager.FwdSimple(0x18, 6, _lineOptions.variableID, _value);
                UpdateValueText();
            }
            else
            {
                // This branch does not refresh the text itself; UpdateValueText runs again when
                // HandleFieldValueUpdated reports this variable.
                NotifyUpdate();
            }
        }

        /// <summary>
        /// Handles the connection terminated event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleConnectionTerminated(object sender, EventArgs e)
        {
            SollazaLogger.WriteLine("ListActivity: Connection Terminated");
            // Connection termination and both timer expiries close the dialog, with Finish posted
            // to the application's synchronization context rather than called on the raising
            // thread.
            Application.SynchronizationContext.Post(_ =>
            {
                SollazaLogger.WriteLine("ListActivity: Connection Terminated, Finishing");
                Finish();
            },
            null);
        }

        private void HandleFieldValueUpdated(object sender, FwdPgmReturn tlm)
        {
            var msg = (STRU_FWD_FIELDVALUE)tlm;

            // Only values for the manager's current page and this line's variable are taken.
            if (_fwdPgmManager.Page.page == msg.page)
            {
                if(_lineOptions.variableID == msg.variableID)
                {
                    var newValue = (int)(msg.currentValue);
                    // Signed lines reinterpret the value as a signed 16-bit number, so a raw 65535
                    // becomes -1.
                    if (_lineOptions.modeSigned == 1)
                    {
                        newValue = (short)msg.currentValue;
                    }

                    if (_lineOptions.currentValue != newValue)
                    {
                        _lineOptions.currentValue = newValue;
                    }
                    // The display refresh is posted to the application's synchronization context
                    // and runs even when the value is unchanged.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        UpdateValueText();
                    }, null);
                }
            }
        }

        /// <summary>
        /// Starts the Open Edit timer
        /// </summary>
        /// <param name="dueTime">Due time.</param>
        public void StartOpenEditTimer(int dueTime)
        {
            if (_openEditTimer == null)
            {
                // Created once with both times infinite, so it stays idle until Change gives it a
                // due time and period.
                this._openEditTimer = new Timer(this.HandleOpenEditTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
            }
            // Due time and period are the same, so with 100 the callback runs after 100 ms and
            // every 100 ms afterwards.
            _openEditTimer.Change(dueTime, dueTime);
        }

        /// <summary>
        /// Stops the Open Edit timer.
        /// </summary>
        public void StopOpenEditTimer()
        {
            // Infinite due time and period park the timer without disposing it, so
            // StartOpenEditTimer can restart it on the next resume.
            _openEditTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Handles the open edit timer due time.
        /// </summary>
        /// <param name="state">State.</param>
        private void HandleOpenEditTimerExpire(object state)
        {
            // Runs on a thread-pool thread; 65535 means no line index was passed, so nothing is
            // sent.
            if (_line != 65535)
            {
                _fwdPgmManager.FwdSimple(0x1A, 4, _line, 0);
            }
        }

        private System.UInt16 _line;
        private System.Threading.Timer _openEditTimer;

        private TextView _pageLabel;
        private ImageButton _plusBtn;
        private ImageButton _minusBtn;
        private TextView _valueText;
        private Button _okButton;
        private Button _resetButton;

    }
}
