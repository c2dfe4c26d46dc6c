using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Geo: terrain figures. The ground height known to the program is that of the airports in
    /// the loaded data, so "highest ground" near a place is the highest airport elevation within
    /// the search width (0 when none is known).
    /// </summary>
    public static partial class Geo
    {
        public static double GetDistanceAlongTrackNM(GeoPoint start, GeoPoint end, GeoPoint pos) => NavMath.AlongTrackDistance(start, end, pos);

        /// <summary>Highest known ground (ft) within radiusNM of a place.</summary>
        public static int GetMaxElevationAroundPos(GeoPoint pos, double radiusNM, double stepNM = 1)
        {
            var airports = DataMgr.Airports;
            if (pos == null || airports == null) return 0;
            return (int)airports.Where(a => a.Elevation.HasValue && a.PositionLatitude.HasValue && DistanceNM(pos, a.Position) <= radiusNM)
                .Select(a => a.Elevation.Value).DefaultIfEmpty(0).Max();
        }

        /// <summary>Highest known ground (ft) within widthNM of the path from a start point along a true bearing, sampled every stepNM.</summary>
        public static int GetMaxElevationAlongPath(GeoPoint start, double bearing, double distanceNM, double stepNM = 1, float widthNM = 1)
        {
            if (start == null) return 0;
            if (stepNM <= 0) stepNM = 1;
            int max = 0;
            for (double d = 0; d <= distanceNM + 1e-9; d += stepNM)
                max = Math.Max(max, GetMaxElevationAroundPos(GetLatLonOfRadialDistanceNM(start, bearing, d), Math.Max(widthNM, stepNM / 2)));
            return max;
        }

        public static int GetMaxElevationAlongPath(GeoPoint start, GeoPoint end, double stepNM = 1, float widthNM = 1) =>
            start == null || end == null ? 0 : GetMaxElevationAlongPath(start, Bearing(start, end), DistanceNM(start, end), stepNM, widthNM);

        /// <summary>
        /// Highest known ground within widthNM (plus potentialErrorNM) of the path between two
        /// places, rounded up to a multiple of minAlt and never below it.
        /// </summary>
        public static int GetMaxElevation(GeoPoint from, GeoPoint to, double widthNM, int minAlt = 100, double potentialErrorNM = 0)
        {
            int max = GetMaxElevationAlongPath(from, to, 5, (float)(widthNM + potentialErrorNM));
            return minAlt > 0 ? Math.Max(minAlt, (int)Math.Ceiling(max / (double)minAlt) * minAlt) : max;
        }

        /// <summary>Lowest safe altitude between two places: the highest known ground plus the clearance (2000 ft enroute over mountains).</summary>
        public static double GetMinSafeAltitude(GeoPoint from, GeoPoint to, double clearanceFt, bool enroute = false)
        {
            int ground = GetMaxElevationAlongPath(from, to, 2, 4);
            bool mountains = enroute && LocationIsMountainous(Center(from, to), Math.Max(10, DistanceNM(from, to) / 2), 2000);
            return ground + Math.Max(clearanceFt, mountains ? 2000 : 0);
        }

        /// <summary>True when the known ground within radiusNM varies by more than thresholdFt.</summary>
        public static bool LocationIsMountainous(GeoPoint pos, double radiusNM, int thresholdFt)
        {
            var elevations = DataMgr.Airports?.Where(a => a.Elevation.HasValue && a.PositionLatitude.HasValue && DistanceNM(pos, a.Position) <= radiusNM)
                .Select(a => a.Elevation.Value).ToList() ?? new List<double>();
            return elevations.Count > 0 && elevations.Max() - elevations.Min() > thresholdFt;
        }

        /// <summary>True when either end or the middle of the airway segment is within range of the place.</summary>
        public static bool IsSegmentInRange(DataModel.AirwaySegment segment, GeoPoint pos, double rangeNM) =>
            segment?.NavFix1 != null && segment.NavFix2 != null &&
            (DistanceNM(pos, segment.NavFix1.Position) <= rangeNM || DistanceNM(pos, segment.NavFix2.Position) <= rangeNM || DistanceNM(pos, segment.Center) <= rangeNM);
    }
}
