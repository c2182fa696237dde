using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Views;

namespace IXSurfaceApp
{
    /// <summary>
    /// Service Menu view.
    /// Currently this is how we support the RF region change.
    /// </summary>
    [Activity(Exported = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class IXSRServiceActivity : PritaRenActivity<GenericViewModel>
    {
        private DropDown _regionSpinner;
        private Button _quitButton;

        private ICPService _cp;

        /// <summary>
        /// This is set while the UI is being filled from the CP, so that the programmatic selection
        /// does not write the region back.
        /// </summary>
        private bool _inUpdate;

        /// <summary>
        /// Override hook after ViewModel is available.
        /// Note the ViewModel is bogus for this activity. It helps us fit into the current architecture.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            SetContentView(Resource.Layout.APP_INFO_PAGE);
        }

        /// <summary>
        /// On Create activity hook.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            _cp = Globals.IoC.Resolve<ICPService>();

            FindViews();
            SetupDropdowns();
            RegisterEventHandlers();
            UpdateUI();
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Cache UI element references.
        /// </summary>
        private void FindViews()
        {
            _regionSpinner = FindViewById<DropDown>(Resource.Id.cbRegion);
            _quitButton = FindViewById<Button>(Resource.Id.btnExit);
        }

        private void SetupDropdowns()
        {
            var regionOptions = new Dictionary<string, int>();

            // The values are the region codes sent to the CP: 0 for US/Americas and 1 for EU/Asia.
            regionOptions["US-247"] = 0;
            regionOptions["EU-328"] = 1;
            _regionSpinner.SetOptions(regionOptions, true);
        }

        /// <summary>
        /// Setup event handlers.
        /// </summary>
        private void RegisterEventHandlers()
        {
            _regionSpinner.ItemSelected += (sender, args) =>
            {
                if (_inUpdate)
                    return;

                // The cast to byte assumes that option values stay within 0 to 255.
                var regionId = (byte) _regionSpinner.SelectedItem.Value;

                SetRegion(regionId);
            };

            // When the quit button is clicked, leave these service settings page
            _quitButton.Click += (s, a) =>
            {
                this.Finish();
            };
        }

        private void UpdateUI()
        {
            _inUpdate = true;

            int region = 0;

            if (_cp != null)
            {
                region = _cp.GetSystemRegion();
            }

            // RF Region is 0 for US/Americas 1 for EU/Asia
            var dropDown = region == (byte) 1 ? 1 : 0;

            _regionSpinner.SetSelectedItem(dropDown, true);
            _inUpdate = false;
        }

        private void SetRegion(byte region)
        {
            if (_cp != null)
            {
                _cp.SetSystemRegion(region);
            }
        }
    }
}
