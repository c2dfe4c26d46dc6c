using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>ApproachTransition: its kind, approach keys and end fix.</summary>
    public partial class ApproachTransition
    {
        /// <summary>The approach type and runway of the approach it leads to.</summary>
        public ApproachType apprType => FinalApproach?.Type ?? ApproachType.Unknown;

        public long RunwayId => FinalApproach?.RunwayId ?? 0;

        public string TransName => Name;

        public string TransProcName => Name;

        /// <summary>The fix the transition starts at (its name when it has none).</summary>
        public string Identifier => string.IsNullOrEmpty(TransitionFixICAO) ? Name : TransitionFixICAO;

        /// <summary>The points the transition adds to a flight plan.</summary>
        public System.Collections.Generic.List<Wpt> FlightPlanWpts => NamedWpts;

        /// <summary>FIX for a transition that starts at a named fix, NORMAL for the others (vectors).</summary>
        public TransitionType TransType => string.IsNullOrEmpty(TransitionFixICAO) || Name?.ToUpper().Contains("VECTORS") == true ? TransitionType.NORMAL : TransitionType.FIX;

        public Wpt FirstFix => NamedWpts?.FirstOrDefault();

        /// <summary>The fix where the transition joins the approach.</summary>
        public Wpt LastFix => NamedWpts?.LastOrDefault();

        /// <summary>Distance from its last fix through the positions (Wpt.GetDistanceTo).</summary>
        public double GetDistanceTo(params GeoPoint[] positions) => LastFix?.GetDistanceTo(positions) ?? double.MaxValue;

        /// <summary>Started at a fix the aircraft flies to (not vectors).</summary>
        public bool IsFlownTo => TransType == TransitionType.FIX;
    }
}
