/*
 * Lists the view model's gauge panels as one styled button each, with a spacer and a flipped
 * gradient image between neighbours, and lets the user add or edit panels. OnCreateView inflates
 * the layout, wires the add button and builds the list. The add button either appends a new
 * panel's button or, once the view model refuses more panels, shows a limit dialog. Tapping a
 * panel button records that panel as the one being edited and opens the gauge setup screen.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.SetupTelemetryGaugesFragment")]
    public class SetupTelemetryGaugesFragment : PritaRenFragmentBase<SetupTelemetryGaugesViewModel>
    {
        private LinearLayout _gaugesList;
        private Button _addButton;
        /// <summary>
        /// Resource text given as the name of each panel created through the add button; read once
        /// per view creation.
        /// </summary>
        private string _defaultTitle;

        public SetupTelemetryGaugesFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SetupTelemetryGauges, null);
            _addButton = MainView.FindViewById<Button>(Resource.Id.PanelsAddNew);
            _defaultTitle = Resources.GetString(Resource.String.GaugePanel);
            WireViewModelEvents();
            ShowGauges();
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ClearViewModelEvents();
        }

        void WireViewModelEvents()
        {
            // Removing first means a repeated call leaves one subscription rather than firing the
            // handler twice per click.
            ClearViewModelEvents();
            _addButton.Click += HandleAddNewClicked;
        }

        void ClearViewModelEvents()
        {
            _addButton.Click -= HandleAddNewClicked;
        }

        void ShowGauges()
        {
            _gaugesList = MainView.FindViewById<LinearLayout>(Resource.Id.PanelsList);
            int i = 0;
            foreach (var panel in ViewModel.Panels)
            {
                // The post-increment tests the old count, so only the first panel has no bar
                // before it; three panels give button, bar, button, bar, button.
                if (i++ > 0)
                    AddGradientBar(_gaugesList);
                var v = CreateButtonView(panel);
                _gaugesList.AddView(v);
            }
        }

        Button CreateButtonView(TelemetryPanel<SensorGaugeModel> panel)
        {
            // Enabled panels get the normal change style and disabled ones the inactive style,
            // chosen once when the button is built.
            Button b = new Button(MainView.Context, null, 0, panel.Enabled ? Resource.Style.PritaRen_Widgets_Button_Change : Resource.Style.PritaRen_Widgets_Button_Change_Inactive);

            var p = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            p.SetMargins(20, 0, 20, 0);
            b.LayoutParameters = p;
            b.SetPadding(35, 0, 0, 0);
            var tag = new PanelTag { Panel = panel };
            b.SetText(panel.Name, TextView.BufferType.Normal);
            // The lambda captures this panel, so each button opens its own panel.
            b.Click += (s, e) => { EditPanelCommand(panel); };
            b.Tag = tag;
            return b;
        }

        void AddGradientBar(LinearLayout group)
        {
            var space = new Space(MainView.Context);
            // Layout sizes here are in pixels, so the spacer above the bar is 14 pixels tall.
            space.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 14);
            group.AddView(space);
            var img = new ImageView(MainView.Context);
            img.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            img.Rotation = 180f;
            group.AddView(img);
        }

        void HandleAddNewClicked(object sender, EventArgs e)
        {
            if (ViewModel.CanCreatePanel)
                CreateNewPanel();
            else
                new DialogYesNoFragment { Message = Resource.String.GaugePanelsMaximumReached, YesButtonText = Resource.String.DialogOkButton }.Show(this.FragmentManager, "SettingsDialog");
        }

        void CreateNewPanel()
        {
            var panel = ViewModel.AddPanel(_defaultTitle);
            panel.Resize();

            var v = CreateButtonView(panel);
            // Same separator rule as ShowGauges: a bar only when the list already holds a child,
            // so a first panel added to an empty list gets none.
            if (_gaugesList.ChildCount > 0)
                AddGradientBar(_gaugesList);
            _gaugesList.AddView(v);
        }

        /// <summary>
        /// Derives from Java.Lang.Object because a view's Tag must be a Java object.
        /// </summary>
        class PanelTag: Java.Lang.Object
        {
            public TelemetryPanel<SensorGaugeModel> Panel { get; set; }
        }

        public void EditPanelCommand(TelemetryPanel<SensorGaugeModel> panel)
        {
            // Set before navigating, so the chosen panel is already on the view model when the
            // setup screen is shown.
            ViewModel.EditingPanel = panel;
            ShowFragment(FragmentId.TelemetryGaugeSetup, null);
        }
    }
}
