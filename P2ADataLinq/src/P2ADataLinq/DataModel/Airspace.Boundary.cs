using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airspace: its boundary under the names the loaders use, and containment of a position.</summary>
    public partial class Airspace
    {
        public long ID => Id;

        public long AirspaceTypeId => Type ?? 0;

        /// <summary>Built into the base database (not imported or user made).</summary>
        public bool IsBuiltIn { get; set; }

        /// <summary>The airspace itself: its points are its own boundary.</summary>
        public Airspace OwnerAirspace => this;

        public List<BoundaryPoint> BoundaryPoints
        {
            get => boundaryPoints ?? (boundaryPoints = BoundingPoints);
            set => boundaryPoints = value;
        }

        public GeoPoint LastBoundaryPoint => BoundaryPoints.LastOrDefault()?.Position;

        /// <summary>True when the position lies inside the boundary.</summary>
        public bool Contains(GeoPoint pos) => pos != null && IncludesPt(new PointF((float)pos.Latitude, (float)pos.Longitude));
    }

    public partial class BoundaryPoint
    {
        public long BoundaryId => AirspaceId ?? 0;
    }
}
