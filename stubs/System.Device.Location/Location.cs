// Stand-in for System.Device.Location (System.Device.dll): Mono has no System.Device. Holds what the LPR
// processor and the clone detector (011) call. There is no position source: a watcher starts and stops but
// never reports a position or a status change. GeoCoordinate.GetDistanceTo does the real great-circle sum.
using System;

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        const double EarthRadiusMetres = 6371000.0;

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Great-circle (haversine) distance in metres.</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            double lat1 = Latitude * Math.PI / 180, lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (other.Longitude - Longitude) * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                     + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMetres * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
        }
    }

    public class GeoPosition<T>
    {
        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs { }

    public class GeoCoordinateWatcher
    {
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public double MovementThreshold { get; set; }
        public void Start() { }
        public void Stop() { }
    }
}
