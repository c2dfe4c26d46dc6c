/*
 * Works out the numbers of a flight plan and edits its route. The approach descent profile is
 * built backwards from the last waypoint flagged IAF_IF_FAF, and a top-of-descent waypoint can be
 * spliced into the approach lists. Leg tracks, distances, times and speeds are set along
 * DisplayRoute, and filing applies a speed blend around 10000 ft and moves the plan state. Airway
 * legs are expanded into waypoints and inserted into or removed from the route, and coordinate
 * strings are parsed into waypoints. Most methods share CruiseAltitude, PlanGS and acftProfile,
 * and FileFltPlan reads the PreviousWaypoint links that CalcSpeedsAndTracks sets.
 */
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;


namespace P2ADataLinq.Data
{
    //Summary
    // This class represents a Flight Plan
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        public void CalcApproachDescent()
        {
            // Leaves all altitudes unchanged when no approach is activated, or when the approach
            // is a VFR pattern, VFR overhead pattern or of unknown type.
            if (ActiveApproach == null || !ActiveApproach.IsActivated || new[] {ApproachType.VFRPattern, ApproachType.VFROverheadPattern, ApproachType.Unknown }.Contains(ActiveApproach.Type))
            {
                return;
            }

            // Works on the approach's own NamedWpts list, so the leg times and target altitudes
            // written below change those waypoint objects in place.
            List<Wpt> wptList =  ActiveApproach.NamedWpts;
            // The descent rate is multiplied by leg minutes and added to an altitude, so it acts
            // as altitude per minute.
            int ApDescentRate = acftProfile.ApprDescentRate;      //Aircraft dependent
            // Leg distance divided by this speed gives hours, which is converted to seconds below.
            int Approach_TAS = acftProfile.ApprTAS;             //Aircraft dependent
            int nCruiseAltitude = CruiseAltitude;               //As set by user in the sim

            // The backward walk starts at the last flagged fix and moves towards the start of the
            // approach. FindLastIndex gives -1 when no waypoint is flagged.
            int lastFAFIndx = wptList.FindLastIndex(wpt => wpt.IAF_IF_FAF == true);

            // This if has no braces, so it governs the whole for loop. With no flagged fix or a
            // single waypoint, nothing is computed.
            if (lastFAFIndx > -1 && wptList.Count > 1)

                for (int i = lastFAFIndx; i >= 0; i--)
                {
                    // A leg distance of zero counts as unset and is filled from the distance
                    // between the two positions.
                    if (wptList[i + 1].TrackDistance == 0)
                        wptList[i + 1].TrackDistance = wptList[i].Position.DistanceTo(wptList[i + 1].Position);

                    // Leg time is in whole seconds, with the fraction truncated. For example, 5 NM
                    // at 120 knots gives 5 / 120 × 3600 = 150 s.
                    wptList[i + 1].TrackETE = new TimeSpan(0, 0, (int)((wptList[i + 1].TrackDistance / Approach_TAS) * 3600d));
                    // Altitude lost over the leg. For example, 150 s is 2.5 min, and at 500 per
                    // minute that is 1250.
                    double descentDist = wptList[i + 1].TrackETE.TotalMinutes * ApDescentRate;
                    double alt = wptList[i + 1].TargetAltitude + descentDist;
                    // The earlier fix gets the later fix's altitude plus the loss, rounded to a
                    // hundred. For example, 2000 + 1250 = 3250, and 32.5 rounds to even, giving
                    // 3200. Each later iteration overwrites the altitude of the fix before it in
                    // the same way.
                    wptList[i].TargetAltitude = (int)Math.Round(alt / 100d, 0) * 100;

                    // Below and Between constraints of the next fix apply to this fix (see Navigraph note below)
                    if (i < lastFAFIndx)
                        switch (wptList[i + 1].AltitudeConstraint)
                        {
                            // Only fixes before the last flagged fix reach this switch. A Below
                            // constraint on the following fix caps this fix at this fix's own
                            // TopAltitude.
                            case AltitudeConstraint.BelowAltitude:
                            case AltitudeConstraint.ATC_BelowAltitude:
                                wptList[i].TargetAltitude = Math.Min(wptList[i].TopAltitude, wptList[i].TargetAltitude);
                                break;

                            // A Between constraint on the following fix clamps this fix into its
                            // own Bottom–Top band. Max is taken before Min, so TopAltitude wins if
                            // the band is inverted.
                            case AltitudeConstraint.BetweenAlt1AndAlt2:
                            case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                                wptList[i].TargetAltitude = Math.Min(wptList[i].TopAltitude, Math.Max(wptList[i].BottomAltitude, wptList[i].TargetAltitude));
                                break;
                        }

                    // Once a fix reaches cruise altitude, every earlier waypoint is set to cruise
                    // and the method ends, so no constraint checks run for them. The fix at i
                    // keeps its computed value, even when that is above cruise.
                    if (wptList[i].TargetAltitude >= nCruiseAltitude)
                    {
                        for (int j = i - 1; j > -1; j--)
                        {
                            wptList[j].TargetAltitude = nCruiseAltitude;
                        }
                        return;
                    }

                    //Check Altitude Constraints
                    if (i > 0)
                    {
                        // The first waypoint (i == 0) never reaches this block, so its own
                        // constraints and the fix-type limits below are not applied to it.
                        switch (wptList[i].AltitudeConstraint)
                        {
                            // An At constraint forces the fix to its TopAltitude, whatever the
                            // descent calculation gave.
                            case AltitudeConstraint.AtAltitude:
                            case AltitudeConstraint.ATC_AtAltitude:
                                wptList[i].TargetAltitude = wptList[i].TopAltitude;
                                break;

                            // An Above constraint raises the fix to at least its TopAltitude and
                            // leaves higher computed values alone.
                            case AltitudeConstraint.AboveAltitude:
                            case AltitudeConstraint.ATC_AboveAltitude:
                                //If FAF above altitude limit - Set FAF to altitude above it else recalc
                                wptList[i].TargetAltitude = Math.Max(wptList[i].TopAltitude, wptList[i].TargetAltitude);
                                break;

                            // A Below constraint on this fix caps the fix before it (i - 1) at
                            // that earlier fix's TopAltitude, leaving this fix unchanged.
                            case AltitudeConstraint.BelowAltitude:
                            case AltitudeConstraint.ATC_BelowAltitude:
                                //Improper Design in Navigraph Data - Set previous waypoint altitide instead of current waypoint altitude
                                wptList[i - 1].TargetAltitude = Math.Min(wptList[i - 1].TopAltitude, wptList[i - 1].TargetAltitude);
                                break;

                            // A Between constraint on this fix clamps the fix before it (i - 1)
                            // into that fix's own Bottom–Top band.
                            case AltitudeConstraint.BetweenAlt1AndAlt2:
                            case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                                //If Step-Down fix within altitude limits - Set FAF to that altitude
                                //Improper Design in Navigraph Data - Set previous waypoint altitide instead of current waypoint altitude
                                wptList[i - 1].TargetAltitude = Math.Min(wptList[i - 1].TopAltitude, Math.Max(wptList[i - 1].BottomAltitude, wptList[i - 1].TargetAltitude));
                                break;
                        }

                        //Check if there is any step down fix before FAF - Set to its altitude if altitude calculated is more than step down fix
                        int sDF = wptList.Take(lastFAFIndx + 1).ToList().FindLastIndex(wpt => wpt.Type == WptType.StepDown_Fix);
                        int NF = wptList.Take(lastFAFIndx + 1).ToList().FindLastIndex(wpt => wpt.Type == WptType.Named_Fix);
                        int cF = wptList.Take(lastFAFIndx + 1).ToList().FindLastIndex(wpt => wpt.ConstraintFix == true);

                        // A step-down fix later in the approach caps this fix at the step-down
                        // fix's TopAltitude.
                        if (sDF > i)
                            wptList[i].TargetAltitude = Math.Min(wptList[i].TargetAltitude, wptList[sDF].TopAltitude);

                        // A later named fix clamps this fix into the named fix's Bottom–Top band.
                        if (NF > i)
                            wptList[i].TargetAltitude = Math.Min(wptList[NF].TopAltitude, Math.Max(wptList[NF].BottomAltitude, wptList[i].TargetAltitude));

                        // A later constraint fix raises this fix to at least that fix's
                        // TopAltitude. This runs last, so it can override the caps above.
                        if (cF > i)
                            wptList[i].TargetAltitude = Math.Max(wptList[cF].TopAltitude, wptList[i].TargetAltitude);
                    }
                }

        }

        /// <summary>
        /// Creates a TOD waypoint on the leg that ends at LastWpt and splices it in just before
        /// LastWpt. LastWpt must be in both FullWpts and NamedWpts, and must not be the first
        /// NamedWpts entry, because the entry before it is read.
        /// </summary>
        private void AddHoldingWpt(Wpt LastWpt)
        {
            if (LastWpt == null)
                return;

            //Add Holding Pattern Waypoint to FullWpts and NamedWpts
            List<Wpt> wptList = ActiveApproach.FullWpts;
            // Any existing TOD waypoint is removed from both lists first, so only one remains, and
            // the indices found next ignore the old one.
            wptList.RemoveAll(wpt => wpt.Type == WptType.TOD);
            ActiveApproach.NamedWpts.RemoveAll(wpt => wpt.Type == WptType.TOD);

            List<Wpt> namedWptList = ActiveApproach.NamedWpts;
            int namedWptIndex = namedWptList.IndexOf(LastWpt);
            int fullWPtIndex = ActiveApproach.FullWpts.IndexOf(LastWpt);
            int ApDescentRate = acftProfile.ApprDescentRate;     //Aircraft dependent
            int ApproachTAS = acftProfile.ApprTAS;              //Aircraft dependent
            // The result is an altitude difference, not a distance: leg minutes × descent rate +
            // LastWpt's target altitude − cruise. For example, 4 min × 500 + 3000 − 4000 = 1000. A
            // negative result means no TOD is created.
            double descentDist = (namedWptList[namedWptIndex].TrackETE.TotalMinutes * ApDescentRate) + namedWptList[namedWptIndex].TargetAltitude - CruiseAltitude; //As set by user in the sim
            if (descentDist < 0)
                return;

            // For example, 1000 / 500 = 2 min of descent, and 2 × 120 / 60 = 4 NM at approach TAS.
            double descentTime = descentDist / ApDescentRate;
            double descentDistanse = (descentTime * ApproachTAS) / 60;
            // The TOD is placed that distance from the previous named waypoint, along the leg's
            // track adjusted by its MagVar.
            GeoPoint TodPos = Geo.GetLatLonOfRadialDistanceNM(namedWptList[namedWptIndex - 1].Position, namedWptList[namedWptIndex].Track + namedWptList[namedWptIndex].MagVar, descentDistanse);

            // The TOD sits at cruise altitude and approach TAS, and copies the track, magnetic
            // variation, ownership, elevation and via data of the leg it splits.
            Wpt TODWpt = new Wpt()
            {
                Identifier = "THEVRTOD",
                Name = "THEVRTOD",
                Type = WptType.TOD,
                Track = namedWptList[namedWptIndex].Track,
                TrackDistance = descentDistanse,
                TrackETE = TimeSpan.FromMinutes(descentTime),
                TargetAltitude = CruiseAltitude, //As set by user in the sim
                TargetSpeed = ApproachTAS,
                Position = TodPos,
                MagVar = namedWptList[namedWptIndex].MagVar,
                Owner = namedWptList[namedWptIndex].Owner,
                OwnerType = namedWptList[namedWptIndex].OwnerType,
                MaxElevation = namedWptList[namedWptIndex].MaxElevation,
                ViaType = namedWptList[namedWptIndex].ViaType,
                viaName = namedWptList[namedWptIndex].viaName
            };

            //Modify Last HoldingPattern distance and so on
            namedWptList[namedWptIndex].TrackDistance -= TODWpt.TrackDistance;
            // The LastWpt leg is shortened by the TOD leg's distance and time, so the two legs
            // together keep the original totals.
            namedWptList[namedWptIndex].TrackETE = namedWptList[namedWptIndex].TrackETE.Subtract(TimeSpan.FromMinutes(descentTime));

            // The links are rewired so the chain runs previous waypoint → TOD → LastWpt.
            TODWpt.PreviousWaypoint = namedWptList[namedWptIndex - 1];
            if (namedWptList[namedWptIndex - 1] != null)
                namedWptList[namedWptIndex - 1].NextWaypoint = TODWpt;
            TODWpt.NextWaypoint = namedWptList[namedWptIndex];
            namedWptList[namedWptIndex].PreviousWaypoint = TODWpt;

            // Both indices were found before any insertion. Inserting at them puts the TOD just
            // before LastWpt in each list.
            namedWptList.Insert(namedWptIndex, TODWpt);
            ActiveApproach.FullWpts.Insert(fullWPtIndex, TODWpt);
            TODWaypoint = TODWpt;
        }

        /// <summary>
        /// Gives a waypoint's speed from its altitude and its incoming leg. Missing waypoints, zero
        /// altitudes or a zero leg time fall back to climb performance.
        /// </summary>
        private int GetWptSpeed(Wpt wpt, Wpt previousWpt)
        {
            int Climb_Performance = GetClimbPerformance();

            if ((wpt == null || previousWpt == null) || (wpt.TargetAltitude == 0 || previousWpt.TargetAltitude == 0 || previousWpt.TrackETE == new TimeSpan(0)))
                return Climb_Performance;

            // This case covers a leg that climbs from below 10000 ft to 10000 ft or above. The
            // minutes needed for the part above 10000 are compared with the leg time.
            if (previousWpt.TargetAltitude < 10000 && wpt.TargetAltitude >= 10000)
            {
                double altDiff = wpt.TargetAltitude - 10000;
                double DescentTime = (altDiff) / DescentRate; //As per aircraft weight & structure
                if (DescentTime < previousWpt.TrackETE.TotalMinutes)
                {
                    // For example, a target of 14000 at a DescentRate of 1000 needs 4 min. Over a
                    // 10-min leg the ratio is 0.4, so with a target speed of 300 and climb
                    // performance of 250 the result is 0.4 × 300 + 0.6 × 250 = 270.
                    double DescentRatio = DescentTime / previousWpt.TrackETE.TotalMinutes;
                    return (int)Math.Round((DescentRatio * wpt.TargetSpeed) + ((1 - DescentRatio) * Climb_Performance)); //Commence descent at FafRatio distance
                }

                else
                    return PlanGS;
            }

            else if (wpt.TargetAltitude <= 10000)
            {
                // At or below 10000 ft the climb performance speed is used. Above 10000 ft, with
                // no crossing, PlanGS is used.
                return Climb_Performance;
            }
         
            else
                return PlanGS;
         
        }
  
        public void CalcSpeedsAndTracks()
        {
            // The totals are reset first, so repeated calls do not add up.
            PlanETE = new TimeSpan(0,0,0);
            PlanDist = 0;

            //Set the Planned Ground Speed if cruise altitude and Ground Speed are not set. 
            if (CruiseAltitude == 0)
            {
                // A zero cruise altitude or zero ground speed is filled from the aircraft profile
                // when one is set.
                if (acftProfile != null)
                {
                    CruiseAltitude = acftProfile.CruiseAltitude; 
                    
                }
            }

            if (PlanGS == 0)
            {
                if (acftProfile != null)
                {
                    PlanGS = acftProfile.CruiseTAS; 
                }
            }

            // Nothing is computed without both values and at least two display waypoints.
            if (CruiseAltitude == 0 || PlanGS == 0 || DisplayRoute == null || DisplayRoute.Count < 2)
                return;
     
            for (int i = 1; i < DisplayRoute.Count; i++) //Start from second waypoint
            {
                Wpt wpt = DisplayRoute[i];
                Wpt prevWpt;

                // Each waypoint is linked to its predecessor. GetWptSpeed, called from
                // FileFltPlan, reads this link.
                wpt.PreviousWaypoint = DisplayRoute[i - 1];
                prevWpt = wpt.PreviousWaypoint;

                // A leg with an empty position is skipped: its old values stay, and it adds
                // nothing to the totals.
                if (wpt.Position.IsEmpty || prevWpt.Position.IsEmpty)
                    continue;

                // A zero track counts as unset and is replaced by the magnetic bearing from the
                // previous waypoint.
                if (wpt.Track == 0)
                    wpt.Track = prevWpt.Position.BearingToMag(wpt.Position, wpt.MagVar);
 

                wpt.TrackDistance = prevWpt.Position.DistanceTo(wpt.Position);
                // Above the transition altitude the speed is PlanGS; at or below it, the speed is
                // capped at 250.
                wpt.TargetSpeed = (wpt.TargetAltitude > wpt.TransitionAltitude) ? PlanGS : Math.Min(PlanGS, 250);
                if (wpt.TrackDistance > 0)
                {
                    if (wpt.TargetSpeed > 0)
                    {
                        // 6e8 × 60 ticks is one hour, so distance / speed in hours becomes ticks.
                        // For example, 100 NM at 400 gives 0.25 h, which is 15 min.
                        wpt.TrackETE = new TimeSpan((long)((6e8 * wpt.TrackDistance / wpt.TargetSpeed) * 60));
                        PlanETE = PlanETE.Add(wpt.TrackETE);
                        PlanDist += wpt.TrackDistance;

                    }
                }
            }

            if (DestinationAirport != null)
            {
                // When the last waypoint's identifier contains the destination ICAO code, its
                // target altitude becomes the airport elevation.
                if (DisplayRoute.Last().Identifier.Contains(DestinationAirportICAO))
                    DisplayRoute.Last().TargetAltitude = (int)DestinationAirport.Elevation.Value;
            }
           
        }

        public void FileFltPlan()
        {
            bool fCalculated = Validate();

            //Recalc All Waypoint Speeds based on the first actual speed waypoint - If Holding Pattern exists this may change the true airspeed
            FullRoute.ForEach(wpt => wpt.TargetSpeed = GetWptSpeed(wpt, wpt.PreviousWaypoint));

            // FullRoute and DisplayRoute must each hold at least one waypoint, because their first
            // entries are indexed without a check.
            FullRoute[0].Passed = true; //Set First Route Leg Passed Flag

            DisplayRoute.ForEach(wpt => wpt.TargetSpeed = GetWptSpeed(wpt, wpt.PreviousWaypoint));
            DisplayRoute[0].Passed = true; //Set First Route Leg Passed Flag

            // The grammar is reloaded only when the number of display waypoints has changed since
            // the last filing, and only while the sim is connected.
            if (DisplayRoute.Count != _filedDisplayWptCount)
            {
                _filedDisplayWptCount = DisplayRoute.Count;
                if (P2ASIM.IsConnected)
                    ComChannelMgr.speechRecognizer.LoadGrammar(30); //Reload Grammar with newly added Wpts
            }

            // A plan that is already Activated or Delivered keeps its state. Otherwise it becomes
            // Filed, the vector and approach start waypoints are cleared, and the long-handled
            // triggers are emptied.
            if(!new FltPlanState[] { FltPlanState.Activated, FltPlanState.Delivered}.Contains(State))
            {
                State = FltPlanState.Filed;
                VectorStartWpt = null;
                ApprStartWpt = null;
                DataMgr.FltStateMgr.LongHandledTriggers.Clear();
            }

            // The nearest active waypoint is set only when the user aircraft is airborne.
            if(!DataMgr.userAcft.OnGround)
                SetNearestActiveWpt();
        }

        public void AddAirway(Wpt startWpt, Wpt destwpt, Airway airway)
        {
            // Both waypoints are resolved to nav fixes by identifier and position before the
            // NavFix overload runs.
            NavFix FromNavFix = DataMgr.GetNavFix(startWpt.Identifier, startWpt.Position);
            NavFix ToNavFix = DataMgr.GetNavFix(destwpt.Identifier, destwpt.Position);
            AddAirway(FromNavFix, ToNavFix, airway);
        }

        public void AddAirway(NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            // Missing fixes, a missing airway or an airway with no segments leave the route
            // unchanged.
            if (FromNavFix == null || ToNavFix == null || Airway == null || Airway.Segments.Count == 0)
                return;

            List<AirwaySegment> airwayNetSegments = new List<AirwaySegment>();
            // Any Area_Nav segment selects GetAirway. Otherwise a first segment of type Jet
            // selects the high-level lookup and Victor the low-level one. For any other type, a
            // cruise altitude up to 18000 picks low, a higher one picks high, and an unset cruise
            // altitude picks GetAirway.
            if (Airway.Segments.Any(doc => doc.Type == AirwayType.Area_Nav))
                airwayNetSegments = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            else
                if (Airway.Segments.First().Type == AirwayType.Jet) //High Level Airway will always be all Jet segments
                airwayNetSegments = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            else
                if (Airway.Segments.First().Type == AirwayType.Victor ) //Low Level Airway will always be all Victor segments
                airwayNetSegments = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
            else 
                if (CruiseAltitude > 0)
                {
                    if (CruiseAltitude < 18001)
                        airwayNetSegments = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
                    else
                        airwayNetSegments = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
                }
            else
                    airwayNetSegments = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);

            // A null or empty lookup leaves the route unchanged.
            if (airwayNetSegments == null || airwayNetSegments.Count == 0)
                return;

            List<Wpt> wptsToAdd = new List<Wpt>();
            AirwaySegmentDirection dir = airwayNetSegments[0].Direction;
            // Forward order is used when the direction is Forward, or Unknown with the ends
            // matching from/to. The list takes the first NavFix1 and then each NavFix2, so
            // segments A–B and B–C give A, B, C.
            if (dir == AirwaySegmentDirection.Forward || (dir == AirwaySegmentDirection.Unknown && airwayNetSegments.First().NavFix1.Identifier == FromNavFix.Identifier && airwayNetSegments.Last().NavFix2.Identifier == ToNavFix.Identifier))
            {
                wptsToAdd.Add(new Wpt(airwayNetSegments.First().NavFix1, airwayNetSegments.First()));
                foreach (AirwaySegment seg in airwayNetSegments)
                    wptsToAdd.Add(new Wpt(seg.NavFix2, seg));
            }
            else
            if (dir == AirwaySegmentDirection.Backward || (dir == AirwaySegmentDirection.Unknown && airwayNetSegments.First().NavFix2.Identifier == FromNavFix.Identifier && airwayNetSegments.Last().NavFix1.Identifier == ToNavFix.Identifier))
            {
                // Backward order takes the first NavFix2 and then each NavFix1. If neither order
                // matches, wptsToAdd stays empty and nothing is inserted.
                wptsToAdd.Add(new Wpt(airwayNetSegments.First().NavFix2, airwayNetSegments.First()));
                foreach (AirwaySegment seg in airwayNetSegments)
                    wptsToAdd.Add(new Wpt(seg.NavFix1, seg));
            }

            // j stays 0, which inserts at the front, when the route is empty or the from fix is
            // not in it.
            int j = 0;
            if (route.Wpts.Count > 0 && wptsToAdd.Count > 0)
            {
                // The new waypoints go right after the first route waypoint whose identifier
                // matches the from fix.
                j = route.Wpts.FindIndex(wpt => wpt.Identifier == FromNavFix.Identifier) + 1;
                if (wptsToAdd.Count > 0 && j > 0)
                {
                    if (route.Wpts.Count > j - 1)
                    {
                        // A first new waypoint with the same identifier as the from fix, or a last
                        // one matching the waypoint after it, is passed to RemoveFirst or
                        // RemoveLast.
                        if (wptsToAdd.First().Identifier == route.Wpts[j - 1].Identifier)
                            wptsToAdd.RemoveFirst();

                        if (route.Wpts.Count > j)
                            if (wptsToAdd.Last().Identifier == route.Wpts[j].Identifier)
                                wptsToAdd.RemoveLast();
                    }
                }
            }

            if (wptsToAdd.Count > 0)
                route.InsertRange(j, wptsToAdd);
        }

        public void RemoveAirway(Wpt startWpt, Wpt destwpt, Airway airway)
        {
            // Both waypoints are resolved to nav fixes, as in AddAirway, before the NavFix
            // overload runs.
            NavFix FromNavFix = DataMgr.GetNavFix(startWpt.Identifier, startWpt.Position);
            NavFix ToNavFix = DataMgr.GetNavFix(destwpt.Identifier, destwpt.Position);
            RemoveAirway(FromNavFix, ToNavFix, airway);
        }

        public void RemoveAirway(NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null)
                return;

            List<AirwaySegment> airwayNetSegments = new List<AirwaySegment>();
            // The segment lookup is chosen as in AddAirway, but the segments only decide whether
            // anything is removed.
            if (Airway.Segments.Any(doc => doc.Type == AirwayType.Area_Nav))
                airwayNetSegments = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            else
            if (Airway.Segments.First().Type == AirwayType.Jet) //High Level Airway will always be all Jet segments
                airwayNetSegments = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            else
            if (Airway.Segments.First().Type == AirwayType.Victor) //Low Level Airway will always be all Victor segments
                airwayNetSegments = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
            else
             if (CruiseAltitude > 0)
            {
                if (CruiseAltitude < 18001)
                    airwayNetSegments = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
                else
                    airwayNetSegments = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else
                airwayNetSegments = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            
            if (airwayNetSegments.Count > 0)
            {
                // Everything after the from fix through the to fix, inclusive, is removed. With
                // route A, B, C, D, from A and to C, this removes B and C.
                int fromIndex = route.Wpts.FindIndex(wpt => wpt.Identifier == FromNavFix.Identifier) + 1;
                int toIndex = route.Wpts.FindIndex(wpt => wpt.Identifier == ToNavFix.Identifier);
                if (fromIndex > 0 && toIndex > fromIndex)
                    route.Wpts.RemoveRange(fromIndex, toIndex - fromIndex + 1);
            }
        }

        public Wpt GetLatLonWptFromLatLon(string LatLon)
        {
            // A hemisphere letter at index 2 marks the short whole-degree form, which is handled
            // with a nav fix lookup. A letter at index 4 marks a four-digit latitude and
            // five-digit longitude, each in degrees and minutes.
            if (LatLon[2] == 'S' || LatLon[2] == 'N')
                return GetNATWptFromLatLon(LatLon);

            // For example, "4530N07500W" gives the latitude digits "4530", the hemisphere 'N' at
            // index 4, the longitude digits "07500" and the final 'W'. A failed parse leaves 0.
            if (LatLon[4] == 'S' || LatLon[4] == 'N')
            {
                double Lat = 0.0;
                if (double.TryParse(LatLon.Substring(0, 4), out Lat))  //Lat
                {
                    // The zero and 90 substitutions act on the raw digit number before the minutes
                    // conversion.
                    if (Microsoft.VisualBasic.Conversion.Val(Lat) == 0)
                        Lat = 0.0001;
                    else if (Lat == 90)
                        Lat = 89.999;
                    if (LatLon[4] == 'S')
                        Lat *= -1;
                    // The first two digits are degrees and the last two are minutes, so 4530
                    // becomes 45.5.
                    Lat = Math.Truncate(Lat / 100) + Lat % 100 / 60;
                }

                double Long = 0.0;
                if (double.TryParse(LatLon.Substring(5, 5), out Long))   //Long
                {
                    if (Long == 0)
                        Long = 0.0001;
                    else if (Long == 180)
                        Long = 179.999;
                    if (LatLon.Last() == 'W')
                        Long *= -1;
                    // The sign is applied before conversion, and Truncate and % keep it. -7500
                    // becomes -75 + 0 = -75, and -4530 becomes -45.5.
                    Long = Math.Truncate(Long / 100) + Long % 100 / 60;
                }

                return new Wpt()
                {
                    Type = WptType.UserDefined,
                    Identifier = LatLon,
                    Name = LatLon,
                    Position = new GeoPoint(Lat, Long),
                    ViaType = RouteVia.viaDirect
                };
            }
            // A string with neither hemisphere position gives null.
            return null;
        }

        /// <summary>
        /// Parses the whole-degree form, such as "50N040W": two latitude digits, a hemisphere at
        /// index 2, three longitude digits and a final 'W' for west. That example becomes 50, -40.
        /// The parse results are not checked, so a failed parse leaves 0, which then becomes
        /// 0.0001.
        /// </summary>
        public Wpt GetNATWptFromLatLon(string LatLon)
        {
            double Lat = 0.0;
            bool fLat = double.TryParse(LatLon.Substring(0, 2), out Lat); //Lat
            if (Microsoft.VisualBasic.Conversion.Val(Lat) == 0)
                Lat = 0.0001;
            else if (Lat == 90)
                Lat = 89.999;

            if (LatLon[2] == 'S')
                Lat *= -1;

            double Long = 0.0;
            bool fLong = double.TryParse(LatLon.Substring(3, 3), out Long);  //lon
            if (Long == 0)
                Long = 0.0001;
            else if (Long == 180)
                Long = 179.999;

            if (LatLon.Last() == 'W')
                Long *= -1;

            // A nav fix found at that point is used as the waypoint. Otherwise a user-defined
            // waypoint named after the input string is created.
            NavFix navFix = DataMgr.GetNavFix(new GeoPoint(Lat, Long));
            Wpt wpt;

            if (navFix == null)
            {
                wpt = new Wpt()
                {
                    Type = WptType.UserDefined,
                    Identifier = LatLon,
                    Name = LatLon
                };
                wpt.Position = new GeoPoint(Lat, Long);
            }
            else
                wpt = new Wpt(navFix);

            wpt.ViaType = RouteVia.viaDirect;
            return wpt;                      
        }

        /// <summary>
        /// Builds a hemisphere-letter string joined by "%2B", the percent-encoded plus sign. For
        /// example, 45.5, -75.25 gives "N%2B45.5%2BW%2B75.25".
        /// </summary>
        private string GetSBLink(GeoPoint position)
        {
            string latLonLetter = "";
            string lngLonLetter = "";
            if (position.Latitude >= 0)
                latLonLetter = "N";
            else
                latLonLetter = "S";
            // Longitude 0 gets "W", because only values above zero count as east. Latitude 0 gets
            // "N".
            if (position.Longitude > 0)
                lngLonLetter = "E";
            else
                lngLonLetter = "W";
            return latLonLetter + "%2B" + Math.Round(Math.Abs(position.Latitude), 4).ToString() + "%2B" + lngLonLetter + "%2B" + Math.Round(Math.Abs(position.Longitude), 4).ToString();
        }
    }
}
