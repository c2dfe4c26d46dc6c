/*
 * Works out how the aircraft will arrive and appends the matching ATC instructions to the speech
 * reply passed by reference. The method is guarded by two trigger sets on the flight state
 * manager: HandledTriggers marks an assessment in progress, and LongHandledTriggers marks one
 * already delivered. VFR arrivals are set up and, under flight following, briefed with runway and
 * pattern, then the method returns. For IFR plans it may first hand off to an approach or center
 * controller and return. Otherwise it settles the STAR, approach and runway on ATCMgr, writes the
 * approach into the ATC flight plan, and briefs the pilot.
 */
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Forms;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// For VFR arrivals: set up the arrival and, when flight following, brief the arrival
        /// runway and traffic pattern.
        /// 
        /// For IFR arrivals: hand off to an approach or center controller when needed, then
        /// determine the STAR, approach and runway to use, activate the approach in the ATC
        /// flight plan and brief the arrival.
        /// </summary>
        private void AssessArrivalRunwayAndApproach(ref SpeechExchange SpeechReply)
        {
            cSID.Info("AssessArrivalRunwayAndApproach()");
            // This marker is added on every call, before the guard below, so it is recorded even
            // when the method returns at once. Its key differs from the one the guard checks.
            DataMgr.FltStateMgr.LongHandledTriggers.Add("ArrivalRunwayAndApproachAssessment");
            // The method stops here if the arrival was already delivered (long-term marker), ATC
            // output is suppressed, or an assessment is still marked as in progress. Each later
            // return path removes the in-progress marker, so it only blocks overlapping runs.
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("AssessArrivalRunwayAndApproach") || SuppressATC | DataMgr.FltStateMgr.HandledTriggers.Contains("AssessArrivalRunwayAndApproach"))
            {
                return; // abort
            }
            // The in-progress marker is set before any work, and every return below removes it
            // again.
            DataMgr.FltStateMgr.HandledTriggers.Add("AssessArrivalRunwayAndApproach");

            // Get the applicable arrivalAirport
            DataModel.Airport arrivalAirport = _defaultArrivalAirport();
            // The VFR path is taken with no ATC plan, with a VFR plan, or in any of the six listed
            // VFR states, even when the plan itself is IFR.
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.VFR || new P2AEnums.FlightState[] { P2AEnums.FlightState.TakeoffVFR, P2AEnums.FlightState.DepartureVFR, P2AEnums.FlightState.EnRouteVFR, P2AEnums.FlightState.VFRFlightFollowArrival, P2AEnums.FlightState.EnRouteVFRFlightFollow, P2AEnums.FlightState.DepartureVFRFlightFollowing }.Contains(DataMgr.FltStateMgr.State))
            {
                // The VFR arrival is set up for every entry into this branch, whether or not a
                // briefing follows.
                SetUpVFRArrival(arrivalAirport, "", DataMgr.userAcft.Position);
                // The briefing is given only under flight following, which needs an ATC plan to
                // supply the destination.
                if (DataMgr.ATCFltPlan != null && new P2AEnums.FlightState[] { P2AEnums.FlightState.VFRFlightFollowArrival, P2AEnums.FlightState.EnRouteVFRFlightFollow, P2AEnums.FlightState.DepartureVFRFlightFollowing }.Contains(DataMgr.FltStateMgr.State))
                {
                    // DestinationAirport is read here only when an ATC flight plan exists, since
                    // the flight-following states can also be reached through the null-plan
                    // condition above.
                    var vfrArrivalRunway = DataMgr.ATCFltPlan.DestinationAirport.VFRArrivalRunway;
                    // Spoken and display texts differ only in the runway name: SpokenName is used
                    // for speech and RwyName for display. For example, with RwyName "27" and
                    // PatternDir "left", the display phrase gains " expect 27, enter left traffic
                    // at " plus the airport's spoken name. The initial and display phrases are
                    // appended to, while the response phrases replace what was there.
                    SpeechReply.InitialPhrase += " expect " + vfrArrivalRunway.SpokenName + ", enter " + vfrArrivalRunway.PatternDir + " traffic at " + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + ".";
                    SpeechReply.ResponsePhrase = "expect " + vfrArrivalRunway.SpokenName + ".";
                    SpeechReply.DisplayPhrase += " expect " + vfrArrivalRunway.RwyName + ", enter " + vfrArrivalRunway.PatternDir + " traffic at " + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + ".";
                    SpeechReply.DisplayResponsePhrase = "expect " + vfrArrivalRunway.RwyName + ".";
                    // Structured airport, runway and pattern items go with the text so the reply
                    // carries the same facts in non-text form.
                    SpeechReply.ATCInfos.Add(ATCInfoFactory.ForAirport(DataMgr.ATCFltPlan.DestinationAirportICAO));
                    SpeechReply.ATCInfos.Add(ATCInfoFactory.ForRunway(vfrArrivalRunway));
                    SpeechReply.ATCInfos.Add(ATCInfoFactory.ForPatternDirection(vfrArrivalRunway.PatternDir));
                }

                // The long-term marker makes the guard skip later calls. The time of delivery is
                // recorded, and the in-progress marker is cleared so the state is consistent.
                DataMgr.FltStateMgr.LongHandledTriggers.Add("AssessArrivalRunwayAndApproach");
                DataMgr.FltStateMgr.TimeArrivalInfoDelivered = DateTime.Now;
                DataMgr.FltStateMgr.HandledTriggers.Remove("AssessArrivalRunwayAndApproach");
                return;
            }

            // From here on an ATC plan exists, because the VFR branch returned whenever it was
            // null.
            if (DataMgr.ATCFltPlan.DestinationAirport != null)
            {
                // A handoff is considered only when the Airport property names a different airport
                // than the arrival one. Null ICAO codes are compared as empty strings.
                if (Airport != null && (Airport.IcaoCode ?? "") != (arrivalAirport.IcaoCode ?? ""))
                {
                    // if newly inbound, hand of to a different arrival controller
                    if (!ATCMgr.GetMultipleControllerEquivalentTypes(new P2AEnums.ATCCtlrType[] { P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.Approach }).Contains(ATC._Type))
                    {
                        // No handoff is tried while the current ATC is already a center or
                        // approach equivalent, or when no controller is assigned.
                        if (ATCMgr.AssignedController != null)
                        {
                            if (ATCMgr.AssignedController._Type != P2AEnums.ATCCtlrType.Center) // center may not need to change
                            {
                                // AssignApproachController runs first and may change
                                // AssignedController. The switch happens when it reports success,
                                // or when the assigned controller is approach-type and the current
                                // one is not; && binds tighter than ||.
                                if (ATCMgr.AssignApproachController(arrivalAirport) || ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false) && !ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false))
                                {
                                    SwitchController(ATCMgr.AssignedController, ref SpeechReply, false, true);
                                }
                                else if (!ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false) || ATC.Airport.IcaoCode != arrivalAirport.IcaoCode)
                                {
                                    // As a fallback, a center controller is assigned and switched
                                    // to, but only when the current ATC is not already a center.
                                    if (ATC._Type != P2AEnums.ATCCtlrType.Center && ATCMgr.AssignCenterController(arrivalAirport))
                                    {
                                        SwitchController(ATCMgr.AssignedController, ref SpeechReply, false, true);
                                    }
                                }

                                // Both markers are cleared whether or not a switch happened. The
                                // guard will then let the next trigger reassess under the new
                                // controller.
                                DataMgr.FltStateMgr.HandledTriggers.Remove("AssessArrivalRunwayAndApproach");
                                DataMgr.FltStateMgr.LongHandledTriggers.Remove("AssessArrivalRunwayAndApproach");
                                return;
                            }
                        }
                    }
                }
            }
            else if (Airport != null)
            {
                // With no planned destination, the Airport property stands in as the arrival
                // airport.
                arrivalAirport = Airport;
            }
            else
            {
                // nothing yet planned
                DataMgr.FltStateMgr.HandledTriggers.Remove("AssessArrivalRunwayAndApproach");
                // Nothing is known to arrive at, so both markers are cleared and the assessment
                // can run again later.
                DataMgr.FltStateMgr.LongHandledTriggers.Remove("AssessArrivalRunwayAndApproach");
                return;
            }

            // If not already set, set ATC Flt Plan nearest waypoint as the Last visited one (PlanePosition is changed when ATC Flight Plan activated)
            if (P2ASIM.IsConnected)
            {
                // The plan is cloned, changed and then set back through fltPlanMgr, so the active
                // ATC plan is swapped as a whole. With no next waypoint, the clone is anchored to
                // the waypoint nearest the aircraft.
                if (DataMgr.ATCFltPlan.NextWpt == null)
                {
                    var activatedFltPlan = DataMgr.ATCFltPlan.Clone();
                    // force it set it to the nearest Wpt, thereby starting ATC position going forward on the Route.
                    activatedFltPlan.SetNearestActiveWpt(DataMgr.userAcft.Position);
                    DataMgr.fltPlanMgr.SetATCFltPlan(activatedFltPlan);
                }
            }

            // If not already set, add a waypoint at the aircraft position.
            if (DataMgr.ATCFltPlan.NextWpt == null)
            {
                // This step is what is relied on to give NextWpt a value when it is still null,
                // for example when the simulator is not connected, because the next lines read it
                // without a null check.
                var fltPlan = DataMgr.ATCFltPlan.Clone();
                fltPlan.AddWaypoint(new Wpt { Position = DataMgr.userAcft.Position, Type = P2AEnums.WptType.UserDefined, Identifier = "USERWPT" }, false);
                DataMgr.fltPlanMgr.SetATCFltPlan(fltPlan);
            }

            Wpt nextWpt = DataMgr.ATCFltPlan.NextWpt;
            // A "DirectTo" leg stands in front of the real route, so the waypoint after it is
            // taken as the route's next waypoint.
            if (nextWpt.Identifier == "DirectTo" & nextWpt.NextWaypoint != null)
            {
                nextWpt = nextWpt.NextWaypoint;
            }

            Wpt triggerWpt = null; // used to gauge progress, STARDesent/RouteDescent/Approach
            // Approach and runway assignment below happen only for IFR plans. The STAR and
            // briefing logic that follows runs for any plan type that reached this point.
            if (DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.IFR)
            {
                if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.EnRouteVFR)
                {

                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.EnRouteIFR;
                }

                // Set up an approach
                string preferredArrivalRunway = (AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection) ? arrivalAirport.ActiveArrivalRunway(P2AEnums.FltPlanType.IFR) != null ? arrivalAirport.ActiveArrivalRunway(P2AEnums.FltPlanType.IFR).Name : "" : "";

                // If we have not already planned an approach we need to plan that
                if (!ATCMgr.AutoLoadRecommendedProcedures && DataMgr.GPSFltPlan.ActiveApproach == null)
                {
                    // When procedures are not auto-loaded and the GPS plan has no approach, an
                    // arrival is planned. The first argument is true when ATC does not assign
                    // STARs. The planned approach then becomes the assigned one.
                    SetUpIFRArrival(!ATCMgr.ATCAssignsSTARs, preferredArrivalRunway: preferredArrivalRunway);
                    ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                }
                else if (SuppressATC || DataMgr.ATCFltPlan.ActiveApproach == null)
                {
                    // The same set-up, with the extra flag set, runs when ATC is suppressed or the
                    // ATC plan still lacks an approach.
                    SetUpIFRArrival(!ATCMgr.ATCAssignsSTARs, true, preferredArrivalRunway);
                    ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                }
                // Fallback order for a missing assignment: the planned approach, then the ATC
                // plan's active approach, then the preferred IFR approach of the airport's IFR
                // arrival runway. The planned approach is then synced to the result.
                if (ATCMgr.AssignedApproach is null)
                {
                    if (ATCMgr.PlannedApproach != null)
                    {
                        ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                    }
                    else if (DataMgr.ATCFltPlan.ActiveApproach != null)
                    {
                        ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                    }
                    else
                    {
                        ATCMgr.AssignedApproach = arrivalAirport.IFRArrivalRunway.PreferredIFRApproach;
                    }

                    ATCMgr.PlannedApproach = ATCMgr.AssignedApproach;
                }

                if (ATCMgr.AssignedApproach != null)
                {
                    // The assigned runway always follows from the assigned approach.
                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                    // An approach already in the ATC plan is activated here. One not yet in the
                    // plan is inserted and activated further below.
                    if (DataMgr.ATCFltPlan.ActiveApproach != null && !DataMgr.ATCFltPlan.ActiveApproach.IsActivated)
                    {
                        // Only an approach already in the plan is activated here, on a clone that
                        // replaces the plan.
                        var activatedFltPlan = DataMgr.ATCFltPlan.Clone();
                        activatedFltPlan.ActivateApproach();
                        DataMgr.fltPlanMgr.SetATCFltPlan(activatedFltPlan);
                    }
                }
                else if (arrivalAirport.ActiveArrivalRunway(FPType) != null)
                {
                    // With no approach at all, the active arrival runway for FPType is assigned.
                    // When that runway has no published approaches, a straight-in approach is
                    // built from it and written straight into the ATC plan without cloning.
                    ATCMgr.AssignedRunway = arrivalAirport.ActiveArrivalRunway(FPType);
                    if (!ATCMgr.AssignedRunway.HasApproaches)
                    {
                        ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.StraightInApproach();
                        DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                    }
                }
            }


            // [AssignedStar], if exists, must be accounted for before determining what the triggerWpt is.
            // IF STAR assigned, not in the flight plan, and the aircraft is closer to the approach
            // than the STAR is, make STAR unassigned
            // IF STAR not assigned, but the flight plan has an active STAR, assign the flight plan STAR
            if (DataMgr.ATCFltPlan.ActiveSTAR == null && ATCMgr.AssignedSTAR != null)
            {
                // The assigned STAR is dropped when the aircraft is closer to the approach's first
                // named fix than the STAR entry is. For example, if the STAR's first fix lies 20
                // from the approach start and the aircraft 12, then 20 > 12 and the STAR is
                // unassigned.
                if (ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.NamedWpts.First().Position.DistanceTo(ATCMgr.AssignedSTAR.FullWpts.First().Position) > DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedApproach.NamedWpts.First().Position))
                {
                    ATCMgr.AssignedSTAR = null;
                }
            }
            else if (DataMgr.ATCFltPlan.ActiveSTAR != null)
            {
                if (ATCMgr.AssignedSTAR == null)
                {
                    // The STAR in the plan becomes the assigned one only when nothing was assigned
                    // yet.
                    ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                }
            }

            if (ATCMgr.AssignedSTAR != null && ATCMgr.AssignedApproach != null)
            {
                // When the approach starts at the same named fix as the STAR, the STAR is cleared
                // both from the assignment and from the ATC plan.
                if (ATCMgr.AssignedApproach.NamedWpts.First().Identifier == ATCMgr.AssignedSTAR.NamedWpts.First().Identifier)
                {
                    ATCMgr.AssignedSTAR = null;
                    DataMgr.ATCFltPlan.ActiveSTAR = null;
                }
                else if (AppSettings.ATCAssignsApproaches)
                {
                    // The approach is matched against the runway the STAR leads to. When their
                    // runway names differ, the airport's recommended approach for the plan and its
                    // approach transition replaces it, and that result may be null.
                    var modalRwy = ATCMgr.AssignedSTAR.ActiveRunway;
                    var modalApch = ATCMgr.AssignedApproach;
                    if (modalApch is null || modalApch.RunwayName != modalRwy.Name)
                    {
                        modalApch = arrivalAirport.GetRecommendedApproach(DataMgr.ATCFltPlan, "", DataMgr.ATCFltPlan.ApproachTransName);
                    }

                    string transName = "";
                    if (modalApch != null)
                    {
                        // With the STAR in the plan, a flown-to transition ending at one of the
                        // STAR's named fixes makes the STAR unneeded. The active transition is
                        // then set to the one ending at the approach's last named fix that is not
                        // the FAWP, and the STAR is cleared.
                        if (DataMgr.ATCFltPlan.ActiveSTAR != null)
                        {
                            if (modalApch.Transitions.Any((t) => t.IsFlownTo && ATCMgr.AssignedSTAR.NamedWpts.Any(w => w.Identifier == t.LastFix.Identifier)))
                            {
                                modalApch.ActiveTransitionName = modalApch.Transitions.Find(t => t.LastFix.Identifier == modalApch.NamedWpts.LastOrDefault(w => w.Type != P2AEnums.WptType.FAWP).Identifier).Name;

                                ATCMgr.AssignedSTAR = null;
                                DataMgr.ATCFltPlan.ActiveSTAR = null;
                            }
                        }
                        else
                        {
                            // Without a STAR in the plan, the candidate transitions are those
                            // whose last fix is farther, as GetDistanceTo measures it, than the
                            // STAR's final waypoint. For example, with last fixes at 30 and 25 and
                            // the STAR's end at 20, both qualify. A single candidate is taken
                            // directly; with several, the one with the smallest own distance wins.
                            var recTrans = modalApch.Transitions.Where((t) => t.LastFix.GetDistanceTo(modalApch.IAWPFix.Position, DataMgr.userAcft.Position) > ATCMgr.AssignedSTAR.FullWpts.LastOrDefault().GetDistanceTo(modalApch.IAWPFix.Position, DataMgr.userAcft.Position)).ToList();
                            if (recTrans.Count == 1)
                            {
                                transName = recTrans[0].Name;
                            }
                            else if (recTrans.Count > 1)
                            {
                                transName = recTrans.OrderBy(t => t.GetDistanceTo(modalApch.IAWPFix.Position, DataMgr.userAcft.Position)).Select(t => t.Name).FirstOrDefault();
                            }

                            // The approach is replaced only when a transition was found. It then
                            // gets the chosen transition, and the same-first-fix rule is checked
                            // again, because the approach may have changed.
                            if (!string.IsNullOrEmpty(transName))
                            {
                                ATCMgr.AssignedApproach = modalApch;
                                ATCMgr.AssignedApproach.ActiveTransitionName = transName;
                                if (AppSettings.ATCAssignsSTARs)
                                {
                                    if (ATCMgr.AssignedApproach.NamedWpts.First().Identifier == ATCMgr.AssignedSTAR.NamedWpts.First().Identifier)
                                    {
                                        ATCMgr.AssignedSTAR = null;
                                        DataMgr.ATCFltPlan.ActiveSTAR = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An assigned approach not yet in the ATC plan is inserted and activated on a clone
            // that replaces the plan.
            if (DataMgr.ATCFltPlan.ActiveApproach == null)
            {
                if (ATCMgr.AssignedApproach != null)
                {
                    var activatedFltPlan = DataMgr.ATCFltPlan.Clone();
                    activatedFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                    activatedFltPlan.ActivateApproach();
                    DataMgr.fltPlanMgr.SetATCFltPlan(activatedFltPlan);
                }
            }

            // The lead is adjusted only while the GPS plan has no approach, and only when the
            // aircraft is already closer to the destination than to the approach start fix.
            if (DataMgr.GPSFltPlan.ActiveApproach == null)
            {
                if (DataMgr.ATCFltPlan != null)
                {
                    var realAppStart = DataMgr.ATCFltPlan.ApproachStartWpt;
                    if (realAppStart != null)
                    {
                        if (DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.Contains(realAppStart))
                        {
                            if (DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) < DataMgr.userAcft.Position.DistanceTo(realAppStart.Position))
                            {
                                // The leg from the start fix to the airport is turned into seconds
                                // by dividing distance by ground speed and multiplying by 3600.
                                // For example, a distance of 15 at GS 120 gives 0.125 × 3600 = 450
                                // seconds. This is added to the vector or approach lead time,
                                // truncated to an int.
                                double time = realAppStart.GetDistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) / DataMgr.userAcft.GS * 3600;
                                if (DataMgr.ATCFltPlan.isVectoredApproach)
                                {
                                    DataMgr.ATCFltPlan.VectorStartLeadSeconds += (int)time;
                                }
                                else
                                {
                                    DataMgr.ATCFltPlan.ApprStartLeadSeconds += (int)time;
                                }
                            }
                        }
                    }
                }
            }

            // When the STAR briefing below runs, this flag blocks the approach-only briefing
            // further down.
            bool starArrivalBriefed = false;
            if (ATCMgr.AssignedSTAR != null)
            {
                // The STAR is briefed only while its final waypoint is not yet passed. Its first
                // waypoint becomes the trigger waypoint.
                if (!ATCMgr.AssignedSTAR.FullWpts.Last().Passed)
                {
                    starArrivalBriefed = true;
                    triggerWpt = ATCMgr.AssignedSTAR.FullWpts.First();
                    cSID.Info("AlterFlightPlanPostArrivalAirportSelection(): Assigned STAR");
                    // After a change of arrival airport, the flight plan is reworked instead. The
                    // flag passed is true when the STAR's first waypoint is not yet passed.
                    if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("ChangedArrivalAirport"))
                    {
                        if (triggerWpt.Passed)
                        {
                            AlterFlightPlanPostArrivalInfo(ref SpeechReply, false);
                        }
                        else
                        {
                            AlterFlightPlanPostArrivalInfo(ref SpeechReply, true);
                        }
                    }
                    else
                    {
                        // Otherwise the pilot hears that the STAR will be resumed. The response
                        // phrases are replaced here, not appended to.
                        SpeechReply.InitialPhrase += " eventually resume " + ATCMgr.AssignedSTAR.FullName;

                        SpeechReply.ResponsePhrase = " resuming " + ATCMgr.AssignedSTAR.FullName;
                        SpeechReply.DisplayPhrase += " eventually resume " + ATCMgr.AssignedSTAR.FullName;

                        SpeechReply.DisplayResponsePhrase = " resuming " + ATCMgr.AssignedSTAR.FullName;
                    }

                    // Consider alterations upon Arrival
                    if (ATCMgr.AssignedApproach != null)
                    {
                        // The approach is appended after the STAR, worded "for vector to" when the
                        // plan's approach is vectored and "for" when it is not.
                        if (DataMgr.ATCFltPlan.isVectoredApproach)
                        {
                            SpeechReply.InitialPhrase += ", for vector to";
                            SpeechReply.ResponsePhrase += ", for vector to";
                            SpeechReply.DisplayPhrase += ", for vector to";
                            SpeechReply.DisplayResponsePhrase += ", for vector to";
                        }
                        else
                        {
                            SpeechReply.InitialPhrase += ", for";
                            SpeechReply.ResponsePhrase += ", for";
                            SpeechReply.DisplayPhrase += ", for";
                            SpeechReply.DisplayResponsePhrase += ", for";
                        }

                        SpeechReply.InitialPhrase += ATCMgr.AssignedApproach.SpokenName;
                        SpeechReply.ResponsePhrase += ATCMgr.AssignedApproach.SpokenName + ".";
                        SpeechReply.DisplayPhrase += ATCMgr.AssignedApproach.DisplayName;
                        SpeechReply.DisplayResponsePhrase += ATCMgr.AssignedApproach.SpokenDisplayName + ".";
                        SpeechReply.InitialPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                        SpeechReply.DisplayPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                    }


                    // The first two branches do nothing: no turn is given during STAR descent,
                    // without a trigger waypoint, or when the STAR entry is also the approach's
                    // first fix.
                    if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.STARDescent | triggerWpt is null)
                    {
                    }
                    else if (ATCMgr.AssignedApproach != null && (triggerWpt.Identifier ?? "") == (ATCMgr.AssignedApproach.NamedWpts.First().Identifier ?? ""))
                    {
                        // if a vectored approach intercts the STAR that's brings the user to the destination,
                        // don't do anything with it
                    }
                    else
                    {
                        // Positions in the display route decide the turn. With next index 3 and
                        // trigger index 5, the trigger lies at or past the next waypoint and
                        // nothing is said. With trigger index 1 it lies ahead, so a direct-to may
                        // follow.
                        int FltPlanActiveWptIndex = DataMgr.ATCFltPlan.DisplayRoute.IndexOf(triggerWpt);
                        int FltPlanArrivalAirportActiveIndex = DataMgr.ATCFltPlan.DisplayRoute.IndexOf(nextWpt);
                        if (FltPlanArrivalAirportActiveIndex > 0 && FltPlanActiveWptIndex >= FltPlanArrivalAirportActiveIndex)
                        {
                        }
                        else if (!ATCMgr.AutoLoadRecommendedProcedures && (nextWpt.Identifier ?? "") == (DataMgr.ATCFltPlan.DestinationAirportICAO ?? "") && DataMgr.ATCFltPlan.ActiveSTAR != null && DataMgr.ATCFltPlan.ActiveSTAR.Equals(ATCMgr.AssignedSTAR))
                        {
                            // The direct-to wait lasts the larger of the configured pause and half
                            // the turn angle in integer division. For example, a 91-degree turn
                            // gives 45 seconds, unless DirectToPauseSeconds is larger.
                            int degreeDelta = DataMgr.userAcft.TurnToPosition(triggerWpt.Position);
                            DataMgr.FltStateMgr.StartDirectToWait(Math.Max(ATCMgr.DirectToPauseSeconds, Math.Abs(degreeDelta / 2)));
                            SpeechReply.InitialPhrase += " fly direct" + ATCMgr.AssignedSTAR.FullWpts.First().SpokenName + ".";
                            SpeechReply.ResponsePhrase += " fly direct" + ATCMgr.AssignedSTAR.FullWpts.First().SpokenName + ".";
                            SpeechReply.DisplayPhrase += " fly direct" + ATCMgr.AssignedSTAR.FullWpts.First().SpokenName + ".";
                            SpeechReply.DisplayResponsePhrase += " fly direct" + ATCMgr.AssignedSTAR.FullWpts.First().SpokenName + ".";
                        }
                    }
                }
            }

            // The approach is briefed on its own only when no STAR briefing was given.
            if (!starArrivalBriefed && ATCMgr.AssignedApproach != null)
            {
                // The briefing below is given only in the en-route or departure IFR states, or
                // while ATC is suppressed.
                if (new P2AEnums.FlightState[] { P2AEnums.FlightState.EnRouteIFR, P2AEnums.FlightState.DepartureIFR }.Contains(DataMgr.FltStateMgr.State) || SuppressATC)

                {
                    bool IsCtlrApprovedVectors = false;
                    // Suppression is lifted, so ATC output resumes after this briefing.
                    SuppressATC = false;
                    if (ATCMgr.AssignedApproach != null)
                    {
                        // For vectored approaches the pilot is cleared for inbound vectors. Visual
                        // approaches are named by their runway, and others by the approach's own
                        // names.
                        if (ATCMgr.ApproachIsVectored)
                        {
                            IsCtlrApprovedVectors = true;
                            if (ATCMgr.AssignedApproach.Type == P2AEnums.ApproachType.Visual)
                            {
                                SpeechReply.InitialPhrase += "Cleared for " + ATCMgr.AssignedApproach._Runway.SpokenName + ",";
                                SpeechReply.ResponsePhrase = "Cleared for in-bound vectors for " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                                SpeechReply.InitialPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                                SpeechReply.DisplayPhrase += "Cleared for " + ATCMgr.AssignedApproach._Runway.RwyName + ",";
                                SpeechReply.DisplayResponsePhrase = "Cleared for in-bound vectors for " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                                SpeechReply.DisplayPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                            }
                            else
                            {
                                SpeechReply.InitialPhrase += "Cleared for " + ATCMgr.AssignedApproach.SpokenName + ",";
                                SpeechReply.ResponsePhrase = "Cleared for in-bound vectors for " + ATCMgr.AssignedApproach.SpokenName + ".";
                                SpeechReply.InitialPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                                SpeechReply.DisplayPhrase += "Cleared for " + ATCMgr.AssignedApproach.DisplayName + ",";
                                SpeechReply.DisplayResponsePhrase = "Cleared for in-bound vectors for " + ATCMgr.AssignedApproach.SpokenDisplayName + ".";
                                SpeechReply.DisplayPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                            }

                            // let the app know we sent out the info in the middle of IFR Flight
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("PlannedScriptedExitToApproachInFlight");
                        }

                        // Without vectors, the arrival is announced only when the text built so
                        // far holds a valid call sign.
                        if (!IsCtlrApprovedVectors)
                        {
                            // All good, just tell the pilot about the arrival then
                            if (CallSignMgr.CallSignIsValid(SpeechReply.InitialPhrase))
                            {
                                SpeechReply.InitialPhrase += " eventually resume " + ATCMgr.AssignedApproach.SpokenName + ",";
                                SpeechReply.ResponsePhrase = " resuming " + ATCMgr.AssignedApproach.SpokenName + ",";
                                SpeechReply.DisplayPhrase += " eventually resume " + ATCMgr.AssignedApproach.DisplayName + ",";
                                SpeechReply.DisplayResponsePhrase = " resuming " + ATCMgr.AssignedApproach.SpokenDisplayName + ",";
                                SpeechReply.InitialPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";
                                SpeechReply.DisplayPhrase += " to " + ATCMgr.AssignedApproach._Airport.SpokenName + ".";

                                if (!ATCMgr.AssignedApproach.IsActivated)
                                {
                                    // An unset altitude of zero defaults to the plan's cruise
                                    // altitude before the comparison below.
                                    if (ATCMgr.AssignedAltitude == 0)
                                    {
                                        ATCMgr.AssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                                    }

                                    // The altitude is rounded to the nearest 100 using decimal
                                    // banker's rounding. For example, 4951 gives 50 → 5000, 4949
                                    // gives 49 → 4900, and the midpoint 4850 gives 48 → 4800. A
                                    // match with the assigned altitude, or an earlier go-around
                                    // marker, adds the "Pull out to" instruction.
                                    if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("GoAroundAtMissedApproachPoint") || Math.Round((decimal)DataMgr.userAcft.AltMSL / 100m, 0) * 100m == (decimal)ATCMgr.AssignedAltitude)
                                    {
                                        // The marker is latched, so later calls repeat the
                                        // instruction whatever the altitude.
                                        DataMgr.FltStateMgr.LongHandledTriggers.Add("GoAroundAtMissedApproachPoint");
                                        SpeechReply.InitialPhrase += " Pull out to " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                                        SpeechReply.ResponsePhrase += " Pull out to " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                                        SpeechReply.DisplayPhrase += " Pull out to " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                                        SpeechReply.DisplayResponsePhrase += " Pull out to " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                                    }
                                }
                            }
                        }
                    }
                }


                // These handoffs run only inside the approach-only branch. The arrival controller
                // is switched to when the departure radius is less than 30 seconds away.
                if (DataMgr.FltStateMgr.get_SecondsTo(P2AEnums.FlightTrigger.ReachedDepartureRadius) < 30)
                {
                    SwitchToArrivalController(ref SpeechReply);
                }

                if (DataMgr.FltStateMgr.get_SecondsTo(P2AEnums.FlightTrigger.ReachedApproachRadius) < 30)
                {
                    // Near the approach radius, the switch to tower happens when the assigned
                    // controller is not approach-type, or belongs to an airport other than the
                    // destination.
                    if (!ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false) || (ATCMgr.AssignedController.Airport is object && ATCMgr.AssignedController.Airport.IcaoCode != DataMgr.ATCFltPlan.DestinationAirportICAO))
                    {
                        SwitchToTower(ref SpeechReply);
                    }
                }
            }

            // The in-progress marker is cleared and the long-term one set, so the guard skips
            // later calls until something removes it. The delivery time is also recorded.
            DataMgr.FltStateMgr.HandledTriggers.Remove("AssessArrivalRunwayAndApproach");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("AssessArrivalRunwayAndApproach");
            DataMgr.FltStateMgr.TimeArrivalInfoDelivered = DateTime.Now;
        }
    }
}
