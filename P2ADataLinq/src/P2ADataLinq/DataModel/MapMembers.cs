using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airport: the symbol class the WPF map draws it with.</summary>
    public partial class Airport
    {
        /// <summary>Heliport, an airport with class B, C or D airspace, with class E airspace, or else class G.</summary>
        public AptDisplayType DisplayType
        {
            get
            {
                if (TypeCode == 7)
                    return AptDisplayType.Heliport;
                var types = DataMgrTypes();
                if (types.Any(t => t == (long)AirspaceType.Class_B || t == (long)AirspaceType.Class_C || t == (long)AirspaceType.Class_D))
                    return AptDisplayType.Class_B_C_or_D;
                return types.Contains((long)AirspaceType.Class_E) ? AptDisplayType.Class_E : AptDisplayType.Class_G;
            }
        }

        private long?[] DataMgrTypes() => Data.DataMgr.GetAirportAirspaces(IcaoCode, IsFromBaseDB)?.Select(a => a.Type).ToArray() ?? new long?[0];
    }

}

namespace P2ADataLinq.Data
{
    /// <summary>Wpt: the route list's track (degrees) and leg distance (NM) columns.</summary>
    public partial class Wpt
    {
        public string TrackStr => TrackString;

        public string TrackDistanceStr => TrackDistanceString;
    }
}
