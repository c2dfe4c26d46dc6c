/*
 * Computes an ESP waypoint, and the flight-plan leg it belongs to, for the active approach of a
 * flight plan. ComputeESP builds one ESPContext and then tries strategies in a fixed priority
 * order. Each strategy returns null to hand control to the next one, the first non-null result
 * wins, and an empty ESPResult is returned when none match. The geometry helpers place the point
 * in one of two ways: by stepping a fixed distance back along the last legs, or by searching a leg
 * for a point whose bearing to the transition start stays within a divergence limit. The static
 * CurrentProfile is set in BuildCommon and read by the realistic-distance properties, so those
 * distances follow the most recent ComputeESP call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace TerminalAreaEngine
{
    internal static partial class TerminalAreaEngine
    {
        #region --- Properties ---
        /// <summary>
        /// Static and initialised empty, so the same list is shared by every caller of this class.
        /// </summary>
        internal static List<Wpt> VectorWptPattern { get; set; } = new List<Wpt>();

        /// <summary>
        /// Static and initialised empty, so the same list is shared by every caller of this class.
        /// </summary>
        internal static List<FPLeg> VectorLegPattern { get; set; } = new List<FPLeg>();

        /// <summary>
        /// Initially taken from the user aircraft's profile, or else the GPS flight plan's. Each
        /// call to ComputeESP replaces it with the passed profile, or the flight plan's when none
        /// is passed.
        /// </summary>
        private static AircraftProfile CurrentProfile = DataMgr.userAcft != null ? DataMgr.userAcft.acftProfile : DataMgr.GPSFltPlan?.acftProfile;

        /// <summary>
        /// Shortest realistic distance from the intercept point to the approach transition
        /// - Uses 2 * VectorLegDistanceNm of the current aircraft profile
        /// </summary>
        private static double NearestRealisticESPDistanceNm
        {
            // The product is a nullable double, so the cast needs CurrentProfile to be set. With
            // VectorLegDistance 3 this gives 6 NM.
            get => (double)(2 * CurrentProfile?.VectorLegDistance);
        }

        /// <summary>
        /// Farthest realistic distance from the intercept point to the approach transition
        /// - Uses 8 * VectorLegDistanceNm of the current aircraft profile
        /// </summary>
        private static double FarthestRealisticESPDistanceNm
        {
            // With VectorLegDistance 3 this gives 24 NM. Pt searches candidate distances from the
            // nearest value up to this one in 1 NM steps.
            get => (double)(8 * CurrentProfile?.VectorLegDistance);
        }

        #endregion

        #region --- Main ESP Method ---

        /// <summary>
        /// The phases below run in priority order, so moving a block changes which strategy wins
        /// when several would match. Every strategy reads the context built first, and the distance
        /// helpers rely on the CurrentProfile that BuildCommon sets.
        /// </summary>
        public static ESPResult ComputeESP(FltPlan fp, AircraftProfile profile,
                                           P2AEnums.ApprTransitionMode transitionMode,
                                           UserAcft uacft = null, bool forceVectors = false, bool startAtAcft = false)
        {
            // Phase 0: Gather all common data into the context
            var ctx = BuildCommon(fp, profile, transitionMode, uacft, forceVectors, startAtAcft);

            // ============================================================
            // Phase 1 — FORCE VECTORS HEURISTICS
            // ============================================================
            if (forceVectors)
            {
                // The forced-vectors strategies run first, using the caller's startAtAcft. The
                // same two strategies run again in Phase 5 as generic fallbacks.
                var earlyGpsMark = TryForceVectorsLeftRight(fp, profile, ctx, transitionMode, startAtAcft);
                if (earlyGpsMark != null)
                    return earlyGpsMark;

                var earlyTransition = TryVectorsToFinal(fp, profile, ctx, transitionMode);
                if (earlyTransition != null)
                    return earlyTransition;
            }

            // ============================================================
            // Phase 2 — GEOMETRY SHORT-CIRCUIT (Transition cases)
            // ============================================================
            var fastResult = TryTransitionManualTermination(fp, transitionMode, startAtAcft, ctx);
            if (fastResult != null) return fastResult;

            // ============================================================
            // Phase 3 — NON‑RNAV CLASSIC GAPS
            // ============================================================
            // A. Manual termination after the IAF
            var manualTerm = TryManualTermination(fp, profile, ctx);
            if (manualTerm != null) return manualTerm;

            // B. Straight‑in gap between STAR → IAF
            var straightGap = TryStraightInGap(fp, profile, ctx);
            if (straightGap != null) return straightGap;

            // C. Airway Manual Termination
            var cnf = TryAirwayManualTermination(fp, profile, ctx);
            if (cnf != null) return cnf;

            // ============================================================
            // Phase 4 — Procedure Implicit Vector-to-Final
            // ============================================================
            IacPenultimateRuleSet(fp, transitionMode, ctx);

            // Visual approaches skip all three procedure vector-to-final strategies and go
            // straight to the generic fallbacks.
            if (ctx.Approach.Type != P2AEnums.ApproachType.Visual)
            {
                var procAirwayVtf = TryProcedureVectorToFinal(fp, profile, ctx, transitionMode);
                if (procAirwayVtf != null) return procAirwayVtf;

                var procSTARVtf = TryProcedureSTARVectorToFinal(fp, profile, ctx, startAtAcft);
                if (procSTARVtf != null) return procSTARVtf;

                // The final-segment strategy treats vectors as requested when either forceVectors
                // is set or the transition mode is VectorsToFinal.
                var procFASVtf = TryProcedureFinalVectorToFinal(fp, ctx,
                                                                forceVectors || transitionMode == P2AEnums.ApprTransitionMode.VectorsToFinal,
                                                                startAtAcft);
                if (procFASVtf != null) return procFASVtf;
            }

            // ============================================================
            // Phase 5 — Generic fallbacks
            // ============================================================
            // A. Forced vectors fallback
            var vectorsFallback = TryForceVectorsLeftRight(fp, profile, ctx, transitionMode, false);
            // Reached even when forceVectors is false, and startAtAcft is always passed as false
            // here.
            if (vectorsFallback != null) return vectorsFallback;

            // B. Standard vectors fallback
            var genericVectors = TryVectorsToFinal(fp, profile, ctx, transitionMode);
            if (genericVectors != null) return genericVectors;


            // ============================================================
            // Fail safe
            // ============================================================
            return new ESPResult();
        }

        /// <summary>
        /// Collects the approach geometry, profile distances and leg lists that every strategy
        /// reads. It also updates the shared CurrentProfile before any strategy runs.
        /// </summary>
        private static ESPContext BuildCommon(FltPlan fp, AircraftProfile profile,
                                              P2AEnums.ApprTransitionMode transitionMode,
                                              UserAcft uacft, bool forceVectors, bool startAtAcft)
        {
            var approach = fp?.ActiveApproach;

            // A missing profile falls back to the flight plan's profile. If both are null, the
            // previous CurrentProfile is kept.
            if (profile == null) profile = fp.acftProfile;
            CurrentProfile = profile ?? CurrentProfile;

            var directLeg = DirectLeg(fp);
            // The last leg is derived from the direct leg, so the direct leg must be computed
            // first.
            var lastLeg = LastLeg(fp, directLeg);

            var ctx = new ESPContext
                      {
                          FltPlan = fp,
                          UserAcft = uacft,
                          ForceVectors = forceVectors,
                          StartAtAcft = startAtAcft
                      };
            ctx.Approach = fp.ActiveApproach;
            ctx.MagVar = fp.DestinationAirport.MagVariation;
            ctx.IFPos = approach?.IF.Position;
            ctx.FAF = approach?.FAF.Position;
            ctx.RunwayEnd = approach?._Runway.Position;
            ctx.FinalCourseTrue = approach.FinalCourseTrue;
            ctx.ExtFinalDistanceNm = profile.ExtFinalDistance;
            ctx.VectorLegDistanceNm = profile.VectorLegDistance;
            ctx.DirectLeg = directLeg;
            ctx.LastLeg = lastLeg;
            // FPRteLegs is rebuilt from the route waypoints, while FPDisplayLegs is a new list
            // from ToList, so appending to it leaves the flight plan's DisplayLegs unchanged.
            ctx.FPRteLegs = LegHelper.BuildLegs(fp.Route.Wpts);
            ctx.FPDisplayLegs = fp.DisplayLegs.ToList();
            ctx.ApprTransitionMode = transitionMode;

            // With only one display leg, the direct leg is appended when its identifier differs
            // from the last leg's, so strategies see both legs.
            if (fp.DisplayLegs.Count == 1)
            {
                if (directLeg.Identifier != lastLeg.Identifier)
                    ctx.FPDisplayLegs.Add(directLeg);
            }

            return ctx;
        }


        /// <summary>
        /// Applies only when an approach transition is active, the mode is UseTransition and the
        /// search does not start at the aircraft. Otherwise it returns null.
        /// </summary>
        private static ESPResult TryTransitionManualTermination(FltPlan fp, P2AEnums.ApprTransitionMode transitionMode, bool startAtAcft, ESPContext ctx)
        {
            Approach approach = fp.ActiveApproach;
            ApproachTransition transition = approach?.ActiveTransition;
            if (transition != null)
            {
                if (transitionMode == P2AEnums.ApprTransitionMode.UseTransition)
                {
                    if (!startAtAcft)
                    {
                        FPLeg theNextToLast; P2ADataLinq.Data.Wpt blueLineWpt;
                        // When the last leg already ends at the approach's first named waypoint,
                        // the ESP is placed 1.5 × VectorLegDistance back along it. For example, a
                        // distance of 3 NM gives 4.5 NM.
                        if (ctx.Approach.NamedWpts.First().Matches(ctx.LastLeg.EndWpt))
                        {
                            GeoPoint espPos = _IdentifyTerminationPositionEx(ctx.LastLeg, ctx.VectorLegDistanceNm * 1.5, ctx);
                            FPLeg espLeg = LegHelper.GetNearestActiveLeg(ctx.FltPlan.DisplayLegs.ToList(), espPos);
                            // The synthetic waypoint takes its name from the string table and
                            // carries no TERP leg.
                            P2ADataLinq.Data.Wpt espWpt = new P2ADataLinq.Data.Wpt(espPos, StringTable.Get(665561), (TERPLeg)null, ctx.MagVar, (object)null);
                            return new ESPResult() { EspWpt = espWpt, EspLeg = espLeg
                            };
                        }
                        // When no approach is present, 35° is the divergence limit passed to the
                        // search.
                        double maxDivergence = ctx.Approach == null ? 35.0 : GetInterceptAngleLimitForApproachType(ctx.Approach.Type);
                        blueLineWpt = _BlueLine(fp, maxDivergence, out theNextToLast);
                        if (blueLineWpt != null)
                        {
                            return new ESPResult()
                            {
                                EspWpt = blueLineWpt,
                                EspLeg = theNextToLast
                            };
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Find an intercept waypoint on the leg flown before the approach transition
        /// (last STAR leg, last route leg or the direct leg) from which the start of the
        /// transition lies within the allowed divergence.
        /// </summary>
        /// <param name="fp"></param>
        /// <param name="maxDivergenceDegrees"></param>
        /// <param name="theNextToLast"></param>
        /// <returns></returns>
        public static Wpt _BlueLine(FltPlan fp, double maxDivergenceDegrees, out FPLeg theNextToLast)
        {
            theNextToLast = null;
            // Only runs when the active transition has named waypoints. In every other case the
            // out leg stays null and the result is null.
            if ((fp.ActiveApproach != null && fp.ActiveApproach.ActiveTransition != null) && fp.ActiveApproach.ActiveTransition.NamedWpts.Count != 0)
            {
                // Named legs are built only when they are missing and the transition has more than
                // one raw leg.
                if (fp.ActiveApproach.ActiveTransition.NamedLegs == null && fp.ActiveApproach.ActiveTransition.Legs.Count > 1)
                    fp.ActiveApproach.ActiveTransition.Build(true);
                // If named legs are still missing, the target leg runs from the approach's last
                // named waypoint to the IF. Only its start position is used by Pt.
                FPLeg transitionLeg = (fp.ActiveApproach.ActiveTransition.NamedLegs == null) ? new FPLeg(fp.ActiveApproach.NamedWpts.Last<P2ADataLinq.Data.Wpt>(), fp.ActiveApproach.IF) : fp.ActiveApproach.ActiveTransition.NamedLegs[0];
                if (fp.ActiveSTAR?.NamedLegs != null && fp.ActiveSTAR.NamedLegs.Count > 0)
                {
                    // When the last STAR leg's identifier contains the destination ICAO code, the
                    // next-to-last STAR leg is searched instead.
                    FPLeg starLeg = fp.ActiveSTAR.NamedLegs.Last<FPLeg>().Identifier.Contains(fp.DestinationAirportICAO) ? fp.ActiveSTAR.NamedLegs.NextToLast<FPLeg>() : fp.ActiveSTAR.NamedLegs.Last<FPLeg>();
                    P2ADataLinq.Data.Wpt starWpt = Pt(starLeg, transitionLeg, maxDivergenceDegrees);
                    if (starWpt != null)
                    {
                        theNextToLast = starLeg;
                        return starWpt;
                    }
                }
                // Candidate legs are tried in this order: STAR, then the last route leg, then the
                // direct leg. The first leg that yields a point becomes the out leg.
                if (fp.Route?.Legs != null && fp.Route.Legs.Count > 0)
                {
                    FPLeg routeLeg = fp.Route.Legs.Last<FPLeg>();
                    P2ADataLinq.Data.Wpt routeWpt = Pt(routeLeg, transitionLeg, maxDivergenceDegrees);
                    if (routeWpt != null)
                    {
                        theNextToLast = routeLeg;
                        return routeWpt;
                    }
                }
                FPLeg directLeg = DirectLeg(fp);
                if (directLeg != null)
                {
                    P2ADataLinq.Data.Wpt directWpt = Pt(directLeg, transitionLeg, maxDivergenceDegrees);
                    if (directWpt != null)
                    {
                        theNextToLast = directLeg;
                        return directWpt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Return the first extrapolated intercept point (if any).
        /// </summary>
        private static P2ADataLinq.Data.Wpt Pt(FPLeg leg, FPLeg targetLeg, double maxDivergenceDegrees)
        {
            if (leg == null || targetLeg == null)
                return null;
            // The search target is the start of the target leg. The reference bearing is taken
            // from the searched leg's end to that target.
            GeoPoint startPt = leg.StartWpt.Position;
            GeoPoint endPt = leg.EndWpt.Position;
            GeoPoint targetPt = targetLeg.StartWpt.Position;
            double bearing = endPt.BearingToTrue(targetPt);
            double trackDist = startPt.DistanceTo(endPt);
            // A leg shorter than MAGIC_DIST_DELTA is rejected, since the loop divides by its
            // length.
            if (trackDist < Gis.MAGIC_DIST_DELTA)
                return null;
            double increment = 1.0;
            // Example: VectorLegDistance 3 and a 20 NM leg give d from 6 to 24 in 1 NM steps. The
            // back candidate exists only while d ≤ 20.
            for (double d = NearestRealisticESPDistanceNm; d <= FarthestRealisticESPDistanceNm; d += 1.0)
            {
                // increment is used as the fraction at the leg's end. With d = 6 on a 20 NM leg,
                // backFraction = 1 − 0.3 = 0.7.
                double backFraction = increment - d / trackDist;
                if (backFraction >= 0.0)
                {
                    GeoPoint backPoint = LegHelper.InterpolateAlongLeg(startPt, endPt, backFraction);
                    double distToTarget = backPoint.DistanceTo(targetPt);
                    // A candidate is accepted only if its distance to the target lies within the
                    // realistic range and the bearing to the target differs from the reference
                    // bearing by no more than the limit. The first candidate that passes is
                    // returned.
                    if (distToTarget >= NearestRealisticESPDistanceNm && distToTarget <= FarthestRealisticESPDistanceNm && Math.Abs(Geo.NormalizeInterceptAngle(backPoint.BearingToTrue(targetPt) - bearing)) <= maxDivergenceDegrees)
                        return new P2ADataLinq.Data.Wpt(StringTable.Get(1750), backPoint, P2AEnums.WptType.Waypoint, "")
                        {
                            Track = leg.TrackMagnetic
                        };
                }
                // The forward candidate is tried only when its fraction does not exceed 1.0.
                double forwardFraction = increment + d / trackDist;
                if (forwardFraction <= 1.0)
                {
                    GeoPoint forwardPoint = LegHelper.InterpolateAlongLeg(startPt, endPt, forwardFraction);
                    double forwardDistToTarget = forwardPoint.DistanceTo(targetPt);
                    if (forwardDistToTarget >= NearestRealisticESPDistanceNm && forwardDistToTarget <= FarthestRealisticESPDistanceNm && Math.Abs(Geo.NormalizeInterceptAngle(forwardPoint.BearingToTrue(targetPt) - bearing)) <= maxDivergenceDegrees)
                        return new P2ADataLinq.Data.Wpt(StringTable.Get(1750), forwardPoint, P2AEnums.WptType.Waypoint, "")
                        {
                            Track = leg.TrackMagnetic
                        };
                }
            }
            return null;
        }

        /// <summary>
        /// ESPAirwayManualTermination
        /// CASE 3 — Airway without Manual Termination + Implicit Vectors
        /// </summary>
        private static ESPResult TryAirwayManualTermination(FltPlan fp, AircraftProfile profile, ESPContext ctx)
        {
            //Parameter guard
            if (ctx.LastLeg == null || fp.ActiveSTAR == null)
                return null;

            // If the last leg ends at a manual termination → skip this strategy.
            if (TheEndWptIsTerminationSetManually(ctx.LastLeg))
                return null;

            // Reached only when a last leg and a STAR exist and the last leg does not end at a
            // manual termination.
            var lastLeg = ctx.LastLeg;

            // ------------------------------------------------------
            // (A) Straight Track Geometry Repair
            //     Insert synthetic local ESP using 1.5 × VectorLegDistance
            //     PROVIDED:
            //        • IF lies ahead of the last leg (< 90°)
            //        • Bearing to the IF is within the approach divergence limit
            //        • and within ±60° of the final course
            // ------------------------------------------------------
            double iaToIfToIafBearing = lastLeg.EndPos.BearingToTrue(ctx.IFPos);
            // The limit for the next test comes from the approach type.
            double magVar = GetMaxDivergenceLimitAngleForApproachType(ctx.Approach.Type);

            // Example: a last-leg track of 090° and a bearing to the IF of 120° is a 30° turn, so
            // the IF counts as ahead. A final course of 170° is then 50° off, and with a limit
            // above 50° that takes the synthetic ESP branch.
            if (Math.Abs(Geo.TurnToBearingDegrees(lastLeg.TrackTrue, iaToIfToIafBearing)) < 90)
            {
                if (Math.Abs(Geo.TurnToBearingDegrees(iaToIfToIafBearing, ctx.FinalCourseTrue)) < magVar)
                {
                    if (Math.Abs(Geo.TurnToBearingDegrees(iaToIfToIafBearing, ctx.FinalCourseTrue)) <= 60)
                    {
                        var espPos =
                          _IdentifyTerminationPositionEx(lastLeg,
                                                         1.5 * ctx.VectorLegDistanceNm,
                                                         ctx);

                        // A null position means no ESP for this strategy, so control passes to the
                        // later phases.
                        if (espPos == null)
                            return null;

                        // The ESP is attached to the display leg nearest to it, and the synthetic
                        // waypoint takes that leg's magnetic track.
                        var theESPLeg = LegHelper.GetNearestActiveLeg(ctx.FltPlan.DisplayLegs.ToList(),
                                                                      espPos);

                        var synthWpt = new P2ADataLinq.Data.Wpt
                        {
                            Identifier = StringTable.Get(665588),
                            Position = espPos,
                            Track = theESPLeg.TrackMagnetic,
                        };

                        return new ESPResult
                        {
                            EspWpt = synthWpt,
                            EspLeg = theESPLeg,
                            PatternWpts = new List<P2ADataLinq.Data.Wpt>(),
                            ApproachRequiresRadarVectors = false,
                            IsManualTermination = false,
                            IsDownwind = false,
                        };
                    }
                    else
                    {
                        // Large offset from the final course:
                        // use 1 × VectorLegDistance back from the end of the last leg.

                        var vtfTerm = IacPenultimateRuleSet(fp, profile, ctx, true, false);

                        // The else branch is reached only when the offset from the final course is
                        // above 60° but still under the approach-type limit. The penultimate-rule
                        // result keeps its other fields, while its ESP is moved to 1 ×
                        // VectorLegDistance back and re-attached to the nearest display leg.
                        if (vtfTerm != null)
                        {
                            if (vtfTerm.EspWpt != null)
                            {
                                vtfTerm.EspWpt.Position = _IdentifyTerminationPositionEx(lastLeg, ctx.VectorLegDistanceNm, ctx);
                                vtfTerm.EspLeg = LegHelper.GetNearestActiveLeg(
                                                    ctx.FltPlan.DisplayLegs.ToList(),
                                                    vtfTerm.EspWpt.Position);
                                return vtfTerm;
                            }
                        }
                    }
                }
            }

            // Any failed geometry test falls through to here, so later strategies are tried.
            return null;
        }



        // ----------------------------------------------------------------------
        /// TryManualTermination
        ///
        /// CASE 4 - The last leg ends at a manually set termination.
        // ----------------------------------------------------------------------
        private static ESPResult TryManualTermination(FltPlan fp, AircraftProfile profile, ESPContext ctx)
        {

            // Only legs whose end waypoint is flagged as a manual termination are handled here.
            // TryAirwayManualTermination handles the opposite case.
            if (ctx.LastLeg == null) return null;
            if (!TheEndWptIsTerminationSetManually(ctx.LastLeg)) return null;
            // Skipped when the STAR already ends at the approach's first named waypoint. This line
            // also expects the approach to be present.
            if (fp.ActiveSTAR != null && fp.ActiveSTAR.LastWpt.Matches(fp.ActiveApproach.NamedWpts.First())) return null;

            // The actual placement is delegated once the preconditions above hold.
            return TryManualTerminationStrategy(fp, profile, ctx);
        }

        #endregion

        #region --- Utility Methods ---

        /// <summary>
        /// A null leg counts as not manually terminated.
        /// </summary>
        private static bool TheEndWptIsTerminationSetManually(FPLeg leg)
        {
            return leg?.EndWpt.ManualTermination ?? false;
        }

        /// <summary>
        /// Places a point offsetNm back along the route, measured from the end of lastLeg.
        /// </summary>
        private static GeoPoint _IdentifyTerminationPositionEx(FPLeg lastLeg, double offsetNm, ESPContext ctx)
        {
            GeoPoint espPos = null;

            // Example: a 10 NM last leg with a 4.5 NM offset gives a point 4.5 NM from its end,
            // along the reciprocal of its true track.
            if (lastLeg.TrackDistance > offsetNm)
            {
                // Projec the ESP beyond the IF Point
                espPos = Geo.GetLatLonOfRadialDistanceNM(lastLeg.EndPos,
                                                         NavMath.Normalize360(lastLeg.TrackTrue + 180),
                                                         offsetNm);
            }
            else
            {
                // When the last leg is too short, the distance still to cover moves to an earlier
                // leg. For example, a 4.5 NM offset on a 3 NM leg leaves 1.5 NM.
                var remain = offsetNm - lastLeg.TrackDistance;
                // This picks the last display leg longer than MAGIC_DIST_DELTA. Because it reads
                // the flight plan's own DisplayLegs, it can be the same leg as lastLeg.
                var ifPrev = ctx.FltPlan.DisplayLegs
                                .Where(l => l.TrackDistance > Gis.MAGIC_DIST_DELTA)
                                .LastOrDefault();

                // If that leg is longer than the remainder, the remainder is measured back from
                // its end. Otherwise the point is put 0.5 NM forward from its start, along its
                // true track.
                if (ifPrev.TrackDistance > remain)
                {
                    // Projec the ESP using remaining from ifPrev
                    espPos = Geo.GetLatLonOfRadialDistanceNM(ifPrev.EndPos,
                                                            NavMath.Normalize360(ifPrev.TrackTrue + 180),
                                                            remain);
                }
                else
                {
                    // Fallback: 0.5 NM forward from the start of the previous leg
                    espPos = Geo.GetLatLonOfRadialDistanceNM(ifPrev.StartPos,
                                                            NavMath.Normalize360(ifPrev.TrackTrue),
                                                            0.5);
                }
            }

            // Every branch above assigns a position, so callers only see null when the geometry
            // helper returns it.
            return espPos;
        }
        #endregion
    }
}
