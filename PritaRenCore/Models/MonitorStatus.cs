using System;
using System.Collections.Generic;
using PritaRen.Core.Extensions;
using PritaRen.Core.Services;
using PritaRen.Core.Utilities;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// The transmitter's live state as the CP monitor feeds it: servo, switch, trim and sequencer
    /// values, the drive mode position, the trims and button positions, and telemetry. Values
    /// raise PropertyChanged when they change; controls raise TrimmerClicked (and trims
    /// TrimChanged); the power button raises PowerButtonClicked.
    /// </summary>
    public partial class MonitorStatus : PropertyChangedRepeater
    {
        private const int ThrottleChannel = 0;
        private const int SteeringChannel = 1;
        private const int KnobChannel = 2;
        private const int MonitorCenter = 1024;
        private const int MonitorMaxPercent = 150;
        private const int PowerDoubleClickMs = 400;

        private readonly object _lock = new object();
        private readonly Dictionary<Trimmer, int> _positions = new Dictionary<Trimmer, int>();
        private ushort[] _servoValues = new ushort[0];
        private byte[] _switchValues = new byte[0];
        private byte[] _trimValues = new byte[0];
        private byte[] _sequencerValues = new byte[0];
        private int _dmPos;
        private short _aux1Input;
        private short _aux2Input;
        private short _aux3Input;
        private int _throttleCurrentTrim;
        private int _steeringCurrentTrim;
        private bool _telemetryIsActive;
        private float _txVoltage;
        private System.Threading.Timer _powerClickTimer;

        /// <summary>
        /// A control was clicked or let go, or a trim stepped (with the direction it stepped in).
        /// </summary>
        public event EventHandler<ClickEventArgs> TrimmerClicked;

        /// <summary>
        /// A trim stepped, with the direction it stepped in.
        /// </summary>
        public event EventHandler<ClickEventArgs> TrimChanged;

        public event EventHandler<PowerButtonEventArgs> PowerButtonClicked;

        /// <summary>
        /// Set when the drive mode position must be read again; the monitor clears it and calls
        /// SetDMPos.
        /// </summary>
        public bool DMUpdateNeeded { get; set; } = true;

        /// <summary>
        /// Set while the aux input values are wanted; the monitor then reads them on each pass.
        /// </summary>
        public bool InputValuesNeeded { get; set; }

        /// <summary>
        /// Set when the trims must be read from the CP again; GetTrimOutputValues clears it.
        /// </summary>
        public bool TrimValuesUpdateNeeded { get; set; } = true;

        public int DMPos
        {
            get => _dmPos;
            private set => SetProperty(ref _dmPos, value);
        }

        public short Aux1Input
        {
            get => _aux1Input;
            private set => SetProperty(ref _aux1Input, value);
        }

        public short Aux2Input
        {
            get => _aux2Input;
            private set => SetProperty(ref _aux2Input, value);
        }

        public short Aux3Input
        {
            get => _aux3Input;
            private set => SetProperty(ref _aux3Input, value);
        }

        /// <summary>
        /// Trim of the throttle and of the steering, in trim steps.
        /// </summary>
        public int ThrottleCurrentTrim
        {
            get => _throttleCurrentTrim;
            private set => SetProperty(ref _throttleCurrentTrim, value);
        }

        public int SteeringCurrentTrim
        {
            get => _steeringCurrentTrim;
            private set => SetProperty(ref _steeringCurrentTrim, value);
        }

        /// <summary>
        /// Telemetry packets are arriving.
        /// </summary>
        public bool TelemetryIsActive
        {
            get => _telemetryIsActive;
            private set => SetProperty(ref _telemetryIsActive, value);
        }

        /// <summary>
        /// Voltage of the transmitter's own battery.
        /// </summary>
        public float TxVoltage
        {
            get => _txVoltage;
            set => SetProperty(ref _txVoltage, value);
        }

        /// <summary>
        /// Monitor values of the throttle, steering and knob channels (1024 at centre).
        /// </summary>
        public short ThrottleInput => (short)ServoValue(ThrottleChannel);

        public short SteeringInput => (short)ServoValue(SteeringChannel);

        public short KnobInput => (short)ServoValue(KnobChannel);

        public int ServoValue(int channel)
        {
            lock (_lock)
            {
                return channel >= 0 && channel < _servoValues.Length ? _servoValues[channel] : 0;
            }
        }

        /// <summary>
        /// Position of switch index, in the order the CP reports the switches.
        /// </summary>
        public int SwitchPos(int index)
        {
            lock (_lock)
            {
                return index >= 0 && index < _switchValues.Length ? _switchValues[index] : 0;
            }
        }

        /// <summary>
        /// Position of trim index, in the order the CP reports the trims.
        /// </summary>
        public int TrimPos(int index)
        {
            lock (_lock)
            {
                return index >= 0 && index < _trimValues.Length ? _trimValues[index] : 0;
            }
        }

        public int SequencerPos(int index)
        {
            lock (_lock)
            {
                return index >= 0 && index < _sequencerValues.Length ? _sequencerValues[index] : 0;
            }
        }

        public void SetServoValues(ushort[] values)
        {
            if (Store(ref _servoValues, values))
            {
                RaisePropertyChanged(nameof(ThrottleInput));
                RaisePropertyChanged(nameof(SteeringInput));
                RaisePropertyChanged(nameof(KnobInput));
                RaisePropertyChanged("MONITOR_DATA");
            }
        }

        /// <summary>
        /// A channel's monitor value as a percent of travel: 1024 is 0 and 0 or 2048 are -150 or
        /// 150; a channel the CP has not reported is at 0. With clamp, the percent is kept within
        /// -150..150.
        /// </summary>
        public int Percent(int channel, bool clamp)
        {
            if (channel < 0 || channel >= _servoValues.Length)
            {
                return 0;
            }
            int percent = (int)Math.Round((ServoValue(channel) - MonitorCenter) * MonitorMaxPercent / (double)MonitorCenter);
            return clamp ? Math.Clamp(percent, -MonitorMaxPercent, MonitorMaxPercent) : percent;
        }

        public void SetSwitchValues(byte[] values)
        {
            if (Store(ref _switchValues, values))
            {
                RaisePropertyChanged(nameof(SwitchPos));
            }
        }

        public void SetTrimValues(byte[] values)
        {
            if (Store(ref _trimValues, values))
            {
                RaisePropertyChanged(nameof(TrimPos));
            }
        }

        public void SetSequencerValues(byte[] values)
        {
            if (Store(ref _sequencerValues, values))
            {
                RaisePropertyChanged(nameof(SequencerPos));
            }
        }

        /// <summary>
        /// Keeps a copy of the values (the CP service reuses its buffers); true when they changed.
        /// </summary>
        private bool Store<T>(ref T[] field, T[] values)
        {
            lock (_lock)
            {
                if (values == null || ((ReadOnlySpan<T>)field).SequenceEqual(values, EqualityComparer<T>.Default))
                {
                    return false;
                }
                field = (T[])values.Clone();
                return true;
            }
        }

        public void SetDMPos(int position)
        {
            DMPos = position;
        }

        public void SetInputValues(short aux1, short aux2, short aux3)
        {
            Aux1Input = aux1;
            Aux2Input = aux2;
            Aux3Input = aux3;
        }

        /// <summary>
        /// Reads the throttle and steering trims from the CP, then raises TrimChanged as
        /// Initialized.
        /// </summary>
        public void GetTrimOutputValues(ICPService cp)
        {
            TrimValuesUpdateNeeded = false;
            SetTrim(Trimmer.Ch1_Trim_Up, cp.GetTrimPercent(Trimmer.Ch1_Trim_Up));
            SetTrim(Trimmer.Ch2_Trim_Up, cp.GetTrimPercent(Trimmer.Ch2_Trim_Up));
            TrimChanged?.Invoke(this, new ClickEventArgs(Trimmer.None, ClickType.Initialized));
        }

        public void SetTelemetryActivity(bool isActive)
        {
            TelemetryIsActive = isActive;
        }

        /// <summary>
        /// The same control for both directions of a trim: its up direction.
        /// </summary>
        public Trimmer NormalizeTrimmer(Trimmer trimmer)
        {
            return trimmer.IsReversed() ? trimmer - 1 : trimmer;
        }

        /// <summary>
        /// Last position of a control (buttons, switches), or value of a trim.
        /// </summary>
        public int GetTrimmerPosition(Trimmer trimmer)
        {
            lock (_lock)
            {
                return _positions.TryGetValue(NormalizeTrimmer(trimmer), out var position) ? position : 0;
            }
        }

        /// <summary>
        /// Stores a trim's value; returns the value it had.
        /// </summary>
        private int SetTrim(Trimmer trimmer, int value)
        {
            int previous;
            lock (_lock)
            {
                _positions.TryGetValue(trimmer, out previous);
                _positions[trimmer] = value;
            }
            if (trimmer == Trimmer.Ch1_Trim_Up)
            {
                ThrottleCurrentTrim = value;
            }
            else if (trimmer == Trimmer.Ch2_Trim_Up)
            {
                SteeringCurrentTrim = value;
            }
            return previous;
        }

        /// <summary>
        /// A trim stepped to value. A step down is reported as a click of the trim's down
        /// direction, any other as a click of its up direction.
        /// </summary>
        public void HandleTrimEvent(Trimmer trimmer, short value)
        {
            var up = NormalizeTrimmer(trimmer);
            var previous = SetTrim(up, value);
            var stepped = value < previous && up.IsTrimmer() ? up + 1 : up;
            var args = new ClickEventArgs(stepped, ClickType.Click);
            TrimChanged?.Invoke(this, args);
            TrimmerClicked?.Invoke(this, args);
        }

        /// <summary>
        /// A control reported a position: a click when it is not 0, a release when it is.
        /// </summary>
        public void HandleCPButtonEvent(Trimmer trimmer, byte position)
        {
            lock (_lock)
            {
                _positions[trimmer] = position;
            }
            TrimmerClicked?.Invoke(this, new ClickEventArgs(trimmer, position != 0 ? ClickType.Click : ClickType.Release));
        }

        /// <summary>
        /// The trims were centred: they are read again, and the centre report control clicks.
        /// </summary>
        public void HandleCenterEvent()
        {
            TrimValuesUpdateNeeded = true;
            TrimmerClicked?.Invoke(this, new ClickEventArgs(Trimmer.CenterReport, ClickType.Click));
        }

        /// <summary>
        /// Raises the press or release, and makes clicks of the presses: a second press within
        /// PowerDoubleClickMs of the first is a double click; a press with none after it is a
        /// single click once that time has passed.
        /// </summary>
        public void HandlePowerButtonEvent(PwrClickType clickType)
        {
            PowerButtonClicked?.Invoke(this, new PowerButtonEventArgs(clickType));
            if (clickType != PwrClickType.Press)
            {
                return;
            }
            lock (_lock)
            {
                if (_powerClickTimer != null)
                {
                    _powerClickTimer.Dispose();
                    _powerClickTimer = null;
                    clickType = PwrClickType.DblClick;
                }
                else
                {
                    _powerClickTimer = new System.Threading.Timer(_ =>
                    {
                        lock (_lock)
                        {
                            _powerClickTimer?.Dispose();
                            _powerClickTimer = null;
                        }
                        PowerButtonClicked?.Invoke(this, new PowerButtonEventArgs(PwrClickType.SgLClick));
                    }, null, PowerDoubleClickMs, System.Threading.Timeout.Infinite);
                    return;
                }
            }
            PowerButtonClicked?.Invoke(this, new PowerButtonEventArgs(clickType));
        }
    }
}
