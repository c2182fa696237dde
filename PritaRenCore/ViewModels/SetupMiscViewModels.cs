using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model of the binding screen: binds the receiver at the model's frame rate and reports
    /// where binding stands and the protocol bound with.
    /// </summary>
    public class SetupBindingViewModel : PritaRenViewModel
    {
        private const int BindPollMs = 250;
        private const int BindTimeoutMs = 30000;

        private readonly ICPService _cp = Globals.IoC.Resolve<ICPService>();
        private CancellationTokenSource _binding;

        /// <summary>
        /// The frame rate the next bind uses, kept with the model.
        /// </summary>
        [JsonIgnore]
        public EFrameRate PreferredFrameRate
        {
            get => CurrentModel.FrameRate;
            set
            {
                if (CurrentModel.FrameRate != value)
                {
                    CurrentModel.FrameRate = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// A stored frame rate that is not one of the rates becomes 11 ms.
        /// </summary>
        public void ValidateFrameRate()
        {
            if (!Enum.IsDefined(typeof(EFrameRate), CurrentModel.FrameRate))
            {
                PreferredFrameRate = EFrameRate.FrameRate11ms;
            }
        }

        /// <summary>
        /// Reads where binding stands and calls back, from a worker thread, with it and the
        /// protocol: the receiver's when bound, else the one the model was last bound with.
        /// </summary>
        public void CheckBindingStatus(Action<EBindState, EBindType> callback)
        {
            if (_cp == null)
            {
                return;
            }
            Task.Run(() =>
            {
                var state = _cp.GetBindStatus();
                callback(state, state == EBindState.Bound ? StoreBindType() : CurrentModel.BindingType);
            });
        }

        /// <summary>
        /// Starts binding at the preferred frame rate and watches the CP until the receiver is
        /// bound (the callback gets Bound and the protocol, which the model keeps) or the time is
        /// up (the callback gets Detecting: no protocol was found). The callback comes from a
        /// worker thread; AbortBinding stops the watch without a callback.
        /// </summary>
        public void StartBinding(Action<EBindState, EBindType> callback)
        {
            AbortBinding();
            if (_cp == null)
            {
                callback(EBindState.Idle, EBindType.Detecting);
                return;
            }
            var binding = new CancellationTokenSource();
            _binding = binding;
            _cp.StartBinding(PreferredFrameRate);
            Task.Run(async () =>
            {
                var started = Environment.TickCount64;
                while (!binding.IsCancellationRequested)
                {
                    await Task.Delay(BindPollMs);
                    if (binding.IsCancellationRequested)
                    {
                        return;
                    }
                    var state = _cp.GetBindStatus();
                    if (state == EBindState.Bound)
                    {
                        callback(state, StoreBindType());
                        return;
                    }
                    if (Environment.TickCount64 - started >= BindTimeoutMs)
                    {
                        callback(state, EBindType.Detecting);
                        return;
                    }
                }
            });
        }

        public void AbortBinding()
        {
            _binding?.Cancel();
            _binding = null;
        }

        private EBindType StoreBindType()
        {
            var type = _cp.GetBindType();
            CurrentModel.BindingType = type;
            return type;
        }
    }

    /// <summary>
    /// View model of the drive modes screen: the model's drive modes, which it adds and removes,
    /// and sends to the CP with the control that switches them.
    /// </summary>
    public class SetupDriveModesViewModel : PritaRenViewModel
    {
        /// <summary>
        /// As many drive modes as the CP has (EDriveMode).
        /// </summary>
        public const int MaxDriveModes = 5;

        private readonly ICPService _cp = Globals.IoC.Resolve<ICPService>();

        public List<DriveMode> DriveModes => Settings.CurrentModel.DriveModes;

        public bool CanAddDriveMode()
        {
            return DriveModes.Count < MaxDriveModes;
        }

        /// <summary>
        /// A new drive mode with the default name, last in the list.
        /// </summary>
        public DriveMode AddDriveMode()
        {
            var strings = Globals.IoC.Resolve<ILocalizedStringService>();
            var mode = new DriveMode
            {
                Name = $"{strings?.DefaultDriveModeName ?? "Drive Mode"} {DriveModes.Count + 1}",
                SortOrder = DriveModes.Count == 0 ? 1 : DriveModes.Max(m => m.SortOrder) + 1,
            };
            DriveModes.Add(mode);
            return mode;
        }

        public void RemoveDriveMode(DriveMode mode)
        {
            var model = Settings.CurrentModel;
            model.DriveModes.Remove(mode);
            model.CurrentDriveModeIndex = Math.Clamp(model.CurrentDriveModeIndex, 0, Math.Max(0, model.DriveModes.Count - 1));
        }

        /// <summary>
        /// A button no longer switches the drive modes: the CP makes it a plain button again.
        /// </summary>
        public void ClearDriveModeButton(Trimmer button)
        {
            _cp?.SetDigitalToggle(button, false);
        }

        /// <summary>
        /// Sends the drive modes to the CP: the switching control with a position for each drive
        /// mode, and which drive mode each position selects, in the list's order. The screens
        /// follow the CP's drive mode again when it changed, or always with force (a drive mode's
        /// name or colour changed).
        /// </summary>
        public void ForceDriveModeRefresh(bool force)
        {
            var model = Settings.CurrentModel;
            if (_cp == null || model == null)
            {
                return;
            }
            _cp.SetDriveModeSwitch(model.DriveModeOtfButton, model.DriveModes.Count);
            _cp.SetDriveModeTable(model.DriveModes.OrderBy(m => m.SortOrder)
                .Select(m => (EDriveMode)model.DriveModes.IndexOf(m)).ToArray());

            var manager = Globals.IoC.Resolve<DriveModeManager>();
            if (manager != null && (force || _cp.GetAndUpdateDriveMode() != manager.CurrentDriveMode))
            {
                manager.HandleDriveModeEvent();
            }
        }
    }

    /// <summary>
    /// View model of the launch control setup: the model's launch settings, the point of the
    /// curve being edited, and the throttle's position; the settings go to the CP when the screen
    /// closes.
    /// </summary>
    public class SetupLaunchControlViewModel : PritaRenViewModel
    {
        private int _selectedTime;
        private int _selectedTimeMin;
        private int _selectedTimeMax = 100;
        private int _selectedPower;
        private int _selectedPowerMin = -100;
        private int _selectedPowerMax = 100;

        public SetupLaunchControlViewModel()
        {
            PropertyChanged += HandleOwnPropertyChanged;
        }

        /// <summary>
        /// The throttle's position in percent; InputMonitor changes as the monitor reads it while
        /// the screen shows.
        /// </summary>
        public int InputMonitor => MonitorStatus?.Percent(0, true) ?? 0;

        /// <summary>
        /// The selected curve point's time and power, and the range each can be moved in.
        /// </summary>
        [JsonIgnore]
        public int SelectedTime
        {
            get => _selectedTime;
            set => SetProperty(ref _selectedTime, value);
        }

        [JsonIgnore]
        public int SelectedTimeMin
        {
            get => _selectedTimeMin;
            set => SetProperty(ref _selectedTimeMin, value);
        }

        [JsonIgnore]
        public int SelectedTimeMax
        {
            get => _selectedTimeMax;
            set => SetProperty(ref _selectedTimeMax, value);
        }

        [JsonIgnore]
        public int SelectedPower
        {
            get => _selectedPower;
            set => SetProperty(ref _selectedPower, value);
        }

        [JsonIgnore]
        public int SelectedPowerMin
        {
            get => _selectedPowerMin;
            set => SetProperty(ref _selectedPowerMin, value);
        }

        [JsonIgnore]
        public int SelectedPowerMax
        {
            get => _selectedPowerMax;
            set => SetProperty(ref _selectedPowerMax, value);
        }

        private void HandleOwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IsViewShowing) || MonitorStatus == null)
            {
                return;
            }
            MonitorStatus.PropertyChanged -= HandleMonitorPropertyChanged;
            if (IsViewShowing)
            {
                MonitorStatus.PropertyChanged += HandleMonitorPropertyChanged;
            }
        }

        private void HandleMonitorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MONITOR_DATA")
            {
                RaisePropertyChanged(nameof(InputMonitor));
            }
        }
    }

    /// <summary>
    /// View model of the ROSS screen: the model's ROSS control, which goes to the CP when the
    /// screen closes.
    /// </summary>
    public class SetupRossViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the CP update setup screen, which keeps no state of its own.
    /// </summary>
    public class SetupUpdaterViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the wireless link test screen, which keeps no state of its own.
    /// </summary>
    public class TestFragmentViewModel : PritaRenViewModel
    {
    }

    /// <summary>
    /// View model of the virtual switches screen: the model's virtual switches, one for each of
    /// the CP's, and the one being edited, as the edit screen reads it.
    /// </summary>
    public class SetupVirtualSwitchesViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The CP's virtual switches (VirtualSwitch_0..5).
        /// </summary>
        public const int MaxVirtualSwitches = 6;

        private static VirtualSwitch _editingVirtualSwitch;
        
        public List<VirtualSwitch> VirtualSwitches => CurrentModel.VirtualSwitches;

        public bool CanCreateVirtualSwitch => VirtualSwitches.Count < MaxVirtualSwitches;

        /// <summary>
        /// The switch the edit screen edits; kept for every instance of the view model.
        /// </summary>
        [JsonIgnore]
        public VirtualSwitch EditingVirtualSwitch
        {
            get => _editingVirtualSwitch;
            set => _editingVirtualSwitch = value;
        }

        /// <summary>
        /// A new switch on the first of the CP's virtual switches no other uses, named by its
        /// number.
        /// </summary>
        public VirtualSwitch AddVirtualSwitch()
        {
            var strings = Globals.IoC.Resolve<ILocalizedStringService>();
            int id = Enumerable.Range(0, MaxVirtualSwitches).First(i => VirtualSwitches.All(v => v.ID != i));
            var virtualSwitch = new VirtualSwitch
            {
                ID = id,
                ShortName = $"{strings?.DefaultVirtualSwitchName ?? "Virtual Switch"} {id + 1}",
            };
            VirtualSwitches.Add(virtualSwitch);
            return virtualSwitch;
        }
    }

    /// <summary>
    /// View model of the telemetry setup screen: the model's sensor settings, the transmitter's
    /// units, and the reset of the telemetry statistics.
    /// </summary>
    public class SetupTelemetryViewModel : PritaRenViewModel
    {
        public Units UnitsMode => SystemSettings.UnitsMode;

        public void ResetRpmStatistics()
        {
            MonitorStatus.ResetRpmStats();
        }

        public void ResetAllStatistics()
        {
            MonitorStatus.ResetAllStats();
        }
    }

    /// <summary>
    /// View model of the gauge panels screen: the model's telemetry panels, up to MaxPanels, and
    /// the one to edit, which the panel and gauge screens read from
    /// GaugeConfigurationViewModel.EditingPanel.
    /// </summary>
    public class SetupTelemetryGaugesViewModel : PritaRenViewModel
    {
        public const int MaxPanels = 5;

        
        public List<TelemetryPanel<SensorGaugeModel>> Panels => CurrentModel.GaugePanels;

        public bool CanCreatePanel => Panels.Count < MaxPanels;

        [JsonIgnore]
        public TelemetryPanel<SensorGaugeModel> EditingPanel
        {
            get => GaugeConfigurationViewModel.EditingPanel;
            set => GaugeConfigurationViewModel.EditingPanel = value;
        }

        /// <summary>
        /// A new one-cell panel with that name, last in the list.
        /// </summary>
        public TelemetryPanel<SensorGaugeModel> AddPanel(string name)
        {
            var panel = new TelemetryPanel<SensorGaugeModel> { Name = name };
            Panels.Add(panel);
            return panel;
        }
    }

    /// <summary>
    /// View model of the gauge panel editor: the panel the gauge panels screen handed on
    /// (GaugeConfigurationViewModel.EditingPanel).
    /// </summary>
    public class SetupEditGaugePanelViewModel : PritaRenViewModel
    {
        
        public TelemetryPanel<SensorGaugeModel> Panel => GaugeConfigurationViewModel.EditingPanel;

        /// <summary>
        /// Removes the panel from the model; nothing is being edited after.
        /// </summary>
        public void DeletePanel()
        {
            CurrentModel.GaugePanels.Remove(Panel);
            GaugeConfigurationViewModel.EditingPanel = null;
        }
    }

    /// <summary>
    /// View model of the dashboard's launch page: the model's launch settings and the monitor.
    /// </summary>
    public class DashboardLaunchViewModel : PritaRenViewModel
    {
        

    }
}
