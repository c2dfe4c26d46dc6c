using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airway: its kind and end fixes, taken from its segments.</summary>
    public partial class Airway
    {
        /// <summary>Kind of the airway (that of its first segment).</summary>
        public AirwayType Type => Segments.FirstOrDefault()?.Type ?? AirwayType.None;

        public NavFix Fix1 => Segments.FirstOrDefault()?.NavFix1;

        public NavFix Fix2 => Segments.LastOrDefault()?.NavFix2;

        /// <summary>1 when the base database has segments of the airway to plan with.</summary>
        public int PlanningRelevant => DataMgr.BaseAirwaySegments.Any(s => s.AirwayId == Id) ? 1 : 0;
    }

    /// <summary>AirwaySegment: its fixes and order under the names the airway walks use.</summary>
    public partial class AirwaySegment
    {
        public NavFix Fix1 => NavFix1;

        public NavFix Fix2 => NavFix2;

        /// <summary>Identifier of the fix the segment starts at.</summary>
        public string FixIdent => Fix1Identifier;

        public string FixId => Fix1Identifier;

        /// <summary>Place of the segment in its airway.</summary>
        public int SeqNum => Airway?.Segments.IndexOf(this) ?? 0;

        /// <summary>1 for a high (jet) airway segment, 0 otherwise; Lo for low (victor).</summary>
        public int Hi => Type == AirwayType.Jet || Type == AirwayType.Both ? 1 : 0;

        public int Lo => Type == AirwayType.Victor || Type == AirwayType.Both ? 1 : 0;

        /// <summary>The airway the segment belongs to, as the route list of the segment.</summary>
        public List<Airway> Routes => Airway == null ? new List<Airway>() : new List<Airway> { Airway };
    }
}
