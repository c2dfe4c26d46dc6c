using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        /// <summary>
        /// Checks whether the user has reached the next vectored approach waypoint defined in the assigned approach.
        /// </summary>
        public void CheckReachedFirstVectoredApproachWaypoint()
        {
            if (!LongHandledTriggers.Contains("Reached_First_Vectored_Approach_Waypoint"))
            {
                if (P2ADataLinq.Data.DataMgr.ATCFltPlan != null)
                {
                    if (P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt != null)
                    {
                        if (ATCMgr.AssignedApproach != null)
                        {

                            double xtMaxDist = 0.2;

                            if (P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.NextWaypoint != null)
                            {
                                // The capture radius grows with the turn distance needed for the
                                // following leg at current groundspeed, plus 0.2 nm. It never
                                // falls below 0.5 nm. With no following leg it stays 0.2 nm.
                                xtMaxDist = Math.Max(P2ADataLinq.Data.DataMgr.userAcft.DistanceForNextTurn(P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.NextWaypoint.Track, (int)P2ADataLinq.Data.DataMgr.userAcft.GS) + 0.2, 0.5);

                            }

                            P2ADataLinq.DataModel.Approach approach = ATCMgr.AssignedApproach;

                            // A leading waypoint named "base" is skipped, so the first real fix is
                            // used. This requires at least two named waypoints.
                            Wpt firstVectoredApproachWaypoint = ((ATCMgr.AssignedApproach.NamedWpts.First()).Identifier.ToLower() == "base" ? ATCMgr.AssignedApproach.NamedWpts[1] : ATCMgr.AssignedApproach.NamedWpts.First());

                            double distToApproachWaypoint = P2ADataLinq.Data.DataMgr.userAcft.Position.DistanceTo(firstVectoredApproachWaypoint.Position);

                            if (P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt != null)
                            {
                                if (P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.PreviousWaypoint != null)
                                {
                                    // The absolute cross-track offset from the current leg widens
                                    // the capture radius, so an aircraft flying parallel to the
                                    // leg still counts as reaching the fix.
                                    approachWptXTOffset = (float)(Math.Abs(P2ADataLinq.Data.Geo.GetDistanceOffCourseNM(P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.PreviousWaypoint.Position, P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.Position, P2ADataLinq.Data.DataMgr.userAcft.Position)));
                                }
                                else
                                    approachWptXTOffset = 0;

                            }
                            else
                                approachWptXTOffset = 0;

                            // The aircraft counts as reaching the fix within 1.3 times the radius,
                            // or within the radius plus the cross-track offset, or once the second
                            // named waypoint is already passed. For example, a radius of 0.5 and
                            // an offset of 0.4 allow 0.9 nm.
                            if (((distToApproachWaypoint <= xtMaxDist * 1.3) || ((ATCMgr.AssignedApproach.NamedWpts.Count > 1 && ATCMgr.AssignedApproach.NamedWpts[1].Passed)
                                || (distToApproachWaypoint < (xtMaxDist + approachWptXTOffset)))))
                            {
                                // The aircraft must also face a turn of more than 90 degrees
                                // toward the next waypoint. The call is also blocked once the
                                // third named waypoint is passed, so it cannot come late.
                                if (P2ADataLinq.Data.DataMgr.userAcft.SizeOfTurn(P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.Position) > 90)
                                {
                                    if (ATCMgr.AssignedApproach.NamedWpts.Count <= 2 || !ATCMgr.AssignedApproach.NamedWpts[2].Passed)
                                    {
                                        // We've reached waypoint 1
                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedFirstVectoredApproachWaypoint);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the user has reached the last waypoint before transition to final.
        /// </summary>
        public void CheckReachedLastVectoredApproachWaypoint()
        {
            try
            {
                if (ATCMgr.AssignedApproach != null)
                {
                    if (ATCMgr.AssignedApproach.NamedWpts != null)
                    {
                        if (ATCMgr.AssignedApproach.NamedWpts.Count > 2)
                        {
                            if ((LongHandledTriggers.Contains("Reached_First_Vectored_Approach_Waypoint")))
                            {
                                if (!HandledTriggers.Contains("Reached_Last_Vectored_Approach_Waypoint"))
                                {
                                    // This is a count, not an index, so minus 2 selects the
                                    // second-to-last named waypoint. For example, with 5
                                    // waypoints, index 3 is used. FullWpts is indexed the same
                                    // way, so it must be at least as long.
                                    int lastWayPointInApproach = ATCMgr.AssignedApproach.NamedWpts.Count;

                                    if (ATCMgr.AssignedApproach.Type != P2AEnums.ApproachType.Visual)
                                    {
                                        if (ATCMgr.AssignedApproach.NamedWpts.Count > 2)
                                        {
                                            if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedApproach.NamedWpts[lastWayPointInApproach - 2].Position) < 0.3)
                                            {
                                                // The aircraft must be within 0.3 nm and within 45
                                                // degrees of that leg's track, so passing near the
                                                // fix on a crossing heading does not count.
                                                if(P2ADataLinq.Data.Geo.TurnToBearingDegrees((float)P2ADataLinq.Data.DataMgr.userAcft.MagHeading, (float)ATCMgr.AssignedApproach.FullWpts[lastWayPointInApproach - 2].Track) < 45)
                                                { 
                                                    // We've reached last waypoint before final
                                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedLastVectoredApproachWaypoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
           
        }

        /// <summary>
        /// If flying a VOR approach, determine when we are inbound to the FAF.
        /// </summary>
        public void CheckReachedInboundToFAF()
        {
            if (ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.isEquivalentType(P2AEnums.ApproachType.VOR))
            {
                if (!LongHandledTriggers.Contains("Reached_Inbound_To_FAF"))
                {
                    if (ATCMgr.AssignedApproach.FAF != null)
                    {
                        // The IAF must be passed and the next ATC waypoint must be the FAF. This
                        // keeps an early pass through the FAF bearing from triggering.
                        if (((ATCMgr.AssignedApproach.IAF == null || ATCMgr.AssignedApproach.IAF.Passed) && (P2ADataLinq.Data.DataMgr.userAcft.NextATCWpt.Identifier == ATCMgr.AssignedApproach.FAF.Identifier)))
                        {
                            int currentBearingToFAF = P2ADataLinq.Data.DataMgr.userAcft.Position.BearingToMag(ATCMgr.AssignedApproach.FAF.Position, ATCMgr.AssignedApproach.FAF.MagVar);

                            int inboundTrack = ATCMgr.AssignedApproach.FAF.Track;

                            int bearingOffFromInbound = P2ADataLinq.Data.Geo.TurnToBearingDegrees(inboundTrack, currentBearingToFAF);
                            int headingOffFromInbound = P2ADataLinq.Data.Geo.TurnToBearingDegrees(inboundTrack, P2ADataLinq.Data.DataMgr.userAcft.MagHeading);

                            // The aircraft must be wings nearly level, on a bearing within 5
                            // degrees of the inbound track, and heading within 15 degrees of it.
                            // Offsets are wrapped to +/-180, so tracks near 360/0 compare correctly.
                            if (Math.Abs(P2ADataLinq.Data.DataMgr.userAcft.BankAngle) < 10)
                            {
                                if (bearingOffFromInbound > -5 && bearingOffFromInbound < 5)
                                {
                                    if (headingOffFromInbound > -15)
                                    {
                                        if (headingOffFromInbound < 15)
                                        {

                                            LongHandledTriggers.Add("Reached_Inbound_To_FAF");
                                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedInboundToFAF);

                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the user is within a minute of reaching the IAF, allowing for the distance needed to turn
        /// and an additional margin depending on the approach type.
        /// </summary>
        public void CheckReachedApproachIAF()
        {
            try
            {
                if (P2ADataLinq.Data.DataMgr.ATCFltPlan != null)
                {
                    if (LongHandledTriggers.Contains("Reached_Approach_IAF"))
                    {
                        ActiveTriggers.Remove(P2AEnums.FlightTrigger.ReachedApproachIAF);
                    }
                    else
                    {
                        if ((ATCMgr.AssignedApproach != null) && (ATCMgr.AssignedApproach.ActiveTransition != null) && ((ATCMgr.AssignedApproach.NamedWpts != null) && (ATCMgr.AssignedApproach.NamedWpts.Count != 0)))
                        {
                            // Until the out-and-back halfway point is passed, the IAF check is
                            // skipped for this pass.
                            if ((!PastHalfWayOnOutAndBack) && (P2ADataLinq.Data.DataMgr.ATCFltPlan.FullRoute.Count() > 0))
                            {
                                if (!IsPastHalfWayOnOutAndBack())
                                    return;

                            }

                            Wpt approachIAF = ATCMgr.AssignedApproach.IAF;

                            if (approachIAF == null)
                                approachIAF = ATCMgr.AssignedApproach.NamedWpts.FirstOrDefault();

                            // The below is done to allow for a distance required to turn in case not flying right to the IAF, e.g. via a STAR
                            double distanceToIAF = Math.Max(P2ADataLinq.Data.DataMgr.userAcft.DistanceForNextTurn(approachIAF.NextWaypoint.Track, (int)P2ADataLinq.Data.DataMgr.userAcft.GS) * 1.1, 1);

                            if ((ATCMgr.AssignedApproach.Type != P2AEnums.ApproachType.Visual) && (ATCMgr.AssignedSTAR == null))
                                distanceToIAF += 3;
                            else
                                // Add an additional 10 nm for visual approaches
                                if (ATCMgr.AssignedApproach.Type == P2AEnums.ApproachType.Visual)
                                distanceToIAF += 10; // Add an additional 10 nm for visual approaches

                            // A VFR flight will not fly from IAF because it is an IFR concept, so instead use the end of the flight plan.
                            if (approachIAF == null)
                                approachIAF = P2ADataLinq.Data.DataMgr.ATCFltPlan.FullRoute.Last();

                            // This is the time until reaching the lead point ahead of the IAF. The
                            // trigger fires within 60 seconds of it, or once the IAF is passed.
                            double secsToIAF = P2ADataLinq.Data.DataMgr.userAcft.SecondsToATCWpt(approachIAF) - P2ADataLinq.Data.DataMgr.userAcft.SecondsToDistanceNM((float)distanceToIAF);

                            // The remaining time is stored per trigger even when the trigger does
                            // not fire.
                            triggerSecondsTo[P2AEnums.FlightTrigger.ReachedApproachIAF] = (float)secsToIAF;

                            if (approachIAF.Passed || (secsToIAF < 60))
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedApproachIAF);
                                LongHandledTriggers.Add("Reached_Approach_IAF");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Checks whether the ATC flight planned next wpt is after the IF, if applicable, or the IAF, if not.
        /// </summary>
        public void CheckReachedApproachInitialFix()
        {
            if (LongHandledTriggers.Contains("Reached_Approach_Initial_Fix"))
                return;

            if (P2ADataLinq.Data.DataMgr.ATCFltPlan == null)
                return;

            try
            {
                if (ATCMgr.AssignedApproach == null)
                {
                    if (P2ADataLinq.Data.DataMgr.ATCFltPlan.ActiveApproach != null)
                    {
                        ATCMgr.AssignedApproach = P2ADataLinq.Data.DataMgr.ATCFltPlan.ActiveApproach;
                    }
                }

                if (P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt == null || ATCMgr.AssignedApproach == null)
                    return;

 
                // The last modelled TERP leg on the display route marks the end of the cleared
                // route.
                Wpt lastWaypointInClearance = DataMgr.ATCFltPlan.DisplayRoute.FindLast(wp =>
                    wp != null && wp.Tag is P2ADataLinq.DataModel.TERPLeg &&
                    (P2AEnums.TERPLegType)((P2ADataLinq.DataModel.TERPLeg)wp.Tag).Type != P2AEnums.TERPLegType.NonModelled);


                if (lastWaypointInClearance == null)
                {
                    if (DataMgr.ATCFltPlan.ActiveApproach != null)
                    {
                        // Under normal circumstances where no TERP route is assigned, this code can be executed where
                        // the approach is not yet activated. In such a case we should try to activate the approach.
                        if (!DataMgr.ATCFltPlan.ActiveApproach.IsActivated)
                        {
                            // An unactivated approach is activated on a clone and swapped in,
                            // after which the search is repeated on the new plan.
                            Data.FltPlan.FltPlan fltPlanClone = DataMgr.ATCFltPlan.Clone();

                            fltPlanClone.ActivateApproach(false, false, false);

                            DataMgr.fltPlanMgr.SetATCFltPlan(fltPlanClone);

                            lastWaypointInClearance = DataMgr.ATCFltPlan.DisplayRoute.FindLast(wp =>
                            wp != null && wp.Tag is P2ADataLinq.DataModel.TERPLeg &&
                            (P2AEnums.TERPLegType)((P2ADataLinq.DataModel.TERPLeg)wp.Tag).Type != P2AEnums.TERPLegType.NonModelled);
                        }
                        
                    }


                    if (lastWaypointInClearance == null)
                    {
                        return;
                    }
                }


                // Third condition is only there because sometimes we get NextWpt == NextWaypoint when some unexpected changes happen to the route.
                if (lastWaypointInClearance == DataMgr.ATCFltPlan.NextWpt ||
                    (lastWaypointInClearance.Passed || lastWaypointInClearance.Matches(DataMgr.userAcft.NextATCWpt) ||
                    (lastWaypointInClearance.Matches(DataMgr.ATCFltPlan.NextWpt) && P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.Tag is P2ADataLinq.DataModel.TERPLeg && (P2AEnums.TERPLegType)((P2ADataLinq.DataModel.TERPLeg)P2ADataLinq.Data.DataMgr.ATCFltPlan.NextWpt.Tag).Type == P2AEnums.TERPLegType.NonModelled)))
                {
                    // Delay this until we reach the waypoint.

                    if ((DataMgr.userAcft.Position.DistanceTo(lastWaypointInClearance.Position) < 3) || lastWaypointInClearance.Passed)
                    {
                        LongHandledTriggers.Add("Reached_Approach_Initial_Fix");
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedApproachInitialFix);
                    }
                      
                }
               
            }
            catch (Exception)
            {
                // Don't let this thread crash for whatever reason
                classLogger.Error("Error in FlightStateMgr.CheckReachedNextVectoredApproachWaypoint: ");
            }
        }

        public Wpt NextApproachWaypoint
        {
            get { return nextApproachWaypoint; }
            set { nextApproachWaypoint = value; }
        }

        internal void UpdateLegToTrack()
        {
            // Determine current leg
            if ((DataMgr.userAcft == null) || (DataMgr.userAcft.Position.IsEmpty))
                return;

            if (DataMgr.ATCFltPlan != null)
            {
                FPLeg leg = DataMgr.ATCFltPlan.SetCurrentLeg(DataMgr.userAcft.Position);
            }
        }

        /// <summary>
        /// Method that calculates if we have reached next/active vectored approach waypoint and notifies the controller if so.
        /// </summary>
        public void CheckReachedNextVectoredApproachWaypoint()
        {
            // Update active flight plan and approach structures
            if (!LongHandledTriggers.Contains("Vectors")
                || DataMgr.ATCFltPlan == null
                || DataMgr.ATCFltPlan.ActiveApproach == null || !DataMgr.ATCFltPlan.ActiveApproach.IsActivated)
                return;
                
            ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;

            if (!HandledTriggers.Contains("Reached_Next_Vectored_Approach_Waypoint"))
            {
                // The short-lived handled flag guards against re-entry while the plan may be
                // replaced below. It is removed at the end of every pass that gets this far, but
                // the early return after a null clone leaves it set.
                HandledTriggers.Add("Reached_Next_Vectored_Approach_Waypoint");

                // Automatically clean up the active leg if it has deactivated. Note that this condition may
                // not need to be included given changes made in FninfoGetter, which is now active against P3Dv5
                // providing activation leg info per FMC leg. We leave this for now to be on the safe side.
                if ((DataMgr.ATCFltPlan.ActiveSequenceLeg == null) ||
                    !DataMgr.ATCFltPlan.DisplayLegs.Any(leg => { return leg.Activated; }))
                {
                    Data.FltPlan.FltPlan fltPlanClone = DataMgr.ATCFltPlan.Clone();

                    if (fltPlanClone == null)
                        return;

                    fltPlanClone.DeactivateApproach();

                    fltPlanClone.ActivateApproach(false, true, true);

                    DataMgr.fltPlanMgr.SetATCFltPlan(fltPlanClone);
                }

                if (DataMgr.ATCFltPlan.ActiveSequenceLeg != null)
                {
                    if (DataMgr.ATCFltPlan.ActiveSequenceLeg.TargetAltitudeFt == 0)
                    {
                        DataMgr.ATCFltPlan.CalcAltitudes();
                    }
                }

                if ((DataMgr.ATCFltPlan.ActiveSequenceLegIndex) < DataMgr.ATCFltPlan.ApproachStartLegIndex ||
                    (DataMgr.ATCFltPlan.ActiveSequenceLegIndex == DataMgr.ATCFltPlan.ApproachStartLegIndex && LegHelper.AlongTrackDistanceNm(DataMgr.ATCFltPlan.ActiveSequenceLeg, DataMgr.userAcft.Position) > DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackDistance))
                {
                    Data.FltPlan.FltPlan fltPlanClone = DataMgr.ATCFltPlan.Clone();

                    if (fltPlanClone == null)
                        return;

                    fltPlanClone.DeactivateApproach();

                    fltPlanClone.ActivateApproach(false, false, false);

                    DataMgr.fltPlanMgr.SetATCFltPlan(fltPlanClone);
                }

                // The below is important as the first time we get to this function this flag does not have a value.
                // We don't want to issue an instruction just because the user has been activated in the FMS by ATC and it so happens
                // that the user is already loosely on the track of the procedure turn (e.g. due to an off-route heading)
                if ((DataMgr.ATCFltPlan != null) && ((DataMgr.ATCFltPlan.ActiveSequenceLegIndex >= DataMgr.ATCFltPlan.ApproachStartLegIndex + 1 && 
                    DataMgr.ATCFltPlan.ActiveSequenceLegIndex > _vectorWptArrivalInitial) || (DataMgr.ATCFltPlan.ActiveSequenceLegIndex == _vectorWptArrivalInitial && DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.ActiveSequenceLeg.EndPos) < 0.5)))
                {
                    // Storing the announced leg index keeps the same leg from being announced
                    // twice. Only a higher leg index, or nearing the end of this one, can trigger
                    // again.
                    _vectorWptArrivalInitial = DataMgr.ATCFltPlan.ActiveSequenceLegIndex;
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedNextVectoredApproachWaypoint);
                }

                HandledTriggers.Remove("Reached_Next_Vectored_Approach_Waypoint");
            }
        }

        public void CheckReachedNextVectoredApproachAltitude()
        {

        }

        /// <summary>
        /// Checks whether the user has reached an ILS / RNAV / delayed descent calc pos.
        /// </summary>
        public void CheckReachedApproachDelayedDescent()
        {
            if (LongHandledTriggers.Contains("Reached_Approach_Delayed_Descent"))
            {
                // The delayed descent fires once the aircraft has flown ApproachDescentDelayNM
                // from the calculation position. The flag is then removed, so the trigger fires
                // only once per arming.
                if (P2ADataLinq.Data.DataMgr.userAcft.Position.DistanceTo(ApproachDescentCalcPos) >= ApproachDescentDelayNM)
                {
                    LongHandledTriggers.Remove("Reached_Approach_Delayed_Descent");
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedApproachDelayedDescent);
                }
            }
        }

        /// <summary>
        /// Checks whether the user has reached their next waypoint in the current flight plan.
        /// </summary>
        public void CheckReachedNextApproachWaypoint()
        {
            try
            {
                Data.FltPlan.FltPlan fltPlan = DataMgr.ATCFltPlan;

                if (fltPlan == null)
                    return;

                // The below may be useful at times when an approach has gone through a procedure turn but has been deactivated already
                // due to leg not belonging to approach.
                if (fltPlan.NextWpt == null)
                {
                    // Re-sequencing to the nearest waypoint uses the aircraft position. It is only
                    // attempted while the simulator is connected, so a stale position is not used.
                    if (P2ASIM.IsConnected)
                    {
                        Data.FltPlan.FltPlan fltPlanClone = fltPlan.Clone();
                        fltPlanClone.SetNearestActiveWpt(DataMgr.userAcft.Position);

                        DataMgr.fltPlanMgr.SetATCFltPlan(fltPlanClone);
                        // Later checks must read the replacement plan, not the old reference
                        // captured before the swap.
                        fltPlan = fltPlanClone;
                    }
                }

                if (fltPlan.NextWpt == null || fltPlan.NextWpt.NextWaypoint == null)
                    return;

                if (LongHandledTriggers.Contains("Reached_Next_Approach_Waypoint"))
                {
                    if (!LongHandledTriggers.Contains("Holding_At_Initial_Fix"))
                    {
                        if (!HandledTriggers.Contains("Reached_Next_Approach_Waypoint"))
                        {
                            if (ATCMgr.AssignedApproach != null)
                            {
                                HandledTriggers.Add("Reached_Next_Approach_Waypoint");

                                double dist = DataMgr.userAcft.Position.DistanceTo(fltPlan.NextWpt.Position);


                                XtFactors xt = LegHelper.GetXtFactors(AircraftProfileMgr.CurrentAcftProfile.AcftType, LegHelper.GetRoutePhase(DataMgr.ATCFltPlan));

                                double engageThreshold = xt.Engage;


                                // The trigger fires in four cases: within the engage distance,
                                // with the waypoint passed, or, when not under VFR flight
                                // following, within six times the engage distance of the IF or
                                // IAF. For example, an engage of 0.5 nm gives 3 nm for those
                                // fixes. It also fires when the route has already advanced to the
                                // waypoint after the one last announced.
                                if (dist < engageThreshold ||
                                    fltPlan.NextWpt.Passed || (!DataMgr.userAcft.VFRFlightFollowingActivated && ((fltPlan.NextWpt.Matches(ATCMgr.AssignedApproach.IF) || fltPlan.NextWpt.Matches(ATCMgr.AssignedApproach.IAF)) && dist < engageThreshold * 6) ||
                                        (lastReachedApproachWpt != null && ((fltPlan.NextWpt == lastReachedApproachWpt.NextWaypoint)))))
                                {
                                    // Remember the current NextWpt
                                    lastReachedApproachWpt = fltPlan.NextWpt;

                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(P2AEnums.FlightTrigger.ReachedNextApproachWaypoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Don't let this thread crash for whatever reason
                classLogger.Error("Error in FlightStateMgr.CheckReachedNextApproachWaypoint: ");
            }
            finally
            {
                // This runs in finally so the re-entry flag is cleared even after an exception or
                // an early return inside the try.
                HandledTriggers.Remove("Reached_Next_Approach_Waypoint");
            }
        }
    }
}
