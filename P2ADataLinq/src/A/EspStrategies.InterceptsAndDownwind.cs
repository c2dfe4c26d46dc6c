/*
 * Builds an entry point (ESP) and vector-pattern waypoints that join the route to the active
 * approach's final course. Two straight-in builders accept an inbound leg only when its track is
 * within the approach type's intercept angle and its cross-track offset is within the aircraft
 * type's limit, and then place an ESP on or near final. The vectors-to-final dispatchers run only
 * in VectorsToFinal mode. They first try a downwind pattern from a leg flown within 10° of the
 * final course's reciprocal, and otherwise fall back to BuildVectorsToFinalWithoutDownwind. The
 * builders return null for unusable geometry, and the dispatchers use that null to move on to the
 * next option.
 */
using System.Collections.Generic;
using System.Linq;
using TerminalAreaEngine;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq;

namespace A
{
    internal static partial class EspStrategies
    {
        /// <summary>
        /// Places an ESP where the inbound leg meets the first final leg. It returns null if inputs
        /// are missing, the leg is misaligned or too far off, or no intercept is found. On success
        /// the pattern list is empty and all three flags are false.
        /// </summary>
        private static ESPResult BuildStraightInIntercept(FltPlan plan, AircraftProfile acft, ESPContext context)
        {
            if (plan == null || acft == null || context == null)
            {
                return null;
            }

            Approach approach = plan.ActiveApproach;

            if (approach == null || approach.IF == null)
            {
                return null;
            }

            if (approach.FinalLegs == null || approach.FinalLegs.Count == 0)
            {
                return null;
            }

            FPLeg firstFinalLeg = approach.FinalLegs.First();

            // The direct leg takes precedence, and the last leg is used only when there is no
            // direct leg.
            FPLeg inboundLeg = context.DirectLeg ?? context.LastLeg;

            // An inbound leg that already ends where the first final leg ends leaves nothing to
            // intercept.
            if (inboundLeg == null || inboundLeg.EndPos.Matches(firstFinalLeg.EndPos))
            {
                return null;
            }

            double finalCourse = approach.FinalCourse;
            double maxAngle = GetFinalInterceptAngle(approach.Type);

            // The check uses `>`, so a difference equal to the approach type's limit still passes.
            if (Geo.AngleDiff(inboundLeg.TrackTrue, finalCourse) > maxAngle)
            {
                return null;
            }

            double crossTrack = Geo.CrossTrackDistanceNm(inboundLeg, firstFinalLeg.CenterPos);
            // acft was rejected above if null, so the aircraft type here always comes from acft.
            double maxCrossTrack = GetMaxStraightInOffsetNm((AircraftType)(((int?)acft?.AcftType) ?? 0));

            if (crossTrack > maxCrossTrack)
            {
                return null;
            }

            // Sets how many 0.5 nm passes the loop makes: a 5 nm search gives 11 passes, and the
            // visual halving to 2.5 nm gives 6.
            double searchDistance = GetStraightInSearchDistNm((AircraftType)(((int?)acft?.AcftType) ?? 0));

            if (approach.Type == ApproachType.Visual)
            {
                searchDistance *= 0.5;
            }

            GeoPoint bestPos = null;
            double bestDistance = double.MaxValue;
            // The side is judged from the last final leg against the inbound leg's centre. True
            // makes the intercept angle positive and false makes it negative.
            bool interceptSide = ArrivalContext.DetermineInterceptSide(approach.FinalLegs.Last(), inboundLeg.CenterPos, null);
            // The cast truncates the intercept angle to whole degrees before the sign is applied.
            int interceptAngle = (int)GetFinalInterceptAngle(approach.Type);
            int sideSign = interceptSide ? 1 : -1;
            for (double offset = 0.0; offset <= searchDistance; offset += 0.5)
            {
                // Each pass asks for the intercept of the inbound leg with the first final leg at
                // the signed angle. A null intercept is skipped.
                var intercept = NavMath.ComputeApproachLegIntercept(inboundLeg, firstFinalLeg, interceptAngle * sideSign);
                if (intercept != null)
                {
                    GeoPoint interceptPos = intercept.Position;
                    double distance = context.IFPos.DistanceTo(interceptPos);

                    // The strict comparison keeps the first of any candidates at equal distance
                    // from the IF.
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestPos = interceptPos;
                    }
                }
            }

            if (bestPos == null)
            {
                return null;
            }

            // The ESP uses the same identifier lookup as every other newly built ESP waypoint in
            // this file, and is owned as a vector point.
            Wpt espWpt = new Wpt(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), bestPos)
            {
                OwnerType = WptOwnerType.Vector
            };

            return new ESPResult
            {
                EspWpt = espWpt,
                EspLeg = inboundLeg,
                PatternWpts = new List<Wpt>(),
                ApproachRequiresRadarVectors = false,
                IsDownwind = false,
                IsManualTermination = false
            };
        }

        /// <summary>
        /// Variant that uses only the last leg and checks its offset against the last final leg's
        /// centre. It picks the sampled point behind the IF that lies closest to the inbound leg's
        /// line, rather than computing an intercept.
        /// </summary>
        private static ESPResult BuildLastLegFinalIntercept(FltPlan plan, AircraftProfile acft, ESPContext context)
        {
            if (plan == null || acft == null || context == null)
            {
                return null;
            }

            Approach approach = plan.ActiveApproach;

            if (approach == null || approach.IF == null)
            {
                return null;
            }

            if (approach.FinalLegs == null || approach.FinalLegs.Count == 0)
            {
                return null;
            }

            FPLeg lastFinalLeg = approach.FinalLegs.Last();

            FPLeg inboundLeg = context.LastLeg;

            if (inboundLeg == null)
            {
                return null;
            }

            double finalCourse = approach.FinalCourse;
            double angleDiff = Geo.AngleDiff(inboundLeg.TrackTrue, finalCourse);
            double maxAngle = GetFinalInterceptAngle(approach.Type);

            if (angleDiff > maxAngle)
            {
                return null;
            }

            double crossTrack = Geo.CrossTrackDistanceNm(inboundLeg, lastFinalLeg.CenterPos);
            // The aircraft type for both the offset limit and the search distance comes from
            // CurrentAcftProfile, not from the acft parameter.
            double maxCrossTrack = GetMaxStraightInOffsetNm((AircraftType)(((int?)CurrentAcftProfile?.AcftType) ?? 0));

            if (crossTrack > maxCrossTrack)
            {
                return null;
            }

            double searchDistance = GetStraightInSearchDistNm((AircraftType)(((int?)CurrentAcftProfile?.AcftType) ?? 0));

            if (approach.Type == ApproachType.Visual)
            {
                searchDistance /= 2.0;
            }

            GeoPoint bestPos = null;
            double bestCrossTrack = double.MaxValue;
            // Samples every 0.5 nm from the IF; a 4 nm search distance gives 9 candidates at 0,
            // 0.5, …, 4 nm.
            for (double offset = 0.0; offset <= searchDistance; offset += 0.5)
            {
                // Each candidate lies at a distance of -offset along the final course from the IF
                // position.
                GeoPoint candidate = Geo.OffsetPoint(approach.IF.Position, finalCourse, -offset);
                if (candidate != null)
                {
                    double candidateCrossTrack = Geo.CrossTrackDistanceNm(inboundLeg, candidate);

                    // Keeps the candidate with the smallest cross-track distance from the inbound
                    // leg. On ties the strict comparison favours the one sampled first, nearest
                    // the IF.
                    if (candidateCrossTrack < bestCrossTrack)
                    {
                        bestCrossTrack = candidateCrossTrack;
                        bestPos = candidate;
                    }
                }
            }

            if (bestPos == null)
            {
                return null;
            }

            Wpt espWpt = new Wpt(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), bestPos)
            {
                OwnerType = WptOwnerType.Vector
            };

            return new ESPResult
            {
                EspWpt = espWpt,
                EspLeg = inboundLeg,
                PatternWpts = new List<Wpt>(),
                ApproachRequiresRadarVectors = false,
                IsDownwind = false,
                IsManualTermination = false
            };
        }

        /// <summary>
        /// Lays out three vector waypoints on referencePos's side of final: an extended-final point
        /// behind the IF, a turn point 45° off the reciprocal, and an outer point a further leg
        /// away. Returns an empty list when there is no active approach.
        /// </summary>
        public static List<Wpt> BuildVectorPatternWpts(FltPlan plan, GeoPoint referencePos, ESPContext context)
        {
            if (plan.ActiveApproach == null)
            {
                return new List<Wpt>();
            }

            List<Wpt> wpts = new List<Wpt>();
            // The side decides whether the 45° and 90° offsets below are subtracted or added.
            bool rightSide = IsRightOfFinalCourse(context.IFPos, context.FinalCourseTrue, referencePos);
            double extFinalDistance = context.ExtFinalDistanceNm;

            // For a short final with no active transition, the extended-final point moves back.
            // With a vector leg of 3 nm and a final distance of 4 (below 4.5), it becomes max(6 -
            // 4, ExtFinalDistanceNm), so at least 2 nm.
            if (context.Approach.FinalDistance < context.VectorLegDistanceNm * 1.5 && context.Approach.ActiveTransition == null)
            {
                extFinalDistance = System.Math.Max(context.VectorLegDistanceNm * 2.0 - context.Approach.FinalDistance,
                                    context.ExtFinalDistanceNm);
            }

            // The point lies on the reciprocal of the final course from the IF, at least 0.25 nm
            // out.
            GeoPoint extFinalPos = Geo.GetLatLonOfRadialDistanceNM(context.IFPos,
                                                          NavMath.Normalize360(context.FinalCourseTrue + 180.0),
                                                          System.Math.Max(extFinalDistance, 0.25));

            Wpt extFinalWpt = new Wpt
            {
                Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801),
                Position = extFinalPos,
                OwnerType = WptOwnerType.Vector,
                Track = (int)context.FinalCourseTrue
            };

            // For a final of 090 on the right side, the bearing from the extended-final point is
            // 225, and on the left it is 315. The leg is at least 1 nm.
            GeoPoint turnPos = Geo.GetLatLonOfRadialDistanceNM(extFinalPos,
                                                          rightSide ? NavMath.Normalize360(context.FinalCourseTrue - 45.0 + 180.0)
                                                            : NavMath.Normalize360(context.FinalCourseTrue + 45.0 + 180.0),
                                                          System.Math.Max(context.VectorLegDistanceNm, 1.0));

            Wpt turnWpt = new Wpt
            {
                Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778),
                Position = turnPos,
                OwnerType = WptOwnerType.Vector,
                Track = (int)context.FinalCourseTrue
            };

            // For a final of 090 on the right side, this bearing is 180 and the outer point's
            // track is 000, perpendicular to final. On the left the bearing is 360 before
            // normalization and the track is 180.
            GeoPoint outerPos = Geo.GetLatLonOfRadialDistanceNM(turnPos,
                                                         rightSide ? NavMath.Normalize360(context.FinalCourseTrue - 90.0 + 180.0)
                                                           : NavMath.Normalize360(context.FinalCourseTrue + 90.0 + 180.0),
                                                         System.Math.Max(context.VectorLegDistanceNm, 1.0));

            Wpt outerWpt = new Wpt
            {
                Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757),
                Position = outerPos,
                OwnerType = WptOwnerType.Vector,
                Track = (int)(rightSide ? NavMath.Normalize360(context.FinalCourseTrue - 90.0) : NavMath.Normalize360(context.FinalCourseTrue + 90.0))
            };

            // The list holds outer, turn, then extended final, the reverse of the order in which
            // they were built.
            wpts.Add(outerWpt);
            wpts.Add(turnWpt);
            wpts.Add(extFinalWpt);
            return wpts;
        }

        /// <summary>
        /// Prefers the direct leg when it is at least two vector legs long and needs a turn of no
        /// more than 100° from the last leg, or when it is at least five vector legs long at any
        /// turn. LastLeg is read without a check, so it must be set whenever DirectLeg is.
        /// </summary>
        private static bool PreferDirectLeg(ESPContext context, AircraftProfile acft)
        {
            if (context == null || acft == null)
            {
                return false;
            }

            if (context.DirectLeg == null)
            {
                return false;
            }

            double directDistance = context.DirectLeg.TrackDistance;
            double minDistance = acft.VectorLegDistance * 2.0;
            double longDistance = acft.VectorLegDistance * 5.0;
            double turnAngle = System.Math.Abs(Geo.TurnToBearingDegrees(context.LastLeg.TrackTrue, context.DirectLeg.TrackTrue));

            // With a vector leg of 3 nm, a 7 nm direct leg needing a 120° turn is rejected, while
            // a 16 nm one is accepted at any turn.
            return (directDistance >= minDistance && turnAngle <= 100.0) || directDistance >= longDistance;
        }

        /// <summary>
        /// In VectorsToFinal mode, tries a direct-leg downwind first, then a last-leg downwind,
        /// then the no-downwind builder. Each step moves on only when the previous one returned
        /// null.
        /// </summary>
        private static ESPResult BuildVectorsToFinalResult(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode transitionMode, bool force = false)
        {
            if (!IsVectorsToFinal(plan, transitionMode))
            {
                return null;
            }

            Approach approach = plan.ActiveApproach;
            bool useDirectLeg = PreferDirectLeg(context, acft);

            // The direct-leg downwind is tried only when PreferDirectLeg chose it and the leg runs
            // within 10° of the reciprocal of final.
            if (useDirectLeg && context.DirectLeg != null && IsOppositeFinalCourse(context.DirectLeg, approach))
            {
                ESPResult directResult = BuildDirectLegDownwindResult(plan, acft, context);
                if (directResult != null)
                {
                    return directResult;
                }
            }

            if (context.LastLeg != null && IsOppositeFinalCourse(context.LastLeg, approach))
            {
                ESPResult lastLegResult = BuildLastLegDownwindResult(plan, acft, context);
                if (lastLegResult != null)
                {
                    return lastLegResult;
                }
            }

            // force is passed through only to this fallback.
            return BuildVectorsToFinalWithoutDownwind(plan, acft, context, useDirectLeg, force);
        }

        /// <summary>
        /// Same fallback chain as BuildVectorsToFinalResult but the last leg gets priority. The
        /// direct leg is considered only when the last leg is not opposite the final course.
        /// </summary>
        private static ESPResult BuildVectorsToFinalFromLastLeg(FltPlan plan, AircraftProfile acft, ESPContext context, ApprTransitionMode transitionMode)
        {
            if (!IsVectorsToFinal(plan, transitionMode))
            {
                return null;
            }

            bool useDirectLeg = PreferDirectLeg(context, acft);

            // If the last leg is opposite the final course but its downwind build fails, the
            // direct leg is not tried, and control goes straight to the no-downwind fallback.
            if (IsOppositeFinalCourse(context.LastLeg, plan.ActiveApproach))
            {
                ESPResult lastLegResult = BuildLastLegDownwindResult(plan, acft, context);
                if (lastLegResult != null)
                {
                    return lastLegResult;
                }
            }
            else if (context.DirectLeg != null && context.DirectLeg.TrackDistance > acft.VectorLegDistance * 2.0 && IsOppositeFinalCourse(context.DirectLeg, plan.ActiveApproach))
            {
                // Reached only for a direct leg longer than two vector legs that also runs
                // opposite the final course.
                ESPResult directResult = BuildDirectLegDownwindResult(plan, acft, context);
                if (directResult != null)
                {
                    return directResult;
                }
            }

            // This path never forces the no-downwind builder.
            return BuildVectorsToFinalWithoutDownwind(plan, acft, context, useDirectLeg, false);
        }

        /// <summary>
        /// Returns true only when the transition mode is VectorsToFinal.
        /// </summary>
        private static bool IsVectorsToFinal(FltPlan plan, ApprTransitionMode transitionMode)
        {
            return transitionMode == ApprTransitionMode.VectorsToFinal;
        }

        /// <summary>
        /// True when the leg's track is within 10° of the reciprocal of the final course. For a
        /// final of 270 the reciprocal is 090, so a track of 095 matches and 102 does not.
        /// </summary>
        private static bool IsOppositeFinalCourse(FPLeg leg, P2ADataLinq.DataModel.Approach approach)
        {
            if (leg == null || approach == null)
            {
                return false;
            }

            double reciprocal = Geo.NormalizeBearing(approach.FinalCourseTrue + 180.0);
            return System.Math.Abs(Geo.NormalizeInterceptAngle(leg.TrackTrue - reciprocal)) <= 10.0;
        }

        /// <summary>
        /// Builds a downwind-180 pattern from the last leg. It adjusts the turn-to-final point when
        /// the downwind is close, and returns null if the pattern or a manual-termination ESP
        /// cannot be built.
        /// </summary>
        private static ESPResult BuildLastLegDownwindResult(FltPlan plan, AircraftProfile acft, ESPContext context)
        {
            if (plan == null || acft == null || context == null)
            {
                return null;
            }

            Approach approach = plan.ActiveApproach;
            if (approach == null || context.LastLeg == null)
            {
                return null;
            }

            double finalCourse = approach.FinalCourseTrue;
            bool rightSide = IsRightOfFinalCourse(context.IFPos, finalCourse, context.LastLeg.CenterPos);
            // offCourse is measured against the IF-to-runway course. downwindOffset is the
            // distance from the leg's centre to its projection on the final course through the IF.
            double offCourse = Geo.GetDistanceOffCourseNM(context.IFPos, approach._Runway.Position, context.LastLeg.CenterPos);
            double downwindOffset = Geo.ProjectPointOntoCourse(context.LastLeg.CenterPos, context.IFPos, finalCourse).DistanceTo(context.LastLeg.CenterPos);

            // The downwind offset is floored at half a vector leg, so a 1 nm offset with a 3 nm
            // vector leg becomes 1.5 nm.
            if (downwindOffset < acft.VectorLegDistance / 2.0)
            {
                downwindOffset = acft.VectorLegDistance / 2.0;
            }

            // The pattern is terminated on the display leg that ends at the route's last waypoint.
            FPLeg termLeg = FindDisplayLegEndingAt(plan, GetLastRouteWpt(plan));
            ArrivalContext.Pattern pattern = ArrivalContext.BuildDownwind180Pattern(context.IFPos, finalCourse, rightSide, offCourse, downwindOffset, context.ExtFinalDistanceNm, context.VectorLegDistanceNm, termLeg);

            if (pattern == null)
            {
                return null;
            }

            // A close downwind, under two vector legs wide (6 nm for a 3 nm leg), reshapes the
            // pattern. Wider ones keep the pattern as built.
            if (downwindOffset < 2.0 * acft.VectorLegDistance)
            {
                // The turn offset is +90 on the right side and -90 on the left, subtracted from
                // the pattern's bearings below.
                int turnOffset = rightSide ? 90 : -90;

                if (context.LastLeg.EndWpt.ManualTermination && context.LastLeg.EndWpt.ManTermCourse.HasValue)
                {
                    // For a manually terminated leg with a course, the ESP is where that course
                    // line crosses a line through the turn-to-final point, offset 90° from the
                    // extended-final-to-turn-to-final bearing.
                    GeoPoint espPos = NavMath.DirectionalInfiniteLineIntersection(
                        context.LastLeg.EndPos,
                        context.LastLeg.EndWpt.ManTermCourse.Value,
                        pattern.TurnToFinal.Position,
                        NavMath.Normalize360(pattern.ExtFinal.Position.BearingToTrue(pattern.TurnToFinal.Position) - turnOffset));

                    // If that misses, the same course line is tried against a line through the
                    // turn-to-base point.
                    if (espPos == null)
                    {
                        espPos = NavMath.DirectionalInfiniteLineIntersection(
                            context.LastLeg.EndPos,
                            context.LastLeg.EndWpt.ManTermCourse.Value,
                            pattern.TurnToBase.Position,
                            NavMath.Normalize360(pattern.TurnToFinal.Position.BearingToTrue(pattern.TurnToBase.Position) - turnOffset));
                    }

                    // As a last resort, the ESP is half a vector leg along the manual course. The
                    // turn-to-final point then moves a vector leg behind the extended-final point
                    // on the reciprocal of final.
                    if (espPos == null)
                    {
                        espPos = Geo.GetLatLonOfRadialDistanceNM(
                            context.LastLeg.EndPos,
                            context.LastLeg.EndWpt.ManTermCourse.Value,
                            context.VectorLegDistanceNm / 2.0);
                        if (espPos != null)
                        {
                            pattern.TurnToFinal.Position = Geo.GetLatLonOfRadialDistanceNM(
                                pattern.ExtFinal.Position,
                                NavMath.Normalize360(context.FinalCourseTrue + 180.0),
                                context.VectorLegDistanceNm);
                        }
                    }

                    if (espPos != null)
                    {
                        // This ESP waypoint is built with the context's magnetic variation.
                        Wpt espWpt = new Wpt(espPos, ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), null, context.MagVar, null);

                        ESPResult manualResult = new ESPResult
                        {
                            EspWpt = espWpt,
                            EspLeg = context.LastLeg,
                            PatternWpts = new List<Wpt>()
                        };

                        // The manual-termination result lists only the turn-to-final and
                        // extended-final points, not the turn-to-base point.
                        if (pattern.TurnToFinal != null) manualResult.PatternWpts.Add(pattern.TurnToFinal);
                        if (pattern.ExtFinal != null) manualResult.PatternWpts.Add(pattern.ExtFinal);

                        return manualResult;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Without manual termination, the turn-to-final point moves behind the last
                    // leg's end waypoint on the reciprocal of final, at least 0.5 nm out.
                    pattern.TurnToFinal.Position = Geo.GetLatLonOfRadialDistanceNM(
                        context.LastLeg.EndWpt.Position,
                        Geo.NormalizeBearing(finalCourse + 180.0),
                        System.Math.Max(context.ExtFinalDistanceNm, 0.5));
                }
            }

            // The result lists the pattern points in turn-to-base, turn-to-final, extended-final
            // order, skipping any that are null.
            ESPResult result = new ESPResult
            {
                EspLeg = context.LastLeg,
                PatternWpts = new List<Wpt>()
            };

            if (pattern.TurnToBase != null) result.PatternWpts.Add(pattern.TurnToBase);
            if (pattern.TurnToFinal != null) result.PatternWpts.Add(pattern.TurnToFinal);
            if (pattern.ExtFinal != null) result.PatternWpts.Add(pattern.ExtFinal);

            // The ESP is the turn-to-final waypoint object itself, the same instance that appears
            // in PatternWpts.
            result.EspWpt = pattern.TurnToFinal;
            return result;
        }

        /// <summary>
        /// Builds a downwind-180 pattern from the direct leg. The ESP is where a line perpendicular
        /// to the base leg crosses the direct leg.
        /// </summary>
        private static ESPResult BuildDirectLegDownwindResult(FltPlan plan, AircraftProfile acft, ESPContext context)
        {
            if (plan == null || acft == null || context == null)
            {
                return null;
            }

            Approach approach = plan.ActiveApproach;

            if (approach == null || context.DirectLeg == null)
            {
                return null;
            }

            double finalCourse = approach.FinalCourseTrue;
            bool rightSide = IsRightOfFinalCourse(context.IFPos, finalCourse, context.DirectLeg.CenterPos);
            double offCourse = Geo.GetDistanceOffCourseNM(context.IFPos, approach._Runway.Position, context.DirectLeg.CenterPos);
            // Unlike the last-leg version, the downwind offset here is always half a vector leg.
            double downwindOffset = acft.VectorLegDistance / 2.0;
            ArrivalContext.Pattern pattern = ArrivalContext.BuildDownwind180Pattern(context.IFPos, finalCourse, rightSide, offCourse, downwindOffset, context.ExtFinalDistanceNm, context.VectorLegDistanceNm, context.DirectLeg);

            if (pattern == null)
            {
                return null;
            }

            // The base course runs from the turn-to-base point to the turn-to-final point. Without
            // a turn-to-base point it runs from the turn-to-final point to the extended-final
            // point.
            double baseCourse;
            if (pattern.TurnToBase != null)
            {
                baseCourse = pattern.TurnToBase.Position.BearingToTrue(pattern.TurnToFinal.Position);
            }
            else
            {
                baseCourse = pattern.TurnToFinal.Position.BearingToTrue(pattern.ExtFinal.Position);
            }

            // The intercept course is the base course plus 90° on the right side and minus 90° on
            // the left.
            double interceptCourse = Geo.NormalizeBearing(baseCourse + 90.0 * (rightSide ? 1 : -1));
            // The intercept line from the turn-to-base point is tested against the direct leg's
            // segment between its start and end waypoints.
            GeoPoint espPos = NavMath.InfiniteLineIntersectsSegment(
                pattern.TurnToBase.Position,
                interceptCourse,
                context.DirectLeg.StartWpt.Position,
                context.DirectLeg.EndWpt.Position);

            // With no crossing, the ESP is one vector leg back from the direct leg's end, along
            // the reciprocal of its track.
            if (espPos == null)
            {
                espPos = Geo.GetLatLonOfRadialDistanceNM(
                    context.DirectLeg.EndPos,
                    NavMath.Normalize360(context.DirectLeg.TrackTrue + 180.0),
                    acft.VectorLegDistance);
            }
            else if (Geo.GetDistanceNM(pattern.TurnToBase.Position, espPos) > 4.0 * context.VectorLegDistanceNm)
            {
                // A crossing more than four vector legs from the turn-to-base point (12 nm for a 3
                // nm leg) is replaced by the same fallback point.
                espPos = Geo.GetLatLonOfRadialDistanceNM(
                    context.DirectLeg.EndPos,
                    NavMath.Normalize360(context.DirectLeg.TrackTrue + 180.0),
                    acft.VectorLegDistance);
            }

            ESPResult result = new ESPResult
            {
                EspLeg = context.DirectLeg,
                PatternWpts = new List<Wpt>()
            };

            if (pattern.TurnToBase != null) result.PatternWpts.Add(pattern.TurnToBase);
            if (pattern.TurnToFinal != null) result.PatternWpts.Add(pattern.TurnToFinal);
            if (pattern.ExtFinal != null) result.PatternWpts.Add(pattern.ExtFinal);

            // The ESP waypoint uses the same identifier lookup as the other newly built ESP
            // waypoints.
            result.EspWpt = new Wpt(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), espPos);

            return result;
        }
    }
}
