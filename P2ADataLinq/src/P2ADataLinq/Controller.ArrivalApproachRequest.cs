/*
 * Handles a pilot's spoken arrival or approach request. It turns the request into flight-state
 * changes, flight-plan edits, runway and approach assignments, and controller reply text written
 * into the SpeechExchange passed by ref. When the aircraft is already cleared to land or in the
 * pattern, it only records the stated intention and runway, then reissues a visual-approach
 * update. Otherwise it compares the current airport's distance to the plan's departure and
 * destination to decide which side the call belongs to, and may create a VFR or IFR plan from the
 * spoken destination value. After choosing a runway, it either takes the visual-approach path,
 * appends traffic and clearance wording for an instrument approach, or dispatches by the spoken
 * value to an ILS or visual setup helper. It shares state through Controller's Airport,
 * LandingIntention and HandledCalls, ATCMgr's assignments, DataMgr's plan and FltStateMgr, whose
 * LongHandledTriggers entries keep clearances from being repeated.
 */
using System;
using System.Windows;
using System.Linq;
using P2ADataLinq.P2AEnums;
using System.Windows.Controls;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.Speech;
using P2ADataLinq.DataModel;
using static P2ADataLinq.Helper;

namespace P2ADataLinq
{
    public partial class Controller 
    {
        
        /// <summary>
        /// spCom supplies the recognised subjects (intention, runway, destination, location,
        /// approach clearance). spEx is the reply being built; phrases are appended to it in place,
        /// so the caller sees them. Several paths return with spEx untouched, for example when no
        /// Airport is set or when no runway can be found in the landing phase.
        /// </summary>
        void HandleArrivalApproachRequest(SpeechInteraction spCom, ref SpeechExchange spEx )
        {
            // Every later step reads Airport members, so nothing is done without a current
            // airport.
            if (Airport == null) return;
            // Landing-phase short path: in these three states only intention and runway are
            // refreshed and UpdateForVisualApproach answers. None of the plan, state or traffic
            // logic below runs.
            if (new FlightState[] { FlightState.ClearedToLand, FlightState.ClearedTouchAndGo, FlightState.LandingPattern }.Contains(DataMgr.FltStateMgr.State))
            {
                var intention = spCom.GetSubject(nameof(PhraseKey.Intention));
                if (intention != null)
                {
                    // An empty or missing intention leaves the previous LandingIntention in place.
                    if(string.IsNullOrEmpty(intention.Value) == false)
                    {
                        LandingIntention = intention.Value;
                    }
                }
                var rwynm = spCom.GetRunwayName();
                if (string.IsNullOrEmpty(rwynm) == false)
                {
                    // The spoken runway is only taken when none is assigned yet or
                    // ForcePilotRunwaySelect is on. An unknown name, for which GetRunway gives
                    // null, keeps the existing assignment.
                    if(ATCMgr.AssignedRunway == null || ATCMgr.ForcePilotRunwaySelect)
                    {
                        var rwy = Airport.GetRunway(rwynm);
                        if (rwy != null)
                        {
                            ATCMgr.AssignedRunway = rwy;
                        }
                    }
                }
                // With no assigned runway the landing-phase call gets no reply text at all.
                if (ATCMgr.AssignedRunway != null)
                {
                    UpdateForVisualApproach(ref spEx);
                }
                // This return keeps landing-phase calls out of the plan and state handling below,
                // which sits inside the try.
                return;
            }

            try
            {
                mainlog.Info(nameof(HandleArrivalApproachRequest));
                // planPositionHandled records that one of the distance comparisons below has
                // classified the call, so the later fallbacks skip it.
                bool planPositionHandled = false;
                if (DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.DestinationAirport != null)
                    {
                        if (DataMgr.ATCFltPlan.DepartureAirport != null)
                        {
                            // The current Airport counts as arrival side when it is closer to the
                            // plan's destination than to its departure. For example, 5 nm from the
                            // destination and 80 nm from the departure is arrival side. Equal
                            // distances satisfy neither this test nor the reverse one below, so
                            // planPositionHandled stays false.
                            if (Airport.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) < Airport.Position.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position))
                            {
                                planPositionHandled = true;
                                // Null ICAO codes compare as empty strings, so two airports that
                                // both lack a code are treated as the same one.
                                if((DataMgr.ATCFltPlan.DestinationAirport.IcaoCode ?? "") != (Airport.IcaoCode ?? ""))
                                {
                                    // When the destination has no tower controllers, handling ends
                                    // here with no reply text.
                                    if(DataMgr.ATCFltPlan.DestinationAirport.TowerControllers.Count > 0)
                                    {
                                        // Airport is switched to the plan's destination only when
                                        // the assigned controller is on the same frequency as ATC.
                                        // Otherwise the current Airport is kept and handling goes
                                        // on.
                                        if(ATCMgr.AssignedController != null && ATCMgr.AssignedController.Freq == ATC.Freq)
                                        {
                                            Airport = DataMgr.ATCFltPlan.DestinationAirport;
                                        }
                                    } else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Departure-side fallback, reached only when the arrival-side comparison above did
                // not fire, and only while airborne.
                if (planPositionHandled == false && DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.DestinationAirport != null)
                    {
                        if (DataMgr.userAcft.OnGround == false)
                        {
                            if (DataMgr.ATCFltPlan.DepartureAirport != null)
                            {
                                // Being airborne nearer the departure than the destination is read
                                // as a flight that has just left.
                                if (Airport.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) > Airport.Position.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position))
                                {
                                    planPositionHandled = true;
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        // Only an Initialized state is advanced, to TakeoffIFR or
                                        // TakeoffVFR by plan type. Any later state is left alone.
                                        if (DataMgr.FltStateMgr.State == FlightState.Initialized)
                                        {
                                            if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                                            {
                                                DataMgr.FltStateMgr.State = FlightState.TakeoffIFR;
                                            }
                                            else
                                            {
                                                DataMgr.FltStateMgr.State = FlightState.TakeoffVFR;
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
                // && binds tighter than ||, so this reads as "(airborne with no plan) or (VFR plan
                // while Initialized)". The right-hand side reads ATCFltPlan.Type only when a plan
                // exists.
                if(planPositionHandled == false && (DataMgr.userAcft.OnGround == false && DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.VFR && DataMgr.FltStateMgr.State == FlightState.Initialized))
                {
                    DataMgr.FltStateMgr.State = FlightState.TakeoffVFR;
                }

                // The Destination subject's value drives both the plan type chosen below and the
                // approach dispatch switch near the end.
                PhraseSubject type = spCom.GetSubject(nameof(PhraseKey.Destination));

                if(type == null)
                {
                    // A "Home" intention with no destination is given a synthetic subject with the
                    // value "VFR", so it follows the VFR plan and VFR switch cases.
                    if(spCom.GetSubjectValue(nameof(PhraseKey.Intention))=="Home")
                    {
                        type = new PhraseSubject(nameof(PhraseKey.Type),"VFR");
                    }
                }
                if (type != null)
                {
                    if(string.IsNullOrEmpty(type.Value) == false)
                    {
                        // A plan is created, with the current Airport as destination, only when
                        // none exists or it has no destination. An existing destination is never
                        // replaced by the spoken value.
                        if(DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DestinationAirport == null)
                        {
                            DataMgr.CreateNewATCFltPlan();
                            DataMgr.ATCFltPlan.DestinationAirport = Airport;

                            // "VFR", "Home" and "Landing" give a VFR plan. Any other non-empty
                            // value, such as an approach code, gives IFR.
                            if(new string[] { "VFR","Home","Landing"}.Contains(type.Value))
                            {
                                DataMgr.ATCFltPlan.Type = FltPlanType.VFR;
                            } else
                            {
                                DataMgr.ATCFltPlan.Type = FltPlanType.IFR;
                            }
                        }
                    }
                }

                // rwy is the runway used for replies and approach setup. It can stay null when
                // nothing is named and arrival setup assigns none.
                Runway rwy = null;

                string rwyid = spCom.GetRunwayName();
                if(string.IsNullOrEmpty(rwyid) == false)
                {
                    // A spoken runway wins over an assigned approach only when no approach is
                    // assigned or ForcePilotRunwaySelect is set; otherwise the approach's runway
                    // is used. Either result, including null from an unknown name, overwrites
                    // AssignedRunway.
                    if(ATCMgr.AssignedApproach == null || ATCMgr.ForcePilotRunwaySelect)
                    {
                        rwy = Airport.GetRunway(rwyid);
                    }
                    else 
                    {
                        rwy = ATCMgr.AssignedApproach._Runway;
                    }
                    ATCMgr.AssignedRunway = rwy;
                }else
                {
                    // With no runway spoken, arrival setup runs when nothing is assigned or the
                    // assigned runway belongs to a different airport than ATC.Airport, with null
                    // codes compared as empty. rwy is then read back from ATCMgr.AssignedRunway.
                    if (ATCMgr.AssignedRunway == null || (ATC.Airport != null && (ATCMgr.AssignedRunway._Airport.IcaoCode ?? "") != (ATC.Airport.IcaoCode ?? "")))
                    {
                        var setup_status = Airport.SetUpForArrival(DataMgr.ATCFltPlan, true, rwyid, GetApproachIdFromSubject(spCom));
                        rwy = ATCMgr.AssignedRunway;
                    }
                    else
                    {
                        rwy = ATCMgr.AssignedRunway;
                    }
                }
               

               
                // Location falls back to the Destination subject, so either one can open the VFR
                // arrival path below.
                var loc = spCom.GetSubject(nameof(PhraseKey.Location));

                if(loc == null)
                {
                    loc = spCom.GetSubject(nameof(PhraseKey.Destination));
                }

                // VFR path: any VFR takeoff, departure, en-route or arrival state qualifies. So
                // does an Initialized flight whose plan is absent, is VFR, or has neither
                // departure nor destination.
                if(new FlightState[] { FlightState.TakeoffVFR,FlightState.EnRouteVFR,FlightState.EnRouteVFRFlightFollow,FlightState.DepartureVFR,FlightState.DepartureVFRFlightFollowing,FlightState.VFRArrival,FlightState.VFRFlightFollowArrival }.Contains(DataMgr.FltStateMgr.State) || ( DataMgr.FltStateMgr.State == FlightState.Initialized && (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR || (DataMgr.ATCFltPlan.DepartureAirport == null && DataMgr.ATCFltPlan.DestinationAirport == null))))
                {
                    if (DataMgr.ATCFltPlan == null)
                    {
                        DataMgr.CreateNewATCFltPlan();
                        DataMgr.ATCFltPlan.DestinationAirport = Airport;
                        DataMgr.ATCFltPlan.Type = FltPlanType.VFR;
                    }
                    // An existing plan is switched to VFR here too, including an IFR plan with no
                    // endpoints that reached this branch while Initialized.
                    DataMgr.ATCFltPlan.Type = FltPlanType.VFR;

                    // Without a non-empty location the branch falls through to the generic reply
                    // and the clearance logic below, with the plan already set to VFR.
                    if(loc != null)
                    {
                        if(string.IsNullOrEmpty(loc.Value) == false)
                        {
                            if (DataMgr.ATCFltPlan == null || (DataMgr.ATCFltPlan.Type == FltPlanType.VFR || (DataMgr.ATCFltPlan.DepartureAirport == null && DataMgr.ATCFltPlan.DestinationAirport == null)))
                            {
                                if(Airport != null)
                                {
                                    // ArrivalSetupComplete keeps arrival setup from running twice
                                    // for the same airport. The runway preference flag is passed
                                    // as true when either app setting forces runway selection.
                                    if(Airport.ArrivalSetupComplete == false)
                                    {
                                        Airport.SetUpForArrival(DataMgr.ATCFltPlan,true,spCom.GetRunwayName(), AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy);
                                    }
                                }
                            }

                            // With no chosen runway, the airport's VFRArrivalRunway is used. The
                            // return after the update keeps the generic "Unable." reply from being
                            // added.
                            if (rwy == null)
                            {
                                UpdateForVisualApproach(ref spEx, Airport.VFRArrivalRunway);
                            }
                            else
                            {
                                UpdateForVisualApproach(ref spEx, rwy); ;
                            }
                            return;
                        }
                    }
                }
                
                // "Unable." is written only when nothing earlier produced a response, so it never
                // overwrites helper output.
                if (string.IsNullOrEmpty(spEx.ResponsePhrase))
                {
                    spEx.ResponsePhrase = "Unable.";
                    spEx.DisplayResponsePhrase = "Unable.";
                }

                // ControllerSaysInitial is skipped when the initial phrase already contains "We
                // were talking to" or, case-insensitively, "this is ". This avoids a second
                // callsign introduction.
                if (spEx.InitialPhrase.Contains("We were talking to") == false)
                {
                    if (spEx.InitialPhrase.ToLower().Contains("this is ")==false)
                    {
                        ControllerSaysInitial(ref spEx, false, Airport);
                    }
                }

                // skipVisualClearance is set when an IFR non-visual approach clearance was already
                // handled on an earlier call. It keeps the visual-clearance wording below from
                // firing.
                bool skipVisualClearance = false;
                // This block runs only for an IFR plan; with no plan it is skipped.
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                {
                    if(new FlightState[] {FlightState.ClearedForApproach }.Contains(DataMgr.FltStateMgr.State))
                    {
                        if(ATCMgr.AssignedApproach != null)
                        {
                            if(ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                            {
                                // The "VectoredVisual" trigger makes this clearance text one-shot.
                                // It is added before the text is built, so a repeat call lands on
                                // skipVisualClearance instead.
                                if(DataMgr.FltStateMgr.State == FlightState.ClearedForApproach && DataMgr.FltStateMgr.LongHandledTriggers.Contains("VectoredVisual") == false)
                                {
                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("VectoredVisual");
                                    // Only these instrument approach types produce text. Other
                                    // non-visual types still set the trigger and return with no
                                    // added wording.
                                    if (new ApproachType[] { ApproachType.GLS, ApproachType.GPS, ApproachType.IGS, ApproachType.ILS, ApproachType.LDA, ApproachType.LocalizerOnly, ApproachType.Localizer_Backcourse, ApproachType.NDB, ApproachType.NDB_DME, ApproachType.RNAV, ApproachType.SDF, ApproachType.TACAN, ApproachType.VOR, ApproachType.VORTAC, ApproachType.VOR_DME }.Contains(ATCMgr.AssignedApproach.Type))
                                    {
                                        if(DataMgr.ATCFltPlan != null)
                                        {
                                            if (string.IsNullOrEmpty(spEx.ResponsePhrase))
                                            {
                                                spEx.ResponsePhrase = "Unable.";
                                                spEx.DisplayResponsePhrase = "Unable.";
                                            }
                                            // The assigned approach's runway is passed to
                                            // UpdateAITrafficOnFinal, which refreshes
                                            // AITrafficOnFinal before it is counted.
                                            var inboundAircraft = ATCMgr.AssignedApproach._Runway;
                                            DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(inboundAircraft);
                                            var traffic_on_final = DataMgr.AITrafficMgr.AITrafficOnFinal.Count;
                                            if (traffic_on_final > 0)
                                            {
                                                // When some traffic on final has this runway as
                                                // rwyDesOut, the count becomes that number plus one;
                                                // otherwise the full list count stays. For example,
                                                // 4 on final with 2 for this runway gives 3, while 4
                                                // with none for this runway stays 4.
                                                var inbound_to_rwy = DataMgr.AITrafficMgr.AITrafficOnFinal.Where(a => a.rwyDesOut == inboundAircraft).ToList();
                                                if(inbound_to_rwy.Count > 0)
                                                {
                                                    traffic_on_final = inbound_to_rwy.Count+1;
                                                }
                                            }
                                            // Spoken phrases use the runway's SpokenName and
                                            // displayed ones use RwyName. A count of zero gives
                                            // the "first aircraft" wording.
                                            if (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach)
                                            {
                                                if (traffic_on_final > 0)
                                                {
                                                    spEx.InitialPhrase += ", There are " + traffic_on_final.ToString() + " aircraft established "+ ATCMgr.AssignedApproach.TypeStr+" approach to "+ATCMgr.AssignedApproach._Runway.SpokenName+". "; ;
                                                    spEx.ResponsePhrase += ", There are "+ traffic_on_final.ToString() + " aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.SpokenName + ". "; ;
                                                    spEx.DisplayPhrase += ", There are " + traffic_on_final.ToString() + " aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.RwyName + ". "; ;
                                                    spEx.DisplayResponsePhrase += ", There are " + traffic_on_final.ToString() + " aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.RwyName + ". "; ;
                                                }
                                                else
                                                {
                                                    spEx.InitialPhrase += ", It's the first aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.SpokenName + ". "; ;
                                                    spEx.ResponsePhrase += ", It's the first aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.SpokenName + ". "; ;
                                                    spEx.DisplayPhrase += ", It's the first aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.RwyName + ". "; ;
                                                    spEx.DisplayResponsePhrase += ", It's the first aircraft established " + ATCMgr.AssignedApproach.TypeStr + " approach to " + ATCMgr.AssignedApproach._Runway.RwyName + ". "; ;
                                                }
                                            } 
                                            else if(traffic_on_final > 0)
                                            {
                                                spEx.InitialPhrase += ", Traffic: There are "+traffic_on_final.ToString()+" aircraft established for "+ATCMgr.AssignedApproach.SpokenName+". "; ;
                                                spEx.ResponsePhrase += ", Traffic: There are "+traffic_on_final.ToString()+" aircraft established for "+ATCMgr.AssignedApproach.SpokenName+". "; ;
                                                spEx.DisplayPhrase += ", Traffic: There are " + traffic_on_final.ToString() + " aircraft established for " + ATCMgr.AssignedApproach.DisplayName + ". "; ;
                                                spEx.DisplayResponsePhrase += ", Traffic: There are "+traffic_on_final.ToString()+" aircraft established for "+ATCMgr.AssignedApproach.SpokenDisplayName+". "; ;
                                            } 
                                            else
                                            {
                                                spEx.InitialPhrase += ", "+SimMgr.CALLSIGN + " cleared for " + ATCMgr.AssignedApproach.SpokenName + ". "; ;
                                                spEx.ResponsePhrase += ", " + SimMgr.CALLSIGN + " cleared for " + ATCMgr.AssignedApproach.SpokenName + ". "; ;
                                                spEx.DisplayPhrase += ", " + SimMgr.CALLSIGN + " cleared for " + ATCMgr.AssignedApproach.DisplayName + ". "; ;
                                                spEx.DisplayResponsePhrase += ", " + SimMgr.CALLSIGN + " cleared for " + ATCMgr.AssignedApproach.SpokenDisplayName + ". "; ;
                                            }
                                            // A tower controller also clears the aircraft to land
                                            // and marks both triggers, so later calls skip the
                                            // visual clearance block.
                                            if (ControllerIsTower())
                                            {
                                                spEx.InitialPhrase += "Number 1. Cleared to land.";
                                                spEx.ResponsePhrase += "Cleared to land.";
                                                spEx.DisplayPhrase += "Number 1. Cleared to land.";
                                                spEx.DisplayResponsePhrase += "Cleared to land.";

                                                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ClearedToLand"))
                                                {
                                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearedToLand");
                                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("VectoredVisual");
                                                }
                                            }
                                        }
                                    }
                                    // This return happens whenever the trigger was newly set,
                                    // whether or not any text was appended.
                                    return;
                                }
                                skipVisualClearance = true;
                            }
                        }
                    }
                }

                if (skipVisualClearance == false)
                {
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ClearedToLand"))
                    {
                        // The visual clearance is given once, for an assigned visual approach or
                        // the VectoredVisualApproach state, and only while "ClearedToLand" is
                        // unmarked.
                        if (((ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.Type == ApproachType.Visual) || DataMgr.FltStateMgr.State == FlightState.VectoredVisualApproach))
                        {
                            // The same msgidx is used for all four phrases so spoken and displayed
                            // replies match. The pilot side prefixes "With you, ".
                            var msgidx = Helper.RandomNumber(0, 2);
                            var responses = new string[] { "With you, Cleared for visual approach, number 1.", "Cleared to land, number 1.", "I've got you, cleared for visual, number 1." };
                            spEx.InitialPhrase += ", " + responses[msgidx] + " Pilot? ";
                            spEx.DisplayPhrase += ", " + responses[msgidx] + " Pilot? ";
                            spEx.ResponsePhrase += ", With you, "+ responses[msgidx] + " ";
                            spEx.DisplayResponsePhrase += ", With you, "+responses[msgidx]+" ";
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("VectoredVisual");
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearedToLand");
                            return;
                        }
                    }

                    // If a landing clearance was marked earlier but the visual trigger never was,
                    // only a short callsign reply is given before both triggers are marked.
                    if (DataMgr.FltStateMgr.State != FlightState.ClearedToLand)
                    {
                        if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("ClearedToLand"))
                        {
                            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("VectoredVisual"))
                            {
                                SpeechHelper.ControllerToPilotShortCallsign(ref spEx, Airport);
                                DataMgr.FltStateMgr.LongHandledTriggers.Add("VectoredVisual");
                                DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearedToLand");
                            }
                        }
                    }
                }


                // showTurnBase is passed to the approach setup helpers. It becomes true when the
                // pilot asked for approach clearance, or when an IFR plan has just activated an
                // approach flagged isVectoredApproach.
                bool showTurnBase = false;
                // Find out if the pilot is specifically requesting an approach
                if (type != null)
                {
                    if(string.IsNullOrEmpty(type.Value) == false)
                    {
                        if (spCom.GetSubject(nameof(PhraseKey.ApproachClearance)) != null)
                        {
                            showTurnBase = true;

                        }
                        else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                        {
                            // Approach activation happens only while the plan has no approach
                            // start position. It works on a clone, installs it through
                            // SetATCFltPlan, and then reads isVectoredApproach from the newly
                            // installed plan.
                            if (DataMgr.ATCFltPlan.ApproachStartPosition == null || DataMgr.ATCFltPlan.ApproachStartPosition.IsEmpty)
                            {
                                var dest_fp = DataMgr.ATCFltPlan.Clone();
                                dest_fp.ActivateApproach(false, false, false);
                                DataMgr.fltPlanMgr.SetATCFltPlan(dest_fp);
                                showTurnBase = DataMgr.ATCFltPlan.isVectoredApproach;
                            }
                        }

                        if (Airport != null)
                        {
                            // Same once-per-airport guard as above. For IFR, the STAR and approach
                            // chosen by setup are copied into the plan only when ATC assigns them,
                            // and then the plan is validated.
                            if (Airport.ArrivalSetupComplete == false)
                            {
                                var status = Airport.SetUpForArrival(DataMgr.ATCFltPlan, true, rwyid, GetApproachIdFromSubject(spCom));
                                if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                                {
                                    if (ATCMgr.ATCAssignsSTARs)
                                    {
                                        mainlog.Info("Assigning STAR");
                                        DataMgr.ATCFltPlan.ActiveSTAR = ATCMgr.AssignedSTAR;
                                    }
                                }
                                if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                                {
                                    if(ATCMgr.ATCAssignsApproaches)
                                    {
                                        mainlog.Info("Assigning Approach");
                                        DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                                    }
                                }
                                DataMgr.ATCFltPlan.Validate();
                            }
                        }

                        if (rwy != null)
                        {
                            mainlog.Info("Using Runway " + rwy.Name + ", showTurn Base :" + showTurnBase.ToString());
                        } else
                        {
                            mainlog.Info("Show turn based :" + showTurnBase.ToString());
                        }

                        // Approach codes and phrase keys share helpers. A value that matches no
                        // case, such as "Home", does no setup here but the call is still recorded
                        // in HandledCalls.
                        switch (type.Value)
                        {
                            case nameof(Approach.ApproachCodeKey.I07):
                            case nameof(PhraseKey.ILS7):
                                SetUpILSApproach(ref spEx, rwy, showTurnBase, true, false);
                                break;
                            case nameof(Approach.ApproachCodeKey.V):
                            case nameof(PhraseKey.Visual):
                                UpdateForVisualApproach(ref spEx, showTurnBase, true, false);
                                break;
                            case nameof(Approach.ApproachCodeKey.I):
                            case nameof(Approach.ApproachCodeKey.I25L):
                            case nameof(PhraseKey.ILS25):
                                SetupILSApproach25(ref spEx, showTurnBase, true, false);
                                break;
                            case "VFR":
                                UpdateForVisualApproach(ref spEx, rwy);
                                break;
                            case nameof(PhraseKey.Localizer):
                                SetUpForVisualApproach(ref spEx, rwy, showTurnBase);
                                break;
                            case nameof(PhraseKey.ILS09B):
                                SetupForILS9B(ref spEx, rwy, showTurnBase, true, false);
                                break;
                        }
                        HandledCalls.Add("HandledMatch");
                    }
                }

                // Whenever handling reaches here, the plan's active approach is made to match
                // ATCMgr's assignment, including a null one.
                if(DataMgr.ATCFltPlan != null)
                {
                    DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                }
            }
            catch(Exception e)
            {
                // Exceptions are logged with full text and not rethrown, so spEx keeps whatever
                // was appended before the failure.
                mainlog.Error("Error in ATCIsAMonkey : "+e.ToString());
            }
        }


    }
}
