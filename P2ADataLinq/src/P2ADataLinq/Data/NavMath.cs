using System;
using System.Collections.Generic;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Vector (earth-centred) helpers for legs and lines: a line is a point with a true course,
    /// a segment is a start and an end point. Cross-track results are positive to the right.
    /// </summary>
    public static class NavMath
    {
        public static double Normalize360(double deg) => Geo.Normalize360(deg);

        public static double Normalize180(double deg) => Geo.NormalizeAngle180(deg);

        public static double NormalizeDeg(double deg) => Geo.Normalize360(deg);

        /// <summary>Smallest angle between two bearings, 0 to 180.</summary>
        public static double BearingDifference(double a, double b) => Geo.AngleDiff(a, b);

        public static double BearingDeg(double lat1, double lon1, double lat2, double lon2) =>
            Geo.Bearing(new GeoPoint(lat1, lon1), new GeoPoint(lat2, lon2));

        /// <summary>Unit vector of a position (x to 0/0, z to the north pole).</summary>
        public static Vector3d ToECEF(GeoPoint p) =>
            new Vector3d(Math.Cos(p.LatRad) * Math.Cos(p.LonRad), Math.Cos(p.LatRad) * Math.Sin(p.LonRad), Math.Sin(p.LatRad));

        public static GeoPoint FromECEF(Vector3d v)
        {
            v = v.Normalize();
            return new GeoPoint(Geo.Rad2Deg(Math.Asin(Math.Max(-1, Math.Min(1, v.Z)))), Geo.Rad2Deg(Math.Atan2(v.Y, v.X)));
        }

        /// <summary>Distance along a-b from a to the foot of p (negative behind a).</summary>
        public static double AlongTrackDistance(GeoPoint a, GeoPoint b, GeoPoint p) => Geo.AlongCourseDistanceNM(p, a, Geo.Bearing(a, b));

        public static double CrossTrackDistanceNm(GeoPoint a, GeoPoint b, GeoPoint p) => Geo.GetDistanceOffCourseNM(a, b, p);

        public static double CrossTrackDistanceNm(FPLeg leg, GeoPoint p) => Geo.GetDistanceOffCourseNM(leg.StartPos, leg.EndPos, p);

        /// <summary>Cross track of p from the line through origin on the given true course.</summary>
        public static double CrossTrackDistanceNm(GeoPoint origin, double course, GeoPoint p) =>
            Geo.GetDistanceOffCourseNM(origin, Geo.GetLatLonOfRadialDistanceNM(origin, course, 10), p);

        /// <summary>-1 when p lies left of the leg, 1 right, 0 on it.</summary>
        public static int SideOfLeg(FPLeg leg, GeoPoint p) => Math.Sign(CrossTrackDistanceNm(leg, p));

        /// <summary>Seconds to turn the given degrees at a ground speed (kt) and bank angle.</summary>
        public static double TimeToTurn(double deltaHeadingDeg, double groundSpeedKts, double bankDeg)
        {
            if (groundSpeedKts <= 0) return 0;
            double v = groundSpeedKts * 0.514444; // m/s
            double rate = Geo.Rad2Deg(9.80665 * Math.Tan(Geo.Deg2Rad(bankDeg)) / v); // deg/s
            return Math.Abs(deltaHeadingDeg) / rate;
        }

        #region Line intersections

        /// <summary>Where two great circles (point and course each) meet: the crossing nearer to p1, or null when they coincide.</summary>
        private static GeoPoint LinesCross(GeoPoint p1, double c1, GeoPoint p2, double c2, bool forwardOnly1)
        {
            Vector3d n1 = Vector3d.Cross(ToECEF(p1), ToECEF(Geo.GetLatLonOfRadialDistanceNM(p1, c1, 10)));
            Vector3d n2 = Vector3d.Cross(ToECEF(p2), ToECEF(Geo.GetLatLonOfRadialDistanceNM(p2, c2, 10)));
            Vector3d dir = Vector3d.Cross(n1, n2);
            if (dir.IsZero) return null;
            GeoPoint i1 = FromECEF(dir), i2 = FromECEF(new Vector3d(-dir.X, -dir.Y, -dir.Z));
            GeoPoint near = Geo.DistanceNM(p1, i1) <= Geo.DistanceNM(p1, i2) ? i1 : i2;
            // Forwards only: the lines cross ahead of p1, not behind it (the far crossing is the
            // other side of the earth).
            if (forwardOnly1)
                return Geo.AngleDiff(Geo.Bearing(p1, near), c1) < 90 ? near : null;
            return near;
        }

        private static bool OnSegment(GeoPoint s, GeoPoint e, GeoPoint p)
        {
            double along = AlongTrackDistance(s, e, p);
            return along >= -1e-6 && along <= Geo.DistanceNM(s, e) + 1e-6;
        }

        /// <summary>Where the line from p1 on course c1 (forwards only) meets the line through p2 on course c2.</summary>
        public static GeoPoint DirectionalInfiniteLineIntersection(GeoPoint p1, double c1, GeoPoint p2, double c2) => LinesCross(p1, c1, p2, c2, true);

        /// <summary>Where the line through origin on course (either way) crosses the segment, or null.</summary>
        public static GeoPoint InfiniteLineIntersectsSegment(GeoPoint origin, double course, GeoPoint segStart, GeoPoint segEnd)
        {
            GeoPoint x = LinesCross(segStart, Geo.Bearing(segStart, segEnd), origin, course, false);
            return x != null && OnSegment(segStart, segEnd, x) ? x : null;
        }

        public static GeoPoint SegmentIntersectionWithInfinite(FPLeg leg, GeoPoint origin, double course) =>
            InfiniteLineIntersectsSegment(origin, course, leg.StartPos, leg.EndPos);

        /// <summary>Where the line from origin on course (forwards only) crosses the segment, or null.</summary>
        public static GeoPoint SegmentIntersectionWithInfiniteDirectional(GeoPoint segStart, GeoPoint segEnd, GeoPoint origin, double course)
        {
            GeoPoint x = LinesCross(origin, course, segStart, Geo.Bearing(segStart, segEnd), true);
            return x != null && OnSegment(segStart, segEnd, x) ? x : null;
        }

        public static GeoPoint SegmentIntersectionWithInfiniteDirectional(FPLeg leg, GeoPoint origin, double course) =>
            SegmentIntersectionWithInfiniteDirectional(leg.StartPos, leg.EndPos, origin, course);

        /// <summary>True when segment a1-a2 has its ends on opposite sides of the line through b1-b2.</summary>
        public static bool SegmentsCrossInfinite(GeoPoint a1, GeoPoint a2, GeoPoint b1, GeoPoint b2) =>
            Math.Sign(CrossTrackDistanceNm(b1, b2, a1)) * Math.Sign(CrossTrackDistanceNm(b1, b2, a2)) < 0;

        public static bool SegmentsCross(GeoPoint a1, GeoPoint a2, GeoPoint b1, GeoPoint b2) =>
            SegmentsCrossInfinite(a1, a2, b1, b2) && SegmentsCrossInfinite(b1, b2, a1, a2);

        /// <summary>Where the great circles of two legs meet (the crossing nearer the first leg's end), or null.</summary>
        public static GeoPoint LegsIntersection(FPLeg first, FPLeg second)
        {
            if (first == null || second == null) return null;
            return LinesCross(first.StartPos, first.TrackTrue, second.StartPos, second.TrackTrue, false);
        }

        /// <summary>True when the point lies between the segment's ends (along its track).</summary>
        public static bool IsOnSegment(GeoPoint segStart, GeoPoint segEnd, GeoPoint p) => OnSegment(segStart, segEnd, p);

        #endregion

        #region Airport relative to a segment

        /// <summary>True when the airport lies beyond the end of the segment.</summary>
        public static bool AirportIsPastSegment(GeoPoint segStart, GeoPoint segEnd, GeoPoint airport) =>
            AlongTrackDistance(segStart, segEnd, airport) > Geo.DistanceNM(segStart, segEnd);

        /// <summary>0 when the segment passes over the airport (within toleranceNM), -1 when the airport is left of it, 1 right.</summary>
        public static int SegmentPassesAirportLeftOrRight(GeoPoint segStart, GeoPoint segEnd, GeoPoint airport, double toleranceNM)
        {
            double xt = CrossTrackDistanceNm(segStart, segEnd, airport);
            return Math.Abs(xt) <= toleranceNM ? 0 : Math.Sign(xt);
        }

        #endregion

        #region Turns and intercepts

        /// <summary>
        /// The point before the fix on the outbound course where a turn of the given radius must
        /// start to roll out on the inbound course (courses in the same reference).
        /// </summary>
        public static GeoPoint ComputeTurnToPoint(GeoPoint fix, double outboundCourse, double inboundCourse, TurnDirection turnDir, double radiusNM)
        {
            double turn = Math.Abs(Geo.TurnToBearingDegrees(outboundCourse, inboundCourse));
            double lead = radiusNM * Math.Tan(Geo.Deg2Rad(Math.Min(turn, 179) / 2));
            return Geo.GetLatLonOfRadialDistanceNM(fix, outboundCourse + 180, lead);
        }

        /// <summary>
        /// Waypoints every stepNM around a turn centre, from the outbound course to the inbound
        /// course in the turn direction; tracks are magnetic.
        /// </summary>
        public static List<Wpt> BuildTurnArc(GeoPoint center, double outboundCourse, double inboundCourse, TurnDirection turnDir, double radiusNM, double stepNM, double magVar)
        {
            double side = turnDir == TurnDirection.Left ? 90 : -90;
            double startRadial = Geo.Normalize360(outboundCourse + side), endRadial = Geo.Normalize360(inboundCourse + side);
            return ArcWpts(center, startRadial, endRadial, turnDir, radiusNM, stepNM, magVar);
        }

        /// <summary>Same, ending on the radial through the given end point.</summary>
        public static List<Wpt> BuildTurnArc(GeoPoint center, double outboundCourse, GeoPoint endPos, double inboundCourse, TurnDirection turnDir, double stepNM, double magVar)
        {
            double side = turnDir == TurnDirection.Left ? 90 : -90;
            return ArcWpts(center, Geo.Normalize360(outboundCourse + side), Geo.Bearing(center, endPos), turnDir, Geo.DistanceNM(center, endPos), stepNM, magVar);
        }

        private static List<Wpt> ArcWpts(GeoPoint center, double startRadial, double endRadial, TurnDirection turnDir, double radiusNM, double stepNM, double magVar)
        {
            double sweep = turnDir == TurnDirection.Left ? -Geo.Normalize360(startRadial - endRadial) : Geo.Normalize360(endRadial - startRadial);
            double arcLen = Math.Abs(Geo.Deg2Rad(sweep)) * radiusNM;
            int count = Math.Max(1, (int)Math.Ceiling(arcLen / Math.Max(0.01, stepNM)));
            var wpts = new List<Wpt>();
            GeoPoint prev = null;
            for (int i = 0; i <= count; i++)
            {
                double radial = Geo.Normalize360(startRadial + sweep * i / count);
                GeoPoint pos = Geo.GetLatLonOfRadialDistanceNM(center, radial, radiusNM);
                double track = Geo.Normalize360(radial + (turnDir == TurnDirection.Left ? -90 : 90));
                wpts.Add(new Wpt
                {
                    Identifier = "",
                    Type = WptType.ArcSegment,
                    Position = pos,
                    MagVar = (float)magVar,
                    Track = (int)Math.Round(Geo.Normalize360(track - magVar)),
                    TrackDistance = prev == null ? 0 : Geo.DistanceNM(prev, pos)
                });
                prev = pos;
            }
            return wpts;
        }

        /// <summary>
        /// The point where a course flown from the inbound leg's end, turned by the signed angle
        /// from the final leg's course, meets the final leg's line; null when they do not meet.
        /// </summary>
        public static Wpt ComputeApproachLegIntercept(FPLeg inboundLeg, FPLeg finalLeg, double signedInterceptAngle)
        {
            double course = Geo.Normalize360(finalLeg.TrackTrue + signedInterceptAngle);
            GeoPoint x = DirectionalInfiniteLineIntersection(inboundLeg.EndPos, course, finalLeg.StartPos, finalLeg.TrackTrue);
            if (x == null) return null;
            return new Wpt(x, "INTCPT", null, finalLeg.EndWpt?.MagVar ?? 0) { Track = (int)Math.Round(Geo.Normalize360(course - (finalLeg.EndWpt?.MagVar ?? 0))) };
        }

        /// <summary>
        /// The point on the enroute leg from which a course at interceptAngle to the approach
        /// leg meets that leg before its start; distRemainingNM is what is left of the enroute
        /// leg after it. Null when there is no such point.
        /// </summary>
        public static Wpt ComputeInterceptStartWpt(FPLeg enrouteLeg, FPLeg approachLeg, int interceptAngle, out int distRemainingNM)
        {
            distRemainingNM = 0;
            int side = SideOfLeg(approachLeg, enrouteLeg.EndPos);
            double back = Geo.Normalize360(approachLeg.TrackTrue + 180 + side * interceptAngle);
            GeoPoint x = InfiniteLineIntersectsSegment(approachLeg.StartPos, back, enrouteLeg.StartPos, enrouteLeg.EndPos);
            if (x == null) return null;
            distRemainingNM = (int)Math.Round(Geo.DistanceNM(x, enrouteLeg.EndPos));
            return new Wpt(x, "INTCPT", null, enrouteLeg.EndWpt?.MagVar ?? 0);
        }

        #endregion
    }
}
