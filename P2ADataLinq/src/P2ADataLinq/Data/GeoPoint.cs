/*
 * Holds a latitude/longitude position in degrees and keeps three copies of it in step: the raw
 * doubles, a PointF with longitude as X and latitude as Y, and a GMap.NET PointLatLng. The
 * constructors, Set and the Latitude/Longitude setters each refresh these copies, and assigning a
 * changed GMapPos raises GMapPositionChanged. Distance, course and radial projection are handed to
 * Geo, NavMath and LegHelper. The segment tests compare magnetic courses from this point to a
 * leg's two ends against the leg's own course. The local projections map to flat X/Y in meters
 * about an origin, while ToVector2 gives nautical miles.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Xml.Serialization;
using GMap.NET;
using P2ADataLinq.Data.FltPlan;
namespace P2ADataLinq.Data
{
public class GeoPoint
{
    /// <summary>
    /// The PointF and PointLatLng copies are rebuilt from m_lat and m_lon by every constructor and
    /// by Set, so PtF and GMapPos read the same position as Latitude and Longitude.
    /// </summary>
    private PointF m_pointF;
    private double m_lat;
    private double m_lon;
    private PointLatLng m_pointLatLng;

    public GeoPoint()
    {
        m_lat = 0;
        m_lon = 0;
        m_pointF = new PointF((float)m_lon, (float)m_lat);
        m_pointLatLng = new PointLatLng(m_lat, m_lon);
    }

    public GeoPoint(double Lat, double Lon)
    {
        m_lat = Lat;
        m_lon = Lon;
        m_pointF = new PointF((float)m_lon, (float)m_lat);
        m_pointLatLng = new PointLatLng(m_lat, m_lon);
    }

    public GeoPoint(PointLatLng Pnt)
    {
        m_lat = Pnt.Lat;
        m_lon = Pnt.Lng;
        m_pointLatLng = Pnt;

        m_pointF = new PointF((float)m_lon, (float)m_lat);
    }

    /// <summary>
    /// A point at exactly 0,0 counts as empty, as does a NaN in either coordinate, so a real
    /// position on the equator at the prime meridian cannot be told apart from an unset one.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            return ((m_lat == 0) && (m_lon == 0)) || double.IsNaN(m_lat) || double.IsNaN(m_lon);
        }
    }

    public delegate void GMapPositionChangedHandler(object sender, PointLatLng newPos);
    public event GMapPositionChangedHandler GMapPositionChanged;
    protected virtual void OnGMapPositionChanged(PointLatLng newPosition) => GMapPositionChanged?.Invoke(this, newPosition);

    [XmlIgnore]
    public PointLatLng GMapPos
    {
        get
        {
            // If the cached PointLatLng reports empty, it is rebuilt from the current doubles
            // before being returned.
            if (m_pointLatLng.IsEmpty)
                m_pointLatLng = new PointLatLng(Latitude, Longitude);
            return m_pointLatLng;
        }
        set
        {
            // Assigning the same position does nothing, so the event only fires on a real change;
            // the Latitude and Longitude setters below also refresh the PointF copy.
            if (value != m_pointLatLng)
            {
                m_pointLatLng = value;
                Latitude = value.Lat;
                Longitude = value.Lng;

                OnGMapPositionChanged(m_pointLatLng);
            }
        }
    }

    /// <summary>
    /// Degrees scaled by 1000 and then truncated, as boundary points are: 47.9 gives 47900. X
    /// holds latitude and Y holds longitude.
    /// </summary>
    public System.Windows.Point ToWinPoint => new System.Windows.Point((int) (m_lat * 1000), (int) (m_lon * 1000));

    public void Set(GeoPoint pos)
    {
        m_lat = pos.Latitude;
        m_lon = pos.Longitude;
        m_pointF = new PointF((float)m_lon, (float)m_lat);
        m_pointLatLng = new PointLatLng(m_lat, m_lon);
    }

    public double DistanceOffTrackNM(GeoPoint startPos, GeoPoint endPos) => LegHelper.DistanceToSegmentNm(startPos, endPos, this);

    public int BearingToTrue(GeoPoint Pos) => Geo.GetTrueCourseDegrees(this, Pos);

    public int BearingToMag(GeoPoint Pos, double MagVar) => Geo.GetMagneticCourseDegrees(this, Pos, MagVar);

    public bool Matches(GeoPoint pos)
    {
        // A null argument, or this point having either coordinate exactly zero, gives false before
        // any comparison is made.
        if (pos == null || Latitude == 0 || Longitude == 0)
            return false;
        // Both coordinates are compared after rounding to 5 decimal places, about 1.1 m of
        // latitude, so points that differ by less than this count as the same.
        if (Math.Round(pos.Latitude, 5) == Math.Round(Latitude, 5))
            return Math.Round(pos.Longitude, 5) == Math.Round(Longitude, 5);
        else
            return false;
    }

    public double DistanceTo(GeoPoint Pos) => Geo.DistanceNM(this, Pos);

    public double LatRad => Geo.Deg2Rad(Latitude);

    public double Latitude
    {
        get => m_lat;

        set
        {
            // The setter writes through to both cached copies, so later reads of PtF and GMapPos
            // follow the new latitude.
            m_lat = value;
            if (m_pointF != null || m_pointF.IsEmpty)
                m_pointF.Y = (float)m_lat;
            m_pointLatLng.Lat = m_lat;
        }
    }

    public double LonRad => Geo.Deg2Rad(Longitude);

    public double Lat => Latitude;

    public double Lon => Longitude;

    public double Longitude
    {
        get => m_lon;
        set
        {
            m_lon = value;
            if (m_pointF != null || m_pointF.IsEmpty)
                m_pointF.X = (float)m_lon;
            m_pointLatLng.Lng = m_lon;
        }
    }

    public PointF PtF => m_pointF;

    public Vector2 ToVector2()
    {
        // Convert lat/long to approximate local flat-earth X/Y in nautical miles
        // Roughly accurate if area is relatively small
        double latRad = Latitude * Math.PI / 180.0;
        double lonRad = Longitude * Math.PI / 180.0;

        // Results are in nautical miles; X shrinks with cos(latitude), so at 60° north, 1° of
        // longitude gives about 3440.065 × 0.01745 × 0.5 ≈ 30 NM.
        const double R = 3440.065; // Earth’s mean radius in nautical miles

        // Simple cylindrical projection
        double x = R * lonRad * Math.Cos(latRad); // account for convergence of meridians
        double y = R * latRad;

        return new Vector2(x, y);
    }

    public GeoPoint ProjectPointForward(double trueCourseDeg, double distanceNm)
    {
        // Works on a unit sphere: the start direction, plus the local north and east tangent
        // vectors, define the plane of the great circle to travel along.
        var start = NavMath.ToECEF(this).Normalize(); // unit vector here
        double bearing = trueCourseDeg * Math.PI / 180.0;

        double lat = Latitude * Math.PI / 180.0;
        double lon = Longitude * Math.PI / 180.0;

        // Define north and east unit vectors in ECEF
        double sinLat = Math.Sin(lat), cosLat = Math.Cos(lat);
        double sinLon = Math.Sin(lon), cosLon = Math.Cos(lon);

        // East and north are unit vectors tangent to the sphere at this point; mixing them with
        // cos and sin of the bearing gives the initial heading, with 0 pointing north and 90 east.
        var east = new Vector3d(-sinLon, cosLon, 0);
        var north = new Vector3d(-sinLat * cosLon, -sinLat * sinLon, cosLat);

        // Tangent direction after rotating from north by bearing
        var tangent = new Vector3d(
            north.X * Math.Cos(bearing) + east.X * Math.Sin(bearing),
            north.Y * Math.Cos(bearing) + east.Y * Math.Sin(bearing),
            north.Z * Math.Cos(bearing) + east.Z * Math.Sin(bearing)
        );

        // Distance divided by Earth's radius gives the arc angle in radians; the destination is
        // the start rotated by that angle toward the tangent, then renormalized and converted back
        // by NavMath.FromECEF.
        double centralAngle = distanceNm / Geo.EarthRadiusNM;

        var dest = new Vector3d(
            start.X * Math.Cos(centralAngle) + tangent.X * Math.Sin(centralAngle),
            start.Y * Math.Cos(centralAngle) + tangent.Y * Math.Sin(centralAngle),
            start.Z * Math.Cos(centralAngle) + tangent.Z * Math.Sin(centralAngle)
        ).Normalize();

        return NavMath.FromECEF(dest);
    }

    /// <summary>
    /// Uses the closed-form great-circle destination formula; for example, 60 NM due north from
    /// latitude 0 gives dRad ≈ 0.01744 and a lat2 of about 1.0°.
    /// </summary>
    public GeoPoint ProjectPointForwardOrig(double trueCourseDeg, double distanceNm)
    {
        const double R = 3440.065; // Earth radius in NM
        double brng = Geo.Deg2Rad(trueCourseDeg);
        double dRad = distanceNm / R;

        double lat1 = Geo.Deg2Rad(Latitude);
        double lon1 = Geo.Deg2Rad(Longitude);

        double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(dRad) +
                                Math.Cos(lat1) * Math.Sin(dRad) * Math.Cos(brng));
        double lon2 = lon1 + Math.Atan2(Math.Sin(brng) * Math.Sin(dRad) * Math.Cos(lat1),
                                        Math.Cos(dRad) - Math.Sin(lat1) * Math.Sin(lat2));

        return new GeoPoint(Geo.Rad2Deg(lat2), Geo.Rad2Deg(lon2));
    }

    public GeoPoint ProjectPointBackwards(double trueCourseDeg, double distanceNm)
    {
        // Travels along the reciprocal course, so a course of 270 is passed to
        // Geo.NormalizeBearing as 450 before projecting.
        double reverse = Geo.NormalizeBearing(trueCourseDeg + 180);
        return ProjectPointForward(reverse, distanceNm);
    }

    public double AlongTrackDistanceNm(GeoPoint B, GeoPoint C)
    {
        // Distance from A (this) → C
        double distAtoC = DistanceTo(C);

        double bearingAB = BearingToTrue(B);
        double bearingAC = BearingToTrue(C);

        // The angle between the courses to B and C is measured from this point; both courses come
        // from BearingToTrue as whole degrees.
        double deltaCourse = Geo.NormalizeAngle180(bearingAC - bearingAB);

        // Projects the distance to C onto the course toward B: with 10 NM to C and a 60°
        // difference the result is 10 × 0.5 = 5 NM.
        return distAtoC * Math.Cos(Geo.Deg2Rad(deltaCourse));
    }

    public double CrossTrackDistanceNm(FPLeg leg) => CrossTrackDistanceNm(leg.StartPos, leg.EndPos);

    public double CrossTrackDistanceNm(GeoPoint B, GeoPoint C)
    {
        // angular distance from B → A (this)
        double distAtoC = Geo.Deg2Rad(B.DistanceTo(this) / 60);

        // bearing B → A (this)
        double bearingAC = Geo.Deg2Rad(B.BearingToTrue(this));

        // bearing B → C
        double bearingAB = Geo.Deg2Rad(B.BearingToTrue(C));

        // Cross-track angle from the spherical formula; the sign follows the side of the B-to-C
        // course line that this point is on, and the result is in nautical miles.
        double xte = Math.Asin(Math.Sin(distAtoC) * Math.Sin(bearingAC - bearingAB));

        // return positive or negative depending on side
        return xte * 3437.74677;

    }

    public bool IsAbeamSegment(Wpt Wpt1, Wpt Wpt2)
    {
        // A missing waypoint or one whose position is empty gives false; Wpt2's magnetic variation
        // is used for the whole segment.
        if (Wpt1 == null || Wpt2 == null || Wpt1.Position.IsEmpty || Wpt2.Position.IsEmpty)
            return false;

        return IsAbeamSegment(Wpt1.Position, Wpt2.Position, (float)Wpt2.MagVar);
    }

    public bool IsAbeamSegment(GeoPoint Pos1, GeoPoint Pos2, float MagVar = 0)
    {
        if (Pos1 == null || Pos2 == null)
            return false;

        float MagCourse1To2 = Geo.GetMagneticCourseDegrees(Pos1, Pos2, MagVar);
        int PosToWpt2Course = Geo.GetMagneticCourseDegrees(this, Pos2, MagVar);
        int PosToWpt1Course = Geo.GetMagneticCourseDegrees(this, Pos1, MagVar);

        // The first test requires the course from here to Pos2 to be within 90° of the segment's
        // course, measured as the absolute value of Geo.TurnToBearingDegrees.
        if (Math.Abs(Geo.TurnToBearingDegrees((float)PosToWpt2Course, MagCourse1To2)) < 90)
        {
            // The second test requires the course to Pos1 to be within 90° of the reciprocal
            // course; true is returned only when both tests pass.
            if (Math.Abs(Geo.TurnToBearingDegrees((float)PosToWpt1Course, (MagCourse1To2 + 180) % 360)) < 90)
                return true;
        }

        return false;
    }

    public bool IsBeforeSegment(GeoPoint Pos1, GeoPoint Pos2, float MagVar = 0)
    {
        if (Pos1 == null || Pos2 == null)
            return false;

        float MagCourse1To2 = Geo.GetMagneticCourseDegrees(Pos1, Pos2, MagVar);
        int PosCourseTo2 = Geo.GetMagneticCourseDegrees(this, Pos2, MagVar);

        // Both turns are measured against the segment course; the point counts as before the
        // segment only when both are under 90° and have the same sign.
        float Turn1To2 = Geo.TurnToBearingDegrees(Geo.GetMagneticCourseDegrees(this, Pos1, MagVar), MagCourse1To2);
        float TurnTo2 = Geo.TurnToBearingDegrees(PosCourseTo2, MagCourse1To2);

        if (Math.Abs(TurnTo2) < 90)
        {
            if (Math.Abs(Turn1To2) < 90)
            {
                if (Math.Sign(Turn1To2) == Math.Sign(TurnTo2))
                    return true;
            }
        }

        return false;
    }

    public bool IsBeforeSegment(Wpt Wpt1, Wpt Wpt2)
    {
        if (Wpt1 == null || Wpt2 == null)
            return false;

        // This overload passes no magnetic variation, so the default of 0 is used.
        return IsBeforeSegment(Wpt1.Position, Wpt2.Position);
    }

    public bool IsPastSegment(Wpt Wpt1, Wpt Wpt2)
    {
        if (Wpt1 == null || Wpt2 == null)
            return false;

        // A zero Track is treated as unset and is written back onto Wpt2 from the magnetic course
        // between the two waypoints, so this call can change the waypoint.
        if (Wpt2.Track == 0)
            Wpt2.Track = Geo.GetMagneticCourseDegrees(Wpt1.Position, Wpt2.Position, Wpt2.MagVar);

        int PosCourseTo2 = Geo.GetMagneticCourseDegrees(this, Wpt2.Position, Wpt2.MagVar);
        int PosCourseTo1 = Geo.GetMagneticCourseDegrees(this, Wpt1.Position, Wpt1.MagVar);

        // For example, a track of 350 gives a reciprocal of 170; the point is past the segment
        // when the courses to both ends lie within 90° of that reciprocal.
        int TrackReverse = (Wpt2.Track + 180) % 360;

        if (Math.Abs(Geo.TurnToBearingDegrees((float)PosCourseTo2, TrackReverse)) < 90)
        {
            if (Math.Abs(Geo.TurnToBearingDegrees((float)PosCourseTo1, TrackReverse)) < 90)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a destination point given start position, bearing (true, deg),
    /// and distance (NM).
    /// </summary>
    public GeoPoint DestinationPoint(double courseDeg, double distanceNm)
    {
        // Gives the same result as OffsetByTrueBearing, since both call
        // Geo.GetLatLonOfRadialDistanceNM with the same arguments.
        return Geo.GetLatLonOfRadialDistanceNM(this, courseDeg, distanceNm);
    }

    /// <summary>
    /// Projects a local X/Y position (meters) relative to this origin
    /// back to Global Latitude/Longitude.
    /// </summary>
    public GeoPoint FromLocalXY(Vector2 xy)
    {
        // Convert X/Y (meters) to angular deltas
        double deltaLat = xy.Y / 6378137.0; // N/S displacement
        // 6378137 m is the WGS-84 equatorial radius; an xy.Y of 111319.5 m gives deltaLat ≈
        // 0.01745 rad, about 1° of latitude.
        double deltaLon = xy.X / (6378137.0 * Math.Cos(Geo.Deg2Rad(Latitude))); // E/W displacement

        return new GeoPoint(
            Latitude + Geo.Rad2Deg(deltaLat),
            Longitude + Geo.Rad2Deg(deltaLon)
        );
    }

    public Vector2 ToLocalXY(GeoPoint origin)
    {
        // Convert deg to rad
        double lat0 = (origin.Latitude) * Math.PI / 180.0;
        double lon0 = (origin.Longitude) * Math.PI / 180.0;
        double lat = Latitude * Math.PI / 180.0;
        double lon = Longitude * Math.PI / 180.0;

        double dLat = lat - lat0;

        // Use Longitude directly (do not clamp)
        double dLon = (lon - lon0);
        // The longitude difference is not wrapped here, so an origin at 179° and a point at −179°
        // give a dLon of −358° rather than +2°.
        double x = dLon * Math.Cos(lat0) * 6378137.0;
        double y = dLat * 6378137.0;

        return new Vector2((float)x, (float)y);
    }

    // Overload to accept a raw GeoPoint
    public static Vector2 ToLocalXY(GeoPoint gp, GeoPoint origin)
    {
        double lat0 = origin.Latitude * Math.PI / 180.0;
        double lon0 = origin.Longitude * Math.PI / 180.0;
        double lat = gp.Latitude * Math.PI / 180.0;
        double lon = gp.Longitude * Math.PI / 180.0;

        double dLat = lat - lat0;
        double dLon = lon - lon0;
        // Normalize to [-π, π] to avoid big jumps across the antimeridian
        const double pi = Math.PI;
        // Wrapping dLon into ±π turns the −358° jump between longitudes 179° and −179° into +2°.
        if (dLon > pi) dLon -= 2 * pi;
        else if (dLon < -pi) dLon += 2 * pi;

        double x = dLon * Math.Cos(lat0) * 6378137.0;
        double y = dLat * 6378137.0;

        return new Vector2((float)x, (float)y);
    }

    public static GeoPoint FromLocalXY(Vector2 xy, GeoPoint origin)
    {
        double lat0 = origin.Latitude * Math.PI / 180.0;
        double lon0 = origin.Longitude * Math.PI / 180.0;

        double dLat = xy.Y / 6378137.0;
        double dLon = xy.X / (6378137.0 * Math.Cos(lat0));

        double lat = lat0 + dLat;
        double lon = lon0 + dLon;

        // Setting the properties through the initializer updates the cached PointF and PointLatLng
        // copies as well.
        return new GeoPoint
        {
            Latitude = lat * 180.0 / Math.PI,
            Longitude = lon * 180.0 / Math.PI,
        };
    }

    public static GeoPoint FromVector3d(Vector3d v)
    {
        // Expects a unit vector; a Z outside −1…1 makes Math.Asin return NaN, which IsEmpty then
        // reports.
        double lat = Math.Asin(v.Z);
        double lon = Math.Atan2(v.Y, v.X);
        return new GeoPoint { Latitude = Geo.Rad2Deg(lat), Longitude = Geo.Rad2Deg(lon) };
    }

    public GeoPoint OffsetByTrueBearing(double bearingTrue, double distanceNm)
    {
        return Geo.GetLatLonOfRadialDistanceNM(this, bearingTrue, distanceNm);
    }

    /// <summary>
    /// Repeats the local flat projection in meters about an origin; its ToLocalXY, like the
    /// instance method, does not wrap longitude across ±180°.
    /// </summary>
    public static class GeoProjection
    {
        private const double R = 6378137.0; // WGS-84 equatorial Earth radius in meters

        public static Vector2 ToLocalXY(GeoPoint pt, GeoPoint origin)
        {
            double lat0 = origin.Latitude * Math.PI / 180.0;
            double lon0 = origin.Longitude * Math.PI / 180.0;
            double lat = pt.Latitude * Math.PI / 180.0;
            double lon = pt.Longitude * Math.PI / 180.0;

            double dLat = lat - lat0;
            double dLon = lon - lon0;
            double x = dLon * Math.Cos(lat0) * R;
            double y = dLat * R;

            return new Vector2((float)x, (float)y);
        }

        public static GeoPoint FromLocalXY(Vector2 xy, GeoPoint origin)
        {
            double lat0 = origin.Latitude * Math.PI / 180.0;
            double lon0 = origin.Longitude * Math.PI / 180.0;
            double dLat = xy.Y / R;
            double dLon = xy.X / (R * Math.Cos(lat0));
            double lat = lat0 + dLat;
            double lon = lon0 + dLon;

            return new GeoPoint(
                lat * 180.0 / Math.PI,
                lon * 180.0 / Math.PI
            );
        }
    }
}
}
