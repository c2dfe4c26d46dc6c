/*
 * Wraps a list of FPLeg entries, which the constructor starts as empty rather than null.
 */
using System.Collections.Generic;

namespace P2ADataLinq.Data.FltPlan
{
    public class LegPlan
    {
        public LegPlan()
        {
            Legs = new List<FPLeg>();
        }

        public List<FPLeg> Legs { get; set; }
    }
}
