/*
 * Checks the user aircraft against ATC speed limits, procedure waypoints, approach course,
 * assigned altitude and assigned heading, and reports what it finds by calling
 * RespondToFlightTrigger on the active channel's controller. SetWaypointSpeedRestriction stores
 * ActiveSpeedRestriction, which the two speed checks read; zero means no procedure limit.
 * HandledTriggers and LongHandledTriggers hold string keys that stop a trigger from repeating, and
 * DateTime stamps space out repeated warnings. PastHalfWayOnOutAndBack is set by
 * CheckReachedApproachRadius, and CheckReachedDestinationTowerRadius needs it to be true. Most
 * checks swallow any exception and skip the current call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        #region Methods and Functions
        /// <summary>
        /// Chooses ActiveSpeedRestriction from the procedure that owns the next waypoint, based on
        /// the flight state group. Departure states use SID constraints and arrival states use STAR
        /// or approach constraints. Any other case clears the restriction to 0.
        /// </summary>
        public void SetWaypointSpeedRestriction(Data.Wpt NextWaypoint)
        {
            // A null waypoint leaves the current restriction unchanged.
            if (NextWaypoint == null) return;
            // Takeoff, departure and en-route IFR states use only SID speed limits.
            if (new P2AEnums.FlightState[] { P2AEnums.FlightState.TakeoffIFR, P2AEnums.FlightState.DepartureIFR, P2AEnums.FlightState.EnRouteIFR }.Contains(State))
            {
                //if within sid, set the next speed limit
                if (NextWaypoint != null &&
                    NextWaypoint.OwnerType == P2AEnums.WptOwnerType.SID)
                {
                    // With no SID assigned, the method returns and keeps the previous restriction.
                    var Sid = ATCMgr.AssignedSID;
                    if (Sid == null) return;
                    // The limit comes from the next speed-constrained SID waypoint ahead, which
                    // need not be NextWaypoint itself; if no such waypoint exists, the limit is
                    // cleared.
                    Data.Wpt restrictedWpt = Sid.GetNextSpeedConstrainedWpt(NextWaypoint);
                    if (restrictedWpt == null)
                        ActiveSpeedRestriction = 0;
                    else
                        ActiveSpeedRestriction = restrictedWpt.FirstSpeed;
                }
                else
                    ActiveSpeedRestriction = 0;
            }
            else if (new P2AEnums.FlightState[] { P2AEnums.FlightState.TODDescent, P2AEnums.FlightState.IFRDescent, P2AEnums.FlightState.ClearedForApproach, P2AEnums.FlightState.STARDescent, P2AEnums.FlightState.STARArrival, P2AEnums.FlightState.IFRVectoredArrival, P2AEnums.FlightState.VectoredVisualApproach }.Contains(State))
            {
                // Arrival and approach states take the constraint for the leg to NextWaypoint from
                // the STAR or approach that owns it.
                if (NextWaypoint.OwnerType == P2AEnums.WptOwnerType.STAR)
                {
                    // With no STAR assigned, ActiveSpeedRestriction keeps whatever value it had
                    // before.
                    if (ATCMgr.AssignedSTAR != null)
                        ActiveSpeedRestriction = (int)ATCMgr.AssignedSTAR.GetSpeedConstraintToNextWpt(NextWaypoint);
                }
                else if (NextWaypoint.OwnerType == P2AEnums.WptOwnerType.APPR)
                {
                    // Likewise, the previous value stays when no approach is assigned.
                    if (ATCMgr.AssignedApproach != null)
                        ActiveSpeedRestriction = (int)ATCMgr.AssignedApproach.GetSpeedConstraintToNextWpt(NextWaypoint);
                }
                else ActiveSpeedRestriction = 0;
            }
            else ActiveSpeedRestriction = 0;
        }
        /// <summary>
        /// Reports OffRestrictedSpeed when indicated airspeed exceeds the procedure limit by more
        /// than 10 knots. Heavy aircraft get a floor of 290. For example, a 250 limit becomes 290
        /// for a heavy, so it fires above 300; a non-heavy with a 210 limit fires above 220.
        /// </summary>
        public void CheckOffRestrictedSpeed()
        {
            // This setting turns the whole check off.
            if (!AppSettings.ATCIgnoresProcedureSpeedLimits)
            {
                // Any exception from the aircraft, profile or channel lookups is swallowed, and
                // this call reports nothing.
                try
                {
                    // A restriction of 0 means no procedure limit applies; CheckOffAltitudeSpeed
                    // covers that case.
                    if (ActiveSpeedRestriction != 0)
                    {
                        int maxSpeed = ActiveSpeedRestriction;
                        // Math.Max only raises the limit: a 250 limit becomes 290 for a heavy,
                        // while a 310 limit stays 310.
                        if (Data.DataMgr.userAcft.acftProfile.IsHeavy) maxSpeed = Math.Max(ActiveSpeedRestriction, 290);
                        if (Data.DataMgr.userAcft.IAS > maxSpeed + 10)
                        {
                            // Both gates must pass: at least 60 seconds since the last report, and
                            // the key must be absent from HandledTriggers.
                            if (DateTime.Now.Subtract(TimeReportedOffRestrictedSpeed).TotalSeconds > 60)
                            {
                                if (!HandledTriggers.Contains("OffRestrictedSpeed"))
                                {
                                    // The key and time are recorded before the controller call, so
                                    // the trigger stays marked even if that call throws.
                                    HandledTriggers.Add("OffRestrictedSpeed");
                                    TimeReportedOffRestrictedSpeed = DateTime.Now;
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffRestrictedSpeed);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
        }
        /// <summary>
        /// Applies the limit below 10,000 ft: 260 knots, or 290 for heavies, with no tolerance. It
        /// runs only when no procedure limit is active. For example, a non-heavy at 265 knots and
        /// 8,000 ft fires; the same speed at 12,000 ft does not.
        /// </summary>
        public void CheckOffAltitudeSpeed()
        {
            if (!AppSettings.ATCIgnoresBelow10000FtSpeedLimit)
            {
                try
                {
                    // When ActiveSpeedRestriction is non-zero, the procedure limit in
                    // CheckOffRestrictedSpeed takes precedence and this check stays silent.
                    if (Data.DataMgr.userAcft.IndicatedAltitude < 10000 && ActiveSpeedRestriction == 0)
                    {
                        int maxIAS = 260;
                        if (Data.DataMgr.userAcft.acftProfile.IsHeavy) maxIAS = 290;
                        if (Data.DataMgr.userAcft.IAS > maxIAS)
                        {
                            // Uses the same gating as the restricted-speed check, with its own
                            // timestamp and HandledTriggers key.
                            if (DateTime.Now.Subtract(TimeReportedOffAltitudeSpeed).TotalSeconds > 60)
                            {
                                if (!HandledTriggers.Contains("OffAltitudeSpeed"))
                                {
                                    HandledTriggers.Add("OffAltitudeSpeed");
                                    TimeReportedOffAltitudeSpeed = DateTime.Now;
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffAltitudeSpeed);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
        }
        /// <summary>
        /// Latches PastHalfWayOnOutAndBack once the aircraft is at least 40% of PlanDist past the
        /// first route waypoint. For example, with a 200 nm plan it latches at 80 nm. The flag is
        /// never cleared here, so the return value can be true from an earlier call.
        /// </summary>
        bool checkForExtremeOutAndBack()
        {
            if (Data.DataMgr.ATCFltPlan != null)
            {
                // A route needs at least two entries before the first one counts as a departure
                // reference.
                if (Data.DataMgr.ATCFltPlan.FullRoute.Count > 1)
                {
                    if (Data.DataMgr.userAcft.DistancePastATCWaypoint(Data.DataMgr.ATCFltPlan.FullRoute[0]) >= 0.4 * Data.DataMgr.ATCFltPlan.PlanDist)
                    {
                        //at least 40% of the way there for out and back
                        PastHalfWayOnOutAndBack = true;
                    }
                }
            }
            return PastHalfWayOnOutAndBack;
        }
        /// <summary>
        /// Fires ReachedApproachRadius once, when the aircraft is 30 seconds or less from a point
        /// near the destination. It also publishes the remaining seconds in triggerSecondsTo on
        /// every call until it fires.
        /// </summary>
        public void CheckReachedApproachRadius()
        {
            try
            {
                // A LongHandledTriggers entry makes this a one-time trigger.
                if (!LongHandledTriggers.Contains("ReachedApproachRadius"))
                {
                    if (Data.DataMgr.ATCFltPlan != null)
                    {
                        //on outandback, you need to pass the halfway before you start checking for XtApproach watpoint again.
                        if ((Data.DataMgr.ATCFltPlan.DestinationAirportICAO ?? "").ToUpper() == (Data.DataMgr.ATCFltPlan.DepartureAirportICAO ?? "").ToUpper())
                        {
                            // On an out-and-back route the flag latches only after 40% of the plan
                            // is flown, so the check does not fire near the departure airport.
                            checkForExtremeOutAndBack();
                        }
                        else
                        {
                            // On routes with a different destination, checking starts at once, and
                            // this also enables CheckReachedDestinationTowerRadius.
                            PastHalfWayOnOutAndBack = true;
                        }
                        if (!PastHalfWayOnOutAndBack) return;

                        int distance = 0;
                        if ((Data.DataMgr.ATCFltPlan.DestinationAirportICAO ?? "") == (Data.DataMgr.ATCFltPlan.DepartureAirportICAO ?? ""))
                        {
                            // Out-and-back uses distance along the route minus the larger of
                            // ApproachRadius and GS/15. For example, at GS 300 and a radius of 15,
                            // it subtracts 20 nm.
                            distance = (int)(Data.DataMgr.userAcft.DistanceToATCDestination(true) - Math.Max(ATCMgr.ApproachRadius, Data.DataMgr.userAcft.GS / 15d));
                        }
                        else
                        {
                            // Other routes use straight-line distance and the smaller speed term
                            // GS/25. At GS 300 that term is 12, so a radius of 15 wins. The int
                            // cast truncates, and the result goes negative inside the radius.
                            distance = (int)(Data.DataMgr.userAcft.Position.DistanceTo(Data.DataMgr.ATCFltPlan.DestinationAirport.Position) - Math.Max(ATCMgr.ApproachRadius, Data.DataMgr.userAcft.GS / 25d));
                        }

                        // minDBstart is the distance to the approach start less two vector legs of
                        // this aircraft profile.
                        double minDBstart = Data.DataMgr.ATCFltPlan.DistanceToApproachStart(Data.DataMgr.userAcft.Position) - 2 * Data.DataMgr.userAcft.acftProfile.VectorLegDistance;
                        // For non-vectored approaches the nearer point wins. For example, a
                        // distance of 40 with minDBstart 25.4 becomes 25, so the trigger fires
                        // earlier.
                        if (distance > minDBstart)
                        {
                            if (!Data.DataMgr.ATCFltPlan.ActiveApproach.isVectored)
                            {
                                distance = (int)Math.Round(minDBstart, 0);
                            }
                        }
                        // The trigger fires when 30 seconds or less remain; a negative distance
                        // also gives a small or negative time.
                        double seconds = Data.DataMgr.userAcft.SecondsToDistanceNM(distance);
                        triggerSecondsTo[P2AEnums.FlightTrigger.ReachedApproachRadius] = (float)seconds;
                        if (seconds <= 30)
                        {
                            LongHandledTriggers.Add("ReachedApproachRadius");
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedApproachRadius);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }
        /// <summary>
        /// Fires ReachedDestinationTowerRadius near the destination, but only while
        /// PastHalfWayOnOutAndBack is true. This method does not add its own key; once that key is
        /// in LongHandledTriggers, it removes the trigger from ActiveTriggers instead. Until then,
        /// it fires on every call while in range.
        /// </summary>
        public void CheckReachedDestinationTowerRadius()
        {
            try
            {
                if (Data.DataMgr.ATCFltPlan != null)
                {
                    if (!LongHandledTriggers.Contains("ReachedDestinationTowerRadius"))
                    {
                        if (Data.DataMgr.ATCFltPlan.DestinationAirport != null)
                        {
                            if (PastHalfWayOnOutAndBack)
                            {
                                // VFR flight following uses time to go, computed at no less than
                                // 190 knots. For example, 12 nm at TAS 150 is computed at 190,
                                // which gives 3.8 minutes, so it fires because that is under 4.5
                                // minutes and under 15 nm.
                                if (Data.DataMgr.userAcft.VFRFlightFollowingActivated)
                                {
                                    float distanceRemaining = (float)Data.DataMgr.userAcft.Position.DistanceTo(Data.DataMgr.ATCFltPlan.DestinationAirport.Position);
                                    if (((distanceRemaining / Math.Max(190, Data.DataMgr.userAcft.TAS)) * 60) < 4.5
                                        && distanceRemaining < 15)
                                    {
                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedDestinationTowerRadius);
                                    }
                                }
                                else
                                {
                                    // IFR uses a radius of TowerRadius + 5 with a minimum of 11.
                                    // For example, a TowerRadius of 4 gives 11 nm and a
                                    // TowerRadius of 10 gives 15 nm.
                                    if (Data.DataMgr.userAcft.Position.DistanceTo(Data.DataMgr.ATCFltPlan.DestinationAirport.Position) < Math.Max(ATCMgr.TowerRadius + 5, 11))
                                    {
                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedDestinationTowerRadius);
                                    }
                                }
                            }
                        }
                    }
                    else ActiveTriggers.Remove(P2AEnums.FlightTrigger.ReachedDestinationTowerRadius);
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                //do nothing
            }
        }
        /// <summary>
        /// Reports ReachedNextFltPlanWaypoint when the plan's NextWpt moves to a waypoint other
        /// than lastNextFltPlanWpt, which holds the last one reported or seeded.
        /// Altitude-terminated legs fire on reaching their altitude. Other manually terminated
        /// waypoints fire at once. Everything else fires within 1 nm.
        /// </summary>
        public void CheckReachedNextFltPlanWaypoint()
        {
            // Nothing is checked on the ground or without a plan, next waypoint or aircraft.
            if (Data.DataMgr.ATCFltPlan == null ||
                Data.DataMgr.ATCFltPlan.NextWpt == null ||
                Data.DataMgr.userAcft == null ||
                Data.DataMgr.userAcft.OnGround) return;

            // The first call only seeds the tracked waypoint, so no report is made for the
            // waypoint active at start.
            if (lastNextFltPlanWpt == null)
            {
                lastNextFltPlanWpt = Data.DataMgr.ATCFltPlan.NextWpt;
                return;
            }

            // The check does nothing while NextWpt is still the tracked waypoint, or after the key
            // has been placed in HandledTriggers.
            if (lastNextFltPlanWpt.Equals(Data.DataMgr.ATCFltPlan.NextWpt) ||
                HandledTriggers.Contains("ReachedNextFltPlanWaypoint")) return;

            if (Data.DataMgr.ATCFltPlan.NextWpt.ManualTermination)
            {
                if (Data.DataMgr.ATCFltPlan.NextWpt.NextWaypoint != null)
                {

                    var dataRef = Data.DataMgr.ATCFltPlan.NextWpt.Tag;
                    // Only TERPLeg tags carry a leg type; any other tag, including null, takes the
                    // immediate report below.
                    if (dataRef is DataModel.TERPLeg)
                    {
                        var ltLeg = (DataModel.TERPLeg)dataRef;
                        // Course-to-altitude, fix-to-altitude and heading-to-altitude legs end at
                        // an altitude, not at a position.
                        if (new P2AEnums.ARINC424LegType[] { P2AEnums.ARINC424LegType.CA_CourseToAlt, P2AEnums.ARINC424LegType.FA_CourseFromFixToAltitude, P2AEnums.ARINC424LegType.VA_HeadingToAltitude }.Contains(ltLeg.Type))
                        {
                            // For example, with a FirstAltitude of 3000, an indicated 2950 waits
                            // and 3010 reports. Either way the method returns, so these legs never
                            // use the 1 nm test.
                            if (Data.DataMgr.userAcft.IndicatedAltitude >= ltLeg.FirstAltitude)
                            {
                                lastNextFltPlanWpt = Data.DataMgr.ATCFltPlan.NextWpt;
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedNextFltPlanWaypoint);
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Updating the tracked waypoint before reporting makes each waypoint fire
                        // only once.
                        lastNextFltPlanWpt = Data.DataMgr.ATCFltPlan.NextWpt;
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedNextFltPlanWaypoint);
                        return;
                    }
                }
            }

            if (!lastNextFltPlanWpt.Equals(Data.DataMgr.ATCFltPlan.NextWpt))
            {
                // Other TERPLeg types, and waypoints without manual termination, report within 1
                // nm of the new next waypoint.
                if (Data.DataMgr.userAcft.DistanceToNextATCWpt < 1)
                {
                    lastNextFltPlanWpt = Data.DataMgr.ATCFltPlan.NextWpt;
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedNextFltPlanWaypoint);
                }
            }
        }
        /// <summary>
        /// Makes sure a STAR is assigned, then fires ReachedFirstSTARWaypoint when the time to the
        /// first STAR waypoint falls within a turn lead. The method adds no key itself, so it fires
        /// on every call until one of the two checked keys is present. The HandledTriggers key name
        /// differs from the LongHandledTriggers one.
        /// </summary>
        public void CheckReachedFirstSTARWaypoint()
        {
            try
            {
                if (Data.DataMgr.ATCFltPlan == null) return;
                if (ATCMgr.AssignedSTAR == null)
                {
                    // PlannedSTAR is preferred; otherwise the plan's active STAR becomes both the
                    // planned and the assigned STAR.
                    if (ATCMgr.PlannedSTAR != null) ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
                    else if (Data.DataMgr.ATCFltPlan.ActiveSTAR != null)
                    {
                        ATCMgr.PlannedSTAR = Data.DataMgr.ATCFltPlan.ActiveSTAR;
                        ATCMgr.AssignedSTAR = Data.DataMgr.ATCFltPlan.ActiveSTAR;
                    }
                }
                if (ATCMgr.AssignedSTAR != null)
                {
                    if (ATCMgr.AssignedSTAR.FullWpts.Count > 0)
                    {
                        if (!LongHandledTriggers.Contains("ReachedFirstSTARWaypoint"))
                        {
                            if (!HandledTriggers.Contains("CheckReachedFirstSTARWaypoint"))
                            {
                                Data.Wpt firstStarWpt = ATCMgr.AssignedSTAR.FullWpts.First();
                                //seconds to arrive minus turnrate-seconds
                                double s = Data.DataMgr.userAcft.SecondsToATCWpt(firstStarWpt);
                                // The lead is GS/5 seconds with a floor of 60. For example, GS 450
                                // gives 90 s and GS 250 gives 60 s.
                                double turnRateSeconds = Math.Max(Data.DataMgr.userAcft.GS / 5d, 60);

                                // The remaining time is published even when the trigger does not
                                // fire, and it turns negative once the lead point is passed.
                                triggerSecondsTo[P2AEnums.FlightTrigger.ReachedFirstSTARWaypoint] = (float)(s - turnRateSeconds);
                                if (s - turnRateSeconds <= 0)
                                {
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedFirstSTARWaypoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing;
            }
        }
        /// <summary>
        /// Fires ReachedLastSTARWaypoint only after the first-STAR key is in LongHandledTriggers.
        /// It uses the next-to-last STAR waypoint as the end point. Any one of three conditions
        /// fires it: under 70 seconds away, the waypoint marked Passed, or the waypoint being the
        /// current manually terminated next waypoint.
        /// </summary>
        public void CheckReachedLastSTARWaypoint()
        {
            if (Data.DataMgr.ATCFltPlan == null) return;
            try
            {
                if (ATCMgr.AssignedSTAR != null && ATCMgr.AssignedSTAR.FullWpts != null)
                {
                    if (ATCMgr.AssignedSTAR.FullWpts.Count > 0)
                    {
                        if (!LongHandledTriggers.Contains("ReachedLastSTARWaypoint"))
                        {
                            if (LongHandledTriggers.Contains("ReachedFirstSTARWaypoint"))
                            {
                                Data.Wpt lastWpt;
                                //Some star waypoints have the last one at some very low altitude, so pick the next to last waypoint
                                lastWpt = ATCMgr.AssignedSTAR.FullWpts.NextToLast();
                                float seconds = (float)Data.DataMgr.userAcft.SecondsToATCWpt(lastWpt);
                                // The published figure is taken before the visual-approach
                                // adjustment and is 20 seconds less than the raw time.
                                triggerSecondsTo[P2AEnums.FlightTrigger.ReachedLastSTARWaypoint] = seconds - 20;
                                if (ATCMgr.AssignedApproach != null)
                                    if (ATCMgr.AssignedApproach.Type == P2AEnums.ApproachType.Visual) seconds -= 60;
                                if (seconds < 70)
                                {
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedLastSTARWaypoint);
                                }
                                else if (lastWpt.Passed)
                                {
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedLastSTARWaypoint);
                                }
                                else if (Data.DataMgr.ATCFltPlan.NextWpt != null && Data.DataMgr.ATCFltPlan.NextWpt.Equals(lastWpt) && lastWpt.ManualTermination)
                                {
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedLastSTARWaypoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }
        /// <summary>
        /// Reports the status trigger on every call, with no conditions and no exception handling.
        /// </summary>
        public void CheckVectoredApproachStatus()
        {
            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.VectoredApproachStatusCheck);
        }
        public bool IsOffApproachCourse { get => isOffApproachCourse; set => isOffApproachCourse = value; }
        /// <summary>
        /// Reports OffApproachCourse while the aircraft flies a vector leg. The first steps handle
        /// sequencing and approach setup before the approach radius is reached. A report needs the
        /// cross-track distance beyond the disengage factor, and the aircraft must be steady on its
        /// heading, with the gray-area and intercept exceptions below applied.
        /// </summary>
        public void CheckOffApproachCourse()
        {
            if (ATCMgr.AssignedApproach == null) return;
            // Reports are spaced by a third of OffCourseWarningInterval; for example, an interval
            // of 90 gives 30 seconds. CheckOffApproachHeading also stamps TimeReportedOffCourse,
            // so its samples delay this check too.
            if (DateTime.Now.Subtract(TimeReportedOffCourse).TotalSeconds < ATCMgr.OffCourseWarningInterval / 3)
            {
                return;
            }

            if (Data.DataMgr.ATCFltPlan.ActiveSequenceLeg == null)
            {
                // The leg sequencer restarts only when there is no active leg and the approach
                // radius has not been reached.
                if (!Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedApproachRadius"))
                    Data.DataMgr.ATCFltPlan.LegSequencer.Restart();
            }

            if (!Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedApproachRadius"))
            {
                if (!Data.DataMgr.ATCFltPlan.DisplayLegs.Any(x => x.IsLineUpAndWaitLeg))
                {
                    // Before the approach radius is reached, every call that gets past the
                    // throttle rebuilds the approach on a clone. It tries a non-vectored
                    // activation first, then the assigned vectored setting. It installs the clone
                    // whatever the outcome, unless a line-up-and-wait leg is present.
                    var newfltplan = Data.DataMgr.ATCFltPlan.Clone();
                    newfltplan.DeactivateApproach("CheckOffApproachCourse for uses heavy lead in procedure");

                    bool t = newfltplan.ActivateApproach(false, false, false) || newfltplan.ActivateApproach(ATCMgr.ApproachIsVectored, false, false);

                    Data.DataMgr.fltPlanMgr.SetATCFltPlan(newfltplan);
                }
            }


            // The leg is read after the plan may have been replaced above; only vector legs are
            // checked.
            Data.FPLeg nextLeg = Data.DataMgr.ATCFltPlan?.ActiveSequenceLeg;
            if (nextLeg == null) return;
            if (!nextLeg.IsVectorLeg) return;

            double legXT;
            double legXT_Abs;
            double CompareLegXT;

            // The cross-track distance is signed, and the gray-area test depends on its sign.
            legXT = Data.FltPlan.LegHelper.CrossTrackDistanceNm(nextLeg, Data.DataMgr.userAcft.Position);


            legXT_Abs = Math.Abs(legXT);
            var xt = this.XTFactors;
            var disengage = xt.Disengage;

            bool checkLegXT = Math.Abs(legXT) > disengage;

            // A stored value of 0 counts as no previous sample; otherwise, a larger magnitude than
            // last time means the aircraft is moving away from the leg.
            bool checkXTCompare = (CompareLegXT = lastLegXT) != 0
                && Math.Abs(legXT) > Math.Abs(CompareLegXT);

            // Updated before the decision on every call that reaches here, so the next call
            // compares against this sample.
            lastLegXT = legXT;

            // A report path opens when the aircraft is diverging while more than 45 degrees off
            // the leg track, or when it is already beyond the disengage distance.
            if ((checkXTCompare && Math.Abs(Data.DataMgr.userAcft.TurnToHeading(nextLeg.TrackMagnetic)) > 45) || checkLegXT)
            {
                #region new way
                var isCaughtUpInTurn = Data.FltPlan.LegHelper.WillInterceptLeg(nextLeg, Data.DataMgr.userAcft.Position, ATCMgr.AssignedHeading);
                try
                {
                    if (nextLeg == null) return;
                    else
                    {
                        // If the aircraft is not diverging and the assigned heading will intercept
                        // the leg, no report is made.
                        if (!checkXTCompare && isCaughtUpInTurn)
                            return;

                        // Because of this, a report always needs the cross-track distance to
                        // exceed disengage, even on the diverging path.
                        if (Math.Abs(legXT) <= disengage) return;

                        // Reports only when the aircraft holds the assigned heading (rounded to 5
                        // degrees) or is not banking, so no report is made mid-turn.
                        if (Helper.RoundedHeading(Data.DataMgr.userAcft.MagHeading, 5) == Helper.RoundedHeading(ATCMgr.AssignedHeading, 5)
                            || Math.Abs(Data.DataMgr.userAcft.BankAngle) < 5)
                        {
                            // Makes no report when less than half a vector leg distance remains to
                            // the end of the leg.
                            if (nextLeg.TrackDistanceToEnd(Data.DataMgr.userAcft.Position) > Data.DataMgr.userAcft.acftProfile.VectorLegDistance * 0.5)
                            {
                                #region gray area
                                // A small offset on the side the vector turns toward is tolerated
                                // if the heading is within 10 degrees of the track. For example,
                                // with a variance of 1, a right vector at -0.6 nm and 5 degrees
                                // off produces no report.
                                if (ATCMgr.AssignedApproach.VectorDirection == P2AEnums.TurnDirection.Right)
                                {
                                    // gray 0 to -1n
                                    if (legXT < 0 && legXT > -1f * AppSettings.AllowedVectorVarianceNM
                                            && Math.Abs(Data.Geo.TurnToBearingDegrees(Data.DataMgr.userAcft.MagHeading, nextLeg.TrackMagnetic)) < 10)
                                        return;
                                }
                                else
                                {
                                    //Grey Area 0 to 1
                                    if (legXT > 0 && legXT < AppSettings.AllowedVectorVarianceNM)
                                    {
                                        if (Math.Abs(Data.Geo.TurnToBearingDegrees(Data.DataMgr.userAcft.MagHeading, nextLeg.TrackMagnetic)) < 10)
                                            return;
                                    }
                                }
                                #endregion

                                // The timestamp is set before reporting, which starts the throttle
                                // window above.
                                TimeReportedOffCourse = DateTime.Now;
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffApproachCourse);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //do nothing
                }
                finally
                {
                    // Runs even on the early returns, so the absolute cross-track is recorded on
                    // every call that enters this block.
                    lastApproachLegXTAbs = legXT_Abs;
                }
                #endregion
            }
        }

        /// <summary>
        /// Reports OffApproachAltitude, repeating every OffAltitudewarningsSec while off altitude,
        /// because it uses no handled key. Being outside the variance is forgiven while the
        /// aircraft moves back at least MinVerticalSpeedFPM. For example, with an assigned 4000, a
        /// variance of 200 and 300 fpm, 3700 ft at +100 fpm fires but at +500 fpm does not. Because
        /// &amp;&amp; binds tighter than ||, each side pairs its altitude test with its own
        /// vertical speed test.
        /// </summary>
        public void CheckOffApproachAltitude()
        {
            try
            {
                if (ATCMgr.AssignedAltitude > 0)
                {
                    if (DateTime.Now.Subtract(TimeReportedOffAltitude).TotalSeconds > ATCMgr.OffAltitudewarningsSec)
                    {
                        if ((Data.DataMgr.userAcft.IndicatedAltitude < ATCMgr.AssignedAltitude - ATCMgr.AllowedAltVariance) && Data.DataMgr.userAcft.VerticalSpeed < ATCMgr.MinVerticalSpeedFPM
                         || (Data.DataMgr.userAcft.IndicatedAltitude > ATCMgr.AssignedAltitude + ATCMgr.AllowedAltVariance) && Data.DataMgr.userAcft.VerticalSpeed > -ATCMgr.MinVerticalSpeedFPM)
                        {
                            TimeReportedOffAltitude = DateTime.Now;
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffApproachAltitude);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }
        public void CheckOffApproachHeading()
        {
            // The pre-gates require a next waypoint, no ILS clearance key, and a next waypoint
            // other than the direct-to one. Any failed gate returns without checking.
            if (Data.DataMgr.ATCFltPlan.NextWpt != null)
            {
                if (!LongHandledTriggers.Contains("Cleared ILS approach"))
                {
                    if (!Data.DataMgr.ATCFltPlan.NextWpt.Equals(ATCMgr.DirectToWpt))
                    {
                        //if more than 10 degrees away from the heading we are to be on. get difference degrees
                        if (Math.Abs(Data.Geo.TurnToBearingDegrees(Data.DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading)) < 10) return;

                        //prevent "turn right heading to xxxxx" then "turn left heading to xxxxx" from happening

                        if (DateTime.Now.Subtract(Data.DataMgr.FltStateMgr.TimeOfLastTurn).TotalSeconds <= 30
                                || Data.DataMgr.FltStateMgr.TimeOfLastTurn == DateTime.MinValue) return;
                    }
                    else return;
                }
                else return;
            }
            else return;

            try
            {
                if (ATCMgr.AssignedHeading > 0)
                {
                    if (Math.Abs(Data.Geo.TurnToBearingDegrees((float)Data.DataMgr.userAcft.MagHeading, (float)ATCMgr.AssignedHeading)) > ATCMgr.AllowedHdgVariance)
                    {
                        // Bank under 5 degrees is treated as not turning, so no report is made
                        // while the aircraft is correcting.
                        if (Math.Abs(Data.DataMgr.userAcft.BankAngle) < 5) //0 to 5 means not turning
                        {
                            if (DateTime.Now.Subtract(TimeReportedOffCourse).TotalSeconds > ATCMgr.OffHeadingWarningsSec)
                            {
                                if (!HandledTriggers.Contains("OffApproachHeading"))
                                {
                                    // The timestamp is set on every sample, even without a report,
                                    // so each comparison is a full OffHeadingWarningsSec apart.
                                    TimeReportedOffCourse = DateTime.Now;
                                    int CurrentHeading = Math.Abs(Data.Geo.GetTurnToCourseDegrees(Data.DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading));
                                    // Reports only when the error has not shrunk since the
                                    // previous sample. For example, going from 25 to 18 degrees
                                    // means the pilot is correcting, so there is no report.
                                    if (CurrentHeading >= lastOffApproachHeadingError)
                                    {
                                        HandledTriggers.Add("OffApproachHeading");
                                        TimeReportedOffCourse = DateTime.Now;
                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffApproachHeading);
                                    }
                                    lastOffApproachHeadingError = CurrentHeading;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        public float VectoredApproachTODDist { get => vectoredApproachTODDist; set => vectoredApproachTODDist = value; }
        #endregion
    }
}
