using Android.Runtime;
using Android.Views;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using static PritaRen.Core.Globals;
using PritaRen.Core.Services;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Display fragment for the SetupRoss page in the SetupSubview.
    /// </summary>
    [Register("pritaren.ui.fragments.SetupRossFragment")]
    public class SetupRossFragment : PritaRenFragmentBase<SetupRossViewModel>
    {
        private TrimmerButton _rossOtfButton;

        /// <summary>
        /// Constructor for the setup ross fragment.
        /// </summary>
        /// <param name="jsonParams">Parameters for the fragment as json.</param>
        public SetupRossFragment(string jsonParams)
            : base(jsonParams)
        {
        }

        /// <summary>
        /// Called when the view is being first created in android.
        /// </summary>
        /// <param name="inflater">inflater to create the view.</param>
        /// <param name="container">container for the view.</param>
        /// <param name="savedInstanceState">saved state object for the view.</param>
        /// <returns>The view object inflated.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            MainView = inflater.Inflate(Resource.Layout.SetupRoss, null);
            _rossOtfButton = MainView.FindViewById<TrimmerButton>(Resource.Id.RossOtfButton);
            _rossOtfButton.SelectedTrimmer = ViewModel.Settings.CurrentModel.RossOtfButton;
            // This handler has no load guard. It is safe only because the stored button is
            // assigned to the control before the handler is subscribed; reversing the two steps
            // would write the value straight back.
            _rossOtfButton.SelectedTrimmerChanged += (sender, args) =>
                {
                    // Writes directly to the current model on every change. The Ross button is one
                    // value per model, not per drive mode.
                    ViewModel.Settings.CurrentModel.RossOtfButton = _rossOtfButton.SelectedTrimmer;
                };
            
            return MainView;
        }

        /// <summary>
        /// Called when the view is being destroyed. Run teardown code.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
    }
}
