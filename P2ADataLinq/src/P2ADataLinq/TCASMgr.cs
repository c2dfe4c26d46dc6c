using System;
using P2ADataLinq.Data;

namespace P2ADataLinq
{
    /// <summary>
    /// In-path tests for the traffic alerts (Controller.HandleTCASAlerts). The tolerance is the half
    /// width (degrees) of the other aircraft's protected zone as seen from the user aircraft
    /// (AITrafficMgr.GetBearingOffsetOfCollision / 2).
    /// </summary>
    public static class TCASMgr
    {
        /// <summary>The user aircraft's nose points into the other aircraft's protected zone.</summary>
        public static bool CalculateIfInPath(GeoPoint userPos, GeoPoint aiPos, double toleranceDeg) =>
            Math.Abs(Geo.NormalizeAngle180(Geo.Bearing(userPos, aiPos) - (DataMgr.userAcft?.TrueHeading ?? 0))) <= toleranceDeg;

        /// <summary>
        /// The other aircraft lies ahead on the user's heading: its bearing to a point just ahead of
        /// the user is the reciprocal of that heading, within the tolerance.
        /// </summary>
        public static bool CalculateIfInPathFSX(double userHeading, double toleranceDeg, double bearingFromAiToPointAhead) =>
            Math.Abs(Geo.NormalizeAngle180(bearingFromAiToPointAhead - (userHeading + 180))) <= toleranceDeg;
    }
}
