using System;
using System.Collections.Generic;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>Position of a point in a leg's own frame: S along the track from its start, X across it (positive right).</summary>
    public struct LegFramePoint
    {
        public double S;
        public double X;
    }

    /// <summary>
    /// Leg geometry used by the waypoints, legs and procedures (the flight-plan part of this
    /// class lives with the flight plans).
    /// </summary>
    public static partial class LegHelper
    {
        /// <summary>Legs joining each waypoint to the next one.</summary>
        public static List<FPLeg> BuildLegs(IList<Wpt> wpts)
        {
            var legs = new List<FPLeg>();
            if (wpts == null) return legs;
            for (int i = 1; i < wpts.Count; i++)
                legs.Add(new FPLeg(wpts[i - 1], wpts[i]));
            return legs;
        }

        public static double AlongTrackDistanceNm(GeoPoint start, GeoPoint end, GeoPoint pos) => NavMath.AlongTrackDistance(start, end, pos);

        public static double AlongTrackDistanceNm(FPLeg leg, GeoPoint pos) => NavMath.AlongTrackDistance(leg.StartPos, leg.EndPos, pos);

        public static double CrossTrackDistanceNm(FPLeg leg, GeoPoint pos) => NavMath.CrossTrackDistanceNm(leg, pos);

        public static LegFramePoint ProjectToLegFrame(FPLeg leg, GeoPoint pos) =>
            new LegFramePoint { S = AlongTrackDistanceNm(leg, pos), X = CrossTrackDistanceNm(leg, pos) };

        /// <summary>Shortest distance from the point to the segment (to its ends when it lies beyond them).</summary>
        public static double DistanceToSegmentNm(GeoPoint start, GeoPoint end, GeoPoint pos)
        {
            double along = NavMath.AlongTrackDistance(start, end, pos);
            if (along <= 0) return Geo.DistanceNM(start, pos);
            if (along >= Geo.DistanceNM(start, end)) return Geo.DistanceNM(end, pos);
            return Math.Abs(NavMath.CrossTrackDistanceNm(start, end, pos));
        }

        /// <summary>The point a fraction t (0 start, 1 end) along the segment.</summary>
        public static GeoPoint InterpolateAlongLeg(GeoPoint start, GeoPoint end, double t) => Geo.Interpolate(start, end, t);

        public static GeoPoint InterpolateAlongLeg(FPLeg leg, double t) => Geo.Interpolate(leg.StartPos, leg.EndPos, t);

        /// <summary>Where the line through pos on the course crosses the segment start-end, or null.</summary>
        public static GeoPoint IntersectInfiniteLineWithSegment(GeoPoint start, GeoPoint end, GeoPoint pos, double course) =>
            NavMath.InfiniteLineIntersectsSegment(pos, course, start, end);

        /// <summary>
        /// True once the aircraft has reached the perpendicular through the leg's end, less the
        /// distance it covers in the next 3 seconds at its ground speed (so the call is not late).
        /// </summary>
        public static bool HasCrossedInboundCourseDynamic(GeoPoint start, GeoPoint end, GeoPoint pos, double groundspeedKts)
        {
            double lead = Math.Max(0, groundspeedKts) * 3 / 3600.0;
            return NavMath.AlongTrackDistance(start, end, pos) >= Geo.DistanceNM(start, end) - lead;
        }
    }
}
