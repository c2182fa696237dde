using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Newtonsoft.Json;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Adapters;
using PritaRen.UI.Common;
using PritaRen.UI.FwdPgm;
using PritaRen.UI.Views;
using System;
using System.Collections.Generic;

namespace PritaRen.UI.FwdPgm
{
	/// <summary>
	/// One line of a page: display modes, prompt and variable IDs, and the value range with its
	/// default and current value. Every field is public and mutable, so GetLineListAdapter and
	/// RefreshUi work on Copy results rather than the page's own instances.
	/// </summary>
	public class STRU_LINE
	{
		public byte occupied;
		public byte modeSigned;
		public byte modeScroll;
		public byte modeOnExit;
		public byte modeUnits;
		public ushort promptID;
		public ushort variableID;
		public int minValue;
		public int maxValue;
		public int defaultValue;
		public int currentValue;
		/// <summary>
		/// Copies member by member. Every field is a value type, so the result shares no state with
		/// the source.
		/// </summary>
		public STRU_LINE Copy()
		{
			STRU_LINE retVal = new STRU_LINE();
			retVal.occupied = occupied;
			retVal.modeSigned = modeSigned;
			retVal.modeScroll = modeScroll;
			retVal.modeOnExit = modeOnExit;
			retVal.modeUnits = modeUnits;
			retVal.promptID = promptID;
			retVal.variableID = variableID;
			retVal.minValue = minValue;
			retVal.maxValue = maxValue;
			retVal.defaultValue = defaultValue;
			retVal.currentValue = currentValue;

			return retVal;
		}
	}

	/// <summary>
	/// One page of up to MAX_LINES_PER_PAGE lines. This activity treats a zero prevPageID,
	/// nextPageID or parentPageID as no such page. The line array is always full length; pageLines
	/// is not used here to trim it.
	/// </summary>
	public class STRU_FWD_PAGE
	{
		public const int MAX_LINES_PER_PAGE = 7;
		public ushort page;
		public ushort pageTitleID;
		public ushort prevPageID;
		public ushort nextPageID;
		public ushort parentPageID;
		public byte pageLines;
		public STRU_LINE[] line = new STRU_LINE[MAX_LINES_PER_PAGE];

		/// <summary>
		/// Fills every slot with a fresh STRU_LINE, so line[i] is never null. GetLineListAdapter
		/// and the Copy calls depend on this.
		/// </summary>
		public STRU_FWD_PAGE()
		{
			for (int i = 0; i < line.Length; i++)
			{
				line[i] = new STRU_LINE();
			}
		}
	}

	[Activity(ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
	public class FwdPgmEditActivity : PritaRenActivity<FwdPgmEditActivityViewModel>
	{
		private const int _activity_Connect = 0;

		private Heading _titleHeading;
		private string _menuTitle;

		private ListView _lineList;
		private LinearLayout _auxAssignLayout;
		private ListView _auxAssignList;
		private RelativeLayout _channelSelectableLayout;
		private TextView _channelLineLabel;
		private TextView _channelLineValue;
		private TextView _inputLineLabel;
		private TrimmerButton _inputLineSwitch;
		/// <summary>
		/// Set by HandleNewPageReceived from the page ID. It decides whether RefreshUi shows the
		/// aux-assign layout or the line list.
		/// </summary>
		private bool _auxAssignActive = false;
		/// <summary>
		/// True while RefreshUi writes the trimmer switch. HandleSelectionChanged then ignores any
		/// change event raised by that programmatic update instead of writing it back into the
		/// model.
		/// </summary>
		private bool _auxInUpdate = false;

		private LinearLayout _NavPrevLayout;
		private FrameLayout _ConnectBtnLayout;
		private LinearLayout _NavNextLayout;
		private Button _BackBtn, _PrevBtn, _ConnectBtn, _NextBtn;

		//Used to indicate the last item that was selected in the main linelist
		//prior to the user pressing on one of the line items, this way when the user
		//returns to this page, the selection will be restored
		private int LastSelected
		{
			get; set;
		} = 0;

		private RelativeLayout _StatusLayout;
		private TextView _StatusText;

		/// <summary>
		/// The setter stores the title even before FindControls has run, and pushes it to the
		/// heading only once the heading exists.
		/// </summary>
		public string MenuTitle
		{
			get { return _menuTitle; }
			set
			{
				_menuTitle = value;
				if (_titleHeading != null)
				{
					_titleHeading.Title = MenuTitle;
					_titleHeading.PostInvalidate();
				}
			}
		}

		/// <summary>
		/// Prev and Next hide with Invisible, so their layout space is kept. ConnectVisible hides
		/// with Gone, so the button collapses.
		/// </summary>
		public bool PrevVisible
		{
			get { return _NavPrevLayout?.Visibility == ViewStates.Visible; }
			set { if (_NavPrevLayout != null) _NavPrevLayout.Visibility = value ? ViewStates.Visible : ViewStates.Invisible; }
		}

		public bool ConnectVisible
		{
			get { return _ConnectBtnLayout?.Visibility == ViewStates.Visible; }
			set { if (_ConnectBtnLayout != null) _ConnectBtnLayout.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
		}

		public bool NextVisible
		{
			get { return _NavNextLayout?.Visibility == ViewStates.Visible; }
			set { if (_NavNextLayout != null) _NavNextLayout.Visibility = value ? ViewStates.Visible : ViewStates.Invisible; }
		}

		private TextView _deviceInfoText;
		private ImageView _graphicImage;
		/// <summary>
		/// A value of -1 means no graphical list is tracked. HandleFieldInfoReceived sets it,
		/// HandleFieldValueUpdated compares against it, and every new page resets it.
		/// </summary>
		private int _graphicalVariableId = -1;
		/// <summary>
		/// Added to a field's current value to form the item number looked up in FwdPgmId2ResMap.
		/// </summary>
		private int _graphicalMinValue = 0;

		public string StatusText
		{
			get { return _StatusText.Text; }
			set { if (_StatusText != null) _StatusText.Text = value; }
		}

		private FwdPgmManager _fwdPgmManager;

		private bool _receiverRebooting = false;


		/// <summary>
		/// The order matters: the content view must be set before FindControls, and the manager
		/// must be resolved before RegisterEventHandlers subscribes to it. The closing call sends a
		/// session request at once, without the user tapping Connect.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

			if (ViewModel != null)
				LoadAndSetTheme();

			SetContentView(Resource.Layout.FwdPgmEditActivity);
			_fwdPgmManager = Core.Globals.IoC.Resolve<FwdPgmManager>();
			FindControls();

			PrevVisible = false;
			NextVisible = false;

			RegisterEventHandlers();

			HandleConnectButtonPress(); // Handle first button press on forwards prog page
		}


		protected override void OnResume()
		{
			base.OnResume();

			RefreshUi();
		}

		/// <summary>
		/// Removes the seven manager subscriptions added in RegisterEventHandlers, so the manager
		/// keeps no handlers bound to a destroyed activity. View click handlers are left in place.
		/// </summary>
		protected override void OnDestroy()
		{
			if (_fwdPgmManager != null)
			{
				_fwdPgmManager.InTimerExpired -= HandleInTimerExpire;
				_fwdPgmManager.OutTimerExpired -= HandleOutTimerExpire;
				_fwdPgmManager.ConnectionEstablished -= HandleConnectionEstablished;
				_fwdPgmManager.ConnectionTerminated -= HandleConnectionTerminated;
				_fwdPgmManager.NewPageReceived -= HandleNewPageReceived;
				_fwdPgmManager.FieldInfoReceived -= HandleFieldInfoReceived;
				_fwdPgmManager.FieldValueUpdated -= HandleFieldValueUpdated;
			}

			base.OnDestroy();
		}

		/// <summary>
		/// Returns null for any index outside the current drive mode's aux features, negatives
		/// included. With 4 features, indices 0 to 3 resolve and 4 returns null.
		/// </summary>
		private AuxSettings GetAuxSettings(int auxFeatureNum)
		{
			AuxSettings retVal = null;

			if (auxFeatureNum >= 0 && auxFeatureNum < ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures.Count)
			{
				retVal = ViewModel.CurrentModel.CurrentDriveMode.AuxFeatures[auxFeatureNum];
			}

			return retVal;
		}

		/// <summary>
		/// Rebuilds the screen entirely from manager state. It is called from OnResume and from
		/// every manager event handler, and in the connected branch it builds a fresh adapter each
		/// time.
		/// </summary>
		private void RefreshUi()
		{
			if (_fwdPgmManager.UIState == FwdPgmManager.EUIState.Connected)
			{
				ConnectVisible = false;
				PrevVisible = _fwdPgmManager.Page.prevPageID != 0;
				NextVisible = _fwdPgmManager.Page.nextPageID != 0;
				_lineList.Adapter = GetLineListAdapter();
				// Restores the row tapped before a child activity opened, then resets the value to
				// 0, so only the first refresh after returning scrolls there.
				_lineList.SetSelection(LastSelected);
				LastSelected = 0;

				int dividerColor = Resource.Color.themeDark;
				//Set the color of the item separators
				_lineList.Divider = new ColorDrawable(new Color(ContextCompat.GetColor(this, dividerColor)));
				//Set the item saparator height
				_lineList.DividerHeight = 3;

				if (_auxAssignActive)
				{
					_auxInUpdate = true;
					_lineList.Visibility = ViewStates.Gone;
					_auxAssignLayout.Visibility = ViewStates.Visible;
					var lineDetails = _fwdPgmManager.Page.line[0].Copy();
					_channelLineLabel.Text = FwdMsg.Message(Resources, _fwdPgmManager.Page.pageTitleID);
					_channelLineValue.Text = FwdMsgPD.Message(Resources, lineDetails.currentValue + lineDetails.minValue);
					int monitorIndex = lineDetails.currentValue - 1; //Zero based monitor indexing
					SollazaLogger.WriteLine($"lineDetails.CurrentValue = {lineDetails.currentValue}");
					// Channels 0 and 1 have no aux feature, so the feature index is monitorIndex -
					// 2: currentValue 5 gives monitorIndex 4 and feature 2. Below 2 the byte cast
					// wraps; monitorIndex 1 becomes 255 before GetAuxSettings checks it against
					// the feature count.
					var auxSettings = GetAuxSettings((byte)(monitorIndex - 2));

					_inputLineLabel.Text = FwdMsg.Message(Resources, 428);
					// The switch shows the feature's input button, or Disabled when the channel
					// has no aux feature.
					if (_inputLineSwitch != null)
					{
						if (auxSettings != null)
						{
							_inputLineSwitch.SelectedTrimmer = auxSettings.InputOtfButton;
						}
						else
						{
							_inputLineSwitch.SelectedTrimmer = Trimmer.Disabled;
						}
					}

					// selectedServo comes back as -1 when the channel is not among the listed
					// channels. In that case the list's own selection is not moved.
					var auxStrings = BuildAuxChannelList(monitorIndex, out int selectedServo);
					StringListAdapter adapter = new StringListAdapter(this, auxStrings);
					adapter.SetSelection(selectedServo);
					_auxAssignList.Adapter = adapter;
					if (selectedServo >= 0)
						_auxAssignList.SetSelection(selectedServo);
					// Cleared only after every programmatic update to the switch and list, so
					// later user changes reach HandleSelectionChanged.
					_auxInUpdate = false;
				}
				else
				{
					_lineList.Visibility = ViewStates.Visible;
					_auxAssignLayout.Visibility = ViewStates.Gone;
				}

				_StatusLayout.Visibility = ViewStates.Gone;

				MenuTitle = FwdMsg.Message(Resources, _fwdPgmManager.Page.pageTitleID);
				_BackBtn.Text = Resources.GetString(Resource.String.Back_Label);
				_deviceInfoText.Text = DeviceInfoString;

				//Reset the last selected position back to the top in case the user re-enters this page
				LastSelected = 0;
			}
			else
			{
				//*************
				//Not Connected
				//*************
				ConnectVisible = true;
				PrevVisible = false;
				NextVisible = false;

				// Disconnected: the adapter is dropped and the status layout shows whatever
				// StatusText the last handler set.
				_lineList.Adapter = null;
				_graphicImage.Visibility = ViewStates.Gone;
				_lineList.Visibility = ViewStates.Gone;
				_auxAssignLayout.Visibility = ViewStates.Gone;
				_StatusLayout.Visibility = ViewStates.Visible;

				MenuTitle = Resources.GetString(Resource.String.Forward_Programming);
				_BackBtn.Text = Resources.GetString(Resource.String.Back_Label);
			}
		}

		/// <summary>
		/// The high byte of typeID selects a message and the low byte, when nonzero, is appended as
		/// two hex digits. For example, typeID 0x0312 with firmware 1.5.7 yields message 3, then
		/// "-12 1.05.07". A null DeviceInfo gives a dash placeholder.
		/// </summary>
		public string DeviceInfoString
		{
			get
			{
				var info = _fwdPgmManager.DeviceInfo;
				if (info == null)
					return "----------";
				int type1 = (info.typeID >> 8) & 0xFF;
				int type2 = info.typeID & 0xFF;
				var typeString = FwdMsg.Message(Resources, type1);
				string varString = string.Empty;
				if (type2 != 0)
				{
					varString = $"-{type2:X2}";  // Even though this is a PID (Parameter ID), it is HEX
				}
				return $"{typeString}{varString} {info.fwVerMajor}.{info.fwVerMinor:D2}.{info.fwVerBuild:D2}";
			}
		}

		/// <summary>
		/// Must run after SetContentView. The aux layout starts hidden and its list allows only a
		/// single choice.
		/// </summary>
		private void FindControls()
		{
			_titleHeading = FindViewById<Heading>(Resource.Id.Title);

			_NavPrevLayout = FindViewById<LinearLayout>(Resource.Id.NavPrevLayout);
			_ConnectBtnLayout = FindViewById<FrameLayout>(Resource.Id.connectBtnLayout);
			_NavNextLayout = FindViewById<LinearLayout>(Resource.Id.NavNextLayout);
			_BackBtn = FindViewById<Button>(Resource.Id.BackButton);
			_PrevBtn = FindViewById<Button>(Resource.Id.NavPrevButton);
			_ConnectBtn = FindViewById<Button>(Resource.Id.connectButton);
			_NextBtn = FindViewById<Button>(Resource.Id.NavNextButton);

			_lineList = FindViewById<ListView>(Resource.Id.lineList);

			_auxAssignLayout = FindViewById<LinearLayout>(Resource.Id.auxAssignLayout);
			_auxAssignLayout.Visibility = ViewStates.Gone;
			_auxAssignList = FindViewById<ListView>(Resource.Id.auxAssignList);
			_auxAssignList.ChoiceMode = ChoiceMode.Single;
			_channelSelectableLayout = FindViewById<RelativeLayout>(Resource.Id.channelSelectableLayout);
			_channelLineLabel = FindViewById<TextView>(Resource.Id.channelLineLabel);
			_channelLineValue = FindViewById<TextView>(Resource.Id.channelLineValue);
			_inputLineSwitch = FindViewById<TrimmerButton>(Resource.Id.inputLineSwitch);
			_inputLineLabel = FindViewById<TextView>(Resource.Id.inputLinelabel);

			_StatusLayout = FindViewById<RelativeLayout>(Resource.Id.StatusLayout);
			_StatusText = FindViewById<TextView>(Resource.Id.StatusText);
			_deviceInfoText = FindViewById<TextView>(Resource.Id.DeviceInfoLabel);

			_graphicImage = FindViewById<ImageView>(Resource.Id.GraphicImage);
		}

		/// <summary>
		/// Button clicks use lambdas, which OnDestroy does not remove. The trimmer switch handler
		/// is attached only when that view exists in the layout.
		/// </summary>
		private void RegisterEventHandlers()
		{
			_BackBtn.Click += (object sender, EventArgs args) => { HandleBackButtonPress(); };
			_BackBtn.LongClick += (object sender, View.LongClickEventArgs args) => HandleBackButtonLongPress();
			_PrevBtn.Click += (object sender, EventArgs args) => { HandlePrevButtonPress(); };
			_ConnectBtn.Click += (object sender, EventArgs args) => { HandleConnectButtonPress(); };
			_NextBtn.Click += (object sender, EventArgs args) => { HandleNextButtonPress(); };
			_lineList.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) => { HandleListItemClicked(args.Position); };

			_fwdPgmManager.InTimerExpired += HandleInTimerExpire;
			_fwdPgmManager.OutTimerExpired += HandleOutTimerExpire;
			_fwdPgmManager.ConnectionEstablished += HandleConnectionEstablished;
			_fwdPgmManager.ConnectionTerminated += HandleConnectionTerminated;
			_fwdPgmManager.NewPageReceived += HandleNewPageReceived;
			_fwdPgmManager.FieldInfoReceived += HandleFieldInfoReceived;
			_fwdPgmManager.FieldValueUpdated += HandleFieldValueUpdated;

			if (_inputLineSwitch != null)
			{
				_inputLineSwitch.SelectedTrimmerChanged += (object sender, EventArgs args) => HandleSelectionChanged();
			}
			_channelSelectableLayout.Click += HandleAuxChannelClick;  // No need to unregister this
		}

		/// <summary>
		/// Sends the session request with argument 17 and updates the manager's out timer with
		/// 5000. If no connection arrives first, HandleOutTimerExpire shows a status message.
		/// </summary>
		private void HandleConnectButtonPress()
		{
			StatusText = Resources.GetString(Resource.String.Connecting_Label);
			_fwdPgmManager.FwdSessionInfo(17);

			_fwdPgmManager.UpdateOutTimer(5000);
		}

		/// <summary>
		/// A long press always ends the session and closes the screen, whatever page is showing.
		/// </summary>
		private void HandleBackButtonLongPress()
		{
			_fwdPgmManager.Terminate();
			Finish();
		}

		/// <summary>
		/// Ends the session when there is no session parent page or the current page is that
		/// parent. Otherwise it requests the page's parent with the GoUp reason; a page whose
		/// parentPageID is 0 does nothing.
		/// </summary>
		private void HandleBackButtonPress()
		{
			if (_fwdPgmManager.SessionParentPageID == 0 || _fwdPgmManager.SessionParentPageID == _fwdPgmManager.Page.page)
			{
				_fwdPgmManager.Terminate();
				Finish();
			}
			else
			{
				if (_fwdPgmManager.Page.parentPageID != 0)
				{
					_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.Change_Page, 6, _fwdPgmManager.Page.parentPageID, (int)FwdPgmTx.Reason.GoUp_c);
				}
			}
		}

		/// <summary>
		/// Sends Change_Page to the stored previous page. The button is only visible when that ID
		/// is nonzero.
		/// </summary>
		private void HandlePrevButtonPress()
		{
			_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.Change_Page, 6, _fwdPgmManager.Page.prevPageID, (int)FwdPgmTx.Reason.GoPrevious_c);
		}

		/// <summary>
		/// Same as Prev, with the next-page ID and the GoNext reason.
		/// </summary>
		private void HandleNextButtonPress()
		{
			_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.Change_Page, 6, _fwdPgmManager.Page.nextPageID, (int)FwdPgmTx.Reason.GoNext_c);
		}

		/// <summary>
		/// Matches on an exact min plus an exact or upper-bounded max. For example, min 203 with
		/// max 220 is graphical, while min 86 with max 94 is not.
		/// </summary>
		private bool IsGraphicalList(int min, int max)
		{
			// Control, Tow, or Charging Assignments
			return (min == 86 && max == 93) ||
					(min == 203 && max <= 226) ||
					(min == 144 && max <= 152); // This description is wrong on the Control manual, should be 144 instead of 140
		}

		/// <summary>
		/// True only when the range holds exactly two values, such as 0 and 1 or 10 and 11.
		/// </summary>
		private bool IsTwoElementList(int min, int max)
		{
			return (max == (min + 1));
		}

		/// <summary>
		/// The JSON is built before the selectability check. A line that is not selectable returns
		/// without changing LastSelected.
		/// </summary>
		private void HandleListItemClicked(int position)
		{
			var adapter = (_lineList.Adapter as FwdPgmLineAdapter);
			var model = adapter.GetItemAt(position);
			string JSONmodel = JsonConvert.SerializeObject(model.LineDetails);

			if (!model.IsSelectable(_fwdPgmManager.Page.page))
				return;

			LastSelected = position;
			switch ((FwdPgmRx.Mode)model.LineDetails.modeUnits)
			{
				case FwdPgmRx.Mode.Numeric_c:
				case FwdPgmRx.Mode.NumericFill0_c:
				case FwdPgmRx.Mode.NumericFillAst_c:

					var numericIntent = new Intent(this, typeof(FwdPgmNumericSliderActivity));
					numericIntent.PutExtra(FwdPgmNumericSliderActivity.LOAD_OPTIONS_JSON, JSONmodel);
					numericIntent.PutExtra(FwdPgmNumericSliderActivity.LINE_INDEX, position);
					StartActivity(numericIntent);
					break;

				case FwdPgmRx.Mode.Selection_c:
				{
					if (IsTwoElementList(model.LineDetails.minValue, model.LineDetails.maxValue))
					{
						// This is a bi-directional list with only 2 elements
						ushort newValue = (ushort)((model.LineDetails.currentValue == 0) ? 1 : 0);
						SollazaLogger.WriteLine($"Two Element List ({model.LineDetails.minValue}/{model.LineDetails.maxValue}): {model.LineDetails.currentValue} -> {newValue}");
						// Sends five commands in this order: NewVal for the line position, UpDn
						// with the variable and new value, Function for the variable, then
						// NewValExit twice.
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.NewVal, 4, (ushort)position, (int)FwdPgmTx.Reason.Normal_c);
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.UpDn, 6, model.LineDetails.variableID, newValue);
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.Function, 4, model.LineDetails.variableID, (int)FwdPgmTx.Reason.Normal_c);
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.NewValExit, 4, (ushort)position, (int)FwdPgmTx.Reason.Normal_c);
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.NewValExit, 4, (ushort)position, (int)FwdPgmTx.Reason.Normal_c);
					}
					else
					{
						// Multi-value lists open FwdPgmListActivity unless their range is
						// graphical, in which case they open the graphical list. Both receive the
						// line JSON and its position.
						if (!IsGraphicalList(model.LineDetails.minValue, model.LineDetails.maxValue))
						{
							var listIntent = new Intent(this, typeof(FwdPgmListActivity));
							listIntent.PutExtra(FwdPgmListActivity.LOAD_OPTIONS_JSON, JSONmodel);
							listIntent.PutExtra(FwdPgmListActivity.LINE_INDEX, position);
							StartActivity(listIntent);
						}
						else
						{
							var listIntent = new Intent(this, typeof(FwdPgmGraphicalListActivity));
							listIntent.PutExtra(FwdPgmGraphicalListActivity.SPINNER_OPTIONS_JSON, JSONmodel);
							listIntent.PutExtra(FwdPgmGraphicalListActivity.LINE_INDEX, position);
							StartActivity(listIntent);
						}
					}
					break;
				}

				case FwdPgmRx.Mode.Function_c:
					// A function line's variableID is used as a page target. The command is sent
					// when the target differs from the current page, or when the low bit of
					// defaultValue is set. The position goes in the slot where the navigation
					// buttons pass a reason.
					if ((_fwdPgmManager.Page.line[position].variableID != _fwdPgmManager.Page.page) || ((_fwdPgmManager.Page.line[position].defaultValue & 1) == 1))
					{
						_fwdPgmManager.FwdSimple((int)FwdPgmRx.Command_Directive.Change_Page, 6, _fwdPgmManager.Page.line[position].variableID, (ushort)position);
						// The flag only changes which status message the out-timer handler shows,
						// and it holds until another function line is sent.
						_receiverRebooting = (_fwdPgmManager.Page.line[position].variableID == 1);  // FORWARD PROG VARIABLE #1 = REBOOT
					}
					break;
			}
		}

		/// <summary>
		/// Builds one FwdPgmLine for each of the seven slots, whatever pageLines says, each holding
		/// a copy. The adapter also receives the page ID, which IsSelectable takes later.
		/// </summary>
		private IListAdapter GetLineListAdapter()
		{
			FwdPgmLine[] lines = new FwdPgmLine[_fwdPgmManager.Page.line.Length];

			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = new FwdPgmLine();
				lines[i].LineDetails = _fwdPgmManager.Page.line[i].Copy();
			}

			return new FwdPgmLineAdapter(this, lines, _fwdPgmManager.Page.page);
		}

		/// <summary>
		/// When the last function line sent targeted variable 1, a different status message is
		/// shown.
		/// </summary>
		private void HandleOutTimerExpire(object sender, EventArgs e)
		{
			Application.SynchronizationContext.Post((_) =>
			{ //Execute on the main thread
				StatusText = _receiverRebooting ? Resources.GetString(Resource.String.Untranslated_63) : Resources.GetString(Resource.String.Untranslated_57);
				RefreshUi();
			}, null);
		}

		private void HandleInTimerExpire(object sender, EventArgs e)
		{
			Application.SynchronizationContext.Post((_) =>
			{ //Execute on the main thread
				StatusText = Resources.GetString(Resource.String.Untranslated_58);
				RefreshUi();
			}, null);
		}

		/// <summary>
		/// A receiver reporting rxFwdProgVersion below 16 gets a status message set first.
		/// RefreshUi runs in both branches.
		/// </summary>
		private void HandleConnectionEstablished(object sender, EventArgs e)
		{
			if (_fwdPgmManager.DeviceInfo.rxFwdProgVersion >= 16)
			{
				RefreshUi();
			}
			else
			{
				StatusText = Resources.GetString(Resource.String.Untranslated_59);
				RefreshUi();
			}
		}

		private void HandleConnectionTerminated(object sender, EventArgs e)
		{
			SollazaLogger.WriteLine("EditActivity: Connection Terminated");
			Application.SynchronizationContext.Post((_) =>
			{ //Execute on the main thread
				SollazaLogger.WriteLine("EditActivity: Connection Terminated, Refreshing");
				StatusText = Resources.GetString(Resource.String.Untranslated_60);
				RefreshUi();
			}, null);
		}

		/// <summary>
		/// Resets graphical tracking for the new page. Masking off the low four bits means any page
		/// from 0x7CA0 through 0x7CAF switches to the aux-assign layout.
		/// </summary>
		private void HandleNewPageReceived(object sender, FwdPgmReturn e)
		{
			STRU_FWD_NEWPAGE result = (STRU_FWD_NEWPAGE)e;
			if ((result != null))
			{
				if (_graphicImage != null)
				{
					_graphicalVariableId = -1;
					_graphicalMinValue = 0;
					_graphicImage.SetImageResource(0);
					_graphicImage.Visibility = ViewStates.Gone;
				}
				_auxAssignActive = false;
				ushort upperField = (ushort)(result.page & 0xFFF0);
				if (upperField == 0x7CA0)
				{
					// Special list item that should only be implemented with the aux assign channel layout
					_auxAssignActive = true;
				}
			}
			RefreshUi();
		}

		/// <summary>
		/// Tracks the field only when its range is graphical, storing its variable ID and minimum
		/// for later value updates.
		/// </summary>
		private void HandleFieldInfoReceived(object sender, FwdPgmReturn e)
		{
			STRU_FWD_FIELDINFO result = (STRU_FWD_FIELDINFO)e;
			if ((result != null) && (IsGraphicalList(result.minValue, result.maxValue)))
			{
				_graphicImage.Visibility = ViewStates.Visible;
				_graphicalVariableId = result.variableID;
				_graphicalMinValue = result.minValue;
			}
			RefreshUi();
		}

		/// <summary>
		/// For the tracked variable, the item number is min + current value: min 203 with value 4
		/// gives 207. That number, with the receiver type, selects the drawable.
		/// </summary>
		private void HandleFieldValueUpdated(object sender, FwdPgmReturn e)
		{
			STRU_FWD_FIELDVALUE result = (STRU_FWD_FIELDVALUE)e;
			if (result != null)
			{
				if (_graphicalVariableId == result.variableID)
				{
					int itemNum = _graphicalMinValue + result.currentValue;
					SollazaLogger.WriteLine($"HandleFieldValue({itemNum}): {_graphicalMinValue}, {result.currentValue}, {_fwdPgmManager.ReceiverType}");
					int resID = FwdPgmId2ResMap.GetResource(itemNum, _fwdPgmManager.ReceiverType);
					_graphicImage.SetImageResource(resID);
				}
			}
			RefreshUi();
		}

		/// <summary>
		/// Lists channels 2 through MonitorCount - 1, labelled 1-based. With MonitorCount 6 this
		/// gives four entries, numbered 3 to 6. A channel with an aux feature shows the trimmer
		/// name indexed by its InputOtfButton value. selectedIdx becomes selectedServo - 2 when
		/// that channel is listed, and -1 otherwise.
		/// </summary>
		private List<string> BuildAuxChannelList(int selectedServo, out int selectedIdx)
		{
			List<string> retVal = new List<string>();

			var servoEnum = new FeatureEnumerator(Resources, ViewModel.CurrentModel, true);
			selectedIdx = -1;
			// Note: Skipping 0 and 1; AIL and ELEV
			string[] trimmerStrings = Resources.GetStringArray(Resource.Array.TrimmerNames);
			for (int i = 2; i < ViewModel.CurrentModel.MonitorCount; i++)
			{
				// Start at 2 because the 2 comes as a 'default'; which we will denote in the label but behind the scenes, may
				// one day, remove to avoid confusion. They will never be assignable.
				string descriptor = servoEnum.GetDescription(i);
				var aux = GetAuxSettings((byte)(i - 2));
				if (aux != null)
				{
					descriptor = trimmerStrings[(byte)aux.InputOtfButton];
				}
				retVal.Add($"{(i + 1)} {descriptor}");


				if (i == selectedServo)
				{
					selectedIdx = retVal.Count - 1;
				}
			}

			return retVal;
		}

		private void HandleSelectionChanged()
		{
			if (!_auxAssignActive)
				return;

			if (_auxInUpdate)
				return;

			int monitorIndex = _fwdPgmManager.Page.line[0].currentValue - 1; //Zero based monitor indexing
			var auxSettings = GetAuxSettings((byte)(monitorIndex - 2));
			if (_inputLineSwitch != null && auxSettings != null)
			{
				auxSettings.InputOtfButton = _inputLineSwitch.SelectedTrimmer;
				ViewModel.CurrentModel.ValidateAuxFeatureAcrossDriveModes();
			}
			RefreshUi();
		}

		private void HandleAuxChannelClick(object sender, EventArgs e)
		{
			string channelListStr = JsonConvert.SerializeObject(_fwdPgmManager.Page.line[0]);
			var listIntent = new Intent(this, typeof(FwdPgmListActivity));
			listIntent.PutExtra(FwdPgmListActivity.LOAD_OPTIONS_JSON, channelListStr);
			listIntent.PutExtra(FwdPgmListActivity.LINE_INDEX, 0);
			StartActivity(listIntent);
		}
	}

}
