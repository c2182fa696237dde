/*
 * Builds the audio events setup screen: a two-tab view that lists switch reports and telemetry
 * warnings from ViewModel.AudioEventSettings as buttons, plus a clear-button trimmer and a TxBatt
 * warning section bound to ViewModel.SystemSettings.TxBattAlarmInfo. OnCreateView finds the views,
 * wires handlers, shows the tab stored in ViewModel.CurrentTabIndex, sets up the TxBatt section
 * and then fills both lists. Tapping a list button stores its item in EditingReport or
 * EditingWarning and opens the matching edit fragment, while the add buttons append an item
 * created by the view model. The TxBatt controls write straight into the settings, and a parsed
 * threshold change can start the global battery alarm manager.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry;
using PritaRen.Core.ViewModels;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Java.Lang;
using System;
using System.Collections.Generic;
using View = Android.Views.View;

namespace PritaRen.UI.Fragments
{
    // ------------------------------------------------------------
    [Android.Runtime.Register("pritaren.ui.fragments.SetupAudioEventsFragment")]
    internal class SetupAudioEventsFragment : PritaRenFragmentBase<SetupAudioEventsViewModel>
    {
        /// <summary>
        /// Tab index 0 shows the reports layout and any other index shows the warnings layout.
        /// </summary>
        private TabControl            _tabs;

        private LinearLayout          _reportLayout;
        private Button                _addReport;
        private LinearLayout          _reportList;

        private LinearLayout          _warningLayout;
        private Button                _addWarning;
        private LinearLayout          _warningList;

        /// <summary>
        /// Set once in the constructor and used for attribute display names and TxBatt defaults.
        /// </summary>
        private TelemetryDefaults     _teleDefaults;

        private TrimmerButton         _clearButton;


        /// <summary>
        /// Assigned in TxBattFindViews and unset until SetupTxBattWarning runs.
        /// </summary>
        private Switch                _txBattEnabledSwitch         = null;
        private EditText              _txBattWarningThreshold      = null;
        private Spinner               _txBattWarningTypeSpinner    = null;
        private LinearLayout          _txBattWarningSpeechLayout   = null;
        private VoiceEditText         _txBattWarningSpeechText     = null;


        public SetupAudioEventsFragment(string jsonParams) : base(jsonParams)
        {
            // GetAttribName still works if this is null, but TxBattApplyDefaults does not check
            // for null.
            _teleDefaults = TelemetryDefaults.GetInstance();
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
            MainView = inflater.Inflate(Resource.Layout.SetupAudioEvents, null);

            // FindViews must come first, since it also restores the tab index that
            // UpdateLayoutVisibility reads. The lists are filled after the handlers are in place.
            FindViews(MainView);

            RegisterEventHandlers();

            UpdateLayoutVisibility();

            SetupTxBattWarning();

            LoadReports();
            LoadWarnings();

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

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        private void FindViews(View view)
        {
            // Tabs
            _tabs = view.FindViewById<TabControl>(Resource.Id.ContentTabs);
            // The label order fixes the tab meaning: index 0 is Reports and index 1 is Warnings,
            // matching UpdateLayoutVisibility.
            _tabs.TabLabels = new string[] { Resources.GetString(Resource.String.Label_Reports),
                                             Resources.GetString(Resource.String.Label_Warnings)
                                           };
            _tabs.SelectedIndex = ViewModel.CurrentTabIndex;

            // Reports
            _reportLayout   = view.FindViewById<LinearLayout>(Resource.Id.ReportLayout);

            // MainView and view are the same instance here, since OnCreateView passes MainView.
            _addReport      = MainView.FindViewById<Button>(Resource.Id.ReportAddNew);
            _reportList     = MainView.FindViewById<LinearLayout>(Resource.Id.ReportList);

            // Warnings
            _warningLayout  = view.FindViewById<LinearLayout>(Resource.Id.WarningLayout);

            _addWarning     = MainView.FindViewById<Button>(Resource.Id.WarningAddNew);
            _warningList    = MainView.FindViewById<LinearLayout>(Resource.Id.WarningList);

            // Clear
            _clearButton     = view.FindViewById<TrimmerButton>(Resource.Id.ClearButton);
        }

        private void RegisterEventHandlers()
        {
            _tabs.SelectedIndexChanged += (s, a) =>
            {
                // The index is kept in the view model, and FindViews reads it back on the next
                // OnCreateView.
                ViewModel.CurrentTabIndex = _tabs.SelectedIndex;
                UpdateLayoutVisibility();
            };

            _addReport.Click  += HandleAddNewReportClicked;
            _addWarning.Click += HandleAddNewWarningClicked;

            _clearButton.SelectedTrimmerChanged += (s, a) =>
            {
                // Writes the selection straight into the current model, with no flag guard.
                // LoadWarnings later sets this control from the same property.
                ViewModel.CurrentModel.WarningClearButton = _clearButton.SelectedTrimmer;
            };
        }

        private void UpdateLayoutVisibility()
        {
            // Exactly one of the two layouts is visible. The other is Gone, so it takes no space.
            if (_tabs.SelectedIndex == 0)
            {
                _reportLayout.Visibility = ViewStates.Visible;
                _warningLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                _warningLayout.Visibility = ViewStates.Visible;
                _reportLayout.Visibility = ViewStates.Gone;
            }
        }

        private void LoadReports()
        {
            int index = 0;

            foreach (SwitchReport report in ViewModel.AudioEventSettings.SwitchReports)
            {
                // A separator goes before every item except the first. For 3 reports the list gets
                // button, bar, button, bar, button.
                if (index++ > 0)
                {
                    AddGradientBar(_reportList);
                }

                Button btn = CreateReportView(report);
                
                _reportList.AddView(btn);
            }
        }

        private void LoadWarnings()
        {
            int index = 0;

            foreach (TelemetryWarning warning in ViewModel.AudioEventSettings.TelemetryWarnings)
            {
                if (index++ > 0)
                {
                    AddGradientBar(_warningList);
                }

                Button btn = CreateWarningView(warning);

                _warningList.AddView(btn);
            }

            // Set after the warnings are listed.
            _clearButton.SelectedTrimmer = ViewModel.CurrentModel.WarningClearButton;
        }

        private void AddGradientBar(LinearLayout group)
        {
            // Spacer
            Space space = new Space(MainView.Context);
            // Layout parameters are in pixels, so the gap is 14 px high and spans the full width.
            space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
            group.AddView(space);

            // Gradient
            ImageView gradient = new ImageView(MainView.Context);
            gradient.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            // Draws the gradient drawable upside down.
            gradient.Rotation = 180.0f;
            group.AddView(gradient);
        }

        private Button CreateReportView(SwitchReport report)
        {
            // The fourth argument is a style resource. Enabled reports get the normal
            // change-button style and disabled ones the inactive style.
            Button btn = new Button(MainView.Context, null, 0, report.Enable ? Resource.Style.PritaRen_Widgets_Button_Change
                                                                             : Resource.Style.PritaRen_Widgets_Button_Change_Inactive);

            LinearLayout.LayoutParams btnLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Margins of 20 px on the left and right and a left padding of 35 px, with the same
            // values as CreateWarningView.
            btnLayoutParam.SetMargins(20, 0, 20, 0);
            btn.LayoutParameters = btnLayoutParam;
            btn.SetPadding(35, 0, 0, 0);
            // The report's EventId is cast to Trimmer to get the label.
            btn.SetText(GetTrimmerName((Trimmer)report.EventId), TextView.BufferType.Normal);

            btn.Click += (s, e) =>
            {
                // The closure holds this report object, so later edits go to the same instance.
                EditReportCommand(report);
            };

            // View.Tag accepts only a Java.Lang.Object, so the report is wrapped in ReportTag.
            btn.Tag = new ReportTag() { Report = report };

            return btn;
        }

        private Button CreateWarningView(TelemetryWarning warning)
        {
            Button btn = new Button(MainView.Context, null, 0, warning.Enable ? Resource.Style.PritaRen_Widgets_Button_Change
                                                                              : Resource.Style.PritaRen_Widgets_Button_Change_Inactive);

            LinearLayout.LayoutParams btnLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            btnLayoutParam.SetMargins(20, 0, 20, 0);
            btn.LayoutParameters = btnLayoutParam;
            btn.SetPadding(35, 0, 0, 0);
            // The warning's EventId is cast to TeleAttributes for the label.
            btn.SetText(GetAttribName((TeleAttributes)warning.EventId), TextView.BufferType.Normal);

            btn.Click += (s, e) =>
            {
                EditWarningCommand(warning);
            };

            btn.Tag = new WarningTag() { Warning = warning };

            return btn;
        }

        /// <summary>
        /// Without defaults this falls back to the enum's own name, produced through string
        /// interpolation.
        /// </summary>
        private string GetAttribName(TeleAttributes attrib)
        {
            if (_teleDefaults == null)
            {
                return $"{attrib}";
            }

            return _teleDefaults.GetDisplayName(attrib);
        }

        private void HandleAddNewReportClicked(object sender, EventArgs e)
        {
            // When the view model does not allow another report, the click does nothing.
            if (ViewModel.CanCreateReport)
            {
                CreateNewReport();
            }
        }

        private void HandleAddNewWarningClicked(object sender, EventArgs e)
        {
            if (ViewModel.CanCreateWarning)
            {
                CreateNewWarning();
            }
        }

        private void CreateNewReport()
        {
            SwitchReport  report = ViewModel.AddReport();
            Button        btn    = CreateReportView(report);

            // ChildCount counts the separator views too, so any existing child means a bar is
            // needed. An empty list gets just the button, matching LoadReports.
            if (_reportList.ChildCount > 0)
            {
                AddGradientBar(_reportList);
            }

            _reportList.AddView(btn);
        }

        private void CreateNewWarning()
        {
            TelemetryWarning warning = ViewModel.AddWarning();
            Button           btn     = CreateWarningView(warning);

            // Same separator rule as CreateNewReport.
            if (_warningList.ChildCount > 0)
            {
                AddGradientBar(_warningList);
            }

            _warningList.AddView(btn);
        }

        public void EditReportCommand(SwitchReport report)
        {
            // The item is handed over through the view model before the edit fragment is shown.
            ViewModel.EditingReport = report;
            ShowFragment(FragmentId.EditReport, null);
        }

        public void EditWarningCommand(TelemetryWarning warning)
        {
            ViewModel.EditingWarning = warning;
            ShowFragment(FragmentId.EditWarning, null);
        }

        /// <summary>
        /// Wraps a SwitchReport so it can be stored in View.Tag.
        /// </summary>
        private class ReportTag : Java.Lang.Object
        {
            public SwitchReport Report { get; set; }
        }

        private class WarningTag : Java.Lang.Object
        {
            public TelemetryWarning Warning { get; set; }
        }


        /// <summary>
        /// The spinner needs its adapter before TxBattApplySettings selects an entry. Handlers come
        /// after the values are loaded, so loading the Text values does not write back or start the
        /// alarm.
        /// </summary>
        private void SetupTxBattWarning()
        {
            TxBattFindViews();
            TxBattSetSpinnerAdapters();
            TxBattApplySettings();
            TxBattRegisterEventHandlers();

            TxBattUpdateSpeechTextVisibility();
        }


        private void TxBattFindViews()
        {
            // The id is used exactly as the layout declares it.
            _txBattEnabledSwitch        = MainView.FindViewById<Switch>(Resource.Id.TxBattEnableldSwitch);
            _txBattWarningThreshold     = MainView.FindViewById<EditTextExt>(Resource.Id.TxBattWarningThreshold);
            _txBattWarningTypeSpinner   = MainView.FindViewById<Spinner>(Resource.Id.TxBattWarningType);
            _txBattWarningSpeechLayout  = MainView.FindViewById<LinearLayout>(Resource.Id.TxBattWarningSpeechLayout);
            _txBattWarningSpeechText    = MainView.FindViewById<VoiceEditText>(Resource.Id.TxBattWarningSpeechText);
        }

        private void TxBattApplySettings()
        {
            TxBatteryAlarmInfo settings = ViewModel.SystemSettings.TxBattAlarmInfo;

            // The switch handler listens only to Click, so this programmatic Checked change does
            // not reach the settings.
            _txBattEnabledSwitch.Checked          = settings.Enabled;
            _txBattWarningThreshold.Text          = settings.Threshold.ToString();
            _txBattWarningTypeSpinner.SetSelection((int)settings.AlertType);
            _txBattWarningSpeechText.Text         = settings.AlertText;
        }

        /// <summary>
        /// Turns the switch off, which is not saved to the settings because only Click is handled.
        /// If defaults exist for attrib, it also sets the threshold, selects Voice and loads the
        /// default voice text; once handlers are registered, those Text changes are written to
        /// TxBattAlarmInfo.
        /// </summary>
        private void TxBattApplyDefaults(TeleAttributes attrib)
        {
            _txBattEnabledSwitch.Checked         = false;

            if (_teleDefaults.TryGetValue(attrib, out TelemAttributeInfo info))
            {
                _txBattWarningThreshold.Text         = info.DefaultValue.ToString();
                _txBattWarningTypeSpinner.SetSelection((int)AlertNotificationType.Voice);
                _txBattWarningSpeechText.Text        = info.WarningVoiceAlert;
            }
        }

        private void TxBattRegisterEventHandlers()
        {
            // Only a user click updates Enabled. Setting Checked in code does not.
            _txBattEnabledSwitch.Click += (s, a) =>
            {
                ViewModel.SystemSettings.TxBattAlarmInfo.Enabled = _txBattEnabledSwitch.Checked;
            };

            _txBattWarningTypeSpinner.ItemSelected += (s, e) =>
            {
                // Position is mapped to the enum as in TxBattApplySettings, and the speech layout
                // is refreshed to match.
                ViewModel.SystemSettings.TxBattAlarmInfo.AlertType = (AlertNotificationType)_txBattWarningTypeSpinner.SelectedItemPosition;
                TxBattUpdateSpeechTextVisibility();
            };

            _txBattWarningThreshold.TextChanged += (s, e) =>
            {
                // Text that does not parse, such as an empty field or "abc", is ignored and the
                // last threshold is kept. Text like "3.7" is stored as 3.7 and then passed to
                // StartBatteryAlarm.
                if (double.TryParse(_txBattWarningThreshold.Text, out double value))
                {
                    ViewModel.SystemSettings.TxBattAlarmInfo.Threshold = value;

                    StartBatteryAlarm();
                }
            };

            _txBattWarningSpeechText.TextChanged += (s, e) =>
            {
                // Saved on every keystroke without validation.
                ViewModel.SystemSettings.TxBattAlarmInfo.AlertText = _txBattWarningSpeechText.Text;
            };
        }

        /// <summary>
        /// Uses the same array and item layouts as the alert spinners but sets no selection;
        /// TxBattApplySettings does that.
        /// </summary>
        private void TxBattSetSpinnerAdapters()
        {
            ArrayAdapter arrayAdapter = ArrayAdapter.CreateFromResource(_txBattWarningTypeSpinner.Context, Resource.Array.AlertNotificationType, Resource.Layout.WidgetSpinnerItem);
            arrayAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            _txBattWarningTypeSpinner.Adapter = arrayAdapter;
        }

        protected void TxBattUpdateSpeechTextVisibility()
        {
            // NOTE: default should be hidden
            _txBattWarningSpeechLayout.Visibility = (AlertNotificationType)_txBattWarningTypeSpinner.SelectedItemPosition == AlertNotificationType.Voice ? ViewStates.Visible : ViewStates.Gone;
        }

        private void StartBatteryAlarm()
        {
            // Nothing happens while the warning is disabled.
            if (ViewModel.SystemSettings.TxBattAlarmInfo.Enabled)
            {
                // The manager is created lazily and kept in Core.Globals, so later threshold
                // changes reuse the same instance.
                if (Core.Globals.BattAlarmMgr == null)
                {
                    Core.Globals.BattAlarmMgr = new Common.BatteryAlarmManager();
                }

                // Called after every successfully parsed threshold edit, each time with 30.
                Core.Globals.BattAlarmMgr.SetAlarm(30);
            }
        }
    }
}
