/*
 * Edits one report's settings in a form: an enable switch, a trimmer picker and two notification
 * slots, each made of a type spinner and a text field. OnCreateView inflates the layout and then,
 * in order, fills the controls from ViewModel.Report, gives the spinners adapters, attaches
 * handlers and sets visibility. The handlers copy every change straight back into
 * ViewModel.Report, whose Entries list is padded to at least two items so that slots 0 and 1 can
 * be indexed without checks. Deleting asks through a yes/no dialog and, on yes, removes the report
 * and navigates back.
 */
using System;

using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Text;

using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using static PritaRen.Core.Globals;
using PritaRen.Core.ViewModels;

using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using PritaRen.Core.Services;
using PritaRen.Core.Extensions;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Both slots use the AlertNotificationType array, so a spinner position is cast directly to
    /// and from that enum.
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.SetupEditReportFragment")]
    public class SetupEditReportFragment : PritaRenFragmentBase<SetupEditReportViewModel>
    {
        private Button _deleteBtn;

        private Switch _mixEnabledSwitch;
        private TrimmerButton _inputOtfButton;

        private LinearLayout _reportText1Layout;

        private Spinner _reportSpinner0;
        private VoiceEditText _reportText0;
        
        private Spinner _reportSpinner1;
        private VoiceEditText _reportText1;

        private TrimmerManager _trimmerMgr;

        public SetupEditReportFragment(string jsonParams):base(jsonParams)
        {
        }
            
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupEditReport, null);
            _trimmerMgr = IoC.Resolve<TrimmerManager>();

            // ApplySettings must run before SetupDropDowns and the handlers, because both index
            // Entries[0] and Entries[1]. The handlers attach only after the initial text is set,
            // so filling the fields does not echo back into the model.
            FindViews();
            ApplySettings();
            SetupDropDowns();
            RegisterEventHandlers();
            UpdateVisibility();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        private void FindViews()
        {
            _mixEnabledSwitch = MainView.FindViewById<Switch>(Resource.Id.EnableldSwitch);
            _deleteBtn = MainView.FindViewById<Button>(Resource.Id.DeleteMix);
            _inputOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.InputBtn);
            _reportSpinner0 = MainView.FindViewById<Spinner>(Resource.Id.ReportSpinner0);
            _reportText0 = MainView.FindViewById<VoiceEditText>(Resource.Id.ReportExitText0);
            _reportSpinner1 = MainView.FindViewById<Spinner>(Resource.Id.ReportSpinner1);
            _reportText1 = MainView.FindViewById<VoiceEditText>(Resource.Id.ReportExitText1);
            _reportText1Layout = MainView.FindViewById<LinearLayout>(Resource.Id.ReportText1Layout);
        }

        private void SetupDropDowns()
        {
            // Runs after ApplySettings pads the list, so both slots have an entry and each
            // spinner gets its adapter and initial selection here.
            if (ViewModel.Report.Entries.Count > 0)
            {
                SetSpinnerAdapter(
                    _reportSpinner0, 
                    Resource.Array.AlertNotificationType,
                    (int)this.ViewModel.Report.Entries[0].type);
            }

            if (ViewModel.Report.Entries.Count > 1)
            {
                SetSpinnerAdapter(
                    _reportSpinner1,
                    Resource.Array.AlertNotificationType,
                    (int)this.ViewModel.Report.Entries[1].type);
            }
        }

        /// <summary>
        /// Builds an adapter from a string-array resource with the shared item and drop-down
        /// layouts, then selects initItemIndex, which callers take from the entry's enum value; an
        /// entry whose type is 2 selects the third array item.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, int arrayId, int initItemIndex)
        {
            ArrayAdapter triggerTypeAdapter = ArrayAdapter.CreateFromResource(spinner.Context, arrayId, Resource.Layout.WidgetSpinnerItem);
            triggerTypeAdapter.SetDropDownViewResource(Resource.Layout.WidgetSpinnerItemDropDown);
            spinner.Adapter = triggerTypeAdapter;
            spinner.SetSelection(initItemIndex);
        }

        private void ApplySettings()
        {
            // Pads Entries to two items: an empty list gains one here and, now holding one, gains
            // a second in the next check. So a count of 0 becomes 2, 1 becomes 2, and two or more
            // stay unchanged.
            if (this.ViewModel.Report.Entries.Count == 0)
            {
                this.ViewModel.Report.Entries.Add(new IContent());
            }

            if (this.ViewModel.Report.Entries.Count == 1)
            {
                this.ViewModel.Report.Entries.Add(new IContent());
            }

            // Only entries 0 and 1 are bound to controls; any further entries stay in the list
            // untouched.
            _mixEnabledSwitch.Checked = ViewModel.Report.Enable;
            // EventId is stored as an int and cast to the Trimmer enum for the picker.
            _inputOtfButton.SelectedTrimmer = (Trimmer)ViewModel.Report.EventId;

            _reportSpinner0.SetSelection((int)this.ViewModel.Report.Entries[0].type);
            _reportText0.Text = ViewModel.Report.Entries[0].data;

            _reportSpinner1.SetSelection((int)this.ViewModel.Report.Entries[1].type);
            _reportText1.Text = ViewModel.Report.Entries[1].data;
        }

        private void RegisterEventHandlers()
        {
            _mixEnabledSwitch.CheckedChange += (s, a) => ViewModel.Report.Enable = _mixEnabledSwitch.Checked;
            // A trimmer change can show or hide the second slot, so visibility is recomputed after
            // the new id is stored.
            _inputOtfButton.SelectedTrimmerChanged += (sender, args) => { ViewModel.Report.EventId = (int)_inputOtfButton.SelectedTrimmer; UpdateVisibility(); };
            _deleteBtn.Click += (s, e) =>
                {
                    var dialog = new DialogYesNoFragment()
                    {
                        Message = Resource.String.Msg_DeleteAudioReport,
                        YesButtonText = Resource.String.DialogYesButton,
                        NoButtonText = Resource.String.DialogNoButton,
                    };

                    // On Yes the report is deleted before navigating back; the decor-view call
                    // runs after either answer.
                    dialog.Dismissed += (x) =>
                        {
                            if (x.Result == DialogResults.Yes)
                            {
                                ViewModel.DeleteReport();
                                GoBack();
                            }

                            UIVisibilityChangeHelper.SetDecorViewVisibility(this.Activity, false);
                        };

                    dialog.Show(this.FragmentManager, "SettingsDialog");
                };

            // The type decides whether the text field shows, so visibility is refreshed after the
            // new type is stored.
            _reportSpinner0.ItemSelected += (s, a) => 
            {
                ViewModel.Report.Entries[0].type = (AlertNotificationType)_reportSpinner0.SelectedItemPosition;
                UpdateVisibility();
            };
            _reportText0.TextChanged += (s, a) => ViewModel.Report.Entries[0].data = _reportText0.Text;
            _reportSpinner1.ItemSelected += (s, a) => 
            {
                ViewModel.Report.Entries[1].type = (AlertNotificationType)_reportSpinner1.SelectedItemPosition;
                UpdateVisibility();
            };
            _reportText1.TextChanged += (s, a) => ViewModel.Report.Entries[1].data = _reportText1.Text;
        }

        private void UpdateVisibility()
        {
            // The second slot's layout shows only when TrimmerHelper reports the selected trimmer
            // as a trimmer; its entry stays in the list either way.
            bool isTrimmer = TrimmerHelper.IsTrimmer(_inputOtfButton.SelectedTrimmer);
            _reportText1Layout.Visibility = isTrimmer ? ViewStates.Visible : ViewStates.Gone;

            // Voice is the notification type that shows a text field; position equals the
            // AlertNotificationType value because the spinner is filled from the matching array in
            // enum order.
            _reportText0.Visibility = _reportSpinner0.SelectedItemPosition == (int)AlertNotificationType.Voice ? ViewStates.Visible : ViewStates.Gone;
            _reportText1.Visibility = _reportSpinner1.SelectedItemPosition == (int)AlertNotificationType.Voice ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
