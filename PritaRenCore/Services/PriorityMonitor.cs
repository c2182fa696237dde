using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Counts the telemetry frames of each sensor (its id and device address, the first two bytes
    /// of a packet) and the milliseconds between them, for the priority monitor page. The counts
    /// restart on Reset.
    /// </summary>
    public class PriorityMonitor
    {
        private readonly object _lock = new object();
        private readonly Dictionary<(byte Sensor, byte Device), Line> _lines = new Dictionary<(byte, byte), Line>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// The current model asks for the priority monitor.
        /// </summary>
        public bool Enabled =>
            Globals.IoC.IsRegistered<SystemSettings>() && (Globals.IoC.Resolve<SystemSettings>().CurrentModel?.PriorityMonitorEnabled ?? false);

        public void Reset()
        {
            lock (_lock)
            {
                _lines.Clear();
            }
        }

        /// <summary>
        /// Counts one telemetry packet.
        /// </summary>
        public void Process(byte[] datagram)
        {
            if (datagram == null || datagram.Length < 2)
            {
                return;
            }

            long now = _clock.ElapsedMilliseconds;
            lock (_lock)
            {
                var key = (datagram[0], datagram[1]);
                if (!_lines.TryGetValue(key, out var line))
                {
                    line = new Line
                    {
                        Data = new PriorityMonitorData { Sensor = SensorName(datagram[0]), Device = datagram[1] },
                    };
                    _lines[key] = line;
                }
                else
                {
                    // The average is over every gap counted since the reset.
                    double delta = now - line.LastMs;
                    int gaps = line.Data.Count;
                    line.Data.TimeDelta.Value = delta;
                    line.Data.TimeDelta.AverageValue += (delta - line.Data.TimeDelta.AverageValue) / gaps;
                }
                line.LastMs = now;
                line.Data.Count++;
            }
        }

        /// <summary>
        /// A copy of each sensor's line.
        /// </summary>
        public IEnumerable<PriorityMonitorData> GetLineData()
        {
            lock (_lock)
            {
                return _lines.Values.Select(l => l.Data.Copy()).ToList();
            }
        }

        /// <summary>
        /// The sensor's telemetry name without its TELEM_ prefix, or its id in hex.
        /// </summary>
        private static string SensorName(byte id)
        {
            var telemetryId = (ETelemetryId)id;
            return Enum.IsDefined(typeof(ETelemetryId), telemetryId)
                ? telemetryId.ToString().Replace("TELEM_", string.Empty)
                : $"0x{id:X2}";
        }

        private class Line
        {
            public PriorityMonitorData Data;
            public long LastMs;
        }
    }
}
