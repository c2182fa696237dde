using System.ComponentModel;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Hands each telemetry packet, as the telemetry log stores it, to its subscribers: the
    /// packet's bytes are the sender of PropertyChanged.
    /// </summary>
    public class TelemetryLogger : INotifyPropertyChanged
    {
        private static readonly TelemetryLogger _instance = new TelemetryLogger();

        private byte[] _currentPacket;

        private TelemetryLogger()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static TelemetryLogger GetInstance()
        {
            return _instance;
        }

        public byte[] CurrentPacket
        {
            get
            {
                return _currentPacket;
            }
            set
            {
                _currentPacket = value;
                PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(nameof(CurrentPacket)));
            }
        }
    }
}
