using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>TaxiPath: the names the taxi-route code uses for its end point and links.</summary>
    public partial class TaxiPath
    {
        public long TaxiPathId => Id;

        /// <summary>The path's last point.</summary>
        public TaxiPoint EndPoint => TaxiPoints.LastOrDefault();

        public GeoPoint Position => MidPoint;

        /// <summary>Type of the path's last point (where it leads).</summary>
        public TaxiPointType PtType => TaxiPoints.LastOrDefault()?.PtType ?? TaxiPointType.None;

        public string PtName => Name;

        public TaxiPathType Type { get => PathType; set => PathType = value; }

        public Airport Airport => airport;

        /// <summary>The paths this one connects to.</summary>
        public List<TaxiPath> Connections => AdjacentPaths;
    }
}

namespace P2ADataLinq.DataModel
{
    /// <summary>A path of a taxi route that ends holding short of a runway.</summary>
    public class TaxiPathHoldShort : TaxiPath { }

    /// <summary>A path of a taxi route that crosses a runway.</summary>
    public class TaxiPathRwyXing : TaxiPath { }
}
