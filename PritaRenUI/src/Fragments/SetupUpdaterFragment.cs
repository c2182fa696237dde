/*
 * Shows the CP firmware version from ICPService in a label and opens UpdaterActivity from a
 * button. The label is filled in OnResume rather than OnCreateView, so coming back from the
 * updater shows the version read again.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Activities;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PritaRen.UI.Fragments
{
  [Android.Runtime.Register("pritaren.ui.fragments.SetupUpdaterFragment")]
  public class SetupUpdaterFragment : PritaRenFragmentBase<SetupUpdaterViewModel>
  {
    public SetupUpdaterFragment(string jsonParams) : base(jsonParams) { }

    private Button _cpUpdateButton;
    private TextView _cpVersionLabel;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      base.OnCreateView(inflater, container, savedInstanceState);

      MainView = inflater.Inflate(Resource.Layout.SetupUpdater, null);

      _cpUpdateButton = MainView.FindViewById<Button>(Resource.Id.CpUpdateButton);
      _cpVersionLabel = MainView.FindViewById<TextView>(Resource.Id.cpVersionLabel);

      // The handler is attached once when the view is created and starts a new activity on every
      // click.
      _cpUpdateButton.Click += OnCpUpdateButtonClicked;

      return MainView;
    }

    public override void OnDestroyView()
    {
      base.OnDestroyView();
    }

    /// <summary>
    /// Version is read on every resume, so it refreshes after returning from the updater activity.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      var data = IoC.Resolve<ICPService>().GetVersionData();
      // Minor and build are zero-padded to two digits, e.g. 1, 2, 5 shows "1.02.05".
      _cpVersionLabel.Text = $"CP Version: {data.FirmwareMajor}.{data.FirmwareMinor:D2}.{data.FirmwareBuild:D2}";
    }

    private void OnCpUpdateButtonClicked(object sender, EventArgs args)
    {
      // Starting the activity pauses this fragment; OnResume refreshes the version when the user
      // comes back.
      Activity.StartActivity(typeof(UpdaterActivity));
    }
  }
}
