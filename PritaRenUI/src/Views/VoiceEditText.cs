using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using AndroidX.LocalBroadcastManager.Content;
using PritaRen.UI.Activities;
using Android.App;
using Android.Graphics;

namespace PritaRen.UI.Views
{
    public class VoiceEditText : EditTextExt
    {
        public static readonly string SELECTED_ITEM_INTENT_LABEL = "SelectedItem";
        public static readonly string ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL = "BroadcastId";
        /// <summary>
        /// Static and overwritten by every constructor, so it holds the context of the most
        /// recently created instance and is used for receiver registration.
        /// </summary>
        public static Context _context;

        /// <summary>
        /// An Intent that will be used to start the CustomKeyboardActivity when the text is clicked
        /// </summary>
        private Intent intent;

        /// <summary>
        /// A random GUID identifier to differentiate broadcast listeners. See the VoiceEditTextItemChangedReceiver class
        /// to see how it is used.
        /// </summary>
        private readonly string _itemChangedBroadcastId;

        private VoiceEditTextItemChangedReceiver _receiver;
        private bool _receiverRegistered;

        public event EventHandler OnSelectedTextClick;

        public VoiceEditText(Context context) : base(context)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }


        protected override void OnFinishInflate()
        {
            // Listen for button clicks
            this.Click += (object sender, EventArgs args) => { HandleTextclick();  };

            // listen for keyboard change broadcasts
            VoiceEditTextItemChangedReceiver receiver = new VoiceEditTextItemChangedReceiver(SetSelectedItemAndClose);
            // The action is this instance's GUID; CustomKeyboardActivity receives it as the
            // BroadcastId extra and must broadcast on it.
            IntentFilter filter = new IntentFilter(this._itemChangedBroadcastId);
            // The receiver is registered here, holds a callback into this view, and is unregistered
            // when the view is detached from its window.
            LocalBroadcastManager.GetInstance(_context).RegisterReceiver(receiver, filter);
            _receiver = receiver;
            _receiverRegistered = true;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (_receiver != null && !_receiverRegistered)
            {
                LocalBroadcastManager.GetInstance(this.Context).RegisterReceiver(_receiver, new IntentFilter(this._itemChangedBroadcastId));
                _receiverRegistered = true;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            if (_receiverRegistered)
            {
                LocalBroadcastManager.GetInstance(this.Context).UnregisterReceiver(_receiver);
                _receiverRegistered = false;
            }
            base.OnDetachedFromWindow();
        }

        private void HandleTextclick()
        {
            TextClicked();
            OnSelectedTextClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Start a custom keyboard when the control is clicked
        /// </summary>
        private void TextClicked()
        {
            // pop open the Keyboard dialog
            intent = new Intent(this.Context, typeof(CustomKeyboardActivity));
            intent.PutExtra(ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL, this._itemChangedBroadcastId);
            // Passes the current text so the keyboard can start from it.
            intent.PutExtra("editTextValue", this.Text);

            PritaRenActivityManager.CurrentActivity.StartActivity(intent);
        }

        /// <summary>
        /// Set the selected text and close the activity
        /// </summary>
        private void SetSelectedItemAndClose(string input)
        {
            PritaRenActivityBase uiParent = PritaRenActivityManager.CurrentActivity;
            // Only a CustomKeyboardActivity is finished, so a result arriving after another
            // activity is in front leaves that activity open.
            if (uiParent.GetType() == typeof(CustomKeyboardActivity))
            {
                uiParent.Finish();
            }
            // The text is set whether or not the keyboard activity was closed.
            this.Text = input;
        }

        /// <summary>
        /// Nested broadcast receive class that will adjust the text based on the letter
        /// value of the selected keyboard item
        /// </summary>
        class VoiceEditTextItemChangedReceiver : BroadcastReceiver
        {
            // set the callback function that will be called to handle the object deserializing and close dialog/activity.
            private System.Action<string> _callback;
            public VoiceEditTextItemChangedReceiver(System.Action<string> callback)
            {
                _callback = callback;
            }

            // Handle the message that was sent from the custom keyboard
            public override void OnReceive(Context context, Intent intent)
            {
                // Intents without a string SelectedItem extra are ignored.
                if (intent.GetStringExtra(SELECTED_ITEM_INTENT_LABEL) is String objStr)
                {
                    // The extra holds a JSON-encoded string, so it is decoded before being handed
                    // to the callback.
                    _callback(JsonConvert.DeserializeObject<string>(objStr));
                }
            }
        }
    }
    
    }
