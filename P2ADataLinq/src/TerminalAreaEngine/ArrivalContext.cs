using System;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace TerminalAreaEngine
{
    /// <summary>
    /// What the terminal-area logic knows about one arrival: the approach, the aircraft's energy
    /// and the geometry of the route into the approach. ProcedureAnalyzer fills it; computing the
    /// approach entry point fills in how the approach is flown.
    /// </summary>
    public class ArrivalContext
    {
        public AircraftProfile AcftProfile { get; set; }
        public P2AEnums.ApproachType ApproachType { get; set; }
        public bool ApproachRequiresRadarVectors { get; set; }
        public bool IsDownwind { get; set; }
        public bool IsManualTermination { get; set; }
        public bool StarTerminatesAtIafOrIf { get; set; }
        public bool RouteNaturallyFeedsIafOrIf { get; set; }
        public bool ClearedDirectToIafOrIf { get; set; }
        public bool NeedsSequencingOrSpacing { get; set; }
        public bool CrossingFlowsOrComplexTraffic { get; set; }
        public bool EnergyHighOrNeedsExtraTrackMiles { get; set; }
        public bool PilotRequestedVectors { get; set; }
        public double CurrentAltitudeFeet { get; set; }
        public double RequiredAltitudeAtFafFeet { get; set; }
        public double MinimumVectoringAltitudeFeet { get; set; }
        public double DistanceToFafNm { get; set; }
        public double InterceptAngleDegrees { get; set; }

        /// <summary>The aircraft can join final at an acceptable angle at least 2 NM outside the FAF.</summary>
        public bool HasLegalInterceptOutsideFaf() =>
            DistanceToFafNm > 2 && ApproachTypeHelpers.IsInterceptAngleAcceptable(ApproachType, InterceptAngleDegrees);

        /// <summary>
        /// Computes where the approach is entered (ESP) for the plan and records whether it is
        /// flown with radar vectors, on a downwind or from a manual termination.
        /// </summary>
        internal ESPResult ComputeEspResult(FltPlan plan, UserAcft acft, bool forceVectors, bool startAtAcft)
        {
            var mode = P2ADataLinq.ApproachPlanning.ApproachPlanner.DetermineTransitionMode(plan, forceVectors, startAtAcft, acft);
            var result = TerminalAreaEngine.ComputeESP(plan, plan.acftProfile, mode, acft, forceVectors, startAtAcft) ?? new ESPResult();
            ApproachRequiresRadarVectors = ApproachRequiresRadarVectors || result.ApproachRequiresRadarVectors;
            IsDownwind = result.IsDownwind;
            IsManualTermination = result.IsManualTermination;
            return result;
        }

        /// <summary>The turns of a downwind-base-final pattern into the extended final.</summary>
        public class Pattern
        {
            public Wpt TurnToBase { get; set; }
            public Wpt TurnToFinal { get; set; }
            public Wpt ExtFinal { get; set; }
        }

        /// <summary>
        /// A 180° (downwind) pattern beside the final course: the extended final point lies
        /// extFinalNm outside the IF, the base leg one vector leg beyond it, from the downwind
        /// offset to half a vector leg off the final course.
        /// </summary>
        public static Pattern BuildDownwind180Pattern(GeoPoint ifPos, double finalCourseTrue, bool rightSide, double offCourseNm,
            double downwindOffsetNm, double extFinalNm, double vectorLegNm, FPLeg termLeg)
        {
            if (ifPos == null) return null;
            double outbound = NavMath.Normalize360(finalCourseTrue + 180);
            double side = NavMath.Normalize360(finalCourseTrue + (rightSide ? 90 : -90));
            var ext = Geo.GetLatLonOfRadialDistanceNM(ifPos, outbound, Math.Max(extFinalNm, 0.5));
            var baseAbeam = Geo.GetLatLonOfRadialDistanceNM(ext, outbound, Math.Max(vectorLegNm, 1));
            var wpt = new Func<string, GeoPoint, Wpt>((id, pos) => new Wpt(id, pos, P2AEnums.WptType.Waypoint) { OwnerType = P2AEnums.WptOwnerType.Vector });
            return new Pattern
            {
                TurnToBase = wpt("Base", Geo.GetLatLonOfRadialDistanceNM(baseAbeam, side, Math.Max(downwindOffsetNm, vectorLegNm / 2))),
                TurnToFinal = wpt("Final", Geo.GetLatLonOfRadialDistanceNM(baseAbeam, side, Math.Max(vectorLegNm / 2, 0.5))),
                ExtFinal = wpt("ExtFinal", ext),
            };
        }

        /// <summary>True when the position lies right of the (final) leg.</summary>
        public static bool DetermineInterceptSide(FPLeg finalLeg, GeoPoint pos, GeoPoint reference) =>
            finalLeg != null && pos != null && LegHelper.CrossTrackDistanceNm(finalLeg, pos) > 0;
    }

    /// <summary>Intercept rules by approach type.</summary>
    public static class ApproachTypeHelpers
    {
        static bool IsPrecision(P2AEnums.ApproachType t) =>
            t == P2AEnums.ApproachType.ILS || t == P2AEnums.ApproachType.GLS || t == P2AEnums.ApproachType.IGS || t == P2AEnums.ApproachType.LocalizerOnly
            || t == P2AEnums.ApproachType.LDA || t == P2AEnums.ApproachType.Localizer_Backcourse || t == P2AEnums.ApproachType.SDF;

        /// <summary>Localizer-type approaches are normally joined by radar vectors.</summary>
        public static bool IsRadarRequired(P2AEnums.ApproachType t) => IsPrecision(t);

        /// <summary>30° onto a localizer, 45° otherwise.</summary>
        public static double SuggestInterceptAngle(P2AEnums.ApproachType t) => IsPrecision(t) ? 30 : 45;

        /// <summary>2 NM outside the FAF onto a localizer, 1 NM otherwise.</summary>
        public static double SuggestMinInterceptDistanceOutsideFaf(P2AEnums.ApproachType t) => IsPrecision(t) ? 2 : 1;

        public static bool IsInterceptAngleAcceptable(P2AEnums.ApproachType t, double angle) => Math.Abs(angle) <= (IsPrecision(t) ? 30 : 45);
    }

    /// <summary>Whether the aircraft can be cleared for the approach now, and why.</summary>
    public sealed class ApproachClearanceDecision
    {
        public bool CanClearNow { get; set; }
        public string Reason { get; set; }
    }
}
