/*
 * Lists the current model's auxiliary channels as buttons; tapping a non-custom button opens the
 * aux setup screen for that channel. LoadAuxList walks the monitor indexes from 2 up to
 * MonitorCount - 1. Each entry is labeled with its one-based position and the feature description.
 * A spacer and a flipped gradient bar separate neighboring entries.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;
using PritaRen.UI.Activities;
using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;
using Newtonsoft.Json;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.SetupAuxSetupFragment")]
    public class SetupAuxSetupFragment : PritaRenFragmentBase<SetupAuxSetupViewModel>
    {
        /// <summary>
        /// Container that receives the channel buttons and separators.
        /// </summary>
        LinearLayout _auxList;

        public SetupAuxSetupFragment(string jsonParams) : base(jsonParams) { }

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = inflater.Inflate(Resource.Layout.SetupAuxSetup, (ViewGroup)null);

            WireViewModelEvents();

            LoadAuxList();

			return MainView;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			ClearViewModelEvents();
		}

		private void WireViewModelEvents()
		{
			ClearViewModelEvents();
		}

		private void ClearViewModelEvents()
		{
		}

        private void LoadAuxList()
        {
			_auxList = MainView.FindViewById<LinearLayout>(Resource.Id.AuxChannelList);
			var enumerator = new Common.FeatureEnumerator(Resources, ViewModel.CurrentModel, alwaysUseDefault: true);

            int num = 0;

            // Example: with MonitorCount 6, i runs 2..5, giving channel numbers 1..4 and labels
            // "3: ..." through "6: ...". A count of 2 or less adds nothing.
            for (var i = 2; i < ViewModel.CurrentModel.MonitorCount; i++)
            {
                var channelNum = i - 1;
                var isCustom = enumerator.IsFeatureCustom(i, countControls: false);
				var desc = enumerator.GetDescription(i);
				var desc2 = $"{(i + 1)}: {desc}";

				// The post-increment skips the separator before the first button only.
				if (num++ > 0)
                {
                    AddGradientBar(_auxList);
                }
                
                var btn = CreateButtonView(desc2, channelNum, isCustom);

                _auxList.AddView(btn);
            }
        }

        private Button CreateButtonView(string description, int channelNum, bool bIsCustom)
        {
            // Custom features get the inactive style and no click handler, so they cannot be
            // edited here.
            var style = bIsCustom ? Resource.Style.PritaRen_Widgets_Button_Change_Inactive : Resource.Style.PritaRen_Widgets_Button_Change;
			var btnView = new Button(MainView.Context, null, 0, style);
            // -1 and -2 are match-parent width and wrap-content height.
            var layoutParams = new LinearLayout.LayoutParams(-1, -2);
            layoutParams.SetMargins(20, 0, 20, 0);
            btnView.LayoutParameters = layoutParams;
            btnView.SetPadding(35, 0, 0, 0);
            btnView.SetText(description, TextView.BufferType.Normal);

            if (!bIsCustom)
            {
				btnView.Click += (s, e) =>
				{
					EditAuxCommand(channelNum);
				};
            }

			// Records the channel number on the view itself.
			btnView.Tag = new AuxTag() { AuxChannel = channelNum };

            return btnView;
        }

        private void AddGradientBar(LinearLayout group)
        {
			var spaceView = new Space(MainView.Context);
			spaceView.LayoutParameters = new ViewGroup.LayoutParams(-1, 14);
			group.AddView(spaceView);

			var barView = new ImageView(MainView.Context);
            barView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.GradientBar, null));
            // The gradient drawable is shown upside down.
            barView.Rotation = 180;
            group.AddView(barView);
        }

        public void EditAuxCommand(int channelNum)
        {
            var args = new SetupAuxViewModelArgs() { AuxChannelNum = channelNum };

            // The channel number travels as JSON, which becomes the parameter string of the aux
            // screen fragment.
            ShowFragment(FragmentId.SetupAuxScreen, JsonConvert.SerializeObject(args));
        }

        class AuxTag : Java.Lang.Object
        {
            public int AuxChannel { get; set; }
        }
    }
}
