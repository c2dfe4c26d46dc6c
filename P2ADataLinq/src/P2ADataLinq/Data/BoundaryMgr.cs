using System.Linq;

namespace P2ADataLinq.Data
{
    /// <summary>Tests positions against the airspace boundaries of the base database.</summary>
    public static class BoundaryMgr
    {
        /// <summary>True when the position lies inside the boundary of the (center) airspace with this id.</summary>
        public static bool IsPointInBoundary(long? airspaceId, GeoPoint pos) =>
            (DataMgr.CtrAirspaces ?? DataMgr.Airspaces)?.FirstOrDefault(a => a.Id == airspaceId)?.Contains(pos) == true;
    }
}
