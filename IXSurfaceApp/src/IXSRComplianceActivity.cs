using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Views;

namespace IXSurfaceApp
{
	[Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class IXSRComplianceActivity : PritaRenActivity<GenericViewModel>
    {
		private DropDown _regionSpinner;
		private DropDown _modeSpinner;
		private DropDown _antennaSpinner;
		private DropDown _protocolSpinner;
		private LinearLayout _antennaLayout, _protocolLayout;
		private Button _quitButton;

		private ICPService _cp;

		private bool _inUpdate;

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			LoadAndSetTheme();
			SetContentView(Resource.Layout.activity_ix_sr_compliance);
		}

		protected override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);

			UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

			_cp = Globals.IoC.Resolve<ICPService>();

			FindViews();

			SetupDropdowns();

			RegisterEventHandlers();

			SetDefaults();

			// Compliance mode is switched on only after the defaults have been sent.
			EnableComplianceRFMode(true);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void FindViews()
		{
			_regionSpinner = FindViewById<DropDown>(Resource.Id.region_spinner);
			_modeSpinner = FindViewById<DropDown>(Resource.Id.command_spinner);
			_antennaSpinner = FindViewById<DropDown>(Resource.Id.antenna_spinner);
			_protocolSpinner = FindViewById<DropDown>(Resource.Id.protocol_spinner);
			_antennaLayout = FindViewById<LinearLayout>(Resource.Id.antenna_layout);
			_protocolLayout = FindViewById<LinearLayout>(Resource.Id.protocol_layout);
			_quitButton = FindViewById<Button>(Resource.Id.btnQuit);
		}

		private void SetupDropdowns()
		{
			// Each value is the byte passed to the radio service; handlers cast it with (byte), so
			// values must stay within 0 to 255.
			var regionOptions = new Dictionary<string, int>
			{
				{ "US-247", 0 },
				{ "EU-328", 1 }
			};
			_regionSpinner.SetOptions(regionOptions, true);

			// The values do not follow list order, and 255 is the RF OFF entry.
			var modeOptions = new Dictionary<string, int>
			{
				{ "RF OFF", 255 },
				{ "Low Ch DSMR/11", 19 },
				{ "Mid Ch DSMR/11", 20 },
				{ "High Ch DSMR/11", 21 },
				{ "Low Ch DSMR/5.5", 22 },
				{ "Mid Ch DSMR/5.5", 23 },
				{ "High Ch DSMR/5.5", 24 },
				{ "Low Ch DSM2/16.5", 16 },
				{ "Mid Ch DSM2/16.5", 17 },
				{ "High Ch DSM2/16.5", 18 },
				{ "Hopping DSMR/11", 26 },
				{ "Hopping DSMR/5.5", 27 },
				{ "MAC DSM2/16.5", 25 },
				{ "Low Ch Rx", 61 },
				{ "Mid Ch Rx", 62 },
				{ "High Ch Rx", 63 }
			};
			_modeSpinner.SetOptions(modeOptions, true);

			// Antenna values 1 and 2 pick a single antenna; 3 selects both.
			var antennaOptions = new Dictionary<string, int>
			{
				{ "Both Antennas", 3 },
				{ "A Only", 1 },
				{ "B Only", 2 }
			};
			_antennaSpinner.SetOptions(antennaOptions, true);

			var protocolOptions = new Dictionary<string, int>
			{
				{ "Air", 0 },
				{ "Surface", 1 }
			};
			_protocolSpinner.SetOptions(protocolOptions, true);
		}

		private void RegisterEventHandlers()
		{
			_regionSpinner.ItemSelected += (sender, args) =>
			{
				// Suppresses the hardware call while SetDefaults drives the selections, since
				// SetDefaults already sends each value once itself.
				if (_inUpdate) return;
				var region = (byte)_regionSpinner.SelectedItem.Value;
				SetRegion(region);
			};

			_modeSpinner.ItemSelected += (sender, args) =>
			{
				if (_inUpdate) return;
				var cmd = (byte)_modeSpinner.SelectedItem.Value;
				SetCommand(cmd);
			};

			_antennaSpinner.ItemSelected += (sender, args) =>
			{
				if (_inUpdate) return;
				var value = (byte)_antennaSpinner.SelectedItem.Value;
				SetAntenna(value);
			};

			// This handler has no _inUpdate guard, so a selection event raised during SetDefaults
			// can send the protocol a second time.
			_protocolSpinner.ItemSelected += (sender, args) =>
			{
				var value = (byte)_protocolSpinner.SelectedItem.Value;
				SetProtocol(value);
			};

			_quitButton.Click += (s, a) =>
			{
				this.Finish();
			};
		}

		/// <summary>
		/// Selects and sends region, mode, antenna and protocol with _inUpdate set, so handlers
		/// fired by the selections send nothing more. Mode starts at 255 (RF OFF), so the test does
		/// not start transmitting by itself.
		/// </summary>
		private void SetDefaults()
		{
			_inUpdate = true;
			_regionSpinner.SetSelectedItem(1, true);		// EU (328 MHz)
			SetRegion(1);
			_modeSpinner.SetSelectedItem(255, true);    // RF Off
			SetCommand(255);
			_antennaSpinner.SetSelectedItem(1, true); // A Antenna Only
			SetAntenna(1);
			_protocolSpinner.SetSelectedItem(1, true); // Surface Only
			SetProtocol(1);

			_inUpdate = false;
		}

		/// <summary>
		/// True sends 1 and false sends 0; nothing here calls it with false.
		/// </summary>
		private void EnableComplianceRFMode(bool enable)
		{
			var value = enable ? (byte)1 : (byte)0;

			// With no ICPService resolved, every compliance call does nothing.
			_cp?.SetComplianceMode(value);
		}

		private void SetRegion(byte region)
		{
			_cp?.SetComplianceRegion(region);
		}

		private void SetCommand(byte cmd)
		{
			_cp?.SetComplianceCommand(cmd);
		}

		private void SetAntenna(byte value)
		{
			_cp?.SetComplianceAntenna(value);
		}

		private void SetProtocol(byte value)
		{
			_cp?.SetComplianceProtocol(value);
		}
	}
}
