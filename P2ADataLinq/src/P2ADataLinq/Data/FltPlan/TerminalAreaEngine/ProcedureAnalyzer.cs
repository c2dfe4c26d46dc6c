/*
 * Builds an ArrivalContext from the plan, the user aircraft, an approach and a STAR. It works out
 * whether the STAR or the route ends where the approach begins, the altitudes and distance
 * involved, and whether radar vectors are needed, which is set last because it reads two flags set
 * in the initializer.
 */
using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using ArrivalContext = global::TerminalAreaEngine.ArrivalContext;

namespace P2ADataLinq.Data.FltPlan.TerminalAreaEngine
{
    /// <summary>Reads an arrival (plan, aircraft, STAR and approach) into an ArrivalContext.</summary>
    internal static class ProcedureAnalyzer
    {
        public static ArrivalContext GetArrivalContext(FltPlan plan, UserAcft acft, int cruiseAltitude, Approach approach, STAR star)
        {
            Wpt first = approach?.NamedWpts?.FirstOrDefault();
            Wpt ifWpt = approach?.IF;
            // True when the waypoint matches the approach's first named waypoint or its IF. A null
            // waypoint gives false.
            bool feeds(Wpt w) => w != null && ((first != null && w.Matches(first)) || (ifWpt != null && w.Matches(ifWpt)));
            // A missing or empty position counts as none, so DistanceToFafNm becomes
            // double.MaxValue.
            var pos = acft?.Position != null && !acft.Position.IsEmpty ? acft.Position : null;
            // Altitude falls back to cruise when there is no aircraft or AltMSL is not positive.
            // The FAF altitude prefers TopAltitude over TargetAltitude, and is 0 without a FAF.
            var ctx = new ArrivalContext
            {
                AcftProfile = plan?.acftProfile,
                ApproachType = approach?.Type ?? ApproachType.Unknown,
                StarTerminatesAtIafOrIf = star != null && feeds(star.NamedWpts?.LastOrDefault(w => !w.Identifier.Contains(plan.DestinationAirportICAO))),
                RouteNaturallyFeedsIafOrIf = star == null && feeds(plan?.Route?.Wpts.LastOrDefault()),
                CurrentAltitudeFeet = acft != null && acft.AltMSL > 0 ? acft.AltMSL : cruiseAltitude,
                RequiredAltitudeAtFafFeet = approach?.FAF == null ? 0 : approach.FAF.TopAltitude > 0 ? approach.FAF.TopAltitude : approach.FAF.TargetAltitude,
                DistanceToFafNm = pos == null || approach?.FAF?.Position == null ? double.MaxValue : pos.DistanceTo(approach.FAF.Position),
            };
            // Elevation 500 gives 1500 ft. An unknown airport gives 1000.
            ctx.MinimumVectoringAltitudeFeet = (plan?.DestinationAirport?.Elevation ?? 0) + 1000;
            // Without a transition and a route that does not lead to the approach, only vectors bring the aircraft onto it.
            ctx.ApproachRequiresRadarVectors = approach != null && approach.ActiveTransition == null && !ctx.StarTerminatesAtIafOrIf && !ctx.RouteNaturallyFeedsIafOrIf;
            return ctx;
        }
    }
}
