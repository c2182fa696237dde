/*
 * Lists the view model's mixes as one button per mix, with a spacer and a gradient bar between
 * neighbours. The buttons are styled by whether each mix is enabled. Tapping a mix stores it as
 * the view model's EditingMix and opens the mix detail fragment. The add button either appends a
 * new mix with its own separator or, when the view model refuses, shows a dialog saying the
 * maximum has been reached. Two further buttons open the steering and throttle mix mapping
 * screens.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using System;

namespace PritaRen.UI.Fragments
{
    public class SetupMixesFragment : PritaRenFragmentBase<SetupMixesViewModel>
    {
        public SetupMixesFragment(string jsonParams) : base(jsonParams)
        {
        }

        /// <summary>
        /// A View's Tag must be a Java object, so the Mix is wrapped in this Java.Lang.Object
        /// subclass.
        /// </summary>
        private class MixTag : Java.Lang.Object
        {
            public Mix Mix { get; set; }
        }

        private LinearLayout _mixesList;
        private Button _addButton;
        private Button _steeringMixesButton;
        private Button _throttleMixesButton;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupMixes, null);
            _steeringMixesButton = MainView.FindViewById<Button>(Resource.Id.MixesSteering);
            _throttleMixesButton = MainView.FindViewById<Button>(Resource.Id.MixesThrottle);
            _addButton = MainView.FindViewById<Button>(Resource.Id.MixesAddNew);

            WireViewModelEvents();
            ShowMixes();

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ClearViewModelEvents();
        }

        private void WireViewModelEvents()
        {
            // Removing the handlers first keeps them from being attached twice. In C#, removing a
            // handler that was never attached does nothing.
            ClearViewModelEvents();
            _addButton.Click += HandleAddNewClicked;
            _steeringMixesButton.Click += HandleSteeringMixesBtnClicked;
            _throttleMixesButton.Click += HandleThrottleMixesBtnClicked;
        }

        private void ClearViewModelEvents()
        {
            _addButton.Click -= HandleAddNewClicked;
            _steeringMixesButton.Click -= HandleSteeringMixesBtnClicked;
            _throttleMixesButton.Click -= HandleThrottleMixesBtnClicked;
        }

        private void ShowMixes()
        {
            _mixesList = MainView.FindViewById<LinearLayout>(Resource.Id.MixesList);

            var mixCount = 0;
            foreach (var mix in ViewModel.Mixes)
            {
                // The post-increment means the first mix (count 0) gets no separator, and each
                // later mix is preceded by one.
                if (mixCount++ > 0) AddGradientBar(_mixesList);

                var button = CreateButtonView(mix);
                _mixesList.AddView(button);
            }
        }

        private Android.Widget.Button CreateButtonView(Mix mix)
        {
            // The style is fixed when the button is created, so a later change to Enabled only
            // shows once the list is rebuilt.
            Button button = new Button(MainView.Context, null, 0, mix.Enabled ? Resource.Style.PritaRen_Widgets_Button_Change : Resource.Style.PritaRen_Widgets_Button_Change_Inactive);

            var layoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutParameters.SetMargins(20, 0, 20, 0);
            button.LayoutParameters = layoutParameters;
            button.SetPadding(35, 0, 0, 0);
            button.SetText(mix.Name, TextView.BufferType.Normal);

            button.Click += (s, e) =>
            {
                EditMixCommand(mix);
            };

            button.Tag = new MixTag { Mix = mix };
            return button;
        }

        private void AddGradientBar(LinearLayout group)
        {
            Space space = new Space(this.MainView.Context);
            // A 14-pixel spacer comes before a gradient image rotated 180 degrees, together
            // forming one separator.
            space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);

            group.AddView(space);

            ImageView image = new ImageView(this.MainView.Context);
            image.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            image.Rotation = 180;

            group.AddView(image);
        }

        private void HandleAddNewClicked(object sender, EventArgs e)
        {
            if (ViewModel.CanCreateMix)
            {
                CreateNewMix();
            }
            else
            {

                var dlg = new DialogYesNoFragment
                {
                    Message = Resource.String.MixesMaximumReached,
                   YesButtonText = Resource.String.DialogOkButton
                };

                dlg.Show(this.FragmentManager, "SettingsDialog");
            }
        }

        private void CreateNewMix()
        {
            var newMix = ViewModel.AddMix();
            var button = CreateButtonView(newMix);
            // A separator is added only when the list already holds a child, which keeps the same
            // layout ShowMixes builds.
            if (_mixesList.ChildCount > 0)
            {
                AddGradientBar(_mixesList);
            }
            _mixesList.AddView(button);
        }

        public void EditMixCommand(Mix mix)
        {
            // The mix is stored on the view model before the navigation call.
            ViewModel.EditingMix = mix;
            ShowFragment(FragmentId.SetupMixDetails, null);
        }

        private void HandleSteeringMixesBtnClicked(object sender, EventArgs e)
        {
            ShowFragment(FragmentId.SetupMappingsMixesSteering, null);
        }

        private void HandleThrottleMixesBtnClicked(object sender, EventArgs e)
        {
            ShowFragment(FragmentId.SetupMappingsMixesThrottle, null);
        }
    }
}
