using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using global::TerminalAreaEngine;

namespace P2ADataLinq
{
    // Geometry helpers of the procedure-based entry-point search.
    internal static partial class TerminalAreaEngine
    {
        /// <summary>The vector pattern P1 (base turn), P2 (final turn), P3 (extended final) on the side of the reference position.</summary>
        private static List<Wpt> GetEspVectorWptPattern(FltPlan fltPlan, GeoPoint referencePos, ESPContext ctx)
        {
            if (ctx?.IFPos == null || referencePos == null) return new List<Wpt>();
            bool right = Math.Sin((ctx.IFPos.BearingToTrue(referencePos) - ctx.FinalCourseTrue) * Math.PI / 180) > 0;
            var p = ArrivalContext.BuildDownwind180Pattern(ctx.IFPos, ctx.FinalCourseTrue, right, 0, ctx.VectorLegDistanceNm, ctx.ExtFinalDistanceNm, ctx.VectorLegDistanceNm, ctx.LastLeg);
            p.TurnToBase.Identifier = "P1";
            p.TurnToFinal.Identifier = "P2";
            p.ExtFinal.Identifier = "P3";
            return new List<Wpt> { p.TurnToBase, p.TurnToFinal, p.ExtFinal };
        }

        /// <summary>The entry point at the start of the pattern (P1, else P2, else P3).</summary>
        private static Wpt BuildVectorESPWpt2(GeoPoint p3, GeoPoint p1, GeoPoint p2, ESPContext ctx, bool forRemote)
        {
            var pos = p1 ?? p2 ?? p3;
            return pos == null ? null : new Wpt { Position = pos, Identifier = "ESPWpt", Name = "ESPWpt", OwnerType = WptOwnerType.Vector };
        }

        private static double GetMaxInterceptAngleFromApproachType(ApproachType type) => ApproachTypeHelpers.SuggestInterceptAngle(type) + 15;

        /// <summary>How far (NM) from the start of the approach a leg is searched for the entry point.</summary>
        private static double GetSearchRadiusFromApproachType(ApproachType type) => type == ApproachType.Visual ? 10 : 20;

        /// <summary>
        /// The point of the leg nearest the start of the target leg, when it lies within the
        /// radius and ahead of the leg's start.
        /// </summary>
        private static Wpt GetEspPredictedWpt(FPLeg leg, FPLeg targetLeg, double searchRadius)
        {
            if (leg?.StartPos == null || leg.EndPos == null || targetLeg?.StartPos == null || leg.TrackDistance <= 0) return null;
            double along = Math.Max(0, Math.Min(leg.TrackDistance, LegHelper.AlongTrackDistanceNm(leg, targetLeg.StartPos)));
            var pos = LegHelper.InterpolateAlongLeg(leg, along / leg.TrackDistance);
            if (pos == null || pos.DistanceTo(targetLeg.StartPos) > searchRadius) return null;
            return new Wpt { Identifier = "ESP", Position = pos, Track = leg.TrackMagnetic, OwnerType = WptOwnerType.Vector };
        }

        /// <summary>The display leg that ends at the first waypoint of the approach.</summary>
        private static FPLeg GetArrivalWptFromIAF(FltPlan fltPlan)
        {
            var first = fltPlan?.ActiveApproach?.NamedWpts?.FirstOrDefault();
            return first == null ? null : fltPlan.FindDisplayLeg(l => l.EndWpt != null && l.EndWpt.Matches(first));
        }
    }
}
