using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Great-circle navigation on a spherical earth: distances in nautical miles, bearings in
    /// degrees (true unless the name says magnetic). Magnetic = true - variation (east positive).
    /// Turn results are signed: positive is a turn to the right.
    /// </summary>
    public static partial class Geo
    {
        public const double EarthRadiusNM = 3440.065;

        public static double Deg2Rad(double deg) => deg * Math.PI / 180.0;

        public static double Rad2Deg(double rad) => rad * 180.0 / Math.PI;

        /// <summary>0 to 360 (360 itself becomes 0).</summary>
        public static double Normalize360(double deg)
        {
            deg %= 360.0;
            return deg < 0 ? deg + 360.0 : deg;
        }

        public static double NormalizeBearing(double deg) => Normalize360(deg);

        /// <summary>-180 (exclusive) to 180.</summary>
        public static double NormalizeAngle180(double deg)
        {
            deg = Normalize360(deg);
            return deg > 180.0 ? deg - 360.0 : deg;
        }

        public static double NormalizeInterceptAngle(double deg) => NormalizeAngle180(deg);

        /// <summary>Size of the smallest angle between two bearings, 0 to 180.</summary>
        public static double AngleDiff(double a, double b) => Math.Abs(NormalizeAngle180(a - b));

        #region Distance and bearing

        public static double DistanceNM(GeoPoint a, GeoPoint b)
        {
            if (a == null || b == null) return 0;
            double dLat = b.LatRad - a.LatRad, dLon = b.LonRad - a.LonRad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.LatRad) * Math.Cos(b.LatRad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusNM * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
        }

        public static double DistanceNm(GeoPoint a, GeoPoint b) => DistanceNM(a, b);

        public static double GetDistanceNM(GeoPoint a, GeoPoint b) => DistanceNM(a, b);

        /// <summary>Distance in nautical ('n'/'N'), statute ('m'/'M') miles or kilometres ('k'/'K').</summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double nm = DistanceNM(new GeoPoint(lat1, lon1), new GeoPoint(lat2, lon2));
            switch (char.ToLower(unit))
            {
                case 'k': return nm * 1.852;
                case 'm': return nm * 1.150779;
                default: return nm;
            }
        }

        /// <summary>Initial true bearing from a to b, 0 to 360.</summary>
        public static double Bearing(GeoPoint a, GeoPoint b)
        {
            double dLon = b.LonRad - a.LonRad;
            double y = Math.Sin(dLon) * Math.Cos(b.LatRad);
            double x = Math.Cos(a.LatRad) * Math.Sin(b.LatRad) - Math.Sin(a.LatRad) * Math.Cos(b.LatRad) * Math.Cos(dLon);
            return Normalize360(Rad2Deg(Math.Atan2(y, x)));
        }

        public static int GetTrueCourseDegrees(GeoPoint a, GeoPoint b) => (int)Math.Round(Bearing(a, b)) % 360;

        public static int GetMagneticCourseDegrees(GeoPoint a, GeoPoint b, double magVar) =>
            (int)Math.Round(Normalize360(Bearing(a, b) - magVar)) % 360;

        public static int MagneticCourse(GeoPoint a, GeoPoint b, double magVar) => GetMagneticCourseDegrees(a, b, magVar);

        /// <summary>Same, for points held as PointF (X longitude, Y latitude).</summary>
        public static int MagneticCourse(PointF a, PointF b, double magVar) =>
            GetMagneticCourseDegrees(new GeoPoint(a.Y, a.X), new GeoPoint(b.Y, b.X), magVar);

        /// <summary>The point at the given true bearing and distance from a start point.</summary>
        public static GeoPoint GetLatLonOfRadialDistanceNM(double lat, double lon, double bearing, double distanceNM) =>
            GetLatLonOfRadialDistanceNM(new GeoPoint(lat, lon), bearing, distanceNM);

        public static GeoPoint GetLatLonOfRadialDistanceNM(GeoPoint start, double bearing, double distanceNM)
        {
            double d = distanceNM / EarthRadiusNM, brg = Deg2Rad(bearing);
            double lat1 = start.LatRad, lon1 = start.LonRad;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(brg));
            double lon2 = lon1 + Math.Atan2(Math.Sin(brg) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            return new GeoPoint(Rad2Deg(lat2), NormalizeAngle180(Rad2Deg(lon2)));
        }

        public static GeoPoint OffsetPoint(GeoPoint start, double bearing, double distanceNM) =>
            distanceNM < 0 ? GetLatLonOfRadialDistanceNM(start, bearing + 180, -distanceNM) : GetLatLonOfRadialDistanceNM(start, bearing, distanceNM);

        /// <summary>The point a fraction of the way from a to b along the great circle.</summary>
        public static GeoPoint Interpolate(GeoPoint a, GeoPoint b, double fraction) =>
            GetLatLonOfRadialDistanceNM(a, Bearing(a, b), DistanceNM(a, b) * fraction);

        public static GeoPoint GetMidPoint(GeoPoint a, GeoPoint b) => Interpolate(a, b, 0.5);

        public static GeoPoint Center(GeoPoint a, GeoPoint b) => GetMidPoint(a, b);

        #endregion

        #region Course geometry

        /// <summary>
        /// Signed distance of a point from the great circle start-end: positive right of the
        /// course, negative left.
        /// </summary>
        public static double GetDistanceOffCourseNM(GeoPoint start, GeoPoint end, GeoPoint pos)
        {
            double d13 = DistanceNM(start, pos) / EarthRadiusNM;
            double t13 = Deg2Rad(Bearing(start, pos)), t12 = Deg2Rad(Bearing(start, end));
            return Math.Asin(Math.Sin(d13) * Math.Sin(t13 - t12)) * EarthRadiusNM;
        }

        public static double CrossTrackDistanceNm(FPLeg leg, GeoPoint pos) => GetDistanceOffCourseNM(leg.StartPos, leg.EndPos, pos);

        /// <summary>Distance along a course from its origin to the foot of the point (negative behind).</summary>
        public static double AlongCourseDistanceNM(GeoPoint pos, GeoPoint origin, double course)
        {
            double d13 = DistanceNM(origin, pos);
            return d13 * Math.Cos(Deg2Rad(Bearing(origin, pos) - course));
        }

        /// <summary>The foot of the point on the course line through the origin.</summary>
        public static GeoPoint ProjectPointOntoCourse(GeoPoint pos, GeoPoint origin, double course) =>
            OffsetPoint(origin, course, AlongCourseDistanceNM(pos, origin, course));

        /// <summary>True when the position lies abeam the track a-b (between the perpendiculars at its ends), widened by a tolerance in NM.</summary>
        public static bool PositionAbeamTrack(GeoPoint pos, GeoPoint a, GeoPoint b, float toleranceNM)
        {
            double along = AlongCourseDistanceNM(pos, a, Bearing(a, b));
            return along >= -toleranceNM && along <= DistanceNM(a, b) + toleranceNM;
        }

        /// <summary>Where the radial brg1 from p1 meets the radial brg2 from p2; null when they do not meet.</summary>
        public static GeoPoint GetIntersectionOfRadialsDeg(double lat1, double lon1, double brg1, double lat2, double lon2, double brg2) =>
            GetIntersectionOfRadialsDeg(new GeoPoint(lat1, lon1), brg1, new GeoPoint(lat2, lon2), brg2);

        public static GeoPoint GetIntersectionOfRadialsDeg(GeoPoint p1, double brg1, GeoPoint p2, double brg2)
        {
            double lat1 = p1.LatRad, lon1 = p1.LonRad, lat2 = p2.LatRad, lon2 = p2.LonRad;
            double t13 = Deg2Rad(brg1), t23 = Deg2Rad(brg2);
            double d12 = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin((lon2 - lon1) / 2), 2)));
            if (d12 < 1e-12) return new GeoPoint(p1.Latitude, p1.Longitude);
            double ta = Math.Acos(Math.Max(-1, Math.Min(1, (Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(d12)) / (Math.Sin(d12) * Math.Cos(lat1)))));
            double tb = Math.Acos(Math.Max(-1, Math.Min(1, (Math.Sin(lat1) - Math.Sin(lat2) * Math.Cos(d12)) / (Math.Sin(d12) * Math.Cos(lat2)))));
            double t12 = Math.Sin(lon2 - lon1) > 0 ? ta : 2 * Math.PI - ta;
            double t21 = Math.Sin(lon2 - lon1) > 0 ? 2 * Math.PI - tb : tb;
            double a1 = NormRad(t13 - t12), a2 = NormRad(t21 - t23);
            if (Math.Sin(a1) == 0 && Math.Sin(a2) == 0) return null;
            if (Math.Sin(a1) * Math.Sin(a2) < 0) return null;
            double a3 = Math.Acos(-Math.Cos(a1) * Math.Cos(a2) + Math.Sin(a1) * Math.Sin(a2) * Math.Cos(d12));
            double d13 = Math.Atan2(Math.Sin(d12) * Math.Sin(a1) * Math.Sin(a2), Math.Cos(a2) + Math.Cos(a1) * Math.Cos(a3));
            return GetLatLonOfRadialDistanceNM(p1, brg1, d13 * EarthRadiusNM);
        }

        private static double NormRad(double a)
        {
            a = (a + Math.PI) % (2 * Math.PI);
            return (a < 0 ? a + 2 * Math.PI : a) - Math.PI;
        }

        #endregion

        #region Turns

        /// <summary>Signed turn from one heading to another, -180 to 180; positive is right.</summary>
        public static double TurnToBearingDegrees(double from, double to) => NormalizeAngle180(to - from);

        public static float TurnToBearingDegrees(float from, float to) => (float)NormalizeAngle180(to - from);

        public static int TurnToBearingDegrees(int from, int to) => (int)NormalizeAngle180(to - from);

        /// <summary>Degrees to turn from one bearing to another in the given direction (right positive; the shorter way for Shortest).</summary>
        public static float TurnToBearingDegrees(int from, int to, TurnDirection direction)
        {
            int right = ((to - from) % 360 + 360) % 360;
            if (direction == TurnDirection.Right) return right;
            if (direction == TurnDirection.Left) return right == 0 ? 0 : right - 360;
            return TurnToBearingDegrees((float)from, (float)to);
        }

        public static int GetTurnToCourseDegrees(int from, int to) => TurnToBearingDegrees(from, to);

        public static double GetTurnToCourseDegrees(double from, double to) => TurnToBearingDegrees(from, to);

        /// <summary>"right" or "left" (a turn of exactly 180 counts as right).</summary>
        public static string TurnToBearingDirection(int from, int to) => TurnToBearingDegrees(from, to) >= 0 ? "right" : "left";

        public static TurnDirection TurnToBearingTurnDirection(double from, double to) =>
            TurnToBearingDegrees(from, to) >= 0 ? TurnDirection.Right : TurnDirection.Left;

        /// <summary>1 for a right turn, -1 for a left one.</summary>
        public static int TurnToBearingTurnDirectionInteger(double from, double to) => TurnToBearingDegrees(from, to) >= 0 ? 1 : -1;

        /// <summary>Turn radius in NM at a ground speed (kt) and turn rate (degrees a second).</summary>
        public static double TurnRadiusNM(double speedKts, double degreesPerSecond)
        {
            if (degreesPerSecond <= 0) degreesPerSecond = 3;
            return speedKts / (20 * Math.PI * degreesPerSecond);
        }

        /// <summary>Distance flown (NM) while turning the given degrees at standard rate (3 deg/s).</summary>
        public static double TurnDistance(double degrees, double speedKts) => Math.Abs(degrees) / 3.0 * speedKts / 3600.0;

        /// <summary>Standard-rate turn radius (NM) for a heading change at a speed; zero when no turn is needed.</summary>
        public static double GetTurnDistance(int fromHeading, int toHeading, double speedKts) =>
            TurnToBearingDegrees(fromHeading, toHeading) == 0 ? 0 : TurnRadiusNM(speedKts, 3);

        /// <summary>Heading for a spoken compass word (north, east, south, west and the in-betweens); -1 if unknown.</summary>
        public static int HeadingFromSpokenCompassDirection(string direction)
        {
            switch ((direction ?? "").Trim().ToLower().Replace("-", "").Replace(" ", ""))
            {
                case "north": return 360;
                case "northeast": return 45;
                case "east": return 90;
                case "southeast": return 135;
                case "south": return 180;
                case "southwest": return 225;
                case "west": return 270;
                case "northwest": return 315;
                default: return -1;
            }
        }

        #endregion

        #region Arcs

        /// <summary>
        /// Points on an arc of the given radius around a centre, from the bearing of startPos to
        /// the bearing of endPos, turning in the given direction in steps of stepDeg degrees.
        /// </summary>
        public static List<GeoPoint> GetDMEArcRoute(GeoPoint center, GeoPoint startPos, GeoPoint endPos, double radiusNM, TurnDirection direction, int stepDeg)
        {
            double startBrg = Bearing(center, startPos), endBrg = Bearing(center, endPos);
            double sweep = direction == TurnDirection.Left ? -Normalize360(startBrg - endBrg) : Normalize360(endBrg - startBrg);
            int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / Math.Max(1, stepDeg)));
            return GetDMEArcPoints(center, startBrg, sweep, direction, radiusNM, count + 1);
        }

        /// <summary>pointCount points evenly spread over sweepDeg (signed) from startBearing at radiusNM around the centre.</summary>
        public static List<GeoPoint> GetDMEArcPoints(GeoPoint center, double startBearing, double sweepDeg, TurnDirection direction, double radiusNM, int pointCount)
        {
            double sweep = direction == TurnDirection.Left ? -Math.Abs(sweepDeg) : direction == TurnDirection.Right ? Math.Abs(sweepDeg) : sweepDeg;
            var pts = new List<GeoPoint>();
            if (pointCount < 2) pointCount = 2;
            for (int i = 0; i < pointCount; i++)
                pts.Add(GetLatLonOfRadialDistanceNM(center, Normalize360(startBearing + sweep * i / (pointCount - 1)), radiusNM));
            return pts;
        }

        #endregion

        #region Degree strings

        /// <summary>
        /// Latitude as text: with degreeSymbol "N47° 27' 14.33\"" (seconds to two places), else
        /// "N47* 27.24'" (minutes to two places); withSeconds without degreeSymbol gives "N47* 27' 14.33\"".
        /// </summary>
        public static string DecLatToDeg(double lat, bool degreeSymbol, bool withSeconds) =>
            ToDegString(lat, lat < 0 ? "S" : "N", 2, degreeSymbol, withSeconds);

        public static string DecLonToDeg(double lon, bool degreeSymbol, bool withSeconds) =>
            ToDegString(lon, lon < 0 ? "W" : "E", 3, degreeSymbol, withSeconds);

        private static string ToDegString(double value, string hemi, int degDigits, bool degreeSymbol, bool withSeconds)
        {
            value = Math.Abs(value);
            int deg = (int)value;
            double minutes = (value - deg) * 60;
            string d = hemi + deg.ToString(degreeSymbol ? "0" : new string('0', degDigits), CultureInfo.InvariantCulture) + (degreeSymbol ? "° " : "* ");
            if (degreeSymbol || withSeconds)
            {
                int min = (int)minutes;
                double sec = Math.Round((minutes - min) * 60, 2);
                if (sec >= 60) { sec = 0; min++; }
                return d + min.ToString(CultureInfo.InvariantCulture) + "' " + sec.ToString("0.00", CultureInfo.InvariantCulture) + "\"";
            }
            return d + minutes.ToString("00.00", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Reads a degree string such as "N47° 27' 14.33\"", "N47* 27.24'", "N472714.33",
        /// "47 27 14.33 N" or a plain decimal; S and W (or a minus sign) give negative values.
        /// </summary>
        public static double DegLatToDecimal(string text) => ParseDegrees(text, 2);

        public static double DegLonToDecimal(string text) => ParseDegrees(text, 3);

        /// <summary>Same, with the fields split by the given separator.</summary>
        public static double DegLatToDecimal(string text, string separator) => ParseDegrees(text.Replace(separator, " "), 2);

        public static double DegLonToDecimal(string text, string separator) => ParseDegrees(text.Replace(separator, " "), 3);

        public static double DegLatToDecimal(string text, char separator) => DegLatToDecimal(text, separator.ToString());

        public static double DegLonToDecimal(string text, char separator) => DegLonToDecimal(text, separator.ToString());

        public static double DegLatToDec(string text) => DegLatToDecimal(text);

        public static double DegLonToDec(string text) => DegLonToDecimal(text);

        private static double ParseDegrees(string text, int degDigits)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            string t = text.Trim().ToUpperInvariant();
            bool negative = t.IndexOfAny(new[] { 'S', 'W', '-' }) >= 0;
            var nums = Regex.Matches(t, @"\d+(\.\d+)?").Cast<Match>().Select(m => m.Value).ToList();
            if (nums.Count == 0) return 0;
            double deg, min = 0, sec = 0;
            string whole = nums[0].Split('.')[0];
            if (nums.Count == 1 && whole.Length >= degDigits + 2)
            {
                // Packed form: DDMM, DDMMSS(.ss) (DDD for longitude).
                string frac = nums[0].Substring(whole.Length);
                deg = double.Parse(whole.Substring(0, degDigits), CultureInfo.InvariantCulture);
                min = double.Parse(whole.Substring(degDigits, 2), CultureInfo.InvariantCulture);
                if (whole.Length > degDigits + 2)
                    sec = double.Parse(whole.Substring(degDigits + 2) + frac, CultureInfo.InvariantCulture);
            }
            else
            {
                deg = double.Parse(nums[0], CultureInfo.InvariantCulture);
                if (nums.Count > 1) min = double.Parse(nums[1], CultureInfo.InvariantCulture);
                if (nums.Count > 2) sec = double.Parse(nums[2], CultureInfo.InvariantCulture);
            }
            double value = deg + min / 60.0 + sec / 3600.0;
            return negative ? -value : value;
        }

        #endregion
    }
}
