using System;

namespace P2ADataLinq.Data
{
    public struct RayTrue
    {
        private readonly GeoPoint _origin;
        private readonly double _bearingTrue;

        public RayTrue(GeoPoint origin, double bearingTrue)
        {
            _origin = origin;
            // The bearing is normalized once here, so BearingTrue always reads back in the
            // normalized 0 to 360 range and callers may pass negative or wrapped values.
            _bearingTrue = NavMath.Normalize360(bearingTrue);
        }

        public GeoPoint Origin => _origin;

        public double BearingTrue => _bearingTrue;

        public GeoPoint PointAtDistance(double distanceNm)
        {
            return Origin.OffsetByTrueBearing(BearingTrue, distanceNm);
        }

        /// <summary>
        /// Intersects the ray's great circle with the great circle through
        /// <paramref name="p"/> perpendicular to it. Of the two antipodal candidates, the one whose
        /// bearing from the origin lies within 90 degrees of the ray's bearing is chosen.
        /// </summary>
        /// <param name="p">The point to project.</param>
        /// <returns>
        /// The chosen candidate. The origin is returned when the ray's direction is
        /// degenerate, when `p` is coincident with or antipodal to the origin, or when
        /// `p` is a pole of the ray's great circle.
        /// </returns>
        public GeoPoint Project(GeoPoint p)
        {
            // Normal to the great-circle plane through the origin and the ray direction.
            var nEcef = NavMath.ToECEF(Origin).Normalize();
            var pEcef = NavMath.ToECEF(p).Normalize();
            var bearing = Geo.Deg2Rad(BearingTrue);
            var originLat = Geo.Deg2Rad(Origin.Latitude);
            var originLon = Geo.Deg2Rad(Origin.Longitude);
            var sinLat = Math.Sin(originLat);
            var cosLat = Math.Cos(originLat);
            var sinLon = Math.Sin(originLon);
            var cosLon = Math.Cos(originLon);
            var east = new Vector3d(-sinLon, cosLon, 0.0);
            var north = new Vector3d(-sinLat * cosLon, -sinLat * sinLon, cosLat);
            // Rotates local north toward east by the bearing, giving the unit tangent at the
            // origin; a bearing of 90 gives exactly east.
            var direction = new Vector3d(north.X * Math.Cos(bearing) + east.X * Math.Sin(bearing), north.Y * Math.Cos(bearing) + east.Y * Math.Sin(bearing), north.Z * Math.Cos(bearing) + east.Z * Math.Sin(bearing));

            // Zero when the tangent is parallel to the origin vector, which makes the ray's plane
            // undefined.
            var rayNormal = Vector3d.Cross(nEcef, direction);
            if (rayNormal.IsZero) return Origin;

            var pNormal = Vector3d.Cross(nEcef, pEcef);
            if (pNormal.IsZero) return Origin; // p is coincident with or antipodal to the origin

            // Normal to the great circle through p perpendicular to the ray's great circle.
            var perpNormal = Vector3d.Cross(rayNormal, pEcef);
            if (perpNormal.IsZero) return Origin; // p is a pole of the ray's great circle

            // Intersection of the ray's great circle with the great circle through p perpendicular to it.
            var lineDir = Vector3d.Cross(rayNormal, perpNormal).Normalize();
            if (lineDir.IsZero) return Origin; // degenerate geometry; no unique projection

            // A plane intersection gives a line through the centre, so both it and its antipode
            // are candidates.
            var negLine = new Vector3d(-lineDir.X, -lineDir.Y, -lineDir.Z);

            // Pick the candidate whose bearing from the origin is within 90 degrees of the ray's bearing.
            var line = NavMath.FromECEF(lineDir);
            var negLineGeo = NavMath.FromECEF(negLine);
            var bearingToLine = Origin.BearingToTrue(line);
            var lineDiff = NavMath.BearingDifference(bearingToLine, BearingTrue);

            // A difference of exactly 90 selects the antipodal candidate.
            return lineDiff < 90.0 ? line : negLineGeo;
        }

        public GeoPoint ProjectOrig(GeoPoint p)
        {
            // Works in a local flat frame, X east and Y north, so it holds only for points near
            // the origin.
            var headingRadians = Geo.Deg2Rad(BearingTrue);
            var sinTheta = Math.Sin(headingRadians);
            var cosTheta = Math.Cos(headingRadians);

            var localDelta = Origin.ToLocalXY(p);
            // Dot product of the offset with the heading unit vector, e.g. offset (3, 4) on
            // bearing 90 gives 3; a negative result places the point behind the origin.
            var distanceAlongHeading = localDelta.X * sinTheta + localDelta.Y * cosTheta;
            return PointAtDistance(distanceAlongHeading);
        }
    }
}
