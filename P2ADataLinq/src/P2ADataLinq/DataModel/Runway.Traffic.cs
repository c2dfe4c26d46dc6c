using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>Runway: whether AI traffic occupies it, its final or its line-up position.</summary>
    public partial class Runway
    {
        public bool IsRunwayClear()
        {
            DataMgr.AITrafficMgr.UpdateAITrafficOnRunway(this);
            return DataMgr.AITrafficMgr.AITrafficOnRunway.Count == 0;
        }

        /// <summary>No AI aircraft on the runway nor on a short final: the pilot may cross.</summary>
        public bool IsRunwayClearToCross() => IsRunwayClear() && IsFinalClear();

        /// <summary>No AI aircraft on final within the given distance (NM).</summary>
        public bool IsFinalClear(double withinNM = 3)
        {
            DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(this);
            return !DataMgr.AITrafficMgr.AITrafficOnFinal.Any(a => a.Distance < withinNM);
        }

        /// <summary>No AI aircraft within 0.1 NM of the takeoff position.</summary>
        public bool IsLineUpPositionClear() => !GndTrafficNearTakeoffPosition().Any(a => a.Distance < 0.1);

        /// <summary>AI aircraft on the ground near this runway, with their distance from the takeoff position.</summary>
        public List<AIAcft> GndTrafficNearTakeoffPosition() =>
            DataMgr.AITrafficMgr.TrafficNearRunway(this).Where(a => a.OnGround).OrderBy(a => a.Position.DistanceTo(TakeoffPosition)).ToList();
    }
}
