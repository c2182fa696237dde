using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

namespace PritaRen.Core.Telemetry.RawPackets
{
    /// <summary>
    /// The latest telemetry packet, and the latest one of each packet class. Setting
    /// CurrentPacket raises PropertyChanged with the packet as the sender.
    /// </summary>
    public class TelemetryPacketCollection : INotifyPropertyChanged
    {
        private static readonly TelemetryPacketCollection _instance = new TelemetryPacketCollection();

        private readonly ConcurrentDictionary<Type, RawTelemetryPacket> _latestPackets = new ConcurrentDictionary<Type, RawTelemetryPacket>();
        private RawTelemetryPacket _currentPacket;

        private TelemetryPacketCollection()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static TelemetryPacketCollection GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Keyed by the packet's class, e.g. typeof(RawRpmPacket).
        /// </summary>
        public IReadOnlyDictionary<Type, RawTelemetryPacket> LatestPackets => _latestPackets;

        public RawTelemetryPacket CurrentPacket
        {
            get
            {
                return _currentPacket;
            }
            set
            {
                _currentPacket = value;
                _latestPackets[value.GetType()] = value;
                PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(nameof(CurrentPacket)));
            }
        }
    }
}
