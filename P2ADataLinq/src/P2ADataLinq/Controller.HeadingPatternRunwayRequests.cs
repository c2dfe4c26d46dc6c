/*
 * Handles three radio requests from the pilot: a heading request after landing, a pattern-closure
 * request, and a runway or traffic-direction change. Each method reads and updates the shared
 * flight state in DataMgr.FltStateMgr (State, trigger lists, condition flags) and the assignments
 * in ATCMgr. Each one appends spoken and display text to the SpeechExchange passed by ref. The
 * heading handler also picks a gate and sets the position that Position exposes. String entries in
 * LongHandledTriggers and ConditionFlags act as markers that change how later calls behave.
 */
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Only headingRequest writes this field, and Position exposes it read-only, so it stays
        /// unset until that handler has run at least once.
        /// </summary>
        GeoPoint _Position;

        static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public ATCController ATC { get; set; }

        internal GeoPoint Position
        {
            get => _Position;
        }

        /// <summary>
        /// Falls back to _airport only when ATC.Airport is null; ATC itself must be set, or this
        /// getter throws.
        /// </summary>
        public Airport Airport { get => ATC.Airport ?? _airport; }

        private void headingRequest(SpeechInteraction spchInt, ref SpeechExchange sx)
        {
            // The "takingacceptedheading" marker is added before any other work, so a second call
            // returns here at once and the whole handler runs at most once while the marker stays
            // in the list.
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("takingacceptedheading"))
                return;
            DataMgr.FltStateMgr.LongHandledTriggers.Add("takingacceptedheading");
            // State changes to ClearOfActive before the ClearOfActiveRunway check, so even the
            // early return below leaves the flight in that state.
            DataMgr.FltStateMgr.State = FlightState.ClearOfActive;
            if (DataMgr.FltStateMgr.ActiveTriggers.Contains(FlightTrigger.ClearOfActiveRunway))
                return;

            logger.Info("Pilot request vectors on a clearfance being held for clearance...");
            Gate gate = null;
            // An airline callsign with a code keeps the selected gate if the gate lists that
            // airline. Otherwise it switches to an airline gate, but only when one is found. With
            // no gate selected it takes the airline lookup as is, which may be null. Other
            // callsigns get a cargo gate only when none is selected.
            if(DataMgr.userAcft.CallSignType==CallSignType.Airline && !string.IsNullOrEmpty(DataMgr.userAcft.acftProfile.airline.Code))
            {
                if (DataMgr.SelectedGate != null)
                {
                    if (!DataMgr.SelectedGate.AirlineCodes.Contains(DataMgr.userAcft.acftProfile.airline.Code))
                    {
                        gate = Airport.GetAirlineGate(DataMgr.userAcft.acftProfile.airline.Code);
                        if (gate != null)
                            DataMgr.SelectedGate = gate;
                    }
                }
                else
                    DataMgr.SelectedGate = Airport.GetAirlineGate(DataMgr.userAcft.acftProfile.airline.Code);
            }
            else if(DataMgr.SelectedGate==null)
            {
                    DataMgr.SelectedGate = Airport.GetGateOfType("cargo");
            }
            if (DataMgr.SelectedGate == null)
            {
                // This is the last fallback for the gate: the first gate in the list, left null
                // when the airport has none.
                if (Airport._Gates.Count > 0)
                    DataMgr.SelectedGate = Airport._Gates[0];
            }

            // The position is chosen in this order: the selected gate, then the mean
            // latitude/longitude of the airline AI traffic, then the mean of the spot taxi points,
            // then the airport position. For example, airline aircraft at 10.0/20.0 and 10.2/20.4
            // give a position of 10.1/20.2.
            var lstAcfts = DataMgr.AITrafficMgr.AITraffic.Where(x => x.Type == CallSignType.Airline).ToList();
            if (DataMgr.SelectedGate != null)
                _Position = DataMgr.SelectedGate.Position;
            else if (lstAcfts.Count > 0)
            {
                var lat = (float)lstAcfts.Average(x => x.Position.Latitude);
                var lon = (float)lstAcfts.Average(x => x.Position.Longitude);
                _Position = new GeoPoint(lat, lon);
            }
            else
            {
                // Which branch runs depends on the Count test: an airport with no spot points uses
                // its own position.
                var lstPts = Airport.TaxiPts.Where(x => x.Type == TaxiPointType.Spot)?.ToList();
                if (lstPts != null && lstPts.Count() > 0)
                {
                    var lat = (float)lstPts.Average(x => x.Position.Latitude);
                    var lon = (float)lstPts.Average(x => x.Position.Longitude);
                    _Position = new GeoPoint(lat, lon);
                }
                else
                    _Position = Airport.Position;
            }



            // Rollout and taxi handling happens only when this controller counts as tower or
            // ground. The UNICOM sign-off further down is checked regardless.
            if (ATC.IsEquivalentType(ATCCtlrType.Tower, false) || ATC.IsEquivalentType(ATCCtlrType.Ground, false))
            {
                bool rolloutIssued = false;
                if(ATCMgr.AssignedRunway != null)
                {
                    // A rollout is issued only when the aircraft is on its assigned runway, the
                    // controller is a tower, and no "holdingshort" marker has been long-handled.
                    if (DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway) && ControllerIsTower())
                    {
                        if(!DataMgr.FltStateMgr.LongHandledTriggers.Contains("holdingshort"))
                        {
                            DataMgr.FltStateMgr.State = FlightState.LandingRoll;
                            sx.InitialPhrase += " Turn left at the end of the runway or exit via the high speed.";
                            sx.ResponsePhrase += " Rollouts on. I will advise when able.";
                            sx.DisplayPhrase += " Turn left at the end of the runway or exit via the high speed.";
                            sx.DisplayResponsePhrase += " Rollouts on. I will advise when able.";
                            // The match is on substrings, so this removes every handled trigger
                            // whose text contains "holdingshort", not only exact matches.
                            DataMgr.FltStateMgr.HandledTriggers.RemoveAll(x => x.Contains("holdingshort"));
                            // Adding ClearOfActiveRunway here marks that the rollout has been
                            // issued. If it is already active on entry, the check near the top
                            // returns before any of this.
                            DataMgr.FltStateMgr.ActiveTriggers.Add(FlightTrigger.ClearOfActiveRunway);
                            rolloutIssued = true;
                        }
                    }
                }
                if (!rolloutIssued)
                {
                    // When no rollout is issued, the flight is treated as clear of the runway and
                    // any pending ClearOfActiveRunway trigger is dropped; the result of Remove is
                    // not used.
                    DataMgr.FltStateMgr.State = FlightState.ClearOfActive;
                    var rem = DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ClearOfActiveRunway);
                    if (ATC != null)
                    {
                        if (ATC.Airport != null)
                        {
                            if (DataMgr.userAcft.CallSignType == CallSignType.GA)
                            {
                                // A GA aircraft that has not yet checked in gets the airport's
                                // spoken name added to its call.
                                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("reportingcheckedin"))
                                {
                                    sx.InitialPhrase += " " + ATC.Airport.SpokenName;
                                    sx.DisplayPhrase += " " + ATC.Airport.SpokenName;
                                }
                            }
                        }
                    }
                    //reset taxi
                    if(ATCMgr.AssignGroundController(ATC.Airport))
                    {
                        // When a ground controller can be assigned for this airport, control is
                        // handed to it. The tower-type fallback below runs only when that
                        // assignment fails.
                        SetATCController(ATCMgr.AssignedController, ref sx, false, true);
                    }
                    else if (new[] { ATCCtlrType.Tower, ATCCtlrType.Info_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Uni, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM, ATCCtlrType.Info_FIS }.Contains(ATC._Type))
                    {
                        // With no ground controller available, tower-like and uncontrolled
                        // frequencies tell the pilot to ask for another runway at the hold short.
                        sx.InitialPhrase += " Request another runway. We will call you at the hold short for a selection.";
                        sx.DisplayPhrase += " Request another runway. We will call you at the hold short for a selection.";
                    }
                }
            }
            // The single-element array amounts to testing ATC._Type == UNICOM.
            if (new[] { ATCCtlrType.UNICOM }.Contains(ATC._Type))
            {
                sx.InitialPhrase += " Multicom out.";
                sx.DisplayPhrase += " Multicom out.";
            }
        }

        private void patternRequest(SpeechInteraction spchInt, ref SpeechExchange sx)
        {
            // Flights with no plan, a VFR plan, or an IFR plan with no assigned approach take the
            // first branch. IFR flights with an approach take the approach-type branch.
            logger.Info($"Pilot request pattern closure on a Visual or Overhead approach...");
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR || (DataMgr.ATCFltPlan.Type == FltPlanType.IFR && ATCMgr.AssignedApproach == null))
            {
                // In the pattern or cleared states, a call with no "landingclearancerejected" flag
                // builds a request. The request text is appended, while the response text is
                // assigned and so replaces any earlier response. If the flag is set, it is removed
                // and no phrase is added.
                if (new[] { FlightState.LandingPattern, FlightState.ClearedToLand, FlightState.ClearedTouchAndGo }.Contains(DataMgr.FltStateMgr.State))
                {
                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains("landingclearancerejected"))
                    {
                        if(ATCMgr.AssignedRunway==null)
                        {
                            sx.InitialPhrase += "we request landing clearance.";
                            sx.ResponsePhrase = "cleared to land.";
                            sx.DisplayPhrase += "we request landing clearance.";
                            sx.DisplayResponsePhrase = "cleared to land.";
                        }
                        else
                        {
                            sx.InitialPhrase += $"we request another arrival at the airport. We would like to land on runway {ATCMgr.AssignedRunway.SpokenName}.";
                            sx.ResponsePhrase = $"go ahead runway {ATCMgr.AssignedRunway.SpokenName}.";
                            sx.DisplayPhrase += $"we request another arrival at the airport. We would like to land on runway {ATCMgr.AssignedRunway.RwyName}.";
                            sx.DisplayResponsePhrase = $"go ahead runway {ATCMgr.AssignedRunway.RwyName}.";
                        }
                    }
                    else
                    {
                        var rem = DataMgr.FltStateMgr.ConditionFlags.Remove("landingclearancerejected");
                    }
                }
                // The state becomes LandingPattern on this branch whatever the previous state was,
                // and whether or not a phrase was built.
                DataMgr.FltStateMgr.State = FlightState.LandingPattern;
            }
            else
            {
                // Visual and overhead approaches, and a vectored visual in progress, are turned
                // into a pattern closure. Any other approach type is cancelled in the else branch.
                if (ATCMgr.AssignedApproachType == ApproachType.Visual ||
                    ATCMgr.AssignedApproachType == ApproachType.VFROverheadPattern ||
                    DataMgr.FltStateMgr.State == FlightState.VectoredVisualApproach)
                {
                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains("landingclearancerejected"))
                    {
                        if(ATCMgr.AssignedRunway!=null)
                        {
                            // Pattern altitude is rounded to the nearest hundred feet, e.g. 1,549
                            // gives 1,500 and 1,550 gives 1,600. A runway with no pattern altitude
                            // set uses its default, PatternAltFt.
                            var alt = (float)Math.Round(ATCMgr.AssignedRunway.PatternAltFt / 100d, 0) * 100;
                            // An empty or null pattern direction is spoken as "left".
                            var dir = ATCMgr.AssignedRunway.PatternDir;
                            if (string.IsNullOrEmpty(dir)) { dir = "left"; }
                            // Math.Round rounds midpoints to the even value, so 1,650 ft gives
                            // 16.5, which rounds to 16, which gives 1,600 ft.
                            // Conversions.ToInteger then receives a value that is already whole.
                            sx.InitialPhrase += $" we request pattern closure. Request to extend runway heading, and wind down {SpeechGenerator.GenerateAltitudePhonetic(Conversions.ToInteger(alt), TransitionAltitude, null, false)} feet. Our intentions are to do a {dir} pattern closure";
                            // The response is "Heard: " followed by what SubstringBetween returns
                            // for the request text starting at " request ".
                            sx.ResponsePhrase = "Heard: " + sx.InitialPhrase.SubstringBetween(" request ", "", StringComparison.OrdinalIgnoreCase);
                            sx.DisplayPhrase += $" we request pattern closure. Request to extend runway heading, and wind down {SpeechGenerator.AltitudeDisplay(Conversions.ToInteger(alt), TransitionAltitude, true)} feet. Our intentions are to do a {dir} pattern closure";
                            sx.DisplayResponsePhrase = "Heard: " + sx.DisplayPhrase.SubstringBetween(" request ", "", StringComparison.OrdinalIgnoreCase);
                        }

                    }
                    else
                    {
                        var rem = DataMgr.FltStateMgr.ConditionFlags.Remove("landingclearancerejected");
                    }
                    // This is reached whether or not a phrase was built. With no assigned runway
                    // the state changes silently.
                    DataMgr.FltStateMgr.State = FlightState.LandingPattern;
                }
                else
                {
                    // The missed-approach state, the cleared STAR and the "visualapproachcanceled"
                    // marker are all set after Clear.
                    DataMgr.FltStateMgr.Clear();
                    DataMgr.FltStateMgr.State = FlightState.MissedApproach;
                    ATCMgr.AssignedSTAR = null;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("visualapproachcanceled");
                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains("landingclearancerejected"))
                    {
                        // The cancellation phrase and the new-clearance request are added only
                        // when an approach is still assigned. The ConditionFlags check above comes
                        // after Clear.
                        if (ATCMgr.AssignedApproach != null)
                        {
                            sx.InitialPhrase += "we request alternative landing options as we can not comply with your request for the " + ATCMgr.AssignedApproach.TypeStr + " approach for runway " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                            sx.ResponsePhrase = "Heard: we request alternative landing options as we can not comply with your request for the " + ATCMgr.AssignedApproach.TypeStr + " approach for runway " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                            sx.DisplayPhrase += "we request alternative landing options as we can not comply with your request for the " + ATCMgr.AssignedApproach.TypeStr + " approach for runway " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                            sx.DisplayResponsePhrase = "Heard: we request alternative landing options as we can not comply with your request for the " + ATCMgr.AssignedApproach.TypeStr + " approach for runway " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                            AskNewClearance(ref sx);
                            // Traffic alerts are turned back on only on this path.
                            ATCMgr.KillTrafficAlerts = false;
                        }
                    }
                    else
                    {
                        var rem = DataMgr.FltStateMgr.ConditionFlags.Remove("landingclearancerejected");
                    }
                }
            }
        }

        private bool RunwayChangeRequest(SpeechInteraction spchInt, ref SpeechExchange sx)
        {

            // The runway name comes from the recognized speech. When it is empty, only the
            // traffic-direction check below applies.
            var runway = spchInt.GetRunwayName();

            if(!string.IsNullOrEmpty(runway))
            {
                var rwy = Airport.GetRunway(runway);
                if (ATCMgr.AssignedRunway != null)
                {
                    // When a runway is already assigned and selection is not forced, naming a
                    // different known runway makes the pilot's line restate the current
                    // assignment. The instruction is recorded and the method returns true. The
                    // same runway, or an unknown name, falls through to the traffic-direction
                    // check.
                    if (!ATCMgr.ForcePilotRunwaySelect && rwy != null && rwy != ATCMgr.AssignedRunway)
                    {
                        sx.InitialPhrase += $" We request another landing on runway {ATCMgr.AssignedRunway.SpokenName}.";
                        sx.DisplayPhrase += $" We request another landing on runway {ATCMgr.AssignedRunway.RwyName}.";
                        RecordAssignedInstruction("runway", sx.InitialPhrase);
                        RecordResponsiveInstruction("runway", ATCMgr.AssignedRunway.SpokenName);
                        return true;
                    }
                    if (ATCMgr.ForcePilotRunwaySelect && rwy != null)
                    {
                        // With forced selection the spoken runway is taken as is when it resolves;
                        // an unknown name keeps the current assignment.
                        ATCMgr.AssignedRunway = rwy;
                    }
                }
                else if (Airport.VFRArrivalRunway != null)
                {
                    // Without an assignment, the VFR arrival runway plays the same part. A
                    // different known runway is answered with the VFR arrival runway, which is
                    // also assigned here.
                    if (!ATCMgr.ForcePilotRunwaySelect && rwy != null)
                    {
                        if (rwy != Airport.VFRArrivalRunway)
                        {
                            sx.InitialPhrase += " We request another landing on runway " + Airport.VFRArrivalRunway.SpokenName + ".";
                            sx.DisplayPhrase += " We request another landing on runway " + Airport.VFRArrivalRunway.RwyName + ".";
                            RecordAssignedInstruction("runway", sx.InitialPhrase);
                            RecordResponsiveInstruction("runway", Airport.VFRArrivalRunway.SpokenName);
                            ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;
                            return true;
                        }
                    }
                    // Forced selection assigns the named runway, or the VFR arrival runway when
                    // the name does not resolve, and then goes on to the direction check.
                    if (ATCMgr.ForcePilotRunwaySelect)
                    {
                        if(rwy != null)
                            ATCMgr.AssignedRunway = rwy;
                        else
                            ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;
                    }
                }
                else if(rwy != null)
                {
                    // With no assigned and no VFR arrival runway, a named runway is accepted only
                    // if its airport has the same ICAO code as the aircraft's nearest airport.
                    if(rwy._Airport.IcaoCode==DataMgr.userAcft.NearestAirport.IcaoCode)
                        ATCMgr.AssignedRunway = rwy;
                }
            }
            // The traffic-direction subject is compared case-insensitively with the runway's
            // PatternDir, and a null PatternDir counts as "". For example, "right" against "Left"
            // is a mismatch. The phrase then names the runway's current PatternDir, not the
            // requested one.
            var sub = spchInt.GetSubject("new_traffic_direction");
            if (sub != null)
            {
                if (!string.IsNullOrEmpty(sub.Value))
                {
                    if (ATCMgr.AssignedRunway != null)
                    {
                        if (sub.Value.ToUpper() != (ATCMgr.AssignedRunway.PatternDir ?? "").ToUpper())
                        {
                            sx.InitialPhrase += $" We request a change to the runway pattern closure requiring a {ATCMgr.AssignedRunway.PatternDir}.";
                            sx.DisplayPhrase += $" We request a change to the runway pattern closure requiring a {ATCMgr.AssignedRunway.PatternDir}.";
                            RecordAssignedInstruction("new_traffic_direction", sx.InitialPhrase);
                            RecordResponsiveInstruction("new_traffic_direction", ATCMgr.AssignedRunway.PatternDir);
                            return true;
                        }
                    }
                }
            }
            // Returns false whenever no phrase was added, including the paths above that changed
            // AssignedRunway without a phrase.
            return false;
        }

    }
}
