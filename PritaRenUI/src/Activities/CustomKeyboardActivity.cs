/*
 * Edits one text value handed in through the launching intent, then sends the final text back as a
 * local broadcast with JSON content. The broadcast action comes from the intent's broadcast-id
 * extra. Input arrives either through the field itself or through OnDataPass, which appends to
 * _concatenatedString, a copy of the field text that AfterTextChanged keeps current. Both the Done
 * key and the back key copy the field text into the static _editText before BroadcastItemClick
 * reads it, so that copy must happen first. The window stays in immersive full screen because the
 * decor flags are reapplied whenever system UI visibility changes.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using System;
using Android.InputMethodServices;
using System.Threading;
using Android.Views;
using AndroidX.LocalBroadcastManager.Content;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Content;
using Android.Views.InputMethods;
using Android.Text;
using PritaRen.UI.Dialogs;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace PritaRen.UI.Activities
{
    [Activity(
        Exported = false,
        ScreenOrientation = ScreenOrientation.Portrait,
        Label = "CustomKeyboardActivity")]
    public class CustomKeyboardActivity : Activity, TextView.IOnEditorActionListener, ICustomKeyboardDataPass, View.IOnSystemUiVisibilityChangeListener
    {
        public EditText _targetEditText;
        public Keyboard _keyboard;

        private EditText _invokeText { get; set; }

        private string _concatenatedString;
        private string _fromIntent;
        private Button _backButton;

        /// <summary>
        /// Static, so one dialog reference is shared by all instances; each press of the Back
        /// button replaces it.
        /// </summary>
        public static CustomKeyboardDialog _customKeyboardDialog;

        private static Dictionary<string, Dictionary<string, string>> dictionary;
        private string _itemChangedBroadcastId;


        /// <summary>
        /// Static and shared by every instance. BroadcastItemClick reads the text from here, not
        /// from the field.
        /// </summary>
        public static string _editText = string.Empty;
        public static string setEditText
        {
            get { return _editText; }
            set { _editText = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CustomKeyboardActivity);
            ButtonClickHandlersNew = new Dictionary<int, EventHandler>();

            FindControl();
            
            _itemChangedBroadcastId = Intent.GetStringExtra(VoiceEditText.ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL);
            _fromIntent = this.Intent.GetStringExtra("editTextValue");


            _targetEditText.SetOnEditorActionListener(this);
            _targetEditText.Text = _fromIntent;
            // Places the cursor after the initial text.
            _targetEditText.SetSelection(_fromIntent.Length);
            // _concatenatedString starts null, and null + "ab" gives "ab" in C#, so it begins
            // equal to the intent text.
            _concatenatedString += _fromIntent;

            // Keeps _concatenatedString equal to the field text after every edit, so OnDataPass
            // appends to what is currently shown.
            _targetEditText.AfterTextChanged += (object sender, Android.Text.AfterTextChangedEventArgs args) =>
            {
                _concatenatedString = _targetEditText.Text;
            };

            dictionary = new Dictionary<string, Dictionary<string, string>>();
        }


        private void FindControl() 
        {
            _targetEditText = (EditText)FindViewById(Resource.Id.target);
            _backButton = (Button)FindViewById(Resource.Id.keyboard_back);
            SetupButton();
        }


        private void SetupButton()
        {
            _backButton.Click += _backButton_Click; ;
        }

        private Dictionary<int, EventHandler> ButtonClickHandlersNew;

        private void HandleButtonClick()
        {
            BroadcastItemClick();

            // Finish the activity
            Finish();
        }


        /// <summary>
        /// Hides the soft keyboard and opens a CustomKeyboardDialog in its place.
        /// </summary>
        private void _backButton_Click(object sender, EventArgs e)
        {
            // Hide the keyboard
            HideKeyboard();

            // Show the custom dialog fragment
            FragmentTransaction fragment = FragmentManager.BeginTransaction();
            // Removing any dialog already tagged "dialog" in the same transaction keeps only one
            // dialog on screen. AddToBackStack lets Back dismiss the new dialog by popping the
            // transaction.
            Fragment prev = FragmentManager.FindFragmentByTag("dialog");
            if (prev != null)
            {
                fragment.Remove(prev);
            }

            fragment.AddToBackStack(null);
            _customKeyboardDialog = CustomKeyboardDialog.NewInstance(null);
            _customKeyboardDialog.Show(fragment, "dialog");
        }


        public void ShowKeyboard()
        {
            _targetEditText.RequestFocus();
            InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);
        }


        private void HideKeyboard()
        {
            _targetEditText.ClearFocus();
            InputMethodManager imm = (InputMethodManager)this.GetSystemService(InputMethodService);
            imm.HideSoftInputFromWindow(_targetEditText.WindowToken, HideSoftInputFlags.None);
            // Also sets StateAlwaysHidden on whatever activity PritaRenActivityManager reports as
            // current, so the soft keyboard stays hidden when that window regains focus.
            Activity current = (Activity)PritaRenActivityManager.CurrentActivity;
            current.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }


        public bool OnEditorAction(TextView v, [Android.Runtime.GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            // Only the Done action finishes the activity, yet every action is reported as handled
            // by returning true. The text is stored in setEditText before HandleButtonClick
            // broadcasts it.
            if (actionId == Android.Views.InputMethods.ImeAction.Done)
            {
                HideKeyboard();
                setEditText = _targetEditText.Text;
                HandleButtonClick();
            }
            return true;
        }


        public void OnDataPass(string data)
        {
            string targetContentString = "";
            // Empty data only brings up the soft keyboard. The append below then leaves the text
            // unchanged and just moves the cursor to the end.
            if (data == "")
            {
                // a hack
                ShowKeyboard();
            }

            // For example, field text "ab" plus data "c" gives "abc".
            targetContentString = _concatenatedString + data;
            string oldString = _targetEditText.Text;

            _targetEditText.Text = targetContentString;
            // If the field kept fewer characters than were set, as with a length limit on the
            // field, the previous text is restored. A too-long toast is then posted to the main
            // context.
            if (_targetEditText.Text.Length == targetContentString.Length)
            {
                _targetEditText.SetSelection(_targetEditText.Text.Length);
            }
            else
            {
                _targetEditText.Text = oldString;
                Application.SynchronizationContext.Post(new SendOrPostCallback(callback =>
                {
                    Toast.MakeText(Application.Context, Resources.GetText(Resource.String.Msg_VoiceTextTooLong), ToastLength.Long).Show();
                }), null);
            }
        }


        public override void OnBackPressed()
        {
            // Get the data from the custom keyboard
            _editText = _targetEditText.Text;
            HandleButtonClick();
            Finish();
        }


        private void BroadcastItemClick()
        {
            Intent intent = new Intent(_itemChangedBroadcastId);
            string json = CustomKeyboardActivity.setEditText;
            // SerializeObject on a string produces a quoted JSON string (ab becomes "ab" with the
            // quotes), so receivers must deserialize the extra.
            intent.PutExtra(Views.VoiceEditText.SELECTED_ITEM_INTENT_LABEL, JsonConvert.SerializeObject(json));
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
        }
        

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            updateDecorSettings();
            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
        }


        public void updateDecorSettings()
        {
            Activity current = (Activity)PritaRenActivityManager.CurrentActivity;
            if (current != null)
            {
                View decor = current.Window.DecorView;
                // ImmersiveSticky together with HideNavigation and Fullscreen hides both bars and
                // lets them reappear only briefly after a swipe. The Layout flags lay the content
                // out as if the bars were absent, so it doesn't shift.
                int uiOptions = (int)SystemUiFlags.ImmersiveSticky
                    | (int)SystemUiFlags.LayoutStable
                    | (int)SystemUiFlags.HideNavigation
                    | (int)SystemUiFlags.Fullscreen
                    | (int)SystemUiFlags.LayoutHideNavigation
                    | (int)SystemUiFlags.LayoutFullscreen;
                decor.SystemUiVisibility = (StatusBarVisibility)uiOptions;
            }
        }


        public void OnSystemUiVisibilityChange([Android.Runtime.GeneratedEnum] StatusBarVisibility visibility)
        {
            // Reapplying the flags here hides the bars again after the system shows them.
            updateDecorSettings();
        }


        protected override void OnStop()
        {
            // Hides the soft keyboard whenever the activity stops being visible.
            HideKeyboard();
            base.OnStop();
        }
    }
}
