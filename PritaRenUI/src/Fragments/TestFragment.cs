/*
 * A screen with one button that logs and opens DialogBluetoothTestFragment when tapped. The click
 * handler is attached when the view is created and detached when it is destroyed.
 */
using System;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Fragments
{
    public class TestFragment : PritaRenFragmentBase<TestFragmentViewModel>
    {
        Button _testButton;

        public TestFragment(string jsonParams) : 
            base(jsonParams)
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView =inflater.Inflate(Resource.Layout.TestFragment, null);
            _testButton = MainView.FindViewById<Button>(Resource.Id.TestButton);

            _testButton.Click += HandleTestBtnClicked;

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Detaching here means clicks on a destroyed view no longer reach this fragment.
            _testButton.Click -= HandleTestBtnClicked;
        }

        void HandleTestBtnClicked(object sender, EventArgs e)
        {
            PerformBluetoothTest();
        }

        void PerformBluetoothTest()
        {
            SollazaLogger.WriteLine("Performing Bluetooth Test");

            var dialog = new DialogBluetoothTestFragment();
            // The tag "BluetoothTestDialog" identifies this dialog within FragmentManager.
            dialog.Show(FragmentManager, "BluetoothTestDialog");
        }
    }
}
