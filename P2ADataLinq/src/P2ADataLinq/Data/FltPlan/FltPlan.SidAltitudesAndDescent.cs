/*
 * Computes target altitudes along a flight plan's departure and arrival, and places a
 * top-of-descent (TOD) fix. ActivateSIDWptAlts walks the active SID's named fixes and projects a
 * climb from fix to fix, clamped by each fix's altitude constraint and by the cruise altitude.
 * CalcDescent first strips old TOD fixes and zero-altitude fixes from DisplayRoute and FullRoute.
 * It then picks a route index to search from, asks AltitudeHelper.ComputeTodPoint for the TOD leg
 * and fraction, and back-fills descent altitudes. Finally it inserts one shared TOD Wpt into both
 * lists and rebuilds the legs. GetDescendToWpt chooses the fix a descent aims at: an approach fix,
 * a STAR fix or the destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Projects climb altitudes onto the active SID's named fixes from index 1 up to and
        /// including the first fix with any altitude constraint, or up to the last fix when none
        /// has one; index 0 is the base and is not changed. sidWpts is ActiveSID.NamedWpts itself,
        /// not a copy, so the removals and TargetAltitude writes below change the SID directly.
        /// Each target is built from the previous fix's target, so the loop must run in route
        /// order.
        /// </summary>
        private void ActivateSIDWptAlts()
        {
            if (ActiveSID == null)
                return;
            if (ActiveSID.NamedWpts == null)
                return;
            if (ActiveSID.NamedWpts.Count < 2)
                return;

            List<Wpt> sidWpts = ActiveSID.NamedWpts;
            int targetAlt = CruiseAltitude;
            int firstAltIndex = sidWpts.FindIndex(wpt => wpt.AltitudeConstraint == AltitudeConstraint.AtAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.ATC_AtAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.AboveAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.ATC_AboveAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.BelowAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.ATC_BelowAltitude ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.BetweenAlt1AndAlt2 ||
                                                          wpt.AltitudeConstraint == AltitudeConstraint.ATC_BetweenAlt1AndAlt2);
            // Climb speed is the plan ground speed capped at 250. A zero PlanGS falls back to the
            // profile's climb TAS, so the leg time below is not divided by zero.
            int climbGS = Math.Min(250, PlanGS);
            if (climbGS == 0)
                climbGS = AircraftProfileMgr.CurrentAcftProfile.ClimbTAS;
            if (sidWpts.Count > 1)
            {
                if (firstAltIndex == -1)
                    firstAltIndex = sidWpts.Count - 1;
                // Removing a fix shifts later fixes down, so the loop decrements both i and
                // firstAltIndex to revisit the same index and keep the stopping point on the same
                // fix.
                for (int i = 1; i <= firstAltIndex; i++)
                {
                    // A leg with no stored distance is filled with the distance from the previous
                    // fix's position.
                    if (sidWpts[i].TrackDistance == 0)
                        sidWpts[i].TrackDistance = sidWpts[i].Position.DistanceTo(sidWpts[i - 1].Position);
                    sidWpts[i].TrackETE = TimeSpan.FromMinutes(sidWpts[i].TrackDistance / climbGS * 60);
                    // A zero-length leg to a fix with the same identifier as the previous one is a
                    // duplicate and is removed. A zero-length leg to a differently named fix keeps
                    // its current target.
                    if (sidWpts[i].TrackDistance == 0)
                    {
                        if (sidWpts[i].Identifier == sidWpts[i - 1].Identifier)
                        {
                            sidWpts.RemoveAt(i);
                            firstAltIndex--;
                            i--;
                            continue;
                        }
                    }
                    else
                    {
                        // Altitude gained over the leg is leg minutes times the profile climb
                        // rate; for example, 3 minutes at 1500 per minute puts this fix 4500 above
                        // the previous fix's target.
                        double climbAlt = sidWpts[i].TrackETE.TotalMinutes * acftProfile.ClimbRate;
                        // The fix returned here supplies the ceiling or floor an unconstrained fix
                        // is held to; null means there is no such fix.
                        var nextAltWpt = ActiveSID.GetNextAtOrBelowAltConstrainedWpt(sidWpts[i]);

                        switch (sidWpts[i].AltitudeConstraint)
                        {
                            case AltitudeConstraint.NoRestriction:
                                int targetWpt = (int)(sidWpts[i - 1].TargetAltitude + climbAlt);
                                // The projection here is the previous target plus climbAlt,
                                // adjusted by the next constrained fix. With a projection of 7500:
                                // a next Between fix with bottom 8000 lifts this fix to 8000, a
                                // next fix with top 6000 caps it at 6000, and no next fix caps it
                                // at cruise.
                                if (!sidWpts[i].TargetAltitudeSetByUser)
                                {
                                    if (nextAltWpt != null && new[] { AltitudeConstraint.BetweenAlt1AndAlt2, AltitudeConstraint.ATC_BetweenAlt1AndAlt2 }.Contains(nextAltWpt.AltitudeConstraint) &&
                                        nextAltWpt.BottomAltitude > 0 && targetWpt < nextAltWpt.BottomAltitude)
                                        sidWpts[i].TargetAltitude = nextAltWpt.BottomAltitude;
                                    else if (nextAltWpt != null && nextAltWpt.TopAltitude > 0)
                                        sidWpts[i].TargetAltitude = Math.Min(nextAltWpt.TopAltitude, (int)(sidWpts[i - 1].TargetAltitude + climbAlt));
                                    else if (nextAltWpt == null)
                                        sidWpts[i].TargetAltitude = Math.Min(CruiseAltitude, targetWpt);
                                    else
                                        sidWpts[i].TargetAltitude = (int)(sidWpts[i - 1].TargetAltitude + climbAlt);
                                }
                                else
                                {
                                    // A user-set target is kept, but unless airway restrictions
                                    // are ignored it is still capped by the top of a next At,
                                    // Below or Between fix. When there is no next fix, the cruise
                                    // altitude caps it instead.
                                    if (!AppSettings.IgnoreAirwayAltitudeRestrictions)
                                    { 
                                        if (nextAltWpt != null)
                                        {
                                            if (new[] { AltitudeConstraint.BetweenAlt1AndAlt2, AltitudeConstraint.ATC_BetweenAlt1AndAlt2, AltitudeConstraint.AtAltitude, AltitudeConstraint.ATC_AtAltitude, AltitudeConstraint.BelowAltitude, AltitudeConstraint.ATC_BelowAltitude }.Contains(nextAltWpt.AltitudeConstraint) &&
                                                nextAltWpt.TopAltitude > 0)
                                                sidWpts[i].TargetAltitude = Math.Min(nextAltWpt.TopAltitude, sidWpts[i].TargetAltitude);
                                        }
                                        else
                                        {
                                            if (sidWpts[i].TargetAltitude > CruiseAltitude)
                                                sidWpts[i].TargetAltitude = CruiseAltitude;
                                            else
                                            if (!sidWpts[i].TargetAltitudeSetByUser)
                                                sidWpts[i].TargetAltitude = Math.Min(CruiseAltitude, targetWpt);
                                        }
                                    }
                                    else
                                    {
                                        // With airway restrictions ignored, the only limit on a
                                        // user-set target is the cruise altitude.
                                        if (sidWpts[i].TargetAltitude > CruiseAltitude)
                                            sidWpts[i].TargetAltitude = CruiseAltitude;
                                    }
                                }
                                break;
                            case AltitudeConstraint.AboveAltitude:
                            case AltitudeConstraint.ATC_AboveAltitude:
                                // An Above fix takes the higher of the projected climb and its
                                // bottom altitude, so a projection of 4200 with bottom 5000 gives
                                // 5000.
                                sidWpts[i].TargetAltitude = (int)Math.Max(sidWpts[i - 1].TargetAltitude + climbAlt, sidWpts[i].BottomAltitude);
                                break;
                            case AltitudeConstraint.AtAltitude:
                            case AltitudeConstraint.BelowAltitude:
                            case AltitudeConstraint.ATC_AtAltitude:
                            case AltitudeConstraint.ATC_BelowAltitude:
                                // At and Below fixes take the lower of the projection and their
                                // top altitude, so a projection of 9000 against a top of 7000
                                // gives 7000.
                                sidWpts[i].TargetAltitude = (int)Math.Min(sidWpts[i - 1].TargetAltitude + climbAlt, sidWpts[i].TopAltitude);
                                break;
                            case AltitudeConstraint.BetweenAlt1AndAlt2:
                            case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                                // The projection is clamped into the window: with bottom 5000 and
                                // top 7000, a projection of 4200 gives 5000 and 8300 gives 7000.
                                sidWpts[i].TargetAltitude = (int)Math.Min(sidWpts[i].TopAltitude, Math.Max(sidWpts[i - 1].TargetAltitude + climbAlt, sidWpts[i].BottomAltitude));
                                break;
                        }
                        // Targets are rounded to the nearest 100 with the default midpoint-to-even
                        // rounding: 4560 gives 4600, 4550 gives 4600 and 4650 also gives 4600.
                        sidWpts[i].TargetAltitude = (int)Math.Round(sidWpts[i].TargetAltitude / 100.0, 0) * 100;
                        // A target at or above cruise is set to cruise. A fix named "TOD" at that
                        // level instead ends the whole walk, since this break leaves the for loop,
                        // not the switch.
                        if (sidWpts[i].TargetAltitude >= CruiseAltitude)
                        {
                            if (sidWpts[i].Identifier == "TOD")
                                break;
                            sidWpts[i].TargetAltitude = CruiseAltitude;
                        }
                    }
                }
            }
        }
     

        /// <summary>
        /// Picks the fix a descent aims for. With no STAR, or when ATC ignores STAR restrictions,
        /// an activated approach with fixes gives its first fix, or null if any of its fixes is an
        /// IAF. A STAR whose restrictions apply gives one of its fixes. Every other case returns
        /// the destination fix, which is created from DestinationAirport on first need and kept in
        /// DestinationWpt.
        /// </summary>
        public Wpt GetDescendToWpt()
        {
            if (ActiveSTAR == null || AppSettings.ATCIgnoresSTARAltitudeRestrictions == true)
            {
                if (ActiveApproach != null)
                {
                    if (ActiveApproach.IsActivated == true)
                    {
                        if (ActiveApproach.NamedWpts.Count > 0)
                        {
                            if (ActiveApproach.NamedWpts.Any(wpt => wpt.IAF == true))
                                return null;
                            return ActiveApproach.NamedWpts.First();
                        }
                    }
                }
            }
            if (ActiveSTAR != null)
            {
                if (AppSettings.ATCIgnoresSTARAltitudeRestrictions == false)
                {
                    List<Wpt> wpts = new List<Wpt>();
                    wpts.AddRange(ActiveSTAR.NamedWpts);
                    // The first STAR fix with an At, Below or Between constraint is the descent
                    // target when it is among the STAR's named fixes.
                    Wpt starWpt = ActiveSTAR.AtBelowOrBetweenAltitudeConstrainedWpts.FirstOrDefault();
                    if (starWpt != null && wpts.Contains(starWpt))
                        return wpts[wpts.IndexOf(starWpt)];
                    // Otherwise the walk goes back from the last fix while the fix before the
                    // current one is At or Above constrained. For fixes A, B, C, D with only C
                    // At-constrained, i moves from 3 to 2 and stops because B is not, so C is
                    // returned. If C were unconstrained, D would be returned.
                    int i = wpts.Count - 1;
                    for (; i > 0; i--)
                    {
                        Wpt currWpt = wpts[i - 1];
                        if (!new[] { AltitudeConstraint.AtAltitude, AltitudeConstraint.ATC_AtAltitude,
                                        AltitudeConstraint.AboveAltitude, AltitudeConstraint.ATC_AboveAltitude }.Contains(currWpt.AltitudeConstraint))
                            break;
                    }

                    return wpts[i];
                }
            }
            if (DestinationWpt == null)
                DestinationWpt = new Wpt(DestinationAirport);
            return DestinationWpt;
        }

        /// <summary>
        /// Rebuilds the TOD. It clears old TOD and zero-altitude fixes, picks the route index to
        /// search from and gets the TOD leg and fraction from ComputeTodPoint. It then back-fills
        /// descent altitudes and inserts one TOD Wpt into both routes. Targets above cruise before
        /// the TOD are flattened, both leg lists are rebuilt and TODDist is set. An early return
        /// leaves the routes stripped and without a TOD.
        /// </summary>
        public void CalcDescent()
        {
            // Fixes with no target altitude are dropped first, and so is any TOD from an earlier
            // run, so repeated calls do not stack TOD fixes. No TOD is left in either route below.
            DisplayRoute.RemoveAll(wpt => wpt.TargetAltitude == 0 || wpt.Type == WptType.TOD);
            FullRoute.RemoveAll(wpt => wpt.TargetAltitude == 0 || wpt.Type == WptType.TOD);
            int targetAlt;
            // Outside the "CRUISE" plan, descent starts from the higher of cruise and the
            // aircraft's present altitude as rounded by Helper.RoundAltitude. With a rounded
            // altitude of 35200 and cruise 33000, the TOD is computed from 35200.
            if (Identifier != "CRUISE" && DataMgr.userAcft != null && DataMgr.userAcft.NearestAirport != null)
            {
                int ptInt = (int)Helper.RoundAltitude(DataMgr.userAcft.AltMSL, 100, (int)DataMgr.userAcft.NearestAirport.TransitionAltitude.Value);
                targetAlt = Math.Max(CruiseAltitude, ptInt);
            }
            else
                targetAlt = CruiseAltitude;
            if (DisplayRoute == null || DisplayRoute.Count == 0)
                return;

            // todPoint is the route index handed to ComputeTodPoint; if it stays -1, no TOD is
            // placed.
            int todPoint = -1;
            // A route of just two airport or runway fixes is a direct flight, so the search starts
            // at the destination, index 1.
            if (DisplayRoute.Count == 2 && DisplayRoute[0] != null && DisplayRoute[1] != null &&
                (DisplayRoute[0].Tag is DataModel.Runway || DisplayRoute[0].Tag is DataModel.Airport) &&
                (DisplayRoute[1].Tag is DataModel.Runway || DisplayRoute[1].Tag is DataModel.Airport))
            {
                todPoint = 1;
            }
            else
            {
                // lastAirway is the last airway fix.
                int lastWptWithSTAR = DisplayRoute.FindLastIndex(wpt => wpt.OwnerType == WptOwnerType.STAR);
                int lastAirway = DisplayRoute.FindLastIndex(wpt => wpt.OwnerType == WptOwnerType.Airway);

                // With any STAR or approach fix, CalcSTARDescent runs first and any iTOD fix then
                // in the route is used. Failing that, the second-to-last fix is used, floored at
                // 0.
                if (DisplayRoute.Any(wpt => wpt.OwnerType == WptOwnerType.STAR || wpt.OwnerType == WptOwnerType.APPR || wpt.OwnerType == WptOwnerType.ApprTransition))
                {
                    CalcSTARDescent();
                    todPoint = DisplayRoute.FindIndex(wpt => wpt.Type == WptType.iTOD);
                    if (todPoint == -1)
                        todPoint = Math.Max(DisplayRoute.Count - 2, 0);
                }
                else if ((lastWptWithSTAR == -1 && lastAirway == -1) || (DisplayRoute.Any(wpt => wpt.OwnerType == WptOwnerType.Direct) && Route.Count() == 0))
                {
                    // Routes with no STAR and no airway fixes, or with a direct fix and an empty
                    // Route, search from the last fix.
                    todPoint = DisplayRoute.Count - 1;
                }
                else if (lastWptWithSTAR > -1 && lastWptWithSTAR < DisplayRoute.Count - 1)
                    todPoint = Math.Max(lastWptWithSTAR + 1, 1);
                else if (lastAirway > 0)
                    todPoint = lastAirway - 1;
            }

            AltitudeHelper.TodPoint todPt = new(-1);
            // A descent rate below 100 is treated as unset and replaced by the profile's rate when
            // a profile is loaded.
            if (DescentRate < 100)
            {
                if (acftProfile != null)
                    DescentRate = acftProfile.DescentRate;
            }
            if (todPoint > -1 && todPoint < DisplayRoute.Count)
            {
                // Speed is PlanGS when there is no user aircraft or it is on the ground; otherwise
                // it is the live GS when positive, else PlanGS.
                todPt = AltitudeHelper.ComputeTodPoint(targetAlt, DisplayRoute, todPoint, DescentRate, DataMgr.userAcft != null ? DataMgr.userAcft.OnGround == true ? PlanGS : (DataMgr.userAcft.GS > 0 ? DataMgr.userAcft.GS : PlanGS) : PlanGS);
            }

            if (todPt.IsEmpty())
                return;

            // todLegIndex is the index just past the TOD leg's start, where the TOD fix is
            // inserted. A leg index past the route's end returns with no TOD.
            int todLegIndex = todPt.LegIndex + 1;
            if (todLegIndex < 0 || todLegIndex >= DisplayRoute.Count)
                return;

            // Between todPoint and the insertion point, fixes get descent altitudes working
            // backwards, each built from the fix after it. This step is skipped when the TOD is on
            // the first leg, when PlanGS is zero, or when the fix after the TOD is a vector,
            // approach or approach-transition fix.
            if (todPt.LegIndex > 0 && PlanGS > 0 &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.Vector &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.ApprTransition &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.APPR)
            {
                for (int j = todPoint; j >= todLegIndex; j--)
                {
                    if (j < 0 || j >= DisplayRoute.Count) continue;
                    var wp = DisplayRoute[j];
                    if (wp == null) continue;

                    // Leave STAR/approach fixes that already have a target altitude
                    if ((wp.OwnerType == P2AEnums.WptOwnerType.STAR ||
                         wp.OwnerType == P2AEnums.WptOwnerType.APPR ||
                         wp.OwnerType == P2AEnums.WptOwnerType.ApprTransition) &&
                        wp.TargetAltitude > 0)
                    {
                        continue;
                    }

                    // PlanGS is above zero here, so ete is finite.
                    double dist = DisplayRoute[j].TrackDistance;
                    double ete = dist / PlanGS * 60;
                    // Example: a TrackDistance of 30 at PlanGS 300 is 6 minutes, and at
                    // DescentRate 2000 adds 12000 to the next fix's target. The sum is then
                    // rounded by Helper.RoundAltitude and capped at CruiseAltitude.
                    double climbAlt = DescentRate * ete;

                    // The last fix has no following fix to build from, so it keeps its target.
                    if (j < DisplayRoute.Count - 1)
                    {
                        int newAlt = (int)Helper.RoundAltitude(
                            DisplayRoute[j + 1].TargetAltitude + climbAlt,
                            100,
                            DisplayRoute[j].TransitionAltitude);
                        DisplayRoute[j].TargetAltitude =
                            Math.Min(CruiseAltitude, newAlt);
                    }
                }
            }

            if (todPt.LegIndex < 0 || todPt.LegIndex >= DisplayLegs.Count)
                return;
            var leg = DisplayLegs[todPt.LegIndex];
            // InterpolateAlongLeg turns todPt.Fraction into the TOD position on the leg at
            // todPt.LegIndex.
            var todGP = LegHelper.InterpolateAlongLeg(leg, todPt.Fraction);
            // The TOD copies magnetic variation and ownership from its leg's start fix and is
            // joined direct. The same object goes into both routes and TODWaypoint.
            var todWpt = new Wpt
            {
                Identifier = "TOD",
                Name = "TOD",
                Type = WptType.TOD,
                TargetAltitude = targetAlt,
                Position = todGP,
                MagVar = leg.StartWpt.MagVar,
                Owner = leg.StartWpt.Owner,
                OwnerType = leg.StartWpt.OwnerType,
                ViaType = RouteVia.viaDirect,
                viaName = "Direct"
            };
            TODWaypoint = todWpt;
            DisplayRoute.InsertAndRepairWpts(todLegIndex, todWpt, true);
            // Finds the start fix of the TOD's leg in FullRoute and inserts the TOD after it. If
            // that fix is not present, FullRoute gets no TOD. A plain insert, so the waypoints
            // shared with DisplayRoute keep the links and tracks repaired above.
            int todIndex = FullRoute.FindIndex(wpt => wpt.Matches(leg.StartWpt));
            if (todIndex > -1)
                FullRoute.Insert(todIndex + 1, todWpt);

            // Walking back from the insertion index, each fix at or above cruise is set to cruise
            // until the first lower one. This brings a start altitude above cruise back to cruise;
            // index 0 is never touched.
            for (int i = todLegIndex; i > 0; i--)
            {
                if (DisplayRoute[i].TargetAltitude < CruiseAltitude)
                    break;
                DisplayRoute[i].TargetAltitude = CruiseAltitude;
            }
            // todIndex + 1 is the TOD's slot in FullRoute. When the start fix was not found,
            // todIndex is -1, i starts at 0 and the loop does nothing.
            for (int i = todIndex+1; i > 0; i--)
            {
                if (FullRoute[i].TargetAltitude < CruiseAltitude)
                    break;
                FullRoute[i].TargetAltitude = CruiseAltitude;
            }
            // Legs are rebuilt after the inserts so they include the TOD, and TODDist is then
            // measured from the TOD's position.
            BuildDisplayLegs();
            BuildFullLegs();
            TODDist = DistanceToDestination(todGP, !IsApproachActivated);
        }

        /// <summary>
        /// Places a TOD with the same steps as CalcDescent. The TOD position comes from projecting
        /// from the leg's start fix along the leg's true track, by the leg's distance times
        /// todPt.Fraction.
        /// </summary>
        public void CalcDescentOriginal()
        {
            DisplayRoute.RemoveAll(wpt => wpt.TargetAltitude == 0 || wpt.Type == WptType.TOD);
            FullRoute.RemoveAll(wpt => wpt.TargetAltitude == 0 || wpt.Type == WptType.TOD);
            // Same start-altitude rule as CalcDescent, held as a double and cast to int only on
            // the TOD fix.
            double targetAlt = (Identifier != "CRUISE" && DataMgr.userAcft != null && DataMgr.userAcft.NearestAirport != null)
              ? Math.Max(CruiseAltitude, Helper.RoundAltitude(DataMgr.userAcft.AltMSL, 100, (int)DataMgr.userAcft.NearestAirport.TransitionAltitude.Value))
              : CruiseAltitude;
            var wpts = DisplayRoute;
            int todPoint = -1;
            if (wpts.Count == 2 && (wpts[0].Tag is DataModel.Runway || wpts[0].Tag is DataModel.Airport) && (wpts[1].Tag is DataModel.Runway || wpts[1].Tag is DataModel.Airport))
            {
                todPoint = 1; //Is a direct to a Soft Dest
            }
            else
            {
                // Any STAR fix sends the route into the first branch below, so the later branches
                // see lastWptWithSTAR as -1. Their third test then holds for any non-empty route
                // and gives todPoint 1.
                int lastWptWithSTAR = wpts.FindLastIndex(wpt => wpt.OwnerType == WptOwnerType.STAR);
                int lastAirway = wpts.FindLastIndex(wpt => wpt.OwnerType == WptOwnerType.Airway);
                if (wpts.Any(wpt => wpt.OwnerType == WptOwnerType.STAR || wpt.OwnerType == WptOwnerType.APPR || wpt.OwnerType == WptOwnerType.ApprTransition))
                { 
                    CalcSTARDescent();
                    todPoint = wpts.FindIndex(wpt => wpt.Type == WptType.iTOD);
                    // For a one-fix route this fallback is -1, and no TOD is placed.
                    if (todPoint == -1)
                        todPoint = wpts.Count - 2;
                }
                else if ((lastWptWithSTAR == -1 && lastAirway == -1) || (wpts.Any(wpt => wpt.OwnerType == WptOwnerType.Direct) && Route.Count() == 0))
                {
                    todPoint = wpts.Count - 1;
                }
                else if (lastWptWithSTAR < wpts.Count - 1)
                    todPoint = Math.Max(lastWptWithSTAR + 1, 1);
                else if (lastAirway > 0)
                    todPoint = lastAirway - 1;
            }
            AltitudeHelper.TodPoint todPt = new AltitudeHelper.TodPoint(-1);
            if (DescentRate < 100)
            {
                if (acftProfile != null)
                    DescentRate = acftProfile.DescentRate;
            }
            if (todPoint > -1)
            {
                // Speed is PlanGS on the ground, else the live GS when positive, else PlanGS.
                todPt = AltitudeHelper.ComputeTodPoint(targetAlt, DisplayRoute, todPoint, DescentRate, DataMgr.userAcft.OnGround == true ? PlanGS : (DataMgr.userAcft.GS > 0 ? DataMgr.userAcft.GS : PlanGS));
            }
            if (todPt.IsEmpty()) return;

            int todLegIndex = todPt.LegIndex + 1;

            if (todPt.LegIndex > 0 && PlanGS > 0 &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.Vector &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.ApprTransition &&
                DisplayRoute[todLegIndex].OwnerType != P2AEnums.WptOwnerType.APPR)
            {
                for (int j = todPoint; j >= todLegIndex; j--)
                {
                    if (new[] { P2AEnums.WptOwnerType.STAR, P2AEnums.WptOwnerType.APPR, P2AEnums.WptOwnerType.ApprTransition }.Contains(DisplayRoute[j].OwnerType) && DisplayRoute[j].TargetAltitude > 0)
                        continue;
                    double dist = DisplayRoute[j].TrackDistance;
                    double ete = dist / PlanGS * 60;
                    double climbAlt = DescentRate * ete;
                    if (j < DisplayRoute.Count - 1)
                        DisplayRoute[j].TargetAltitude = (int)Math.Min(CruiseAltitude, Helper.RoundAltitude(DisplayRoute[j + 1].TargetAltitude + climbAlt, 100, DisplayRoute[j].TransitionAltitude));
                }
            }
            var leg = DisplayLegs[todPt.LegIndex];
            // Example: a 40 NM leg with Fraction 0.25 puts the TOD 10 NM from the leg's start on
            // its true track.
            double d = leg.TrackDistance * todPt.Fraction;
            var todGP = Geo.GetLatLonOfRadialDistanceNM(leg.StartWpt.Position, leg.TrackTrue, d);

            var todWpt = new Wpt
            {
                Identifier = "TOD",
                Name = "TOD",
                Type = WptType.TOD,
                TargetAltitude = (int)targetAlt,
                Position = todGP,
                MagVar = leg.StartWpt.MagVar,
                Owner = leg.StartWpt.Owner,
                OwnerType = leg.StartWpt.OwnerType,
                ViaType = RouteVia.viaDirect,
                viaName = "Direct"
            };
            TODWaypoint = todWpt;
            DisplayRoute.InsertAndRepairWpts(todLegIndex, todWpt, true);
            int todIndex = FullRoute.FindIndex(wpt => wpt.Matches(leg.StartWpt));
            if (todIndex > -1)
                FullRoute.Insert(todIndex + 1, todWpt);
            // As in CalcDescent, fixes at or above cruise before the TOD are set to cruise until
            // the first lower one.
            for (int i = todLegIndex; i > 0; i--)
            {
                if (DisplayRoute[i].TargetAltitude < CruiseAltitude)
                    break;
                DisplayRoute[i].TargetAltitude = CruiseAltitude;
            }
            for (int i = todIndex + 1; i > 0; i--)
            {
                if (FullRoute[i].TargetAltitude < CruiseAltitude)
                    break;
                FullRoute[i].TargetAltitude = CruiseAltitude;
            }
            BuildDisplayLegs();
            BuildFullLegs();
            TODDist = DistanceToDestination(todGP, !IsApproachActivated);
        }
    }
}
