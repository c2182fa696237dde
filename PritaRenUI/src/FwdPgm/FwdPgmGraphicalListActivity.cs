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
using PritaRen.UI.Adapters;
using PritaRen.UI.Activities;
using PritaRen.UI.Views;
using System.Threading;
using System.Text.Json;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using static Android.Provider.DocumentsContract;

namespace PritaRen.UI.FwdPgm
{
    /// <summary>
    /// This is the custom Activity that is used as the Graphical List page. It 
    /// inherits from the Activity Parent class
    /// and is used to interact with the Graphical List views.
    /// </summary>
    [ActivityAttribute(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Dialog")]
    public class FwdPgmGraphicalListActivity : PritaRenSimpleActivity
    {
        /// <summary>
        /// Intent extra key for the line settings as JSON; when the extra is absent or empty the
        /// defaults below are used unchanged.
        /// </summary>
        public static readonly System.String SPINNER_OPTIONS_JSON = "SpinOptions";
        public static readonly System.String LINE_INDEX = "LineIdx";

        private FwdPgmManager _fwdPgmManager;
        /// <summary>
        /// Absolute value of the entry to highlight, on the same scale as the item Value; -1 until
        /// OnCreate computes it.
        /// </summary>
        private int _preSelectedKey = -1;

        /// <summary>
        /// Fallback settings used when no JSON extra arrives: a text/picture list (modeUnits 12)
        /// holding only the two values 3 and 4.
        /// </summary>
        private STRU_LINE _lineOptions = new STRU_LINE
        {
            occupied = 0, 
            modeSigned = 0, 
            modeScroll = 0, 
            modeOnExit = 0, 
            modeUnits = 12,
            promptID = 0, 
            variableID = 0, 
            minValue = 3,
            maxValue = 4,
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
            String JsonSettings = Intent.GetStringExtra(SPINNER_OPTIONS_JSON);
            if (!string.IsNullOrEmpty(JsonSettings))
            {
                _lineOptions = JsonConvert.DeserializeObject<STRU_LINE>(JsonSettings);
            }

            // 65535 marks "no line index given"; the open-edit timer checks for it and sends
            // nothing then.
            _line = (System.UInt16)(Intent.GetIntExtra(LINE_INDEX, 65535));

            // currentValue is stored as an offset from minValue, so the absolute key is offset
            // plus min. For example min 203 with offset 2 gives key 205.
            _preSelectedKey = _lineOptions.currentValue + _lineOptions.minValue;
            _title = FwdMsg.Message(this.Resources, _lineOptions.promptID);

            // The window setup must come first because it calls RequestWindowFeature, which has to
            // run before SetContentView, and FindControls needs the inflated layout.
            SetupDialogWindow();

            FindControls();
            SetupControls();

            SetupGridAdapter();

            RegisterEventHandlers();
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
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

            // Sends the open-edit command to the line every 100 ms for as long as the dialog is in
            // the foreground.
            StartOpenEditTimer(100);
        }

        /// <summary>
        /// Raises the pause event.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            // The chosen value is sent on every pause, so OK, reset, a tapped item and leaving the
            // dialog all commit the value the same way.
            NotifyUpdate();

            StopOpenEditTimer();
            // The timer is stopped before the close-edit command goes out, so no timer tick
            // follows it. The command is sent twice in a row.
            _fwdPgmManager.FwdSimple(0x1B, 4, _line, 0);
            _fwdPgmManager.FwdSimple(0x1B, 4, _line, 0);
        }

        /// <summary>
        /// Registers the event handlers.
        /// </summary>
        private void RegisterEventHandlers()
        {
            _fwdPgmManager.FieldValueUpdated += HandleFieldValueUpdated;
            _fwdPgmManager.ConnectionTerminated += HandleConnectionTerminated;
            _fwdPgmManager.InTimerExpired += HandleConnectionTerminated;
            _fwdPgmManager.OutTimerExpired += HandleConnectionTerminated;

            _resetButton.Click += HandleResetButtonClicked;
        }

        /// <summary>
        /// Handles the reset button clicked event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleResetButtonClicked(object sender, EventArgs e)
        {
            // Converts the absolute default back to an offset from minValue. Finish then triggers
            // OnPause, which sends the value.
            _lineOptions.currentValue = _lineOptions.defaultValue - _lineOptions.minValue;
            Finish();
        }

        private void NotifyUpdate()
        {
            // The offset is cast to UInt16, so a negative offset wraps, for example -1 becomes
            // 65535.
            UInt16 _value = (UInt16)_lineOptions.currentValue;
            // The value write (0x18) is sent before the 0x19 command for the same variable.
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
            SetContentView(Resource.Layout.FwdPgmGraphicalListActivity);

            // Set the dialog location and size.
            Utils.SetWindowLayout(Window, 310, 500);
            Window.Attributes.Gravity = GravityFlags.Center;
        }

        /// <summary>
        /// Finds the controls.
        /// </summary>
        private void FindControls()
        {
            _titleTextView = FindViewById<TextView>(Resource.Id.SpinnerTitle);
            _resetButton = FindViewById<Button>(Resource.Id.ResetButton);
            _gridView = FindViewById<GridView>(Resource.Id.GridView);

            _gridView.NumColumns = 1;
        }

        /// <summary>
        /// Setups the controls.
        /// </summary>
        private void SetupControls()
        {
            _titleTextView.Text = _title;
            // An empty prompt hides the title row rather than leaving a blank gap.
            _titleTextView.Visibility = _title == "" ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Setups the grid adapter.
        /// </summary>
        private void SetupGridAdapter()
        {
            var items = GetOrientationItems();
            _gridView.Adapter = new MenuItemAdapter(this, items);

            _gridView.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) =>
            {
                // Get a reference to the selected menu item.
                ImageGridMenuItem item = (ImageGridMenuItem)(_gridView.Adapter as MenuItemAdapter).GetMenuItemAt(args.Position);
                // Item.Value is absolute, so minValue is subtracted to store the offset that
                // NotifyUpdate sends on pause.
                _lineOptions.currentValue = item.Value - _lineOptions.minValue;
                
                Finish();
            };
        }

        /// <summary>
        /// Handles the connection terminated event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleConnectionTerminated(object sender, EventArgs e)
        {
            SollazaLogger.WriteLine("GraphicalListActivity: Connection Terminated");
            // Timer and connection events can arrive off the UI thread, so Finish is posted to the
            // UI thread.
            Application.SynchronizationContext.Post(_ =>
            {
                SollazaLogger.WriteLine("GraphicalListActivity: Connection Terminated, Finishing");
                Finish();
            },
            null);
        }

        private void HandleFieldValueUpdated(object sender, FwdPgmReturn tlm)
        {
            var msg = (STRU_FWD_FIELDVALUE)tlm;

            // Updates that belong to another page or variable are ignored. An update that carries
            // the value already held does not close the dialog.
            if (_fwdPgmManager.Page.page == msg.page)
            {
                if ((_lineOptions.variableID == msg.variableID) && (_lineOptions.currentValue != msg.currentValue))
                {
                    // The value is stored without subtracting minValue, so it is taken to be
                    // already in offset form. It is then resent when OnPause runs.
                    _lineOptions.currentValue = msg.currentValue;
                    Application.SynchronizationContext.Post(_ =>
                    {
                        //FWD editting done without going through the normal exit edit mode process.
                        //The normal close is performed by WSP104S. Therefore, we need to close from here.
                        Finish();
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
                this._openEditTimer = new Timer(this.HandleOpenEditTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
            }
            _openEditTimer.Change(dueTime, dueTime);
        }

        /// <summary>
        /// Stops the Open Edit timer.
        /// </summary>
        public void StopOpenEditTimer()
        {
            _openEditTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Handles the open edit timer due time.
        /// </summary>
        /// <param name="state">State.</param>
        private void HandleOpenEditTimerExpire(object state)
        {
            // Without a real line index there is no line to open for edit, so the tick is skipped.
            if (_line != 65535)
            {
                _fwdPgmManager.FwdSimple(0x1A, 4, _line, 0);
            }
        }

        private System.UInt16 _line;
        private System.Threading.Timer _openEditTimer;

        public ImageGridMenuItem[] GetOrientationItems()
        {
            var itemsList = new List<ImageGridMenuItem>();
            // Builds one row per value from minValue to maxValue inclusive. If min is greater than
            // max the list is empty.
            for (int i = _lineOptions.minValue; i <= _lineOptions.maxValue; i++)
            {
                int iconRes =  FwdPgmId2ResMap.GetResource(i, _fwdPgmManager.ReceiverType);

                ImageGridMenuItem item = new ImageGridMenuItem()
                {
                    Name = FwdMsgPD.Message(this.Resources, i),
                    ImageResourceId = iconRes,
                    Value = i
                };
                itemsList.Add(item);
            }
            var items = itemsList.ToArray();

            //Set current key if selected
            try
            {
                // First throws when no item matches. The fallback then selects defaultValue, which
                // is compared directly with the absolute Value. If that value is also missing, no
                // item is selected.
                items.First(x => x.Value == _preSelectedKey).IsSelected = true;
            }
            catch (Exception)
            {
                var selectedKey = _lineOptions.defaultValue;
                var fallbackItem = items.FirstOrDefault(x => x.Value == selectedKey);
                if (fallbackItem != null)
                {
                    fallbackItem.IsSelected = true;
                }
            }

            return items;
        }

        private TextView _titleTextView;
        private Button _resetButton;
        private GridView _gridView;
        private string _title;
    }


}
