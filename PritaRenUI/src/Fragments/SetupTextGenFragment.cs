using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using System.ComponentModel;

namespace PritaRen.UI.Fragments
{
    [Register("pritaren.ui.fragments.SetupTextGenFragment")]
    public class SetupTextGenFragment : PritaRenFragmentBase<SetupTextGenViewModel>
    {
        private Heading _heading;
        private TextView _lblLine1;
        private TextView _lblLine2;
        private TextView _lblLine3;
        private TextView _lblLine4;
        private TextView _lblLine5;
        private TextView _lblLine6;
        private TextView _lblLine7;
        private TextView _lblLine8;
        private TextView _lblLine9;
        private TextView _lblLine10;
        private TextView _lblLine11;
        private TextView _lblLine12;
        /// <summary>
        /// True only while OnTextGenUpdate is posting, so a call that re-enters during the post
        /// returns at once.
        /// </summary>
        private bool _isInEvent;

        public SetupTextGenFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = inflater.Inflate(Resource.Layout.SetupTextGen, null);
            FindControls(MainView);
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Each id must exist in the SetupTextGen layout, since UpdateUI writes to each of these
        /// thirteen views.
        /// </summary>
        protected void FindControls(View view)
        {
            _heading = view.FindViewById<Heading>(Resource.Id.Heading);
            _lblLine1 = view.FindViewById<TextView>(Resource.Id.lblLine1);
            _lblLine2 = view.FindViewById<TextView>(Resource.Id.lblLine2);
            _lblLine3 = view.FindViewById<TextView>(Resource.Id.lblLine3);
            _lblLine4 = view.FindViewById<TextView>(Resource.Id.lblLine4);
            _lblLine5 = view.FindViewById<TextView>(Resource.Id.lblLine5);
            _lblLine6 = view.FindViewById<TextView>(Resource.Id.lblLine6);
            _lblLine7 = view.FindViewById<TextView>(Resource.Id.lblLine7);
            _lblLine8 = view.FindViewById<TextView>(Resource.Id.lblLine8);
            _lblLine9 = view.FindViewById<TextView>(Resource.Id.lblLine9);
            _lblLine10 = view.FindViewById<TextView>(Resource.Id.lblLine10);
            _lblLine11 = view.FindViewById<TextView>(Resource.Id.lblLine11);
            _lblLine12 = view.FindViewById<TextView>(Resource.Id.lblLine12);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Filling the labels here shows current data at once, before any change event arrives.
            UpdateUI();

            // Removing before adding keeps a single subscription even if OnResume runs twice
            // without OnPause in between.
            ViewModel.MonitorStatus.TetxtGenPropertyChanged -= OnTextGenUpdate;
            ViewModel.MonitorStatus.TetxtGenPropertyChanged += OnTextGenUpdate;
        }

        public override void OnPause()
        {
            base.OnPause();

            // Detached while paused, so a hidden screen gets no refresh posts.
            ViewModel.MonitorStatus.TetxtGenPropertyChanged -= OnTextGenUpdate;
        }

        void OnTextGenUpdate(Object sender, PropertyChangedEventArgs e)
        {
            if (_isInEvent)
                return;

            _isInEvent = true;

            // Posting to the application's synchronization context moves the view updates off
            // whatever thread raised the event.
            Application.SynchronizationContext.Post(_ =>
            {
                UpdateUI();
            }, null);

            // The flag is cleared as soon as the refresh is queued, not after UpdateUI has run.
            _isInEvent = false;
        }

        protected void UpdateUI()
        {
            // Index 0 feeds the heading, and indexes 1 to 12 match the label numbers, so Line(5)
            // goes to _lblLine5.
            _heading.Title = ViewModel.MonitorStatus.TextGenData.Line(0);
            _lblLine1.Text = ViewModel.MonitorStatus.TextGenData.Line(1);
            _lblLine2.Text = ViewModel.MonitorStatus.TextGenData.Line(2);
            _lblLine3.Text = ViewModel.MonitorStatus.TextGenData.Line(3);
            _lblLine4.Text = ViewModel.MonitorStatus.TextGenData.Line(4);
            _lblLine5.Text = ViewModel.MonitorStatus.TextGenData.Line(5);
            _lblLine6.Text = ViewModel.MonitorStatus.TextGenData.Line(6);
            _lblLine7.Text = ViewModel.MonitorStatus.TextGenData.Line(7);
            _lblLine8.Text = ViewModel.MonitorStatus.TextGenData.Line(8);
            _lblLine9.Text = ViewModel.MonitorStatus.TextGenData.Line(9);
            _lblLine10.Text = ViewModel.MonitorStatus.TextGenData.Line(10);
            _lblLine11.Text = ViewModel.MonitorStatus.TextGenData.Line(11);
            _lblLine12.Text = ViewModel.MonitorStatus.TextGenData.Line(12);
        }
    }
}
