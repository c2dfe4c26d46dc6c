using System.Collections.Generic;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System.Linq;

namespace P2ADataLinq.DataModel
{
    /// <summary>TaxiPoint: the names the importers and hold-short searches use.</summary>
    public partial class TaxiPoint
    {
        public long TaxiPointId => Id;

        /// <summary>Gives the point the paths through it (DataMgr links a loaded network).</summary>
        internal void SetTaxiPaths(List<TaxiPath> paths) => _taxiPaths = paths;

        public GeoPoint GeoPoint => Position;

        public TaxiPointType PointType => PtType;

        public TaxiPointType Type { get => PtType; set => PtType = value; }

        /// <summary>The runway a hold-short or runway point belongs to (its name).</summary>
        public string RunwayName => Name ?? "";

        /// <summary>True heading of that runway.</summary>
        public double? RunwayHeadingTrue => Heading;

        /// <summary>Node id in the X-Plane apt.dat taxi network it was imported from.</summary>
        public string PointId { get; set; }

        /// <summary>Largest runway class (by the path classification) that may use the point.</summary>
        public int MaxRwyClassification { get; set; }

        /// <summary>The hold point a hold-short point makes (null for other points).</summary>
        public TaxiHoldPoint HoldPoint =>
            PtType == TaxiPointType.Hold_Short || PtType == TaxiPointType.ILS_Hold_Short || PtType == TaxiPointType.Hold_Short_No_Draw || PtType == TaxiPointType.ILS_Hold_Short_No_Draw
                ? new TaxiHoldPoint { TaxiPt = this, Position = Position, Runway = OwnerAirport?._Runways?.Find(r => r.Name == RunwayName) }
                : null;
    }
}
