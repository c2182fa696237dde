/*
 * Edits one telemetry warning: an enable switch, the watched attribute, a numeric threshold with
 * its unit label, a comparison trigger, the alert type with optional speech text, and a repeat
 * interval. OnCreateView gives the three spinners their adapters before ApplySettings selects
 * positions from ViewModel.Warning, then attaches handlers that write each change back into the
 * model. Choosing a different attribute replaces the form with that attribute's defaults from
 * TelemetryDefaults and turns the warning off. Nearly every edit also backdates LastTriggeredAt by
 * the repeat interval, and deletion asks through a yes/no dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Text;

using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry;
using static PritaRen.Core.Globals;
using PritaRen.Core.ViewModels;

using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.SetupEditWarningFragment")]
    public class SetupEditWarningFragment : PritaRenFragmentBase<SetupEditWarningViewModel>
    {
        #region Fields

        private TelemetryDefaults _teleDefaults;
        private SystemSettings _settings;

        private Button _deleteBtn;

        private Switch _enabledSwitch;
        private TeleAttributeButton _inputButton;
        private EditText _warningThreshold;
        private TextView _warningThresholdLabel;

        private Spinner _warningTriggerSpinner;

        private Spinner _warningTypeSpinner;
        private LinearLayout _warningSpeechLayout;
        private VoiceEditText _warningSpeechText;

        private Spinner _warningFrequencySpinner;
        /// <summary>
        /// Maps a frequency spinner position to a repeat time in seconds, since UpdateLastTriggered
        /// builds a TimeSpan of that many seconds. Position 0 maps to 0, meaning no repeat. The
        /// keys are positions in the RepeatTimes array, so the two must keep the same order and
        /// length.
        /// </summary>
        private Dictionary<int, int> _repeatTimeDict = new Dictionary<int, int>() { { 0, 0 }, { 1, 5 }, { 2, 10 }, { 3, 15 }, { 4, 20 }, { 5, 30 }, { 6, 45 }, { 7, 60 } };
        #endregion

        public SetupEditWarningFragment(string jsonParams)
            :base(jsonParams)
        {
            // Both lookups happen at construction, so they are ready before any view code reads
            // them.
            _teleDefaults = TelemetryDefaults.GetInstance();
            _settings = PritaRen.Core.Globals.IoC.Resolve<SystemSettings>();
        }
            
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SetupEditWarning, null);

            FindViews();
            // Adapters must exist before ApplySettings calls SetSelection. Handlers attach
            // afterwards, so the initial text assignments neither write back into the model nor
            // backdate LastTriggeredAt.
            SetSpinnerAdapters();
            ApplySettings();
            RegisterEventHandlers();
            UpdateSpeechTextVisibility();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        private void FindViews()
        {
            
            _enabledSwitch        = MainView.FindViewById<Switch>(Resource.Id.EnableldSwitch);
            _inputButton          = MainView.FindViewById<TeleAttributeButton>(Resource.Id.InputAttribute);
            _warningThreshold     = MainView.FindViewById<EditTextExt>(Resource.Id.WarningThreshold);
            _warningThresholdLabel     = MainView.FindViewById<TextView>(Resource.Id.WarningThresholdLabel);
            
            _warningTriggerSpinner = MainView.FindViewById<Spinner>(Resource.Id.WarningTriggerSpinner);

            _warningTypeSpinner   = MainView.FindViewById<Spinner>(Resource.Id.WarningType);
            _warningSpeechLayout   = MainView.FindViewById<LinearLayout>(Resource.Id.WarningSpeechLayout);
            _warningSpeechText    = MainView.FindViewById<VoiceEditText>(Resource.Id.WarningSpeechText);

            _warningFrequencySpinner = MainView.FindViewById<Spinner>(Resource.Id.WarningFrequencySpinner);

            _deleteBtn            = MainView.FindViewById<Button>(Resource.Id.DeleteMix);
        }

        private void ApplySettings()
        {
            // EventId is stored as an int and reinterpreted as a TeleAttributes value.
            TeleAttributes selectedTeleAttrib = (TeleAttributes)ViewModel.Warning.EventId;
            _enabledSwitch.Checked    = ViewModel.Warning.Enable;
            _inputButton.SelectedAttribute     = selectedTeleAttrib;
            _warningThreshold.Text    = ViewModel.Warning.Trigger.Threshold.ToString();

            TelemAttributeInfo info;
            // An attribute with no entry in TelemetryDefaults gets an empty unit label, while the
            // threshold still shows the stored value.
            if (_teleDefaults.TryGetValue(selectedTeleAttrib, out info))
            {
                this._warningThresholdLabel.Text = info.Units.GetLabelShort(_settings.UnitsMode);
            }
            else
            {
                this._warningThresholdLabel.Text = string.Empty;
            }
            
            _warningTriggerSpinner.SetSelection((int)ViewModel.Warning.Trigger.ComparableState);

            _warningTypeSpinner.SetSelection((int)ViewModel.Warning.Content.type);
            _warningSpeechText.Text   = ViewModel.Warning.Content.data;

            // A stored repeat time missing from the table, for example 7 seconds, falls back to
            // position 0.
            _warningFrequencySpinner.SetSelection(RepeatTimeToIndex((int)ViewModel.Warning.Trigger.RepeatTime));
        }

        /// <summary>
        /// Resets the form for a newly chosen attribute. The warning is disabled in both the switch
        /// and the model, because the switch's handler listens to Click, which setting Checked in
        /// code does not raise. If the attribute has no defaults, only those two and the attribute
        /// button change, and the other fields keep their values.
        /// </summary>
        private void ApplyDefaults(TeleAttributes attrib)
        {
            _enabledSwitch.Checked = false;
            ViewModel.Warning.Enable = false;
            _inputButton.SelectedAttribute = attrib;

            TelemAttributeInfo info;
            if (_teleDefaults.TryGetValue(attrib, out info))
            {
                // These text assignments pass through the TextChanged handlers registered earlier,
                // which is how the default threshold and speech text reach the view model.
                _warningThreshold.Text = info.DefaultValue.ToString();
                _warningThresholdLabel.Text = info.Units.GetLabelShort(this._settings.UnitsMode);

                _warningTriggerSpinner.SetSelection((int)info.DefaultTrigger);

                _warningTypeSpinner.SetSelection((int)AlertNotificationType.Speech);
                _warningSpeechText.Text = info.WarningVoiceAlert;

                _warningFrequencySpinner.SetSelection(RepeatTimeToIndex(5));//5 sec default
            }
        }

        /// <summary>
        /// Reverse lookup in _repeatTimeDict: 15 gives position 3, while an unknown time gives 0,
        /// as does 0 itself.
        /// </summary>
        private int RepeatTimeToIndex(int time)
        {
            int index = 0;
            if (_repeatTimeDict.ContainsValue(time))
            {
                index = _repeatTimeDict.FirstOrDefault(x => x.Value == time).Key;
            }

            return index;
        }

        /// <summary>
        /// Position 5 gives 30 seconds, and any position outside the table, such as 9, gives 0.
        /// </summary>
        private int IndexToRepeatTime(int index)
        {
            int time = 0;
            if (_repeatTimeDict.ContainsKey(index))
            {
                time = _repeatTimeDict[index];
            }

            return time;
        }

        private void UpdateLastTriggered()
        {
            // With a repeat time of 0, LastTriggeredAt is left as it is.
            if (ViewModel.Warning.Trigger.RepeatTime > 0)
            {
                // Sets LastTriggeredAt to the current time of day minus one repeat interval: at
                // 12:00:10 with 15 seconds it becomes 11:59:55. Just after midnight the result can
                // be negative, for example -00:00:02 at 00:00:03 with 5 seconds.
                ViewModel.Warning.LastTriggeredAt = DateTime.Now.TimeOfDay.Subtract(new TimeSpan(0, 0, (int)ViewModel.Warning.Trigger.RepeatTime));
            }
        }

        private void RegisterEventHandlers()
        {
            // Any tap on the switch also resets IsWarningCleared to false before LastTriggeredAt
            // is backdated.
            _enabledSwitch.Click += (s, a) => { ViewModel.Warning.Enable = _enabledSwitch.Checked; ViewModel.Warning.IsWarningCleared = false; UpdateLastTriggered(); };
            _inputButton.SelectionChanged     += (sender, args) => 
                { 
                    var newId = (int)_inputButton.SelectedAttribute;
                
                    // Reselecting the same attribute does nothing, so defaults overwrite the form
                    // only on a real change. EventId is stored before ApplyDefaults runs.
                    if( newId != ViewModel.Warning.EventId ) 
                    { 
                        this.ViewModel.Warning.EventId = newId; 
                        this.ApplyDefaults(_inputButton.SelectedAttribute); 
                        UpdateLastTriggered();
                    }
                };

            _warningTriggerSpinner.ItemSelected += (s, e) => { ViewModel.Warning.Trigger.ComparableState = (CompareableState)_warningTriggerSpinner.SelectedItemPosition; UpdateLastTriggered(); };
            _warningTypeSpinner.ItemSelected += (s, e) => { ViewModel.Warning.Content.type = (AlertNotificationType)_warningTypeSpinner.SelectedItemPosition; UpdateSpeechTextVisibility(); UpdateLastTriggered(); };
            _warningThreshold.TextChanged     += (s, e) => 
            { 
                float parsed;
                // Parsing uses the current culture's number format. Text that fails to parse, such
                // as an empty field or a lone minus sign, leaves both the previous threshold and
                // LastTriggeredAt unchanged.
                if( float.TryParse(_warningThreshold.Text, out parsed) )
                {
                    ViewModel.Warning.Trigger.Threshold = parsed;
                    UpdateLastTriggered();
                }
            };

            _warningSpeechText.TextChanged    += (s, e) => { ViewModel.Warning.Content.data = _warningSpeechText.Text; UpdateLastTriggered(); };
            // The position goes through IndexToRepeatTime, so the model stores seconds rather than
            // the position; position 6 stores 45.
            _warningFrequencySpinner.ItemSelected += (s, e) => { this.ViewModel.Warning.Trigger.RepeatTime = this.IndexToRepeatTime(_warningFrequencySpinner.SelectedItemPosition); UpdateLastTriggered(); };
            _deleteBtn.Click += (s, e) => 
                {
                    var dialog = new DialogYesNoFragment()
                    {
                        Message = Resource.String.Msg_DeleteAudioWarning,
                        YesButtonText = Resource.String.DialogYesButton,
                        NoButtonText = Resource.String.DialogNoButton,
                    };

                    // On Yes the warning is deleted before navigating back; the decor-view call
                    // runs after either answer.
                    dialog.Dismissed += (x) =>
                        {
                            if (x.Result == DialogResults.Yes)
                            {
                                ViewModel.DeleteWarning();
                                GoBack();
                            }

                            UIVisibilityChangeHelper.SetDecorViewVisibility(this.Activity, false);
                        };

                    dialog.Show(this.FragmentManager, "SettingsDialog");
                };
        }

        /// <summary>
        /// The handlers rely on each array's item order when they cast SelectedItemPosition to
        /// CompareableState or AlertNotificationType, or pass it to IndexToRepeatTime.
        /// </summary>
        private void SetSpinnerAdapters()
        {
            ArrayAdapter triggerAdapter = ArrayAdapter.CreateFromResource(_warningTriggerSpinner.Context, Resource.Array.CompareableState, Resource.Layout.WidgetSpinnerItem);
            triggerAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _warningTriggerSpinner.Adapter = triggerAdapter;

            ArrayAdapter triggerTypeAdapter = ArrayAdapter.CreateFromResource(this._warningTypeSpinner.Context, Resource.Array.AlertNotificationType, Resource.Layout.WidgetSpinnerItem);
            triggerTypeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _warningTypeSpinner.Adapter = triggerTypeAdapter;

            ArrayAdapter repeatTimeAdapter = ArrayAdapter.CreateFromResource(this._warningFrequencySpinner.Context, Resource.Array.RepeatTimes, Resource.Layout.WidgetSpinnerItem);
            repeatTimeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _warningFrequencySpinner.Adapter = repeatTimeAdapter;
        }

        protected void UpdateSpeechTextVisibility()
        {
            // Only the Speech type shows the speech layout; a hidden field still keeps its text in
            // Content.data.
            _warningSpeechLayout.Visibility = _warningTypeSpinner.SelectedItemPosition == (int)AlertNotificationType.Speech ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }
    }
}
