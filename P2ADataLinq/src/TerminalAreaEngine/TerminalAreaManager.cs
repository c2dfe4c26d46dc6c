using P2ADataLinq.Data;
using P2AEnums = P2ADataLinq.P2AEnums;
using System;


namespace TerminalAreaEngine
{
    /// <summary>
    /// Represents the outcome of intercept walk-back analysis.
    /// </summary>
    public class InterceptWalkbackResult
    {
        public bool HasLegalIntercept;
        public Wpt InterceptWpt;
        public GeoPoint InterceptStartPoint;
    }

    /// <summary>
    /// Central orchestration for TAR-like decisions. 
    /// It does NOT know about specific airports, runways, or procedures. 
    /// It simply converts high-level arrival context into actions such as
    /// "vector", "own nav", or "when can the aircraft be cleared?".
    /// </summary>
    public static class TerminalAreaManager
    {
        /// <summary>
        /// Main entry point for deciding arrival vectoring logic. Radar vectors to final are
        /// chosen when the approach design or type requires them, when traffic or energy
        /// management calls for them, or when the route does not terminate at the IAF/IF.
        /// Otherwise the aircraft flies the procedure on its own navigation.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static VectorDecision DecideVectoring(ArrivalContext ctx)
        {
            // Every later case reads ctx, so a null context is rejected before any decision is
            // made.
            if (ctx == null) throw new ArgumentNullException("ctx");

            // Case 1: Approach is radar-dependent -> always vectors to final
            if (ctx.ApproachRequiresRadarVectors ||
                ApproachTypeHelpers.IsRadarRequired(ctx.ApproachType))
            {
                // Case order matters: the first matching case wins, so a radar-required approach
                // is never downgraded by the traffic or route checks below.
                return MakeDecision(ctx,
                    P2AEnums.VectoringMode.VectorsToFinal,
                    vectorsWarranted: true,
                    reason: "Approach design or type requires radar vectors");
            }

            // Case 2: NC approach BUT complex traffic requires sequencing/spacing or
            // if aircraft is too fast for the approach and needs high gain into it.
            if (ctx.NeedsSequencingOrSpacing ||
                ctx.CrossingFlowsOrComplexTraffic ||
                ctx.EnergyHighOrNeedsExtraTrackMiles ||
                ctx.PilotRequestedVectors)
            {
                return MakeDecision(ctx,
                    P2AEnums.VectoringMode.VectorsToFinal,
                    vectorsWarranted: true,
                    reason: "NC approach but complex/high-density traffic or energy management");
            }

            // Case 3: NC approach whose route does not terminate at or feed the IAF/IF
            if (!ctx.StarTerminatesAtIafOrIf && !ctx.RouteNaturallyFeedsIafOrIf)
            {
                // Vectors are needed only when the route neither terminates at nor naturally feeds
                // the IAF/IF; either one alone is enough to allow own navigation.
                return MakeDecision(ctx,
                    P2AEnums.VectoringMode.VectorsToFinal,
                    vectorsWarranted: true,
                    reason: "NC approach and route does not terminate at IAF/IF");
            }

            // Case 4: NC approach, moderate traffic, but STAR is well-structured:
            // Let the aircraft fly the procedure without radar vectors.
            return new VectorDecision
            {
                Mode = P2AEnums.VectoringMode.OwnNavToIAF,
                VectorsWarranted = false,
                Reason = "NC approach with well-structured STAR; rely on procedure, not vectors"
            };
        }

        /// <summary>
        /// Fills in the suggested start distance, intercept angle and minimum intercept distance
        /// used by vectored decisions; the own-nav result in case 4 leaves them null.
        /// </summary>
        private static VectorDecision MakeDecision(
            ArrivalContext ctx,
            P2AEnums.VectoringMode mode,
            bool vectorsWarranted,
            string reason)
        {
            var dec = new VectorDecision
            {
                Mode = mode,
                VectorsWarranted = vectorsWarranted,
                Reason = reason,
                SuggestedStartVectorsDistanceFromFafNm = SuggestStartVectorDistance(ctx),
                SuggestedInterceptAngleDegrees = ApproachTypeHelpers.SuggestInterceptAngle(ctx.ApproachType),
                SuggestedMinimumInterceptDistanceOutsideFafNm = ApproachTypeHelpers.SuggestMinInterceptDistanceOutsideFaf(ctx.ApproachType)
            };
            return dec;
        }

        /// <summary>
        /// Determines whether the aircraft is eligible to be cleared for the approach NOW,
        /// based on geometry, altitude, and VNAV feasibility.
        /// 
        /// At a minimum, the aircraft needs to be in a legal intercept course outside the FAF,
        /// above minimum vectoring altitude, and have VNAV plan that allows it to descend and
        /// join the glide slope without uncomfortable vertical speed.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static ApproachClearanceDecision DecideApproachClearance(
            ArrivalContext ctx,
            VnavPlan vnav)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");

            var dec = new ApproachClearanceDecision();

            // 1. Must have legal intercept gate (outside FAF and before intercept)
            if (!ctx.HasLegalInterceptOutsideFaf())
            {
                // A missing legal intercept is tolerated only when the aircraft is already cleared
                // direct to the IAF/IF; the angle, altitude and VNAV checks still apply in that
                // case.
                if (!ctx.ClearedDirectToIafOrIf)
                {
                    dec.CanClearNow = false;
                    dec.Reason = "No legal intercept course outside FAF and not cleared to direct IAF/IF yet";
                    return dec;
                }
            }

            // 2. Check intercept angle vs approach type
            if (!ApproachTypeHelpers.IsInterceptAngleAcceptable(ctx.ApproachType,
                                                                ctx.InterceptAngleDegrees))
            {
                // The first failing check sets the reason and returns, so only one reason is ever
                // reported even when several checks fail.
                dec.CanClearNow = false;
                dec.Reason = "Intercept angle not acceptable for approach type, patterned termination still pending.";
                return dec;
            }

            // 3. Altitude safety
            if (ctx.CurrentAltitudeFeet < ctx.MinimumVectoringAltitudeFeet)
            {
                dec.CanClearNow = false;
                dec.Reason = "Current altitude below minimum vectoring altitude";
                return dec;
            }

            // If above FAF altitude and still very close, clearing now would
            // freeze geometry and create sink/energy problems, so delay clearance.
            if (ctx.CurrentAltitudeFeet - ctx.RequiredAltitudeAtFafFeet > 0 && ctx.DistanceToFafNm < 3)
            {
                // Any height above the FAF altitude blocks clearance inside 3 NM; at exactly 3 NM
                // or farther the check passes regardless of how high the aircraft is.
                dec.CanClearNow = false;
                dec.Reason = "Too high and too close to FAF; clearing now would freeze geometry and increase sink";
                return dec;
            }

            // 4. If VNAV plan is not comfortable, do not clear yet (should use pattern instead)
            if (vnav != null && !vnav.IsComfortable)
            {
                // A null plan skips this check, so clearance then depends only on geometry and
                // altitude.
                dec.CanClearNow = false;
                dec.Reason = "VNAV plan not comfortable; use pattern/dogleg to adjust geometry";
                return dec;
            }

            // Otherwise, we are in-envelope
            dec.CanClearNow = true;
            dec.Reason = "Within legal intercept gate and comfortable VNAV envelope";
            return dec;
        }

        /// <summary>
        /// Heuristic: decide start vector distance from the FAF, factoring the altitude
        /// still to lose above the FAF.
        /// </summary>
        public static double SuggestStartVectorDistance(ArrivalContext ctx)
        {
            // The result is always between 8 and 25 NM. Example: 3000 ft above the FAF gives 3 * 3
            // + 2 = 11 NM; 1000 ft gives 5 NM, raised to the 8 NM floor; 9000 ft or more reaches
            // the 25 NM cap.
            double altDiff = ctx.CurrentAltitudeFeet - ctx.RequiredAltitudeAtFafFeet; // if negative, we are below
            if (altDiff <= 0)
            {
                // Already low enough; intercept close to FAF
                return 8.0;
            }

            // More altitude above the FAF -> need more space before intercept
            double dist = (altDiff / 1000.0) * 3.0 + 2.0; // ~3 NM per 1000 ft + 2 NM
            if (dist < 8.0) dist = 8.0;
            if (dist > 25.0) dist = 25.0;          // cap

            return dist;
        }
    }

    /// <summary>
    /// Simple container capturing the outcome of the vectoring decision.
    /// </summary>
    public sealed class VectorDecision
    {
        public P2AEnums.VectoringMode Mode { get; set; }
        public bool VectorsWarranted { get; set; }
        public string Reason { get; set; }

        public double? SuggestedStartVectorsDistanceFromFafNm { get; set; }
        public double? SuggestedInterceptAngleDegrees { get; set; }
        public double? SuggestedMinimumInterceptDistanceOutsideFafNm { get; set; }
    }
}
