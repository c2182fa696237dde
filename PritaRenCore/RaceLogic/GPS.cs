using System;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;

namespace PritaRen.Core.RaceLogic
{
    /// <summary>
    /// The vehicle's run as the GPS readings trace it: the latest position, speed and time, the
    /// first position fixed (home), the distance from it and the highest speed. Readings without
    /// satellites are not a fix and leave it unchanged. Distances and altitudes are metres
    /// (Metric) or feet (US), speeds km/h or mph.
    /// </summary>
    public class GPS
    {
        private const double EarthRadiusMetres = 6371000;

        private bool _hasHome;
        private double _homeLatitude;
        private double _homeLongitude;
        private double _homeAltitude;
        private double _altitude;

        /// <summary>
        /// A fix has been taken in.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// How altitude_Metric and altitude_US count: from home or from sea level.
        /// </summary>
        public EGPSAltitudeType AltitudeType { get; set; } = EGPSAltitudeType.Relative;

        /// <summary>
        /// Degrees, positive north.
        /// </summary>
        public double latitude { get; private set; }

        /// <summary>
        /// Degrees, positive east.
        /// </summary>
        public double longitude { get; private set; }

        /// <summary>
        /// Degrees from north.
        /// </summary>
        public double course { get; private set; }

        public int numSats { get; private set; }

        /// <summary>
        /// The receiver's UTC time in the device's local time.
        /// </summary>
        public DateTime UTC_OFFSET { get; private set; }

        public double altitude_Metric => AltitudeType == EGPSAltitudeType.Relative ? _altitude - _homeAltitude : _altitude;

        public double altitude_US => UnitConversion.MeterToFeets(altitude_Metric);

        public double distance_Metric { get; private set; }

        public double distance_US => UnitConversion.MeterToFeets(distance_Metric);

        public double speed_Metric { get; private set; }

        public double speed_US => UnitConversion.KmToMiles(speed_Metric);

        public double Max_Speed_Metric { get; private set; }

        public double Max_Speed_US => UnitConversion.KmToMiles(Max_Speed_Metric);

        /// <summary>
        /// A fix has reported the vehicle moving, so Max_Speed holds a speed.
        /// </summary>
        public bool Found_Speed { get; private set; }

        public void Update(GPSPacket packet)
        {
            numSats = packet.Satellites;
            if (packet.Utc.HasValue)
            {
                UTC_OFFSET = packet.Utc.Value.ToLocalTime();
            }
            if (packet.Satellites <= 0)
            {
                return;
            }

            latitude = packet.Latitude;
            longitude = packet.Longitude;
            course = packet.Course;
            _altitude = packet.Altitude;
            if (!_hasHome)
            {
                _hasHome = true;
                _homeLatitude = latitude;
                _homeLongitude = longitude;
                _homeAltitude = _altitude;
            }
            distance_Metric = Distance(_homeLatitude, _homeLongitude, latitude, longitude);

            speed_Metric = packet.GroundSpeedKph;
            if (speed_Metric > 0)
            {
                Max_Speed_Metric = Found_Speed ? Math.Max(Max_Speed_Metric, speed_Metric) : speed_Metric;
                Found_Speed = true;
            }
            IsValid = true;
        }

        /// <summary>
        /// Metres along the earth's surface between two positions (haversine).
        /// </summary>
        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = ToRadians(lat2 - lat1);
            double dLon = ToRadians(lon2 - lon1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusMetres * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
