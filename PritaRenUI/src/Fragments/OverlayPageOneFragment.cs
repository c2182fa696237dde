/*
 * Shows the first overlay page as a fixed layout. The base class resolves and initializes
 * OverlayPageOneViewModel before the layout is inflated.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    public class OverlayPageOneFragment : PritaRenFragmentBase<OverlayPageOneViewModel>
    {
        public OverlayPageOneFragment(string jsonParams) : base(jsonParams)
        {
        }

        /// <summary>
        /// Allows creation with no arguments by passing an empty JSON object as the view model
        /// parameters.
        /// </summary>
        public OverlayPageOneFragment() : base("{}")
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.OverlayPageOneFragment, null);

            return MainView;
        }
    }
}
