using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;

namespace P2ADataLinq
{
    /// <summary>One route RouteFinder found: its segments from the departure to the arrival connector.</summary>
    public class RouteCandidate
    {
        public List<Data.RouteSegment> Segs { get; set; } = new List<Data.RouteSegment>();
        public string DepICAO { get; set; }
        public string DestICAO { get; set; }
        public Data.SID sid { get; set; }
        public Data.STAR star { get; set; }
        public Approach approach { get; set; }

        /// <summary>Sum of the segments' routing scores (their distance when unscored); lower is better.</summary>
        public double Score { get; private set; }

        public void CalcScore() => Score = (Segs ?? new List<Data.RouteSegment>()).Sum(s => s.RoutingScore > 0 ? s.RoutingScore : s.Distance);

        /// <summary>
        /// The route as the P2A route text ImportP2ARouteFltPlan reads: departure, then each
        /// segment's airway (airway segments only) and end fix, then the destination, "/"-separated.
        /// </summary>
        public string RouteString
        {
            get
            {
                var parts = new List<string> { DepICAO };
                foreach (var seg in Segs ?? new List<Data.RouteSegment>())
                {
                    if (seg.type == P2AEnums.ProcSegmentType.Airway && !string.IsNullOrEmpty(seg.Identifier)) parts.Add(seg.Identifier);
                    if (seg.LastFix != null && parts.Last() != seg.LastFix.Identifier) parts.Add(seg.LastFix.Identifier);
                }
                if (parts.Last() != DestICAO) parts.Add(DestICAO);
                return string.Join("/", parts);
            }
        }

        public string Name => RouteString;

        /// <summary>The route text one element a line (for a button).</summary>
        public string StackedName => RouteString.Replace("/", "\n");
    }
}
