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
    internal static partial class c6d5885061dcd92a22668b519eead7250
    {
        #region Entry points for TerminalAreaEngine
        internal static ESPResult VectorsToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode, bool force) =>
            BuildVectorsToFinalResult(plan, acft, context, mode, force);

        internal static ESPResult VectorsToFinalFromLastLeg(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode) =>
            BuildVectorsToFinalFromLastLeg(plan, acft, context, mode);

        internal static ESPResult StraightInGap(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            c43c59d62d9a447d7869a624ef8b932c0(plan, acft, context) ?? BuildStraightInIntercept(plan, acft, context);

        internal static ESPResult ManualTermination(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            c84941925131cdbd7d4afe30622b408c6(plan, acft, context);

        internal static ESPResult ProcedureVectorToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode mode) =>
            c6419f8b225a01538da1862f5e261971c(plan, acft, context, mode);

        internal static ESPResult ProcedureSTARVectorToFinal(FltPlan plan, AircraftProfile acft, ESPContext context, bool startAtAcft) =>
            cc8e753b6ae3e02004a015b89c4657844(plan, acft, context, startAtAcft);

        internal static ESPResult ProcedureFinalVectorToFinal(FltPlan plan, ESPContext context, bool vectors, bool startAtAcft) =>
            c55368cae2f0d45743331e20a60bbd638(plan, context, vectors, startAtAcft);
        #endregion

        /// <summary>The last vector pattern built.</summary>
        static List<Wpt> VectorWptPattern { get; set; } = new List<Wpt>();

        static AircraftProfile c625c5ba3031e85f4958f8243580a0533 => AircraftProfileMgr.CurrentAcftProfile;

        static double VectorLegNm => c625c5ba3031e85f4958f8243580a0533?.VectorLegDistance > 0 ? c625c5ba3031e85f4958f8243580a0533.VectorLegDistance : 3.0;

        /// <summary>Nearest and farthest distance (NM) of an entry point from the IF: 2 and 8 vector legs.</summary>
        static double c1d0b0d27827cfbcdfa5c7322999591b5 => 2 * VectorLegNm;
        static double cdf21fc5b22208263be10c486dbe32f0b => 8 * VectorLegNm;

        /// <summary>Intercept angle (°) onto final for the approach type.</summary>
        static double ce88acf3f7c8a7b0932a51210313b437e(ApproachType type) => ApproachTypeHelpers.SuggestInterceptAngle(type);

        /// <summary>Widest angle (°) at which a point on a leg may see the IF against the final course.</summary>
        static double c6f0136c8789205be8412c5c00a8c1767(ApproachType type) => type == ApproachType.Visual ? 60 : 45;

        /// <summary>Largest turn (°) at an anchor of the pattern: onto final the intercept angle, elsewhere 90°.</summary>
        static double c816090d085e254bda061e73ac44b4e01(ESPAnchorType anchor, ApproachType type) =>
            anchor == ESPAnchorType.TurnToFinal || anchor == ESPAnchorType.ExtFinal ? ce88acf3f7c8a7b0932a51210313b437e(type) : 90;

        static bool IsJet(AircraftType type) => type == AircraftType.Airliner || type == AircraftType.BizJet || type == AircraftType.Commuter;

        /// <summary>Largest distance (NM) of an inbound leg from the final segment for a straight-in join.</summary>
        static double c93a010af2ba620382ad140dc181b11c7(AircraftType type) => IsJet(type) ? 2.0 : 1.0;

        /// <summary>How far (NM) out along the final a straight-in join is searched.</summary>
        static double c98e6dea5251ba44dade4d36c38a8216f(AircraftType type) => IsJet(type) ? 10.0 : 5.0;

        /// <summary>True when the position lies right of the final course through the IF.</summary>
        static bool c795142df15a5f87385ffe9290c4d6dd5(GeoPoint ifPos, double finalCourseTrue, GeoPoint pos) =>
            ifPos != null && pos != null && Math.Sin((ifPos.BearingToTrue(pos) - finalCourseTrue) * Math.PI / 180) > 0;

        static bool c9261a66b6a18e449e6a8cce4304c006f(ESPContext context, AircraftProfile acft) => PreferDirectLeg(context, acft);

        static List<Wpt> c4276a831a6e58eed0d9a5bd8b44d3326(FltPlan plan, GeoPoint referencePos, ESPContext context) =>
            BuildVectorPatternWpts(plan, referencePos, context);

        /// <summary>The point the distance back from the leg's end (its start when the leg is shorter).</summary>
        static GeoPoint c64710aa2d50b0519eaaccf271abd25cb(FPLeg leg, double distNm, ESPContext context) =>
            Geo.GetLatLonOfRadialDistanceNM(leg.EndPos, NavMath.Normalize360(leg.TrackTrue + 180), Math.Min(distNm, leg.TrackDistance));

        static ESPResult c76cde6e7d8765247a3570aa813ae838a(FltPlan plan, AircraftProfile acft, ESPContext context) =>
            BuildLastLegFinalIntercept(plan, acft, context);

        /// <summary>The last point of the route before the approach.</summary>
        static Wpt cf109c19d4739a9f4ef737c017f0f600c(FltPlan plan) => plan.LastRouteWpt;

        /// <summary>The display leg ending at the waypoint (the last display leg without one).</summary>
        static FPLeg c18b6fb93a775e57f0043d547d0faf478(FltPlan plan, Wpt wpt) =>
            plan.FindDisplayLeg(l => l.EndWpt != null && wpt != null && l.EndWpt.Matches(wpt)) ?? (plan.DisplayLegs.Count > 0 ? plan.DisplayLegs[plan.DisplayLegs.Count - 1] : null);

        /// <summary>
        /// Vectors to final without a downwind: a straight-in join from the direct or last leg, or,
        /// when vectors are forced, an entry one vector leg back on that leg and a vector pattern.
        /// </summary>
        static ESPResult c31d5ef0ba8ca67967d67ae4822206ac5(FltPlan plan, AircraftProfile acft, ESPContext context, bool useDirectLeg, bool force)
        {
            var join = useDirectLeg ? BuildStraightInIntercept(plan, acft, context) : BuildLastLegFinalIntercept(plan, acft, context);
            if (join != null || !force) return join;
            FPLeg leg = useDirectLeg ? context.DirectLeg : context.LastLeg ?? context.DirectLeg;
            if (leg?.EndPos == null || context.IFPos == null) return null;
            GeoPoint anchor = c64710aa2d50b0519eaaccf271abd25cb(leg, context.VectorLegDistanceNm, context);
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
