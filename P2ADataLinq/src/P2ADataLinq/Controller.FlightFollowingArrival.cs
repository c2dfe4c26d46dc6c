using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Linq;
using System.Windows.Automation;
using Microsoft.VisualBasic.CompilerServices;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region public methods

        /// <summary>
        /// Answers an arrival call. Ends early for a departure-airport handoff, a missing
        /// destination at Center or Departure, a delayed IFR call, a late missed-approach call or a
        /// premature call; otherwise phrases STAR descent or a VFR runway advisory.
        /// </summary>
        void HandleFlightFollowingArrival(SpeechInteraction speechMatch, ref SpeechExchange speechExchange)
        {
            classLogger.Info("HandleArrivalTrigger");

            //handle arrival by another ATC - ignores arrival at final destination
            if (DataMgr.ATCFltPlan != null // flight plan exists (IFR or VFR)
                && // has active ATC
                ATC.Airport != null // the controller has a current airport
                && ATC.Airport.IcaoCode == DataMgr.ATCFltPlan.DepartureAirportICAO // the controller is at the departure airport
                && // normal arrival
                DataMgr.ATCFltPlan.DepartureAirportICAO != DataMgr.ATCFltPlan.DestinationAirportICAO) // doesn't originate and terminate at same airpot
            {
                // Leaving the departure airport on a normal trip goes straight to the destination
                // facility; same-airport round trips skip this.
                ChangeToDestinationFacility(speechMatch, ref speechExchange);
                return; // END HERE
            }

            //collect the spoken callsign
            string airCraftCallSign = "";
            var csubj = speechMatch.GetSubject("CALL_SIGN");
            if (csubj != null)
            {
                if (!string.IsNullOrEmpty(csubj.Value))
                    airCraftCallSign = csubj.Value;
            }

            //force acknowledgement
            if (speechExchange.InitialPhrase.Length < 5)
            {
                // Speech and display phrases each call SpokenRandomGreeting separately, so the two
                // greetings may differ.
                speechExchange.InitialPhrase += SpeechGenerator.SpokenRandomGreeting();
                speechExchange.DisplayPhrase += SpeechGenerator.SpokenRandomGreeting();
            }

            //update flight state
            if ( // weren't previously inbound
                new FlightState[] { FlightState.Initialized, FlightState.EnRouteVFR }
                .Contains(DataMgr.FltStateMgr.State))
            {
                // Only IFR plans reclassify the phase; VFR flights keep Initialized or EnRouteVFR
                // until the VFR branch at the end.
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                {
                    //find the route waypoint we are currently closest to
                    var nearRteIndex = DataMgr.ATCFltPlan.DisplayRoute?.FindIndex(rtePt => DataMgr.userAcft.DistanceToWptNM(rtePt) < 15) ?? -1;

                    //decide what phase of flight we are in
                    if (DataMgr.userAcft.RadarContact // if we are in radar contact on the route we are en route IFR
                        && DataMgr.ATCFltPlan.DisplayRoute != null && DataMgr.ATCFltPlan.DisplayRoute.Contains(DataMgr.ATCFltPlan.NextWpt))
                        DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                    //otherwise check if we are on/near approach or STAR
                    else if (DataMgr.ATCFltPlan.ActiveSTAR != null && DataMgr.ATCFltPlan.ActiveSTAR.FullWpts.Contains(DataMgr.ATCFltPlan.NextWpt))
                        DataMgr.FltStateMgr.State = FlightState.STARArrival;
                    else if (DataMgr.ATCFltPlan.ActiveApproach != null && DataMgr.ATCFltPlan.ActiveApproach.FullWpts.Contains(DataMgr.ATCFltPlan.NextWpt))
                        DataMgr.FltStateMgr.State = FlightState.IFRDescent;
                    // if we are not on an arrival procedure (or have completed it) then we are IFR Enroute
                    else if (DataMgr.userAcft.RadarContact)
                        DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;

                    //get assigned runway for arrival
                    ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                    ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                    // An active approach implies a late arrival already on that approach, so its
                    // runway wins over the destination's IFR arrival runway.
                    if (ATCMgr.AssignedApproach != null) ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway; //late arrival on an approach, likely a vector to an approach now
                    else
                        ATCMgr.AssignedRunway = DataMgr.ATCFltPlan.DestinationAirport.IFRArrivalRunway;
                }
            }

            //handle special facilities that direct arrival to alternate airports
            Airport destAirport = null;
            // Center and Departure can handle arrivals to any airport, so the destination comes
            // from the flight plan or, failing that, the spoken DESTINATION_FACILITY; other
            // facilities default to their own airport.
            if (new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Departure }.Contains(ATC._Type))
            {
                if (DataMgr.ATCFltPlan != null) destAirport = DataMgr.ATCFltPlan.DestinationAirport;
                else if (speechMatch != null)
                {
                    var dsubj = speechMatch.GetSubject("DESTINATION_FACILITY");
                    if (dsubj != null)
                    {
                        if (!string.IsNullOrEmpty(dsubj.Value))
                            destAirport = DataMgr.GetAirport(SpeechGenerator.SpokenICAOToLetters(dsubj.Value)); // parse the airport out and set it here
                    }
                }
                // Without a resolvable destination nothing further can be phrased, so the pilot is
                // asked to restate it and the flight state is left as set above.
                if (destAirport == null)
                {
                    speechExchange.InitialPhrase += "Unable, say destination.";
                    speechExchange.DisplayPhrase += "Unable, say destination.";
                    return;
                }
            }
            else
                destAirport = DataMgr.ATCFltPlan != null && !DataMgr.ATCFltPlan.DestinationAirport.Equals(Airport) ? DataMgr.ATCFltPlan.DestinationAirport : Airport;

            //handle the case where they are re-establishing comms after a delay
            if (DataMgr.ATCFltPlan != null)
            {
                if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                {
                    if (!string.IsNullOrEmpty(airCraftCallSign))//someone transmitted callsign. This is challenging to parse because callsign sometimes left out
                    {
                        // Aircraft already cleared for or vectored to an approach skip the
                        // delayed-message path and fall through to normal arrival handling.
                        if (!new FlightState[] { FlightState.ClearedForApproach, FlightState.VectoredVisualApproach, FlightState.IFRVectoredArrival }.Contains(DataMgr.FltStateMgr.State))
                        {
                            HandleArrivalTrigger(speechMatch, ref speechExchange);  // delayed message for IFR inbound aircraft
                            return;
                        }
                    }
                    else//no callsign
                    {
                        if (DataMgr.FltStateMgr.State == FlightState.MissedApproach)//anyone can give a late missed approach clearance
                        {
                            // Clearing first leaves the missed-approach trigger as the only
                            // long-handled one, so any earlier "HandleArrivalTrigger" entry no
                            // longer suppresses first-time handling.
                            DataMgr.FltStateMgr.LongHandledTriggers.Clear();
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("HandleMissedApproachTrigger");
                            // The spoken match is replaced with a synthetic request built from the
                            // assigned approach, because no callsign was heard and the
                            // missed-approach state alone identifies the user aircraft.
                            speechMatch = new SpeechInteraction { CallSign = DataMgr.userAcft.SpokenCallSign };
                            speechMatch.InteractionTypes.Add(SpeechInteractionType.Request);
                            speechMatch.Subjects.Add(new PhraseSubject { Name = "COMMAND_TYPE" });
                            // The CALL_SIGN subject carries the approach type string here, not a
                            // callsign; this makes the synthesized match look like a callsign was
                            // spoken when HandleArrivalTrigger reads it. AssignedApproach must be
                            // non-null in MissedApproach state or this throws.
                            speechMatch.Subjects.Add(new PhraseSubject { Name = "CALL_SIGN", Value = ATCMgr.AssignedApproach.TypeStr });
                            speechMatch.Subjects.Add(new PhraseSubject { Name = "ARRIVAL_METHOD_CODE", Value = Conversions.ToString(ATCMgr.AssignedApproach.Type) });
                            speechMatch.Subjects.Add(new PhraseSubject { Name = "HANDOFF_RUNWAY", Value = ATCMgr.AssignedApproach._Runway.SpokenName });

                            HandleArrivalTrigger(speechMatch, ref speechExchange);
                            return;
                        }
                    }
                }
            }

            // regular arrival controller - eg tower
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("HandleArrivalTrigger"))//first time handling
            {
                if (DataMgr.FltStateMgr.State != FlightState.STARDescent)//not on a STAR
                {
                    // Fires only on the first arrival call and off a STAR: if the arrival setup
                    // point is under 30 seconds away, the call is treated as en route and answered
                    // accordingly.
                    if (DataMgr.FltStateMgr.SecondsTo(FlightTrigger.ReachedArrivalSetup) < 30)//maybe handover is imminent
                    {
                        classLogger.Info("Arrival Message too early");
                        HandleEnRouteTrigger(ref speechExchange);
                        return;
                    }
                }
            }

            //if they are currently on a STAR add the STAR message
            if (DataMgr.FltStateMgr.State == FlightState.STARDescent)
            {
                // A STAR descent without an assigned STAR picks up the flight plan's active STAR;
                // this dereferences ATCFltPlan, so STARDescent assumes a plan exists.
                if (ATCMgr.AssignedSTAR == null)
                    ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                if (ATCMgr.AssignedSTAR != null)
                {
                    //they are at or below the assigned arrival alt and we tell them to maintain here
                    if (DataMgr.userAcft.AltMSLRoundedToNearest(100) <= ATCMgr.AssignedAltitude)
                    {
                        speechExchange.InitialPhrase += "Maintain " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.ResponsePhrase = "Maintaining " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.DisplayPhrase += "Maintain " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.DisplayResponsePhrase = "Maintaining " + ATCMgr.AssignedSTAR.SpokenName + ".";
                    }
                    else // they are following on a STAR and the aircraft is above the assigned arrival alt, so we give descent clearance
                    {
                        speechExchange.InitialPhrase += "Descend via the " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.ResponsePhrase = "Descending via the " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.InitialPhrase += "Maintain Transition Level or below " + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + ".";
                        speechExchange.ResponsePhrase += "Maintain Transition Level or below " + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + ".";
                        speechExchange.DisplayPhrase += "Descend via the " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.DisplayResponsePhrase = "Descending via the " + ATCMgr.AssignedSTAR.SpokenName + ".";
                        speechExchange.DisplayPhrase += "Maintain Transition Level or below " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                        speechExchange.DisplayResponsePhrase += "Maintain Transition Level or below " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                    }
                }

            }

            //if they aren't on an IFR plan or there is no STAR at the destination, just hand them off to a new frequency
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR)
            {
                //get the active arrival runway for traffic advisories to arrrival patter
                Runway atisArrRunway = null;
                if (ATCMgr.AssignedRunway != null)
                {
                    // A runway left over from another airport is replaced with the destination's
                    // active arrival runway for the current flight-plan type.
                    if (!ATCMgr.AssignedRunway._Airport.Equals(destAirport))
                    {
                        ATCMgr.AssignedRunway = destAirport.ActiveArrivalRunway(FPType);
                    }
                    atisArrRunway = ATCMgr.AssignedRunway;
                }
                // Falls back to the destination's IFR arrival runway; when that is also null, no
                // runway advisory is added but the state still changes.
                if (atisArrRunway == null)//give atis runway (could be null)
                    atisArrRunway = destAirport.IFRArrivalRunway;
                if (atisArrRunway != null)
                {
                    speechExchange.InitialPhrase += "Advise you have the " + atisArrRunway.SpokenName + ".";
                    speechExchange.DisplayPhrase += "Advise you have the " + atisArrRunway.RwyName + ".";
                }
                DataMgr.FltStateMgr.State = FlightState.VFRFlightFollowArrival;
              
            }

        }

        #endregion
    }
}
