/*
 * Turns a list of ARINC 424 procedure legs for one airport into a chained list of Wpt route
 * points. Along the way it adds generated turn arcs, DME and radius arcs, procedure turns, holding
 * patterns and estimated altitude or distance terminations. BuildProcedureRoute walks the legs in
 * order and switches on each leg type. Each case reads the last point already in the working list
 * m_Route, computes new positions with the Geo and NavMath helpers, and appends either through
 * AddWptToProc, which drops far-off points and links each point to the one before it, or through
 * AddRange, which appends without those steps. Speeds and climb rates come from DataMgr, and
 * magnetic variation comes from the airport held in m_OwnerApt for the length of one build. A
 * final pass recomputes distances, fills missing tracks and relinks neighbours, then returns the
 * same list object that Dispose clears.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Holds the state of one build. Both fields are overwritten at the start of every non-empty
    /// BuildProcedureRoute call, so two builds running on one instance at the same time would share
    /// them.
    /// </summary>
    public class ProcedureRoute : IDisposable
    {
        /// <summary>
        /// Airport for the current build. Its MagVariation is added to magnetic courses in almost
        /// every leg case, and its Position bounds the 500 distance test in AddWptToProc.
        /// </summary>
        private Airport m_OwnerApt;
        /// <summary>
        /// Working route. Each leg case reads its last point as the start of the next leg, and this
        /// same list object is what BuildProcedureRoute returns and what Dispose clears.
        /// </summary>
        private List<Wpt> m_Route = new List<Wpt>();

        /// <summary>
        /// Appends one point and, when a previous non-null point exists, chains it: it sets the
        /// PreviousWaypoint and NextWaypoint links, a bearing from the previous point unless
        /// IsTrackFixed, and TrackDistance. The point is silently dropped when its Position is
        /// null, when it lies more than 250 DistanceTo units from the last point, or when it lies
        /// more than 500 from the owner airport. The very first point, or one that follows a null
        /// entry, skips all of these tests and is added as is.
        /// </summary>
        private void AddWptToProc(Wpt wpt)
        {
            if (m_Route.Count > 0)
            {
                if (m_Route.Last() != null)
                {
                    // The null-position test comes first, so short-circuiting keeps wpt.Position
                    // from being dereferenced when it is null. The airport distance test is
                    // skipped when m_OwnerApt is null.
                    if (wpt.Position == null || wpt.Position.DistanceTo(m_Route.Last().Position) > 250 || (m_OwnerApt != null && m_OwnerApt.Position.DistanceTo(wpt.Position) > 500))
                        return;

                    wpt.PreviousWaypoint = m_Route.Last();
                    wpt.PreviousWaypoint.NextWaypoint = wpt;
                    // A Wpt built with a fixed track keeps it. Every other point gets the magnetic
                    // bearing from the previous point, computed with the airport's variation.
                    if (!wpt.IsTrackFixed)
                        wpt.Track = wpt.PreviousWaypoint.Position.BearingToMag(wpt.Position, m_OwnerApt.MagVariation);
                    wpt.TrackDistance = wpt.PreviousWaypoint.Position.DistanceTo(wpt.Position);
                }
            }
            // Reached both by a chained point and by a first point, which is added with no test at
            // all.
            m_Route.Add(wpt);
        }

        /// <summary>
        /// Feeds a batch through AddWptToProc one point at a time. Each arc point is therefore
        /// chained to the one before it and can be dropped by the same distance tests, unlike the
        /// m_Route.AddRange calls used in several cases.
        /// </summary>
        private void AddWayPointsToProc(IEnumerable<Wpt> newWayPoints)
        {
            foreach (Wpt wp in newWayPoints)
                AddWptToProc(wp);
        }

        /// <summary>
        /// Builds the route for one procedure. apt supplies variation, elevation, runways and
        /// position. ownerType selects the climb speed for a SID and the approach speed otherwise.
        /// owner is read only by the hold cases, as an ApproachTransition or an Approach. The legs
        /// list is changed in place: null entries are removed and some legs receive a computed
        /// MagCourse.
        /// </summary>
        public List<Wpt> BuildProcedureRoute(List<TERPLeg> legs, Airport apt, WptOwnerType ownerType, object owner = null)
        {
            // Null or empty input returns a fresh empty list and leaves m_OwnerApt and m_Route
            // from any earlier build untouched.
            if (legs == null || legs.Count < 1)
                return new List<Wpt>();

                m_OwnerApt = apt;
                // Creates a new list instead of calling Clear, so a route returned by an earlier
                // build on this instance is not emptied by this one.
                m_Route = new List<Wpt>();
                // Both speeds fall back to 220 when DataMgr.userAcft has no profile. Every case
                // that needs a speed picks climbSpd for a SID owner and grndSpeed otherwise.
                int grndSpeed = DataMgr.userAcft.acftProfile != null  ? DataMgr.userAcft.acftProfile.ApprTAS : 220;
                int climbSpd = DataMgr.userAcft.acftProfile != null ? DataMgr.userAcft.acftProfile.ClimbTAS : 220;
                int climbRate = DataMgr.GPSFltPlan.ClimbRate;
                int descentRate = DataMgr.GPSFltPlan.DescentRate;
                // A zero climb rate is replaced by 1.5 times the descent rate, so 800 becomes
                // 1200. The distance estimates in the CA, FA and VA cases divide by climbRate.
                if(climbRate == 0)
                {
                    climbRate = (int)(descentRate * 1.5);
                }

                // A single try covers the whole leg loop. An exception from any case other than
                // VA, which has its own catch, ends the loop. The points added so far still go
                // through the final pass and are returned.
                try
                {
                    // RemoveAll mutates the caller's list, so the indexes i - 1, i + 1 and the
                    // IndexOf lookups below all refer to the list with nulls removed.
                    int r = legs.RemoveAll(p => p == null);
                    for (int i = 0; i < legs.Count(); i++)
                    {
                    var leg = legs[i];

                    // Each case reads m_Route.Last() as its start point and appends zero or more
                    // points. A break anywhere inside a case, even deep inside an if, leaves only
                    // the switch, so the loop moves on to the next leg.
                    switch (leg.Type)
                    {
                        #region "IF - Initial Fix"

                        case ARINC424LegType.IF_InitialFix:

                            //-- Add Initial Fix fix to list of waypoints
                            if (leg.Position != null)
                            {
                                // An Initial Fix is added only when it has a non-null, non-empty
                                // position; otherwise the leg contributes nothing.
                                if (!leg.Position.IsEmpty)
                                    AddWptToProc(new Wpt(leg, m_OwnerApt.MagVariation));
                            }

                            break;
                        #endregion

                        #region "TF - Track To a Fix"
                        // Track to a fix. For the first leg the fix is added as is. Later legs
                        // need a start point to measure the new bearing and test for a turn.
                        // Without one, the break skips the leg entirely, because the add sits
                        // after this block.
                        case ARINC424LegType.TF_TrackToFix:
                            {
                                    var newWpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                if (i > 0)
                                {
                                    var prevLeg = legs[i - 1];

                                    GeoPoint ptOBStartPos = null;

                                    // The start point here is taken first from the previous leg's
                                    // own position, then from the last route point. The DF case
                                    // below uses the opposite order.
                                    if (prevLeg.Position != null)
                                    {
                                        if (!prevLeg.Position.IsEmpty)
                                            ptOBStartPos = prevLeg.Position;
                                    }

                                    if (ptOBStartPos == null)
                                    {
                                        if (m_Route.Count > 0)
                                        {
                                            if (m_Route.Last().Position != null)
                                            {
                                                if (!m_Route.Last().Position.IsEmpty)
                                                    ptOBStartPos = m_Route.Last().Position;
                                            }
                                        }
                                    }

                                    if (ptOBStartPos == null)
                                    {
                                        break;
                                    }

                                    // newBearing runs from the start point to this fix. It becomes
                                    // the fix's Track and feeds the 120 degree turn test.
                                    var newBearing = Geo.GetMagneticCourseDegrees(ptOBStartPos, leg.Position, m_OwnerApt.MagVariation);
                                    // A previous leg with no course gets one computed from the leg
                                    // two back to the start point. That value is written back into
                                    // the caller's TERPLeg. The backfill is skipped when the
                                    // previous leg's type is 4.
                                    if (prevLeg.MagCourse == null || prevLeg.MagCourse == 0)
                                    {
                                        if (i > 1)
                                        {
                                            if (!legs[i - 2].Position.IsEmpty)
                                            {
                                                if (prevLeg.type != 4)
                                                    prevLeg.MagCourse = (int)Geo.GetMagneticCourseDegrees(legs[i - 2].Position, ptOBStartPos, m_OwnerApt.MagVariation);
                                            }
                                        }
                                    }

                                    // The i > 1 condition keeps the turn test off the second leg
                                    // even when its predecessor carries a course.
                                    if (prevLeg.MagCourse != null && !(prevLeg.MagCourse == 0) && i > 1)
                                    {
                                        // Only turns sharper than 120 degrees, judged by the
                                        // absolute value TurnToBearingDegrees returns, get an arc.
                                        // A 150 degree reversal is drawn; a 90 degree turn is not.
                                        if (Math.Abs(Geo.TurnToBearingDegrees((float)prevLeg.MagCourse, (float)newBearing)) > 120)
                                        {
                                            int GroundSpeedHW = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                                            // GetTurnArc receives the previous course and the new
                                            // bearing as ints, the leg's own turn direction and 3
                                            // degrees per second. It returns an empty list when
                                            // the course is 0 or the start is missing, and then
                                            // nothing extra is added.
                                            var arc = GetTurnArc(leg, (int)prevLeg.MagCourse, ptOBStartPos, newBearing, (TurnDirection)leg.TurnDirection, GroundSpeedHW, m_OwnerApt.MagVariation, 3);
                                            AddWayPointsToProc(arc);
                                        }
                                    }

                                    newWpt.Track = newBearing;
                                }

                                AddWptToProc(newWpt);
                            }

                            break;
                        #endregion

                        #region "DF - Direct to a Fix"
                        // Direct to a fix. The fix itself is added at the end unless one of the
                        // breaks below fires. For the first leg it is added with no turn check.
                        case ARINC424LegType.DF_DirectToFix:
                            {
                            if (i > 0)
                                {
                                    // Here the last route point comes first as the start, with the
                                    // previous leg's position as the fallback.
                                    GeoPoint ptOBStartPos = null;

                                    if (m_Route.Count > 0 && m_Route.Last().Position != null)
                                    {
                                        if (!m_Route.Last().Position.IsEmpty)
                                            ptOBStartPos = m_Route.Last().Position;
                                    }

                                    TERPLeg prevLeg = null;

                                    if (i > 0)
                                    {
                                        if (legs.Count > i - 1)
                                        {
                                            prevLeg = legs[i - 1];

                                            if (prevLeg == null)
                                                break;

                                            if (ptOBStartPos == null)
                                            {
                                                if (prevLeg.Position != null)
                                                {
                                                    if (!prevLeg.Position.IsEmpty)
                                                        ptOBStartPos = prevLeg.Position;
                                                }
                                            }
                                        }
                                    }

                                        // A missing previous leg or start point drops this DF leg,
                                        // its fix included.
                                        if (prevLeg == null || ptOBStartPos == null)
                                        break;

                                    // This is a magnetic course, like prevLeg.MagCourse.
                                    // The difference between them feeds the 90 degree test below.
                                    var newBearing = Geo.GetMagneticCourseDegrees(ptOBStartPos, leg.Position, m_OwnerApt.MagVariation);
                                    // Same backfill as in the TF case, but without the type 4
                                    // exclusion, and it also requires a non-empty start.
                                    if (prevLeg.MagCourse == null || prevLeg.MagCourse == 0)
                                    {
                                        if (i > 1)
                                        {
                                            if (!ptOBStartPos.IsEmpty)
                                            {
                                                if (!legs[i - 2].Position.IsEmpty)
                                                    prevLeg.MagCourse = (int)Geo.GetMagneticCourseDegrees(legs[i - 2].Position, ptOBStartPos, m_OwnerApt.MagVariation);
                                            }
                                        }
                                    }

                                    // There is no i > 1 condition here, unlike TF, so the second
                                    // leg can get a turn arc when its predecessor has a course. A
                                    // course of 0 passes this check, but GetTurnArc returns no
                                    // points for it.
                                    if (prevLeg.MagCourse != null)
                                    {
                                        if (Math.Abs(Geo.TurnToBearingDegrees((float)prevLeg.MagCourse, (float)newBearing)) > 90)
                                        {
                                            GeoPoint arcStartPos = null;

                                            if (ptOBStartPos != null || !ptOBStartPos.IsEmpty)
                                                arcStartPos = ptOBStartPos;
                                            else
                                                if (m_Route.Count > 0)
                                            {
                                                if (m_Route.Last().Position != null)
                                                {
                                                    if (!m_Route.Last().Position.IsEmpty)
                                                        arcStartPos = m_Route.Last().Position;
                                                }
                                            }

                                            if (arcStartPos != null)
                                            {
                                                // turnBeginPosition holds the speed passed to
                                                // GetTurnArc: the climb speed for a SID, otherwise
                                                // the approach speed.
                                                var turnBeginPosition = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                                                //Build an arc from prevLeg.Position->leg.Position
                                                List<Wpt> arc = GetTurnArc(leg, (int)prevLeg.MagCourse, arcStartPos, newBearing, (TurnDirection)leg.TurnDirection, turnBeginPosition, m_OwnerApt.MagVariation, 3);

                                                if (arc.Count > 0)
                                                    arc.Last().TrackDistance = arc.Sum(p => p.TrackDistance);
                                                AddWayPointsToProc(arc);

                                                }
                                            }
                                        }
                                    }

                                AddWptToProc(new Wpt(leg, m_OwnerApt.MagVariation));
                            }
                            break;
                        #endregion

                        #region "AF - Arc to a Fix"
                        // Arc to a fix around a nav fix. The center comes from DataMgr.GetNavFix
                        // by NavaidNavFixId, and the arc runs from the last route point to the
                        // leg's position at radius WPDistance. m_Route.Last() needs a non-empty
                        // route; on an empty one it throws, and the outer catch ends the build.
                        case ARINC424LegType.AF_ArcToFix_DMEArc:
                            {
                            var distToCenterFixDme = leg.NavaidNavFixId;

                            var centerFix = DataMgr.GetNavFix((uint)distToCenterFixDme);

                            // Uses three points, the center fix's own MagVar and the leg's
                            // TurnDirection. The nullable Value reads throw on a missing value,
                            // which also lands in the outer catch.
                            var arcWpts = GetDMEArcRoute(leg, centerFix.Position, m_Route.Last().Position, leg.Position, leg.TurnDirection.Value, (float)leg.WPDistance.Value, 3, centerFix.MagVar.Value);
                            AddWayPointsToProc(arcWpts);
                            AddWptToProc(new Wpt(leg, m_OwnerApt.MagVariation));
                            // After the fix is added, its TrackDistance is replaced by the sum of
                            // the arc points' TrackDistance, which AddWptToProc set from each
                            // point's predecessor. The first term is therefore the gap from the
                            // prior route point to the arc start. The final pass leaves this sum
                            // alone because the point before the fix is an arc segment.
                            m_Route.Last().TrackDistance = arcWpts.Sum(p => p.TrackDistance);
                            }
                            break;
                        #endregion

                        #region "RF - Radius to a Fix"
                        // Radius to a fix. The arc is centred on ArcCenterFixId. Its start and end
                        // are the true bearings from the center to the last route point and to the
                        // leg's position, and its radius is the center-to-fix distance. No
                        // separate fix point is added; the arc's last point takes that role.
                        case ARINC424LegType.RF_RadiusToFix:
                            {
                            var arcCenterFixId = leg.ArcCenterFixId;

                            var centerFixRF = DataMgr.GetNavFix((uint)arcCenterFixId);
                            var lastWpt = m_Route.Last();
                            var OBCourse = centerFixRF.Position.BearingToTrue(lastWpt.Position);
                            var IBCourse = centerFixRF.Position.BearingToTrue(leg.Position);
                            var lat_lon_dist = centerFixRF.Position.DistanceTo(leg.Position);

                            // Four arc points, using the center fix's MagVar.
                            var radiusTurnWpts = GetRadiusRouteArc(leg, centerFixRF.Position, OBCourse, IBCourse, leg.TurnDirection.Value, lat_lon_dist, 4, (double)centerFixRF.MagVar);

                            AddWayPointsToProc(radiusTurnWpts);

                            // Naming the last arc point and clearing isArcSeg turns it into a
                            // normal route point. The final pass then measures the next point's
                            // distance and track from it.
                            if (!string.IsNullOrEmpty(leg.Identifier))
                            {
                                m_Route.Last().Identifier = leg.Identifier;
                                m_Route.Last().isArcSeg = false;
                                m_Route.Last().ViaType = RouteVia.viaApproach;
                            }
                            }
                            break;
                        #endregion

                        #region "CA - Course to Altitude"
                        // Course to an altitude. A synthetic point is placed along the leg's
                        // course at the distance needed to climb from the last point's altitude.
                        // Both an empty route and an empty last position drop the leg.
                        case ARINC424LegType.CA_CourseToAlt:
                            {
                            if (m_Route.Count == 0)
                                break;

                            if (m_Route.Last().Position.IsEmpty)
                                break;

                            Int64 fixAlt = m_Route.Last().TopAltitude;

                            int GroundSpeedCA = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                            // When the last point has no top altitude, half the target altitude is
                            // assumed if the route has two or more points. With only one point,
                            // the climb starts from 0.
                            if (fixAlt == 0)
                                if (m_Route.Count > 1)
                                    fixAlt = leg.FirstAltitude.Value / 2;

                            // Minutes of climb times speed over 60 gives the distance. For
                            // example, 2000 of climb at a climbRate of 1000 and speed 220 gives 2
                            // * 220 / 60 = 7.33.
                            var estDistanceCA = (float)(leg.FirstAltitude.Value - fixAlt) / (float)climbRate * GroundSpeedCA / 60;
                            var ptCAStartPos = m_Route.Last().Position;

                            // Adds the airport variation to the course. Adding 360 before the
                            // modulo keeps negative sums in 0..359, so 10 + (-15) + 360 gives 355.
                            var newPos = Geo.GetLatLonOfRadialDistanceNM(ptCAStartPos, (int)(leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, (float)estDistanceCA);

                            var caWpt = new Wpt(leg, m_OwnerApt.MagVariation);
                            caWpt.Position = newPos;
                            caWpt.TargetAltitude = (int)leg.FirstAltitude.Value;
                            // The name is "#@" plus the altitude, the same form the FA case uses.
                            caWpt.Identifier = "#@" + leg.FirstAltitude.ToString();
                            caWpt.Track = (int)leg.MagCourse.Value;

                            AddWptToProc(caWpt);
                            }
                            break;
                        #endregion

                        #region "CD - Course to a DME Distance"
                        // Course to a DME distance. The leg is skipped entirely right after a CF
                        // leg. Otherwise three ways to place the point are tried in order, and the
                        // leg adds nothing unless the chosen way yields a point whose IsEmpty is
                        // false.
                        case ARINC424LegType.CD_CourseToDMEDistance:
                            {
                            if (m_Route.Count > 0)
                            {
                                if (m_Route.Last().Leg.Type == ARINC424LegType.CF_CourseToFix)
                                    break;
                            }

                            GeoPoint newPtCD = new GeoPoint(0, 0);
                            // navFixCD supplies the variation for the first two ways and the
                            // default name of the point.
                            var navFixCD = DataMgr.GetNavFix((uint)leg.NavaidNavFixId);

                            // First way: from the nav fix along WptBearing plus its variation plus
                            // 180, at DistanceNM. A bearing of 90 with variation 5 gives 275.
                            if (leg.WptBearing > 0)
                            {
                                    newPtCD = Geo.GetLatLonOfRadialDistanceNM(navFixCD.Position, (uint)(leg.WptBearing + navFixCD.MagVar + 180) % 360, (float)leg.DistanceNM);
                            }
                            else if (leg.MagCourse > 0 && m_Route.Count > 0 && m_Route.Last().Position != null && !m_Route.Last().Position.IsEmpty)
                            {
                                var arcStartPosR = m_Route.Last().Position;
                                // Second way: from the last route point along the leg's course
                                // plus the nav fix's variation, at DistanceNM.
                                newPtCD = Geo.GetLatLonOfRadialDistanceNM(arcStartPosR, (double)(leg.MagCourse + navFixCD.MagVar + 360) % 360, (double)leg.DistanceNM);
                            }
                            else if (leg.MagCourse > 0 && leg.NavaidNavFixId > 0 && leg.DistanceNM > 0)
                            {
                                // Third way: the nav fix found by Id in DataMgr.NavFixes, along
                                // the course, at DistanceNM. If no fix is found the point stays
                                // unset.
                                var navFix = DataMgr.NavFixes.Where(n => n.Id == leg.NavaidNavFixId).FirstOrDefault();

                                if (navFix != null)
                                {
                                    newPtCD = Geo.GetLatLonOfRadialDistanceNM(navFix.Position, (double)(leg.MagCourse + navFix.MagVar + 360) % 360, (double)leg.DistanceNM);
                                }
                            }

                            if (!newPtCD.IsEmpty)
                            {
                                var cdWpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                cdWpt.Position = newPtCD;
                                // Only a point without its own Identifier gets the name built from
                                // the nav fix identifier, Utilities.Space, "#" and the distance.
                                if (string.IsNullOrEmpty(cdWpt.Identifier))
                                {
                                    cdWpt.Identifier = navFixCD.Identifier + Utilities.Space + "#" + leg.DistanceNM.ToString();
                                }
                                // A null or zero course leaves Track to the Wpt constructor and
                                // AddWptToProc.
                                if (leg.MagCourse != null)
                                {
                                    if (leg.MagCourse != 0)
                                    {
                                        cdWpt.Track = (int)leg.MagCourse;
                                    }
                                }
                                AddWptToProc(cdWpt);
                            }
                            }
                            break;
                        #endregion

                        #region "CF - Course to a Fix"
                        // Course to a fix, handled by one of three paths. The direct path adds the
                        // fix with its course as the track. The Tag path draws a turn from the
                        // previous leg's course. The short-leg path builds a turn around the point
                        // where the perpendiculars of the two courses cross. If none applies, the
                        // leg adds nothing.
                        case ARINC424LegType.CF_CourseToFix:
                            {
                            bool addedTurn = false;
                            // The direct path runs for the first route point or when the turn
                            // direction is Shortest. A missing or empty position leaves addedTurn
                            // false and falls through to the other paths.
                            if (m_Route.Count == 0 || leg.TurnDirection == TurnDirection.Shortest)
                            {
                                if (leg.Position != null)
                                {
                                    if (!leg.Position.IsEmpty)
                                    {
                                        var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                        wpt.Track = (int)leg.MagCourse.Value;
                                        if (m_Route.Count > 0)
                                        {
                                            if (m_Route.Last().Position != null)
                                            {
                                                if (!m_Route.Last().Position.IsEmpty)
                                                {
                                                    wpt.TrackDistance = m_Route.Last().Position.DistanceTo(wpt.Position);
                                                }
                                            }
                                        }
                                        AddWptToProc(wpt);
                                        addedTurn = true;
                                    }
                                }
                            }

                            // TurnDirection values above Shortest are the explicit turns. The Tag
                            // path needs one of them and a last point whose Tag is a TERPLeg.
                            if (!addedTurn && m_Route.Count > 0)
                            {
                                    //a turn is required between legs
                                    if (m_Route.Last().Tag is TERPLeg && leg.TurnDirection > TurnDirection.Shortest)
                                    {
                                            // The previous leg comes from the last point's Tag
                                            // rather than from legs[i - 1], so it is the leg that
                                            // produced that point.
                                            var prevLeg = (TERPLeg)m_Route.Last().Tag;

                                            //if OB Course is missing, try to use track
                                            int OBCourse = (int)(prevLeg.MagCourse > 0 ? prevLeg.MagCourse : m_Route.Last().Track);
                                            // ptDMEDist is the last route point, where the turn
                                            // starts.
                                            var ptDMEDist = m_Route.Last().Position;

                                            // The turn radius uses the approach speed at 3 degrees
                                            // per second, with the earlier fallback to 220 when no
                                            // aircraft profile is set.
                                            var TurnRadius = Geo.TurnRadiusNM(grndSpeed, 3);

                                            var turnPoint = NavMath.ComputeTurnToPoint(ptDMEDist, OBCourse, leg.MagCourse.Value, leg.TurnDirection.Value, TurnRadius);

                                            List<Wpt> arc = null;

                                            // No arc is drawn when the resulting course is not
                                            // positive, but the fix is still added below.
                                            if (OBCourse > 0)
                                            {
                                                // Turns under 140 degrees in the stated direction go
                                                // through GetTurnArc at the climb speed. Larger
                                                // turns use the center-and-course BuildTurnArc
                                                // overload with the radius computed above.
                                                if (Math.Abs(Geo.TurnToBearingDegrees(OBCourse, (int)leg.MagCourse.Value, leg.TurnDirection.Value)) < 140)
                                                {
                                                    arc = GetTurnArc(prevLeg, (int)(OBCourse + m_OwnerApt.MagVariation + 360) % 360, ptDMEDist, (int)(leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, leg.TurnDirection.Value, climbSpd, (float)m_OwnerApt.MagVariation, 3);
                                                }
                                                else
                                                {
                                                    arc = BuildTurnArc(prevLeg, ptDMEDist, Geo.NormalizeBearing(OBCourse + m_OwnerApt.MagVariation), Geo.NormalizeBearing(leg.MagCourse.Value + m_OwnerApt.MagVariation), leg.TurnDirection.Value, TurnRadius, 3, m_OwnerApt.MagVariation);
                                                }

                                                // AddRange bypasses AddWptToProc, so these arc
                                                // points are neither distance-checked nor linked
                                                // here. The final pass links only those whose
                                                // predecessor is not an arc segment.
                                                m_Route.AddRange(arc);
                                            }

                                            AddWptToProc(new Wpt(leg.Position, leg.Identifier, leg, m_OwnerApt.MagVariation));
                                    }
                                    else if (m_Route.Last().Position.DistanceTo(leg.Position) < AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance * 2)
                                    {
                                        //use the intersection of the lines perpendicular to each prev and current leg.
                                        //this creates a turn point that is not on the normal radius.
                                        List<Wpt> arc = null;

                                        // Short-leg path, used when the last point lies within
                                        // twice the current profile's VectorLegDistance of the
                                        // fix.
                                        GeoPoint newPos = null;
                                        //find intersection
                                        GeoPoint ptOBStartPos = m_Route.Last().Position;
                                        GeoPoint ptOBEndPos = leg.Position;
                                        // Half the straight distance between the two points is
                                        // used as the turn radius.
                                        var OBDist = ptOBStartPos.DistanceTo(ptOBEndPos) / 2;

                                        int OBHeading = m_Route.Last().Track;
                                        int IBHeading = (int)leg.MagCourse.Value;
                                        // The perpendiculars need both headings non-zero and an
                                        // explicit direction. Otherwise, or when the radials do
                                        // not intersect, newPos stays null and the midpoint is
                                        // used.
                                        if (OBHeading > 0 && IBHeading > 0)
                                        {
                                            if (leg.TurnDirection > TurnDirection.Shortest)
                                            {
                                                // Left turns use course + 270 and right turns course
                                                // + 90. For a left turn from 090 onto 180, radial
                                                // 000 from the start is intersected with radial 090
                                                // from the fix.
                                                if (leg.TurnDirection == TurnDirection.Left)
                                                    newPos = Geo.GetIntersectionOfRadialsDeg(ptOBStartPos, (OBHeading + 270) % 360, ptOBEndPos, (IBHeading + 270) % 360);
                                                else
                                                    newPos = Geo.GetIntersectionOfRadialsDeg(ptOBStartPos, (OBHeading + 90) % 360, ptOBEndPos, (IBHeading + 90) % 360);
                                            }
                                        }

                                        if (newPos == null)
                                            newPos = Geo.GetMidPoint(ptOBStartPos, ptOBEndPos);

                                        // Uses the three-point overload: the computed center, the
                                        // last point as start and the fix as end, with 3 passed as
                                        // the point count.
                                        arc = BuildTurnArc(leg, newPos, ptOBStartPos, ptOBEndPos, OBDist, leg.TurnDirection.Value, 3, m_OwnerApt.MagVariation);
                                        AddWayPointsToProc(arc);

                                        var wptCF = new Wpt(leg, m_OwnerApt.MagVariation);
                                        if (leg.MagCourse != null && leg.MagCourse != 0)
                                        {
                                            wptCF.Track = (int)leg.MagCourse.Value;
                                            // IsTrackFixed makes both AddWptToProc and the final
                                            // pass keep the leg course instead of a computed
                                            // bearing.
                                            wptCF.IsTrackFixed = true;
                                        }
                                        AddWptToProc(wptCF);
                                    }
                            }
                            }
                            break;
                        #endregion

                        #region "CR - Course to a Radial Intercept"

                        // Course to a radial. The point is where the leg's course from the last
                        // route point crosses the nav fix radial WptBearing, with both shifted by
                        // the nav fix's variation. If there is no intersection, no point is added.
                        case ARINC424LegType.CR_CourseToRadial:
                            {
                            if (m_Route.Count == 0)
                                break;

                            if (!m_Route.Last().Position.IsEmpty)
                            {
                                var navFixCR = DataMgr.GetNavFix((uint)leg.NavaidNavFixId);
                                var newPosCR = Geo.GetIntersectionOfRadialsDeg(m_Route.Last().Position.Latitude, m_Route.Last().Position.Longitude, (int)(leg.MagCourse + navFixCR.MagVar + 360) % 360, navFixCR.Position.Latitude, navFixCR.Position.Longitude, (int)(leg.WptBearing + navFixCR.MagVar + 360) % 360);
                                if (newPosCR != null && !newPosCR.IsEmpty)
                                {
                                    var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                    wpt.Position = newPosCR;
                                    if (string.IsNullOrEmpty(wpt.Identifier))
                                    {
                                        // The default name is the nav fix identifier, then
                                        // Utilities.No_Turn_Identifier, then the radial.
                                        wpt.Identifier = navFixCR.Identifier + Utilities.No_Turn_Identifier + leg.WptBearing.ToString();
                                    }
                                    AddWptToProc(wpt);
                                }
                            }
                            }
                            break;
                        #endregion

                        #region "CI - Course To An Intercept"

                        // Course to intercept the next leg, so the next leg must follow in legs.
                        // With no next leg, or a next leg without a course or a position, nothing
                        // is added.
                        case ARINC424LegType.CI_CourseToInterceptNextLeg:
                            {
                            if (m_Route.Count() == 0)
                                break;

                            if (m_Route.Last().Position.IsEmpty)
                                break;

                            int ciGrndSpd = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                            TERPLeg nextLeg = null;
                            //Have to find the next leg in the approach, get the OB bearing/position, and get a reasonable intercept
                            var currentLegIndex = legs.IndexOf(leg);
                            // IndexOf finds the first equal entry. A result of -1, or the last
                            // index, means there is no next leg.
                            if (currentLegIndex != -1)
                            {
                                if (currentLegIndex < legs.Count - 1)
                                {
                                    if (legs[currentLegIndex + 1] != null)
                                    {
                                        nextLeg = legs[currentLegIndex + 1];

                                        // Before an AF arc, the intercept is the start of that
                                        // arc: from the arc's nav fix along the next leg's course
                                        // plus the airport variation, at its WPDistance. That
                                        // point is added and the case ends.
                                        if (nextLeg.Type == ARINC424LegType.AF_ArcToFix_DMEArc)
                                        {
                                            if (nextLeg.NavaidNavFixId.HasValue && nextLeg.WptDistance > 0)
                                            {
                                                var arcStartFix = DataMgr.GetNavFix(nextLeg.NavaidNavFixId.Value).Position;
                                                var arcStartPos = Geo.GetLatLonOfRadialDistanceNM(arcStartFix, ((double)nextLeg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, (double)nextLeg.WPDistance.Value);
                                                var wpt = new Wpt(leg, m_OwnerApt.MagVariation) { Position = arcStartPos };
                                                wpt.Identifier = Utilities.No_Turn_Identifier;
                                                wpt.Name = Utilities.No_Turn_Identifier;
                                                wpt.Track = (int)leg.MagCourse.Value;
                                                AddWptToProc(wpt);
                                                break;
                                            }
                                        }

                                        if (nextLeg.MagCourse > 0)
                                        {
                                            if (nextLeg.Position != null)
                                            {
                                                if (!nextLeg.Position.IsEmpty)
                                                {
                                                    // The turn test only runs when the last point's Tag
                                                    // is a leg with a course.
                                                    if (m_Route.Last().Tag is TERPLeg && ((TERPLeg)m_Route.Last().Tag).MagCourse != null && Math.Abs(Geo.TurnToBearingDegrees((int)((TERPLeg)m_Route.Last().Tag).MagCourse.Value, (int)leg.MagCourse.Value)) > 100)
                                                    {
                                                        if (m_Route.Last().Tag is TERPLeg)
                                                        {
                                                            var prevLeg = (TERPLeg)m_Route.Last().Tag;

                                                            // The arc is drawn only when the previous leg has an
                                                            // explicit turn direction, and it turns in this
                                                            // leg's direction.
                                                            if (prevLeg.TurnDirection > TurnDirection.Shortest)
                                                            {
                                                                // The turn runs from the previous leg's course to
                                                                // this leg's course, both shifted by the variation,
                                                                // and starts at the last route point. prevLeg is the
                                                                // leg handed to the arc points.
                                                                var arc = GetTurnArc(prevLeg, (int)(prevLeg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, m_Route.Last().Position, (int)(leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, (TurnDirection)leg.TurnDirection, ciGrndSpd, m_OwnerApt.MagVariation, 3);
                                                                m_Route.AddRange(arc); //don't update trackdistance
                                                            }
                                                        }
                                                    }

                                                    GeoPoint intxPos;
                                                    // The intersection uses this course from the last
                                                    // point and the next leg's course through the next
                                                    // leg's fix.
                                                    intxPos = Geo.GetIntersectionOfRadialsDeg(m_Route.Last().Position, ((double)leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, nextLeg.Position, ((double)nextLeg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360);
                                                    // A missing intersection, or one more than 100
                                                    // DistanceTo units away, is replaced by a point 2 NM
                                                    // along this course from the last point.
                                                    if (intxPos == null || intxPos.DistanceTo(m_Route.Last().Position) > 100)
                                                        intxPos = Geo.GetLatLonOfRadialDistanceNM(m_Route.Last().Position, ((double)leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360, 2);

                                                    // The point carries No_Turn_Identifier as both its
                                                    // identifier and its name.
                                                    var newWptCI = new Wpt(leg, m_OwnerApt.MagVariation);
                                                    newWptCI.Position = intxPos;
                                                    newWptCI.Identifier = Utilities.No_Turn_Identifier;
                                                    newWptCI.Name = Utilities.No_Turn_Identifier;
                                                    newWptCI.Track = (int)leg.MagCourse.Value;

                                                    AddWptToProc(newWptCI);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            }
                            break;
                        #endregion

                        #region "FA - Course From a Fix To an Altitude"

                        // Course from a fix to an altitude. The projection starts at the last
                        // route point when it has a position, else at the leg's own position. The
                        // climb estimate runs only when the Wpt built from the leg has a missing
                        // or empty Position.
                        case ARINC424LegType.FA_CourseFromFixToAltitude:
                            {
                            GeoPoint initPtFM;
                            if (m_Route.Count > 0 && !m_Route.Last().Position.IsEmpty)
                            {
                                initPtFM = m_Route.Last().Position;
                            }
                            else
                            {
                                initPtFM = leg.Position;
                            }
                                
                            var newWptCA = new Wpt(leg, m_OwnerApt.MagVariation);
                            if (newWptCA.Position == null || newWptCA.Position.IsEmpty)
                            {
                                // The climb starts from the last point's TargetAltitude when that
                                // is positive, otherwise from the airport elevation. An empty
                                // route also starts from the elevation.
                                long curAltitude = 0;
                                if (m_Route.Count > 0)
                                {
                                    if (m_Route.Last().TargetAltitude > 0)
                                    {
                                        curAltitude = m_Route.Last().TargetAltitude;
                                    }
                                    else
                                    {
                                        curAltitude = (long)m_OwnerApt.Elevation.Value;
                                    }
                                }
                                else
                                {
                                    curAltitude = (long)m_OwnerApt.Elevation.Value;
                                }
                                Int64 needToClimb = leg.FirstAltitude.Value - curAltitude;

                                var currentPerfGndSpd = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                                // A positive leg speed caps the speed used, so 180 against 220
                                // gives 180.
                                if (leg.FirstSpeed > 0)
                                    currentPerfGndSpd = (int)Math.Min((long)leg.FirstSpeed, currentPerfGndSpd);

                                // Same estimate as CA in a different order: 2000 to climb at 1000
                                // is 2, divided by 60 is 0.033, and times 220 gives 7.33.
                                var estTotalTrack = ((double)needToClimb / (double)climbRate) / 60 * currentPerfGndSpd;

                                var newPosFA = Geo.GetLatLonOfRadialDistanceNM(initPtFM, (double)((int)(leg.MagCourse.Value + m_OwnerApt.MagVariation + 360) % 360), (float)estTotalTrack);

                                newWptCA.Position = newPosFA;
                                newWptCA.Identifier = "#@" + leg.FirstAltitude.ToString();
                            }

                            // TargetAltitude is set whether or not the position was estimated.
                            newWptCA.TargetAltitude = (int)leg.FirstAltitude.Value;

                            AddWptToProc(newWptCA);
                            }
                            break;
                        #endregion

                        #region "FC - Course From a Fix to a DISTANCE"

                        // Course from a fix to a distance. The fix is added first, then a second
                        // point projected from the fix Wpt's Position DistanceNM along the course
                        // plus the variation, named with the identifier, "#" and the distance.
                        case ARINC424LegType.FC_CourseFromFixToAlongTrackDistance:
                            {
                            var xfm1 = new Wpt(leg, m_OwnerApt.MagVariation);
                            AddWptToProc(xfm1);
                            GeoPoint ptCF = xfm1.Position;

                            var newPosFC = Geo.GetLatLonOfRadialDistanceNM(ptCF, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, (double)leg.DistanceNM);
                            var wptFC = new Wpt(newPosFC, leg.Identifier + "#" + leg.DistanceNM, leg, m_OwnerApt.MagVariation);
                            AddWptToProc(wptFC);
                            }
                            break;

                        #endregion

                        #region "FD - Course From a Fix to a DME DISTANCE"

                        // Course from a fix to a DME distance. It adds the same two points as FC,
                        // but projects from leg.Position directly and names the second point with
                        // "#FD".
                        case ARINC424LegType.FD_CourseFromFixToDMEDistance:
                            {
                            var wptFD = new Wpt(leg.Position, leg.Identifier, leg, m_OwnerApt.MagVariation);
                            AddWptToProc(wptFD);

                            var newPosFD = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, (float)leg.DistanceNM);
                            wptFD = new Wpt(newPosFD, leg.Identifier + "#FD" + leg.DistanceNM.ToString(), leg, m_OwnerApt.MagVariation);
                            wptFD.Position = newPosFD;
                            AddWptToProc(wptFD);
                            }
                            break;
                        #endregion

                        #region "FM - Course From A Fix to a Manual Termination"
                        // Manual termination from a fix. It applies only when the last route point
                        // has the leg's identifier. That point is flagged, and a second point for
                        // the leg copies its altitude constraint and altitude limits. Otherwise
                        // nothing is added.
                        case ARINC424LegType.FM_CourseFromFixToManualTermination:

                            if (m_Route.Count > 0)
                            {
                                if (m_Route.Last().Identifier == leg.Identifier)
                                {
                                    m_Route.Last().ManualTermination = true;
                                    m_Route.Last().ManTermCourse = leg.MagCourse;

                                    var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                    wpt.ManualTermination = true;
                                    wpt.ManTermCourse = leg.MagCourse;
                                    wpt.AltitudeConstraint = m_Route.Last().AltitudeConstraint;
                                    wpt.TopAltitude = m_Route.Last().TopAltitude;
                                    wpt.BottomAltitude = m_Route.Last().BottomAltitude;
                                    wpt.Tag = leg;
                                    AddWptToProc(wpt);
                                }
                            }
                            break;
                        #endregion

                        #region "VA - Heading To An Altitude"
                        // Heading to an altitude. For an empty route the estimate starts at a
                        // point on the runway; otherwise it starts at the last route point. This
                        // case has its own catch, so an exception drops only this leg and the loop
                        // continues.
                        case ARINC424LegType.VA_HeadingToAltitude:
                            try
                            {
                                GeoPoint initPt;
                                int useAlt;

                                if (m_Route.Count() == 0)
                                {
                                    useAlt = (int)m_OwnerApt.Elevation;

                                    if (ownerType == WptOwnerType.SID)
                                    {
                                        // The start point lies along the runway heading plus the
                                        // airport's magVar from the runway position, at Length *
                                        // 0.65 / 6000, so a length of 10000 gives about 1.08. The
                                        // altitude starts at the runway elevation.
                                        var RWPt = Geo.GetLatLonOfRadialDistanceNM(m_OwnerApt.IFRDepartureRunway.Position, (double)(m_OwnerApt.IFRDepartureRunway.RwyHeading + m_OwnerApt.magVar) % 360, (double)m_OwnerApt.IFRDepartureRunway.Length * 0.65 / 6000);
                                        initPt = RWPt;
                                        useAlt = (int)m_OwnerApt.IFRDepartureRunway.Elevation;
                                    }
                                    else
                                    {
                                        var RWPt = Geo.GetLatLonOfRadialDistanceNM(m_OwnerApt.IFRArrivalRunway.Position, (double)(m_OwnerApt.IFRArrivalRunway.RwyHeading + m_OwnerApt.magVar) % 360, (double)m_OwnerApt.IFRArrivalRunway.Length * 0.65 / 6000);
                                        initPt = RWPt;
                                        useAlt = (int)m_OwnerApt.IFRArrivalRunway.Elevation;
                                    }
                                }
                                else
                                {
                                    // An empty last position drops the leg. A break inside the try
                                    // still leaves only the switch.
                                    if (m_Route.Last().Position.IsEmpty)
                                        break;

                                    // The climb starts from the last point's TargetAltitude when
                                    // positive, otherwise from its TopAltitude.
                                    if (m_Route.Last().TargetAltitude > 0)
                                    {
                                        useAlt = m_Route.Last().TargetAltitude;
                                    }
                                    else
                                    {
                                        useAlt = m_Route.Last().TopAltitude;
                                    }

                                    initPt = m_Route.Last().Position;
                                }
                                var GSpeed = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                                // The climb time in hours, (alt - start) / climbRate / 60, has a
                                // floor of 0.01 and is multiplied by speed and 0.65.
                                var deltaAlt = (Math.Max((double)((int)leg.FirstAltitude.Value - useAlt) / climbRate / 60, 0.01)) * GSpeed * 0.65;
                                Wpt newWptVA = new Wpt(leg, m_OwnerApt.MagVariation);
                                // With 2000 to climb at 1000 and speed 220: 2000 / 1000 / 60 =
                                // 0.033, times 220, times 0.65 gives 4.77. The 0.01 floor sets a
                                // minimum of 0.01 * 220 * 0.65 = 1.43.
                                newWptVA.Position = Geo.GetLatLonOfRadialDistanceNM(initPt, ((double)leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, deltaAlt);

                                // The default name is "VA~" plus the altitude, used only when the
                                // constructor gave none.
                                if (string.IsNullOrEmpty(newWptVA.Identifier))
                                {
                                    newWptVA.Identifier = "VA~" + leg.FirstAltitude.ToString();
                                }
                                newWptVA.TargetAltitude = (int)leg.FirstAltitude.Value;
                                AddWptToProc(newWptVA);
                            }
                            catch(Exception ex)
                            {
                                ex.ToString();
                            }
                            break;
                        #endregion

                        #region "VD - Heading To A DME Distance"
                        // Heading to a DME distance. The leg is skipped after a CF leg or on an
                        // empty route. The point is placed along the leg's course from the last
                        // point, at the DME distance minus the last point's current distance from
                        // the nav fix.
                        case ARINC424LegType.VD_HeadingToDMEDistance:
                            {
                            if (m_Route.Count() > 0)
                            {
                                if (m_Route.Last().Leg.Type == ARINC424LegType.CF_CourseToFix)
                                    break;
                            }

                            GeoPoint newPtVD = new GeoPoint(0, 0);
                            var navFixVD = DataMgr.GetNavFix((uint)leg.NavaidNavFixId);
                            if (m_Route.Count() == 0)
                                break;
                            // The distance is at least 1. DME 10 with the last point 4 from the
                            // fix gives 6; with the last point 12 away, 10 - 12 = -2 becomes 1.
                            var nfDist = Math.Max(1, (double)leg.DistanceNM - m_Route.Last().Position.DistanceTo(navFixVD.Position));

                            // A zero or missing course leaves the point unset, so nothing is
                            // added.
                            if (leg.MagCourse > 0)
                            {
                                newPtVD = Geo.GetLatLonOfRadialDistanceNM(m_Route.Last().Position.Latitude, m_Route.Last().Position.Longitude, (uint)(leg.MagCourse + navFixVD.MagVar + 360) % 360, (float)nfDist);
                            }

                            if (!newPtVD.IsEmpty)
                            {
                                var vdWpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                vdWpt.Position = newPtVD;
                                if (string.IsNullOrEmpty(vdWpt.Identifier))
                                {
                                    vdWpt.Identifier = navFixVD.Identifier + Utilities.Space + "#" + leg.DistanceNM.ToString();
                                }
                                AddWptToProc(vdWpt);
                            }
                            }
                            break;

                        #endregion

                        #region "VR - Heading To a Radial Intercept"
                        // Heading to a radial. The last route point needs a position, and the new
                        // point sits where the heading crosses the nav fix radial.
                        case ARINC424LegType.VR_HeadingToRadial:

                            if (m_Route.Count() > 0)
                            {
                                if (!m_Route.Last().Position.IsEmpty)
                                {

                                //Find intersection and add this point instead of a track at the navfix
                                var navFIXVR = DataMgr.GetNavFix((uint)leg.NavaidNavFixId);
                                // This course and radial are converted to true by adding
                                // variation, like the fallback below.
                                var newPtVR = Geo.GetIntersectionOfRadialsDeg(m_Route.Last().Position.Latitude, m_Route.Last().Position.Longitude, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, navFIXVR.Position.Latitude, navFIXVR.Position.Longitude, (int)(leg.WptBearing + navFIXVR.MagVar + 360) % 360);
                                if (newPtVR == null)
                                {
                                    // With no intersection, the point falls back to 2 NM along the
                                    // heading from the last point.
                                    newPtVR = Geo.GetLatLonOfRadialDistanceNM(m_Route.Last().Position, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, 2);
                                }

                                var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                wpt.Position = newPtVR;
                                AddWptToProc(wpt);
                            }
                            }

                            break;
                        #endregion

                        #region "VI - Heading To An Intercept"
                        // Heading to intercept the next leg. Like CI, it needs a next leg with a
                        // course and a position. It may first draw a turn arc, then adds the
                        // intercept point with a fixed track.
                        case ARINC424LegType.VI_HeadingToInterceptNextLeg:
                            {
                            if (m_Route.Count() == 0)
                                break;
                            if (m_Route.Last().Position.IsEmpty)
                                break;
                            TERPLeg viNextLeg = null;
                            // viCurrLeg is the Leg of the last route point and supplies the turn's
                            // outbound course.
                            var viCurrLeg = m_Route.Last().Leg;
                            //Have to find the next leg in the approach, get the OB bearing/position, and get a reasonable intercept
                            if (legs.IndexOf(leg) < legs.Count() - 1)
                            {
                                viNextLeg = legs[(int)legs.IndexOf(leg) + 1];

                                if (viNextLeg != null)
                                {
                                    if (viNextLeg.MagCourse > 0 && viNextLeg.Position != null && !viNextLeg.Position.IsEmpty)
                                    {
                                        if (m_Route.Count > 0)
                                        {
                                            if (m_Route.Last().Track > 0 && (int)leg.MagCourse.Value > 0)
                                            {
                                                // Turns of more than 100 degrees from the last
                                                // point's track to this heading get an arc. Both the
                                                // track and the heading must be positive.
                                                if (Math.Abs(Geo.TurnToBearingDegrees((int)m_Route.Last().Track, (int)leg.MagCourse.Value)) > 100)
                                                {
                                                    var GroundSpeedHW = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;
                                                    var arc = GetTurnArc(viCurrLeg, (int)(viCurrLeg.MagCourse + m_OwnerApt.MagVariation) % 360, m_Route.Last().Position, (int)(leg.MagCourse + m_OwnerApt.MagVariation) % 360, (TurnDirection)leg.TurnDirection, GroundSpeedHW, m_OwnerApt.MagVariation, 3);
                                                    if (arc.Count > 0)
                                                    {
                                                        m_Route.AddRange(arc); //don't update trackdistance

                                                     //Remove the last segment, so the arc has a terminator.
                                                    m_Route.RemoveAt(m_Route.Count - 1);
                                                    // The new last route point becomes viaArcComplete.
                                                    // It takes the summed TrackDistance of every point
                                                    // GetTurnArc returned, the removed point included.
                                                    m_Route.Last().ViaType = RouteVia.viaArcComplete;
                                                    m_Route.Last().TrackDistance = arc.Sum(p => p.TrackDistance);
                                                    }
                                                }
                                            }
                                        }

                                            GeoPoint ulPos = null;
                                            // Adding 180 reverses the next leg's course, so the
                                            // radial runs back out from the next fix. A course of
                                            // 270 with variation 0 gives radial 090.
                                            ulPos = Geo.GetIntersectionOfRadialsDeg(m_Route.Last().Position.Latitude, m_Route.Last().Position.Longitude, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, viNextLeg.Position.Latitude, viNextLeg.Position.Longitude, ((double)viNextLeg.MagCourse.Value + 180 + m_OwnerApt.MagVariation) % 360);
                                            if (ulPos == null)
                                            {
                                                // Without an intersection, the point goes 0.5 NM
                                                // along the heading.
                                                ulPos = Geo.GetLatLonOfRadialDistanceNM(m_Route.Last().Position, (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, 0.5);
                                            }

                                            //Add intersection wpt
                                            var wptULInt = new Wpt(leg, m_OwnerApt.MagVariation);
                                            wptULInt.Position = ulPos;
                                            wptULInt.Identifier = Utilities.No_Turn_Identifier;
                                            wptULInt.Track = (int)leg.MagCourse;
                                            // The fixed track keeps this heading through
                                            // AddWptToProc and the final pass.
                                            wptULInt.IsTrackFixed = true;
                                            AddWptToProc(wptULInt);
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion

                        #region "VM - Heading To a Manual Termination"

                        // Heading to a manual termination. It needs a route point and a positive
                        // course. The checks run in order and each one ends the case: mark the
                        // last point when it already flies this course or ends at the destination;
                        // mark it for the airport itself; copy a matching fix; add the leg's own
                        // position; turn toward the next leg; turn and add a point 0.25 out;
                        // finally add the leg point.
                        case ARINC424LegType.VM_HeadingToManualTransition:
                            {
                            if (m_Route.Count() > 0)
                            {
                                if (leg.MagCourse > 0)
                                {
                                    var GroundSpeedHW = ownerType == WptOwnerType.SID ? climbSpd : grndSpeed;

                                    // A match on the last point's leg course or track, or an
                                    // identifier containing the destination ICAO code when the leg
                                    // has a position and a destination is set, marks the last
                                    // point and adds nothing.
                                    if (m_Route.Last().Leg.MagCourse == leg.MagCourse
                                        || m_Route.Last().Track == leg.MagCourse
                                        || (leg.Position != null && !leg.Position.IsEmpty
                                            && DataMgr.GPSFltPlan.DestinationAirport != null
                                            && leg.Identifier.Contains(DataMgr.GPSFltPlan.DestinationAirportICAO)))
                                    {
                                        m_Route.Last().ManualTermination = true;
                                        m_Route.Last().ManTermCourse = leg.MagCourse;
                                        break;
                                    }

                                    // An identifier equal to the airport's ICAO code also only
                                    // marks the last point.
                                    if (leg.Identifier == m_OwnerApt.IcaoCode)
                                    {
                                        m_Route.Last().ManualTermination = true;
                                        m_Route.Last().ManTermCourse = leg.MagCourse;
                                    }
                                    else
                                    {
                                        // When the last point has the same identifier, it takes
                                        // the heading as its track. A duplicate with a fixed track
                                        // is then appended directly with m_Route.Add, so it is
                                        // neither distance-checked nor linked here.
                                        if (m_Route.Count > 0 && m_Route.Last().Identifier == leg.Identifier)
                                        {
                                            m_Route.Last().ManualTermination = true;
                                            m_Route.Last().ManTermCourse = leg.MagCourse;
                                            m_Route.Last().Track = (int)leg.MagCourse;
                                            var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                            wpt.Position = leg.Position;
                                            wpt.ManualTermination = true;
                                            wpt.Track = (int)leg.MagCourse;
                                            wpt.IsTrackFixed = true;
                                            wpt.Identifier = leg.Identifier;
                                            wpt.Tag = leg;
                                            wpt.AltitudeConstraint = m_Route.Last().AltitudeConstraint;
                                            wpt.TopAltitude = m_Route.Last().TopAltitude;
                                            m_Route.Add(wpt);
                                            wpt.BottomAltitude = m_Route.Last().BottomAltitude;
                                            break;
                                        }

                                        // A leg with its own position becomes a manual-termination
                                        // point there, with a fixed heading, its distance from the
                                        // last point and an ETE. It is appended directly.
                                        if (leg.Position != null && !leg.Position.IsEmpty)
                                        {
                                            var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                            wpt.Position = leg.Position;
                                            wpt.ManualTermination = true;
                                            wpt.Track = (int)leg.MagCourse;
                                            wpt.IsTrackFixed = true;
                                            wpt.Identifier = leg.Identifier;
                                            wpt.Tag = leg;
                                            wpt.TrackDistance = leg.Position.DistanceTo(m_Route.Last().Position);
                                            // The ETE in whole seconds is distance over speed
                                            // times 3600, so 5 NM at 200 gives 90 seconds.
                                            wpt.TrackETE = new TimeSpan(0, 0, (int)(wpt.TrackDistance / GroundSpeedHW * 3600));
                                            m_Route.Add(wpt);
                                            break;
                                        }

                                        // With both a previous and a next leg, a turn on this
                                        // heading is drawn from the previous leg's position toward
                                        // the next leg's position.
                                        if (i > 0 && legs.Count > i + 1)
                                        {
                                            if (legs[i + 1].Position != null)
                                            {
                                                var legPos = legs[i + 1].Position;
                                                // The target bearing is magnetic, from the previous
                                                // leg's position to the next leg's position.
                                                var turnBrg = legs[i - 1].Position.BearingToMag(legPos, m_OwnerApt.MagVariation);
                                                // The direction is the one
                                                // TurnToBearingTurnDirection picks from the last
                                                // track, unless the leg gives an explicit Left or
                                                // Right.
                                                var turnDir = Geo.TurnToBearingTurnDirection(m_Route.Last().Track, turnBrg);
                                                if (leg.TurnDirection > TurnDirection.Shortest)
                                                {
                                                    turnDir = (TurnDirection)leg.TurnDirection;
                                                }
                                                var arc = GetTurnArc(leg, (int)leg.MagCourse, legs[i - 1].Position, turnBrg, turnDir, GroundSpeedHW, m_OwnerApt.MagVariation, 3);

                                                // When the arc has two or more points, its final
                                                // point is dropped. The new last point is renamed
                                                // with No_Turn_Identifier and made a normal point,
                                                // so later distances start from it.
                                                if (arc.Count > 1)
                                                {
                                                    arc.RemoveAt(arc.Count - 1);
                                                }

                                                arc.Last().Identifier = Utilities.No_Turn_Identifier;
                                                arc.Last().isArcSeg = false;
                               
                                                m_Route.AddRange(arc);
                                                    // That last point carries the whole arc's summed
                                                    // distance and the ETE derived from it.
                                                    m_Route.Last().TrackDistance = arc.Sum(p => p.TrackDistance);
                                                    m_Route.Last().TrackETE = new TimeSpan(0, 0, (int)(m_Route.Last().TrackDistance / GroundSpeedHW * 3600));
                                                break;
                                            }
                                        }

                                        // Fallback turn from the last point, using its track or,
                                        // when the track is 0, its leg's course.
                                        Wpt mTermFix = m_Route.Last();
                                        var mTermTrack = mTermFix.Track;
                                        if (mTermTrack == 0)
                                        {
                                            if (mTermFix.Leg != null)
                                            {
                                                if (mTermFix.Leg.MagCourse != null)
                                                    mTermTrack = (int)mTermFix.Leg.MagCourse;
                                            }
                                        }

                                        // Nothing is drawn when no track is known or the leg
                                        // course is 0, and control falls through to the last
                                        // resort.
                                        if (mTermTrack != 0)
                                        {
                                            if (leg.MagCourse != null && leg.MagCourse != 0)
                                            {
                                                var arc = GetTurnArc(leg, mTermTrack, mTermFix.Position, (int)leg.MagCourse, (TurnDirection)leg.TurnDirection, GroundSpeedHW, m_OwnerApt.MagVariation, 3);
                                                if (arc.Count > 1)
                                                {
                                                    arc.RemoveAt(arc.Count - 1);
                                                }
                                                // The last arc point is named "#@TURNPOINT" plus the
                                                // course.
                                                arc.Last().Identifier = "#@TURNPOINT" + leg.MagCourse.ToString();
                                                arc.Last().isArcSeg = false;
                                                m_Route.AddRange(arc);
                                                m_Route.Last().TrackDistance = arc.Sum(p => p.TrackDistance);

                                                var mTermPoint = new Wpt(leg, m_OwnerApt.MagVariation);
                                                // A point 0.25 NM along the heading plus the
                                                // variation marks where the manual termination
                                                // begins.
                                                mTermPoint.Position = Geo.GetLatLonOfRadialDistanceNM(m_Route.Last().Position, ((double)leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360, 0.25);
                                                mTermPoint.Identifier = "#@MTERMPOS";
                                                mTermPoint.ManualTermination = true;
                                                mTermPoint.Track = (int)leg.MagCourse;
                                                mTermPoint.IsTrackFixed = true;
                                                // Its distance counts the arc plus the 0.25 leg. An
                                                // arc summing 1.0 gives 1.25, which at 220 is 1.25 /
                                                // 220 * 3600 = 20 seconds after truncation.
                                                mTermPoint.TrackDistance = arc.Sum(p => p.TrackDistance) + 0.25; // to manterm pt
                                                mTermPoint.TrackETE = new TimeSpan(0, 0, (int)(mTermPoint.TrackDistance / GroundSpeedHW * 3600));

                                                m_Route.Add(mTermPoint);
                                                break;
                                            }
                                        }

                                        // Last resort: a leg point at the airport's own position
                                        // only marks the previous point. Any other position is
                                        // added through AddWptToProc.
                                        if (leg.Position != null && !leg.Position.IsEmpty)
                                        {
                                            var wpt = new Wpt(leg, m_OwnerApt.MagVariation);
                                            wpt.ManualTermination = true;
                                            if (wpt.Position.Matches(m_OwnerApt.Position))
                                            {
                                                m_Route.Last().ManualTermination = true;
                                            }
                                            else
                                            {
                                                AddWptToProc(wpt);
                                            }
                                        }
                                    }
                                }
                            }
                            }
                            break;
                        #endregion

                        #region "PI - Procedure Turn"
                        // Procedure turn. It adds the turn's fix unless the last point already
                        // matches it, then lays out a hold point on the inbound course, the turn
                        // center, the 180 degree arc, the turn end and an outbound end. It reads
                        // legs[i + 1] throughout, so a PI leg must be followed by its inbound leg;
                        // otherwise the index throws and the outer catch ends the build.
                        case ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix:
                            {
                            //Add the PT IAF
                            var ptNavFix = new Wpt(DataMgr.GetNavFix(leg.NavFixId.Value));

                            // The fix is skipped only when the last point matches it in both
                            // position and identifier.
                            if (m_Route.Count == 0 || !m_Route.Last().Position.Matches(ptNavFix.Position) || (m_Route.Last().Identifier != ptNavFix.Identifier))
                                AddWptToProc(ptNavFix);

                            // ptBearing is the leg course kept in 0..359 without variation, and
                            // ptBearingOpposite is its reciprocal, so 45 gives 225.
                            double ptBearing = (double)(leg.MagCourse + 360) % 360;
                            var ptBearingOpposite = (ptBearing + 180) % 360;

                            //get a point on the inbound course, used as the reference for the center of the turn.
                            var targetFinalFix = Geo.GetLatLonOfRadialDistanceNM(legs[i + 1].Position, ((double)legs[i + 1].MagCourse.Value + 180 + m_OwnerApt.MagVariation) % 360, Math.Max(2, (double)leg.DistanceNM.Value * 0.50));
                            // targetFinalFix lies back along the next leg's reciprocal course at
                            // max(2, DistanceNM * 0.5), which is 5 for DistanceNM 10. pt_range
                            // holds a speed: the climb speed for a SID, otherwise the approach
                            // speed. It sets the center offset, the turn rate and TargetSpeed.
                            var pt_range = (ownerType == WptOwnerType.SID ? climbSpd : grndSpeed);
                            // The turn center sits along the leg course from targetFinalFix,
                            // max(2, 0.025 * speed) away. A speed of 220 gives 5.5; a speed of 60
                            // gives 1.5, raised to 2.
                            var ptCenter = Geo.GetLatLonOfRadialDistanceNM(targetFinalFix, ptBearing, Math.Max(2, 0.025 * pt_range));
                            // A course of 0 is passed as 360 because GetTurnArc returns an empty
                            // list for a zero outbound course. The turn rate is 2.5 degrees per
                            // second above a speed of 200, else 3.
                            var newPT180 = GetTurnArc(leg, ((int)ptBearing == 0 ? 360 : (int)ptBearing), ptCenter, (int)ptBearingOpposite, leg.TurnDirection.Value, pt_range, m_OwnerApt.MagVariation, (float)(pt_range > 200 ? 2.5 : 3));
                            // Indexing newPT180[0] requires a non-empty arc. The distance between
                            // the arc's two ends widens the outbound end below.
                            double ptTurnWidth = newPT180[0].Position.DistanceTo(newPT180.Last().Position);

                            // Fallback outbound end: from the leg's fix back along the next leg's
                            // reciprocal, at max(3, DistanceNM * 0.5 + width). DistanceNM 10 with
                            // a width of 1.5 gives 6.5.
                            var ptOutboundEnd = Geo.GetLatLonOfRadialDistanceNM(leg.Position, ((double)legs[i + 1].MagCourse.Value + 180 + m_OwnerApt.MagVariation) % 360, Math.Max(3, (double)leg.DistanceNM.Value * 0.5 + ptTurnWidth));

                            // Every generated point takes the next leg's altitude constraint and
                            // first altitude. The nullable Value reads throw when these are
                            // missing.
                            var ptHold = new Wpt
                            {
                                Identifier = Utilities.No_Turn_Identifier + leg.MagCourse.ToString(),
                                Name = Utilities.No_Turn_Identifier + leg.MagCourse.ToString(),
                                Position = targetFinalFix,
                                AltitudeConstraint = (AltitudeConstraint)legs[i + 1].AltitudeConstraint.Value,
                                TopAltitude = (int)legs[i + 1].FirstAltitude.Value,
                                TargetAltitude = (int)legs[i + 1].FirstAltitude.Value
                            };
                            // ptHold is chained through AddWptToProc, so the same distance tests
                            // against the fix added above can drop it.
                            AddWptToProc(ptHold);

                            // ptArc marks the turn center as a Localizer-type point carrying the
                            // target speed.
                            var ptArc = new Wpt(leg, m_OwnerApt.MagVariation)
                            {
                                Identifier = Utilities.No_Turn_Identifier,
                                Name = Utilities.No_Turn_Identifier,
                                Type = WptType.Localizer,
                                TargetSpeed = pt_range,
                                Position = ptCenter,
                                AltitudeConstraint = (AltitudeConstraint)legs[i + 1].AltitudeConstraint.Value,
                                TopAltitude = (int)legs[i + 1].FirstAltitude.Value,
                                TargetAltitude = (int)legs[i + 1].FirstAltitude.Value
                            };
                            AddWptToProc(ptArc);

                            // The 180 degree arc goes in with AddRange, so it is not
                            // distance-checked or linked here.
                            m_Route.AddRange(newPT180);

                            // turnPt marks the end of the turn. Its track runs from the arc start
                            // to the arc end, its distance is the arc's summed length, and it
                            // copies ViaType and Owner from ptArc.
                            var turnPt = new Wpt
                            {
                                Identifier = Utilities.No_Turn_Identifier,
                                Name = Utilities.No_Turn_Identifier,
                                Position = newPT180.Last().Position,  //end of pt turn

                                AltitudeConstraint = (AltitudeConstraint)legs[i + 1].AltitudeConstraint.Value,
                                TopAltitude = (int)legs[i + 1].FirstAltitude.Value,
                                TargetAltitude = (int)legs[i + 1].FirstAltitude.Value,
                                Track = newPT180.First().Position.BearingToMag(newPT180.Last().Position, m_OwnerApt.MagVariation),
                                TargetSpeed = pt_range,
                                ViaType = ptArc.ViaType,
                                Owner = ptArc.Owner,
                                TrackDistance = newPT180.Sum(p => p.TrackDistance)
                            };
                            AddWptToProc(turnPt);

                            // The outbound end is where the reciprocal of the leg course from the
                            // turn end meets the next leg's reciprocal course through its NavFix.
                            // With no intersection, ptOutboundEnd is used instead.
                            var fix = Geo.GetIntersectionOfRadialsDeg(m_Route.Last().Position, ptBearingOpposite, legs[i + 1].NavFix.Position, ((double)legs[i + 1].MagCourse.Value + 180 + m_OwnerApt.MagVariation) % 360);
                            if (fix != null)
                            {
                                var ptIAF2 = new Wpt
                                {
                                    Identifier = "",
                                    Name = leg.Identifier + (leg.DistanceNM.HasValue ? "#" + leg.DistanceNM.Value.ToString() : ""),
                                    Position = fix,
                                    AltitudeConstraint = (AltitudeConstraint)legs[i + 1].AltitudeConstraint.Value,
                                    TopAltitude = (int)legs[i + 1].FirstAltitude.Value
                                };
                                AddWptToProc(ptIAF2);
                            }
                            else
                            {
                                var ptIAF2 = new Wpt
                                {
                                    Identifier = "",
                                    Name = leg.Identifier + (leg.DistanceNM.HasValue ? "#" + leg.DistanceNM.Value.ToString() : ""),
                                    Position = ptOutboundEnd,
                                    AltitudeConstraint = (AltitudeConstraint)legs[i + 1].AltitudeConstraint.Value,
                                    TopAltitude = (int)legs[i + 1].FirstAltitude.Value
                                };
                                AddWptToProc(ptIAF2);
                            }
                            }
                            break;
                        #endregion

                        #region "HF - Hold at Fix after One Full Circuit"
                        // All three hold types share one racetrack: the hold fix, a 180 degree
                        // turn, an outbound leg, a second 180 degree turn and a return to the fix.
                        // Nothing below branches on which of the three the leg is.
                        case ARINC424LegType.HF_HoldAtFixAfterOneFullCircuit:
                        case ARINC424LegType.HA_HoldAtFixAfterReachAnAltitude:
                        case ARINC424LegType.HM_HoldATFixToManualTermination:
                            {
                            // holdMagVar is the airport variation, passed to every hold point and
                            // arc.
                            double holdMagVar = m_OwnerApt.MagVariation;

                            float holdLength = 0;
                            // With LegDistanceType 1, holdLength is FirstSpeed / 60 when
                            // SpeedConstraint is 1 (90 gives 1.5), otherwise 6 above an altitude
                            // of 10000 and 4 at or below it. Without LegDistanceType 1 it is
                            // DistanceNM when positive, else 4.
                            if (leg.LegDistanceType == 1)
                            {
                                var timeEx = leg.SpeedConstraint;
                                if (timeEx == 1)
                                {
                                    holdLength = (int)leg.FirstSpeed / 60f;
                                }
                                else if (leg.FirstAltitude > 10000)
                                {
                                    holdLength = 6;
                                }
                                else
                                {
                                    holdLength = 4;
                                }
                            }
                            else
                            {
                                if (leg.DistanceNM > 0)
                                {
                                    holdLength = (float)leg.DistanceNM;
                                }
                                else
                                {
                                    holdLength = 4;
                                }
                            }

                            ApproachTransition ulLeg = null;
                            Approach ulAppr = null;
                            // owner is read only here: for a transition owner, its approach; for
                            // an approach owner, its active transition. Any other owner type
                            // leaves both null, so neither the lengthening nor the final removal
                            // below applies.
                            if (owner != null)
                            {
                                if (ownerType == WptOwnerType.ApprTransition)
                                {
                                    ulAppr = ((ApproachTransition)owner).Approach;
                                    ulLeg = owner as ApproachTransition;
                                }
                                else if (ownerType == WptOwnerType.APPR)
                                {
                                    ulAppr = owner as Approach;
                                    ulLeg = ulAppr.ActiveTransition;
                                }

                                if (ulAppr != null && ulLeg != null)
                                {
                                    // When the transition has a leg with type over 19, the hold is
                                    // lengthened to at least the distance from the approach's
                                    // first leg to that leg plus 0.25. A distance of 5.2 turns a
                                    // hold of 4 into 5.45.
                                    if (ulLeg.Legs.Any(p => p.type > 19))
                                    {
                                        holdLength = (float)Math.Max((double)holdLength, ulAppr.Legs.First().Position.DistanceTo(ulLeg.Legs.Find(p => p.type > 19).Position) + 0.25);
                                    }
                                }
                            }

                            // Hold turns use 2.5 degrees per second at the owner's speed.
                            var holdRadius = Geo.TurnRadiusNM(ownerType == WptOwnerType.SID ? climbSpd : grndSpeed, 2.5);
                            // IBHoldCourse is the leg course shifted by the variation into 0..359,
                            // so 90 with -10 gives 80. OBHoldCourse is its reciprocal, 260.
                            int IBHoldCourse = (int)(leg.MagCourse + m_OwnerApt.MagVariation + 360) % 360;

                            int OBHoldCourse = (IBHoldCourse + 180) % 360;

                            GeoPoint holdCenterLeft = new GeoPoint(0, 0);
                            GeoPoint holdEnd = new GeoPoint(0, 0);
                            GeoPoint holdCenterRight = new GeoPoint(0, 0);
                            GeoPoint holdArcLeft = new GeoPoint(0, 0);
                            GeoPoint holdArcRight = new GeoPoint(0, 0);
                            // Shortest is drawn like Left. Both centers lie abeam the fix on the
                            // turn side, one radius and two radii out, so the fix and
                            // holdCenterLeft are opposite ends of a circle around holdCenterRight.
                            // The other three points are the fix and these two centers, each moved
                            // holdLength along the outbound course.
                            switch (leg.TurnDirection.Value)
                            {
                                case TurnDirection.Shortest:
                                case TurnDirection.Left:
                                    holdCenterLeft = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)(IBHoldCourse - 90 + 360) % 360, (float)holdRadius * 2);
                                    holdCenterRight = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)(IBHoldCourse - 90 + 360) % 360, (float)holdRadius);
                                    holdArcRight = Geo.GetLatLonOfRadialDistanceNM(holdCenterRight, (uint)OBHoldCourse % 360, holdLength);
                                    holdEnd = Geo.GetLatLonOfRadialDistanceNM(holdCenterLeft, (uint)OBHoldCourse % 360, holdLength);
                                    holdArcLeft = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)OBHoldCourse % 360, holdLength);
                                    break;
                                case TurnDirection.Right:
                                    holdCenterLeft = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)(IBHoldCourse + 90) % 360, (float)holdRadius * 2);
                                    holdCenterRight = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)(IBHoldCourse + 90) % 360, (float)holdRadius);
                                    holdArcRight = Geo.GetLatLonOfRadialDistanceNM(holdCenterRight, (uint)OBHoldCourse % 360, holdLength);
                                    holdEnd = Geo.GetLatLonOfRadialDistanceNM(holdCenterLeft, (uint)OBHoldCourse % 360, holdLength);
                                    holdArcLeft = Geo.GetLatLonOfRadialDistanceNM(leg.Position, (uint)OBHoldCourse % 360, holdLength);
                                    break;
                            }

                            //-- Add Holding Fix as a waypoint
                            var HoldFix = new Wpt(leg, holdMagVar);
                            // A hold fix equal to the last point reuses it. One with the same
                            // identifier after stripping No_Turn_Identifier and D_Identifier, the
                            // same Passed flag and a matching position replaces the last point.
                            // Any other hold fix is simply added.
                            if (m_Route.Count > 0 && m_Route.Last().Matches(HoldFix))
                            {
                                HoldFix = m_Route.Last();
                            }
                            else if (m_Route.Count > 0 &&
                                HoldFix.Identifier.Replace(Utilities.No_Turn_Identifier, "").Replace(Utilities.D_Identifier, "") == m_Route.Last().Identifier.Replace(Utilities.No_Turn_Identifier, "").Replace(Utilities.D_Identifier, "") &&
                                HoldFix.Passed == m_Route.Last().Passed &&
                                HoldFix.Position.Matches(m_Route.Last().Position))
                            {
                                m_Route.Remove(m_Route.Last());
                                AddWptToProc(HoldFix);
                            }
                            else
                            {
                                AddWptToProc(HoldFix);
                            }

                            //Build the inbound turn
                            AddWayPointsToProc(BuildTurnArc(leg, holdCenterRight, leg.Position, holdCenterLeft, holdRadius, leg.TurnDirection.Value, 9, holdMagVar));
                            // The first turn runs around holdCenterRight from the fix to
                            // holdCenterLeft. Only its last point gets these three values; the
                            // other arc points keep what the Wpt constructor gave them.
                            m_Route.Last().ViaType = HoldFix.ViaType;
                            m_Route.Last().Owner = HoldFix.Owner;
                            m_Route.Last().OwnerType = HoldFix.OwnerType;

                            // holdEnd, the end of the outbound leg on the turned side, is added as
                            // a D_Identifier point with an empty Name.
                            var arc1FixLeft = new Wpt(leg, holdMagVar);
                            arc1FixLeft.Position = holdEnd;
                            arc1FixLeft.Identifier = Utilities.D_Identifier;
                            arc1FixLeft.Name = ""; //to supress Name column
                            AddWptToProc(arc1FixLeft);

                            //Build the outbound turn
                            AddWayPointsToProc(BuildTurnArc(leg, holdArcRight, holdEnd, holdArcLeft, holdRadius, leg.TurnDirection.Value, 9, holdMagVar));
                            // The second turn runs around holdArcRight from holdEnd to
                            // holdArcLeft, and its last point gets the values of arc1FixLeft.
                            m_Route.Last().ViaType = arc1FixLeft.ViaType;
                            m_Route.Last().Owner = arc1FixLeft.Owner;
                            m_Route.Last().OwnerType = arc1FixLeft.OwnerType;
                            // The outbound turn's last point loses its identifier. arc2FixLeft is
                            // then placed on it, and the leg itself is added to close the circuit
                            // back to the fix.
                            m_Route.Last().Identifier = "";

                            var arc2FixLeft = new Wpt(leg, holdMagVar);
                            arc2FixLeft.Position = m_Route.Last().Position;
                            arc2FixLeft.Identifier = "";
                            AddWptToProc(arc2FixLeft);
                            AddWptToProc(new Wpt(leg, holdMagVar));

                            //Remove the turn back if this is the start of the hold at the beginning of an approach
                            if (ulAppr != null)
                            {
                                // When the approach's first leg lies within 1 of the end of the
                                // second turn, the final return to the hold fix is removed, so the
                                // route continues from that turn end.
                                if (ulAppr.Legs.Count > 0)
                                {
                                    if (ulAppr.Legs.First().Position != null)
                                    {
                                        if (ulAppr.Legs.First().Position.DistanceTo(arc2FixLeft.Position) < 1)
                                        {
                                            m_Route.RemoveAt(m_Route.Count - 1);
                                        }
                                    }
                                }
                            }
                            }
                            break;
                            #endregion
                    }
                    }
                }
                catch(Exception ex)
                {
                    ex.ToString();
                }

            // ToList also creates a new list, which becomes m_Route and the returned value.
            m_Route = m_Route.OfType<Wpt>().ToList(); //remove null

            // Final pass over neighbours. Each point whose predecessor is a non-arc point with a
            // position gets TrackDistance from it, a magnetic course when its track is still 0 and
            // not fixed, and the Previous and Next links. Points after an arc segment keep the
            // distance and links set earlier, which preserves the arc sums placed on them.
            for (int w = 1; w < m_Route.Count(); w++)
            {
                var wpt = m_Route[w];
                var wptOB = m_Route[w - 1];

                if (wptOB.isArcSeg == false)
                {
                    if (wptOB.Position != null)
                    {
                        if (!wptOB.Position.IsEmpty)
                        {
                            wpt.TrackDistance = Geo.DistanceNM(wptOB.Position, wpt.Position);
                            //If a manual Hdg is fixed, it will not be recalculated
                            if (!wpt.IsTrackFixed)
                            {
                                if (!wpt.isArcSeg && wpt.TrackDistance > 0)
                                {
                                    // A computed track is filled in only where none exists, so
                                    // tracks set by the cases survive.
                                    if (wpt.TrackDistance < double.MaxValue)
                                        if (wpt.Track == 0)
                                            wpt.Track = Geo.MagneticCourse(wptOB.Position.PtF, wpt.Position.PtF, wpt.MagVar);
                                }
                            }
                            wpt.PreviousWaypoint = wptOB;
                            wptOB.NextWaypoint = wpt;
                        }
                    }
                }
            }


            return m_Route;
        }

        /// <summary>
        /// Center-and-course overload. It hands the center, both courses, the direction and the
        /// radius to NavMath.BuildTurnArc with 0.1 as the step argument.
        /// </summary>
        private List<Wpt> BuildTurnArc(TERPLeg leg, GeoPoint turnCenterPos, double OBCourse, double IBCourse, TurnDirection turnDir, double turnRadius, uint arcPtCount, double MagVar)
        {
            return NavMath.BuildTurnArc(turnCenterPos, OBCourse, IBCourse, turnDir, turnRadius, 0.1, MagVar);
        }

        /// <summary>
        /// Overload taking the center, the outbound course, the inbound end position and the
        /// inbound course, also forwarded to NavMath.BuildTurnArc with 0.1.
        /// </summary>
        private List<Wpt> BuildTurnArc(TERPLeg leg, GeoPoint turnCenterPos, double OBCourse, GeoPoint IBEndPos, double IBCourse, TurnDirection turnDir, uint arcPtCount, double MagVar)
        {
            return NavMath.BuildTurnArc(turnCenterPos, OBCourse, IBEndPos, IBCourse, turnDir, 0.1, MagVar);
        }

        /// <summary>
        /// Builds arc waypoints around a center from the start point to the end point. Every
        /// position except the first has a distance from the position before it.
        /// </summary>
        private List<Wpt> BuildTurnArc(TERPLeg leg, GeoPoint brgCenterPos, GeoPoint brgStartPos, GeoPoint brgEndPos, double turnRadius, TurnDirection turnDir, uint arcPtCount, double MagVar)
        {
            var arcWpts = new List<Wpt>();

            // Geo.GetDMEArcRoute receives the radius and the requested point count: 9 from
            // GetTurnArc and the holds, 3 from the CF short-leg path.
            var ptsInArcTurn = Geo.GetDMEArcRoute(brgCenterPos, brgStartPos, brgEndPos, turnRadius, turnDir, (int)arcPtCount);

            // ctr counts every returned point, skipped ones included, so ptsInArcTurn[ctr - 1] is
            // always the raw entry just before the current one.
            var ctr = 0;
            foreach (var pos in ptsInArcTurn)
            {
                if (pos != null)
                {
                    if (!pos.IsEmpty)
                    {
                        var arcWpt = new Wpt(leg, MagVar);
                        arcWpt.Name = "";
                        arcWpt.Identifier = "";
                        arcWpt.isArcSeg = true;
                        arcWpt.Position = pos;
                        if (ctr > 0)
                        {
                            if (ptsInArcTurn.Count > 0)
                            {
                                arcWpt.TrackDistance = ptsInArcTurn[ctr - 1].DistanceTo(arcWpt.Position);
                            }
                        }
                        // Each point is an unnamed ArcSegment with isArcSeg set, so the final pass
                        // does not measure the following point from it.
                        arcWpt.Type = WptType.ArcSegment;
                        arcWpts.Add(arcWpt);
                    }
                }
                ctr++;
            }
            return arcWpts;
        }

        /// <summary>
        /// Radius-to-fix arc. The sweep from the start bearing to the end bearing, together with
        /// the radius, goes to Geo.GetDMEArcPoints. Each point after the first gets the distance
        /// from the point before it.
        /// </summary>
        private List<Wpt> GetRadiusRouteArc(TERPLeg leg, GeoPoint brgCenterPos, int OBStartBearing, int IBEndBearing, TurnDirection direction, double arcLength, int arcPtCount, double MagVar)
        {
            int sweepAngle = Geo.TurnToBearingDegrees(OBStartBearing, IBEndBearing);
            var ptsInRadiusArcTurn = Geo.GetDMEArcPoints(brgCenterPos, OBStartBearing, sweepAngle, direction, arcLength, arcPtCount);

            int ctr = 0;
            var arcWpts = new List<Wpt>();
            foreach (var pos in ptsInRadiusArcTurn)
            {
                ctr++;
                var arcWpt = new Wpt(leg, (float)MagVar);
                arcWpt.Identifier = "";
                arcWpt.Name = "";
                arcWpt.isArcSeg = true;
                arcWpt.Position = pos;
                arcWpt.Type = WptType.ArcSegment;
                if (ctr > 1)
                {
                    // ctr is incremented first, so arcWpts[ctr - 2] is the previously added point.
                    // Every point is added, so the indexes stay aligned.
                    arcWpt.TrackDistance = arcWpts[ctr - 2].GetDistanceTo(arcWpt.Position);
                }
                arcWpts.Add(arcWpt);
            }
            return arcWpts;
        }

        /// <summary>
        /// DME arc points for the AF case. Each point takes the constructor's Identifier with its
        /// 1-based index appended. TrackDistance is left for AddWptToProc to fill in.
        /// </summary>
        private List<Wpt> GetDMEArcRoute(TERPLeg leg, GeoPoint brgCenterPos, GeoPoint brgStartPos, GeoPoint brgEndPos, TurnDirection direction, float arcLength, int arcPtCount, double MagVar)
        {
            var ptsInDmeArcTurn = Geo.GetDMEArcRoute(brgCenterPos, brgStartPos, brgEndPos, arcLength, direction, arcPtCount);

            uint ctr = 0;
            var dmeArcWpts = new List<Wpt>();
            foreach (var pos in ptsInDmeArcTurn)
            {
                ctr++;
                var arcWpt = new Wpt(leg, MagVar);
                arcWpt.Identifier += ctr.ToString();
                arcWpt.Name = "";
                arcWpt.isArcSeg = true;
                arcWpt.Position = pos;
                arcWpt.Type = WptType.ArcSegment;
                dmeArcWpts.Add(arcWpt);
            }

            // With at least two points, the last one is named "ARC" plus the leg identifier, takes
            // the leg's identifier and becomes viaArcComplete. A single point keeps its numbered
            // identifier.
            if (dmeArcWpts.Count() > 1)
            {
                dmeArcWpts.Last().Name = "ARC" + leg.Identifier;
                dmeArcWpts.Last().Identifier = leg.Identifier;
                dmeArcWpts.Last().ViaType = RouteVia.viaArcComplete;
            }
            return dmeArcWpts;
        }

        /// <summary>
        /// Turn arc starting at OBStartPos on OBCourse and ending toward IBCourse, at the radius
        /// Geo.TurnRadiusNM gives for grndSpeed and turnDegreesPerSec, with MagVar added to every
        /// bearing. It returns an empty list for a zero course or a missing or empty start.
        /// </summary>
        public List<Wpt> GetTurnArc(TERPLeg leg, int OBCourse, GeoPoint OBStartPos, int IBCourse, TurnDirection turnDir, int grndSpeed, float MagVar, float turnDegreesPerSec)
        {
            var arcWpts = new List<Wpt>();
            if (OBCourse == 0 || OBStartPos == null || OBStartPos.IsEmpty)
                return arcWpts;

            double turnRadius = Geo.TurnRadiusNM(grndSpeed, turnDegreesPerSec);
            float turnAngle = Geo.TurnToBearingDegrees(OBCourse, IBCourse, turnDir);
            // Shortest is resolved by the sign of the turn angle: a negative angle turns left,
            // zero or positive turns right.
            if (turnDir == TurnDirection.Shortest)
            {
                if (turnAngle < 0)
                    turnDir = TurnDirection.Left;
                else
                    turnDir = TurnDirection.Right;
            }

            GeoPoint arcCenterPos = null;
            GeoPoint arcEndPos = null;
            switch (turnDir)
            {
                // Left turn: the center is 90 degrees left of the outbound course at one radius,
                // and the end is one radius from the center on IBCourse + 90. For 090 onto 360
                // with no variation, the center is at bearing 000 from the start and the end at
                // bearing 090 from the center.
                case TurnDirection.Left:
                    arcCenterPos = Geo.GetLatLonOfRadialDistanceNM(OBStartPos, Geo.NormalizeBearing((OBCourse - 90 + 360 + MagVar) % 360), (float)turnRadius);
                    arcEndPos = Geo.GetLatLonOfRadialDistanceNM(arcCenterPos, Geo.NormalizeBearing((IBCourse + 90 + MagVar + 360) % 360), (float)turnRadius);
                    break;
                // Right turn: the center is 90 degrees right, and the end is at OBCourse +
                // turnAngle - 90 from the center. If the angle for 090 onto 180 is 90, the center
                // is at 180 from the start and the end at 090 from the center.
                case TurnDirection.Right:
                    arcCenterPos = Geo.GetLatLonOfRadialDistanceNM(OBStartPos, Geo.NormalizeBearing((OBCourse + 90 + MagVar + 360) % 360), (float)turnRadius);
                    arcEndPos = Geo.GetLatLonOfRadialDistanceNM(arcCenterPos, Geo.NormalizeBearing((OBCourse + turnAngle - 90 + MagVar + 360) % 360), (float)turnRadius);
                    break;
            }

            // Builds nine points through the three-point overload, which also sets their
            // distances.
            return BuildTurnArc(leg, arcCenterPos, OBStartPos, arcEndPos, turnRadius, turnDir, 9, MagVar);
        }

        /// <summary>
        /// Clears and drops m_Route. The list returned by the last BuildProcedureRoute call is that
        /// same object, so a caller holding it sees it emptied. A later build assigns a fresh list,
        /// so the instance can build again after Dispose.
        /// </summary>
        public void Dispose()
        {
            this.m_Route.Clear();
            this.m_Route = null;
        }
    }
}
