/*
 * Binds three timers from the current model to on-the-fly trimmer buttons, type radio groups and
 * minute/second text fields, and offers two confirmed reset buttons for drive time. ApplySettings
 * pushes model values into the buttons and groups while a guard flag is set, and the handlers
 * attached afterwards write user changes back. The text fields follow a separate path: each is
 * filled once from the stored duration, normalised by ClampTimeInputs when it loses focus, and
 * written to the model only by ParseTimeTextInputs, on the Done key or in OnStop. The reset
 * buttons open a yes/no dialog and call TimerManager only on Yes.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PritaRen.UI.Fragments
{
  /// <summary>
  /// Durations are edited as minutes (0–599) plus seconds (0–59). They are committed on the Done
  /// key and always in OnStop.
  /// </summary>
  [Android.Runtime.Register("pritaren.ui.fragments.SetupTimersFragment")]
  public class SetupTimersFragment : PritaRenFragmentBase<SetupTimersViewModel>
  {
    public SetupTimersFragment(string jsonParams) : base(jsonParams) { }

    /// <summary>
    /// True only inside ApplySettings; every button and group handler returns early while it is
    /// set, so programmatic selections are not written back to the model.
    /// </summary>
    private bool _updateInProgress = false;

    /// <summary>
    /// Index 0–2 matches Timer1–Timer3 throughout this class.
    /// </summary>
    private EditText[] _editMinutes = new EditText[3];
    private EditText[] _editSeconds = new EditText[3];

    /// <summary>
    /// Resolved at the end of OnCreateView, after the reset buttons are wired; that works because
    /// the click lambdas read this field only when the user confirms.
    /// </summary>
    TimerManager _totalTimer;
    TrimmerButton _timer1OtfButton;
    TrimmerButton _timer2OtfButton;
    TrimmerButton _timer3OtfButton;
    RadioGroup _timer1OtfGroup;
    RadioGroup _timer2OtfGroup;
    RadioGroup _timer3OtfGroup;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      base.OnCreateView(inflater, container, savedInstanceState);

      MainView = inflater.Inflate(Resource.Layout.SetupTimers, null);

      FindViews(MainView);
      // Must run before RegisterEventHandlers so the initial selections do not fire handlers that
      // write to the model.
      ApplySettings();
      RegisterEventHandlers();
      WireConfirmButtonEvents(MainView);
      InitializeTimeTextInputs(MainView);

      // The confirm actions dereference this field when run, so it must be set before any dialog
      // can be confirmed.
      _totalTimer = IoC.Resolve<TimerManager>();

      return MainView;
    }

    public override void OnDestroyView()
    {
      base.OnDestroyView();
    }

    private void FindViews(View view)
    {
      _timer1OtfButton = MainView.FindViewById<Views.TrimmerButton>(Resource.Id.Timer1SettingsOft);
      _timer2OtfButton = MainView.FindViewById<Views.TrimmerButton>(Resource.Id.Timer2SettingsOft);
      _timer3OtfButton = MainView.FindViewById<Views.TrimmerButton>(Resource.Id.Timer3SettingsOft);
      _timer1OtfGroup = view.FindViewById<RadioGroup>(Resource.Id.Timer1SettingsGroup);
      _timer2OtfGroup = view.FindViewById<RadioGroup>(Resource.Id.Timer2SettingsGroup);
      _timer3OtfGroup = view.FindViewById<RadioGroup>(Resource.Id.Timer3SettingsGroup);
    }

    private void ApplySettings()
    {
      _updateInProgress = true;
      _timer1OtfButton.SelectedTrimmer = ViewModel.CurrentModel.Timer1Settings.OtfButton;
      _timer2OtfButton.SelectedTrimmer = ViewModel.CurrentModel.Timer2Settings.OtfButton;
      _timer3OtfButton.SelectedTrimmer = ViewModel.CurrentModel.Timer3Settings.OtfButton;
      // The radio index is the TimerType value cast to int, so each group's buttons must be
      // ordered to match the enum values.
      Common.Utils.SetGroupSelectedIndex(_timer1OtfGroup, (int)ViewModel.CurrentModel.Timer1Settings.Type);
      Common.Utils.SetGroupSelectedIndex(_timer2OtfGroup, (int)ViewModel.CurrentModel.Timer2Settings.Type);
      Common.Utils.SetGroupSelectedIndex(_timer3OtfGroup, (int)ViewModel.CurrentModel.Timer3Settings.Type);
      _updateInProgress = false;
    }

    private void RegisterEventHandlers()
    {
      _timer1OtfButton.SelectedTrimmerChanged += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer1Settings.OtfButton = _timer1OtfButton.SelectedTrimmer;
        // Reapplies all timer controls, presumably so the other buttons reflect the change. The
        // guard flag keeps this from recursing.
        ApplySettings();
      };

      _timer2OtfButton.SelectedTrimmerChanged += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer2Settings.OtfButton = _timer2OtfButton.SelectedTrimmer;
        ApplySettings();
      };

      _timer3OtfButton.SelectedTrimmerChanged += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer3Settings.OtfButton = _timer3OtfButton.SelectedTrimmer;
        ApplySettings();
      };

      // Inverse of the cast in ApplySettings: the checked position is cast straight to TimerType.
      // Unlike the trimmer handlers, these do not call ApplySettings afterwards.
      _timer1OtfGroup.CheckedChange += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer1Settings.Type = (TimerType)Common.Utils.GetGroupSelectedIndex(_timer1OtfGroup);
      };

      _timer2OtfGroup.CheckedChange += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer2Settings.Type = (TimerType)Common.Utils.GetGroupSelectedIndex(_timer2OtfGroup);
      };

      _timer3OtfGroup.CheckedChange += (sender, args) =>
      {
        if (_updateInProgress)
        {
          return;
        }

        ViewModel.CurrentModel.Timer3Settings.Type = (TimerType)Common.Utils.GetGroupSelectedIndex(_timer3OtfGroup);
      };
    }

    private void InitializeTimeTextInputs(View view)
    {
      InitializeTimeTextInput(view, 0,
          Resource.Id.SetupTimersTimer1Minutes,
          Resource.Id.SetupTimersTimer1Seconds,
          ViewModel.Settings.CurrentModel.Timer1Settings);
      InitializeTimeTextInput(view, 1,
          Resource.Id.SetupTimersTimer2Minutes,
          Resource.Id.SetupTimersTimer2Seconds,
          ViewModel.Settings.CurrentModel.Timer2Settings);
      InitializeTimeTextInput(view, 2,
          Resource.Id.SetupTimersTimer3Minutes,
          Resource.Id.SetupTimersTimer3Seconds,
          ViewModel.Settings.CurrentModel.Timer3Settings);
    }

    private void InitializeTimeTextInput(View view, int index, int minutesId, int secondsId, TimerSettings setting)
    {
      // Kept in arrays indexed 0–2 so the Done handlers and OnStop can reach the pair for a timer
      // by its index.
      _editMinutes[index] = view.FindViewById<EditText>(minutesId);
      _editSeconds[index] = view.FindViewById<EditText>(secondsId);

      // Minutes are total minutes, so durations of an hour or more stay in this field; e.g. 75 s
      // shows 1 and 15.
      int timerMinutes = (int)(setting.Duration.TotalSeconds / 60);
      _editMinutes[index].SetText(timerMinutes.ToString(), TextView.BufferType.Normal);
      // Losing focus only tidies the displayed text; the model is not updated until
      // ParseTimeTextInputs runs.
      _editMinutes[index].FocusChange += (s, e) =>
      {
        if (!e.HasFocus)
        {
          ClampTimeInputs(_editMinutes[index], _editSeconds[index]);
        }
      };
      // The range filter bounds each field, but a typed seconds value still needs ClampTimeInputs
      // to normalise the pair.
      _editMinutes[index].SetFilters(new Android.Text.IInputFilter[] { new NumericRangeInputFilter(0, 599) });
      // The lambda captures index, so each field commits only its own timer.
      _editMinutes[index].EditorAction += (s, args) =>
      {
        if (args.ActionId == Android.Views.InputMethods.ImeAction.Done)
        {
          ParseTimeTextInputs(index);
          // Left unhandled so the default Done behaviour (closing the keyboard) still happens.
          args.Handled = false;
        }
      };

      // Only the seconds component (0–59) is shown, which pairs with the total minutes above to
      // give the whole duration.
      _editSeconds[index].SetText(setting.Duration.Seconds.ToString(), TextView.BufferType.Normal);
      _editSeconds[index].FocusChange += (s, e) =>
      {
        if (!e.HasFocus)
        {
          ClampTimeInputs(_editMinutes[index], _editSeconds[index]);
        }
      };
      _editSeconds[index].SetFilters(new Android.Text.IInputFilter[] { new NumericRangeInputFilter(0, 59) });
      _editSeconds[index].EditorAction += (s, args) =>
      {
        if (args.ActionId == Android.Views.InputMethods.ImeAction.Done)
        {
          ParseTimeTextInputs(index);
          args.Handled = false;
        }
      };
    }

    /// <summary>
    /// Normalises the pair into total seconds, then splits it again. Minutes are capped at 599,
    /// e.g. 2 min + 75 s becomes 3:15. Unparseable seconds count as 0; unparseable minutes leave
    /// both fields untouched.
    /// </summary>
    private void ClampTimeInputs(EditText minutesEdit, EditText secondsEdit)
    {
      int txtSeconds = 0;
      if (!int.TryParse(secondsEdit.Text, out txtSeconds))
      {
        txtSeconds = 0;
      }

      int txtMinutes = 0;
      if (!int.TryParse(minutesEdit.Text, out txtMinutes))
      {
        return;
      }

      // Converts the pair to total seconds before splitting, e.g. 2 and 75 give 195, which becomes
      // 3 minutes and 15 seconds.
      txtSeconds += txtMinutes * 60;

      // When capped at 599, the leftover seconds still keep only the remainder, so overflow past
      // 599:59 is dropped.
      txtMinutes = Math.Min(599, txtSeconds / 60);
      txtSeconds = txtSeconds % 60;

      // Both fields are rewritten even when nothing changed, so stray text such as an unparseable
      // seconds value is replaced with the normalised number.
      secondsEdit.SetText(txtSeconds.ToString(), TextView.BufferType.Normal);
      minutesEdit.SetText(txtMinutes.ToString(), TextView.BufferType.Normal);
    }

    private void WireConfirmButtonEvents(View view)
    {
      Button resetTotalDriveTime = view.FindViewById<Button>(Resource.Id.SetupTimersResetTotalDriveTime);
      Button resetModelDriveTime = view.FindViewById<Button>(Resource.Id.SetupTimersResetModelDriveTime);

      // The reset call is wrapped in a lambda so it runs only from the dialog's Yes path, never on
      // the click itself.
      resetTotalDriveTime.Click += (s, e) =>
      {
        HandleConfirmButtonClicked(Resource.String.DashboardSetupTimersResetTotalDriveTime, () => { _totalTimer.ResetTotalDriveTime(); });
      };

      resetModelDriveTime.Click += (s, e) =>
      {
        HandleConfirmButtonClicked(Resource.String.DashboardSetupTimersResetModelDriveTime, () => { _totalTimer.ResetModelDriveTime(); });
      };
    }

    /// <summary>
    /// Maps a Done key from field pair 0–2 to the matching timer settings; any other index does
    /// nothing.
    /// </summary>
    private void ParseTimeTextInputs(int index)
    {
      switch (index)
      {
        case 0:
          ParseTimeTextInputs(0, ViewModel.Settings.CurrentModel.Timer1Settings);
          break;

        case 1:
          ParseTimeTextInputs(1, ViewModel.Settings.CurrentModel.Timer2Settings);
          break;

        case 2:
          ParseTimeTextInputs(2, ViewModel.Settings.CurrentModel.Timer3Settings);
          break;

        default:
          break;
      };
    }

    /// <summary>
    /// Commits all three timers even if Done was never pressed, before the base stop logic runs.
    /// </summary>
    public override void OnStop()
    {
      // Each timer is clamped and parsed in turn, so an unfinished edit in any field is committed.
      ParseTimeTextInputs(0, ViewModel.Settings.CurrentModel.Timer1Settings);
      ParseTimeTextInputs(1, ViewModel.Settings.CurrentModel.Timer2Settings);
      ParseTimeTextInputs(2, ViewModel.Settings.CurrentModel.Timer3Settings);

      base.OnStop();
    }

    /// <summary>
    /// Falls back to the stored duration's minutes or seconds if a field still fails to parse, e.g.
    /// when left empty.
    /// </summary>
    private void ParseTimeTextInputs(int editIndex, TimerSettings settings)
    {
      // Clamps first so the text parsed below is already a normalised minutes/seconds pair.
      ClampTimeInputs(_editMinutes[editIndex], _editSeconds[editIndex]);

      TimeSpan time = settings.Duration;
      int minutes = 0;
      if (!int.TryParse(_editMinutes[editIndex].Text, out minutes))
      {
        minutes = (int)time.TotalMinutes;
      }

      int seconds = 0;
      if (!int.TryParse(_editSeconds[editIndex].Text, out seconds))
      {
        seconds = time.Seconds;
      }

      // TimeSpan carries minutes past 59 into hours, e.g. 75 minutes and 15 seconds becomes
      // 1:15:15; InitializeTimeTextInput shows it back as 75 because it divides TotalSeconds by
      // 60.
      settings.Duration = new TimeSpan(0, minutes, seconds);
    }

    /// <summary>
    /// Runs the action only when the user confirms with Yes; cancelling or dismissing does nothing.
    /// </summary>
    private void HandleConfirmButtonClicked(int messageId, Action action)
    {
      // Message and button labels are resource ids, not text.
      var fragment = new DialogYesNoFragment
      {
        Message = messageId,
        YesButtonText = Resource.String.DialogOkButton,
        NoButtonText = Resource.String.DialogCancelButton
      };
      fragment.Dismissed += x =>
      {
        if (x.Result == DialogResult.Yes)
        {
          action();
        }
      };
      // Shown through FragmentManager; the Dismissed handler above decides whether the action
      // runs.
      fragment.Show(this.FragmentManager, "ConfirmationDialog");
    }
  }
}
