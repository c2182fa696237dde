/*
 * Shows the second overlay page as a fixed layout. The view model is resolved by the base class,
 * and the parameterless constructor supplies an empty JSON object as its parameters.
 */
using Android.Views;
using AndroidX.Fragment.App;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Fragments
{
    public class OverlayPageTwoFragment : PritaRenFragmentBase<OverlayPageTwoViewModel>
    {
        public OverlayPageTwoFragment(string jsonParams) : base(jsonParams)
        {
        }

        public OverlayPageTwoFragment() : base("{}")
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.OverlayPageTwoFragment, null);

            return MainView;
        }
    }
}
