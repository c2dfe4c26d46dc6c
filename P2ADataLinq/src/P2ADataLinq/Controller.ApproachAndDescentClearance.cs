/*
 * Decides which approach, descent, holding and vertical-navigation clearance to speak by reading
 * the flight plan, flight state and ATC manager, then appending pilot and controller lines to the
 * shared SpeechExchange. OnApproachClearance first may set up a typed approach while the aircraft
 * is inside a distance band around the approach IF. It then, for departure-type plans with an
 * assigned approach, either hands off to or talks with a tower, calls CTAF, or falls back to a VFR
 * arrival. Text-keyed entries in FltStateMgr.LongHandledTriggers record steps already done, so
 * later calls skip them. The last three methods set or clear trigger flags or reissue the assigned
 * altitude through CheckAssignedAltitude.
 */
using System;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using P2ADataLinq.DataModel;
using NLog;
using P2ADataLinq.P2AEnums;
using System.Linq;
using System.Collections.Generic;

namespace P2ADataLinq {
    public partial class Controller : NotifyPropertyChangedBase {

        /// <summary>
        /// Builds the approach-clearance exchange in place. Most paths end at the skipit label,
        /// which marks the assigned approach as started; the vectored-visual "Roll Call" path
        /// returns early and leaves it unmarked.
        /// </summary>
        private void OnApproachClearance(ref SpeechExchange info) {
            classLogger.Info("Checking for Approach Clearance");

            // Because && binds tighter than ||, this returns when there is no flight plan, or when
            // a non-visual assigned approach is vectored, or when "Roll Call" is already handled.
            // Adding "Roll Call" further down therefore stops every later call at this line.
            if (DataMgr.ATCFltPlan == null || ATCMgr.ApproachIsVectored && ATCMgr.AssignedApproach != null &&
                ATCMgr.AssignedApproach.Type != ApproachType.Visual  
                || DataMgr.FltStateMgr.LongHandledTriggers.Contains("Roll Call"))
                return;

            // Once cleared for an approach, an Unknown or VOR-family approach needs nothing more
            // here, so the method stops.
            if (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach && ATCMgr.AssignedApproach != null) {
                if (new ApproachType[] { ApproachType.Unknown, ApproachType.VOR, ApproachType.VORTAC, ApproachType.VOR_DME }
                    .Contains( ATCMgr.AssignedApproach.Type) || DataMgr.FltStateMgr.State ==FlightState.VectoredVisualApproach)
                    return;
            }

            // Pre-setup only runs while en route under IFR or in one of the descent states, and
            // only when the approach is not vectored and "In Vectors IF" has not been handled.
            if (new FlightState[] {
                    FlightState.EnRouteIFR,
                    FlightState.TODDescent,
                    FlightState.APPRDescent,
                    FlightState.IFRDescent,
                    FlightState.STARDescent
                }.Contains(DataMgr.FltStateMgr.State)) {

                if (!ATCMgr.ApproachIsVectored) {
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("In Vectors IF")) {
                        // The aircraft must be more than 10 but less than 30 DistanceTo units from
                        // the approach IF. For example, 25 sets the approach up, while 8 or 35
                        // skips this block.
                        if (ATCMgr.AssignedApproach != null && DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedApproach.IF.Position) > 10) {
                            if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedApproach.IF.Position) < 30) {
                                // RoutedToField stays false, so each setup call receives false
                                // here together with a final argument of true.
                                bool RoutedToField = false;
                                switch (ATCMgr.AssignedApproach.Type) {
                                    case ApproachType.Localizer_Backcourse:
                                    case ApproachType.IGS:
                                    case ApproachType.ILS:
                                    case ApproachType.GLS:
                                    case ApproachType.LocalizerOnly:
                                    case ApproachType.LDA:
                                        SetUpILSApproach(ref info,
                                            ATCMgr.AssignedApproach._Runway,
                                            RoutedToField,
                                            true);
                                        break;

                                    case ApproachType.VOR_DME:
                                    case ApproachType.VORTAC:
                                    case ApproachType.VOR:
                                        SetUpVORApproach(ref info,
                                            RoutedToField,
                                            true);
                                        break;

                                    case ApproachType.NDB:
                                    case ApproachType.NDB_DME:
                                        SetUpNDBApproach(ref info,
                                            RoutedToField,
                                            true);

                                        break;

                                    case ApproachType.GPS:
                                    case ApproachType.RNAV:
                                        SetUpGPSApproach(ref info, 
                                            ATCMgr.AssignedApproach._Runway,
                                            RoutedToField,
                                            true);
                                        break;

                                    case ApproachType.Visual:
                                        SetUpVisualApproach(ref info,
                                            ATCMgr.AssignedApproach._Runway,
                                            RoutedToField,
                                            true);
                                        break;

                                }
                            }
                        }
                    }
                }
            }

            // The approach's own airport is preferred; the flight plan destination is used only
            // when no approach or airport is assigned.
            var dest = ATCMgr.AssignedApproach?._Airport;
            if(dest == null)
                dest = DataMgr.ATCFltPlan.DestinationAirport;

            // The rest of the method only acts on Departure-type flight plans that have an
            // assigned approach.
            if (DataMgr.ATCFltPlan.Type == ATCFltPlan.FlightType.Departure) {
                if (ATCMgr.AssignedApproach != null) {

                    SpeechGenerator.SpokenRandomSalutation();
                    // The runway clearance follows the approach, so AssignedRunway is overwritten
                    // with the approach's runway before any phrase names it.
                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                    
                    // When already cleared and "Runway Advisory" is not yet handled, this block
                    // builds the reply and always jumps to skipit.
                    if(new FlightState[]{ FlightState.ClearedForApproach, FlightState.ClearedForVectoredApproach}
                    .Contains(DataMgr.FltStateMgr.State)) {
                        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("Runway Advisory")) {
                            if (string.IsNullOrEmpty(info.ResponsePhrase)) {
                                info.ResponsePhrase = "N1024F";
                                info.DisplayResponsePhrase = "N1024F";
                            }

                            // No salutation is added when the pilot line already says "Behind the
                            // plane" or "looking for airport" in any letter case.
                            if (!info.InitialPhrase.Contains("Behind the plane")) {
                                if (!info.InitialPhrase.ToLower().Contains("looking for airport")) {
                                    AddSalutation(ref info, true, dest, true);
                                }
                            }

                            if (!info.ResponsePhrase.StartsWith("N1024F")) {
                                info.ResponsePhrase = "N1024F" + info.ResponsePhrase;
                            }

                            if (dest.TowerControllers.Count > 0) {
                                // When the current controller is missing, is not a tower, or is
                                // approach or center, a tower controller for dest is assigned and
                                // the exchange switches to it. If the assignment fails, the switch
                                // is skipped.
                                if (ATCMgr.AssignedController == null ||
                                    !ControllerIsTower() ||
                                    ATC.IsApproach ||
                                    ATC.IsCenter) {

                                    if (!ATCMgr.AssignTowerController(dest))
                                        goto skipit;

                                    SwitchController(ATCMgr.AssignedController, ref info);
                                    goto skipit;
                                }

                                // When "Roll Call" or "Full Traffic Pattern" is already handled,
                                // no pattern phrase is added a second time.
                                if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("Roll Call") ||
                                    DataMgr.FltStateMgr.LongHandledTriggers.Contains("Full Traffic Pattern")) {
                                    goto skipit;
                                }

                                // Either branch adds "Roll Call", so the early return at the top
                                // of the method blocks this tower exchange from repeating.
                                if (ATCMgr.AssignedApproach.Type == ApproachType.Visual) {
                                    SpeechHelper.PositionCall(ref info,
                                        "Not Visual");

                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("Roll Call");
                                } else {
                                    info.InitialPhrase += ", request Full Traffic Pattern";
                                    info.DisplayPhrase += ", request Full Traffic Pattern";
                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("Roll Call");
                                }

                            } else {
                                //goes to ctaf
                                if (ATCMgr.AssignedApproach.Type == ApproachType.Visual) {
                                    // With no tower controllers, the reply goes out as CTAF-style
                                    // callbacks. A visual approach gets a position call and a
                                    // state callback; other types also get speed, altitude and
                                    // landing-light callbacks.
                                    SpeechHelper.PositionCall(ref info,
                                        "Not Visual");
                                    SpeechHelper.StateCallBack(ref info, dest);
                                } else {
                                    SpeechHelper.StateCallBack(ref info, dest);
                                    SpeechHelper.SpeedAndAltitudeCallBacks(ref info,
                                        false);
                                    SpeechHelper.LandingLightsCallback(ref info);
                                }
                            }

                            goto skipit;
                        }
                    }

                    if (ATCMgr.AssignedApproach != null) {
                        //there is an approach
                        if (!new ApproachType[] { ApproachType.Unknown, ApproachType.VOR, ApproachType.VORTAC, ApproachType.VOR_DME }
                        .Contains(ATCMgr.AssignedApproach.Type) || DataMgr.FltStateMgr.State == FlightState.VectoredVisualApproach) {
                            
                            // A pilot line that already contains "with whisky" or "leaving" skips
                            // the altitude work, so those phrases are not produced twice.
                            if (!info.InitialPhrase.ToLower().Contains("with whisky")) {
                                if (!info.InitialPhrase.ToLower().Contains("leaving")) {

                                    var toalt = 0;

                                    // With a next waypoint, the altitude is the highest of the
                                    // ActiveApproach IF top altitude, its target altitude and the
                                    // minimum safe altitude on the path to that IF. Note that this
                                    // uses the flight plan's ActiveApproach, not AssignedApproach.
                                    if (DataMgr.ATCFltPlan.NextWpt != null) {
                                        toalt = (int)Geo.GetMinSafeAltitude(DataMgr.userAcft.Position,
                                            DataMgr.ATCFltPlan.ActiveApproach.IF.Position,
                                            ATCMgr.MinApproachAGL);

                                        ATCMgr.NewAssignedAltitude = Math.Max(
                                            DataMgr.ATCFltPlan.ActiveApproach.IF.TopAltitude,
                                             Math.Max(
                                                 DataMgr.ATCFltPlan.ActiveApproach.IF.TargetAltitude,
                                                 toalt));
                                    } else {
                                        // Without a next waypoint, the altitude is ground
                                        // elevation plus the minimum approach AGL plus 1000, then
                                        // rounded by RoundAltitude. For example, 500 + 1500 + 1000
                                        // gives 3000 before rounding.
                                        toalt = DataMgr.userAcft.GroundElevation + AppSettings.MinApproachAGLFt + 1000;

                                        ATCMgr.NewAssignedAltitude = (int)Helper.RoundAltitude(
                                            toalt,
                                            1000,
                                            DataMgr.userAcft.CurrentTransitionAltitude);
                                    }

                                    // A positive assigned altitude below the computed one is kept,
                                    // so this step never raises an existing clearance. For
                                    // example, an assigned 4000 with 6000 computed stays at 4000,
                                    // while an assigned 0 takes the computed value.
                                    if (ATCMgr.AssignedAltitude < ATCMgr.NewAssignedAltitude) {
                                        if (ATCMgr.AssignedAltitude > 0)
                                            ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude;
                                    }

                                    ATCMgr.NewAssignedHeading = 0;

                                    // On a vectored visual approach with no "Roll Call" yet, the
                                    // pilot asks for a full pattern and the tower replies "call
                                    // downwind". The method then returns before the altitude check
                                    // and before the approach is marked started.
                                    if (DataMgr.FltStateMgr.State == FlightState.VectoredVisualApproach) {
                                        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("Roll Call")) {
                                            SpeechHelper.RunwayPositionCall(ref info,
                                                ATCMgr.AssignedApproach,
                                                "Not Visual");

                                            info.InitialPhrase += ", with whisky, request full traffic pattern";
                                            info.ResponsePhrase += ", roger, call downwind";
                                            info.DisplayPhrase += ", with whisky, request full traffic pattern";
                                            info.DisplayResponsePhrase += ", roger, call downwind";
                                            DataMgr.FltStateMgr.LongHandledTriggers.Add("Roll Call");
                                            return;
                                        }
                                    }

                                    CheckAssignedAltitude(ref info,
                                        throwIfError: false,
                                        useArgSettings: true);
                                }
                            }

                            // A tower exists at dest. If the current controller is that tower, the
                            // clearance is spoken here; otherwise the tower is assigned and the
                            // exchange switches to it.
                            if (dest.TowerControllers.Count > 0) {
                                if (ControllerIsTower()) {
                                    // When not yet cleared, the clearance text is appended to the
                                    // pilot lines but replaces the response lines. Spoken text
                                    // uses the runway's SpokenName, while display text uses
                                    // RwyName.
                                    if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach) {
                                        info.InitialPhrase += ", with you. yes, cleared for "+ 
                                            ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.SpokenName + 
                                            ". ";
                                        info.ResponsePhrase = ", cleared for " + 
                                            ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.SpokenName + 
                                            ". ";

                                        info.DisplayPhrase += ", with you. yes, cleared for " + ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.RwyName + ". ";
                                        info.DisplayResponsePhrase = ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.RwyName + ". ";
                                    } else {
                                        // When already cleared, "wilco" is added only if the
                                        // airport ICAO code starts with neither of the two listed
                                        // prefixes.
                                        if (!ATCMgr.AssignedApproach._Airport.IcaoCode.StartsWith("ICAO_PREFIX_1")) {
                                            if (!ATCMgr.AssignedApproach._Airport.IcaoCode.StartsWith("ICAO_PREFIX_2")) {
                                                info.InitialPhrase += ", wilco";
                                                info.DisplayPhrase += ", wilco";
                                            }
                                        }
                                    }

                                    // The pattern or visual exchange that follows happens once,
                                    // gated by "Roll Call".
                                    if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("Roll Call"))
                                        goto skipit;

                                    if (ATCMgr.AssignedApproach.Type == ApproachType.Visual) {
                                        info.InitialPhrase += ", looking for the dent in on crash insurance";
                                        info.ResponsePhrase += ", give you test flights every 40 days";
                                        info.DisplayPhrase += ", looking for the dent in on crash insurance";
                                        info.DisplayResponsePhrase += ", give you test flights every 40 days";
                                        DataMgr.FltStateMgr.LongHandledTriggers.Add("Roll Call");
                                    } else {
                                        info.InitialPhrase += ", request Full Traffic Pattern";
                                        info.DisplayPhrase += ", request Full Traffic Pattern";
                                        DataMgr.FltStateMgr.LongHandledTriggers.Add("Roll Call");
                                    }

                                    goto skipit;

                                } else {
                                    //got vectors to airport proper
                                    if (!ATCMgr.AssignTowerController(dest))
                                        goto skipit;

                                    if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach) {
                                        
                                        // td is computed here, but none of the lines below use it.
                                        var td = Math.Round(DataMgr.userAcft.Position.DistanceTo(dest.Position),0);

                                        SpeechHelper.AirportPositionCall(ref info, dest, "Not Visual");

                                        info.InitialPhrase += ", with you. yes, cleared for "
                                        + ATCMgr.AssignedApproach.TypeStr
                                        + " approach runway " + ATCMgr.AssignedRunway.SpokenName + ". ";

                                        info.DisplayPhrase += 
                                        ", with you. yes, cleared for " + ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.RwyName + ". ";

                                        info.ResponsePhrase = ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.SpokenName + ". ";
                                        info.DisplayResponsePhrase = ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " approach runway " + ATCMgr.AssignedRunway.RwyName + ". ";
                                    }

                                    // SwitchController runs whether or not the clearance phrases
                                    // were added, so the handoff also happens when the aircraft is
                                    // already cleared.
                                    SwitchController(ATCMgr.AssignedController, ref info);
                                    goto skipit;

                                }
                            } else {
                                // An airport with no tower gets no clearance text on this path,
                                // but the approach is still marked started.
                                goto skipit;
                            }
                        }
                    }

                    // The fallback VFR arrival applies only when the state is none of the listed
                    // descent, arrival or vectored-visual states. When it applies, it moves the
                    // state to VFRArrival at the end.
                    if (!new FlightState[] { 
                        FlightState.IFRDescent ,       
                        FlightState.STARDescent ,      
                        FlightState.STARArrival ,      
                        FlightState.VFRVectoredArrival ,
                        FlightState.VectoredVisualApproach
                            }.Contains(DataMgr.FltStateMgr.State)) {

                        // The IF remark is added only at an untowered destination.
                        if (dest.TowerControllers.Count == 0) {
                            info.InitialPhrase += " Leaving our IF based on the " + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + ". ";
                            info.DisplayPhrase += " Leaving our IF based on the " + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + ". ";
                        }

                        // The airport position call is made against the departure airport, and it
                        // is skipped when the pilot line already contains "away from".
                        if(!info.InitialPhrase.Contains("away from")) {
                            SpeechHelper.AirportPositionCall(ref info,
                                DataMgr.ATCFltPlan.DepartureAirport,
                                "Not Visual");
                        }

                        info.InitialPhrase += "Looking for the airport. ";
                        info.DisplayPhrase += "Looking for the airport. ";

                        // SpokenRandomSalutation is called separately for the spoken and display
                        // responses, so the two lines may get different salutations.
                        if (string.IsNullOrEmpty(info.ResponsePhrase)) {
                            info.ResponsePhrase = "We don't see you. " + SpeechGenerator.SpokenRandomSalutation(true);
                            info.DisplayResponsePhrase = "We don't see you. " + SpeechGenerator.SpokenRandomSalutation(true);
                        } else {
                            info.ResponsePhrase += (SpeechGenerator.SpokenRandomSalutation(true) + ". ");
                            info.DisplayResponsePhrase += (SpeechGenerator.SpokenRandomSalutation(true) + ". ");
                        }

                        DataMgr.FltStateMgr.State = FlightState.VFRArrival;                        
                    }

                    // Every goto in the method lands here, along with the fall-through from the
                    // VFR block.
                    skipit:
                    
                    ATCMgr.AssignedApproach.isStarted = true;               
                }
            }
        }

        /// <summary>
        /// Issues a descent clearance only while "In Vectors IF" is unhandled. Otherwise it raises
        /// "Ready To Descend?" as a pending question.
        /// </summary>
        private void DoDescentClearance(ref SpeechExchange info) {
            classLogger.Info("Checking for Descent Clearance");

            if (DataMgr.ATCFltPlan == null)
                return;

            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("In Vectors IF")) {
                // The "Ready To Descend?" flag is cleared before issuing, so a flag left from an
                // earlier vectored phase does not remain set after the clearance.
                DataMgr.FltStateMgr.LongHandledTriggers.Remove("Ready To Descend?");
                classLogger.Info("Don't ask");
                IssueDescentClearance(ref info);
            } else {
                DataMgr.FltStateMgr.LongHandledTriggers.Add("Ready To Descend?");
            }
        }

        /// <summary>
        /// Records a fixed holding-instruction trigger string when a flight plan exists. It changes
        /// nothing in info.
        /// </summary>
        private void GiveHoldingInstructions(ref P2ADataLinq.Speech.SpeechExchange info) {
            classLogger.Info("Giving Holding Instructions");

            if (DataMgr.ATCFltPlan == null)
                return;

            DataMgr.FltStateMgr.LongHandledTriggers.Add("Maintain FL180 or below until quendalf, Expect further clearance in 90 mins.");
        }

        /// <summary>
        /// Reassigns the altitude to the next waypoint's target altitude and runs the altitude
        /// check with true for both flags. It reads NextWpt without checking the flight plan or
        /// waypoint for null.
        /// </summary>
        private void EngageVerticalNav(ref P2ADataLinq.Speech.SpeechExchange info) {
            classLogger.Info("Engaging Vertical Nav");

            // _issuingNewAltitude is raised only for the duration of CheckAssignedAltitude and
            // lowered right after, so other code can tell this reassignment apart from routine
            // checks.
            _issuingNewAltitude = true;
            ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
            CheckAssignedAltitude(ref info, true, true);
            _issuingNewAltitude = false;
        }
    }
}
