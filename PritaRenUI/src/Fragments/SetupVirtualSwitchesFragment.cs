/*
 * Lists the view model's virtual switches as VirtualSwitchControl rows separated by flipped
 * gradient bars. Each row's selected position is read from and written to ICPService. Each row
 * carries a VirtualSwitchTag so one shared handler can tell which switch changed. Adding a switch
 * is gated by CanCreateVirtualSwitch, and over the limit a dialog is shown. The configure button
 * on a row stores that switch in the view model and opens the editor fragment.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    public class SetupVirtualSwitchesFragment : PritaRenFragmentBase<SetupVirtualSwitchesViewModel>
    {
        LinearLayout _virtualSwitchesList;
        /// <summary>
        /// Resolved when the fragment is constructed and null-checked before each use, so rows
        /// still appear without the service, just without position sync.
        /// </summary>
        ICPService _cp = IoC.Resolve<ICPService>();
        Button _addButton;
        Button _backButton;
        Button _homeButton;

        public SetupVirtualSwitchesFragment(string jsonParams)
            : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupVirtualSwitches, null);

            _addButton = MainView.FindViewById<Button>(Resource.Id.VirtualSwitchesAddNew);
            _backButton = MainView.FindViewById<Button>(Resource.Id.FooterBackButton);
            // Anonymous handlers on freshly inflated buttons, attached once per view creation.
            _backButton.Click += (sender, args) => GoBack();

            _homeButton = MainView.FindViewById<Button>(Resource.Id.FooterDashboardButton);
            _homeButton.Click += (sender, args) => ShowDashboardPage(DashboardPage.Custom);

            WireViewModelEvents();

            ShowVirtualSwitches();

            return MainView;
            
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ClearViewModelEvents();
        }

        private void WireViewModelEvents()
        {
            // Removing first keeps the add handler from being attached twice if this runs again;
            // removing an unattached handler does nothing.
            ClearViewModelEvents();

            _addButton.Click += HandleAddNewClicked;
        }

        private void ClearViewModelEvents()
        {
            _addButton.Click -= HandleAddNewClicked;
        }

        private void ShowVirtualSwitches()
        {
            // Must run after MainView is inflated. It caches the container that
            // CreateNewVirtualSwitch appends to later.
            _virtualSwitchesList = MainView.FindViewById<LinearLayout>(Resource.Id.VirtualSwitchesList);

            int count = 0;

            // Add one switch control for each virtual switch and a gradient below it
            foreach (var virtualSwitch in ViewModel.VirtualSwitches)
            {
                // Add a gradient under each switch only (except the first one)
                if (count++ > 0)
                    AddGradientBar(_virtualSwitchesList);

                VirtualSwitchControl buttonView = CreateButtonView(virtualSwitch);
                _virtualSwitchesList.AddView(buttonView);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only accepts Java objects.
        /// </summary>
        class VirtualSwitchTag : Java.Lang.Object
        {
            public VirtualSwitch VirtualSwitch { get; set; }
        }

        VirtualSwitchControl CreateButtonView(VirtualSwitch virtualSwitch)
        {
            var view = new VirtualSwitchControl(MainView.Context, null);
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            // Full width with 10-pixel side margins.
            layoutParams.SetMargins(10, 0, 10, 0);
            view.LayoutParameters = layoutParams;

            view.Title = virtualSwitch.ShortName;

            // The lambda captures this row's switch, so the configure click opens the editor for
            // that switch.
            view.ConfigureClicked += (s, e) => EditVirtualSwitchCommand(virtualSwitch);
            view.SelectedPositionChanged += HandleSelectedPositionChanged;

            // Tag the view do we have a reference back to the VS for events
            view.Tag = new VirtualSwitchTag { VirtualSwitch = virtualSwitch };

            if (_cp != null)
            {
                // The initial position comes from the service, keyed by switch ID.
                view.SelectedPosition = _cp.GetVSwitchPosition(virtualSwitch.ID);
            }

            return view;
        }

        void HandleSelectedPositionChanged(object sender, int pos)
        {
            // Events from anything but a tagged VirtualSwitchControl are ignored.
            if (sender is VirtualSwitchControl switchUI == false)
                return;

            if (!(switchUI.Tag is VirtualSwitchTag tag))
                return;

            SollazaLogger.WriteLine($"SELECTED({tag.VirtualSwitch.ID}): POS_{pos}");
            if (_cp != null)
                _cp.SetVSwitchPosition(tag.VirtualSwitch.ID, (byte)pos);
        }

        void AddGradientBar(LinearLayout group)
        {
            var space = new Space(MainView.Context);
            // A 14-pixel spacer precedes each bar, and the bar image is rotated 180 degrees.
            space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
            group.AddView(space);

            var imageView = new ImageView(MainView.Context);
            imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            imageView.Rotation = 180;
            group.AddView(imageView);
        }

        void HandleAddNewClicked(object sender, EventArgs e)
        {
            // At the limit an OK-only dialog is shown and nothing is added.
            if (ViewModel.CanCreateVirtualSwitch)
            {
                CreateNewVirtualSwitch();
            }
            else
            {
                // Show error dialog
                var dialog = new DialogYesNoFragment
                {
                    Message = Resource.String.VirtualSwitchesMaximumReached,
                    YesButtonText = Resource.String.DialogOkButton,
                };

                dialog.Show(FragmentManager, "SettingsDialog");
            }
        }

        void CreateNewVirtualSwitch()
        {
            // it adds a button to the UI after the switch is added in the viewmodel
            var vs = ViewModel.AddVirtualSwitch();
            // The row is created before the bar check but appended after it, so the list matches
            // ShowVirtualSwitches: a bar precedes every row except the first.
            var buttonView = CreateButtonView(vs);

            // Add a gradient bar under the switch if needed
            if (_virtualSwitchesList.ChildCount > 0)
                AddGradientBar(_virtualSwitchesList);

            _virtualSwitchesList.AddView(buttonView);

        }

        public void EditVirtualSwitchCommand(VirtualSwitch virtualSwitch)
        {
            // The editor reads the chosen switch from the shared view model, so it must be set
            // before the fragment is shown.
            ViewModel.EditingVirtualSwitch = virtualSwitch;

            ShowFragment(FragmentId.EditVirtualSwitches);
        }

    }
}
