/*
 * Runs a multi-page model setup wizard, keeping its radio groups, text fields and aux channel
 * selectors in step with the view model's Model and Settings. OnViewModelSet fills default aux
 * names, sets the layout and builds the ordered page list, and OnCreate finds the controls, copies
 * the current values into them and then registers handlers that write every later widget change
 * back into the view model. Navigation buttons call NextPage or PreviousPage, and the view model's
 * CurrentPageChanged event makes only the page at that index in _pages visible. Two trimmer
 * buttons scroll the current page. Finishing applies the changes and restarts MainActivity,
 * opening either model binding or the dashboard.
 */
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using static PritaRen.Core.ViewModels.ModelSetupViewModel;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PritaRen.UI
{
    [Activity(Exported = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ModelSetupActivity : PritaRenActivity<Core.ViewModels.ModelSetupViewModel>
    {
        #region Declarations

        /// <summary>
        /// Size of DefaultAuxFeatureNames. SetDefaultAuxNames assigns indices 0 to 9 one by one, so
        /// changing this value means changing those assignments too.
        /// </summary>
        private const int NUM_RX_CHANNELS = 10;

        /// <summary>
        /// Ordered wizard pages, where the list index is the page number compared with
        /// ViewModel.CurrentPage. SetupCurrentPage adds 20 pages, so valid indices run from 0 to
        /// 19.
        /// </summary>
        private List<View> _pages = new List<View>();
        /// <summary>
        /// Container for every page after the username page. It is kept out of _pages and is hidden
        /// only while page 0 is showing.
        /// </summary>
        private View _modelSetupWrapperPage;
        /// <summary>
        /// Holds the same view as _prevPageButton, since both are looked up by FooterBackButton.
        /// This field is used only to switch its visibility.
        /// </summary>
        private View _footerBackBtn;
        /// <summary>
        /// Holds the same view as _nextPageButton2, since both are looked up by
        /// FooterForwardButton.
        /// </summary>
        private View _footerForwardBtn;
        /// <summary>
        /// Rx mapping list. HandleCurrentPageChanged loads the current model into it each time the
        /// mappings page is reached.
        /// </summary>
        private MappingsView _mappingsView;
        /// <summary>
        /// Scroll containers for the six pages that Scroll can move. On any other page the trimmer
        /// scroll buttons do nothing.
        /// </summary>
        private ScrollView _channelCountScrollView;
        private ScrollView _frontMotorServoScrollView;
        private ScrollView _elecSteeringServoScrollView;
        private ScrollView _rossServoScrollView;
        private ScrollView _brakeServoScrollView;
        private ScrollView _gasSteeringScrollView;

        private Button _exitButton;
        private Button _exitButton2;
        private EditTextExt _userNameText;
        private Button _nextPageButton;

        private EditTextExt _modelNameText;
        private RadioGroup _subTypeIndexGroup;
        private RadioGroup _channelCountIndexGroup;
        private RadioGroup _avcActiveGroup;
        private RadioGroup _powerGroup;
        private RadioGroup _reverseCapableGroup;
        private RadioGroup _dualMotorsGroup;
        /// <summary>
        /// Each aux channel selector belongs to the yes/no radio group just above it and stores
        /// which aux channel that feature uses.
        /// </summary>
        private AuxChannelSelector _acs_dualFrontMotorGroup;
        private RadioGroup _elecAwsGroup;
        private AuxChannelSelector _acs_awsRearServoGroup;
        private RadioGroup _rossActiveGroup;
        private AuxChannelSelector _acs_rossAuxChannelGroup;
        private RadioGroup _indepBrakeGroup;
        private AuxChannelSelector _acs_indepBrakeAuxChannelGroup;
        private RadioGroup _gasDualServoGroup;
        private AuxChannelSelector _acs_gasDualServoAuxChannelGroup;
        private Button _prevPageButton;
        private Button _nextPageButton2;

        #endregion

        /// <summary>
        /// Order matters here. The default names must exist before the layout is used, and
        /// SetupCurrentPage caches the page, footer and mappings views that
        /// HandleCurrentPageChanged needs, then shows the first page.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            
            LoadAndSetTheme();
            SetDefaultAuxNames();

            SetContentView(Resource.Layout.ModelSetup);
            
            SetupCurrentPage();
            SetupScrollViews();
            UpdateVisibleModelTypes();

            // The Done and Save buttons share one handler, so both finish the wizard in the same
            // way.
            FindViewById<Button>(Resource.Id.ModelSetupDoneButton)!.Click += HandleModelDoneClicked;
            FindViewById<Button>(Resource.Id.ModelSetupSaveButton)!.Click += HandleModelDoneClicked;
        }

        /// <summary>
        /// Reloads every widget from the view model when it reports that the model changed.
        /// </summary>
        private void ViewModel_ModelChanged(object? sender, EventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// CompleteSetup returns false only when the view model could not apply the changes. In
        /// that case the activity closes through the crash helper with a setup error message.
        /// </summary>
        private void HandleModelDoneClicked(object? sender, EventArgs e)
        {
            if (!CompleteSetup())
            {
                CrashUtils.GracefulClose(SupportFragmentManager, Resource.String.ErrorModelSetup, new SettingsToCPObserverException("Model Done: Setup not completed OK."));
            }
        }

        /// <summary>
        /// Builds ten FeatureNames entries from string resources: a standard long name and
        /// abbreviation for each aux channel, plus motorcycle variants.
        /// </summary>
        private void SetDefaultAuxNames()
        {
            string[] rxChannelAbbrs = Resources.GetStringArray(Resource.Array.RxChannelAbbrs);

            // Replaces the whole array on each call, so names from a previous call are not kept.
            ViewModel.DefaultAuxFeatureNames = new ModelSetupViewModel.FeatureNames[NUM_RX_CHANNELS];

            for (int auxIdx = 0; auxIdx < NUM_RX_CHANNELS; ++auxIdx)
            {
                ViewModel.DefaultAuxFeatureNames[auxIdx] = new ModelSetupViewModel.FeatureNames();
            }

            ViewModel.DefaultAuxFeatureNames[0].Name = Resources.GetString(Resource.String.LongNameAX1);
            ViewModel.DefaultAuxFeatureNames[1].Name = Resources.GetString(Resource.String.LongNameAX2);
            ViewModel.DefaultAuxFeatureNames[2].Name = Resources.GetString(Resource.String.LongNameAX3);
            ViewModel.DefaultAuxFeatureNames[3].Name = Resources.GetString(Resource.String.LongNameAX4);
            ViewModel.DefaultAuxFeatureNames[4].Name = Resources.GetString(Resource.String.LongNameAX5);
            ViewModel.DefaultAuxFeatureNames[5].Name = Resources.GetString(Resource.String.LongNameAX6);
            ViewModel.DefaultAuxFeatureNames[6].Name = Resources.GetString(Resource.String.LongNameAX7);
            ViewModel.DefaultAuxFeatureNames[7].Name = Resources.GetString(Resource.String.LongNameAX8);
            ViewModel.DefaultAuxFeatureNames[8].Name = Resources.GetString(Resource.String.LongNameAX9);
            ViewModel.DefaultAuxFeatureNames[9].Name = Resources.GetString(Resource.String.LongNameAX10);

            ViewModel.DefaultAuxFeatureNames[0].Abbr = Resources.GetString(Resource.String.AbbrAX1);
            ViewModel.DefaultAuxFeatureNames[1].Abbr = Resources.GetString(Resource.String.AbbrAX2);
            ViewModel.DefaultAuxFeatureNames[2].Abbr = Resources.GetString(Resource.String.AbbrAX3);
            ViewModel.DefaultAuxFeatureNames[3].Abbr = Resources.GetString(Resource.String.AbbrAX4);
            ViewModel.DefaultAuxFeatureNames[4].Abbr = Resources.GetString(Resource.String.AbbrAX5);
            ViewModel.DefaultAuxFeatureNames[5].Abbr = Resources.GetString(Resource.String.AbbrAX6);
            ViewModel.DefaultAuxFeatureNames[6].Abbr = Resources.GetString(Resource.String.AbbrAX7);
            ViewModel.DefaultAuxFeatureNames[7].Abbr = Resources.GetString(Resource.String.AbbrAX8);
            ViewModel.DefaultAuxFeatureNames[8].Abbr = Resources.GetString(Resource.String.AbbrAX9);
            ViewModel.DefaultAuxFeatureNames[9].Abbr = Resources.GetString(Resource.String.AbbrAX10);

            // Motorcycle names differ from the standard ones only at indices 1 to 4, which use the
            // flywheel ESC, front brake trim, gain and front brake travel labels. Index 0 and
            // indices 5 to 9 reuse the standard AX names.
            ViewModel.DefaultAuxFeatureNames[0].MotorcycleName = Resources.GetString(Resource.String.LongNameAX1);
            ViewModel.DefaultAuxFeatureNames[1].MotorcycleName = Resources.GetString(Resource.String.Label_FlywheelESC);
            ViewModel.DefaultAuxFeatureNames[2].MotorcycleName = Resources.GetString(Resource.String.Label_FrontBrakeTrim);
            ViewModel.DefaultAuxFeatureNames[3].MotorcycleName = Resources.GetString(Resource.String.Label_MS6XGain);
            ViewModel.DefaultAuxFeatureNames[4].MotorcycleName = Resources.GetString(Resource.String.Label_FrontBrakeTravel);
            ViewModel.DefaultAuxFeatureNames[5].MotorcycleName = Resources.GetString(Resource.String.LongNameAX6);
            ViewModel.DefaultAuxFeatureNames[6].MotorcycleName = Resources.GetString(Resource.String.LongNameAX7);
            ViewModel.DefaultAuxFeatureNames[7].MotorcycleName = Resources.GetString(Resource.String.LongNameAX8);
            ViewModel.DefaultAuxFeatureNames[8].MotorcycleName = Resources.GetString(Resource.String.LongNameAX9);
            ViewModel.DefaultAuxFeatureNames[9].MotorcycleName = Resources.GetString(Resource.String.LongNameAX10);

            ViewModel.DefaultAuxFeatureNames[0].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX1);
            ViewModel.DefaultAuxFeatureNames[1].MotorcycleAbbr = Resources.GetString(Resource.String.Abbr_FlywheelESC);
            ViewModel.DefaultAuxFeatureNames[2].MotorcycleAbbr = Resources.GetString(Resource.String.Abbr_FrontBrakeTrim);
            ViewModel.DefaultAuxFeatureNames[3].MotorcycleAbbr = Resources.GetString(Resource.String.Abbr_MS6XGain);
            ViewModel.DefaultAuxFeatureNames[4].MotorcycleAbbr = Resources.GetString(Resource.String.Abbr_FrontBrakeTravel);
            ViewModel.DefaultAuxFeatureNames[5].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX6);
            ViewModel.DefaultAuxFeatureNames[6].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX7);
            ViewModel.DefaultAuxFeatureNames[7].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX8);
            ViewModel.DefaultAuxFeatureNames[8].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX9);
            ViewModel.DefaultAuxFeatureNames[9].MotorcycleAbbr = Resources.GetString(Resource.String.AbbrAX10);
        }


        /// <summary>
        /// Unsubscribes from view model and trimmer events so that a stopped activity neither opens
        /// dialogs nor scrolls. OnStart subscribes again.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            ClearViewModelEvents();
            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
        }

        /// <summary>
        /// Removing the trimmer handler before adding it keeps a single subscription even if
        /// OnStart runs twice without an OnStop between them.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            WireViewModelEvents();
            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
            ViewModel.MonitorStatus.TrimmerClicked += HandleTrimmerClicked;
        }

        /// <summary>
        /// Picks the scroll view for the current page and scrolls it smoothly by the given pixel
        /// offset. On pages without a scroll view, curScrollView stays null and the call does
        /// nothing.
        /// </summary>
        private void Scroll(int dx, int dy)
        {
            ScrollView? curScrollView = null;
            switch (ViewModel.CurrentPage)
            {
                case SETUP_PAGE_CHNL_COUNT: { curScrollView = _channelCountScrollView; break; }
                case SETUP_PAGE_FRT_MOTOR_SRVO: { curScrollView = _frontMotorServoScrollView; break; }
                case SETUP_PAGE_ELEC_STEER_SRVO: { curScrollView = _elecSteeringServoScrollView; break; }
                case SETUP_PAGE_ROSS_SRVO: { curScrollView = _rossServoScrollView; break; }
                case SETUP_PAGE_BRAKE_SRVO: { curScrollView = _brakeServoScrollView; break; }
                case SETUP_PAGE_GAS_STEER_SRVO: { curScrollView = _gasSteeringScrollView; break; }
                default: break;
            }

            curScrollView?.SmoothScrollBy(dx, dy);
        }

        /// <summary>
        /// Handles only single clicks. OTF04 scrolls the current page 50 pixels down and OTF03
        /// scrolls it 50 pixels up, and every other trimmer or click type is ignored.
        /// </summary>
        private void HandleTrimmerClicked(object? sender, ClickEventArgs e)
        {
            if (e.ClickType == ClickType.Single)
            {
                if (e.Trimmer == Trimmer.OTF_OTF04_BUTTON)
                {
                    // Posts the scroll to the application's synchronization context so that it
                    // runs there instead of on the thread that raised the trimmer event.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        Scroll(0, 50);
                    }, null);
                    return;
                }

                if (e.Trimmer == Trimmer.OTF_OTF03_BUTTON)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        Scroll(0, -50);
                    }, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the handlers first so that repeated calls never attach a handler twice, which
        /// would otherwise open two dialogs or handle a page change twice.
        /// </summary>
        private void WireViewModelEvents()
        {
            ClearViewModelEvents();

            ViewModel.ExitClicked += HandleExitClicked;
            ViewModel.ShowBlankTextError += ShowBlankTextError;
            ViewModel.CurrentPageChanged += HandleCurrentPageChanged;
        }

        private void ClearViewModelEvents()
        {
            ViewModel.ExitClicked -= HandleExitClicked;
            ViewModel.ShowBlankTextError -= ShowBlankTextError;
            ViewModel.CurrentPageChanged -= HandleCurrentPageChanged;
        }

        /// <summary>
        /// Copies the stored username and model values into the widgets before
        /// RegisterEventHandlers runs. That way the first fill does not pass through the change
        /// handlers and write the values straight back.
        /// </summary>
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            if (ViewModel != null)
            {
                LoadAndSetTheme();
            }

            // FindViewById can only find these controls once the ModelSetup layout has been set.
            // Before that, the fields would be null.
            FindControls();

            _userNameText.Text = ViewModel.Settings.Username;

            ApplySettings();

            RegisterEventHandlers();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Caches every input control used by ApplySettings and RegisterEventHandlers, which read
        /// these fields without null checks.
        /// </summary>
        private void FindControls()
        {
            _exitButton = FindViewById<Button>(Resource.Id.ExitButton)!;
            _exitButton2 = FindViewById<Button>(Resource.Id.ExitButton2)!;

            _userNameText = FindViewById<EditTextExt>(Resource.Id.UserNameText)!;
            _nextPageButton = FindViewById<Button>(Resource.Id.ShowNextPageBtn)!;

            _modelNameText = FindViewById<EditTextExt>(Resource.Id.ModelNameText)!;
            _subTypeIndexGroup = FindViewById<RadioGroup>(Resource.Id.SubTypeIndexGroup)!;
            _channelCountIndexGroup = FindViewById<RadioGroup>(Resource.Id.ChannelCountIndexGroup)!;
            _avcActiveGroup = FindViewById<RadioGroup>(Resource.Id.AvcActiveGroup)!;
            _powerGroup = FindViewById<RadioGroup>(Resource.Id.PowerGroup)!;
            _reverseCapableGroup = FindViewById<RadioGroup>(Resource.Id.ReverseCapableGroup)!;
            _dualMotorsGroup = FindViewById<RadioGroup>(Resource.Id.DualElecMotorsGroup)!;
            _acs_dualFrontMotorGroup = FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup1)!;
            _elecAwsGroup = FindViewById<RadioGroup>(Resource.Id.ElecAwsGroup)!;
            _acs_awsRearServoGroup = FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup2)!;
            _rossActiveGroup = FindViewById<RadioGroup>(Resource.Id.RossActiveGroup)!;
            _acs_rossAuxChannelGroup = FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup3)!;
            _indepBrakeGroup = FindViewById<RadioGroup>(Resource.Id.IndependentBrakeGroup)!;
            _acs_indepBrakeAuxChannelGroup = FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup4)!;
            _gasDualServoGroup = FindViewById<RadioGroup>(Resource.Id.GasDualServoSteeringGroup)!;
            _acs_gasDualServoAuxChannelGroup = FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup5)!;
            _prevPageButton = FindViewById<Button>(Resource.Id.FooterBackButton)!;
            _nextPageButton2 = FindViewById<Button>(Resource.Id.FooterForwardButton)!;

        }

        // Update the display after Current Model changed
        private void ApplySettings()
        {
            // Sets the text only when it differs, which avoids a TextChanged write-back into
            // Model.Name when the value already matches.
            if (!_modelNameText.Text.Equals(ViewModel.Model.Name))
            {
                _modelNameText.Text = ViewModel.Model.Name;
            }
            // The subtype group is selected by radio button ID and not by index, because LMT 2.0
            // may be hidden and fall back to Standard.
            Utils.SetGroupSelectedID(_subTypeIndexGroup, UiModelTypeToResId(ViewModel.CurUiModelType));
            Utils.SetGroupSelectedIndex(_channelCountIndexGroup, ViewModel.ChannelCountIndex);
            // Only a value equal to true selects index 1, and anything else selects index 0. This
            // matches the handlers, which treat index 1 as true.
            Utils.SetGroupSelectedIndex(_avcActiveGroup, ViewModel.Model.AvcActive == true ? 1 : 0);
            // The Power enum's integer value is used directly as the radio index, and the
            // CheckedChange handler casts the index back. The button order must therefore match
            // the enum order.
            Utils.SetGroupSelectedIndex(_powerGroup, (int)ViewModel.Model.Power);
            Utils.SetGroupSelectedIndex(_reverseCapableGroup, ViewModel.Model.ReverseCapable == true ? 1 : 0);
            Utils.SetGroupSelectedIndex(_dualMotorsGroup, ViewModel.Model.DualElecMotors == true ? 1 : 0);
            _acs_dualFrontMotorGroup.SelectedChannel = ViewModel.Model.DualFrontMotorAuxChannel;
            Utils.SetGroupSelectedIndex(_elecAwsGroup, ViewModel.Model.ElecAws == true ? 1 : 0);
            _acs_awsRearServoGroup.SelectedChannel = ViewModel.Model.ElecAwsRearServoAuxChannel;
            Utils.SetGroupSelectedIndex(_rossActiveGroup, ViewModel.Model.RossActive == true ? 1 : 0);
            _acs_rossAuxChannelGroup.SelectedChannel = ViewModel.Model.RossAuxChannel;
            Utils.SetGroupSelectedIndex(_indepBrakeGroup, ViewModel.Model.IndependentBrake == true ? 1 : 0);
            _acs_indepBrakeAuxChannelGroup.SelectedChannel = ViewModel.Model.IndependentBrakeAuxChannel;
            Utils.SetGroupSelectedIndex(_gasDualServoGroup, ViewModel.Model.GasDualServoSteering == true ? 1 : 0);
            _acs_gasDualServoAuxChannelGroup.SelectedChannel = ViewModel.Model.GasDualSteeringServoAuxChannel;

        }

        /// <summary>
        /// Maps a model type to its subtype radio button ID. A type with no case returns 0. When
        /// LMT is not supported, LMT 2.0 maps to Standard, the same fallback ResIdToUiModelType
        /// uses.
        /// </summary>
        private int UiModelTypeToResId(UiModelType uiModelType)
        {
            int resId = 0;
            switch (uiModelType)
            {
                case UiModelType.Standard: resId = Resource.Id.SubType_Standard; break;
                case UiModelType.ProMotoMX: resId = Resource.Id.SubType_PromotoMX; break;
                case UiModelType.MotorcycleBasic: resId = Resource.Id.SubType_SLT_Basic; break;
                case UiModelType.MotorcycleDSC: resId = Resource.Id.SubType_SLT_DSC; break;
                case UiModelType.Motorcycle4WS: resId = Resource.Id.SubType_SLT_4WS; break;

                case UiModelType.LMT_2p0:
                    resId = Resource.Id.SubType_LMT_2_0;
                    if (!Core.Globals.Features.LMTSupported)
                    {
                        resId = Resource.Id.SubType_Standard;
                    }
                    break;
                case UiModelType.Guided: resId = Resource.Id.SubType_Guided; break;
            }
            return resId;
        }

        /// <summary>
        /// Reverse of UiModelTypeToResId. An ID that matches no subtype button gives Standard, and
        /// the LMT 2.0 button also gives Standard when LMT is not supported.
        /// </summary>
        private UiModelType ResIdToUiModelType(int resId)
        {

            UiModelType uiModelType = UiModelType.Standard;
            if (resId == Resource.Id.SubType_Standard) uiModelType = UiModelType.Standard;

            else if (resId == Resource.Id.SubType_LMT_2_0)
            {
                uiModelType = UiModelType.LMT_2p0;
                if (!Core.Globals.Features.LMTSupported)
                {
                    uiModelType = UiModelType.Standard;
                }
            }

            else if (resId == Resource.Id.SubType_PromotoMX) uiModelType = UiModelType.ProMotoMX;
            else if (resId == Resource.Id.SubType_SLT_Basic) uiModelType = UiModelType.MotorcycleBasic;
            else if (resId == Resource.Id.SubType_SLT_DSC) uiModelType = UiModelType.MotorcycleDSC;
            else if (resId == Resource.Id.SubType_SLT_4WS) uiModelType = UiModelType.Motorcycle4WS;
            else if (resId == Resource.Id.SubType_Guided) uiModelType = UiModelType.Guided;

            return uiModelType;
        }


        /// <summary>
        /// Connects each widget to its view model property so that every user change is written
        /// straight into ViewModel.Model or ViewModel.Settings. Boolean groups store true when
        /// index 1 is selected.
        /// </summary>
        private void RegisterEventHandlers()
        {
            // Removes the handler before adding it so that ModelChanged calls ApplySettings only
            // once per change.
            ViewModel.ModelChanged -= ViewModel_ModelChanged;
            ViewModel.ModelChanged += ViewModel_ModelChanged;
            // Both exit buttons and the view model's ExitClicked event end up in
            // HandleExitClicked. The buttons pass this activity as the sender.
            _exitButton.Click += (object? sender, EventArgs args) =>
            {
                HandleExitClicked(this, EventArgs.Empty);
            };
            _exitButton2.Click += (object? sender, EventArgs args) =>
            {
                HandleExitClicked(this, EventArgs.Empty);
            };
            // The header button and the footer forward button both advance the wizard through the
            // view model, which then raises CurrentPageChanged.
            _nextPageButton.Click += (object? sender, EventArgs args) =>
            {
                ViewModel.NextPage();
            };

            _prevPageButton.Click += (object? sender, EventArgs args) =>
            {
                ViewModel.PreviousPage();
            };
            _nextPageButton2.Click += (object? sender, EventArgs args) =>
            {
                ViewModel.NextPage();
            };

            _userNameText.TextChanged += (object? sender, TextChangedEventArgs args) =>
            {
                // The null-forgiving operator assumes the text is never null, and the username is
                // written on every keystroke.
                ViewModel.Settings.Username = _userNameText.Text!;
            };

            _modelNameText.TextChanged += (object? sender, TextChangedEventArgs args) =>
            {
                ViewModel.Model.Name = _modelNameText.Text!;
            };

            _subTypeIndexGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                // Converts the checked button ID back to a model type. With LMT unsupported, the
                // hidden LMT button would map to Standard.
                ViewModel.CurUiModelType = ResIdToUiModelType(Utils.GetGroupSelectedID(_subTypeIndexGroup));
            };

            _channelCountIndexGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.ChannelCountIndex = Utils.GetGroupSelectedIndex(_channelCountIndexGroup);
            };

            _avcActiveGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.AvcActive = Utils.GetGroupSelectedIndex(_avcActiveGroup) == 1;
            };

            _powerGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                // Casts the selected index back to PowerSystem, which relies on the same order as
                // the ApplySettings mapping.
                ViewModel.Model.Power = (PowerSystem)Utils.GetGroupSelectedIndex(_powerGroup);
            };

            _reverseCapableGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.ReverseCapable = Utils.GetGroupSelectedIndex(_reverseCapableGroup) == 1;
            };

            _dualMotorsGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.DualElecMotors = Utils.GetGroupSelectedIndex(_dualMotorsGroup) == 1;
            };

            // The selector handlers read the SelectedChannel property and ignore the int passed
            // with the event.
            _acs_dualFrontMotorGroup.SelectedChannelChange += (object? sender, int args) =>
            {
                ViewModel.Model.DualFrontMotorAuxChannel = _acs_dualFrontMotorGroup.SelectedChannel;
            };

            _elecAwsGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.ElecAws = Utils.GetGroupSelectedIndex(_elecAwsGroup) == 1;
            };

            _acs_awsRearServoGroup.SelectedChannelChange += (object? sender, int args) =>
            {
                ViewModel.Model.ElecAwsRearServoAuxChannel = _acs_awsRearServoGroup.SelectedChannel;
            };

            _rossActiveGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.RossActive = Utils.GetGroupSelectedIndex(_rossActiveGroup) == 1;
            };

            _acs_rossAuxChannelGroup.SelectedChannelChange += (object? sender, int args) =>
            {
                ViewModel.Model.RossAuxChannel = _acs_rossAuxChannelGroup.SelectedChannel;
            };

            _indepBrakeGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.IndependentBrake = Utils.GetGroupSelectedIndex(_indepBrakeGroup) == 1;
            };

            _acs_indepBrakeAuxChannelGroup.SelectedChannelChange += (object? sender, int args) =>
            {
                ViewModel.Model.IndependentBrakeAuxChannel = _acs_indepBrakeAuxChannelGroup.SelectedChannel;
            };

            _gasDualServoGroup.CheckedChange += (object? sender, RadioGroup.CheckedChangeEventArgs args) =>
            {
                ViewModel.Model.GasDualServoSteering = Utils.GetGroupSelectedIndex(_gasDualServoGroup) == 1;
            };

            _acs_gasDualServoAuxChannelGroup.SelectedChannelChange += (object? sender, int args) =>
            {
                ViewModel.Model.GasDualSteeringServoAuxChannel = _acs_gasDualServoAuxChannelGroup.SelectedChannel;
            };
        }

        /// <summary>
        /// The order of the Add calls sets the page numbers: the username page is 0, the model type
        /// page is 1, and so on up to the done page at 19. The wrapper is cached on its own and is
        /// never part of the list.
        /// </summary>
        private void SetupCurrentPage()
        {
            _pages.Add(FindViewById(Resource.Id.PageUsername)!);
            _modelSetupWrapperPage = FindViewById(Resource.Id.PageModelSetup)!;
            _pages.Add(FindViewById(Resource.Id.ScrollModelType)!);
            _pages.Add(FindViewById(Resource.Id.ScrollModelName)!);
            _pages.Add(FindViewById(Resource.Id.ScrollChannelCount)!);
            _pages.Add(FindViewById(Resource.Id.ScrollAVC)!);
            _pages.Add(FindViewById(Resource.Id.ScrollGasElectric)!);
            _pages.Add(FindViewById(Resource.Id.ScrollReverse)!);
            _pages.Add(FindViewById(Resource.Id.ScrollFrontRearMotors)!);
            _pages.Add(FindViewById(Resource.Id.ScrollFrontMotorServo)!);
            _pages.Add(FindViewById(Resource.Id.ScrollElecSteering)!);
            _pages.Add(FindViewById(Resource.Id.ScrollElecSteeringServo)!);
            _pages.Add(FindViewById(Resource.Id.ScrollROSS)!);
            _pages.Add(FindViewById(Resource.Id.ScrollROSSServo)!);
            _pages.Add(FindViewById(Resource.Id.ScrollThrottleBrake)!);
            _pages.Add(FindViewById(Resource.Id.ScrollBrakeServo)!);
            _pages.Add(FindViewById(Resource.Id.ScrollGasSteering)!);
            _pages.Add(FindViewById(Resource.Id.ScrollGasSteeringServo)!);
            _pages.Add(FindViewById(Resource.Id.ScrollMappingsConfirmation)!);
            _pages.Add(FindViewById(Resource.Id.ScrollGoToBinding)!);
            _pages.Add(FindViewById(Resource.Id.ScrollDoneNoBinding)!);

            _mappingsView = FindViewById<MappingsView>(Resource.Id.MappingsRxList)!;
            _footerBackBtn = FindViewById(Resource.Id.FooterBackButton)!;
            _footerForwardBtn = FindViewById(Resource.Id.FooterForwardButton)!;

            // Runs the page-change handler once by hand, moving forward, so that only the view
            // model's current page starts out visible.
            HandleCurrentPageChanged(this, new SetupPageChangedEventArgs() { MovingForward = true });
        }

        /// <summary>
        /// Caches the scroll views that Scroll chooses from, based on the current page.
        /// </summary>
        private void SetupScrollViews()
        {
            _channelCountScrollView = FindViewById<ScrollView>(Resource.Id.ScrollChannelCountSV)!;
            _frontMotorServoScrollView = FindViewById<ScrollView>(Resource.Id.ScrollFrontMotorServoSV)!;
            _elecSteeringServoScrollView = FindViewById<ScrollView>(Resource.Id.ScrollElecSteeringServoSV)!;
            _rossServoScrollView = FindViewById<ScrollView>(Resource.Id.ScrollROSSServoSV)!;
            _brakeServoScrollView = FindViewById<ScrollView>(Resource.Id.ScrollBrakeServoSV)!;
            _gasSteeringScrollView = FindViewById<ScrollView>(Resource.Id.ScrollGasSteeringServoSV)!;
        }


        /// <summary>
        /// For example, at page 0 the wrapper is hidden. At pages 18 and 19, the binding and done
        /// pages, the forward button is hidden. The back button is hidden only on the model type
        /// page when the wizard is not in OOBE mode.
        /// </summary>
        private void HandleCurrentPageChanged(object? sender, SetupPageChangedEventArgs args)
        {
            _modelSetupWrapperPage.Visibility = (ViewModel.CurrentPage == 0) ? ViewStates.Gone : ViewStates.Visible;
            _footerBackBtn.Visibility = (ViewModel.CurrentPage == ModelSetupViewModel.SETUP_PAGE_MODEL_TYPE && !ViewModel.IsOobe) ? ViewStates.Gone : ViewStates.Visible;
            _footerForwardBtn.Visibility = (ViewModel.CurrentPage >= 18) ? ViewStates.Gone : ViewStates.Visible;
            // Loads the latest model into the mappings list on arrival, so the list shows the
            // choices made on the earlier pages.
            if (ViewModel.CurrentPage == ModelSetupViewModel.SETUP_PAGE_MAPPINGS)
            {
                _mappingsView.SetModel(ViewModel.Model);
            }

            UpdatePageVisibility(args.MovingForward);
        }

        /// <summary>
        /// Hides the LMT 2.0 choice when LMT is not supported. This matches the Standard fallback
        /// in both type mapping methods.
        /// </summary>
        private void UpdateVisibleModelTypes()
        {
            RadioButton? radioLMT2p0 = FindViewById<RadioButton>(Resource.Id.SubType_LMT_2_0);
            if (radioLMT2p0 != null)
            {
                radioLMT2p0.Visibility = Core.Globals.Features.LMTSupported ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Walks all pages in the direction of travel, from the first page when moving forward or
        /// from the last when moving back. It hides every page except the current one, makes the
        /// current one visible, and refreshes the aux buttons on each page.
        /// </summary>
        private void UpdatePageVisibility(bool movingForward)
        {
            Func<int, bool> forLoopCheck;
            Func<int, int> incrementOp;
            int startIndex = 0;

            if (movingForward)
            {
                forLoopCheck = (int x) => { return x < _pages.Count; };
                incrementOp = (int x) => { return x + 1; };
            }
            else
            {
                forLoopCheck = (int x) => { return x >= 0; };
                incrementOp = (int x) => { return x - 1; };
                // For example, with 20 pages a backward walk starts at index 19 and stops after
                // index 0.
                startIndex = _pages.Count - 1;
            }

            for (int pageIndex = startIndex; forLoopCheck(pageIndex); pageIndex = incrementOp(pageIndex))
            {
                var setupPage = _pages[pageIndex];

                // Hidden pages are left alone, so a page's Visibility changes only when it
                // actually has to.
                if (pageIndex != ViewModel.CurrentPage && setupPage.Visibility != ViewStates.Gone)
                {
                    setupPage.Visibility = ViewStates.Gone;
                }
                else if (pageIndex == ViewModel.CurrentPage)
                {
                    // Make sure the current page is visible.
                    setupPage.Visibility = ViewStates.Visible;
                }

                SetAuxButtonVisibility(setupPage);
            }
        }

        /// <summary>
        /// Looks for the page's aux channel selector, trying group IDs 1 to 5 in order and using
        /// the first one found. Buttons 1 to NumAuxChannels are shown or hidden by whether the view
        /// model reports that aux channel as available. Pages without a selector are left
        /// unchanged.
        /// </summary>
        private void SetAuxButtonVisibility(View page)
        {
            var acs = page.FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup1);
            if (acs == null)
            {
                acs = page.FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup2);
            }
            if (acs == null)
            {
                acs = page.FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup3);
            }
            if (acs == null)
            {
                acs = page.FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup4);
            }
            if (acs == null)
            {
                acs = page.FindViewById<AuxChannelSelector>(Resource.Id.AuxChannelSelectGroup5);
            }

            if (acs != null)
            {
                for (int auxInx = 1; auxInx <= acs.NumAuxChannels; auxInx++)
                {
                    acs.SetButtonVisibility(auxInx, ViewModel.IsAuxAvailable(auxInx));
                }
            }
        }

        /// <summary>
        /// In OOBE mode the dialog shows only an OK button with a message that exit is not allowed,
        /// so the user stays in the wizard. Otherwise the dialog asks for confirmation, and
        /// choosing Yes leaves for the dashboard.
        /// </summary>
        private void HandleExitClicked(object? sender, EventArgs e)
        {
            DialogYesNoFragment dlg = new DialogYesNoFragment() { YesButtonText = Resource.String.DialogOkButton };

            if (ViewModel.IsOobe)
            {
                dlg.Message = Resource.String.ExitOobeNotAllowed;
            }
            else
            {
                dlg.NoButtonText = Resource.String.DialogCancelButton;
                dlg.Message = Resource.String.ExitModelSetupConfirmation;
                dlg.Dismissed += (DialogResultEventArgs dismissedArgs) =>
                {
                    if (dismissedArgs.Result == DialogResult.Yes)
                    {
                        ExitToDashboard();
                    }
                };
            }
            dlg.Show(SupportFragmentManager, "ExitDialog");
        }


        /// <summary>
        /// Shows a dialog with only an OK button. It is raised by the view model's
        /// ShowBlankTextError event.
        /// </summary>
        private void ShowBlankTextError(object? sender, EventArgs e)
        {
            DialogYesNoFragment dlg = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.DialogOkButton,
                Message = Resource.String.BlankTextNotAllowedError
            };
            dlg.Show(SupportFragmentManager, "BlankTextErrorDialog");
        }

        /// <summary>
        /// Clears the OOBE flag and then asks the view model to apply the collected changes. On
        /// failure it returns false without leaving. On success it goes to binding if the model has
        /// no binding type yet, or to the dashboard otherwise, and both paths finish this activity.
        /// </summary>
        public bool CompleteSetup()
        {
            ViewModel.IsOobe = false;
            if (!ViewModel.SetupModelFromChanges())
            {
                return false;
            }

            // If we haven't bound this model yet, go to binding
            if (ViewModel.Model.BindingType == EBindType.Unknown)
            {
                CloseAndBindModel();
            }
            else
            {
                // Back to mainActivity
                ExitToDashboard();
            }
            return true;

        }

        /// <summary>
        /// Restarts MainActivity with its arguments serialized as JSON in the intent extras, asking
        /// it to open the model bind fragment. Finish then removes this activity from the back
        /// stack.
        /// </summary>
        private void CloseAndBindModel()
        {
            // restart MainActivity to continue setup
            var args = new MainViewModelArgs()
            {
                InitialFrag = FragmentId.ModelBind,
                Page = DashboardPage.ModelSetup
            };

            string json = JsonConvert.SerializeObject(args);
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra(PritaRenActivityParams.JSON_PARAMS, json);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Same as CloseAndBindModel except that the initial fragment is the dashboard. This is
        /// used when the setup completes for an already bound model or when the user confirms exit.
        /// </summary>
        public void ExitToDashboard()
        {
            // restart MainActivity on the dashboard
            var args = new MainViewModelArgs()
            {
                InitialFrag = FragmentId.Dashboard,
                Page = DashboardPage.ModelSetup
            };

            string json = JsonConvert.SerializeObject(args);
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra(PritaRenActivityParams.JSON_PARAMS, json);
            StartActivity(intent);
            Finish();
        }
    }
}
