using PritaRen.Core.Utils;
using Newtonsoft.Json;
using PritaRen.Core.Services;
using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// The transmitter's own settings and the model in use. The settings are kept in
    /// SystemSettings.json in Globals.PritaRenDataPath: read back when made, written when the app
    /// asks for its settings to be persisted (SettingsPersistedMessage) or Save is called.
    /// </summary>
    public class SystemSettings : PropertyChangedRepeater, IListener<SettingsPersistedMessage>
    {
        public const string FileName = "SystemSettings.json";

        private Model _currentModel;
        private string _serialNumber;
        private Units _unitsMode = Units.US;
        private bool _radioIsRegistered;
        private string _username;

        public SystemSettings()
        {
            Load();
            Globals.IoC.Resolve<IMessageService>()?.AddListener(this);
        }

        /// <summary>
        /// The model in use. Until a model is set, the first read lets the ModelManager load the
        /// stored models and activate the current one.
        /// </summary>
        [JsonIgnore]
        public Model CurrentModel
        {
            get
            {
                if (_currentModel == null && Globals.IoC.IsRegistered<ModelManager>())
                {
                    Globals.IoC.Resolve<ModelManager>();
                }
                return _currentModel;
            }
            set => SetProperty(ref _currentModel, value);
        }

        /// <summary>
        /// The transmitter's serial number as the CP reports it.
        /// </summary>
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public Units UnitsMode
        {
            get => _unitsMode;
            set => SetProperty(ref _unitsMode, value);
        }

        public TxBatteryAlarmInfo TxBattAlarmInfo { get; set; } = new TxBatteryAlarmInfo();

        /// <summary>
        /// The driver's name as the screens show it; the default name until one is given.
        /// </summary>
        public string Username
        {
            get => _username ?? Globals.IoC.Resolve<ILocalizedStringService>()?.DefaultUsername;
            set => SetProperty(ref _username, value);
        }

        /// <summary>
        /// The permission to draw over other apps is still to be checked (and asked for).
        /// </summary>
        public bool OverlayCheckRequired { get; set; } = true;

        /// <summary>
        /// The transmitter's serial number is registered to an account.
        /// </summary>
        public bool RadioIsRegistered
        {
            get => _radioIsRegistered;
            set => SetProperty(ref _radioIsRegistered, value);
        }

        /// <summary>The transmitter's drive time, as last written through.</summary>
        public TimeSpan TotalDriveTime { get; set; }

        /// <summary>The first-run setup was finished: the app starts on the main screen.</summary>
        public bool OobeCompleted { get; set; }

        /// <summary>How the power button puts the transmitter to sleep: 0 double click, 1 single click.</summary>
        public int SleepModeTriggerKey { get; set; }

        /// <summary>What the dashboard's battery indicator shows.</summary>
        public BatteryIndicatorDisplay BatteryIndicatorDisplayType { get; set; }

        /// <summary>Stores the settings and the models now: each keeper of them writes its file.</summary>
        public void SaveChanges(bool flushData)
        {
            Globals.IoC.Resolve<IMessageService>()?.Publish(new SettingsPersistedMessage());
        }

        private void Load()
        {
            DataFile.Populate(FileName, this);
        }

        public void Save()
        {
            DataFile.Write(FileName, this);
        }

        public void MessageReceived(SettingsPersistedMessage message)
        {
            Save();
        }

        private RollOutDisplay _rollOutDisplayType = RollOutDisplay.Inches;

        /// <summary>
        /// The unit the telemetry setup shows the roll-out in.
        /// </summary>
        public RollOutDisplay RollOutDisplayType
        {
            get => _rollOutDisplayType;
            set => SetProperty(ref _rollOutDisplayType, value);
        }
    }
}
