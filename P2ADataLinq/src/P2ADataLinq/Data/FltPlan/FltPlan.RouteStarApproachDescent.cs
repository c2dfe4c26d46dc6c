/*
 * Computes descent TargetAltitude values for the route, STAR and approach parts of the flight
 * plan. The route and STAR methods filter a waypoint list and trim trailing entries tied to the
 * destination. They pick a top and a floor altitude, may append a virtual T/O/D point toward the
 * destination airport, and then pass the list to AltitudeHelper. CalcSTARDescent can call
 * CalcRouteDescent and sets TODWaypoint. CalcApproachDescent starts from the TargetAltitude values
 * held on ActiveSTAR or Route, then rewrites DisplayRoute and caps DisplayRoute and FullRoute at
 * CruiseAltitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Fills TargetAltitude on route waypoints from cruise down to a floor altitude. It returns
        /// without changes unless the route is non-empty and at least one waypoint already has a
        /// positive TargetAltitude.
        /// </summary>
        public void CalcRouteDescent()
        {
            if (Route == null || Route.Wpts == null || Route.Wpts.Count == 0)
                return;
            if (!Route.Wpts.Any(i => i.TargetAltitude > 0))
                return;
            // Keeps only waypoints whose previous waypoint's identifier does not contain a caret
            // followed by the waypoint's own identifier.
            List<Wpt> excludeOriginatingWaypoints = Route.Wpts.Where(i => !i.PreviousWaypoint.Identifier.Contains("^" + i.Identifier)).ToList();
            int lastItem = excludeOriginatingWaypoints.Count - 1;
            // Nothing survived the filter, so there is no list to descend through.
            if (lastItem == -1)
                return;

            // Drops trailing waypoints whose predecessor's identifier contains the destination
            // ICAO, one per pass from the end. The lastItem > 0 condition stops at a single
            // remaining entry, so this loop never empties the list.
            while (lastItem > 0 && excludeOriginatingWaypoints[lastItem] != null && excludeOriginatingWaypoints[lastItem].PreviousWaypoint != null
                   && !string.IsNullOrEmpty(excludeOriginatingWaypoints[lastItem].PreviousWaypoint.Identifier)
                   && excludeOriginatingWaypoints[lastItem].PreviousWaypoint.Identifier.Contains(DestinationAirportICAO))
            {
                excludeOriginatingWaypoints.RemoveAt(lastItem);

                lastItem = excludeOriginatingWaypoints.Count - 1;
            }
            int msa;
            // Floor altitude without an approach: the STAR airport's MSA, or the destination's MSA
            // when no STAR is active. The value is passed through Helper.RoundAltitude with 100
            // and the destination's transition altitude.
            if (ActiveApproach == null)
            {
                msa = (int)Helper.RoundAltitude(ActiveSTAR != null ? ActiveSTAR.Airport.MSA : DestinationAirport.MSA, 100, (int)DestinationAirport.TransitionAltitude.Value);
            }
            else
            {
                // With an approach, the floor is the first approach waypoint that has a positive
                // TargetAltitude, or the approach MSA when none has one.
                Wpt firstApprWpt = ActiveApproach.NamedWpts.FirstOrDefault(x => x.TargetAltitude > 0);
                msa = (int)Helper.RoundAltitude((firstApprWpt != null && firstApprWpt.TargetAltitude > 0) ? firstApprWpt.TargetAltitude : ActiveApproach.MSA, 100, (int)DestinationAirport.TransitionAltitude.Value);
            }

            Wpt firstWpt = excludeOriginatingWaypoints.FirstOrDefault();
            // A leading waypoint tagged Runway or Airport is removed so the descent list does not
            // start at an airfield point. Only the first entry is checked.
            if (firstWpt != null && firstWpt.Tag != null && (firstWpt.Tag is Runway || firstWpt.Tag is Airport)) 
                excludeOriginatingWaypoints.RemoveAt(0);

            // add virtual going down from last waypoint to airport when it's more than 15 nm
            Wpt lastWypt = excludeOriginatingWaypoints.LastOrDefault();
            // Both positions must be present before the distance and bearing calls below can be
            // made.
            if (lastWypt != null && lastWypt.Position != null && DestinationAirport?.Position != null)
            {
                var distanceToDestAirport = lastWypt.Position.DistanceTo(DestinationAirport.Position);
                if (distanceToDestAirport > 15)
                {
                    // The bearing runs from the airport toward the last waypoint, so the point 15
                    // nm out on that radial lies between them. Example: with a last waypoint 40 nm
                    // from the field, a T/O/D point is added 15 nm from the field, about 25 nm
                    // beyond the waypoint.
                    var bearingToDestAirport = DestinationAirport.Position.BearingToTrue(lastWypt.Position);
                    var geo = Geo.GetLatLonOfRadialDistanceNM(DestinationAirport.Position, bearingToDestAirport, 15);
                    if (geo != null)
                    {
                        // The point carries the identifier Idents.T_O_D, which the check after the
                        // altitude calculation looks for. It also takes the airport's magnetic
                        // variation.
                        excludeOriginatingWaypoints.Add(new Wpt(geo, Idents.T_O_D, null, DestinationAirport.MagVariation));
                    }
                }
            }

            // The list is passed in and gets its target altitudes here. The top altitude is the
            // value held in cruiseAltitude, and msa is the lowest altitude.
            AltitudeHelper.ComputeStarTargetAltitudes(excludeOriginatingWaypoints, acftProfile.DescentRate, acftProfile.DescentTAS, cruiseAltitude, msa);

            // This restores the last waypoint that was removed during compute target altitude.
            Wpt lastWpt = excludeOriginatingWaypoints.LastOrDefault();
            if (lastWpt != null)
            {
                if (lastWpt.Identifier == Idents.T_O_D) //this was the case with SFO, because T/O/D is excluded within ComputeStarTargetAltitudes, so we just take the one before
                {
                    // The Count check keeps index Count - 2 valid. With a single entry, the T/O/D
                    // point itself stays selected.
                    if (excludeOriginatingWaypoints.Count() >= 2)
                        lastWpt = excludeOriginatingWaypoints[excludeOriginatingWaypoints.Count - 2];
                }
                // Untagged waypoints keep the value AltitudeHelper assigned. A Runway or Airport
                // tag sets the altitude to that field's elevation, and the int cast drops any
                // fraction. Any other tag copies the previous waypoint's target altitude, when
                // there is a previous waypoint.
                if (lastWpt.Tag != null)
                {
                    switch (lastWpt.Tag)
                    {
                        case Runway rw:
                            lastWpt.TargetAltitude = (int)rw.Elevation.Value;
                            break;
                        case Airport air:
                            lastWpt.TargetAltitude = (int)air.Elevation.Value;
                            break;
                        default:
                            if (lastWpt.PreviousWaypoint != null)
                                lastWpt.TargetAltitude = lastWpt.PreviousWaypoint.TargetAltitude;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same route descent steps as CalcRouteDescent, but reads the working list
        /// through Last(), First() and index 0. Its floor uses the approach's first named waypoint,
        /// rather than the first one with a positive altitude.
        /// </summary>
        public void CalcRouteDescentOriginal()
        {
            if (Route == null || Route.Wpts.Count == 0 || !Route.Wpts.Any(i => i.TargetAltitude > 0))
                return;

            var excludeOriginatingWaypoints = Route.Wpts.Where(i => !i.PreviousWaypoint.Identifier.Contains("^" + i.Identifier)).ToList();
  
            // Trims trailing waypoints whose predecessor's identifier contains the destination
            // ICAO, re-reading Last() after each removal.
            while (excludeOriginatingWaypoints.Last().PreviousWaypoint != null && excludeOriginatingWaypoints.Last().PreviousWaypoint.Identifier.Contains(DestinationAirportICAO))
            {
                excludeOriginatingWaypoints.RemoveAt(excludeOriginatingWaypoints.Count - 1);
            }

            // The floor is chosen in one expression. Without an approach, it is the STAR airport
            // MSA, else the destination MSA. With an approach, it is the first named waypoint's
            // TargetAltitude when positive, else the approach MSA. The result is then rounded with
            // 100 and the transition altitude.
            int msa = (int)Helper.RoundAltitude((ActiveApproach == null ? (ActiveSTAR != null ? (ActiveSTAR.Airport.MSA) : (DestinationAirport.MSA)) : ActiveApproach.NamedWpts.First().TargetAltitude > 0 ? ActiveApproach.NamedWpts.First().TargetAltitude : ActiveApproach.MSA), 100, (int)DestinationAirport.TransitionAltitude.Value);
            
            if (excludeOriginatingWaypoints[0].Tag is Runway || excludeOriginatingWaypoints[0].Tag is Airport)
                excludeOriginatingWaypoints.RemoveAt(0);

            // add virtual going down from last waypoint to airport when it's more than 15 nm
            if (excludeOriginatingWaypoints.Last().Position.DistanceTo(DestinationAirport.Position) > 15)
            {
                // Same 15 nm rule as CalcRouteDescent: the T/O/D point sits 15 nm from the airport
                // on the radial toward the last waypoint.
                GeoPoint altPos = Geo.GetLatLonOfRadialDistanceNM(DestinationAirport.Position, DestinationAirport.Position.BearingToTrue(excludeOriginatingWaypoints.Last().Position), 15);
                excludeOriginatingWaypoints.Add(new Wpt(altPos, Idents.T_O_D, null, DestinationAirport.MagVariation));
            }

            AltitudeHelper.ComputeStarTargetAltitudes(excludeOriginatingWaypoints, acftProfile.DescentRate, acftProfile.DescentTAS, cruiseAltitude, msa);

            Wpt lastWpt = excludeOriginatingWaypoints.Last();
            // When the last entry is the added T/O/D point, the entry before it receives the final
            // altitude adjustment instead.
            if (lastWpt.Identifier == Idents.T_O_D)
                lastWpt = excludeOriginatingWaypoints.NextToLast();

            if (lastWpt.Tag != null)
            {
                switch (lastWpt.Tag)
                {
                    case Runway rw:
                        lastWpt.TargetAltitude = (int)rw.Elevation.Value;
                        break;
                    case Airport air:
                        lastWpt.TargetAltitude = (int)air.Elevation.Value;
                        break;
                    default:
                        // Any other tag copies the previous waypoint's target altitude onto the
                        // last waypoint.
                        lastWpt.TargetAltitude = lastWpt.PreviousWaypoint.TargetAltitude;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills target altitudes for the active STAR's named waypoints. The top, starSetAltitude,
        /// starts at cruiseAltitude and can be lowered by route constraints or by a descent
        /// estimated from a fix on DisplayRoute. The bottom, last_wpt_alt, comes from STAR
        /// constraints, MSAs or the approach. Sets TODWaypoint as a side effect.
        /// </summary>
        public void CalcSTARDescent()
        {
            if (ActiveSTAR == null || ActiveSTAR.NamedWpts == null || ActiveSTAR.NamedWpts.Count == 0)
                return;

            // The filter uses FirstWaypoint, not PreviousWaypoint. It drops named waypoints whose
            // FirstWaypoint identifier contains a caret plus their own identifier.
            List<Wpt> excludeOriginatingWaypoints = ActiveSTAR.NamedWpts.Where(i => !i.FirstWaypoint.Identifier.Contains("^" + i.Identifier)).ToList();
            if (excludeOriginatingWaypoints.Count == 0)
                return;

            // we need to take into account the descent from climband cruise
            int starSetAltitude = cruiseAltitude;
            // The route-based top adjustment runs only when DisplayRoute has a navigational fix
            // and no STAR waypoint carries a runway transition.
            bool TODWaypointOnOriginalRoute = DisplayRoute.Any(x => x.IsNevigationalFix == true);
            bool STARwithRunwayTransition = ActiveSTAR.NamedWpts.Any(w => w.RunwayTransition != null);
            if (TODWaypointOnOriginalRoute && STARwithRunwayTransition == false) // don't put this in the descent profile calc for star wpts for star with runway transition. wpts after TOD on main route are handled by SID
            {
                TODWaypoint = DisplayRoute.Find(x => x.IsNevigationalFix == true);
                if (Route.Wpts.Any(i => i.TargetAltitude > 0)) // we have a route with altitude constraints. Use last alt. constraint
                {
                    CalcRouteDescent();
                    // CalcRouteDescent has just written route altitudes. The last route waypoint
                    // with a positive value becomes the STAR's top, and the cruise value stays if
                    // none qualifies.
                    Wpt lastRouteWpt = Route.Wpts.LastOrDefault(i => i.TargetAltitude > 0);
                    if (lastRouteWpt != null)
                        starSetAltitude = lastRouteWpt.TargetAltitude;
                }
                else if (TODWaypoint != null) // we don't heave an altitude constrain on route but if we have a manually added TOD we calculate the distance to first star wpt considering descent rate
                {
                    // Finds the first named leg whose header is "SID". When one exists, the top
                    // comes from the CruiseAltitude property instead of a distance-based
                    // reduction.
                    FPLeg firstNamedLeg = ActiveSTAR.NamedLegs.Where(g => g.Leg != null).FirstOrDefault(i => i.Leg.Header == "SID");

                    if (firstNamedLeg != null) // star has a runway transition... so we need to offset the distancedescent to the end of SID leg
                    {
                        starSetAltitude = CruiseAltitude;
                    }
                    else
                    {
                        // The first STAR waypoint with a position marks the end of the descent
                        // measured from the TOD fix.
                        Wpt firstStarWpt = ActiveSTAR.NamedWpts.FirstOrDefault(w => w.Position != null);

                        if (firstStarWpt != null && firstStarWpt.Position != null)
                        {
                            var dist2FirstSTARWpt = TODWaypoint.Position.DistanceTo(firstStarWpt.Position);
                            // Minutes are distance over PlanGS times 60, and multiplying by
                            // DescentRate gives feet lost. Example: 30 nm at a PlanGS of 360 is 5
                            // minutes. At 1500 ft/min that is 7500 ft, so from 35000 the top
                            // becomes 27500 before RoundAltitude with 100 and 18000.
                            var descentInMins = (dist2FirstSTARWpt / PlanGS) * 60;
                            var descentDistInFeetFromTODWp = descentInMins * DescentRate;
                            starSetAltitude = (int)Helper.RoundAltitude(cruiseAltitude - descentDistInFeetFromTODWp, 100, 18000);
                        }
                    }
                }
            }

            // we need to remove waypoints that lead to destination airport
            while (excludeOriginatingWaypoints.Count > 1 && excludeOriginatingWaypoints[excludeOriginatingWaypoints.Count - 1] != null
                   && excludeOriginatingWaypoints[excludeOriginatingWaypoints.Count - 1].PreviousWaypoint != null
                   && !string.IsNullOrEmpty(excludeOriginatingWaypoints[excludeOriginatingWaypoints.Count - 1].PreviousWaypoint.Identifier)
                   && excludeOriginatingWaypoints[excludeOriginatingWaypoints.Count - 1].PreviousWaypoint.Identifier.Contains(DestinationAirportICAO))
            {
                // Removes one trailing waypoint per pass. The Count > 1 guard leaves at least one
                // entry.
                excludeOriginatingWaypoints.RemoveAt(excludeOriginatingWaypoints.Count - 1);
            }

            // final verification to avoid descending before cruise
            RepairWpts(ref excludeOriginatingWaypoints);

            // RepairWpts takes the list by ref and can replace it, so emptiness is checked again
            // afterwards.
            if (excludeOriginatingWaypoints.Count == 0)
            {
                return;
            }

            int last_wpt_alt;

            // LastOrDefault can return null when every named waypoint contains the destination
            // ICAO, so the result is checked for null before use.
            Wpt lastNamedWpt = ActiveSTAR.NamedWpts.LastOrDefault(i => !i.Identifier.Contains(DestinationAirportICAO));
            if (lastNamedWpt != null && lastNamedWpt.Identifier.Contains(DestinationAirportICAO))
                lastNamedWpt = ActiveSTAR.NamedWpts.NextToLast();
            // Bottom altitude, in order of preference. First, the last non-destination named
            // waypoint's FirstAltitude, when it has a constraint. Next, the STAR airport's
            // positive MSA. Then the first approach waypoint with a positive altitude plus 1000.
            // Last, the approach MSA, or 3000. Example: an approach fix at 2500 with nothing
            // earlier gives 3500.
            if (lastNamedWpt != null && lastNamedWpt.AltitudeConstraint != AltitudeConstraints.none && lastNamedWpt.FirstAltitude != null)
            {
                last_wpt_alt = lastNamedWpt.FirstAltitude.Value;
            }
            else if (ActiveSTAR.Airport != null && ActiveSTAR.Airport.MSA > 0)
                last_wpt_alt = ActiveSTAR.Airport.MSA;
            else if (ActiveApproach?.NamedWpts?.FirstOrDefault(i => i.TargetAltitude > 0) is Wpt wpt && wpt.TargetAltitude > 0)
                last_wpt_alt = wpt.TargetAltitude + 1000;
            else
                last_wpt_alt = ActiveApproach?.MSA ?? 3000;

            // add virtual going down from star to airport when it's more than 40 nm
            Wpt lastPosWpt = excludeOriginatingWaypoints.LastOrDefault();
            if (lastPosWpt != null && lastPosWpt.Position != null && DestinationAirport?.Position != null)
            {
                double distanceToDestAirport = lastPosWpt.Position.DistanceTo(DestinationAirport.Position);
                // Beyond 40 nm, a T/O/D point is placed halfway along the radial toward the last
                // waypoint. Example: with a last waypoint 60 nm from the field, the point goes 30
                // nm from the field.
                if (distanceToDestAirport > 40)
                {
                    double bearingToDestAirport = DestinationAirport.Position.BearingToTrue(excludeOriginatingWaypoints.Last().Position);
                    double distanceToVirtualPos = distanceToDestAirport / 2;
                    GeoPoint altPos = Geo.GetLatLonOfRadialDistanceNM(DestinationAirport.Position, bearingToDestAirport, distanceToVirtualPos);
                    if (altPos != null)
                    {
                        excludeOriginatingWaypoints.Add(new Wpt(altPos, Idents.T_O_D, null, DestinationAirport.MagVariation));
                    }
                }
            }

            Wpt destWptOriginal = null;
            Wpt destWaypoint = excludeOriginatingWaypoints.LastOrDefault();
            if (destWaypoint != null)
            {
                // A trailing waypoint whose identifier contains the destination ICAO is kept out
                // of the AltitudeHelper call and appended again afterwards. It can then take the
                // field elevation in the switch below.
                if (destWaypoint.Identifier.Contains(DestinationAirportICAO))
                {
                    destWptOriginal = destWaypoint;
                    excludeOriginatingWaypoints.RemoveAt(excludeOriginatingWaypoints.Count - 1);
                }
            }
            // Top is starSetAltitude and bottom is last_wpt_alt, matching the cruise and msa pair
            // used in CalcRouteDescent.
            AltitudeHelper.ComputeStarTargetAltitudes(excludeOriginatingWaypoints, acftProfile.DescentRate, acftProfile.DescentTAS, starSetAltitude, last_wpt_alt);

            if (destWptOriginal != null)// re-add airport if it was removed originally.
            {
                excludeOriginatingWaypoints.Add(destWptOriginal);
            }

            Wpt lastWpt = excludeOriginatingWaypoints.LastOrDefault();
            if (lastWpt != null)
            {
                // Only a Runway or Airport tag changes the last waypoint. With any other tag, or
                // none, the computed altitude stays.
                switch (lastWpt.Tag)
                {
                    case Runway rw:
                        lastWpt.TargetAltitude = (int)rw.Elevation.Value;
                        break;
                    case Airport air:
                        lastWpt.TargetAltitude = (int)air.Elevation.Value;
                        break;
                }
            }

        }

        /// <summary>
        /// Follows the same STAR steps as CalcSTARDescent through direct First() and Last()
        /// lookups. It detects the destination with Matches(DestinationWpt) and takes the
        /// route-based top from Route.Wpts.Last().
        /// </summary>
        public void CalcSTARDescentOriginal()
        {
            if (ActiveSTAR == null || ActiveSTAR.NamedWpts.Count == 0)
                return;

            List<Wpt> excludeOriginatingWaypoints = new List<Wpt>();
            excludeOriginatingWaypoints.AddRange(ActiveSTAR.NamedWpts.Where(i => !i.FirstWaypoint.Identifier.Contains("^" + i.Identifier)).ToList());

            // we need to take into account the descent from climband cruise
            int starSetAltitude = cruiseAltitude;
            if (DisplayRoute.Any(x => x.IsNevigationalFix == true) && !ActiveSTAR.NamedWpts.Any(w => w.RunwayTransition != null)) // don't put this in the descent profile calc for star wpts for star with runway transition. wpts after TOD on main route are handled by SID
            {
                TODWaypoint = DisplayRoute.Find(x => x.IsNevigationalFix == true);
                if (Route.Wpts.Any(i => i.TargetAltitude > 0)) // we have a route with altitude constraints. Use last alt. constraint
                {
                    CalcRouteDescent();
                    // Takes the last route waypoint's TargetAltitude as written by the
                    // CalcRouteDescent call just above.
                    starSetAltitude = Route.Wpts.Last().TargetAltitude;
                }
                else if (TODWaypoint != null) // we don't heave an altitude constrain on route but if we have a manually added TOD we calculate the distance to first star wpt considering descent rate
                {
                    // Same time-and-rate estimate as CalcSTARDescent, measured to the STAR's first
                    // named waypoint.
                    var distanceToFirstStarWpt = TODWaypoint.Position.DistanceTo(ActiveSTAR.NamedWpts.First().Position);
                    var descentInMins = (distanceToFirstStarWpt / PlanGS) * 60;
                    var descentDistInFeetFromTODWp = descentInMins * DescentRate;
                    starSetAltitude = (int)Helper.RoundAltitude(cruiseAltitude - descentDistInFeetFromTODWp, 100, 18000);
                }
            }

            // we need to remove waypoints that lead to destination airport
            while (excludeOriginatingWaypoints.Last().PreviousWaypoint != null && excludeOriginatingWaypoints.Last().PreviousWaypoint.Identifier.Contains(DestinationAirportICAO))
                excludeOriginatingWaypoints.RemoveAt(excludeOriginatingWaypoints.Count - 1);

            // final verification to avoid descending before cruise
            RepairWpts(ref excludeOriginatingWaypoints);

            int last_wpt_alt = -1;

            // Bottom altitude comes from the STAR's final named waypoint constraint. The
            // fallbacks, in order, are the STAR airport MSA, the first approach waypoint plus
            // 1000, the approach MSA, and 3000.
            if (ActiveSTAR.NamedWpts.Last().AltitudeConstraint != AltitudeConstraints.none)
                last_wpt_alt = (int)ActiveSTAR.NamedWpts.Last().FirstAltitude;
            else if (ActiveSTAR.Airport.MSA > 0)
                last_wpt_alt = ActiveSTAR.Airport.MSA;
            else
                last_wpt_alt = (ActiveApproach?.NamedWpts.First().TargetAltitude > 0) ? ActiveApproach.NamedWpts.First().TargetAltitude + 1000 : ActiveApproach?.MSA ?? 3000;

            // add virtual going down from star to airport when it's more than 40 nm
            if (excludeOriginatingWaypoints.Last().Position.DistanceTo(DestinationAirport.Position) > 40)
            {
                GeoPoint altPos = Geo.GetLatLonOfRadialDistanceNM(DestinationAirport.Position, DestinationAirport.Position.BearingToTrue(excludeOriginatingWaypoints.Last().Position), DestinationAirport.Position.DistanceTo(excludeOriginatingWaypoints.Last().Position) / 2);
                // An empty geo point is not added, in addition to the null check.
                if (altPos != null && !altPos.IsEmpty)
                    excludeOriginatingWaypoints.Add(new Wpt(altPos, Idents.T_O_D, null, DestinationAirport.MagVariation));
            }

            Wpt destWptOriginal = null;
            // A last entry that matches DestinationWpt is removed before the altitude calculation
            // and restored after it.
            if (excludeOriginatingWaypoints.Last().Matches(DestinationWpt))
            {
                destWptOriginal = excludeOriginatingWaypoints.Last();
                excludeOriginatingWaypoints.RemoveLast();
            }
            AltitudeHelper.ComputeStarTargetAltitudes(excludeOriginatingWaypoints, acftProfile.DescentRate, acftProfile.DescentTAS, starSetAltitude, last_wpt_alt);
            if (destWptOriginal != null) // re-add airport if it was removed originally.
                excludeOriginatingWaypoints.Add(destWptOriginal);

            Wpt lastWpt = excludeOriginatingWaypoints.Last();
            if (lastWpt.Tag != null)
            {
                switch (lastWpt.Tag)
                {
                    case Runway rw:
                        lastWpt.TargetAltitude = (int)rw.Elevation.Value;
                        break;
                    case Airport air:
                        lastWpt.TargetAltitude = (int)air.Elevation.Value;
                        break;
                }
            }
            
        }

        /// <summary>
        /// Fills target altitudes on the approach's named waypoints between a floor and an arrival
        /// altitude taken from the STAR or route. It then splices the approach into DisplayRoute
        /// when activated, and caps every DisplayRoute and FullRoute altitude at CruiseAltitude.
        /// </summary>
        public void CalcApproachDescent()
        {
            if (ActiveApproach == null || ActiveApproach.NamedWpts == null || ActiveApproach.NamedWpts.Count == 0)
                return;
            // Consider the planned activeSTAR or  the top of descent route?
            int arrivalAltitude;
            // With two or more STAR waypoints, the arrival altitude is the last one's
            // TargetAltitude, or the one before it when the last identifier contains the
            // destination ICAO. Count >= 2 keeps idx at 0 or above after the decrement.
            if (ActiveSTAR != null && ActiveSTAR.NamedWpts.Count >= 2)
            {
                int idx = ActiveSTAR.NamedWpts.Count - 1;
                if (ActiveSTAR.NamedWpts[idx].Identifier.Contains(DestinationAirportICAO))
                    idx--;
                Wpt beforeDestination = ActiveSTAR.NamedWpts[idx];
                if (beforeDestination != null)
                {
                    arrivalAltitude = beforeDestination.TargetAltitude;
                }
                else
                {
                    arrivalAltitude = CruiseAltitude;
                }
            }
            else
            {
                // Without a STAR of two or more waypoints, the arrival altitude is the last route
                // waypoint with a positive TargetAltitude, falling back to CruiseAltitude.
                if (Route != null && Route.Wpts != null && Route.Wpts.Count > 0)
                {
                    Wpt last = Route.Wpts.LastOrDefault(i => i.TargetAltitude > 0);
                    arrivalAltitude = (last != null) ? last.TargetAltitude : CruiseAltitude;

                }
                else
                {
                    arrivalAltitude = CruiseAltitude;
                }
            }
            int minAltitude;
            if (ActiveApproach != null)
                minAltitude = ActiveApproach.MSA;
            else
                minAltitude = DestinationAirport.MSA;
            // The floor is capped at the arrival altitude so it never exceeds the top. Example: an
            // arrival of 2000 with an approach MSA of 3000 sets both ends to 2000.
            if (arrivalAltitude < minAltitude)
                minAltitude = arrivalAltitude;

            AltitudeHelper.ComputeApproachTargetAltitudes(ActiveApproach.NamedWpts, acftProfile.ApprDescentRate, acftProfile.ApprTAS, minAltitude, arrivalAltitude);

            // Splicing is attempted only when some named waypoint's identifier equals the fix
            // identifier of the approach's first leg.
            Wpt fafWpt = ActiveApproach.NamedWpts.FirstOrDefault(i => i.Identifier == ActiveApproach.Leg(0).FixIdentifier);
            if (fafWpt != null)
            {
                // Reapply the approach to Displayroute
                // From the first approach point in the route (a vectored start or TOD may precede the first leg's fix).
                var fafIndex = DisplayRoute.FindIndex(i => ActiveApproach.NamedWpts.Contains(i));
                // FindIndex gives -1 when no DisplayRoute entry is in the approach list, and
                // DisplayRoute is then left as is.
                if (fafIndex > -1)
                {
                    // When activated, everything from the first approach waypoint to the end of
                    // DisplayRoute is replaced by the approach's named waypoints, which now carry
                    // the computed altitudes.
                    if (ActiveApproach.IsActivated)
                    {
                        DisplayRoute.RemoveRange(fafIndex, DisplayRoute.Count - fafIndex);
                        DisplayRoute.AddRange(ActiveApproach.NamedWpts);
                    }
                }
            }
            // Double check that our cruise is lower than the planned.
            DisplayRoute.ForEach((obj) => { if (obj != null) { if (obj.TargetAltitude > CruiseAltitude) { obj.TargetAltitude = CruiseAltitude; } } });
            // FullRoute gets the same clamp, and null entries are skipped. Example: 37000 with
            // CruiseAltitude 35000 becomes 35000, while 12000 is left unchanged.
            FullRoute.ForEach((obj) => { if (obj != null) { if (obj.TargetAltitude > CruiseAltitude) { obj.TargetAltitude = CruiseAltitude; } } });
        }
        /// <summary>
        /// Same approach steps with values taken directly. The arrival altitude comes from the
        /// STAR's next-to-last named waypoint, else the last route waypoint when the route has
        /// entries, else CruiseAltitude. DisplayRoute is cut at the first entry whose identifier
        /// equals the first leg's fix identifier.
        /// </summary>
        public void CalcApproachDescentOriginal()
        {
            if (ActiveApproach == null || ActiveApproach.NamedWpts.Count == 0)
                return;
            // Consider the planned activeSTAR or  the top of descent route?
            int arrivalAltitude = (ActiveSTAR != null) ? ActiveSTAR.NamedWpts.NextToLast().TargetAltitude : (Route.Count() > 0) ? Route.Wpts.Last().TargetAltitude : CruiseAltitude;
            // The floor is the approach MSA, since ActiveApproach is non-null past the opening
            // check, and it is capped at the arrival altitude below.
            int minAltitude = (ActiveApproach != null) ? ActiveApproach.MSA : DestinationAirport.MSA;
            if (arrivalAltitude < minAltitude)
                minAltitude = arrivalAltitude;

            AltitudeHelper.ComputeApproachTargetAltitudes(ActiveApproach.NamedWpts, acftProfile.ApprDescentRate, acftProfile.ApprTAS, minAltitude, arrivalAltitude);

            // Reapply the approach to Displayroute
            var fafIndex = DisplayRoute.FindIndex(i => i.Identifier == ActiveApproach.Leg(0).FixIdentifier);
            if (fafIndex > -1)
            {
                if (ActiveApproach.IsActivated)
                {
                    DisplayRoute.RemoveRange(fafIndex, DisplayRoute.Count - fafIndex);
                    DisplayRoute.AddRange(ActiveApproach.NamedWpts);
                }
            }
            // Double check that our cruise is lower than the planned.
            DisplayRoute.ForEach((obj) => { if (obj != null) { if (obj.TargetAltitude > CruiseAltitude) { obj.TargetAltitude = CruiseAltitude; } } });
            FullRoute.ForEach((obj) => { if (obj != null) { if (obj.TargetAltitude > CruiseAltitude) { obj.TargetAltitude = CruiseAltitude; } } });
        }

    }
}
