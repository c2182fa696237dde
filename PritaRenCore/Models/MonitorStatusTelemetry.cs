using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.RaceLogic;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// The latest reading of each telemetry sensor. Each new reading replaces the last and raises
    /// PropertyChanged with its property's name. The elapsed time the monitor passes with some
    /// readings is the gap since the previous telemetry packet. Smart battery packets update the
    /// battery they come from (battery 0 or 1: the two packs the dashboard pages show; packets of
    /// other battery numbers are dropped) and raise BatteryPropertyChanged with it as sender.
    /// The ESC, RPM, current and QoS readings also feed the dashboard's readings (speed,
    /// temperature, voltages, motor current, each with its lowest and highest since its reset);
    /// QoS packets raise QosPropertyChanged and GPS readings GPSPropertyChanged.
    /// </summary>
    public partial class MonitorStatus
    {
        private readonly SmartBattery[] _smartBatteries = Enumerable.Range(0, 2).Select(i => new SmartBattery(i)).ToArray();
        private TelemetryRpmData _rpmData;
        private TelemetryAmpsData _ampsData;
        private TelemetryEscData _escData;
        private TelemetryQosData _qosData;
        private TelemetryTextGenData _textGenData = new TelemetryTextGenData();
        private GPSPacket _gpsData;

        public TelemetryRpmData RpmData
        {
            get => _rpmData;
            private set => SetProperty(ref _rpmData, value);
        }

        public TelemetryAmpsData AmpsData
        {
            get => _ampsData;
            private set => SetProperty(ref _ampsData, value);
        }

        public TelemetryEscData EscData
        {
            get => _escData;
            private set => SetProperty(ref _escData, value);
        }

        public TelemetryQosData QosData
        {
            get => _qosData;
            private set => SetProperty(ref _qosData, value);
        }

        public TelemetryTextGenData TextGenData
        {
            get => _textGenData;
            private set => SetProperty(ref _textGenData, value);
        }

        public GPSPacket GpsData
        {
            get => _gpsData;
            private set => SetProperty(ref _gpsData, value);
        }

        public IReadOnlyList<SmartBattery> SmartBatteries => _smartBatteries;

        public event PropertyChangedEventHandler BatteryPropertyChanged;

        /// <summary>
        /// Cells of the battery pack, as the smart batteries report them (the most any of them
        /// reports); 0 before any has.
        /// </summary>
        public int GetNumCells()
        {
            lock (_lock)
            {
                return _smartBatteries.Max(b => b.CellCount);
            }
        }

        public void HandleTelemetrySmartBattEvent(SmartBatteryPacket packet, long elapsedMs)
        {
            if (packet.BatteryIndex < 0 || packet.BatteryIndex >= _smartBatteries.Length)
            {
                return;
            }
            var battery = _smartBatteries[packet.BatteryIndex];
            bool found;
            lock (_lock)
            {
                found = _foundBatteries.Add(packet.BatteryIndex);
                battery.Update(packet);
            }
            BatteryPropertyChanged?.Invoke(battery, new PropertyChangedEventArgs(packet.SensorType.ToString()));
            if (found)
            {
                NewSmartBatteryFound?.Invoke(this, EventArgs.Empty);
            }
            ModuleReported(TelemModule.BMS);
        }

        private readonly HashSet<int> _foundBatteries = new HashSet<int>();
        private readonly HashSet<TelemModule> _presentModules = new HashSet<TelemModule>();

        /// <summary>The text generator has sent text (the setup page clears it when none comes for a while).</summary>
        public bool TextGenReceived { get; set; }

        /// <summary>A smart battery reported for the first time.</summary>
        public event EventHandler NewSmartBatteryFound;

        /// <summary>A telemetry module (smart ESC, smart battery, GPS) reported for the first time; telemetry is active by then.</summary>
        public event EventHandler<TelemModule> NewTelemetryModulePresent;

        public bool IsModuleTelemetryPresent(TelemModule module)
        {
            lock (_lock)
            {
                return _presentModules.Contains(module);
            }
        }

        private void ModuleReported(TelemModule module)
        {
            bool added;
            lock (_lock)
            {
                added = _presentModules.Add(module);
            }
            if (added)
            {
                TelemetryIsActive = true;
                NewTelemetryModulePresent?.Invoke(this, module);
            }
        }

        /// <summary>
        /// The RPM sensor feeds speed, temperature and flight pack voltage while no ESC reports
        /// them.
        /// </summary>
        public void HandleTelemetryRpmEvent(TelemetryRpmData data, long elapsedMs)
        {
            RpmData = data;
            if (!EscRPM.IsValid)
            {
                TakeSpeed((float)data.Rpm);
                TakeTemperature(data.Temperature);
                TakeFlightPackVoltage((float)data.PackVolts);
            }
        }

        /// <summary>
        /// The current sensor feeds the motor current while no ESC reports it.
        /// </summary>
        public void HandleTelemetryAmpsEvent(TelemetryAmpsData data)
        {
            AmpsData = data;
            if (!EscMotorCurrent.IsValid)
            {
                TakeMotorCurrent((float)data.Amps);
            }
        }

        /// <summary>
        /// The ESC's readings; its electrical RPM becomes Speed, its FET temperature Temperature,
        /// its input volts the flight pack voltage and its motor current MotorCurrent.
        /// </summary>
        public void HandleTelemetryEscEvent(TelemetryEscData data, long elapsedMs)
        {
            EscData = data;
            SetEscField(EscRPM, data.Rpm, nameof(EscRPM));
            SetEscField(EscMotorCurrent, data.CurrentMotor, nameof(EscMotorCurrent));
            SetEscField(EscPowerOut, data.PowerOut, nameof(EscPowerOut));
            SetEscField(EscThrottle, data.Throttle, nameof(EscThrottle));
            SetEscField(EscBecTemp, data.TempBEC, nameof(EscBecTemp));
            SetEscField(EscBecCurrent, data.CurrentBEC, nameof(EscBecCurrent));
            SetEscField(EscBecVolts, data.VoltsBEC, nameof(EscBecVolts));
            TakeSpeed(data.Rpm);
            TakeTemperature((float)data.TempFET);
            TakeFlightPackVoltage((float)data.VoltsInput);
            TakeMotorCurrent((float)data.CurrentMotor);
            ModuleReported(TelemModule.ESC);
        }

        /// <summary>
        /// The link quality counts and the receiver voltage; the signal strength drops a bar for
        /// each frame lost since the previous QoS packet and two for each hold.
        /// </summary>
        public void HandleTelemetryQosEvent(TelemetryQosData data)
        {
            var previous = QosData;
            QosData = data;

            int lost = previous == null ? 0 : Math.Max(0, data.FrameLosses - previous.FrameLosses);
            int holds = previous == null ? 0 : Math.Max(0, data.Holds - previous.Holds);
            SignalStrengthBars = Math.Clamp(MaxSignalBars - lost - 2 * holds, 1, MaxSignalBars);
            QosEndOfLife = DateTime.Now + QosLifetime;

            FramesLost = data.FrameLosses;
            Holds = data.Holds;
            A_Fades = data.FadesA;
            QOSIsValid = true;
            TakeRxVoltage((float)data.ReceiverVolts);
            QosPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(QosData)));
        }

        /// <summary>
        /// Keeps the lines the text generator sent before, adds the packet's line and raises
        /// TetxtGenPropertyChanged.
        /// </summary>
        public void HandleTelemetryTextGenEvent(TelemetryTextGenData data)
        {
            data.UpdateLines(_textGenData);
            TextGenData = data;
            TextGenReceived = true;
            TetxtGenPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TextGenData)));
        }

        /// <summary>
        /// The reading goes to Gps, which raises GPSPropertyChanged as sender.
        /// </summary>
        public void HandleTelemetryGpsEvent(GPSPacket packet, long elapsedMs)
        {
            GpsData = packet;
            Gps.Update(packet);
            GPSPropertyChanged?.Invoke(Gps, new PropertyChangedEventArgs(nameof(Gps)));
            ModuleReported(TelemModule.GPS);
        }

        private const int MaxSignalBars = 7;

        /// <summary>
        /// How long a QoS packet's signal strength holds; as long as the monitor waits before it
        /// calls telemetry inactive.
        /// </summary>
        private static readonly TimeSpan QosLifetime = TimeSpan.FromSeconds(4);

        private float _speed;
        private float _minSpeed;
        private float _maxSpeed;
        private bool _speedIsValid;
        private float _displaySpeed;
        private float _temperature;
        private float _minTemperature;
        private float _maxTemperature;
        private bool _temperatureIsValid;
        private float _flightPackVoltage;
        private float _minFlightPackVoltage;
        private float _maxFlightPackVoltage;
        private bool _flightPackVoltageIsValid;
        private float _motorCurrent;
        private float _motorCurrentMin;
        private float _motorCurrentMax;
        private bool _motorCurrentIsValid;
        private float _rxVoltage;
        private float _minRxVoltage;
        private float _maxRxVoltage;
        private bool _rxVoltageIsValid;
        private bool _qosIsValid;
        private int _framesLost;
        private int _holds;
        private int _aFades;

        /// <summary>
        /// A QoS packet arrived, with the monitor as sender.
        /// </summary>
        public event PropertyChangedEventHandler QosPropertyChanged;

        /// <summary>
        /// A GPS reading arrived, with Gps as sender.
        /// </summary>
        public event PropertyChangedEventHandler GPSPropertyChanged;

        /// <summary>
        /// The run as the GPS readings trace it.
        /// </summary>
        public GPS Gps { get; } = new GPS();

        /// <summary>
        /// The smart ESC's readings: electrical RPM, motor amps, power out and throttle in percent,
        /// BEC °C, amps and volts.
        /// </summary>
        public VerifiableField<double> EscRPM { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscMotorCurrent { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscPowerOut { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscThrottle { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscBecTemp { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscBecCurrent { get; } = new VerifiableField<double>();

        public VerifiableField<double> EscBecVolts { get; } = new VerifiableField<double>();

        /// <summary>
        /// The throttle's position in percent of its travel (-150 to 150).
        /// </summary>
        public int ThrottleInputPercent => Percent(ThrottleChannel, true);

        /// <summary>
        /// RPM of the ESC (electrical) or of the RPM sensor, and its lowest and highest since the
        /// last reset.
        /// </summary>
        public float Speed
        {
            get => _speed;
            private set => SetProperty(ref _speed, value);
        }

        public float MinSpeed
        {
            get => _minSpeed;
            private set => SetProperty(ref _minSpeed, value);
        }

        public float MaxSpeed
        {
            get => _maxSpeed;
            private set => SetProperty(ref _maxSpeed, value);
        }

        public bool SpeedIsValid
        {
            get => _speedIsValid;
            private set => SetProperty(ref _speedIsValid, value);
        }

        /// <summary>
        /// The speed as the dashboard shows it (RPM, or km/h or mph from the roll-out).
        /// </summary>
        public float DisplaySpeed
        {
            get => _displaySpeed;
            set => SetProperty(ref _displaySpeed, value);
        }

        /// <summary>
        /// °C of the ESC's FET or of the RPM sensor.
        /// </summary>
        public float Temperature
        {
            get => _temperature;
            private set => SetProperty(ref _temperature, value);
        }

        public float MinTemperature
        {
            get => _minTemperature;
            private set => SetProperty(ref _minTemperature, value);
        }

        public float MaxTemperature
        {
            get => _maxTemperature;
            private set => SetProperty(ref _maxTemperature, value);
        }

        public bool TemperatureIsValid
        {
            get => _temperatureIsValid;
            private set => SetProperty(ref _temperatureIsValid, value);
        }

        /// <summary>
        /// Volts of the ESC's input or of the RPM sensor's pack lead.
        /// </summary>
        public float FlightPackVoltage
        {
            get => _flightPackVoltage;
            private set => SetProperty(ref _flightPackVoltage, value);
        }

        public float MinFlightPackVoltage
        {
            get => _minFlightPackVoltage;
            private set => SetProperty(ref _minFlightPackVoltage, value);
        }

        public float MaxFlightPackVoltage
        {
            get => _maxFlightPackVoltage;
            private set => SetProperty(ref _maxFlightPackVoltage, value);
        }

        public bool FlightPackVoltageIsValid
        {
            get => _flightPackVoltageIsValid;
            private set => SetProperty(ref _flightPackVoltageIsValid, value);
        }

        /// <summary>
        /// Amps of the ESC's motor or of the current sensor.
        /// </summary>
        public float MotorCurrent
        {
            get => _motorCurrent;
            private set => SetProperty(ref _motorCurrent, value);
        }

        public float MotorCurrentMin
        {
            get => _motorCurrentMin;
            private set => SetProperty(ref _motorCurrentMin, value);
        }

        public float MotorCurrentMax
        {
            get => _motorCurrentMax;
            private set => SetProperty(ref _motorCurrentMax, value);
        }

        public bool MotorCurrentIsValid
        {
            get => _motorCurrentIsValid;
            private set => SetProperty(ref _motorCurrentIsValid, value);
        }

        /// <summary>
        /// The receiver's voltage from the QoS packets.
        /// </summary>
        public float RxVoltage
        {
            get => _rxVoltage;
            private set => SetProperty(ref _rxVoltage, value);
        }

        public float MinRxVoltage
        {
            get => _minRxVoltage;
            private set => SetProperty(ref _minRxVoltage, value);
        }

        public float MaxRxVoltage
        {
            get => _maxRxVoltage;
            private set => SetProperty(ref _maxRxVoltage, value);
        }

        public bool RxVoltageIsValid
        {
            get => _rxVoltageIsValid;
            private set => SetProperty(ref _rxVoltageIsValid, value);
        }

        /// <summary>
        /// A QoS packet has arrived: FramesLost, Holds and A_Fades are the receiver's counts.
        /// </summary>
        public bool QOSIsValid
        {
            get => _qosIsValid;
            private set => SetProperty(ref _qosIsValid, value);
        }

        public int FramesLost
        {
            get => _framesLost;
            private set => SetProperty(ref _framesLost, value);
        }

        public int Holds
        {
            get => _holds;
            private set => SetProperty(ref _holds, value);
        }

        public int A_Fades
        {
            get => _aFades;
            private set => SetProperty(ref _aFades, value);
        }

        /// <summary>
        /// Signal strength from the latest QoS packet, 1 to 7 bars; it holds until QosEndOfLife.
        /// </summary>
        public int SignalStrengthBars { get; private set; } = 1;

        public DateTime QosEndOfLife { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// The lowest and highest of a reading start again from its current value.
        /// </summary>
        public void ResetRpmStats()
        {
            MinSpeed = Speed;
            MaxSpeed = Speed;
        }

        public void ResetTemperatureStats()
        {
            MinTemperature = Temperature;
            MaxTemperature = Temperature;
        }

        public void ResetRxVoltageStats()
        {
            MinRxVoltage = RxVoltage;
            MaxRxVoltage = RxVoltage;
        }

        public void ResetFlightPackVoltageStats()
        {
            MinFlightPackVoltage = FlightPackVoltage;
            MaxFlightPackVoltage = FlightPackVoltage;
        }

        public void ResetMotorCurrentStats()
        {
            MotorCurrentMin = MotorCurrent;
            MotorCurrentMax = MotorCurrent;
        }

        private void SetEscField(VerifiableField<double> field, double value, string name)
        {
            lock (_lock)
            {
                field.Set(value);
            }
            RaisePropertyChanged(name);
        }

        private void TakeSpeed(float value)
        {
            MinSpeed = SpeedIsValid ? Math.Min(MinSpeed, value) : value;
            MaxSpeed = SpeedIsValid ? Math.Max(MaxSpeed, value) : value;
            Speed = value;
            SpeedIsValid = true;
        }

        private void TakeTemperature(float value)
        {
            MinTemperature = TemperatureIsValid ? Math.Min(MinTemperature, value) : value;
            MaxTemperature = TemperatureIsValid ? Math.Max(MaxTemperature, value) : value;
            Temperature = value;
            TemperatureIsValid = true;
        }

        private void TakeFlightPackVoltage(float value)
        {
            MinFlightPackVoltage = FlightPackVoltageIsValid ? Math.Min(MinFlightPackVoltage, value) : value;
            MaxFlightPackVoltage = FlightPackVoltageIsValid ? Math.Max(MaxFlightPackVoltage, value) : value;
            FlightPackVoltage = value;
            FlightPackVoltageIsValid = true;
        }

        private void TakeMotorCurrent(float value)
        {
            MotorCurrentMin = MotorCurrentIsValid ? Math.Min(MotorCurrentMin, value) : value;
            MotorCurrentMax = MotorCurrentIsValid ? Math.Max(MotorCurrentMax, value) : value;
            MotorCurrent = value;
            MotorCurrentIsValid = true;
        }

        private void TakeRxVoltage(float value)
        {
            MinRxVoltage = RxVoltageIsValid ? Math.Min(MinRxVoltage, value) : value;
            MaxRxVoltage = RxVoltageIsValid ? Math.Max(MaxRxVoltage, value) : value;
            RxVoltage = value;
            RxVoltageIsValid = true;
        }

        /// <summary>
        /// A text generator line came in; TextGenData holds the lines.
        /// </summary>
        public event PropertyChangedEventHandler TetxtGenPropertyChanged;

        /// <summary>
        /// Starts every reading's statistics over.
        /// </summary>
        public void ResetAllStats()
        {
            ResetRpmStats();
            ResetTemperatureStats();
            ResetRxVoltageStats();
            ResetFlightPackVoltageStats();
            ResetMotorCurrentStats();
        }
    }
}
