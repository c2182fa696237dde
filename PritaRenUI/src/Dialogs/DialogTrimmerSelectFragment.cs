/*
 * Dialog that lets the user pick one Trimmer value, either by tapping on-screen buttons or by
 * operating a control reported through MonitorStatus.TrimmerClicked. The container holds one group
 * per control: a Button plus an optional direction Switch. Group i stands for two enum values, i*2
 * with the switch checked and i*2+1 with it unchecked. Choosing a different control that
 * TrimmerManager reports as already assigned first asks for confirmation, then unassigns the old
 * use before selecting. OK and Cancel both report the current selection, told apart by the result,
 * and OnCreateView's steps must keep their order because highlighting needs the drawables fetched
 * first.
 */
using Android.Graphics.Drawables;
using PritaRen.UI.Common;
using _Microsoft.Android.Resource.Designer;
using Android.OS;
using Android.Views;
using Android.Widget;

using System;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomNavigation;
using PritaRen.UI.Dialogs;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Extensions;
using PritaRen.Core.Services;
using PritaRen.UI.AudioEvents;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
    public class DialogTrimmerSelectEventArgs : DialogResultEventArgs
    {
        /// <summary>
        /// Holds the selected value at close; it is set for both OK and Cancel.
        /// </summary>
        public Trimmer SelectedTrimmer { get; set; }
    }

    public class DialogTrimmerSelectFragment : BaseDialogFragment<DialogTrimmerSelectEventArgs>
    {
        /// <summary>
        /// When false, the direction switch stays hidden even on the selected group.
        /// </summary>
        public bool ShowTrimDirection { get; set; } = true;

        private Trimmer _selectedTrimmer;
        private TrimmerTypes _trimmerTypes;
        private Drawable _selectedBkgnd;
        private Drawable _defaultBkgnd;
		private MonitorStatus _monitor;
		TrimmerManager _trimmerManager;

		public DialogTrimmerSelectFragment(Trimmer selectedTrimmer, TrimmerTypes trimmerTypes)
        {
            _selectedTrimmer = selectedTrimmer;
            _trimmerTypes = trimmerTypes;
            // Resolved once here and used for assignment lookups and unassigning.
            _trimmerManager = IoC.Resolve<TrimmerManager>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogTrimmerSelect, container, false);
            WireUpOkCancelButtons(view);
            FetchDrawables(view);
            WireUpButtons(view);
            LimitTrimmerTypes(view);
			WireUpWiggleSelect();
			return view;
        }

        private void WireUpOkCancelButtons(View view)
        {
			var okButton = view.FindViewById<Button>(Resource.Id.DialogOkButton);
			okButton.Click += (object sender, EventArgs e) =>
			{
				// Carries the selection as it stands, which may differ from the constructor's
				// value.
				DismissAndRaiseEvent(DialogResult.Ok, new DialogTrimmerSelectEventArgs { SelectedTrimmer = _selectedTrimmer });
			};

			// Wire up "Cancel" button
			var cancelButton = view.FindViewById<Button>(Resource.Id.DialogCancelButton);
			cancelButton.Click += (object sender, EventArgs e) =>
			{
				// Cancel also carries the current selection, so callers have to check the result
				// to ignore it.
				DismissAndRaiseEvent(DialogResult.Cancel, new DialogTrimmerSelectEventArgs { SelectedTrimmer = _selectedTrimmer });
			};
        }

        // Fetch our drawables (for selected and non-selected trimmer buttons)
        // Note: the order is important (do this first before you do any "highlighting" of buttons)
        private void FetchDrawables(View view)
        {
            _defaultBkgnd = Resources.GetDrawable(Resource.Drawable.WidgetButtonTrimmerDefault, null);
            // Before any highlighting, the first group's button still has its layout background;
            // that drawable becomes the selected look for every group.
            var btn = (view.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer).GetChildAt(0) as LinearLayout).GetChildAt(0) as Button;
            _selectedBkgnd = btn.Background;
        }

        private void WireUpButtons(View view)
        {
			var btnLayout = view.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer);
            for (int i = 0; i < btnLayout.ChildCount; ++i)
            {
                var btnGroup = btnLayout.GetChildAt(i) as LinearLayout;
                var btn = btnGroup.GetChildAt(0) as Button;
                // Groups whose first child is not a Button are skipped here and in highlighting.
                if (btn != null)
                {
					// The button and the switch share one handler, so flipping the switch
					// reselects the same control with the other direction.
					btn.Click += this.HandleButtonClick;

					var switchBtn = btnGroup.GetChildAt(1) as Switch;
                    if (switchBtn != null)
                    {
                        switchBtn.Click += this.HandleButtonClick;
                    }
                }
            }

            // Shows the value passed to the constructor before any user input.
            HighlightSelectedButton(btnLayout);
        }

        private void LimitTrimmerTypes(View view)
        {
            // With All, every group keeps its layout visibility, including virtual-switch groups
            // regardless of Features.VirtualSwitchesSupported.
            if (_trimmerTypes == TrimmerTypes.All)
            {
                return; // nothing to do here
            }

			var btnLayout = view.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer);
            for (int i = 0; i < btnLayout.ChildCount; ++i)
            {
                var btnGroup = btnLayout.GetChildAt(i) as LinearLayout;
                // Each group is classified by its even value; for example, group 3 is checked as
                // value 6.
                var newTrimmer = (Trimmer)(i * 2);

                if (!_trimmerTypes.HasFlag(TrimmerTypes.All))
                {
                    if (TrimmerHelper.IsTrimmer(newTrimmer) && !_trimmerTypes.HasFlag(TrimmerTypes.Trimmers))
                    {
                        btnGroup.Visibility = ViewStates.Gone;
                    }
                    else if (TrimmerHelper.IsButton(newTrimmer) && !_trimmerTypes.HasFlag(TrimmerTypes.Buttons))
                    {
                        btnGroup.Visibility = ViewStates.Gone;
                    }
                    else if (newTrimmer == Trimmer.Switch && !_trimmerTypes.HasFlag(TrimmerTypes.Switch))
                    {
                        btnGroup.Visibility = ViewStates.Gone;
                    }
                    else if (newTrimmer == Trimmer.Knob && !_trimmerTypes.HasFlag(TrimmerTypes.Knob))
                    {
                        btnGroup.Visibility = ViewStates.Gone;
                    }
                    else if (newTrimmer == Trimmer.DMode && !_trimmerTypes.HasFlag(TrimmerTypes.DMode))
                    {
                        btnGroup.Visibility = ViewStates.Gone;
					}
					else if (TrimmerHelper.IsVirtualSwitch(newTrimmer))
					{
						// Only virtual-switch groups are ever made visible here, and only when the
						// feature is supported and VSwitch is requested. Groups that match no
						// branch keep their layout visibility.
						if (Features.VirtualSwitchesSupported && _trimmerTypes.HasFlag(TrimmerTypes.VSwitch))
						{
							btnGroup.Visibility = ViewStates.Visible;
						}
						else
						{
							btnGroup.Visibility = ViewStates.Gone;
						}
					}
				}
            }
        }

        private void HandleButtonClick(object sender, EventArgs e)
        {
		    // figure out which one was selected
            var btn = sender as View;
            // The sender is either the button or the switch; both sit directly in the group, whose
            // parent is the container.
            var btnGroup = (LinearLayout)btn.Parent;
            var btnGroups = (LinearLayout)btnGroup.Parent;

			// get the new one
			Trimmer newTrimmer = (Trimmer)(btnGroups.IndexOfChild(btnGroup) * 2);

            var switchBtn = btnGroup.GetChildAt(1) as Switch;
            // Groups without a switch always give the even value.
            if (switchBtn != null)
            {
                if (!switchBtn.Checked)
                {
                    // Unchecked selects the odd value: group 3 with its switch off gives 7.
                    newTrimmer += 1;
                }
            }

            TrySetSelectedTrimmer(newTrimmer, btnGroups);
        }

		private void TrySetSelectedTrimmer(Trimmer newTrimmer, LinearLayout parentLayout)
		{
			// Get old trimmer use assignment for this trimmer
			TrimmerUse? oldTrimmerUse = null;
			// Halving maps both directions to one control: 6 and 7 both give 3, so changing
			// direction never prompts.
			bool isSameTrimmer = ((int)newTrimmer / 2) == ((int)_selectedTrimmer / 2); // left or right of the same
			// None and same-control changes skip the conflict lookup and apply at once.
			if ((newTrimmer != Trimmer.None) && !isSameTrimmer)
			{ 
				// Non-null means the chosen value already has a use assigned.
				oldTrimmerUse = _trimmerManager.GetTrimmerAssignment(newTrimmer);
				if (oldTrimmerUse != null)
				{
					// Display a dialog - asking to unassign other trimmer(s)
					var yesNoFragment = new DialogYesNoFragment
					{
						YesButtonText = Resource.String.DialogYesButton,
						NoButtonText = Resource.String.DialogNoButton,
						Message = Resource.String.ConflictingTrimmerAssignmentMessage
					};
					yesNoFragment.Dismissed += (DialogResultEventArgs dismissedArgs) =>
					{
						// Only Yes applies the change; No leaves the previous selection and its
						// highlight untouched.
						if (dismissedArgs.Result == DialogResult.Ok)
						{
							SetSelectedTrimmer(newTrimmer, parentLayout, oldTrimmerUse);
						}
					};
					yesNoFragment.Show(FragmentManager, "ExitDialog");
					// Returns so the selection waits for the answer; the closure keeps newTrimmer
					// and oldTrimmerUse for that moment.
					return;
				}
			}
			SetSelectedTrimmer(newTrimmer, parentLayout, null);
		}

        private void SetSelectedTrimmer(Trimmer newTrimmer, LinearLayout parentLayout, TrimmerUse? oldTrimmerUse)
        {
			if (oldTrimmerUse != null)
			{
				// Unassigned before the selection changes, so the manager no longer records the
				// old use for this value.
				_trimmerManager.UnassignTrimmer(newTrimmer, oldTrimmerUse.Value);
			}

            _selectedTrimmer = newTrimmer;
            HighlightSelectedButton(parentLayout);
		}

        private void HighlightSelectedButton(LinearLayout parentLayout)
        {
            var defColor = Activity.GetColorExt(Resource.Color.Grey50);
            // Integer halving turns the selected value into its group index, so 7 becomes group 3.
            var selectedTrimmer = (int)this._selectedTrimmer / 2;

            for (int i = 0; i < parentLayout.ChildCount; ++i)
            {
                var btnGroup = parentLayout.GetChildAt(i) as LinearLayout;
                var btn = btnGroup.GetChildAt(0) as Button;
                if (btn != null)
                {
                    var switchBtn = btnGroup.GetChildAt(1) as Switch;

                    if (i == selectedTrimmer)
                    {
                        btn.SetTextColor(Activity.GetPrimaryAccentColor());
                        btn.Background = _selectedBkgnd;
                        if (switchBtn != null)
                        {
                            switchBtn.Visibility = ShowTrimDirection ? ViewStates.Visible : ViewStates.Gone;
                            // True for the odd value, so the switch shows checked only for the
                            // even one, mirroring HandleButtonClick.
                            var isClockwise = selectedTrimmer * 2 < (int)this._selectedTrimmer;
                            switchBtn.Checked = !isClockwise;
                        }
                        // Asks the container to treat the selected group's button as its focused
                        // child.
                        parentLayout.RequestChildFocus(btnGroup, btn);
                    }
                    else
                    {
                        btn.SetTextColor(defColor);
                        btn.Background = _defaultBkgnd;
                        if (switchBtn != null)
                        {
                            // Only the selected group ever shows its switch.
                            switchBtn.Visibility = ViewStates.Gone;
                        }
                    }
                }
            }
        }

		private void WireUpWiggleSelect()
		{
			_monitor = IoC.Resolve<MonitorStatus>();
			// Subscribed while the view exists; OnDestroyView removes it.
			_monitor.TrimmerClicked += HandleTrimmerClicked;
		}

		private void HandleTrimmerClicked(object sender, ClickEventArgs e)
		{
            // see if it's a switch, knob or DMode and we've got the proper trimmer types
			if ((e.ClickType == ClickType.Toggle) && (e.Trimmer != Trimmer.Switch))
			{
				return;
			}
			// All admits every kind, as LimitTrimmerTypes treats it.
			bool allTypes = _trimmerTypes.HasFlag(TrimmerTypes.All);
			// Each check below drops events from a kind of control that the requested types
			// exclude, unless All is set.
			if ((e.Trimmer == Trimmer.Knob) && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.Knob))
			{
				return;
			}
			if (TrimmerHelper.IsTrimmer(e.Trimmer) && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.Trimmers))
			{
				return;
			}
			if (TrimmerHelper.IsButton(e.Trimmer) && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.Buttons))
			{
				return;
			}
			if (e.Trimmer == Trimmer.Switch && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.Switch))
			{
				return;
			}
			if (e.Trimmer == Trimmer.DMode && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.DMode))
			{
				return;
            }
			if (TrimmerHelper.IsVirtualSwitch(e.Trimmer) && !allTypes && !_trimmerTypes.HasFlag(TrimmerTypes.VSwitch))
			{
				return;
			}

			// The event may arrive off the UI thread, so the view lookup and selection run on it.
			// The reported value is used as is, including its direction.
			Activity.RunOnUiThread(() =>
			{
				var btnLayout = this.View.FindViewById<LinearLayout>(Resource.Id.ButtonGroupsContainer);
				TrySetSelectedTrimmer(e.Trimmer, btnLayout);
			});
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// Assumes OnCreateView ran, since _monitor is only set there.
			_monitor.TrimmerClicked -= HandleTrimmerClicked;
		}
	}
}
