/*
 * A custom view that shows the key of the selected entry from a string-to-int option map and opens
 * SpinnerActivity when tapped so the user can pick another entry. The options are sent to the
 * activity as JSON, together with two broadcast ids made for this instance. Local broadcasts on
 * those ids reach the nested receivers, which call SetSelectedItemAndClose or CloseDialog. The
 * receivers are registered in OnFinishInflate, removed by FreeResources when the view is detached,
 * and registered again on attach if they were removed. SetOptions must be called before the first
 * tap, and it also selects the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Widget;
using Android.Util;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using PritaRen.UI.Activities;
using Newtonsoft.Json;
using AndroidX.LocalBroadcastManager.Content;
using AndroidX.Activity;

namespace PritaRen.UI.Views
{
    public class DropDown : LinearLayout
    {
        #region Internal Properties
        private LinearLayout _layout;
        private TextView _airwareSpinnerText;
        private string _optionsJson;
        private Dictionary<string, int> _options;
        private readonly string _defaultSpinnerText;
        /// <summary>
        /// Action strings for the two IntentFilters, built from a new GUID per instance, so each
        /// dropdown only hears broadcasts meant for its own picker even when several dropdowns
        /// share a screen.
        /// </summary>
        private readonly string _itemChangedBroadcastId;
        private readonly string _cancelBroadcastId;
        private readonly Context _context;
        private DropDownItemChangedReceiver _itemChangedReceiver;
        private DropDownCancelReceiver _cancelReceiver;
        #endregion
        /// <summary>
        /// Until SetOptions or SetSelectedItem runs, this is the default pair, with a null key and
        /// a value of 0.
        /// </summary>
        public KeyValuePair<string, int> SelectedItem { get; private set; }
        public bool IsOpen { get; private set; }
        public string Title { get; set; }
        public string HelperText { get; set; }

        public event EventHandler<KeyValuePair<string, int>> ItemSelected;
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // A disabled dropdown shows the "---" placeholder instead of the selected key, and
                // enabling it again restores SelectedItem.Key.
                _airwareSpinnerText.Text = value ? SelectedItem.Key : _defaultSpinnerText;
            }
        }

        public DropDown(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
            _cancelBroadcastId = Guid.NewGuid().ToString();
            _defaultSpinnerText = "---";
            Android.Content.Res.TypedArray attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.DropDown);
            Title = attributes.GetString(Resource.Styleable.DropDown_title);
            HelperText = attributes.GetString(Resource.Styleable.DropDown_helperText);
            // The TypedArray is recycled as soon as both strings are read, so it is not used after
            // this.
            attributes.Recycle();
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.DropDown, this);
        }

        /// <summary>
        /// Sets the Width for this item. This can only happen in code behind, so something had to be done here
        /// </summary>
        /// <param name="newWidth"></param>
        public void SetWidth(float newWidth)
        {
            _airwareSpinnerText.SetWidth((int)newWidth);
        }

        protected override void OnFinishInflate()
        {
            _airwareSpinnerText = FindViewById<TextView>(Resource.Id.AirWareSpinnerText);
            _layout = FindViewById<LinearLayout>(Resource.Id.spinnerLayout);
            _layout.Click += OnAirWareSpinnerTextOnClick;
            _layout.SetBackgroundResource(Resource.Drawable.WidgetSpinner);
            var broadcastManager = LocalBroadcastManager.GetInstance(_context);
            _itemChangedReceiver = new DropDownItemChangedReceiver(SetSelectedItemAndClose);
            // The registration lasts until FreeResources, and OnAttachedToWindow skips
            // re-registering while these fields are non-null.
            broadcastManager.RegisterReceiver(_itemChangedReceiver, new IntentFilter(_itemChangedBroadcastId));
            _cancelReceiver = new DropDownCancelReceiver(CloseDialog);
            broadcastManager.RegisterReceiver(_cancelReceiver, new IntentFilter(_cancelBroadcastId));
        }

        protected override void OnDetachedFromWindow()
        {
            // Unregisters and nulls both receivers so that a detached view no longer receives
            // picker results.
            FreeResources();
            base.OnDetachedFromWindow();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            var broadcastManager = LocalBroadcastManager.GetInstance(_context);
            // On the first attach the receivers from OnFinishInflate already exist, so this only
            // runs after a detach has nulled them.
            if (_itemChangedReceiver == null)
            {
                _itemChangedReceiver = new DropDownItemChangedReceiver(SetSelectedItemAndClose);
                broadcastManager.RegisterReceiver(_itemChangedReceiver, new IntentFilter(_itemChangedBroadcastId));
            }

            if (_cancelReceiver == null)
            {
                _cancelReceiver = new DropDownCancelReceiver(CloseDialog);
                broadcastManager.RegisterReceiver(_cancelReceiver, new IntentFilter(_cancelBroadcastId));
            }
        }

        /// <summary>
        /// Calling this a second time does nothing more, because each receiver is unregistered only
        /// while its field is non-null and both fields end up null.
        /// </summary>
        public void FreeResources()
        {
            if (_itemChangedReceiver != null)
            {
                LocalBroadcastManager.GetInstance(_context).UnregisterReceiver(_itemChangedReceiver);
            }

            _itemChangedReceiver = null;
            if (_cancelReceiver != null)
            {
                LocalBroadcastManager.GetInstance(_context).UnregisterReceiver(_cancelReceiver);
            }

            _cancelReceiver = null;
        }

        private void OnAirWareSpinnerTextOnClick(object sender, EventArgs args)
        {
            // This check comes before the Enabled check, so a tap with no options throws even when
            // the view is disabled.
            if (string.IsNullOrEmpty(_optionsJson))
            {
                throw new Exception("No options were set for DropDown.");
            }

            if (!Enabled)
            {
                return;
            }

            // IsOpen stays true until either the item-changed or the cancel broadcast arrives.
            IsOpen = true;

            Intent dropDownIntent = new Intent(Context, typeof(SpinnerActivity));
            dropDownIntent.PutExtra(SpinnerActivity.LOAD_OPTIONS_KEY_EXTRA_INTENT_LABEL, _optionsJson);
            // The current key is passed so the picker knows which entry is selected now, and it is
            // null if nothing has been selected yet.
            dropDownIntent.PutExtra(SpinnerActivity.SELECTED_OPTION_EXTRA_INTENT_LABEL, SelectedItem.Key);
            dropDownIntent.PutExtra(SpinnerActivity.ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL, _itemChangedBroadcastId);
            dropDownIntent.PutExtra(SpinnerActivity.CANCEL_BROADCAST_ID_EXTRA_INTENT_LABEL, _cancelBroadcastId);
            dropDownIntent.PutExtra(SpinnerActivity.TITLE_EXTRA_INTENT_LABEL, Title);
            dropDownIntent.PutExtra(SpinnerActivity.HELPER_TEXT_EXTRA_INTENT_LABEL, HelperText);

            // The activity is started from the tracked current activity rather than from this
            // view's own Context.
            PritaRenActivityManager.CurrentActivity.StartActivity(dropDownIntent);
        }
        public void SetOptions(Dictionary<string, int> input, bool notify = true)
        {
            _options = input;
            // A dictionary serializes as a JSON object, so {"Low":1,"High":2} becomes the same
            // object text in the intent extra.
            _optionsJson = JsonConvert.SerializeObject(input);
            // First() throws InvalidOperationException on an empty dictionary. Otherwise it
            // selects the first entry in enumeration order and raises ItemSelected unless notify
            // is false.
            SetSelectedItem(input.First(), notify);
        }

        /// <summary>
        /// returns the dropdown item list
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> GetOptions() => _options;

        /// <summary>
        /// A cancel only clears the flag, leaves the selection as it was and finishes no activity
        /// here.
        /// </summary>
        private void CloseDialog()
        {
            IsOpen = false;
        }

        public void SetSelectedItemAndClose(KeyValuePair<string, int> input)
        {
            IsOpen = false;
            PritaRenActivityBase currentActivity = PritaRenActivityManager.CurrentActivity;
            var type = currentActivity.GetType();
            // The picker is finished only if it is the current activity, and the new item is then
            // selected with notification on.
            if (type == typeof(SpinnerActivity))
            {
                currentActivity.Finish();
            }

            SetSelectedItem(input);
        }

        public void SetSelectedItem(KeyValuePair<string, int> input, bool notify = true)
        {
            SelectedItem = input;
            _airwareSpinnerText.Text = input.Key;
            if (notify)
            {
                ItemSelected?.Invoke(this, input);
            }
        }

        public void SelectItemAtIndex(int index, bool notify = true)
        {
            // Picks by position in the dictionary's Values enumeration. For example, {"A":5,"B":7}
            // with index 1 gives 7, which is then looked up by value. An index outside the range
            // throws IndexOutOfRangeException.
            int item = _options.Values.ToArray()[index];
            SetSelectedItem(item, notify);
        }

        public void SetSelectedItem(int value, bool notify = true)
        {
            // An unknown value throws. When values repeat, the first pair wins, so value 1 in
            // {"A":1,"B":1} selects "A".
            if (!_options.ContainsValue(value))
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            var pair = _options.First(pair => pair.Value == value);
            SetSelectedItem(pair, notify);
        }

        private class DropDownItemChangedReceiver : BroadcastReceiver
        {
            private readonly Action<KeyValuePair<string, int>> _callback;

            public DropDownItemChangedReceiver(Action<KeyValuePair<string, int>> callback)
            {
                _callback = callback;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                string json = intent.GetStringExtra(SpinnerActivity.SELECTED_ITEM_INTENT_LABEL);
                // The extra holds a serialized KeyValuePair with Key and Value fields, which is
                // passed to the DropDown callback.
                _callback(JsonConvert.DeserializeObject<KeyValuePair<string, int>>(json));
            }
        }

        private class DropDownCancelReceiver : BroadcastReceiver
        {
            private readonly Action _callback;

            public DropDownCancelReceiver(Action callback)
            {
                _callback = callback;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // The intent's content is ignored, and any broadcast on the cancel id only closes
                // the dropdown.
                _callback();
            }
        }
    }
}
