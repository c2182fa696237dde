using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// The latest reading of each telemetry sensor. Each new reading replaces the last and raises
    /// PropertyChanged with its property's name. The elapsed time the monitor passes with some
    /// readings is the gap since the previous telemetry packet. Smart battery packets update the
    /// battery they come from (up to four) and raise BatteryPropertyChanged with it as sender.
    /// </summary>
    public partial class MonitorStatus
    {
        private readonly SmartBattery[] _smartBatteries = Enumerable.Range(0, 4).Select(_ => new SmartBattery()).ToArray();
        private TelemetryRpmData _rpmData;
        private TelemetryAmpsData _ampsData;
        private TelemetryEscData _escData;
        private TelemetryQosData _qosData;
        private TelemetryTextGenData _textGenData;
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
            lock (_lock)
            {
                battery.Update(packet);
            }
            BatteryPropertyChanged?.Invoke(battery, new PropertyChangedEventArgs(packet.SensorType.ToString()));
        }

        public void HandleTelemetryRpmEvent(TelemetryRpmData data, long elapsedMs)
        {
            RpmData = data;
        }

        public void HandleTelemetryAmpsEvent(TelemetryAmpsData data)
        {
            AmpsData = data;
        }

        public void HandleTelemetryEscEvent(TelemetryEscData data, long elapsedMs)
        {
            EscData = data;
        }

        public void HandleTelemetryQosEvent(TelemetryQosData data)
        {
            QosData = data;
        }

        public void HandleTelemetryTextGenEvent(TelemetryTextGenData data)
        {
            TextGenData = data;
        }

        public void HandleTelemetryGpsEvent(GPSPacket packet, long elapsedMs)
        {
            GpsData = packet;
        }

        /// <summary>
        /// Starts the RPM statistics over: the RPM and ESC readings kept so far are dropped.
        /// </summary>
        public void ResetRpmStats()
        {
            RpmData = null;
            EscData = null;
        }

        /// <summary>
        /// Starts every sensor's statistics over: all the readings kept so far are dropped.
        /// </summary>
        public void ResetAllStats()
        {
            ResetRpmStats();
            AmpsData = null;
            QosData = null;
            TextGenData = null;
            GpsData = null;
        }
    }
}
