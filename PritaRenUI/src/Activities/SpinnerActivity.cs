/*
 * A dialog-style activity that shows a list of option labels and reports the choice through local
 * broadcasts. The launcher supplies extras: a JSON map from label to int, a preselected key, two
 * broadcast action names, a title and helper text. OnCreate reads them, then sets up the window,
 * the controls and the list. Tapping an item broadcasts the label and its value, then finishes.
 * Any pause without a tap broadcasts on the cancel action instead. List positions follow the key
 * order of _options, which both the adapter and the click handler rely on.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.LocalBroadcastManager.Content;
using Newtonsoft.Json;
using static PritaRen.Core.Globals;
using PritaRen.UI.Adapters;
using PritaRen.UI.Common;
using PritaRen.UI.Fragments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Activities
{
    [Activity(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Dialog")]
    public class SpinnerActivity : FragmentActivity, View.IOnSystemUiVisibilityChangeListener
    {
        /// <summary>
        /// The extra is a JSON object mapping each label to an int, e.g. {"Low":1,"High":2}.
        /// </summary>
        public static readonly string LOAD_OPTIONS_KEY_EXTRA_INTENT_LABEL = "LoadOptions";
        /// <summary>
        /// The key to mark as selected when the list opens.
        /// </summary>
        public static readonly string SELECTED_OPTION_EXTRA_INTENT_LABEL = "SelectedOption";
        /// <summary>
        /// The action name of the selection broadcast; the caller's receiver must listen for it.
        /// </summary>
        public static readonly string ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL = "BroadcastId";
        public static readonly string CANCEL_BROADCAST_ID_EXTRA_INTENT_LABEL = "CancelBroadcastId";
        public static readonly string TITLE_EXTRA_INTENT_LABEL = "Title";
        public static readonly string HELPER_TEXT_EXTRA_INTENT_LABEL = "HelperText";
        /// <summary>
        /// The extra on the outgoing selection broadcast, holding the chosen pair as JSON.
        /// </summary>
        public static readonly string SELECTED_ITEM_INTENT_LABEL = "SelectedItem";

        private TextView _helperTextView;
        private ListView _listView;
        private SpinnerListAdapter _listAdapter;
        private TextView _titleTextView;

        /// <summary>
        /// The order of Keys fixes list positions; the adapter and ItemClick both index into it, so
        /// it must not change after SetupListControl.
        /// </summary>
        private Dictionary<string, int> _options;
        private string _selectedKey = "";
        private string _preSelectedKey;
        private string _itemChangedBroadcastId;
        private string _cancelBroadcastId;
        private string _title;
        private string _helperText;
        /// <summary>
        /// Cleared on every resume and set before Finish, so the OnPause that follows a tap does
        /// not also send a cancel.
        /// </summary>
        private bool _itemWasSelected = false;

        private Android.OS.Handler _Handler = new Android.OS.Handler();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // get details from the launching intent
            string _optsJson = Intent.GetStringExtra(LOAD_OPTIONS_KEY_EXTRA_INTENT_LABEL);
            // This extra is required: SetupListControl reads _options without a null check.
            _options = JsonConvert.DeserializeObject<Dictionary<string, int>>(_optsJson);
            // A missing extra becomes "", which matches no key unless the map contains an empty
            // label.
            _preSelectedKey = Intent.GetStringExtra(SELECTED_OPTION_EXTRA_INTENT_LABEL) ?? "";
            _itemChangedBroadcastId = Intent.GetStringExtra(ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL);
            _cancelBroadcastId = Intent.GetStringExtra(CANCEL_BROADCAST_ID_EXTRA_INTENT_LABEL);
            _title = Intent.GetStringExtra(TITLE_EXTRA_INTENT_LABEL);
            _helperText = Intent.GetStringExtra(HELPER_TEXT_EXTRA_INTENT_LABEL);

            // configure this activity
            SetupDialogWindow();

            // Runs after SetupDialogWindow has set the content view, which FindViewById depends
            // on.
            FindControls();
            SetupControls();
            SetupListControl();
        }

        protected override void OnResume()
        {
            base.OnResume();

            View _DecorView = this.Window.DecorView;
            int _UiOptions = UIVisibilityChangeHelper.HiddenUIOptions;
            _DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)_UiOptions;
            _DecorView.SetOnSystemUiVisibilityChangeListener(this);

            // Each resume starts fresh, so the next pause counts as a cancel unless an item is
            // tapped in between.
            _itemWasSelected = false;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // A back press or another window covering the dialog sends the cancel broadcast. A
            // dialog that pauses and resumes more than once can send it more than once.
            if (!_itemWasSelected)
                BroadcastCancel();
        }

        private void SetupDialogWindow()
        {
            // Window features must be requested before SetContentView, or Android throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SpinnerActivity);

            // Modify the dialog window dimensions and gravity
            PritaRen.UI.Common.Utils.SetWindowLayout(this.Window, 267, 300);
            // Centres the dialog after its size has been set.
            this.Window.Attributes.Gravity = GravityFlags.Center;
        }

        private void FindControls()
        {
            _titleTextView = FindViewById<TextView>(Resource.Id.SpinnerTitle);
            _helperTextView = FindViewById<TextView>(Resource.Id.SpinnerHelpText);
            _listView = FindViewById<ListView>(Resource.Id.SpinnerOptions);
        }

        private void SetupControls()
        {
            _titleTextView.Text = _title;
            // An empty or missing title is collapsed (Gone), so it takes no space.
            _titleTextView.Visibility = (string.IsNullOrEmpty(_title)) ? ViewStates.Gone : ViewStates.Visible;

            _helperTextView.Text = _helperText;
            _helperTextView.Visibility = (string.IsNullOrEmpty(_helperText)) ? ViewStates.Gone : ViewStates.Visible;
        }

        private void SetupListControl()
        {
            // The adapter gets the keys as a list in the same order the click handler reads.
            _listAdapter = new SpinnerListAdapter(this, _options.Keys.ToList());
            _listView.Adapter = _listAdapter;

            _listView.ItemClick += (sender, args) =>
            {
                // The clicked position maps back to a label through the same Keys order.
                _selectedKey = _options.Keys.ElementAt(args.Position);

                // The selection is broadcast before Finish, so the receiver gets it even as the
                // dialog closes.
                BroadcastItemClick();
                _itemWasSelected = true;
                Finish();
            };

            // set any pre-selected option
            var _index = Array.IndexOf(_options.Keys.ToArray(), _preSelectedKey);
            // IndexOf gives -1 for an absent or empty key, leaving nothing selected. Example: keys
            // A, B, C with "B" preselected give 1, passed to both the list view and the adapter.
            if (_index >= 0)
            {
                _listView.SetSelection(_index);
                _listAdapter.SetSelection(_index);
            }
        }

        private void BroadcastItemClick()
        {
            // Broadcast the completion via local broadcast.
            var _broadcastIntent = new Intent(_itemChangedBroadcastId);

            // The value is looked up by label. Json.NET writes the pair as
            // {"Key":"High","Value":2}.
            KeyValuePair<string, int> _selectedOption = new KeyValuePair<string, int>(_selectedKey, _options[_selectedKey]);

            _broadcastIntent.PutExtra(SELECTED_ITEM_INTENT_LABEL, JsonConvert.SerializeObject(_selectedOption));
            // A local broadcast reaches only receivers registered with LocalBroadcastManager in
            // this process.
            LocalBroadcastManager.GetInstance(this).SendBroadcast(_broadcastIntent);
        }

        private void BroadcastCancel()
        {
            // Broadcast the completion via local broadcast.
            var _broadcastIntent = new Intent(_cancelBroadcastId);
            // The cancel broadcast carries no extras; receivers recognise it by its action alone.
            LocalBroadcastManager.GetInstance(this).SendBroadcast(_broadcastIntent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void OnSystemUiVisibilityChange([Android.Runtime.GeneratedEnum] StatusBarVisibility visibility)
        {
            try
            {
                // Same restore as PritaRenSimpleActivity: when the navigation bar shows, hide it
                // again after half a second.
                if (((int)visibility & (int)SystemUiFlags.HideNavigation) == 0)
                {
                    // UpdateDecorSettings acts on PritaRenActivityManager.CurrentActivity, typed
                    // PritaRenActivityBase. This class derives from FragmentActivity, so the
                    // restore targets the activity stored there, not this dialog.
                    _Handler.PostDelayed(UpdateDecorSettings, 500);
                }
            }
            catch (Exception e)
            {
                SollazaLogger.WriteLine("On System Visibility Change" + e.Message);
            }
        }
        /// <summary>
        /// Checks for null, finishing and a missing window before touching the decor view, because
        /// the stored activity can change or close before the post runs.
        /// </summary>
        static void UpdateDecorSettings()
        {
            try
            {
                if ((PritaRenActivityManager.CurrentActivity != null) && (!PritaRenActivityManager.CurrentActivity.IsFinishing) && (PritaRenActivityManager.CurrentActivity.Window != null))
                {
                    Android.Views.View _DecorView = PritaRenActivityManager.CurrentActivity.Window.DecorView;
                    if (_DecorView != null)
                    {
                        int _UiOptions = UIVisibilityChangeHelper.HiddenUIOptions;
                        _DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)_UiOptions;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, since this runs from the handler queue with no
                // caller to receive it.
                SollazaLogger.WriteLine("UpdateDecorSettings: " + e.Message);
            }
        }
    }
}
