using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// The start's work behind the splash screen: the CP link, the firmware checks, the command
    /// files' modes, and the push of the current model to the CP.
    /// </summary>
    public class SplashScreenViewModel : PritaRenViewModel
    {
        /// <summary>The CP firmware version this app is built against (major, minor, build).</summary>
        private static readonly Version _requiredFirmwareVersion = new Version(1, 4, 7);

        private const string CpUpdateWorkaroundKey = "CpUpdateWorkaround";

        public enum VersionSupport
        {
            Supported,
            UpdateRequired,
        }

        public bool IsUpdaterCmd { get; set; }

        public bool IsServiceCmd { get; set; }

        public bool IsFactoryCmd { get; set; }

        public bool IsComplianceCmd { get; set; }

        /// <summary>The CP link, once the splash screen has bound the service.</summary>
        private ICPService CPService => Globals.IoC.Resolve<ICPService>();

        public bool IsCPInitialized => CPService?.IsInitialized ?? false;

        public bool IsFactoryMode => CPService?.IsFactoryMode ?? false;

        public IFirmwareManager FirmwareManager => Globals.IoC.Resolve<IFirmwareManager>();

        public IRfUpdater RfUpdater => Globals.IoC.Resolve<IRfUpdater>();

        public string RequiredFirmwareVersion =>
            $"{_requiredFirmwareVersion.Major}.{_requiredFirmwareVersion.Minor:D2}.{_requiredFirmwareVersion.Build:D2}";

        public string RequiredRfFirmwareVersion => RfUpdater?.EmbeddedRfVersionString();

        /// <summary>A missing updater has nothing to compare, so the RF module counts as up to date.</summary>
        public bool RfVersionIsUpToDate => RfUpdater?.RfModIsUpToDate() ?? true;

        public VersionSupport VersionIsSupported
        {
            get
            {
                var data = CPService.GetVersionData();
                var version = new Version(data.FirmwareMajor, data.FirmwareMinor, data.FirmwareBuild);
                return version >= _requiredFirmwareVersion ? VersionSupport.Supported : VersionSupport.UpdateRequired;
            }
        }

        /// <summary>Set when a CP update failed, so the next start can use the sleep workaround.</summary>
        public bool IsCpUpdateWorkaroundNeeded
        {
            get
            {
                var state = new CpUpdateState();
                Globals.IoC.Resolve<IPersistenceService>()?.PopulateInto(CpUpdateWorkaroundKey, state);
                return state.WorkaroundNeeded;
            }
        }

        public void SetCpUpdateWorkaroundFlag(bool needed)
        {
            Globals.IoC.Resolve<IPersistenceService>()?.SavePublicValues(CpUpdateWorkaroundKey,
                new CpUpdateState { WorkaroundNeeded = needed }, true);
        }

        public bool CheckRfVersion() => RfVersionIsUpToDate;

        /// <summary>
        /// Runs on the splash screen's background task: loads the models, then waits for the
        /// service the splash screen binds and links the CP monitor to it.
        /// </summary>
        public void InitializeApp()
        {
            Globals.IoC.Resolve<ModelManager>();
            Globals.IoC.Resolve<ICPBackgroundMonitor>().Initialize();
        }

        /// <summary>
        /// Pushes the current model to the CP and keeps the CP in step with later changes;
        /// false when the CP refused the push.
        /// </summary>
        public bool StartSettingsObserver()
        {
            try
            {
                // A later start (after a restore) pushes through the observer already running.
                var observer = Globals.IoC.Resolve<SettingsToCPObserver>();
                if (observer != null)
                {
                    observer.PushModel(CurrentModel);
                    return true;
                }
                observer = new SettingsToCPObserver(CPService, Settings, Globals.IoC.Resolve<ModelManager>());
                observer.PushModel(CurrentModel);
                observer.Start();
                Globals.IoC.Register(observer);
                return true;
            }
            catch (Exception e)
            {
                SollazaLogger.WriteLine($"Settings observer: {e}");
                return false;
            }
        }

        /// <summary>The start is done: the CP's inputs are watched from here on.</summary>
        public void OnObserverStarted()
        {
            Globals.IoC.Resolve<ICPBackgroundMonitor>().StartMonitoring();
        }

        private class CpUpdateState
        {
            public bool WorkaroundNeeded { get; set; }
        }
    }

    /// <summary>
    /// What the main screen opens with: the content page, and the dashboard page shown first.
    /// Started with no arguments (from the splash screen), it opens the dashboard.
    /// </summary>
    public class MainViewModelArgs
    {
        public FragmentId InitialFrag { get; set; } = FragmentId.dashboard;

        public DashboardPage Page { get; set; } = DashboardPage.Dashboard;
    }

    /// <summary>View model of the main screen, set from its <see cref="MainViewModelArgs"/>.</summary>
    public class MainViewModel : PritaRenViewModel
    {
        public FragmentId InitialFrag { get; set; } = FragmentId.dashboard;

        public DashboardPage Page { get; set; } = DashboardPage.Dashboard;
    }

    /// <summary>How the model setup screen is opened.</summary>
    public class ModelSetupViewModelArgs
    {
        public SetupMode SetupMode { get; set; }
    }

    /// <summary>
    /// The model setup wizard: a page at a time, on a working copy of the model (a new one when a
    /// model is added), which SetupModelFromChanges stores. Pages that do not apply to the choices
    /// made are skipped: the user name page outside the first run, the electric or gas pages of
    /// the other power system, and a function's servo page while the function is off.
    /// </summary>
    public class ModelSetupViewModel : PritaRenViewModel
    {
        private const int SETUP_PAGE_USERNAME = 0;
        public const int SETUP_PAGE_MODEL_TYPE = 1;
        private const int SETUP_PAGE_MODEL_NAME = 2;
        public const int SETUP_PAGE_CHNL_COUNT = 3;
        private const int SETUP_PAGE_MOTORS = 7;
        public const int SETUP_PAGE_FRT_MOTOR_SRVO = 8;
        private const int SETUP_PAGE_ELEC_STEER = 9;
        public const int SETUP_PAGE_ELEC_STEER_SRVO = 10;
        public const int SETUP_PAGE_ROSS_SRVO = 12;
        public const int SETUP_PAGE_BRAKE_SRVO = 14;
        private const int SETUP_PAGE_GAS_STEER = 15;
        public const int SETUP_PAGE_GAS_STEER_SRVO = 16;
        public const int SETUP_PAGE_MAPPINGS = 17;
        private const int SETUP_PAGE_GO_TO_BINDING = 18;
        private const int SETUP_PAGE_DONE_NO_BINDING = 19;

        /// <summary>
        /// The channel counts offered, in the order of the channel count choices: a basic
        /// receiver, the model's default, and steering and throttle with all ten aux channels.
        /// </summary>
        private static readonly int[] ChannelCounts = { 4, 6, 12 };

        /// <summary>A receiver channel's default name and abbreviation, and their motorcycle forms.</summary>
        public class FeatureNames
        {
            public string Name { get; set; }

            public string Abbr { get; set; }

            public string MotorcycleName { get; set; }

            public string MotorcycleAbbr { get; set; }
        }

        public SetupMode SetupMode { get; set; }

        [JsonIgnore]
        public bool IsOobe { get; set; }

        [JsonIgnore]
        public FeatureNames[] DefaultAuxFeatureNames { get; set; }

        /// <summary>The model being set up.</summary>
        [JsonIgnore]
        public Model Model { get; private set; }

        [JsonIgnore]
        public int CurrentPage { get; private set; }

        public event EventHandler<SetupPageChangedEventArgs> CurrentPageChanged;

        /// <summary>The model's choices changed, so the screen shows them again.</summary>
        public event EventHandler ModelChanged;

        /// <summary>Back was asked for on the first page: the screen asks whether to leave.</summary>
        public event EventHandler ExitClicked;

        /// <summary>A name was left blank, so the page does not move on.</summary>
        public event EventHandler ShowBlankTextError;

        private ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        public override void Start()
        {
            base.Start();
            IsOobe = SetupMode == SetupMode.OobeSetup;
            Model = SetupMode == SetupMode.General ? Manager.NewModel() : ModelManager.FromJson(ModelManager.ToJson(CurrentModel));
            CurrentPage = IsOobe ? SETUP_PAGE_USERNAME : SETUP_PAGE_MODEL_TYPE;
        }

        [JsonIgnore]
        public UiModelType CurUiModelType
        {
            get => Model.UiModelType;
            set
            {
                if (Model.UiModelType == value)
                {
                    return;
                }
                Model.UiModelType = value;
                NameAuxChannels();
                ModelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gives the aux channels, in every drive mode, the default names of the kind of model
        /// chosen (a motorcycle's channels have functions of their own), aux channel 1 first.
        /// </summary>
        private void NameAuxChannels()
        {
            bool motorcycle = Model.VehicleSupportsMotorcycle;
            for (int auxChannel = 1; auxChannel <= (DefaultAuxFeatureNames?.Length ?? 0); auxChannel++)
            {
                var names = DefaultAuxFeatureNames[auxChannel - 1];
                Model.GetOrAddAuxChannelSettings(auxChannel);
                foreach (var settings in Model.DriveModes.SelectMany(d => d.AuxFeatures).Where(a => a.AuxChannelNumber == auxChannel))
                {
                    settings.Name = motorcycle ? names.MotorcycleName : names.Name;
                    settings.Abbr = motorcycle ? names.MotorcycleAbbr : names.Abbr;
                }
            }
        }

        /// <summary>The choice of the model's channel count; a count not offered shows as none.</summary>
        [JsonIgnore]
        public int ChannelCountIndex
        {
            get => Array.IndexOf(ChannelCounts, Model.MonitorCount);
            set
            {
                if (value >= 0 && value < ChannelCounts.Length)
                {
                    Model.MonitorCount = ChannelCounts[value];
                }
            }
        }

        /// <summary>The aux channel (1 is the first) is among the model's channels.</summary>
        public bool IsAuxAvailable(int auxChannel) => auxChannel >= 1 && auxChannel <= Model.NumAuxSettings();

        public void NextPage()
        {
            if ((CurrentPage == SETUP_PAGE_USERNAME && string.IsNullOrWhiteSpace(Settings.Username))
                || (CurrentPage == SETUP_PAGE_MODEL_NAME && string.IsNullOrWhiteSpace(Model.Name)))
            {
                ShowBlankTextError?.Invoke(this, EventArgs.Empty);
                return;
            }
            for (int page = CurrentPage + 1; page <= SETUP_PAGE_DONE_NO_BINDING; page++)
            {
                if (PageApplies(page))
                {
                    ShowPage(page, true);
                    return;
                }
            }
        }

        public void PreviousPage()
        {
            for (int page = CurrentPage - 1; page >= SETUP_PAGE_USERNAME; page--)
            {
                if (PageApplies(page))
                {
                    ShowPage(page, false);
                    return;
                }
            }
            ExitClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ShowPage(int page, bool forward)
        {
            CurrentPage = page;
            CurrentPageChanged?.Invoke(this, new SetupPageChangedEventArgs { MovingForward = forward });
        }

        private bool PageApplies(int page)
        {
            bool electric = Model.Power == PowerSystem.Electric;
            switch (page)
            {
                case SETUP_PAGE_USERNAME:
                    return IsOobe;
                case SETUP_PAGE_MOTORS:
                case SETUP_PAGE_ELEC_STEER:
                    return electric;
                case SETUP_PAGE_FRT_MOTOR_SRVO:
                    return electric && Model.DualElecMotors;
                case SETUP_PAGE_ELEC_STEER_SRVO:
                    return electric && Model.ElecAws;
                case SETUP_PAGE_ROSS_SRVO:
                    return Model.RossActive;
                case SETUP_PAGE_BRAKE_SRVO:
                    return Model.IndependentBrake;
                case SETUP_PAGE_GAS_STEER:
                    return !electric;
                case SETUP_PAGE_GAS_STEER_SRVO:
                    return !electric && Model.GasDualServoSteering;
                case SETUP_PAGE_GO_TO_BINDING:
                    return Model.BindingType == EBindType.Unknown;
                case SETUP_PAGE_DONE_NO_BINDING:
                    return Model.BindingType != EBindType.Unknown;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Stores the model set up: a new one is added and put in use, else it takes the place of
        /// the model it was copied from; the first run is then done. False when no more models fit.
        /// </summary>
        public bool SetupModelFromChanges()
        {
            if (SetupMode == SetupMode.General)
            {
                if (!Manager.Add(Model))
                {
                    return false;
                }
                Manager.Activate(Model);
            }
            else if (!Manager.Replace(CurrentModel, Model))
            {
                return false;
            }
            Settings.OobeCompleted = true;
            Settings.SaveChanges(true);
            return true;
        }
    }

    /// <summary>
    /// The dashboard's pager: the page on show, and the page to show next time it is built (set by
    /// the main screen, used once). One instance lives as long as the app, so the page shown is
    /// kept while the dashboard is away.
    /// </summary>
    public class DashboardViewModel : PritaRenViewModel
    {
        public DashboardPage CurrentPage { get; set; } = DashboardPage.Dashboard;

        public DashboardPage? DefaultPage { get; set; }
    }

    public class DashboardHomeViewModel : PritaRenViewModel
    {
    }

    public class DashboardMonitorViewModel : PritaRenViewModel
    {
    }

    /// <summary>The setup page's buttons: AVC setup is offered for a model with AVC active.</summary>
    public class DashboardSetupViewModel : PritaRenViewModel
    {
        [JsonIgnore]
        public bool ShowAVCButton => CurrentModel.AvcActive;
    }

    /// <summary>The model list: picking the model in use, adding, importing, and the one to edit.</summary>
    public class ModelManagementViewModel : PritaRenViewModel
    {
        private ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        [JsonIgnore]
        public IReadOnlyList<Model> Models => Manager.Models;

        public bool CanCreate() => Manager.CanCreate;

        public bool ActivateModel(Model model)
        {
            Manager.Activate(model);
            return true;
        }

        /// <summary>The model properties screen opened next edits this model.</summary>
        public void EditModel(Model model) => ModelPropertiesViewModel.Editing = model;

        public bool ImportModel(string json) => Manager.Import(json);

        public string GetWarningDescription(EWarning warning) => Globals.IoC.Resolve<IWarningManager>().GetWarningDescription(warning);
    }

    /// <summary>
    /// One model's properties, the model picked on the model list (else the one in use): its
    /// name, picture and colour, and its export, copy, reset and removal.
    /// </summary>
    public class ModelPropertiesViewModel : PritaRenViewModel
    {
        internal static Model Editing { get; set; }

        private ModelManager Manager => Globals.IoC.Resolve<ModelManager>();

        [JsonIgnore]
        public Model EditingModel => Editing != null && Manager.Models.Contains(Editing) ? Editing : CurrentModel;

        public void UpdateColor(string colorHex) => EditingModel.ModelColorHex = colorHex;

        public string GetEditingModelBackupJson() => ModelManager.ToJson(EditingModel);

        public bool CanDelete() => Manager.Models.Count > 1;

        public bool Delete() => Manager.Delete(EditingModel);

        public bool Duplicate() => Manager.Duplicate(EditingModel);

        public void Reset() => Manager.Activate(Editing = Manager.Reset(EditingModel));
    }

    /// <summary>The app's settings screen: the settings themselves, and their backup and restore.</summary>
    public class SettingsViewModel : PritaRenViewModel
    {
        public string GetBackupAsJson() => Globals.IoC.Resolve<ModelManager>().GetBackupJson();

        public void RestoreBackupFromJson(string json) => Globals.IoC.Resolve<ModelManager>().RestoreBackup(json);
    }

    public class OverlayPermissionsViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageOneViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageTwoViewModel : PritaRenViewModel
    {
    }

    public class OverlayPageThreeViewModel : PritaRenViewModel
    {
    }
}
