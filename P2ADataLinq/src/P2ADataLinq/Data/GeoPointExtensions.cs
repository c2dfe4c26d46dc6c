using System;

namespace P2ADataLinq.Data
{
    /// <summary>GeoPoint operations under the other names the callers use.</summary>
    public static class GeoPointExtensions
    {
        public static GeoPoint GetLatLonOfRadialDistanceNM(this GeoPoint p, double bearing, double distanceNM) => Geo.GetLatLonOfRadialDistanceNM(p, bearing, distanceNM);

        public static int GetMagneticCourseDegrees(this GeoPoint p, GeoPoint to, double magVar) => Geo.GetMagneticCourseDegrees(p, to, magVar);

        public static double GetDistanceFrom(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other);

        /// <summary>True bearing (degrees) from this point to another.</summary>
        public static double BearingTo(this GeoPoint p, GeoPoint other) => Geo.Bearing(p, other);

        public static double GetDistanceInNM(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other);

        public static double DistanceFrom(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other);

        public static double distanceFrom(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other);

        public static double Distance(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other);

        /// <summary>Distance in metres.</summary>
        public static double GetDistance(this GeoPoint p, GeoPoint other) => Geo.DistanceNM(p, other) * 1852.0;

        public static bool isWithin(this GeoPoint p, GeoPoint other, double rangeNM) => Geo.DistanceNM(p, other) <= rangeNM;

        /// <summary>Distance (NM) of a point from the great circle through this point and another.</summary>
        public static double distance_from_great_circle_to_line(this GeoPoint p, GeoPoint point, GeoPoint end) =>
            Math.Abs(Geo.GetDistanceOffCourseNM(p, end, point));

        /// <summary>The same place (within 0.01 NM).</summary>
        public static bool Contains(this GeoPoint p, GeoPoint other) => p != null && other != null && Geo.DistanceNM(p, other) < 0.01;
    }
}
