/*
 * Shows a static introduction screen for the Bluetooth flow. The view is inflated from a layout
 * with no data bound to it, and the fragment uses the shared fragment base with the Bluetooth view
 * model.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.BluetoothIntroFragment")]
    public class BluetoothIntroFragment : PritaRenFragmentBase<BluetoothViewModel>
    {
        public BluetoothIntroFragment() : base("{}")
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated without a parent; the fragment framework attaches the returned view to the
            // container.
            MainView = inflater.Inflate(Resource.Layout.BluetoothIntroFragment, null);

            return MainView;
        }
    }
}
