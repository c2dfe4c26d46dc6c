using System;
using System.Collections.Generic;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using TerminalAreaEngine;

namespace A
{
    // The helpers the other parts of this class call and the entry points TerminalAreaEngine uses.
    internal static partial class EspStrategies
    {
        #region Entry points for TerminalAreaEngine
        internal static ESPResult VectorsToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode, bool force) =>
            BuildVectorsToFinalResult(plan, acft, context, mode, force);

        internal static ESPResult VectorsToFinalFromLastLeg(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode) =>
            BuildVectorsToFinalFromLastLeg(plan, acft, context, mode);

        internal static ESPResult StraightInGap(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            BuildStraightInGap(plan, acft, context) ?? BuildStraightInIntercept(plan, acft, context);

        internal static ESPResult ManualTermination(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            BuildManualTermination(plan, acft, context);

        internal static ESPResult ProcedureVectorToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode) =>
            BuildProcedureVectorToFinal(plan, acft, context, mode);

        internal static ESPResult ProcedureSTARVectorToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, bool startAtAcft) =>
            BuildProcedureSTARVectorToFinal(plan, acft, context, startAtAcft);

        internal static ESPResult ProcedureFinalVectorToFinal(FltPlan plan, ESPContext context, bool vectors, bool startAtAcft) =>
            BuildProcedureFinalVectorToFinal(plan, context, vectors, startAtAcft);
        #endregion

        /// <summary>The last vector pattern built.</summary>
        static List<Wpt> VectorWptPattern { get; set; } = new List<Wpt>();

        static AircraftProfile CurrentAcftProfile => AircraftProfileMgr.CurrentAcftProfile;

        static double VectorLegNm => CurrentAcftProfile?.VectorLegDistance > 0 ? CurrentAcftProfile.VectorLegDistance : 3.0;

        /// <summary>Nearest and farthest distance (NM) of an entry point from the IF: 2 and 8 vector legs.</summary>
        static double MinEspDistNm => 2 * VectorLegNm;
        static double MaxEspDistNm => 8 * VectorLegNm;

        /// <summary>Intercept angle (°) onto final for the approach type.</summary>
        static double GetFinalInterceptAngle(ApproachType type) => ApproachTypeHelpers.SuggestInterceptAngle(type);

        /// <summary>Widest angle (°) at which a point on a leg may see the IF against the final course.</summary>
        static double GetMaxAngleToIF(ApproachType type) => type == ApproachType.Visual ? 60 : 45;

        /// <summary>Largest turn (°) at an anchor of the pattern: onto final the intercept angle, elsewhere 90°.</summary>
        static double GetMaxTurnAtAnchor(ESPAnchorType anchor, ApproachType type) =>
            anchor == ESPAnchorType.TurnToFinal || anchor == ESPAnchorType.ExtFinal ? GetFinalInterceptAngle(type) : 90;

        static bool IsJet(AircraftType type) => type == AircraftType.Airliner || type == AircraftType.BizJet || type == AircraftType.Commuter;

        /// <summary>Largest distance (NM) of an inbound leg from the final segment for a straight-in join.</summary>
        static double GetMaxStraightInOffsetNm(AircraftType type) => IsJet(type) ? 2.0 : 1.0;

        /// <summary>How far (NM) out along the final a straight-in join is searched.</summary>
        static double GetStraightInSearchDistNm(AircraftType type) => IsJet(type) ? 10.0 : 5.0;

        /// <summary>True when the position lies right of the final course through the IF.</summary>
        static bool IsRightOfFinalCourse(GeoPoint ifPos, double finalCourseTrue, GeoPoint pos) =>
            ifPos != null && pos != null && Math.Sin((ifPos.BearingToTrue(pos) - finalCourseTrue) * Math.PI / 180) > 0;

        static bool UseDirectLeg(ESPContext context, AircraftProfile acft) => PreferDirectLeg(context, acft);

        static List<Wpt> GetVectorPatternWpts(FltPlan plan, GeoPoint referencePos, ESPContext context) =>
            BuildVectorPatternWpts(plan, referencePos, context);

        /// <summary>The point the distance back from the leg's end (its start when the leg is shorter).</summary>
        static GeoPoint GetPointBackFromLegEnd(FPLeg leg, double distNm, ESPContext context) =>
            Geo.GetLatLonOfRadialDistanceNM(leg.EndPos, NavMath.Normalize360(leg.TrackTrue + 180), Math.Min(distNm, leg.TrackDistance));

        static ESPResult LastLegFinalIntercept(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            BuildLastLegFinalIntercept(plan, acft, context);

        /// <summary>The last point of the route before the approach.</summary>
        static Wpt GetLastRouteWpt(FltPlan plan) => plan.LastRouteWpt;

        /// <summary>The display leg ending at the waypoint (the last display leg without one).</summary>
        static FPLeg FindDisplayLegEndingAt(FltPlan plan, Wpt wpt) =>
            plan.FindDisplayLeg(l => l.EndWpt != null && wpt != null && l.EndWpt.Matches(wpt)) ?? (plan.DisplayLegs.Count > 0 ? plan.DisplayLegs[plan.DisplayLegs.Count - 1] : null);

        /// <summary>
        /// Vectors to final without a downwind: a straight-in join from the direct or last leg, or,
        /// when vectors are forced, an entry one vector leg back on that leg and a vector pattern.
        /// </summary>
        static ESPResult BuildVectorsToFinalWithoutDownwind(FltPlan plan, AircraftProfile acft, ESPContext context, bool useDirectLeg, bool force)
        {
            var join = useDirectLeg ? BuildStraightInIntercept(plan, acft, context) : BuildLastLegFinalIntercept(plan, acft, context);
            if (join != null || !force) return join;
            FPLeg leg = useDirectLeg ? context.DirectLeg : context.LastLeg ?? context.DirectLeg;
            if (leg?.EndPos == null || context.IFPos == null) return null;
            GeoPoint anchor = GetPointBackFromLegEnd(leg, context.VectorLegDistanceNm, context);
            VectorWptPattern = BuildVectorPatternWpts(plan, anchor, context);
            return new ESPResult
            {
                EspWpt = new Wpt { Identifier = "ESP", Position = anchor, Track = leg.TrackMagnetic, OwnerType = WptOwnerType.Vector },
                EspLeg = leg,
                PatternWpts = new List<Wpt>(VectorWptPattern),
                ApproachRequiresRadarVectors = true,
            };
        }
    }
}
