/*
 * Edits the current model's drive modes as a vertical list of DriveModeView rows, plus the
 * on-the-fly trimmer button and the spoken drive-mode switch. Row position and SortOrder are kept
 * in step: the child at index i holds SortOrder i + 1, and ToggleAllSortArrows restores that after
 * every add, move or delete. Adding, moving or deleting a row calls ForceDriveModeRefresh with
 * force false; a color or text edit calls it with force true. Dialogs block deleting the last mode
 * and adding past the limit, and warn when a button is chosen while more than two modes exist.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Extensions;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using System;
using System.Linq;

namespace PritaRen.UI.Fragments
{
	[global::Android.Runtime.Register("pritaren.ui.fragments.SetupDriveModesFragment")]
	public class SetupDriveModesFragment : PritaRenFragmentBase<SetupDriveModesViewModel>
	{
		private LinearLayout _driveModesList;
		private TrimmerButton _otfButton;
		/// <summary>
		/// The trimmer selected before the latest change, kept so that the previous choice can be
		/// cleared when the selection moves.
		/// </summary>
		private PritaRen.Core.Models.Trimmer _initialOtfButton;
		private Switch _spokenEnabledSwitch;
		private Button _addNewButton;

		public SetupDriveModesFragment(string jsonParams)
			: base(jsonParams)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = inflater.Inflate(Resource.Layout.SetupDriveModes, null);
			_addNewButton = MainView.FindViewById<Button>(Resource.Id.DriveModesAddNew);

			WireViewModelEvents();
			ShowDriveModes(MainView);
			SetupOtf(MainView);
			SetupSpokenDriveMode(MainView);

			return MainView;
		}

		private void WireViewModelEvents()
		{
			// Unsubscribing first keeps the add button at most one subscription, even if this runs
			// again.
			ClearViewModelEvents();

			_addNewButton.Click += HandleAddNewClicked;

			// Motorcycle vehicles hide the add button, so no modes can be added there.
			if (ViewModel.Settings.CurrentModel.VehicleSupportsMotorcycle)
			{
				_addNewButton.Visibility = ViewStates.Gone;
			}
		}

		public override void OnDestroyView()
		{
			ClearViewModelEvents();
			base.OnDestroyView();
		}

		private void ClearViewModelEvents()
		{
			_addNewButton.Click -= HandleAddNewClicked;
		}

		private void ShowDriveModes(View view)
		{
			_driveModesList = view.FindViewById<LinearLayout>(Resource.Id.DriveModesList);

			// Rows are built in SortOrder, so list positions match SortOrder from the start.
			var orderedModes = ViewModel.DriveModes.OrderBy(x => x.SortOrder);
			{
				foreach (var mode in orderedModes)
				{
					var modeView = new DriveModeView(view.Context, mode);
					AddDriveModeView(modeView);
				}
			}

			ToggleAllSortArrows();
		}

		private void SetupOtf(View view)
		{
			_initialOtfButton = ViewModel.Settings.CurrentModel.DriveModeOtfButton;
			_otfButton = view.FindViewById<TrimmerButton>(Resource.Id.OtfButton);
			_otfButton.SelectedTrimmer = _initialOtfButton;
			_otfButton.SelectedTrimmerChanged += _otfButton_SelectedTrimmerChanged;
		}

		private void _otfButton_SelectedTrimmerChanged(object sender, EventArgs e)
		{
			//Set for VM model
			ViewModel.Settings.CurrentModel.DriveModeOtfButton = _otfButton.SelectedTrimmer;

			//Cleanup/validate for button selections
			if (_initialOtfButton != ViewModel.Settings.CurrentModel.DriveModeOtfButton)
			{
				// Only a previous selection that is a button is cleared from the drive modes.
				if (_initialOtfButton.IsButton())
				{
					ViewModel.ClearDriveModeButton(_initialOtfButton);
				}

				_initialOtfButton = ViewModel.Settings.CurrentModel.DriveModeOtfButton;

				// This only shows a message; it removes no drive modes.
				if (_initialOtfButton.IsButton() && ViewModel.DriveModes.Count > 2)
				{
					var dialog = new DialogYesNoFragment
					{
						Message = Resource.String.DriveModesOnlySupportsTwo,
						YesButtonText = Resource.String.DialogOkButton,
					};

					dialog.Show(FragmentManager, "SettingsDialog");
				}
			}
		}

		private void HandleAddNewClicked(object sender, EventArgs e)
		{
			if (ViewModel.CanAddDriveMode())
			{
				var mode = ViewModel.AddDriveMode();
				// New rows are appended at the end, then renumbered with the rest.
				var modeView = new DriveModeView(Activity, mode);
				AddDriveModeView(modeView);
				ToggleAllSortArrows();
				ViewModel.ForceDriveModeRefresh(force: false);
			}
			else
			{
				var dialog = new DialogYesNoFragment
				{
					Message = Resource.String.DriveModesMaximumReached,
					YesButtonText = Resource.String.DialogOkButton,
				};

				dialog.Show(FragmentManager, "SettingsDialog");
			}
		}

		private void AddDriveModeView(DriveModeView mode)
		{
			mode.SortUpClicked += HandleSortUpClick;
			mode.SortDownClicked += HandleSortDownClick;
			mode.DeleteClicked += HandleDeleteClick;

			mode.ColorChanged += HandleColorOrTextChanged;
			mode.TextChanged += HandleColorOrTextChanged;

			_driveModesList.AddView(mode);
		}

		private void ToggleAllSortArrows()
		{
			// Every child is a DriveModeView, because AddDriveModeView is the only way rows are
			// added. SetSortOrder is called only when a row's number differs.
			for (int i = 0; i < _driveModesList.ChildCount; i++)
			{
				var mode = _driveModesList.GetChildAt(i) as DriveModeView;
				if (mode.DriveMode.SortOrder != i + 1)
					mode.SetSortOrder(i + 1);

				// Passes whether the row is first and whether it is last.
				mode.ToggleSortArrows(i == 0, i == _driveModesList.ChildCount - 1);
			}
		}

		private void HandleSortDownClick(object sender, EventArgs e)
		{
			(sender as DriveModeView).SetSortOrder((sender as DriveModeView).DriveMode.SortOrder + 1);

			// Example: the row at index 1 (SortOrder 2) moving down gets SortOrder 3, so i = 2
			// takes the row below and reinserts it at index 1.
			var i = (sender as DriveModeView).DriveMode.SortOrder - 1;
			var mode = _driveModesList.GetChildAt(i);

			_driveModesList.RemoveViewAt(i);
			_driveModesList.AddView(mode, i - 0 - 1); //index - zero-based list - move down one = 1

			// Renumbering by position clears the moment where two rows share a SortOrder.
			ToggleAllSortArrows();
			ViewModel.ForceDriveModeRefresh(force: false);
		}

		private void HandleSortUpClick(object sender, EventArgs e)
		{
			(sender as DriveModeView).SetSortOrder((sender as DriveModeView).DriveMode.SortOrder - 1);

			// Example: the row at index 2 (SortOrder 3) moving up gets SortOrder 2, so i = 1 takes
			// the row above and reinserts it at index 2, below the clicked row.
			var i = (sender as DriveModeView).DriveMode.SortOrder - 1;
			var mode = _driveModesList.GetChildAt(i);

			_driveModesList.RemoveViewAt(i);
			_driveModesList.AddView(mode, i + 1);

			ToggleAllSortArrows();
			ViewModel.ForceDriveModeRefresh(force: false);
		}

		private void HandleDeleteClick(object sender, EventArgs e)
		{
			// At least one mode must remain, so the last one cannot be deleted.
			if (ViewModel.DriveModes.Count == 1)
			{
				var dialog = new DialogYesNoFragment
				{
					Message = Resource.String.DriveModesMustHaveOne,
					YesButtonText = Resource.String.DialogOkButton,
				};

				dialog.Show(FragmentManager, "SettingsDialog");
				return;
			}

			var dialog1 = new DialogYesNoFragment
			{
				Message = Resource.String.DriveModeDeleteDialogMessage,
				YesButtonText = Resource.String.DialogYesButton,
				NoButtonText = Resource.String.DialogNoButton,
			};

			dialog1.Dismissed += x =>
			{
				if (x.Result == Dialogs.DialogResult.Yes)
				{
					var mode = sender as DriveModeView;
					_driveModesList.RemoveView(mode);

					// Matches by SortOrder, which relies on the list having just been renumbered;
					// Single throws if zero or several modes match.
					var mode1 = ViewModel.DriveModes.Single(m => m.SortOrder == mode.DriveMode.SortOrder);
					ViewModel.RemoveDriveMode(mode1);

					ToggleAllSortArrows();
					ViewModel.ForceDriveModeRefresh(force: false);
				}
			};

			dialog1.Show(FragmentManager, "SettingsDialog");
		}

		private void HandleColorOrTextChanged(object sender, EventArgs e)
		{
			ViewModel.ForceDriveModeRefresh(force: true);
		}

		private void SetupSpokenDriveMode(View view)
		{
			_spokenEnabledSwitch = view.FindViewById<Switch>(Resource.Id.SpokenEnabledSwitch);
			_spokenEnabledSwitch.Checked = ViewModel.Settings.CurrentModel.SpokenDriveModeEnabled;
			// Click fires after the switch has toggled, so Checked already holds the new value.
			_spokenEnabledSwitch.Click += (s, e) =>
			{
				ViewModel.Settings.CurrentModel.SpokenDriveModeEnabled = _spokenEnabledSwitch.Checked;
			};
		}
	}
}
