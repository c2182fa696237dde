/*
 * Builds the alert setup screen for an idle-up alert and three timer alerts. Each alert is held as
 * a NotificationGroup made of a notification-type spinner, an enable switch and, for the timers
 * only, a trimmer button. OnCreateView finds the views, copies ViewModel.AlertSettings into them,
 * and only then registers handlers that write each control change back into the matching settings
 * object. The _updateInProgress flag mutes those write-back handlers while ApplySettings pushes
 * settings into the controls, and OnDestroyView commits the result through
 * ViewModel.ApplyAlertSettings.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.SetupAlertsFragment")]
    public class SetupAlertsFragment : PritaRenFragmentBase<SetupAlertsViewModel>
    {
        /// <summary>
        /// Views for one alert row. Members whose id is passed as -1 to FindViewsForGroup stay
        /// null, so the idle-up group has no AnnounceSpeech, TrimmerButton or TrimmerSpeechLayout.
        /// </summary>
        internal class NotificationGroup
        {
            public Spinner Spinner;
            public Switch Switch;
            public TrimmerButton TrimmerButton;
            public VoiceEditText AlertSpeech;
            public LinearLayout SpeechLayout;
            public VoiceEditText AnnounceSpeech;
            /// <summary>
            /// The idle-up group never gets one, so UpdateSpeechTextVisibility touches this layout
            /// only for the three timers.
            /// </summary>
            public LinearLayout TrimmerSpeechLayout = null;
        }
        //---------------------------------------------------------------------

        private NotificationGroup _idleUp = new NotificationGroup();
        private NotificationGroup _timer1 = new NotificationGroup();
        private NotificationGroup _timer2 = new NotificationGroup();
        private NotificationGroup _timer3 = new NotificationGroup();

        /// <summary>
        /// True only while ApplySettings runs; every handler added by RegisterEventsForGroup
        /// returns early when it is set, so control updates made from the settings are not written
        /// back into those settings.
        /// </summary>
        private bool _updateInProgress = false;

        //---------------------------------------------------------------------

        /// <summary>
        /// Creates the fragment.
        /// </summary>
        /// <param name="jsonParams"></param>
        public SetupAlertsFragment(string jsonParams) : base(jsonParams)
        {

        }

        /// <summary>
        /// Inflates the fragment's XML layout and prepares the data model.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflate the layout for this fragment.
            MainView = inflater.Inflate(Resource.Layout.SetupAlerts, null);

            // FindViews must run first, because every later step reads the group fields.
            // ApplySettings sets spinner selections before the spinners have adapters;
            // SetSpinnerDropDowns then attaches the adapters and sets the same selections again
            // from AlertSettings.
            FindViews(MainView);
            ApplySettings();
            SetViewVisibility(MainView);
            SetSpinnerDropDowns(MainView);
            SetTrimmerButtons(MainView);
            UpdateSpeechTextVisibility();

            // Register events here so we avoid any events being raised while controls are initialized
            RegisterEventHandlers();

            return MainView;
        }

        /// <summary>
        /// Called when the view is 'explicitly' to be destroyed (Frag.Replace(), Frag.Remove()..).
        /// See also OnDestroyView()-method.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Handlers write control changes into ViewModel.AlertSettings as they happen, and this
        /// call passes the accumulated settings on through ApplyAlertSettings before the base
        /// teardown.
        /// </summary>
        public override void OnDestroyView()
        {
            // This is the last chance to commit the data BEFORE the fragment manager switches to a new fragment
            ViewModel.ApplyAlertSettings();

            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Hides the speech layout of all four groups and the trimmer speech layout of the three
        /// timers, whatever the spinner or trimmer values are. It is rerun after every spinner
        /// selection and every timer trimmer change, so these layouts stay hidden.
        /// </summary>
        protected void UpdateSpeechTextVisibility()
        {
            // NOTE: default should be hidden
            _idleUp.SpeechLayout.Visibility = ViewStates.Gone;
            _timer1.SpeechLayout.Visibility = ViewStates.Gone;
            _timer2.SpeechLayout.Visibility = ViewStates.Gone;
            _timer3.SpeechLayout.Visibility = ViewStates.Gone;

            // The idle-up group is left out here because its TrimmerSpeechLayout is null.
            _timer1.TrimmerSpeechLayout.Visibility = ViewStates.Gone;
            _timer2.TrimmerSpeechLayout.Visibility = ViewStates.Gone;
            _timer3.TrimmerSpeechLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// These visibility handlers are not guarded by _updateInProgress. They are subscribed
        /// before RegisterEventsForGroup adds its write-back handler to the same event.
        /// </summary>
        private void SetTrimmerButtons(View view)
        {
            _timer1.TrimmerButton.SelectedTrimmerChanged += (s, e) => UpdateSpeechTextVisibility();
            _timer2.TrimmerButton.SelectedTrimmerChanged += (s, e) => UpdateSpeechTextVisibility();
            _timer3.TrimmerButton.SelectedTrimmerChanged += (s, e) => UpdateSpeechTextVisibility();
        }

        private void SetSpinnerDropDowns(View view)
        {
            // The spinner position and the AlertNotificationType value are used interchangeably,
            // so the entries of the AlertNotificationType array resource are taken to be in enum
            // order; enum value 2 selects position 2.
            SetSpinnerAdapter(_idleUp.Spinner, Resource.Array.AlertNotificationType, (int)ViewModel.AlertSettings.IdleUp.Notification, (s, e) => UpdateSpeechTextVisibility());
            SetSpinnerAdapter(_timer1.Spinner, Resource.Array.AlertNotificationType, (int)ViewModel.AlertSettings.Timer1.Notification, (s, e) => UpdateSpeechTextVisibility());
            SetSpinnerAdapter(_timer2.Spinner, Resource.Array.AlertNotificationType, (int)ViewModel.AlertSettings.Timer2.Notification, (s, e) => UpdateSpeechTextVisibility());
            SetSpinnerAdapter(_timer3.Spinner, Resource.Array.AlertNotificationType, (int)ViewModel.AlertSettings.Timer3.Notification, (s, e) => UpdateSpeechTextVisibility());
        }

        /// <summary>
        /// Builds the adapter from a string-array resource with separate item and drop-down
        /// layouts, selects the starting entry, and subscribes onItemSelect last.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, int arrayId, int initItemIndex, EventHandler<AdapterView.ItemSelectedEventArgs> onItemSelect)
        {
            ArrayAdapter arrayAdapter = ArrayAdapter.CreateFromResource(spinner.Context, arrayId, Resource.Layout.WidgetSpinnerItem);
            arrayAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            spinner.Adapter = arrayAdapter;
            spinner.SetSelection(initItemIndex);
            spinner.ItemSelected += onItemSelect;
        }

        /// <summary>
        /// Set the visibility of this layout based.  If piston-engine, display or don't display based
        /// on IdleUp visibility.
        /// </summary>
        /// <param name="view"></param>
        private void SetViewVisibility(View view)
        {
            // The idle-up row is shown only for a piston-engine model; for any other power system
            // it is collapsed with Gone, so it takes no space.
            ViewStates visibility = (ViewModel.CurrentModel.Power == PritaRen.Core.Models.PowerSystem.PistonEngine)
                                    ? ViewStates.Visible
                                    : ViewStates.Gone;

            view.FindViewById<LinearLayout>(Resource.Id.AlertsIdleUp).Visibility = visibility;
        }

        private void FindViews(View view)
        {
            // -1 means there is no such view for this group. The idle-up row has no announce text,
            // trimmer button or trimmer speech layout.
            FindViewsForGroup(view, _idleUp, Resource.Id.AlertsIdleUpSpeechText,
                                             -1,
                                             Resource.Id.AlertsIdleUpSpeechLayout,
                                             Resource.Id.AlertsIdleUpNotification,
                                             Resource.Id.IdleUpEnabledSwitch,
                                             -1,
                                             -1);


            FindViewsForGroup(view, _timer1, Resource.Id.AlertsTimer1SpeechText,
                                             Resource.Id.Timer1ASVET,
                                             Resource.Id.AlertsTimer1SpeechLayout,
                                             Resource.Id.AlertsTimer1Notification,
                                             Resource.Id.Timer1EnabledSwitch,
                                             Resource.Id.AlertsTimer1TrimmerButton,
                                             Resource.Id.AlertsTimer1TrimmerSpeechLayout);
            FindViewsForGroup(view, _timer2, Resource.Id.AlertsTimer2SpeechText,
                                             Resource.Id.Timer2ASVET,
                                             Resource.Id.AlertsTimer2SpeechLayout,
                                             Resource.Id.AlertsTimer2Notification,
                                             Resource.Id.Timer2EnabledSwitch,
                                             Resource.Id.AlertsTimer2TrimmerButton,
                                             Resource.Id.AlertsTimer2TrimmerSpeechLayout);
            FindViewsForGroup(view, _timer3, Resource.Id.AlertsTimer3SpeechText,
                                             Resource.Id.Timer3ASVET,
                                             Resource.Id.AlertsTimer3SpeechLayout,
                                             Resource.Id.AlertsTimer3Notification,
                                             Resource.Id.Timer3EnabledSwitch,
                                             Resource.Id.AlertsTimer3TrimmerButton,
                                             Resource.Id.AlertsTimer3TrimmerSpeechLayout);
        }

        /// <summary>
        /// Called once from OnCreateView before any write-back handler exists, and again from a
        /// timer's trimmer handler, where the flag stops the reloads from writing back.
        /// </summary>
        private void ApplySettings()
        {
            // Set to true to prevent event responders from responding to settings changes
            _updateInProgress = true;

            ApplySettingsToGroup(_idleUp, ViewModel.AlertSettings.IdleUp);
            ApplySettingsToGroup(_timer1, ViewModel.AlertSettings.Timer1);
            ApplySettingsToGroup(_timer2, ViewModel.AlertSettings.Timer2);
            ApplySettingsToGroup(_timer3, ViewModel.AlertSettings.Timer3);

            _updateInProgress = false;
        }

        private void RegisterEventHandlers()
        {
            RegisterEventsForGroup(_idleUp, ViewModel.AlertSettings.IdleUp);
            RegisterEventsForGroup(_timer1, ViewModel.AlertSettings.Timer1);
            RegisterEventsForGroup(_timer2, ViewModel.AlertSettings.Timer2);
            RegisterEventsForGroup(_timer3, ViewModel.AlertSettings.Timer3);
        }

        /// <summary>
        /// Looks up each view by id within the given layout. A -1 id leaves the matching field at
        /// its previous value, which is null for a fresh group.
        /// </summary>
        private void FindViewsForGroup(View view,
                                       NotificationGroup grp,
                                       int alertSpeechId,
                                       int announceSpeechId,
                                       int speechLayoutId,
                                       int spinnerId,
                                       int switchId,
                                       int trimmerButtonId,
                                       int trimmerLayoutId)
        {
            if (alertSpeechId != -1)
            {
                grp.AlertSpeech = view.FindViewById<VoiceEditText>(alertSpeechId);
            }

            if (announceSpeechId != -1)
            {
                grp.AnnounceSpeech = view.FindViewById<VoiceEditText>(announceSpeechId);
            }

            if (speechLayoutId != -1)
            {
                grp.SpeechLayout = view.FindViewById<LinearLayout>(speechLayoutId);
            }

            if (spinnerId != -1)
            {
                grp.Spinner = view.FindViewById<Spinner>(spinnerId);
            }

            if (switchId != -1)
            {
                grp.Switch = view.FindViewById<Switch>(switchId);
            }

            if (trimmerButtonId != -1)
            {
                grp.TrimmerButton = view.FindViewById<TrimmerButton>(trimmerButtonId);
            }

            if (trimmerLayoutId != -1)
            {
                grp.TrimmerSpeechLayout = view.FindViewById<LinearLayout>(trimmerLayoutId);
            }
        }

        /// <summary>
        /// Each control is set only if FindViewsForGroup found it. The idle-up group therefore
        /// skips the trimmer button.
        /// </summary>
        private void ApplySettingsToGroup(NotificationGroup grp, PritaRen.Core.Models.IAlertSettings settings)
        {
            if (grp.Spinner != null)
            {
                // The enum value is used directly as the spinner position.
                grp.Spinner.SetSelection((int)settings.Notification);
            }

            if (grp.Switch != null)
            {
                grp.Switch.Checked = settings.Enabled;
            }

            if (grp.TrimmerButton != null)
            {
                grp.TrimmerButton.SelectedTrimmer = settings.OtfButton;
            }
        }

        /// <summary>
        /// Each lambda captures its own grp and settings, so a change on timer 2's controls writes
        /// only to AlertSettings.Timer2.
        /// </summary>
        private void RegisterEventsForGroup(NotificationGroup grp, PritaRen.Core.Models.IAlertSettings settings)
        {
            if (grp.Spinner != null)
            {
                grp.Spinner.ItemSelected += (s, a) =>
                {
                    if (_updateInProgress)
                        return;

                    // Position to enum, the reverse of the cast in ApplySettingsToGroup.
                    settings.Notification = (PritaRen.Core.Models.AlertNotificationType)grp.Spinner.SelectedItemPosition;
                };
            }

            if (grp.Switch != null)
            {
                grp.Switch.CheckedChange += (s, a) =>
                {
                    if (_updateInProgress)
                        return;

                    // Reads Checked from the switch rather than from the event args; the result is
                    // the same value.
                    settings.Enabled = grp.Switch.Checked;
                };
            }

            if (grp.TrimmerButton != null)
            {
                grp.TrimmerButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    if (_updateInProgress)
                        return;

                    // ApplySettings then reloads every group from AlertSettings with the flag set.
                    // The SelectedTrimmer assignment it makes raises this handler again, which
                    // returns at the flag check.
                    settings.OtfButton = grp.TrimmerButton.SelectedTrimmer;

                    // Setting a new button can change a lot, so update everything
                    ApplySettings();
                };
            }
        }
    }
}
