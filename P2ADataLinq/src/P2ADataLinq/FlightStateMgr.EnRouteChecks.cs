/*
 * Polls the aircraft and ATC flight plan state and, when a condition holds, calls
 * RespondToFlightTrigger on the active channel's controller with a FlightTrigger value. The checks
 * share state kept in this partial class: the HandledTriggers and LongHandledTriggers string sets
 * that stop repeat reports, the ht table of seconds-to-trigger estimates, timestamps such as
 * TimeOfAltAssignment and TimeFirstReportedOffCourse, and boolean flags that guard against reentry
 * and are cleared in finally blocks. Several checks depend on one another:
 * CheckReachedTODNextAltitude acts only after "ReachedTOD" is long-handled, IsOffEnrouteCourse set
 * by CheckOffEnRouteCourse drives CheckPendingReturnToCourse and CheckOffAssignedHeading, and the
 * SID check's "PastLastClimbAltRestriction" entry and SIDClimbRestrictionAltitude feed
 * CheckOffEnRouteAltitude. Plan updates are made on a Clone of DataMgr.ATCFltPlan and installed
 * through SetATCFltPlan.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using System;
using System.Collections.Generic;
using P2ADataLinq;
using System.Linq;


namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        #region Method-FlightTriggers

        /// <summary>
        /// Estimates the seconds left to the TOD waypoint, stores the estimate in ht under
        /// ReachedTOD, and reports ReachedTOD to the controller once the aircraft is close to that
        /// waypoint or has flown past it.
        /// </summary>
        public void CheckReachedTOD()
        {
            try
            {
                if (DataMgr.ATCFltPlan == null)
                    return;

                // A VFR plan with no arrival info delivered yet (MinValue) is skipped. Otherwise
                // the check waits 30 seconds after arrival info is delivered. For an IFR plan
                // still at MinValue the subtraction gives a huge number of seconds, so it carries
                // on.
                if (DataMgr.FltStateMgr.TimeArrivalInfoDelivered == DateTime.MinValue && DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.VFR)
                    return;
                else if (DateTime.Now.Subtract(DataMgr.FltStateMgr.TimeArrivalInfoDelivered).TotalSeconds < 30)
                    return;

                // Reentry guard. It is set only after the early returns above and is cleared in
                // the finally block, so every later return still releases it.
                if (reachedTODActive)
                    return;
                reachedTODActive = true;

                // Seeds the entry with float.MaxValue, meaning "far away", so the ht lookups
                // further down always find a key even when no estimate has been made yet.
                if (!ht.ContainsKey(P2AEnums.FlightTrigger.ReachedTOD))
                    ht.Add(P2AEnums.FlightTrigger.ReachedTOD, float.MaxValue);

                if (DataMgr.ATCFltPlan.TODWaypoint == null)
                {
                    // The routes are rebuilt only when there are display legs to rebuild from. The
                    // rebuilt clone replaces the current plan, and the null check further down
                    // covers the case where it still has no TOD.
                    if (DataMgr.ATCFltPlan.DisplayLegs.Count > 0)
                    {
                        //The ToDWpt might not be seen in route manager display list if the route manager route has bee edited by gpsout or direct to
                        //In this case refresh the ATC flight plan to include the direct to wut
                        FltPlan nfp = DataMgr.ATCFltPlan.Clone();
                        // Routes are rebuilt before CalcAltitudes so that the altitudes are worked
                        // out over the refreshed leg list.
                        nfp.BuildFullAndDisplayRoutes(false);
                        nfp.CalcAltitudes();
                        DataMgr.fltPlanMgr.SetATCFltPlan(nfp);
                    }
                }

                // These returns come after the plan refresh, so the refresh still happens once TOD
                // has been handled or every waypoint has been passed.
                if (LongHandledTriggers.Contains("ReachedTOD"))
                    return;

                if (LongHandledTriggers.Contains("AllWaypointsPassed"))
                    return;

                if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.TODWaypoint == null)
                    return;

                // double.MaxValue is the "no distance" result. In that case the method returns and
                // ht keeps its previous value.
                double dist = DataMgr.userAcft.DistanceToATCWaypoint(DataMgr.ATCFltPlan.TODWaypoint, false);
                if (dist < double.MaxValue)
                    ht[P2AEnums.FlightTrigger.ReachedTOD] = (float)DataMgr.userAcft.SecondsToDistanceNM((float)dist);
                else
                    return;


                // Fires only within 1.5 vector-leg distances of TOD (a VectorLegDistance of 4
                // gives a limit of 6). Inside that limit it fires if TOD is under 30 seconds away,
                // or if TOD is more than 100 degrees off the nose and the next ATC waypoint's
                // previous waypoint is "TOD", meaning the aircraft has passed it.
                if (DataMgr.ATCFltPlan.TODWaypoint != null && DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.TODWaypoint.Position) < DataMgr.userAcft.acftProfile.VectorLegDistance * 1.5)
                    if (ht[P2AEnums.FlightTrigger.ReachedTOD] < 30 || (Math.Abs(DataMgr.userAcft.TurnToPosition(DataMgr.ATCFltPlan.TODWaypoint.Position)) > 100
                        && DataMgr.userAcft.NextATCWpt != null && DataMgr.userAcft.NextATCWpt.PreviousWaypoint != null
                        && DataMgr.userAcft.NextATCWpt.PreviousWaypoint.Identifier == "TOD"))
                    {
                        logger.Info("Reached TOD");
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedTOD);
                    }

                // A second path used after "ReachedTODPassedLastWpt" is long-handled. It has a
                // wider 60-second window and also accepts the TOD waypoint's Passed flag, so it
                // can fire even when the first path did not.
                if (DataMgr.ATCFltPlan.TODWaypoint != null && DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedTODPassedLastWpt"))
                {
                    if (DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.TODWaypoint.Position) < DataMgr.userAcft.acftProfile.VectorLegDistance * 1.5)
                    {
                        if (ht[P2AEnums.FlightTrigger.ReachedTOD] < 60 || DataMgr.ATCFltPlan.TODWaypoint.Passed)
                        {
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedTOD);
                        }
                    }
                }






            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Always clears the reentry flag, including after an exception caught above.
                reachedTODActive = false;
            }
        }




        /// <summary>
        /// After TOD has been reached, works out how many seconds remain until the assigned
        /// altitude minus the controller lead time, stores that figure in ht, and sends
        /// ReachedTODNextAltitude when the altitude change is due.
        /// </summary>
        public void CheckReachedTODNextAltitude()
        {
            try
            {
                if (!LongHandledTriggers.Contains("ReachedTOD"))
                    return;


                // Skips the check while it is already running, while a TOD altitude change is
                // pending, or once this trigger has been handled.
                if (ReachedTODNextAltitudeActive)
                    return;
                else if (LongHandledTriggers.Contains("PendingTODAltitude"))
                    return;
                else if (HandledTriggers.Contains("ReachedTODNextAltitude"))
                    return;

                ReachedTODNextAltitudeActive = true;

                // With no assigned altitude, the current AGL altitude is adopted as both the
                // assigned and the next altitude. "ReachedTOD" is removed from LongHandledTriggers
                // so the TOD flow can run again, and ReachedTOD is sent again. Until "ReachedTOD"
                // is long-handled again, the check at the top returns early.
                if (ATCMgr.AssignedAltitude == 0)
                {
                    ATCMgr.AssignedAltitude = DataMgr.userAcft.AGLAltitude;
                    ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                    LongHandledTriggers.Remove("ReachedTOD");

                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedTOD);

                }
                else
                {

                    // Nothing is scheduled while the assigned altitude is at or below the minimum
                    // safe altitude counted from the waypoint before the next one.
                    if (ATCMgr.AssignedAltitude <=
                     DataMgr.ATCFltPlan.MinSafeAltitudeFromWpt(DataMgr.ATCFltPlan.NextWpt.PreviousWaypoint))
                        return;

                    var sec = DataMgr.userAcft.SecondsToAltitude(ATCMgr.AssignedAltitude);
                    // Seconds to the altitude minus the lead time, floored at zero. For example,
                    // 150 s with a 60 s lead stores 90, and 40 s stores 0.
                    ht[P2AEnums.FlightTrigger.ReachedTODNextAltitude] = (float)Math.Max(0, sec - ATCMgr.AltitudeChangeLeadTimeSec);

                    if (!HandledTriggers.Contains("ReachedTODNextAltitude"))
                    {
                        // Fires once the remaining time is inside the lead time and the plan's
                        // minimum altitude is below the assigned one. For example, 45 s to go with
                        // a 60 s lead, a minimum of 3000 and an assigned altitude of 5000 sends
                        // the trigger.
                        if (sec < ATCMgr.AltitudeChangeLeadTimeSec && DataMgr.ATCFltPlan.FlightMinAltitude < ATCMgr.AssignedAltitude) //Dont climb at arrival
                        {
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedTODNextAltitude);
                        }
                        else if (ATCMgr.AssignedAltitude != ATCMgr.NextAssignedAltitude)
                        {
                            //Going up or down then up again
                            //Wait until new altitude given, but dont send message if new is next
                            if (ATCMgr.NewAssignedAltitude != ATCMgr.NextAssignedAltitude)
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedTODNextAltitude);
                        }
                    }
                    else if (sec > ATCMgr.AltitudeChangeLeadTimeSec)
                    {
                        bool sss = HandledTriggers.Remove("ReachedTODNextAltitude");
                    }
                }






            }
            catch (Exception ex)
            {
            }
            finally
            {
                ReachedTODNextAltitudeActive = false;
            }
        }



        /// <summary>
        /// Set by CheckOffEnRouteCourse when the off-course report is sent. Cleared by
        /// CheckPendingReturnToCourse. Read by CheckOffAssignedHeading.
        /// </summary>
        public bool IsOffEnrouteCourse { get { return isOffEnrouteCourse; } set { isOffEnrouteCourse = value; } }


        /// <summary>
        /// Reports OffEnRouteCourse once when an IFR en route flight's leg sequencer is in
        /// OffCourse mode on an en route leg, and the aircraft has stayed outside the allowed
        /// course variance for at least 10 seconds.
        /// </summary>
        public void CheckOffEnRouteCourse()
        {
            if (State != P2AEnums.FlightState.EnRouteIFR)
                return;

            if (DataMgr.ATCFltPlan.LegSequencer == null)
                return;

            if (DataMgr.ATCFltPlan.LegSequencer.GuidanceMode != P2AEnums.VectorGuidanceMode.OffCourse)
                return;
            if (DataMgr.ATCFltPlan.ActiveGuidanceLeg == null)
                return;

            if (!DataMgr.ATCFltPlan.ActiveGuidanceLeg.IsEnrouteLeg)
                return;


            // Cross-track distance from the active sequence leg, used alongside the aircraft's own
            // ATC off-course distance.
            var xt = LegHelper.CrossTrackDistanceNm(DataMgr.ATCFltPlan.ActiveSequenceLeg, DataMgr.userAcft.Position);

            // Both measures must exceed AllowedCourseVarianceNM. If either one is inside the
            // allowance, the check returns. The first-seen timestamp is left as it is in that
            // case.
            if (Math.Abs(DataMgr.userAcft.ATCDistanceOffCourse) < AppSettings.AllowedCourseVarianceNM || Math.Abs(xt) < AppSettings.AllowedCourseVarianceNM)
                return;

            // Debounce. The first qualifying call stamps the time and returns, and later calls
            // return until 10 seconds have passed. For example, a stamp at t=0 lets the report go
            // out on the first qualifying call at or after t=10.
            if (TimeFirstReportedOffCourse == DateTime.MinValue || DateTime.Now.Subtract(TimeFirstReportedOffCourse).TotalSeconds < 10)
            {
                if (TimeFirstReportedOffCourse == DateTime.MinValue)
                    TimeFirstReportedOffCourse = DateTime.Now;
                return;
            }


            // Reports only on the change from on course to off course. Both timestamps are
            // restarted so the heading check and the debounce measure from this report.
            if (!IsOffEnrouteCourse)
            {
                IsOffEnrouteCourse = true;
                TimeReportedOffCourse = DateTime.Now;
                TimeFirstReportedOffCourse = DateTime.Now;
                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffEnRouteCourse);
            }

        }


        /// <summary>
        /// While the flight is flagged off course, re-seats the ATC plan on the current leg when
        /// the aircraft's progress no longer fits that leg, then reports ReturnedToCourse once the
        /// sequencer is intercepting or tracking a leg.
        /// </summary>
        public void CheckPendingReturnToCourse()
        {


            try
            {
                if (DataMgr.ATCFltPlan == null)
                    return;

                if (DataMgr.ATCFltPlan.LegSequencer == null)
                    return;

                if (DataMgr.ATCFltPlan.LegSequencer.ActiveSequenceLeg == null)
                    return;

                if (IsOffEnrouteCourse)
                {
                    //This can happen after an OBS or H rte, etc command when the off course trigger cannot be issued
                    //Force a gpslegsequencer execute, which tries to find the next leg progress
                    var curprog = LegHelper.AlongTrackDistanceNm(DataMgr.ATCFltPlan.LegSequencer.ActiveSequenceLeg, DataMgr.userAcft.Position);
                    // Re-seats when the along-track progress is before the leg start (less than
                    // -0.1) or beyond its TrackDistance, or when the GPS and ATC sequencers are in
                    // different guidance modes. For example, 13 NM of progress on a 12 NM leg
                    // re-seats the plan.
                    if (curprog < -.1 || (curprog > DataMgr.ATCFltPlan.LegSequencer.ActiveSequenceLeg.TrackDistance || DataMgr.GPSFltPlan.LegSequencer.GuidanceMode != DataMgr.ATCFltPlan.LegSequencer.GuidanceMode))
                    {
                        FltPlan nfp = DataMgr.ATCFltPlan.Clone();
                        // SetCurrentLeg runs on the clone, and the clone is then installed, so the
                        // mode check below reads the re-seated plan.
                        nfp.SetCurrentLeg(DataMgr.userAcft.Position);
                        DataMgr.fltPlanMgr.SetATCFltPlan(nfp);
                    }


                    // Intercepting or LegTracking counts as back on course.
                    if (DataMgr.ATCFltPlan.LegSequencer.GuidanceMode == P2AEnums.VectorGuidanceMode.Intercepting || DataMgr.ATCFltPlan.LegSequencer.GuidanceMode == P2AEnums.VectorGuidanceMode.LegTracking)
                    {
                        HandledTriggers.Add("ReturnedToCourse");
                        IsOffEnrouteCourse = false;
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReturnedToCourse);
                        // Resetting the timestamp to MinValue makes CheckOffEnRouteCourse start
                        // its 10-second debounce again before it can report off course a second
                        // time.
                        TimeFirstReportedOffCourse = DateTime.MinValue;

                    }
                }
            }
            catch (Exception ex)
            {

            }


        }




        /// <summary>
        /// While the next waypoint belongs to the assigned SID, finds the next SID waypoint with an
        /// at-or-below altitude limit and records that altitude in SIDClimbRestrictionAltitude. It
        /// reports AboveSIDAltitudeRestriction if the aircraft is above the limit, and reports
        /// PastLastSIDAltitudeRestriction once no limit remains.
        /// </summary>
        public void CheckAboveSIDAltitudeRestriction()
        {
            if (DataMgr.ATCFltPlan == null)
                return;

            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("PastLastClimbAltRestriction"))
                return;

            // With no SID, the plan past its last climb restriction, or the setting to ignore SID
            // restrictions, the "PastLastClimbAltRestriction" entry is stored for good, and the
            // check above ends every later call.
            if (ATCMgr.AssignedSID == null || (DataMgr.ATCFltPlan != null && (DataMgr.ATCFltPlan.PastLastClimbAltRestriction || AppSettings.ATCIgnoresSIDAltitudeRestrictions)))
            {
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("PastLastClimbAltRestriction"))
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("PastLastClimbAltRestriction");
                return;
            }


            // Without a next waypoint, the clone is re-seated on the nearest active waypoint, but
            // only while the simulator is connected.
            if (DataMgr.ATCFltPlan.NextWpt == null)//Cruising
            {
                if (P2ASIM.IsConnected)
                {
                    //Set first SID wpt remaining in last position
                    FltPlan nfp = DataMgr.ATCFltPlan.Clone();
                    nfp.SetNearestActiveWpt(DataMgr.userAcft.Position);
                    DataMgr.fltPlanMgr.SetATCFltPlan(nfp);
                }
            }



            try
            {
                // Reentry guard. It is set only on the SID path, and the finally block clears it
                // on every exit.
                if (checkAboveSIDAltitudeRestriction)
                    return;

                if (DataMgr.ATCFltPlan.NextWpt.OwnerType == P2AEnums.WptOwnerType.SID)
                {
                    checkAboveSIDAltitudeRestriction = true;

                    var csid = ATCMgr.AssignedSID;
                    var sidwptalt = csid.GetNextAtOrBelowAltConstrainedWpt(DataMgr.ATCFltPlan.NextWpt);
                    if (sidwptalt != null)
                    {
                        // For at and below limits, TopAltitude is the restriction altitude.
                        if (new P2AEnums.AltitudeConstraint[] { P2AEnums.AltitudeConstraint.AtAltitude,P2AEnums.AltitudeConstraint.BelowAltitude, P2AEnums.AltitudeConstraint.ATC_AtAltitude, P2AEnums.AltitudeConstraint.ATC_BelowAltitude }
                        .Contains(sidwptalt.AltitudeConstraint))
                        {
                            SIDClimbRestrictionAltitude = sidwptalt.TopAltitude;

                            if (DataMgr.userAcft.IndicatedAltitude > sidwptalt.TopAltitude)
                            {
                                if (!HandledTriggers.Contains("AboveSIDAltitudeRestriction"))
                                {
                                    // Throttled by TimeOfAltAssignment, which is restarted when
                                    // the trigger fires.
                                    if ((DateTime.Now.Subtract(TimeOfAltAssignment).TotalSeconds > ATCMgr.OffAltitudewarningsSec))
                                    {
                                        // Inside this branch the aircraft is already above the
                                        // limit, so the report depends on being more than
                                        // AllowedAltVariance above it while not descending at
                                        // MinVerticalSpeedFPM. For example, with a limit of 5000,
                                        // a variance of 200 and a minimum rate of 500, 5300 ft at
                                        // -100 fpm reports, but 5300 ft at -800 fpm does not.
                                        if ((DataMgr.userAcft.IndicatedAltitude < sidwptalt.TopAltitude - ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed < ATCMgr.MinVerticalSpeedFPM) ||
                                            (DataMgr.userAcft.IndicatedAltitude > sidwptalt.TopAltitude + ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed > -ATCMgr.MinVerticalSpeedFPM))
                                        {
                                            HandledTriggers.Add("AboveSIDAltitudeRestriction");
                                            TimeOfAltAssignment = DateTime.Now;
                                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.AboveSIDAltitudeRestriction);
                                        }
                                    }
                                }
                            }
                        }
                        else if (new P2AEnums.AltitudeConstraint[] { P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2, P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2 }.Contains(sidwptalt.AltitudeConstraint))
                        {
                            // A between limit is checked against the higher of its two altitudes.
                            // For example, with a top of 6000 and a bottom of 4000, the
                            // restriction is 6000.
                            SIDClimbRestrictionAltitude = Math.Max(sidwptalt.TopAltitude, sidwptalt.BottomAltitude);

                            if (DataMgr.userAcft.IndicatedAltitude > SIDClimbRestrictionAltitude)
                            {
                                if (!HandledTriggers.Contains("AboveSIDAltitudeRestriction"))
                                {
                                    if ((DateTime.Now.Subtract(TimeOfAltAssignment).TotalSeconds > ATCMgr.OffAltitudewarningsSec))
                                    {
                                        // This test uses BottomAltitude. Any aircraft above the
                                        // higher bound is well past bottom plus variance, so the
                                        // report depends only on not descending at the minimum
                                        // rate.
                                        if ((DataMgr.userAcft.IndicatedAltitude < sidwptalt.BottomAltitude - ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed < ATCMgr.MinVerticalSpeedFPM) ||
                                            (DataMgr.userAcft.IndicatedAltitude > sidwptalt.BottomAltitude + ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed > -ATCMgr.MinVerticalSpeedFPM))
                                        {
                                            HandledTriggers.Add("AboveSIDAltitudeRestriction");
                                            TimeOfAltAssignment = DateTime.Now;
                                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.AboveSIDAltitudeRestriction);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!LongHandledTriggers.Contains("PastLastClimbAltRestriction"))
                    {
                        //Next wpt is SID, but we found no more restrictions. Must be past last one
                        SIDClimbRestrictionAltitude = 0;
                        // The long-handled entry makes this report go out once, and the guard at
                        // the top then ends later calls.
                        LongHandledTriggers.Add("PastLastClimbAltRestriction");
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.PastLastSIDAltitudeRestriction);
                    }
                }


            }
            catch (Exception ex)
            {
            }
            finally
            {
                checkAboveSIDAltitudeRestriction = false;
            }
        }

        /// <summary>
        /// Reports OffEnRouteAltitude on an IFR flight when the aircraft keeps holding away from
        /// its assigned altitude. Lead times, active climbs or descents, pending SID limits and a
        /// recent controller change all hold the check back.
        /// </summary>
        public void CheckOffEnRouteAltitude()
        {

            int MinSidClose = 0;//If close to non null value, stop checking below sid

            // With no plan loaded, the SID lookup is skipped and the null check below returns.
            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveSID != null)
            {
                // The top altitude of the next constrained SID waypoint, used as a further
                // hold-off below.
                var sidat = DataMgr.ATCFltPlan.ActiveSID.GetNextAtOrBelowAltConstrainedWpt(DataMgr.ATCFltPlan.NextWpt);
                if (sidat != null)
                    MinSidClose = sidat.TopAltitude;
                else
                    MinSidClose = 0;
            }

            // Holds off for VFR or flight following, within the aircraft's altitude-change lead
            // time after an assignment, and while climbing or descending faster than
            // MinVerticalSpeedFPM toward a non-cruise assignment.
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.VFR || DataMgr.userAcft.VFRFlightFollowingActivated)
                return;
            else if (TimeOfAltAssignment != DateTime.MinValue && DateTime.Now.Subtract(TimeOfAltAssignment).TotalSeconds < DataMgr.userAcft.acftProfile.AltChangeLeadTimeSecs)
                return;
            else if (DataMgr.ATCFltPlan != null && ATCMgr.AssignedAltitude != DataMgr.ATCFltPlan.CruiseAltitude && Math.Abs(DataMgr.userAcft.VerticalSpeed) > ATCMgr.MinVerticalSpeedFPM)
                return;

            if (!AppSettings.ATCIgnoresSIDAltitudeRestrictions && (LongHandledTriggers.Contains("PendingSidClimbRestriction") || LongHandledTriggers.Contains("PastLastClimbAltRestriction")))
            {
                // Holds off while the SID limit is still above the aircraft. For example, a limit
                // of 5000 with 4900 ft AGL and a variance of 200 gives 5000 > 4700, so the check
                // returns.
                if (SIDClimbRestrictionAltitude > 0 && SIDClimbRestrictionAltitude > DataMgr.userAcft.AGLAltitude - AppSettings.AllowedAltVarianceFt)
                    return;

                if (MinSidClose > 0 && MinSidClose > DataMgr.userAcft.AGLAltitude - AppSettings.AllowedAltVarianceFt)
                    return;
            }

            if (ControllerSetAltitude)//Flightmgr set for 3 seconds
            {
                // Restarting TimeOfAltAssignment makes the lead-time test above hold off the next
                // calls as well.
                TimeOfAltAssignment = DateTime.Now;
                ControllerSetAltitude = false;
                //Don't send change altitude for a few seconds. Controller may have changed altitude
                return;
            }



            try
            {
                if (ATCMgr.AssignedAltitude > 0)
                {
                    // Throttled by LastAltTrigger, which is restarted only when the trigger is
                    // sent.
                    if ((DateTime.Now.Subtract(LastAltTrigger).TotalSeconds > ATCMgr.OffAltitudewarningsSec))
                    {
                        // Counts a call when the aircraft is outside the variance and not moving
                        // toward the assigned altitude at the minimum rate. For example, with 6000
                        // assigned, a variance of 200 and a minimum rate of 500, 5700 ft at 0 fpm
                        // counts.
                        if ((DataMgr.userAcft.IndicatedAltitude < ATCMgr.AssignedAltitude - ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed < ATCMgr.MinVerticalSpeedFPM) ||
                            (DataMgr.userAcft.IndicatedAltitude > ATCMgr.AssignedAltitude + ATCMgr.AllowedAltVariance && DataMgr.userAcft.VerticalSpeed > -ATCMgr.MinVerticalSpeedFPM))
                        {
                            // AltTries resets only when the trigger is sent, so the eleventh
                            // qualifying call sends it, whether or not those calls came in a row.
                            AltTries++;
                            if (AltTries > 10)
                            {
                                AltTries = 0;
                                LastAltTrigger = DateTime.Now;
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffEnRouteAltitude);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Reports BelowAssignedAltitude when the aircraft is more than AllowedAltVariance below
        /// its assignment and is not climbing at MinVerticalSpeedFPM, no more often than
        /// OffAltitudewarningsSec.
        /// </summary>
        public void CheckBelowAssignedAltitude()
        {
            try
            {
                // Reentry guard, cleared in the finally block. A non-positive AssignedAltitude
                // means there is no assignment to check.
                if (checkBelowAssignedAltitude)
                {
                    return;
                }
                else if (ATCMgr.AssignedAltitude <= 0)
                {
                    return;
                }

                checkBelowAssignedAltitude = true;

                if ((DateTime.Now.Subtract(TimeOfAltAssignment).TotalSeconds > ATCMgr.OffAltitudewarningsSec))
                {
                    if ((DataMgr.userAcft.IndicatedAltitude < ATCMgr.AssignedAltitude - ATCMgr.AllowedAltVariance))
                    {
                        if (DataMgr.userAcft.VerticalSpeed < ATCMgr.MinVerticalSpeedFPM)
                        {
                            // Restarting TimeOfAltAssignment throttles this report and also delays
                            // the other checks that read the same timestamp.
                            TimeOfAltAssignment = DateTime.Now;
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.BelowAssignedAltitude);
                        }
                    }

                }






            }

            catch (Exception ex)
            {
            }
            finally
            {
                checkBelowAssignedAltitude = false;
            }
        }

        /// <summary>
        /// Reports AboveAssignedAltitude when airborne with a non-cruise assignment, if the
        /// aircraft is above the assignment by the larger of 400 ft and AllowedAltVariance and is
        /// not descending at MinVerticalSpeedFPM.
        /// </summary>
        public void CheckAboveAssignedAltitude()
        {
            if (DataMgr.userAcft.OnGround || (DataMgr.ATCFltPlan == null || (DataMgr.ATCFltPlan != null && ATCMgr.AssignedAltitude == DataMgr.ATCFltPlan.CruiseAltitude)))
                return;

            try
            {
                if (ATCMgr.AssignedAltitude > 0)
                {
                    if (DateTime.Now.Subtract(TimeOfAltAssignment).TotalSeconds > ATCMgr.OffAltitudewarningsSec)
                    {
                        // The tolerance is never below 400 ft. For example, with a variance of 200
                        // and 8000 assigned, the report comes only above 8400.
                        if ((DataMgr.userAcft.IndicatedAltitude > ATCMgr.AssignedAltitude + Math.Max(400, ATCMgr.AllowedAltVariance)))
                        {
                            if (DataMgr.userAcft.VerticalSpeed > -ATCMgr.MinVerticalSpeedFPM)
                            {
                                TimeOfAltAssignment = DateTime.Now;
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.AboveAssignedAltitude);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reports ReturnedToApproachCourse when a flight flagged off the vectored approach course
        /// comes back within half of XTFactors.Engage.
        /// </summary>
        public void CheckReturnedToApproachCourse()
        {

            try
            {
                // For example, an Engage value of 2 means a cross-track under 1 counts as a
                // return.
                var aptap = XTFactors.Engage;

                if (IsOffApproachCourse)
                {
                    var xt = DataMgr.userAcft.ATCDistanceOffVectoredApproachCourse();
                    var ntap = DataMgr.userAcft.NextATCVectoredWpt;

                    // A zero cross-track is not counted as a return. The aircraft must come within
                    // half the engage factor. IsOffApproachCourse is cleared after the response,
                    // which acts only while it is set.
                    if (xt != 0 && Math.Abs(xt) < aptap / 2)
                    {
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReturnedToApproachCourse);
                        IsOffApproachCourse = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }




        public float LastTurnSeconds { get { return lastTurnSeconds; } set { lastTurnSeconds = value; } }

        public DateTime TimeOfLastTurn { get { return timeOfLastTurn; } set { timeOfLastTurn = value; } }

        /// <summary>
        /// Reports OffAssignedHeading when an off-course flight has kept away from its assigned
        /// heading for over 30 seconds, is not banking, and is not turning back toward that
        /// heading.
        /// </summary>
        public void CheckOffAssignedHeading()
        {
            // Skips the check while a heading restriction is pending, when there is no next
            // waypoint, or when the next waypoint is the ATC direct-to waypoint.
            if (LongHandledTriggers.Contains("PendingHeadingRestriction"))
                return;

            //Dont give this warning once off the assignment

            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.NextWpt == null || DataMgr.ATCFltPlan.NextWpt.Equals(ATCMgr.DirectToWpt))
                return;

            try
            {
                // An AssignedHeading of 0 means no heading is assigned.
                if (ATCMgr.AssignedHeading != 0)
                {
                    if (IsOffEnrouteCourse)
                    {
                        if (Math.Abs(Geo.TurnToBearingDegrees((float)DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading)) > ATCMgr.AllowedHdgVariance)
                        {
                            if (Math.Abs(DataMgr.userAcft.BankAngle) < 15)//User is not turning egress turn for missed approach                                   
                            {
                                // DateTime.MaxValue marks an unset time. CheckOffEnRouteCourse and
                                // this method stamp it when they report.
                                if (TimeReportedOffCourse == DateTime.MaxValue)
                                    TimeReportedOffCourse = DateTime.Now;
                                if (DateTime.Now.Subtract(TimeReportedOffCourse).TotalSeconds > 30)
                                {
                                    if (!HandledTriggers.Contains("OffAssignedHeading"))
                                    {
                                        var newt = Math.Abs(Geo.GetTurnToCourseDegrees(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading));
                                        // Reports only if the turn still needed has not shrunk
                                        // since the last evaluation. lastTurnDegrees is updated on
                                        // every pass, so turning from 40 to 35 degrees suppresses
                                        // the report, while 40 to 45 sends it.
                                        if (newt >= lastTurnDegrees)
                                        {
                                            HandledTriggers.Add("OffAssignedHeading");
                                            TimeReportedOffCourse = DateTime.Now;
                                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.OffAssignedHeading);
                                        }
                                        lastTurnDegrees = newt;
                                    }
                                }
                            }
                        }
                    }
                }



            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
