/*
 * Checks a flight plan before use and derives its climb figures. Validate runs guard checks in
 * order: airports present, nonzero ground speed and cruise altitude, and a STAR runway that
 * matches the approach. It then collects the highest altitude floor set by SID, route, STAR and
 * approach constraints and tests cruise altitude against it, along with route ceilings and an
 * optional terrain check on each leg. On success it links route neighbours, rebuilds the routes
 * and runs CalcAltitudes, whose climb, descent and speed passes run in a fixed order.
 * CalcStepClimb separately derives FirstClimbAltitude and StepClimbIncrement from field elevation,
 * cruise altitude and SID constraints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows;
using NLog;
using LinqToDB.Mapping;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns false at the first failed check, with ValidityMessage describing it. The early
        /// checks overwrite the message; the later ceiling and terrain checks append to it. Once
        /// every check passes, the result is true even if rebuilding the routes throws.
        /// </summary>
        public bool Validate()
        {
            if (DepartureAirport == null || DestinationAirport == null)
            {
                ValidityMessage = L._("F_30_Lst_DestNotPres");
                return false;
            }

            if (this.PlanGS == 0 || this.CruiseAltitude == 0)
            {
                ValidityMessage = L._("F_30_Lst_InvalidPlanGsCruiseAlt");
                return false;
            }

            // This check runs only when the STAR has an active runway and an approach is selected.
            // A different approach runway still passes if the STAR lists it. Example: the STAR is
            // active on 27L, the approach uses 27R, and the STAR's runway names include 27R, so
            // validation continues.
            if (ActiveSTAR != null && !String.IsNullOrEmpty(ActiveSTAR.ActiveRunwayName) && ActiveApproach != null)
            {
                if (ActiveSTAR.ActiveRunwayName != ActiveApproach.RunwayName)
                {
                    if (!ActiveSTAR.RunwayNames.Contains(ActiveApproach.RunwayName))
                    {
                        ValidityMessage = L._("F_30_Lst_STARNotAssociatedWithAppch");
                        return false;
                    }
                }
            }

            // minAltitude holds the highest floor found so far and nextWaypoint the waypoint that
            // sets it. Each later source replaces both only when it is strictly higher, so on a
            // tie the earlier source is kept.
            int minAltitude = 0;
            Wpt nextWaypoint = null;
            if (ActiveSID != null)
            {
                if (!AppSettings.ATCIgnoresSIDAltitudeRestrictions)
                {
                    // For the SID, the candidate is the last waypoint by Order that has a
                    // TopAltitude, not the highest one. The last waypoint with a BottomAltitude
                    // replaces it only when that bottom is higher.
                    nextWaypoint = ActiveSID.FullWpts.FindAll(p => p.TopAltitude > 0).OrderBy(p => p.Order).LastOrDefault();
                    if (nextWaypoint != null)
                    {
                        minAltitude = nextWaypoint.TopAltitude;
                    }

                    Wpt lowerAltitudeConstrainedWpt = ActiveSID.FullWpts.FindAll(p => p.BottomAltitude > 0).OrderBy(p => p.Order).LastOrDefault();
                    if (lowerAltitudeConstrainedWpt != null && lowerAltitudeConstrainedWpt.BottomAltitude > minAltitude)
                    {
                        nextWaypoint = lowerAltitudeConstrainedWpt;
                        minAltitude = nextWaypoint.BottomAltitude;
                    }
                }
            }

            if (this.Route.Count() > 0)
            {
                // On the route, an at-or-above waypoint sets its floor through TopAltitude, while
                // a between waypoint sets it through BottomAltitude. Each group contributes only
                // its highest value.
                Wpt highestMinAltConstrainedWpt = this.Route.AtOrAboveAltitudeConstrainedWpts().OrderByDescending(p => p.TopAltitude).ToList().FirstOrDefault();
                if (highestMinAltConstrainedWpt != null)
                {
                    if (highestMinAltConstrainedWpt.TopAltitude > minAltitude)
                    {
                        nextWaypoint = highestMinAltConstrainedWpt;
                        minAltitude = nextWaypoint.TopAltitude;
                    }
                }

                highestMinAltConstrainedWpt = this.Route.BetweenAltitudeConstrainedWpts().OrderByDescending(p => p.BottomAltitude).ToList().FirstOrDefault();
                if (highestMinAltConstrainedWpt != null)
                {
                    if (highestMinAltConstrainedWpt.BottomAltitude > minAltitude)
                    {
                        nextWaypoint = highestMinAltConstrainedWpt;
                        minAltitude = nextWaypoint.BottomAltitude;
                    }
                }
            }

            // STAR floors follow the same pattern as the route and are skipped when the setting
            // says ATC ignores STAR restrictions. Approach floors below have no such setting and
            // are always considered.
            if (ActiveSTAR != null)
            {
                if (!AppSettings.ATCIgnoresSTARAltitudeRestrictions)
                {
                    Wpt highestMinAltConstrainedWpt = ActiveSTAR.AtOrAboveAltitudeConstrainedWpts.OrderByDescending(p => p.TopAltitude).ToList().FirstOrDefault();
                    if (highestMinAltConstrainedWpt != null)
                    {
                        if (highestMinAltConstrainedWpt.TopAltitude > minAltitude)
                        {
                            nextWaypoint = highestMinAltConstrainedWpt;
                            minAltitude = nextWaypoint.TopAltitude;
                        }
                    }

                    highestMinAltConstrainedWpt = ActiveSTAR.BetweenAltitudeConstrainedWpts.OrderByDescending(p => p.BottomAltitude).ToList().FirstOrDefault();
                    if (highestMinAltConstrainedWpt != null)
                    {
                        if (highestMinAltConstrainedWpt.BottomAltitude > minAltitude)
                        {
                            nextWaypoint = highestMinAltConstrainedWpt;
                            minAltitude = nextWaypoint.BottomAltitude;
                        }
                    }
                }
            }

            if (ActiveApproach != null)
            {
                Wpt highestMinAltConstrainedWpt = ActiveApproach.AtOrAboveAltitudeConstrainedWpts.OrderByDescending(p => p.TopAltitude).ToList().FirstOrDefault();
                if (highestMinAltConstrainedWpt != null)
                {
                    if (highestMinAltConstrainedWpt.TopAltitude > minAltitude)
                    {
                        nextWaypoint = highestMinAltConstrainedWpt;
                        minAltitude = nextWaypoint.TopAltitude;
                    }
                }

                highestMinAltConstrainedWpt = ActiveApproach.BetweenAltitudeConstrainedWpts.OrderByDescending(p => p.BottomAltitude).ToList().FirstOrDefault();
                if (highestMinAltConstrainedWpt != null)
                {
                    if (highestMinAltConstrainedWpt.BottomAltitude > minAltitude)
                    {
                        nextWaypoint = highestMinAltConstrainedWpt;
                        minAltitude = nextWaypoint.BottomAltitude;
                    }
                }
            }

            // minAltitude only ever rises together with nextWaypoint, so a positive cruise
            // altitude below it means nextWaypoint is set. Example: cruise 8000 with a STAR
            // at-or-above 10000 fails, and the message names 10000 and that STAR waypoint.
            if ((this.CruiseAltitude < minAltitude) && !AppSettings.IgnoreAirwayAltitudeRestrictions)
            {
                ValidityMessage = L._("F_30_Lst_AutorAboveRestricRteCrTApd") + SpeechGenerator.AltitudeDisplay(minAltitude, 0, true) + L._("apd_at") + nextWaypoint.Identifier;
                return false;
            }

            if (this.Route.Count() > 0)
            {
                if (!AppSettings.IgnoreAirwayAltitudeRestrictions)
                {
                    // Collects between-constrained route waypoints that carry a ceiling. It then
                    // drops any whose identifier matches a named SID or STAR waypoint. The loop
                    // runs backwards so that removing an entry does not shift the entries not yet
                    // visited.
                    List<Wpt> wptsWithBelowAltitudeConstraints = this.Route.BetweenAltitudeConstrainedWpts().Where(p => p.TopAltitude > 0).ToList();
                    if (wptsWithBelowAltitudeConstraints.Count() > 0)
                    {
                        for (int r = wptsWithBelowAltitudeConstraints.Count - 1; r >= 0; r--)
                        {
                            Wpt currentWaypoint = wptsWithBelowAltitudeConstraints[r];
                            if (ActiveSID != null)
                            {
                                if (ActiveSID.NamedWpts.Find(p => p.Name == currentWaypoint.Identifier) != null)
                                {
                                    wptsWithBelowAltitudeConstraints.Remove(currentWaypoint);
                                }
                            }

                            if (ActiveSTAR != null)
                            {
                                // The SID branch may already have removed this waypoint; this
                                // Contains test keeps the STAR branch from trying to remove it a
                                // second time.
                                if (wptsWithBelowAltitudeConstraints.Contains(currentWaypoint))
                                {
                                    if (ActiveSTAR.NamedWpts.Find(p => p.Name == currentWaypoint.Identifier) != null)
                                    {
                                        wptsWithBelowAltitudeConstraints.Remove(currentWaypoint);
                                    }
                                }
                            }
                        }

                        // Any ceiling waypoint left after the SID and STAR filtering fails
                        // validation, and the message names the first one.
                        if (wptsWithBelowAltitudeConstraints.Count > 0)
                        {
                            ValidityMessage = ValidityMessage + L._("F_30_Lst_WptWBelowAltitudeRestAtCurrOpAlt") + wptsWithBelowAltitudeConstraints[0]?.Identifier;
                            return false;
                        }
                    }
                }

                if (AppSettings.EnforceMinimumSafeAltitude)
                {
                    // The terrain check runs only when both cruise altitude and the collected
                    // floor are below 20000. Each pair of consecutive route entries forms one leg.
                    // The loop stops one short of the end so every leg has a next entry, and a
                    // null entry skips the legs that touch it.
                    if (this.CruiseAltitude < 20000 && minAltitude < 20000)
                    {
                        for (int w = 0; w < this.Route.Wpts.Count - 1; w++)
                        {
                            Wpt waypoint = this.Route.Wpts.ElementAt(w);
                            Wpt nextRouteWpt = this.Route.Wpts.ElementAt(w + 1);
                            if (null != waypoint && null != nextRouteWpt)
                            {
                                // A leg that needs more than the current floor raises minAltitude
                                // and moves nextWaypoint to the leg's start. The check fails only
                                // when that requirement exceeds CruiseAltitude.
                                double requiredMinAltitude = Geo.GetMinSafeAltitude(waypoint.Position, nextRouteWpt.Position, AppSettings.MinEnrouteAGL, true);
                                if (requiredMinAltitude > minAltitude)
                                {
                                    minAltitude = (int)requiredMinAltitude;
                                    nextWaypoint = waypoint;
                                    if (requiredMinAltitude > this.CruiseAltitude)
                                    {
                                        ValidityMessage = ValidityMessage + L._("F_30_Lst_RwyDoesNotMeetTerrainClearanceDesignCritAlt") + minAltitude.ToString() +
                                                          L._("F_30_Lst_RwyDoesNotMeetTerrainClearanceDesignCritAlt2") + waypoint.Identifier + L._("apd_and") + nextRouteWpt.Identifier;
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The terrain check above takes each leg from consecutive route entries, so it does
            // not depend on the links FinalizeRoute sets here.
            FinalizeRoute();
            // An exception while building routes or computing altitudes is shown in a message box
            // and does not change the true result.
            try
            {
                BuildFullAndDisplayRoutes(false);
                CalcAltitudes();
                Data_NotifyPropertyChanged(TODWaypoint, "OpAltitude");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Each DisplayRoute entry whose identifier does not contain the departure or destination
        /// ICAO code starts at CruiseAltitude; airport entries keep their current target. The climb
        /// pass runs first so the later passes see its targets. The descent passes follow, and
        /// speeds and tracks are computed last, after every altitude pass.
        /// </summary>
        public void CalcAltitudes()
        {
            foreach (var waypoint in DisplayRoute)
            {
                waypoint.TargetAltitude = waypoint != null && (waypoint.Identifier.Contains(DepartureAirportICAO) || waypoint.Identifier.Contains(DestinationAirportICAO)) ? waypoint.TargetAltitude : CruiseAltitude;
            }

            CalculateClimb();
            CalcRouteDescent();
            CalcSTARDescent();
            CalcApproachDescent();
            CalcDescent();
            CalcSpeedsAndTracks();
        }

        /// <summary>
        /// Links each entry to its neighbours in FullRoute and DisplayRoute. Example: for A, B, C,
        /// A gets Next B, B gets Previous A and Next C, and C gets Previous B. A list with fewer
        /// than two non-null entries is left unlinked. The ends get only one link each.
        /// </summary>
        private void FinalizeRoute()
        {
            if (FullRoute.Where(p => p != null).Count() > 1)
            {
                if (FullRoute.Count > 1)
                {
                    FullRoute[0].NextWaypoint = FullRoute[1];
                    for (int i = 1; i < FullRoute.Count - 1; i++)
                    {
                        FullRoute[i].PreviousWaypoint = FullRoute[i - 1];
                        FullRoute[i].NextWaypoint = FullRoute[i + 1];
                    }

                    FullRoute[FullRoute.Count - 1].PreviousWaypoint = FullRoute[FullRoute.Count - 2];
                }
            }

            if (DisplayRoute.Where(p => p != null).Count() > 1)
            {
                if (DisplayRoute.Count > 1)
                {
                    DisplayRoute[0].NextWaypoint = DisplayRoute[1];
                    for (var i = 1; i < DisplayRoute.Count - 1; i++)
                    {
                        DisplayRoute[i].PreviousWaypoint = DisplayRoute[i - 1];
                        DisplayRoute[i].NextWaypoint = DisplayRoute[i + 1];
                    }

                    DisplayRoute[DisplayRoute.Count - 1].PreviousWaypoint = DisplayRoute[DisplayRoute.Count - 2];
                }
            }
        }

        /// <summary>
        /// Returns 250, or 280 when the user aircraft call sign contains "jt" in any letter case; a
        /// null call sign keeps 250.
        /// </summary>
        private int GetHighestCruiseAlt()
        {
            var fltPlanHighestAlt = 250;
            if (DataMgr.userAcft.CallSign != null)
            {
                if ((DataMgr.userAcft.CallSign.ToLower()).Contains("jt"))
                {
                    fltPlanHighestAlt = 280;
                }
            }

            return fltPlanHighestAlt;
        }

        /// <summary>
        /// Sets FirstClimbAltitude and StepClimbIncrement, and _stepClimbAltitude when a SID has
        /// usable constraints. FirstClimbAltitude begins near field elevation plus 4000, rounded to
        /// thousands.
        /// </summary>
        public void CalcStepClimb()
        {
            _stepClimbAltitude = 0;

            if (DepartureAirport != null)
            {
                // Example: elevation 1200 gives 4200/1000 = 4.2, which rounds to 4; that is 4000 +
                // 1000 = 5000. With no departure airport the value is 3000.
                FirstClimbAltitude =
                    (int)(Math.Round(((float)(DepartureAirport.Elevation + 3000) / 1000), 0) * 1000) + 1000;
            }
            else
            {
                FirstClimbAltitude = 3000;
            }

            if (CruiseAltitude > 10000 || ActiveSID != null)
            {
                // Above 10000 feet, or when a SID is active, the first climb is raised by half but
                // never past cruise. Example: 5000 becomes 7500 when cruising at 35000.
                FirstClimbAltitude = (int)Math.Min(CruiseAltitude, FirstClimbAltitude * 1.5);
            }

            if (this.CruiseAltitude > FirstClimbAltitude)
            {
                // The increment is the remaining climb rounded to thousands. It is then split into
                // two, three or four steps for larger gaps. Example: (35000 - 7500)/1000 = 27.5
                // rounds to even, giving 28000, and 28000/4000 gives 7000.
                StepClimbIncrement = (int)(Math.Round(((this.CruiseAltitude - FirstClimbAltitude) / 1000d), 0) * 1000);
                if (StepClimbIncrement > 5000 && StepClimbIncrement <= 10000)
                {
                    StepClimbIncrement = (int)(Math.Round(((StepClimbIncrement / 2000d)), 0) * 1000);
                }
                else if (StepClimbIncrement > 10000 && StepClimbIncrement <= 20000)
                {
                    StepClimbIncrement = (int)(Math.Round(((StepClimbIncrement / 3000d)), 0) * 1000);
                }
                else if (StepClimbIncrement > 20000)
                {
                    StepClimbIncrement = (int)(Math.Round(((StepClimbIncrement / 4000d)), 0) * 1000);
                }

                // A gap that rounds to 1000 or less still gets a 2000 step. Example: a 1000 gap is
                // set to 2000.
                if (StepClimbIncrement <= 1000)
                {
                    StepClimbIncrement = 2000;
                }
            }
            else
            {
                StepClimbIncrement = 0;
                FirstClimbAltitude = this.CruiseAltitude;
            }

            // The SID adjustment is skipped when the SID has no constrained waypoints. It is also
            // skipped when its only constrained waypoint tops out below the first climb altitude.
            if (ActiveSID != null && ActiveSID.AltitudeConstrainedWpts.Count != 0 && !(ActiveSID.AltitudeConstrainedWpts.Count == 1 && ActiveSID.AltitudeConstrainedWpts.First().TopAltitude < FirstClimbAltitude))
            {
                // Removes null entries from the SID's own FullWpts list, so the SID is changed in
                // place.
                ActiveSID.FullWpts.RemoveAll( p => p == null);
                var lastSIDAltContstrainedWptIndex = ActiveSID.FullWpts.FindLastIndex(p => p.TopAltitude > 0);

                // The floor is the sum of Distance up to and including the last waypoint with a
                // TopAltitude, times 200, rounded to thousands. Example: 12.3 gives 2460, which
                // rounds to 2000. When no waypoint has a top, the index is -1 and the sum is 0.
                var minStepClimbAltitude = (double)ActiveSID.FullWpts.Take(lastSIDAltContstrainedWptIndex + 1).Sum(dist => dist.Distance) * 200;
                minStepClimbAltitude = (float)(Math.Round((minStepClimbAltitude / 1000), 0) * 1000);

                var lastSIDAltContstrainedWpts = ActiveSID.AltitudeConstrainedWpts.OrderBy(p => p.IndexOnFlightPlan);
                if (StepClimbIncrement > 0)
                {
                    if (lastSIDAltContstrainedWpts.Count() > 0)
                    {
                        LastSIDAltContstrainedWpt = lastSIDAltContstrainedWpts.Last();
                        // Takes the larger of that floor and the last constraint plus the
                        // increment, capped at cruise. If the cap was hit, it retries without the
                        // distance floor. Example: a top of 5000, an increment of 7000 and a floor
                        // of 14000 give 14000 at a 35000 cruise.
                        var targetStepAlt = Math.Min(Math.Max(minStepClimbAltitude, LastSIDAltContstrainedWpt.TopAltitude + StepClimbIncrement), this.CruiseAltitude);
                        if (targetStepAlt == CruiseAltitude)
                        {
                            targetStepAlt = Math.Min(LastSIDAltContstrainedWpt.TopAltitude + StepClimbIncrement, this.CruiseAltitude);
                        }
                        targetStepAlt = (float)(Math.Round((targetStepAlt / 1000), 0) * 1000);
                        _stepClimbAltitude = (int)targetStepAlt;
                    }
                    else
                    {
                        _stepClimbAltitude = (int)Math.Min(minStepClimbAltitude, this.CruiseAltitude);
                    }

                    // When a step climb exists, the step altitude replaces FirstClimbAltitude.
                    FirstClimbAltitude = _stepClimbAltitude;
                }
            }

            // IFR plans round to 1000 and others to 500. Decimal rounding goes to even, so 6500
            // gives 6000 while 7500 gives 8000 under IFR.
            if (Type == P2AEnums.FltPlanType.Ifr)
            {
                FirstClimbAltitude = (int)(Math.Round(((decimal)FirstClimbAltitude / 1000 )) * 1000);
            }
            else
            {
                FirstClimbAltitude = (int)(Math.Round(((decimal)FirstClimbAltitude / 500)) * 500);
            }
        }

        /// <summary>
        /// tmpRoute holds the same Wpt objects as DisplayRoute, so targets written through it
        /// change DisplayRoute's waypoints. Each source waypoint updates only the first display
        /// entry whose identifier matches it. Exceptions are logged and not rethrown.
        /// </summary>
        public void CalculateClimb()
        {
            try
            {
                var tmpRoute = new List<Wpt>();
                tmpRoute.AddRange(DisplayRoute);

                if (ActiveSID is not null)
                {
                    // Climb from SID
                    ComputeSIDWptAltitude();

                    foreach (var sWpt in ActiveSID.NamedWpts)
                    {
                        var dWpt = tmpRoute.Find(p => p.Identifier == sWpt.Name);
                        if (dWpt != null)
                        {
                            dWpt.TargetAltitude = sWpt.TargetAltitude;
                        }
                    }
                }
                else
                {
                    ComputeRunwayWptsAltitude();
                    // Plan with Runway, no SID
                    foreach (var rWpt in this.Route.Wpts)
                    {
                        var dWpt = tmpRoute.Find(p => p.Identifier == rWpt.Identifier);
                        if (dWpt != null)
                        {
                            dWpt.TargetAltitude = rWpt.TargetAltitude;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                classLogger.Error($"Altitude.CalculateClimb: {exception}");
            }
        }

        /// <summary>
        /// The climb list starts at the last named SID waypoint or the departure waypoint and
        /// continues with the route. It uses runway elevation when a departure runway is set and
        /// airport elevation otherwise.
        /// </summary>
        private void ComputeRunwayWptsAltitude()
        {
            if (this.Route is null || this.Route.Wpts.Count == 0)
            {
                return;
            }

            var navigateableWpts = new List<Wpt>();
            if (this.ActiveSID is not null)
            {
                navigateableWpts.Add(this.ActiveSID.NamedWpts.Last());

            }
            else
            {
                navigateableWpts.Add(this.DepartureWpt);
            }

            navigateableWpts.AddRange(this.Route.Wpts);
            AltitudeHelper.ComputeDepartureTargetAltitudes(
                navigateableWpts,
                this.acftProfile.ClimbRate,
                this.acftProfile.ClimbTAS,
                (int)(this.DepartureRwy is not null ? this.DepartureRwy.Elevation : this.DepartureAirport.Elevation)!,
                this.CruiseAltitude);
        }

        /// <summary>
        /// Needs at least two named SID waypoints. Elevation comes from the SID's active runway
        /// when set, otherwise from the SID's airport.
        /// </summary>
        private void ComputeSIDWptAltitude()
        {
            if (this.ActiveSID is null || this.ActiveSID.NamedWpts is null || this.ActiveSID.NamedWpts.Count < 2)
            {
                return;
            }

            AltitudeHelper.ComputeDepartureTargetAltitudes(
                this.ActiveSID.NamedWpts,
                this.acftProfile.ClimbRate,
                this.acftProfile.ClimbTAS,
                this.ActiveSID.ActiveRunway is not null ? (int)this.ActiveSID.ActiveRunway.Elevation! : (int)this.ActiveSID.Airport.Elevation!,
                this.CruiseAltitude);
        }
    }
}
