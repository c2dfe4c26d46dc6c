/*
 * Searches for an entry point on a STAR leg from which a path to an approach anchor can be flown.
 * FindEspFix first builds an anchor leg from two approach waypoints chosen by anchor type. It then
 * sweeps radials around the anchor's reciprocal course, intersects each radial with the STAR leg,
 * and returns the first intersection that passes the turn, crossing and distance checks. A point
 * that is too close may instead be projected along the anchor leg's reciprocal or moved back along
 * the STAR leg, and a STAR track pointing away from the anchor hands over to
 * FindIntersectTowardLeg. FindIntersectTowardLeg and FindIntersectFromReciprocal both step an
 * angle down from a maximum in 5-degree steps and return the first radial intersection lying
 * within the first leg's length of that leg's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;

namespace A
{
    internal static partial class EspStrategies
    {
        /// <summary>
        /// Returns null when the anchor waypoints are missing or no radial gives an acceptable
        /// point. Otherwise it returns a new Wpt on, or derived from, the STAR leg. stepDegrees
        /// sets the sweep resolution: a searchWidth of 30 with step 5 tries 13 radials, from the
        /// reciprocal minus 30 up to the reciprocal plus 30.
        /// </summary>
        private static Wpt FindEspFix(FltPlan.ESPContext espContext, P2AEnums.ESPAnchorType anchorType, FPLeg starLeg, double maxBaseTurn, List<Wpt> approachWpts, double stepDegrees = 5)
        {
            // Stays null unless the switch finds both waypoints for the anchor type, and that null
            // is what makes the method give up below.
            FPLeg anchorLeg = null;
            // The bearing from the anchor leg's end back to its start; the radial sweep is centred
            // on it.
            var anchorReciprocal = 0.0;
            // Compared later with the bearing from each intersection to anchorPos in the final
            // acceptance check.
            var anchorCourse = 0.0;
            // Both the allowed track difference and the sweep half-width depend on the anchor type
            // and the approach type together.
            var maxTrackDiff =
                GetMaxTurnAtAnchor(anchorType,
                    espContext.Approach.Type);

            // Half-width of the sweep on each side of anchorReciprocal, reused as the tolerance
            // when a flipped position is validated.
            var searchWidth =
                GetRadialSearchWidth(anchorType,
                    espContext.Approach.Type);

            GeoPoint anchorPos = null; // Final/Turn-To wpt
            // Used only by the TurnToBase turn limit inside the sweep.
            var reciprocalFinal =
                NavMath.Normalize360(
                    espContext.FinalCourseTrue + 180); // Reciprocal final course

            // Calculate range bound to accept triable path
            var rangeTriablePath = MinEspDistNm;
            // Intersections farther than this upper bound are usually skipped, and those nearer
            // than the lower bound take the projection branch.
            var rangeTriablePath2 = MaxEspDistNm;

            // If the procedure is for a visual approach, use shorter approach path
            if (espContext.Approach.Type == P2AEnums.ApproachType.Visual)
            {
                // Both bounds shrink to a quarter, so bounds of 8 and 40 NM would become 2 and 10
                // NM.
                rangeTriablePath *= 0.25;
                rangeTriablePath2 *= 0.25;
            }

            // Each case looks up two waypoints by identifier; FirstOrDefault takes the earliest
            // match when identifiers repeat. ExtFinal and TurnToBase look up the same start
            // identifier, and the TurnToBase end waypoint is the TurnToFinal start waypoint.
            switch (anchorType)
            {
                case P2AEnums.ESPAnchorType.ExtFinal:
                    var extFinalWpt =
                        approachWpts.Where(wpt =>
                            wpt.Identifier == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757)).FirstOrDefault();
                    // The IF comes from the approach itself, not from approachWpts; the
                    // null-conditional gives null when Approach is null.
                    var ifWpt = espContext.Approach?.IF;

                    if (extFinalWpt != null && ifWpt != null)
                    {
                        anchorLeg = new FPLeg(extFinalWpt,
                            ifWpt);
                        // In every case anchorPos is the start of the anchor leg, which is where
                        // the swept radials originate.
                        anchorPos = extFinalWpt.Position;
                        anchorCourse = NavMath.Normalize360(extFinalWpt.Position
                            .BearingToTrue(
                                ifWpt.Position));
                        anchorReciprocal = NavMath.Normalize360(ifWpt.Position
                            .BearingToTrue(
                                extFinalWpt.Position));
                    }

                    break;
                case P2AEnums.ESPAnchorType.TurnToFinal:
                    var turnToFinalWpt =
                        approachWpts.Where(wpt =>
                            wpt.Identifier == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778)).FirstOrDefault();
                    var finalWpt =
                        approachWpts.Where(wpt =>
                            wpt.Identifier == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801)).FirstOrDefault();

                    if (turnToFinalWpt != null && finalWpt != null)
                    {
                        anchorLeg =
                            new FPLeg(turnToFinalWpt, finalWpt);
                        anchorPos = turnToFinalWpt.Position;
                        anchorCourse = NavMath.Normalize360(turnToFinalWpt.Position
                            .BearingToTrue(
                                finalWpt.Position));
                        anchorReciprocal = NavMath.Normalize360(finalWpt.Position
                            .BearingToTrue(
                                turnToFinalWpt.Position));
                    }

                    break;
                case P2AEnums.ESPAnchorType.TurnToBase:
                    var baseStartWpt =
                        approachWpts.Where(wpt =>
                            wpt.Identifier == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757)).FirstOrDefault();
                    var baseEndWpt =
                        approachWpts.Where(wpt =>
                            wpt.Identifier == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778)).FirstOrDefault();

                    if (baseStartWpt != null && baseEndWpt != null)
                    {
                        anchorLeg = new FPLeg(baseStartWpt,
                            baseEndWpt);
                        anchorPos = baseStartWpt.Position;
                        anchorCourse = NavMath.Normalize360(baseStartWpt.Position
                            .BearingToTrue(
                                baseEndWpt.Position));
                        anchorReciprocal = NavMath.Normalize360(baseEndWpt.Position
                            .BearingToTrue(
                                baseStartWpt.Position));
                    }

                    break;
            }

            // anchorReciprocal keeps its initial 0 when no case matched, so a value of 0 is
            // treated as no anchor.
            if (anchorLeg == null || anchorReciprocal == 0)
                return null; // Could not build tirable path

            // Go form anchor point RWY DER to Final Inbd fix
            for (var radial = anchorReciprocal - searchWidth;
                 radial <= anchorReciprocal + searchWidth;
                 radial += stepDegrees)
            {
                // Null means this radial misses the STAR leg segment. The radial is normalized
                // because the sweep can leave 0..360: a reciprocal of 10 with a width of 20 starts
                // at -10, which is tried as 350.
                var intersect = NavMath.SegmentIntersectionWithInfinite(starLeg,
                    anchorPos, NavMath.Normalize360(radial));

                if (intersect != null)
                {
                    // Consider lead in leg to anchor point FAF->Base
                    if (anchorType == P2AEnums.ESPAnchorType.TurnToBase ||
                        anchorType == P2AEnums.ESPAnchorType.TurnToFinal)
                    {
                        // For turn anchors, a STAR leg that crosses the anchor leg itself is
                        // rejected for this radial.
                        var anchorStart = anchorLeg.StartPos;
                        var anchorEnd = anchorLeg.EndPos;
                        if (anchorEnd != null)
                            if (NavMath.SegmentsCross(anchorStart,
                                anchorEnd, starLeg.StartPos,
                                starLeg.EndPos))
                                continue;
                    }

                    // Consider turn to bound for final ESP fix
                    if (anchorType == P2AEnums.ESPAnchorType.TurnToBase)
                    {
                        var turnLimit = maxBaseTurn; // Turn to threshlod
                        // The bearing from the intersection to the anchor must stay within
                        // maxBaseTurn of the reciprocal final. With a final of 090 the reciprocal
                        // is 270, so a bearing of 300 differs by 30 and is skipped when
                        // maxBaseTurn is below 30.
                        if (Math.Abs(
                                Geo.NormalizeInterceptAngle(intersect.BearingToTrue(anchorPos) - reciprocalFinal)) >
                            turnLimit)
                            continue;
                    }

                    // This distance decides which of the range branches below applies.
                    var distanceToAnchor =
                        intersect.DistanceTo(anchorPos);

                    // Too-far points are skipped except for TurnToBase anchors or once radial
                    // reaches the sweep's upper edge; those fall through to the course check
                    // further down.
                    if (
                        // Available space too long
                        distanceToAnchor > rangeTriablePath2
                        && anchorType != P2AEnums.ESPAnchorType.TurnToBase
                        && radial < anchorReciprocal + searchWidth)
                    {
                        // Consider STAR only works for vectored final or inbound fix close to final runway (for visual)
                        continue;
                    }
                    else if (distanceToAnchor < rangeTriablePath)
                    {
                        // Test wheter the ESP fix crosses the airport, then "flip" to outbound using normal last STAR fix
                        var espPos = NavMath.SegmentIntersectionWithInfinite(starLeg,
                            anchorLeg.StartPos,
                            NavMath.Normalize360(anchorLeg.TrackTrue + 180));

                        // espPos projects the anchor leg's reciprocal track from its start onto
                        // the STAR leg. When that misses, control falls through to the course
                        // check.
                        if (espPos != null)
                        {
                            // A nonzero side result triggers the attempt to move the fix back
                            // along the STAR leg.
                            var airportSide =
                                NavMath.SegmentPassesAirportLeftOrRight(starLeg.StartPos,
                                    espPos, espContext.FltPlan.DestinationAirport.Position,
                                    0.1);

                            if (airportSide != 0) // if not passing on airport
                            {
                                // Flip ESP fix around
                                var flippedPos = Geo.GetLatLonOfRadialDistanceNM(starLeg.EndPos,
                                    NavMath.Normalize360(starLeg.TrackTrue + 180),
                                    espContext.VectorLegDistanceNm * 2);

                                // The flipped point lies twice VectorLegDistanceNm behind the STAR
                                // leg end, along its reciprocal track; with 5 NM it is 10 NM back.
                                if (flippedPos != null)
                                {
                                    var bearingToAnchor =
                                        flippedPos.BearingToTrue(anchorPos);
                                    // The flipped point is kept only if its bearing to the anchor
                                    // is within searchWidth of the STAR track and it lies more
                                    // than half a vector leg from the anchor. Otherwise the track
                                    // check on espPos below still applies.
                                    if (Math.Abs(Geo.TurnToBearingDegrees(starLeg.TrackTrue,
                                            bearingToAnchor)) < searchWidth)
                                        if (flippedPos.DistanceTo(anchorPos) >
                                            espContext.VectorLegDistanceNm / 2)
                                            return new Wpt
                                            {
                                                Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), Position = flippedPos,
                                                Track = starLeg.TrackMagnetic
                                            };
                                }
                            }

                            // Check wheter fix has correct track
                            if (Math.Abs(
                                    Geo.TurnToBearingDegrees(starLeg.TrackTrue, anchorLeg.TrackTrue)) <=
                                maxTrackDiff)
                                return new Wpt
                                {
                                    Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), Position = espPos,
                                    Track = starLeg.TrackMagnetic
                                };
                        }
                    }

                    // Final acceptance test, reached by in-range points, too-far points that were
                    // not skipped, and too-close points that were not returned above.
                    if (Math.Abs(Geo.NormalizeInterceptAngle(intersect.BearingToTrue(anchorPos) - anchorCourse)) <=
                        maxTrackDiff)
                    {
                        // The above does not take track direction into account, just checks wheter the intersect falls between
                        // track start and inbound course. Make sure the track is going in the right direction

                        if (
                            Math.Abs(
                                Geo.GetTurnToCourseDegrees(starLeg.TrackTrue,
                                    intersect.BearingToTrue(anchorPos))) > 90)
                        {
                            // Track wrong direction, flip the intersect
                            var flippedIntersect =
                                FindIntersectTowardLeg(starLeg, anchorLeg, 90);

                            // If no flipped intersection is found, the original intersection is
                            // returned unchanged.
                            if (flippedIntersect != null)
                                intersect = flippedIntersect;
                        }

                        // The fix carries the STAR leg's magnetic track, not the anchor leg's.
                        return new Wpt
                        {
                            Identifier = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1750), Position = intersect,
                            Track = starLeg.TrackMagnetic
                        };
                    }
                }
            }

            // Could not build tirable path
            return null;
        }

        /// <summary>
        /// Tries offsets from maxAngle down to 0 in 5-degree steps, so a maxAngle of 90 gives 19
        /// tries. Each candidate course is checked against firstTrack and then intersected with the
        /// first leg's track. The first intersection within TrackDistance plus 0.01 of the first
        /// leg's end is returned.
        /// </summary>
        public static GeoPoint FindIntersectTowardLeg(FPLeg firstLeg,
            FPLeg secondLeg, double maxAngle)
        {
            if (firstLeg == null || secondLeg == null) return null;

            var firstTrack = firstLeg.TrackTrue;
            var secondTrack = secondLeg.TrackTrue;
            // turnSign is +1 when the second leg's reciprocal is clockwise of firstTrack or equal
            // to it. For first 000 and second 090, the reciprocal 270 normalizes to -90, giving
            // -1.
            var turnSign =
                NavMath.Normalize180(NavMath.Normalize360(secondTrack + 180) - firstTrack) >= 0 ? 1 : -1;

            for (var angle = maxAngle; angle >= 0; angle -= 5)
            {
                // The offset is applied against turnSign, so with -1 and an angle of 30 the course
                // is secondTrack plus 30.
                var course = NavMath.Normalize360(secondTrack + turnSign * -angle);

                if (Math.Abs(Geo.TurnToBearingDegrees(firstTrack, course)) <= maxAngle)
                {
                    // The second leg's radial runs on the reverse of the candidate course.
                    var intersection = Geo.GetIntersectionOfRadialsDeg(firstLeg.StartPos,
                        firstTrack,
                        secondLeg.StartPos, NavMath.Normalize360(course + 180));

                    // The 0.01 margin lets a point at the far end of the leg pass despite
                    // rounding.
                    if (intersection != null)
                        if (intersection.DistanceTo(firstLeg.EndPos) <=
                            firstLeg.TrackDistance + 0.01)
                            return intersection;
                }
            }

            return null; // No intersection found
        }


        /// <summary>
        /// Steps the angle the same way, but offsets from the second leg's reciprocal toward
        /// turnSign and uses that course directly. There is no prefilter on the angle to
        /// firstTrack, and positions come from the legs' start and end waypoints.
        /// </summary>
        public static GeoPoint FindIntersectFromReciprocal(FPLeg firstLeg,
            FPLeg secondLeg, double maxAngle)
        {
            if (firstLeg == null || secondLeg == null) return null;

            var firstTrack = firstLeg.TrackTrue;
            var secondReciprocal = NavMath.Normalize360(secondLeg.TrackTrue + 180);
            var turnSign =
                NavMath.Normalize180(secondReciprocal - firstTrack) >= 0 ? 1 : -1;
            var angle = maxAngle;

            GeoPoint intersection = null;

            while (angle >= 0)
            {
                var course = NavMath.Normalize360(secondReciprocal + turnSign * angle);
                intersection = Geo.GetIntersectionOfRadialsDeg(firstLeg.StartWpt.Position, firstTrack,
                    secondLeg.StartWpt.Position, course);

                if (intersection != null)
                    if (intersection.DistanceTo(firstLeg.EndWpt.Position) <= firstLeg.TrackDistance + 0.01)
                        return intersection;
                // A maxAngle that is not a multiple of 5 never reaches 0; a value of 12 tries 12,
                // 7 and 2 only.
                angle -= 5;
            }

            return null; // No intersection found
        }
    }
}
