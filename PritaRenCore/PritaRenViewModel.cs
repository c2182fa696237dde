using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Utilities;

namespace PritaRen.Core
{
    /// <summary>
    /// Base of the screens' view models: takes the screen's JSON arguments, is started once, and
    /// knows whether its screen is showing.
    /// </summary>
    public abstract class PritaRenViewModel : PropertyChangedRepeater
    {
        private bool _isViewShowing;

        /// <summary>The transmitter's settings; the screens call them by both names.</summary>
        [JsonIgnore]
        public SystemSettings Settings => Globals.IoC.Resolve<SystemSettings>();

        [JsonIgnore]
        public SystemSettings SystemSettings => Settings;

        [JsonIgnore]
        public Model CurrentModel => Settings.CurrentModel;

        /// <summary>What the CP reports: inputs, trims, telemetry.</summary>
        [JsonIgnore]
        public MonitorStatus MonitorStatus => Globals.IoC.Resolve<MonitorStatus>();

        [JsonIgnore]
        public bool IsViewShowing
        {
            get => _isViewShowing;
            private set => SetProperty(ref _isViewShowing, value);
        }

        /// <summary>
        /// Sets the view model's properties from the JSON object a screen was started with.
        /// </summary>
        public virtual void InitFromBundle(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                JsonConvert.PopulateObject(json, this);
            }
        }

        /// <summary>
        /// Called once the arguments are in place, before the screen sets its layout.
        /// </summary>
        public virtual void Start()
        {
        }

        public void OnViewShowing()
        {
            IsViewShowing = true;
        }

        /// <summary>
        /// The screen closes: what was edited on it is stored (and so reaches the CP).
        /// </summary>
        public void OnViewHiding()
        {
            IsViewShowing = false;
            Settings?.SaveChanges(true);
        }
    }
}
