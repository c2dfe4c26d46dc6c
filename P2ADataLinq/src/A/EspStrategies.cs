/*
 * Builds candidate handoff points where the enroute part of a flight plan meets the active
 * approach, each builder returning a TerminalAreaEngine.ESPResult or null when its case does not
 * apply. Manual-termination results put an EnrEnd point half a vector leg from the last leg's end
 * and attach a trimmed vector pattern. Straight-in gap results put an EnrEnd point back along the
 * route when the route's last waypoint coincides with the approach's first. Vector-to-final
 * builders cast a ray back from the IF, along or angled off the reciprocal of the final course,
 * and place an EnrLst or IFJoin point where it crosses the direct leg, the last leg or a route
 * leg. All of them read an ESPContext for the legs, IF position, final course and vector leg
 * distance, and the manual path writes the class-level VectorWptPattern before reading it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace A
{
    internal static partial class EspStrategies
    {
        /// <summary>
        /// Places the EnrEnd anchor half the context's vector leg distance from the last leg's end,
        /// then builds and returns the vector pattern from it; for example, with an 8 NM vector leg
        /// distance the anchor sits 4 NM from the end point.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildManualTermination(
            FltPlan flightPlan, AircraftProfile aircraftProfile,
            ESPContext context)
        {
            FPLeg lastLeg = context.LastLeg;
            if (lastLeg == null)
            {
                return null;
            }

            GeoPoint endPos = lastLeg.EndWpt.Position;
            double course = lastLeg.TrackTrue;
            double halfVectorDistance = context.VectorLegDistanceNm / 2d;

            GeoPoint anchorPos = null;
            // Without a manual-termination course or an overfly waypoint, the anchor is set back
            // along the reciprocal of the leg's true track, so it lies behind the leg's end on the
            // leg's own line.
            if (!lastLeg.EndWpt.ManTermCourse.HasValue || !lastLeg.HasOverflyWaypoint)
            {
                course = NavMath.Normalize360(course + 180d);
                anchorPos = Geo.GetLatLonOfRadialDistanceNM(endPos, course, halfVectorDistance);
                if (anchorPos != null)
                {
                    // The pattern is stored in the class-level VectorWptPattern and read back
                    // below, so this call must come before any trimming or copying of it.
                    VectorWptPattern = GetVectorPatternWpts(
                        flightPlan, anchorPos, context);
                    Wpt enrouteEnd = new Wpt
                    {
                        Identifier = "EnrEnd",
                        Position = anchorPos,
                        Track = lastLeg.TrackMagnetic
                    };

                    // Only a non-overfly end waypoint gets its pattern trimmed; an overfly end
                    // waypoint returns the full pattern with otherwise identical flags.
                    if (!lastLeg.EndWpt.IsOverflyWaypoint)
                    {
                        // Trimming can move enrouteEnd itself to the downwind intercept, which
                        // changes the EspWpt returned just below.
                        VectorWptPattern = TrimPatternWpts(context, enrouteEnd, VectorWptPattern);
                        return new TerminalAreaEngine.ESPResult
                        {
                            EspWpt = enrouteEnd,
                            EspLeg = lastLeg,
                            PatternWpts = VectorWptPattern.ToList(),
                            ApproachRequiresRadarVectors = true,
                            IsManualTermination = true,
                            IsDownwind = false
                        };
                    }

                    return new TerminalAreaEngine.ESPResult
                    {
                        EspWpt = enrouteEnd,
                        EspLeg = lastLeg,
                        PatternWpts = VectorWptPattern.ToList(),
                        ApproachRequiresRadarVectors = true,
                        IsManualTermination = true,
                        IsDownwind = false
                    };
                }
            }
            else if (lastLeg.HasOverflyWaypoint)
            {
                // Here the anchor is projected along the stored manual-termination course instead
                // of back along the leg.
                anchorPos = Geo.GetLatLonOfRadialDistanceNM(endPos, lastLeg.EndWpt.ManTermCourse.Value, halfVectorDistance);
                if (anchorPos != null)
                {
                    VectorWptPattern = GetVectorPatternWpts(
                        flightPlan, anchorPos, context);
                    Wpt enrouteEnd = new Wpt
                    {
                        Identifier = "EnrEnd",
                        Position = anchorPos,
                        Track = lastLeg.TrackMagnetic
                    };
                    VectorWptPattern = TrimPatternWpts(context, enrouteEnd, VectorWptPattern);

                    return new TerminalAreaEngine.ESPResult
                    {
                        EspWpt = enrouteEnd,
                        EspLeg = lastLeg,
                        PatternWpts = VectorWptPattern.ToList(),
                        ApproachRequiresRadarVectors = true,
                        IsManualTermination = true,
                        IsDownwind = false
                    };
                }
            }
            // Reached when the projected anchor position comes back null.
            return null;
        }

        /// <summary>
        /// Returns a copy of the pattern with Downwind and possibly Base removed, depending on how
        /// the enroute end meets the downwind leg; fewer than two waypoints or any null input
        /// yields an empty list, not null.
        /// </summary>
        static List<Wpt> TrimPatternWpts(
            ESPContext context, Wpt enrouteEnd, List<Wpt> patternWpts)
        {
            List<Wpt> result = new List<Wpt>();
            if (context != null && enrouteEnd != null &&
                patternWpts != null && patternWpts.Count >= 2)
            {
                result = patternWpts.ToList();
                // Pattern waypoints are found by identifier, ignoring case, and the first match
                // wins.
                Wpt downwind = result.Where(wpt =>
                    string.Equals(wpt.Identifier, "Downwind", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                Wpt baseWpt = result.Where(wpt =>
                    string.Equals(wpt.Identifier, "Base", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                Wpt finalWpt = result.Where(wpt =>
                    string.Equals(wpt.Identifier, "Final", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();

                if (downwind != null)
                {
                    FPLeg downwindLeg = new FPLeg(downwind, baseWpt);
                    // Intersects the last flight plan leg with the leg running from Downwind to
                    // Base.
                    GeoPoint intercept = NavMath.LegsIntersection(context.LastLeg, downwindLeg);

                    if (context.LastLeg != null && intercept != null)
                    {
                        // Without a manual-termination course or overfly waypoint, the enroute end
                        // is moved onto the downwind line, which makes the Downwind waypoint
                        // redundant.
                        if (!context.LastLeg.HasOverflyWaypoint || !context.LastLeg.EndWpt.ManTermCourse.HasValue)
                        {
                            // This changes the caller's Wpt in place, not a copy.
                            enrouteEnd.Position = intercept;
                            result.Remove(downwind);
                        }
                        else
                        {
                            // With a manual-termination course, Downwind is dropped when turning
                            // from that course toward it exceeds the turn-to-base limit for this
                            // approach type.
                            int bearing = enrouteEnd.Position.BearingToTrue(downwind.Position);
                            double maxTurn = GetMaxTurnAtAnchor(
                                P2AEnums.ESPAnchorType.TurnToBase,
                                context.Approach.Type);
                            if (Math.Abs(Geo.TurnToBearingDegrees((int)context.LastLeg.EndWpt.ManTermCourse.Value, bearing)) > maxTurn)
                            {
                                bool removedDownwind = result.Remove(downwind);
                                // Once Downwind is gone, the same test is repeated toward Base
                                // against the turn-to-final limit.
                                bearing = enrouteEnd.Position.BearingToTrue(baseWpt.Position);
                                maxTurn = GetMaxTurnAtAnchor(
                                    P2AEnums.ESPAnchorType.TurnToFinal,
                                    context.Approach.Type);
                                if (Math.Abs(Geo.TurnToBearingDegrees((int)context.LastLeg.EndWpt.ManTermCourse.Value, bearing)) > maxTurn)
                                {
                                    bool removedBase = result.Remove(baseWpt);
                                }
                            }
                        }
                    }
                    else if (Math.Abs(Geo.TurnToBearingDegrees(
                        context.LastLeg.TrackTrue, enrouteEnd.Position.BearingToTrue(downwind.Position))) > 120 ||
                        Math.Abs(NavMath.CrossTrackDistanceNm(
                            context.LastLeg, enrouteEnd.Position)) < context.VectorLegDistanceNm / 4d)
                    {
                        bool removedDownwindWpt = result.Remove(downwind);

                        // Base is dropped too when it lies within a third of a vector leg of the
                        // last leg's line, about 2.67 NM for an 8 NM distance.
                        if (Math.Abs(NavMath.CrossTrackDistanceNm(
                            context.LastLeg, baseWpt.Position)) < context.VectorLegDistanceNm / 3d)
                        {
                            bool removedBaseWpt = result.Remove(baseWpt);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handles a route that ends where the approach begins, and returns an EnrEnd point placed
        /// back along the route with no vector pattern and no radar vectors.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildStraightInGap(
            FltPlan flightPlan, AircraftProfile aircraftProfile,
            ESPContext context)
        {
            STAR star = flightPlan.ActiveSTAR;
            var approach = flightPlan.ActiveApproach;
            if (approach == null)
            {
                return null;
            }

            Wpt lastRouteWpt = null;
            if (star != null)
            {
                lastRouteWpt = star.LastWpt;
                if (lastRouteWpt == null)
                {
                    return null;
                }

                // A STAR ending on a point named with the destination ICAO code uses its
                // next-to-last named waypoint instead.
                if (lastRouteWpt.Identifier.Contains(flightPlan.DestinationAirportICAO))
                {
                    lastRouteWpt = star.NamedWpts.NextToLast();
                }
            }
            else
            {
                lastRouteWpt = flightPlan.Route.Wpts.LastOrDefault();
            }

            if (lastRouteWpt == null)
            {
                return null;
            }

            // The approach starts at the active transition's first named waypoint, or else at the
            // first final waypoint.
            Wpt firstApproachWpt = approach.ActiveTransition?.NamedWpts?.FirstOrDefault() ?? approach.FinalWpts?.FirstOrDefault();
            if (firstApproachWpt == null)
            {
                return null;
            }

            bool sameIdentifier = string.Equals(lastRouteWpt.Identifier, firstApproachWpt.Identifier, StringComparison.OrdinalIgnoreCase);
            bool closeTogether = Geo.GetDistanceNM(lastRouteWpt.Position, firstApproachWpt.Position) < 0.5;
            // The route and approach must share a waypoint identifier, ignoring case, or lie under
            // 0.5 NM apart; otherwise this case does not apply.
            if (!sameIdentifier && !closeTogether)
            {
                return null;
            }

            FPLeg lastLeg = context.LastLeg;
            if (lastLeg == null)
            {
                return null;
            }

            _ = aircraftProfile.VectorLegDistance;
            FPLeg anchorLeg = lastLeg;
            // Steps back over legs whose start and end positions match, so the anchor is measured
            // from a leg that has length.
            for (; anchorLeg.StartPos.Matches(anchorLeg.EndPos);
                anchorLeg = anchorLeg.PrevLeg)
            {
            }

            // The anchor is taken 1.5 vector leg distances back from that leg's end, for example 9
            // NM with a 6 NM distance.
            GeoPoint anchorPos = GetPointBackFromLegEnd(anchorLeg, context.VectorLegDistanceNm * 1.5, context);
            // The result is attached to whichever active display leg lies nearest the anchor, and
            // that leg also supplies the EnrEnd track.
            FPLeg nearestLeg = LegHelper.GetNearestActiveLeg(
                context.FltPlan.DisplayLegs.ToList(), anchorPos);
            Wpt enrouteEnd = new Wpt
            {
                Identifier = "EnrEnd",
                Position = anchorPos,
                Track = nearestLeg.TrackMagnetic
            };

            return new TerminalAreaEngine.ESPResult
            {
                EspWpt = enrouteEnd,
                EspLeg = nearestLeg,
                PatternWpts = null,
                ApproachRequiresRadarVectors = false,
                IsManualTermination = false,
                IsDownwind = false
            };
        }

        /// <summary>
        /// Either skip flag turns this case off; any join point found is returned on the display
        /// leg that contains it, or on the direct leg when there are no display legs.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildProcedureFinalVectorToFinal(
            FltPlan flightPlan, ESPContext context,
            bool skipFirst, bool skipSecond)
        {
            if (skipFirst || skipSecond)
            {
                return null;
            }

            Wpt espWpt = FindDirectLegJoinWpt(flightPlan, context);
            if (espWpt == null)
            {
                return null;
            }

            return new TerminalAreaEngine.ESPResult
            {
                EspWpt = espWpt,
                EspLeg = flightPlan.DisplayLegs.Count > 0
                    ? LegHelper.GetESPLeg(flightPlan.DisplayLegs.ToList(), espWpt.Position)
                    : context.DirectLeg
            };
        }

        /// <summary>
        /// A direct leg starting far from the IF may fall back to a last-leg join; otherwise only
        /// an intercept on the direct leg itself counts.
        /// </summary>
        static Wpt FindDirectLegJoinWpt(FltPlan flightPlan, ESPContext context)
        {
            if (flightPlan == null || context == null || context.DirectLeg == null)
            {
                return null;
            }

            if (IsDirectLegStartFarFromIF(flightPlan, context))
            {
                return BuildJoinFromDirectOrLastLeg(flightPlan, context, false)?.EspWpt;
            }

            Wpt espWpt = FindInterceptWptOnLeg(context.DirectLeg, context);
            if (espWpt != null)
            {
                return espWpt;
            }

            return null;
        }

        /// <summary>
        /// Applies only when the direct leg starts far from the IF and runs close to the final
        /// course.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildProcedureSTARVectorToFinal(
            FltPlan flightPlan, AircraftProfile aircraftProfile,
            ESPContext context, bool skipSecond)
        {
            if (IsDirectLegStartFarFromIF(flightPlan, context))
            {
                return BuildJoinFromDirectOrLastLeg(
                    flightPlan, context, skipSecond);
            }
            return null;
        }

        /// <summary>
        /// True when the direct leg's track is within 20 degrees of the final course and its start
        /// lies more than 1.5 times the aircraft profile's vector leg distance from the IF; for
        /// example, with 8 NM the start must be over 12 NM away.
        /// </summary>
        static bool IsDirectLegStartFarFromIF(FltPlan flightPlan, ESPContext context)
        {
            if (flightPlan == null || context == null || context.DirectLeg == null)
            {
                return false;
            }

            if (Math.Abs(Geo.NormalizeInterceptAngle(context.DirectLeg.TrackTrue - context.FinalCourseTrue)) >= 20d)
            {
                return false;
            }

            double distanceToIF = context.DirectLeg.StartPos.DistanceTo(context.IFPos);
            double? minDistance = flightPlan.acftProfile?.VectorLegDistance * 1.5;
            // Without an aircraft profile, minDistance is null and the result is false.
            return distanceToIF > minDistance.GetValueOrDefault() && minDistance.HasValue;
        }

        /// <summary>
        /// Tries the direct leg first; a last-leg intercept is accepted only when it lies more than
        /// 1.5 vector leg distances from the IF.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildJoinFromDirectOrLastLeg(
            FltPlan flightPlan, ESPContext context,
            bool skipSecond)
        {
            if (flightPlan == null || context == null)
            {
                return null;
            }
            if (context.DirectLeg == null)
            {
                return null;
            }

            Wpt directWpt = FindInterceptWptOnLeg(context.DirectLeg, context);
            if (directWpt != null)
            {
                return new TerminalAreaEngine.ESPResult { EspWpt = directWpt, EspLeg = context.DirectLeg };
            }

            if (context.LastLeg != null)
            {
                Wpt lastLegWpt = FindInterceptWptOnLeg(context.LastLeg, context);
                if (lastLegWpt != null && lastLegWpt.Position.DistanceTo(context.IFPos) > flightPlan.acftProfile.VectorLegDistance * 1.5)
                {
                    return new TerminalAreaEngine.ESPResult { EspWpt = lastLegWpt, EspLeg = context.LastLeg };
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an EnrLst point on the leg from which the aircraft can join the final course,
        /// first by an angled ray from the IF and then by sampling points along the leg.
        /// </summary>
        static Wpt FindInterceptWptOnLeg(FPLeg leg, ESPContext context)
        {
            if (leg == null || leg.StartWpt == null || leg.EndWpt == null)
            {
                return null;
            }

            // The sign of the leg center's cross-track offset from the last final leg picks the
            // side, so the ray from the IF is angled toward the leg's side of the final course.
            int side = Math.Sign(NavMath.CrossTrackDistanceNm(context.Approach.FinalLegs.Last(), leg.CenterPos));
            double interceptAngle = GetFinalInterceptAngle(context.Approach.Type);
            GeoPoint intercept = NavMath.SegmentIntersectionWithInfiniteDirectional(leg, context.IFPos, NavMath.Normalize360(context.FinalCourseTrue + 180d - side * interceptAngle));

            // Intercepts within 1 NM of the approach's last named waypoint, or beyond MaxEspDistNm
            // from the IF, fall through to sampling.
            if (intercept != null && intercept.DistanceTo(context.Approach.NamedWpts.Last().Position) > 1.0)
            {
                double distanceToIF = intercept.DistanceTo(context.IFPos);
                if (distanceToIF < MaxEspDistNm)
                {
                    Wpt enrouteLast = new Wpt
                    {
                        Identifier = "EnrLst"
                    };

                    // An intercept farther than two vector legs from the IF is moved forward along
                    // the leg by the excess; with a 5 NM distance and 14 NM to the IF, it moves 4
                    // NM.
                    if (distanceToIF > context.VectorLegDistanceNm * 2d)
                    {
                        GeoPoint shiftedPos = Geo.GetLatLonOfRadialDistanceNM(intercept, leg.TrackTrue, distanceToIF - context.VectorLegDistanceNm * 2d);
                        enrouteLast.Position = shiftedPos;
                    }
                    else
                    {
                        enrouteLast.Position = intercept;
                    }
                    enrouteLast.Track = leg.TrackMagnetic;
                    return enrouteLast;
                }
            }

            // Sampling accepts points whose bearing to the IF is within the approach type's
            // maximum angle of the final course and which lie within five vector legs of the IF,
            // halved for visual approaches, for example 30 NM or 15 NM with a 6 NM distance.
            double maxInterceptAngle = GetMaxAngleToIF(context.Approach.Type);
            double maxDistance = context.VectorLegDistanceNm * 5d;
            if (context.Approach.Type == P2AEnums.ApproachType.Visual)
            {
                maxDistance *= 0.5;
            }

            // One sample per whole NM of leg length, capped at 20; a leg shorter than 1 NM gives
            // zero samples and no result.
            int steps = Math.Min((int)leg.TrackDistance, 20);
            Wpt best = null;
            double bestAngle = double.MaxValue;

            for (int step = 1; step <= steps; step++)
            {
                double fraction = (double)step / steps;
                GeoPoint candidate = Geo.Interpolate(leg.EndWpt.Position, leg.StartWpt.Position, fraction);
                if (candidate != null)
                {
                    double angle = Math.Abs(Geo.NormalizeInterceptAngle(candidate.BearingToTrue(context.IFPos) - context.FinalCourseTrue));
                    if (angle <= maxInterceptAngle && angle < bestAngle)
                    {
                        if (context.IFPos.DistanceTo(candidate) < maxDistance)
                        {
                            bestAngle = angle;
                            best = new Wpt("EnrLst", candidate, P2AEnums.WptType.Waypoint, "")
                            {
                                OwnerType = P2AEnums.WptOwnerType.Vector
                            };
                            // The first qualifying sample is taken rather than the one with the
                            // smallest angle.
                            break;
                        }
                    }
                }
            }

            if (best != null)
            {
                // The sampled point must also lie more than one vector leg from the leg's start.
                if (best.Position.DistanceTo(leg.StartPos) > context.VectorLegDistanceNm)
                {
                    return best;
                }
            }
            return null;
        }

        /// <summary>
        /// DirectToIAF transitions, missing route legs and a missing active approach rule out this
        /// case; otherwise a route-leg join is preferred over a last-leg final intercept.
        /// </summary>
        static TerminalAreaEngine.ESPResult BuildProcedureVectorToFinal(
            FltPlan flightPlan, AircraftProfile aircraftProfile,
            ESPContext context, P2AEnums.ApprTransitionMode transitionMode)
        {
            if (context == null || context.FPRteLegs == null ||
                context.FPRteLegs.Count == 0 || flightPlan.ActiveApproach == null ||
                transitionMode == P2AEnums.ApprTransitionMode.DirectToIAF)
            {
                return null;
            }

            TerminalAreaEngine.ESPResult joinResult = FindRouteLegJoin(
                flightPlan, aircraftProfile, context);
            if (joinResult != null)
            {
                return joinResult;
            }

            TerminalAreaEngine.ESPResult otherResult = LastLegFinalIntercept(
                flightPlan, aircraftProfile, context);
            if (otherResult != null)
            {
                return otherResult;
            }

            return null;
        }

        /// <summary>
        /// Walks route legs backward and returns an IFJoin point on the first leg crossed by the
        /// reverse final course from the IF, provided every check below passes.
        /// </summary>
        static TerminalAreaEngine.ESPResult FindRouteLegJoin(
            FltPlan flightPlan, AircraftProfile aircraftProfile,
            ESPContext context)
        {
            if (context.FPRteLegs == null || context.FPRteLegs.Count == 0)
            {
                return null;
            }

            GeoPoint ifPos = context.IFPos;
            double reverseCourse = NavMath.Normalize360(context.FinalCourseTrue + 180d);
            // The newest leg is searched only when UseDirectLeg allows it; otherwise the search
            // starts one leg earlier, and a single route leg then gives index -1 and no result.
            int startIndex = UseDirectLeg(context, aircraftProfile) ?
                context.FPRteLegs.Count - 1 : context.FPRteLegs.Count - 2;
            if (startIndex < 0)
            {
                return null;
            }
            if (startIndex > context.FPRteLegs.Count - 1)
            {
                startIndex = context.FPRteLegs.Count - 1;
            }

            for (int index = startIndex; index >= 0; index--)
            {
                FPLeg leg = context.FPRteLegs[index];
                GeoPoint legStart = leg.StartPos;
                GeoPoint legEnd = leg.EndPos;
                GeoPoint joinPos = NavMath.SegmentIntersectionWithInfiniteDirectional(leg, ifPos, reverseCourse);
                // Joins within 1 NM of the approach's last named waypoint are rejected, and the
                // join must lie on the leg segment itself.
                if (joinPos != null && joinPos.DistanceTo(context.Approach.NamedWpts.Last().Position) >= 1.0)
                {
                    if (NavMath.IsOnSegment(legStart, legEnd, joinPos))
                    {
                        // While the simulator is connected, the join must sit within 90 degrees of
                        // the leg's track as seen from the user aircraft, which keeps joins that
                        // are still ahead along the leg.
                        if (!P2ASIM.IsConnected || Math.Abs(Geo.NormalizeInterceptAngle(DataMgr.userAcft.Position.BearingToTrue(joinPos) - leg.TrackTrue)) <= 90d)
                        {
                            double distanceToIF = joinPos.DistanceTo(ifPos);
                            // The distance from the join to the IF must fall between MinEspDistNm
                            // and MaxEspDistNm, inclusive.
                            if (distanceToIF >= MinEspDistNm)
                            {
                                if (distanceToIF <= MaxEspDistNm)
                                {
                                    // The leg's track must be within the approach type's
                                    // intercept angle of the final course.
                                    if (Math.Abs(Geo.NormalizeInterceptAngle(leg.TrackTrue - context.FinalCourseTrue)) <= GetFinalInterceptAngle(flightPlan.ActiveApproach.Type))
                                    {
                                        Wpt ifJoin = new Wpt
                                        {
                                            Identifier = "IFJoin",
                                            Position = joinPos,
                                            Track = leg.TrackMagnetic
                                        };
                                        return new TerminalAreaEngine.ESPResult { EspWpt = ifJoin, EspLeg = leg, ApproachRequiresRadarVectors = false, IsManualTermination = false, IsDownwind = false };
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
