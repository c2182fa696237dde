/*
 * Base for the app's fragments. It resolves one view model per created view from IoC, initializes
 * it from the JSON given to the constructor and logs lifecycle steps. On resume it locates a
 * scroll container in MainView, hooks footer Back/Home and the hardware trimmer buttons for
 * scrolling and a launch shortcut, and it unhooks them in OnDestroyView. Subclasses must call
 * base.OnCreateView first, which returns null, and then assign MainView before OnResume, since the
 * scroll lookup searches MainView. Navigation helpers forward to MainActivity and do nothing when
 * detached.
 */
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using PritaRen.Core;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Fragments;
using PritaRen.UI.Views;
using System.Text.Json;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Hooks for code that adds or removes fragments; the base implementations only log.
    /// </summary>
    public interface IFragmentBase
    {
        void AddingFragment();
        void RemovingFragment();
    }

    public abstract class PritaRenFragmentBase<TViewModel> : Fragment, IFragmentBase where TViewModel : PritaRenViewModel
    {
        /// <summary>
        /// Resolved when the fragment is constructed; read by the trimmer handler for the current
        /// model's launch settings.
        /// </summary>
        private SystemSettings _settings = IoC.Resolve<SystemSettings>();

        private string _jsonParams;

        int _ID = new Random().Next(1, 999);

        public PritaRenFragmentBase(string jsonParams)
        {
            this._jsonParams = jsonParams;
        }

        /// <summary>
        /// Override to return false to silence lifecycle logging. AddingFragment and
        /// RemovingFragment log regardless.
        /// </summary>
        protected virtual bool logFragmentCycle { get { return true; } }

        // We initialize the ViewModel in the onCreateView for each fragment, rather than in the constructor.
        public TViewModel ViewModel { get; set; }
        protected void LoadViewModel()
        {
            this.ViewModel = IoC.Resolve<TViewModel>();
        }

        public virtual void AddingFragment()
        {
            SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".AddingFragment");
        }

        public virtual void RemovingFragment()
        {
            SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".RemovingFragment");
        }

        /// <summary>
        /// True once GetScrollLayout has found either container. OnDestroyView nulls both, so a
        /// view with neither layout repeats the lookup on every resume.
        /// </summary>
        private bool ScrollInitialized
        {
            get
            {
                return _scrollFooterLayout != null || _scrollLayout != null;
            }
        }

        protected Android.Views.View MainView { get; set; }
        private ScrollableVerticalFooterLayout _scrollFooterLayout;
        private Android.Widget.ScrollView _scrollLayout;

        /// <summary>
        /// Trimmer names are loaded first because they need Resources. The view model is then
        /// resolved and initialized from the stored JSON.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            SetupTrimmerNames();
            LoadViewModel();
            ViewModel.InitFromBundle(_jsonParams);

            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnCreateView");
            }
            return null;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnResume");
            }

            ViewModel?.OnViewShowing();

            if (ScrollInitialized == false)
            {
                GetScrollLayout();
            }

            // Removing before adding keeps exactly one subscription across repeated resumes.
            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
            ViewModel.MonitorStatus.TrimmerClicked += HandleTrimmerClicked;
        }


        public override void OnPause()
        {
            base.OnPause();
            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnPause");
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnStart");
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnStop");
            }
        }

        private void GetScrollLayout()
        {
            // The footer layout is preferred; a plain ScrollView is looked up only when it is
            // absent. The remove-then-add pattern again prevents duplicate handlers.
            _scrollFooterLayout = MainView?.FindViewById<ScrollableVerticalFooterLayout>(Resource.Id.BaseScrollLayout);
            if (_scrollFooterLayout != null)
            {
                _scrollFooterLayout.BackClicked -= ScrollFooterLayout_BackClicked;
                _scrollFooterLayout.BackClicked += ScrollFooterLayout_BackClicked;
                _scrollFooterLayout.HomeClicked -= ScrollFooterLayout_HomeClicked;
                _scrollFooterLayout.HomeClicked += ScrollFooterLayout_HomeClicked;
            }
            else
            {
                _scrollLayout = MainView?.FindViewById<Android.Widget.ScrollView>(Resource.Id.ScrollLayout);
            }
        }

        private void ScrollFooterLayout_HomeClicked(object? sender, EventArgs e)
        {
            this.ShowDashboardPage(DashboardPage.Overlay);
        }

        private void ScrollFooterLayout_BackClicked(object? sender, EventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// The footer layout jumps at once, while the ScrollView animates. Nothing happens if
        /// neither was found.
        /// </summary>
        private void Scroll(int dx, int dy)
        {
            if (_scrollFooterLayout != null)
            {
                _scrollFooterLayout.ScrollBy(dx, dy);
            }
            else if (_scrollLayout != null)
            {
                _scrollLayout.SmoothScrollBy(dx, dy);
            }
        }

        /// <summary>
        /// Only push-down events are acted on. Scrolling is posted to the application's
        /// synchronization context so that the view is touched on the UI thread.
        /// </summary>
        private void HandleTrimmerClicked(object? sender, ClickEventArgs e)
        {
            if (e.ClickType == ClickType.ButtonPushDown)
            {
                // Handle UI Stuff
                if (ScrollInitialized)
                {
                    if (e.Trimmer == Core.Models.Trimmer.OTF_OTF04_BUTTON)
                    {
                        Android.App.Application.SynchronizationContext!.Post((o) =>
                        {
                            // The fourth button moves by +50 and the third by -50 pixels, as on
                            // the dashboard pages.
                            Scroll(0, 50);
                        }, null);
                    }
                    else if (e.Trimmer == Core.Models.Trimmer.OTF_OTF03_BUTTON)
                    {
                        Android.App.Application.SynchronizationContext!.Post((o) =>
                        {
                            Scroll(0, -50);
                        }, null);
                    }
                }

                // Handle monitor trimmer tasks
                var vehicle = _settings.CurrentModel;
                try
                {
                    var launch = vehicle.LaunchSettings;
                    // Test for jump active, then test for the start OTF button and confirm the button matches
                    if (launch.JumpActive && launch.StartOtfButton != Core.Models.Trimmer.None && launch.StartOtfButton == e.Trimmer)
                    {
                        this.ShowDashboardPage(DashboardPage.GForceMeter);
                    }
                }
                catch (Exception ex)
                {
                    // ignore errors getting launch button or overide page properties
                }
            }
        }

        /// <summary>
        /// The view model is told it is hiding before the handlers are detached. The layout
        /// references are cleared so that the next view repeats the lookup.
        /// </summary>
        public override void OnDestroyView()
        {
            ViewModel.OnViewHiding();
            if (ScrollInitialized)
            {
                if (_scrollFooterLayout != null)
                {
                    _scrollFooterLayout.BackClicked -= ScrollFooterLayout_BackClicked;
                    _scrollFooterLayout.HomeClicked -= ScrollFooterLayout_HomeClicked;
                }
                _scrollFooterLayout = null;
                _scrollLayout = null;
            }

            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;

            base.OnDestroyView();
            if (logFragmentCycle)
            {
                SollazaLogger.WriteLine("FRAGMENT: " + this.Class.SimpleName + ".OnDestroyView");
            }
        }

        protected void ShowNotYetImplementedDialog()
        {
            var dialog = new DialogYesNoFragment()
            {
                Message = Resource.String.NotYetImplementedDialogMessage,
                YesButtonText = Resource.String.DialogOkButton
            };
            dialog.Show(this.Activity.SupportFragmentManager, "SettingsDialog");
        }

        /// <summary>
        /// Returns false when the fragment is not attached to an activity; otherwise returns
        /// MainActivity's result.
        /// </summary>
        protected virtual bool ShowFragment(FragmentId fragId, string jsonArgs = null)
        {
            MainActivity? activity = (MainActivity?)Activity;
            if (activity == null)
            {
                return false;
            }
            return activity.ShowFragment(fragId, jsonArgs);
        }

        protected void GoBack()
        {
            MainActivity? activity = (MainActivity?)Activity;
            if (activity == null)
            {
                return;
            }
            activity.GoBack();
        }

        protected void ShowDashboardPage(Core.Models.DashboardPage action)
        {
            MainActivity? activity = (MainActivity?)Activity;
            if (activity == null)
            {
                return;
            }
            activity.ShowDashboardPage(action);
        }

        protected void ShowModelSetup(Core.ViewModels.SetupMode mode)
        {
            MainActivity? activity = (MainActivity?)Activity;
            if (activity == null)
            {
                return;
            }
            activity.ShowModelSetup(mode);
        }




        /// <summary>
        /// Parallel arrays: entry i of the resource array must name the enum value at position i of
        /// Enum.GetValues, which is sorted by unsigned magnitude of the values.
        /// </summary>
        string[] _trimmerNames;
        Array _trimmers;
        protected void SetupTrimmerNames()
        {
            // Cache Trimmer Names and Array
            _trimmerNames = Resources.GetStringArray(Resource.Array.TrimmerNames);
            _trimmers = Enum.GetValues(typeof(Core.Models.Trimmer));
        }

        /// <summary>
        /// Must run after SetupTrimmerNames. The linear search finds the value's position, and the
        /// resource name at that position is cut at the first " (" when it appears after the start,
        /// so "Trim 3 (Left)" gives "Trim 3". A value not defined in the enum falls back to its
        /// ToString text.
        /// </summary>
        protected string GetTrimmerName(Core.Models.Trimmer trimmer)
        {
            var index = -1;
            for (var i = 0; i < _trimmers.Length; i++)
            {
                if ((Core.Models.Trimmer)_trimmers.GetValue(i) == trimmer)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                var name = _trimmerNames[index];
                var parenIndex = name.IndexOf(" (");
                if (parenIndex > 0)
                {
                    return name.Substring(0, parenIndex);
                }
                return name;
            }
            return $"{trimmer}";
        }
    }
}
