using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.ApproachPlanning
{
    // The leg and waypoint tests the planner passes to its list queries.
    internal static partial class ApproachPlanner
    {
        private sealed class Lambdas
        {
            public static readonly Lambdas Instance = new Lambdas();

            /// <summary>Vector legs, top-of-descent legs and legs without both ends do not lead into the approach.</summary>
            public bool IsRemovableLeg(FPLeg l) => l.StartWpt == null || l.EndWpt == null || l.IsVectorLeg || l.EndWpt.Type == WptType.TOD;

            /// <summary>Vectors to final begin after a leg ending at a manual termination.</summary>
            public bool IsVectorCutoffLeg(FPLeg l) => l.EndWpt != null && l.EndWpt.ManualTermination;

            public string GetGroupKey(FPLeg l) => l.Identifier;

            public FPLeg SelectFromGroup(IGrouping<string, FPLeg> g) => g.First();

            /// <summary>Legs to a waypoint ATC assigned (a direct-to or temporary point).</summary>
            public bool IsAssignedDisplayLeg(FPLeg l) => l.EndWpt != null && (l.EndWpt.OwnerType == WptOwnerType.Direct || l.EndWpt.OwnerType == WptOwnerType.Temporary);

            public bool IsTransitionWpt(Wpt w) => w.OwnerType == WptOwnerType.ApprTransition;

            /// <summary>A leg on which vectoring has started.</summary>
            public bool IsActiveLeg(FPLeg l) => l.VectorStarted;
        }

        private sealed class LastLegClosure
        {
            public FPLeg lastLeg;
            public FPLeg directLeg;
            public bool MatchesLastLeg(FPLeg l) => l.Matches(lastLeg);
            public bool MatchesLastLegEnd(FPLeg l) => l.EndWpt != null && lastLeg.EndWpt != null && l.EndWpt.Matches(lastLeg.EndWpt);
            public bool MatchesDirectLeg(FPLeg l) => l.Matches(directLeg);
        }

        private sealed class RouteLegsClosure
        {
            public FPLeg directLeg;
            public bool MatchesDirectLeg(FPLeg l) => l.Matches(directLeg);
        }
    }
}
