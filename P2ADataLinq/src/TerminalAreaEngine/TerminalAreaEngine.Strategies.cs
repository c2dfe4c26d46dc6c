using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2AEnums = P2ADataLinq.P2AEnums;
using Strategies = A.EspStrategies;

namespace TerminalAreaEngine
{
    // The entry-point strategies ComputeESP tries; their bodies are in the A class.
    internal static partial class TerminalAreaEngine
    {
        private static ESPResult TryForceVectorsLeftRight(FltPlan fp, AircraftProfile profile, ESPContext ctx, P2AEnums.ApprTransitionMode mode, bool startAtAcft) =>
            Strategies.VectorsToFinal(fp, profile ?? fp.acftProfile, ctx, startAtAcft ? P2AEnums.ApprTransitionMode.VectorsToFinal : mode, true);

        private static ESPResult TryVectorsToFinal(FltPlan fp, AircraftProfile profile, ESPContext ctx, P2AEnums.ApprTransitionMode mode) =>
            Strategies.VectorsToFinalFromLastLeg(fp, profile ?? fp.acftProfile, ctx, mode);

        private static ESPResult TryStraightInGap(FltPlan fp, AircraftProfile profile, ESPContext ctx) =>
            Strategies.StraightInGap(fp, profile ?? fp.acftProfile, ctx);

        private static ESPResult TryManualTerminationStrategy(FltPlan fp, AircraftProfile profile, ESPContext ctx) =>
            Strategies.ManualTermination(fp, profile ?? fp.acftProfile, ctx);

        private static ESPResult TryProcedureVectorToFinal(FltPlan fp, AircraftProfile profile, ESPContext ctx, P2AEnums.ApprTransitionMode mode) =>
            Strategies.ProcedureVectorToFinal(fp, profile ?? fp.acftProfile, ctx, mode);

        private static ESPResult TryProcedureSTARVectorToFinal(FltPlan fp, AircraftProfile profile, ESPContext ctx, bool startAtAcft) =>
            Strategies.ProcedureSTARVectorToFinal(fp, profile ?? fp.acftProfile, ctx, startAtAcft);

        private static ESPResult TryProcedureFinalVectorToFinal(FltPlan fp, ESPContext ctx, bool vectors, bool startAtAcft) =>
            Strategies.ProcedureFinalVectorToFinal(fp, ctx, vectors, startAtAcft);

        /// <summary>
        /// The penultimate-fix rule: when the route's last leg does not lead into the approach, the
        /// approach is joined by vectors. Without a profile it only records that in the context.
        /// </summary>
        private static void IacPenultimateRuleSet(FltPlan fp, P2AEnums.ApprTransitionMode mode, ESPContext ctx)
        {
            if (ctx?.LastLeg != null && ctx.Approach != null && mode != P2AEnums.ApprTransitionMode.UseTransition
                && !ctx.Approach.NamedWpts.Any(w => w.Matches(ctx.LastLeg.EndWpt)))
                ctx.ApprTransitionMode = P2AEnums.ApprTransitionMode.VectorsToFinal;
        }

        private static ESPResult IacPenultimateRuleSet(FltPlan fp, AircraftProfile profile, ESPContext ctx, bool vectors, bool startAtAcft)
        {
            IacPenultimateRuleSet(fp, vectors ? P2AEnums.ApprTransitionMode.VectorsToFinal : ctx.ApprTransitionMode, ctx);
            return Strategies.VectorsToFinal(fp, profile ?? fp.acftProfile, ctx, P2AEnums.ApprTransitionMode.VectorsToFinal, vectors);
        }

        /// <summary>The leg from the last point before the approach to the destination.</summary>
        private static FPLeg DirectLeg(FltPlan fp) => P2ADataLinq.ApproachPlanning.ApproachPlanner.BuildArrivalLeg(fp);

        /// <summary>The last en-route leg (STAR, route or the direct leg).</summary>
        private static FPLeg LastLeg(FltPlan fp, FPLeg directLeg) => P2ADataLinq.ApproachPlanning.ApproachPlanner.GetLastEnrouteLeg(fp, directLeg) ?? directLeg;

        /// <summary>Largest divergence (°) between the inbound leg and the course to the transition.</summary>
        private static double GetInterceptAngleLimitForApproachType(P2AEnums.ApproachType type) =>
            type == P2AEnums.ApproachType.Visual ? 45.0 : ApproachTypeHelpers.SuggestInterceptAngle(type) + 5;

        /// <summary>Largest angle (°) between the course to the IF and the final course that is joined without a pattern.</summary>
        private static double GetMaxDivergenceLimitAngleForApproachType(P2AEnums.ApproachType type) =>
            ApproachTypeHelpers.SuggestInterceptAngle(type) * 3;
    }

    internal static class Gis
    {
        /// <summary>Legs shorter than this (NM) count as having no length.</summary>
        public const double MAGIC_DIST_DELTA = 0.1;
    }
}
