/*
 * Answers three pilot calls: position reports near a runway, requests to change taxi position, and
 * requests for ground control. Each method reads named subjects from the parsed SpeechInteraction
 * and appends to both the spoken and display forms of the reply, which is passed by ref. It also
 * updates shared state on DataMgr (flight state, runway to cross, hold points) and ATCMgr
 * (assigned controller). ProcessPosReport stores the reported runway with SetLastInfoResponse, and
 * RequestTaxiPosChange does nothing unless that stored value exists, then reads and clears it.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System.Windows;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Prefers a "holdshort" subject and falls back to "runway". When a subject with a
        /// non-empty value is found, the method returns at the inner return whether or not a runway
        /// matched. Only a missing subject or an empty value reaches the "no runway or location"
        /// reply and the taxi state reset.
        /// </summary>
        private void ProcessPosReport(SpeechInteraction phrase, ref SpeechExchange reply)
        {
            NLogLogger.Info("Proccessing position report");

            // Sets a default response only when an earlier step left it empty. The runway branches
            // below overwrite it.
            if (reply.ResponsePhrase.Length == 0)
            {
                reply.ResponsePhrase = "Report runway clear of traffic";
                reply.DisplayResponsePhrase = "Report runway clear of traffic";
            }

            PhraseSubject subject = phrase.GetSubject("holdshort");
            if (subject == null)
                subject = phrase.GetSubject("runway");

            if (subject != null)
            {
                if (!string.IsNullOrEmpty(subject.Value))
                {
                    // Uses the controller's Airport when it is set, otherwise the user aircraft's
                    // nearest airport.
                    Airport airport = Airport ?? DataMgr.userAcft.NearestAirport;
                    string pxRunway = SpeechGenerator.SpokenRunwayToRunwayName(subject.Value, true) ?? "";
                    // Matches the converted name against four runway fields and takes the first
                    // hit. Only Name is compared ignoring case. If nothing matches, no text is
                    // added and the default response stands.
                    Runway runway = airport._Runways.Where(rwy => rwy.RunwayNumber == pxRunway ||
                                                                  rwy.RunwayNumber_ == pxRunway ||
                                                                  rwy._Name == pxRunway || string.Equals(rwy.Name, pxRunway, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (runway != null)
                    {
                        // Clears earlier readbacks before the runway-specific reply is built.
                        ClearReadbacks();
                        // Acts only when the aircraft is less than 500 feet off this runway's
                        // centreline. Otherwise the reply keeps only the default text.
                        if (runway.DistanceOffCenterlineFeet(DataMgr.userAcft.Position) < 500)
                        {
                            // Refreshes the on-or-over list for this runway before the traffic
                            // near the runway is fetched and counted.
                            DataMgr.AITrafficMgr.UpdateAITrafficOnOrOverRunway(runway);
                            List<AIAcft> aiTraffic = DataMgr.AITrafficMgr.TrafficNearRunway(runway);
                            List<AIAcft> aiOnRwy = DataMgr.AITrafficMgr.AITrafficOnOrOverRunway;
                            // The count must exceed one to take this branch. For 3 aircraft, the
                            // reply asks the pilot to report "3 aircraft waiting for 1", and the
                            // state becomes WaitingForNumberOneToCross. With 0 or 1 aircraft,
                            // control moves to the NearRunway check.
                            int numWaitingForOne = CountAircraftWaitingForOne(aiTraffic, runway);
                            if (numWaitingForOne > 1)
                            {
                                reply.InitialPhrase += " and report " + numWaitingForOne.ToString() + " aircraft waiting for 1";
                                reply.ResponsePhrase = "Report runway clear of " + numWaitingForOne.ToString() + " aircraft waiting for 1";

                                reply.DisplayPhrase += " and report " + numWaitingForOne.ToString() + " aircraft waiting for 1";
                                reply.DisplayResponsePhrase = "Report runway clear of " + numWaitingForOne.ToString() + " aircraft waiting for 1";

                                DataMgr.FltStateMgr.RunwayToCross = runway;
                                DataMgr.FltStateMgr.State = FlightState.WaitingForNumberOneToCross;
                            }
                            else if (DataMgr.userAcft.NearRunway(runway, 0.15))
                            {
                                // Reached only when the aircraft is within 0.15 of the runway by
                                // NearRunway. Records the spoken runway value, which
                                // RequestTaxiPosChange later compares against.
                                SetLastInfoResponse("runway", subject.Value);
                                // Crossing is considered only when the runway holds no AI traffic,
                                // or every aircraft on it is waiting for one.
                                if (DataMgr.AITrafficMgr.AITrafficOnRunway.Count == 0 || DataMgr.AITrafficMgr.AITrafficOnRunway.All(ai => ai.WaitingForOne))
                                {
                                    // Refreshes final-approach traffic, then clears the crossing
                                    // when final is empty or its first entry is more than 2.0
                                    // away. For example, 3.0 gives "cross", while 1.5 gives
                                    // "monitor".
                                    DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(runway);
                                    //// no AI traffic on final or more than 2 miles out
                                    if (DataMgr.AITrafficMgr.AITrafficOnFinal.Count == 0 || DataMgr.AITrafficMgr.AITrafficOnFinal.First().Distance > 2.0)
                                    {
                                        // Spoken phrases use SpokenName and display phrases use
                                        // RwyName. Both pairs must be kept in step.
                                        reply.InitialPhrase += ", and cross " + runway.SpokenName + ".";
                                        reply.ResponsePhrase = "Cross " + runway.SpokenName + ".";

                                        reply.DisplayPhrase += ", and cross " + runway.RwyName + ".";
                                        reply.DisplayResponsePhrase = "Cross " + runway.RwyName + ".";

                                        // The crossing is granted, so no runway is left pending.
                                        DataMgr.FltStateMgr.RunwayToCross = null;
                                        if (DataMgr.userAcft.TaxiRoute != null)
                                        {
                                            // Only the exact values "Runway" and "runway" count as
                                            // taxiing out to a runway. Any other destination type
                                            // sets TaxiIn.
                                            if (DataMgr.userAcft.TaxiRoute?.ToLocationType == "Runway" ||
                                                (DataMgr.userAcft.TaxiRoute != null && DataMgr.userAcft.TaxiRoute.ToLocationType == "runway"))
                                            {
                                                DataMgr.FltStateMgr.State = FlightState.TaxiOut;
                                            }
                                            else
                                            {
                                                DataMgr.FltStateMgr.State = FlightState.TaxiIn;
                                            }
                                            // Drops the next hold point when it belongs to the
                                            // runway just crossed, so that hold is no longer
                                            // pending.
                                            if (DataMgr.userAcft.NextHoldPoint != null && runway.Name == DataMgr.userAcft.NextHoldPoint.RunwayName)
                                                DataMgr.userAcft.RemoveNextHoldPoint();
                                        }
                                    }
                                    else
                                    {
                                        // Traffic is on final within 2.0, so the runway is kept as
                                        // the one still to cross and the pilot is told to monitor
                                        // it.
                                        DataMgr.FltStateMgr.RunwayToCross = runway;
                                        reply.InitialPhrase += ", and monitor " + runway.SpokenName + " for crossing.";
                                        reply.ResponsePhrase = "Monitor " + runway.SpokenName + ".";

                                        reply.DisplayPhrase += ", and monitor " + runway.RwyName + " for crossing.";
                                        reply.DisplayResponsePhrase = "Monitor " + runway.RwyName + ".";

                                        DataMgr.FltStateMgr.RunwayToCross = runway;
                                    }
                                }
                                else
                                {
                                    // Some AI aircraft on the runway is not waiting for one, so
                                    // the reply is again to monitor, with the runway kept pending.
                                    DataMgr.FltStateMgr.RunwayToCross = runway;
                                    reply.InitialPhrase += ", and monitor " + runway.SpokenName + ".";
                                    reply.ResponsePhrase = "Monitor " + runway.SpokenName + ".";

                                    reply.DisplayPhrase += ", and monitor " + runway.RwyName + ".";
                                    reply.DisplayResponsePhrase = "Monitor " + runway.RwyName + ".";

                                    DataMgr.FltStateMgr.RunwayToCross = runway;
                                }

                            }
                        }
                    }
                    return;
                }
            }

            // These append rather than assign. The response therefore follows whatever text was
            // already there, including the default set above.
            reply.InitialPhrase +=  ", but no runway or location provided";
            reply.ResponsePhrase +=  "However, send runway or location to get ATC help";

            reply.DisplayPhrase += ", but no runway or location provided";
            reply.DisplayResponsePhrase += "However, send runway or location to get ATC help";

            // Same taxi-out/taxi-in choice as in the crossing branch, based on the taxi route's
            // destination type.
            if (DataMgr.userAcft.TaxiRoute?.ToLocationType == "Runway" ||
                (DataMgr.userAcft.TaxiRoute != null && DataMgr.userAcft.TaxiRoute.ToLocationType == "runway"))
            {
                DataMgr.FltStateMgr.State = FlightState.TaxiOut;
            }
            else
            {
                DataMgr.FltStateMgr.State = FlightState.TaxiIn;
            }

            return;
        }

        /// <summary>
        /// Requires a "runway" subject and a runway stored by an earlier position report. Suppose
        /// the stored runway converts to a different name than the request, and the request does
        /// not mention following, behind or traffic. Then the reply tells the pilot to assume the
        /// stored runway, and the stored value is kept. Otherwise the stored value is cleared, and
        /// a tower either hands off to ground or tells the pilot to hold position.
        /// </summary>
        private void RequestTaxiPosChange(SpeechInteraction phrase, ref SpeechExchange reply)
        {
            NLogLogger.Info("Request taxi position change");

            PhraseSubject destination = phrase.GetSubject("runway");
            if (destination != null)
            {
                if (!string.IsNullOrEmpty(destination.Value))
                {
                    Airport airport = Airport ?? DataMgr.userAcft.NearestAirport;
                    if (_lastInfoResponses.ContainsKey("runway"))
                    {
                        string lstRwy = GetLastInfoResponse("runway");
                        if (!string.IsNullOrEmpty(lstRwy))
                        {
                            // A stored value containing "following" skips the mismatch check and
                            // goes straight to clearing.
                            if (!lstRwy.ToLower().Contains("following"))
                            {
                                // Both sides go through SpokenRunwayToRunwayName with false, with
                                // null turned into an empty string, so the spoken forms are
                                // compared as runway names.
                                if ((SpeechGenerator.SpokenRunwayToRunwayName(lstRwy, false) ?? "") != (SpeechGenerator.SpokenRunwayToRunwayName(destination.Value, false) ?? "") &&
                                        !destination.Value.ToLower().Contains("following") && !destination.Value.ToLower().Contains("behind") && !destination.Value.ToLower().Contains("traffic"))
                                {
                                    reply.InitialPhrase += ", assume you have runway " + lstRwy + ".";

                                    reply.ResponsePhrase = "I am using runway " + lstRwy + ".";

                                    reply.DisplayPhrase += ", assume you have runway " + SpeechGenerator.SpokenRunwayToRunwayName(lstRwy, false) + ".";

                                    reply.DisplayResponsePhrase = "I am using runway " + SpeechGenerator.SpokenRunwayToRunwayName(lstRwy, false) + ".";

                                    return;
                                }
                            }

                            // Cleared so a later request is not checked against the same stored
                            // runway again.
                            ClearLastInfoResponse("runway");

                            // Only a tower-equivalent controller adds text here. Any other
                            // controller leaves the reply unchanged.
                            if (ATC.IsEquivalentType(ATCCtlrType.Tower, false))
                            {
                                // Any one of these makes the pilot remain in place: no next hold
                                // point, no ground controller at the airport, within 0.03 of the
                                // last hold point, or near the end of the assigned runway. The
                                // Count check guards the [0] index below.
                                if (DataMgr.userAcft.NextHoldPoint == null ||
                                    airport.GroundControllers.Count == 0 ||
                                    DataMgr.userAcft.DistanceToLastHoldPoint < 0.03 ||
                                    ATCMgr.AssignedRunway.PositionNearRunwayEnd(DataMgr.userAcft.Position))
                                {
                                    reply.InitialPhrase += ", please remain at your current position until you have a new clearance";

                                    reply.ResponsePhrase += ", remaining at current position until I have new clearance";

                                    reply.DisplayPhrase += ", please remain at your current position until you have a new clearance";

                                    reply.DisplayResponsePhrase += ", remaining at current position until I have new clearance";

                                    return;
                                }

                                ATCController gndCtlr = airport.GroundControllers[0];
                                if (gndCtlr != null)
                                {
                                    // Must be assigned before SpokenAssignedFreq and FrequencyStr
                                    // are read, so the frequency given is the ground controller's.
                                    // The reply is marked ControllerChange.
                                    ATCMgr.AssignedController = gndCtlr;
                                    reply.InitialPhrase += " Contact " + ATCMgr.SpokenAssignedFreq + " for ground";
                                    reply.ResponsePhrase = "Contacting " + ATCMgr.SpokenAssignedFreq + " for ground<br>Switch";
                                    reply.DisplayPhrase += " Contact " + ATCMgr.AssignedController.FrequencyStr + " for ground";
                                    reply.DisplayResponsePhrase = "Contacting " + ATCMgr.AssignedController.FrequencyStr + " for ground<br>Switch";
                                    reply.Type = SpeechExchangeType.ControllerChange;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the current controller is ground or tower, it acknowledges. The response is "Roger"
        /// when a command subject is present, otherwise "Acknowledged", and any non-empty type
        /// value is appended. Otherwise it tries to assign a ground controller, then a tower
        /// controller, at the known airport.
        /// </summary>
        private void RequestGroundControl(SpeechInteraction phrase, ref SpeechExchange reply)
        {
            NLogLogger.Info("Request ground controller");
            if (ATC.IsGround || ATC.IsTower)
            {
                PhraseSubject command = phrase.GetSubject("command");
                PhraseSubject type = phrase.GetSubject("type");

                if (command != null)
                {
                    reply.InitialPhrase += " Roger, ";
                    reply.DisplayPhrase += " Roger, ";
                    reply.ResponsePhrase = "Roger";
                    reply.DisplayResponsePhrase = "Roger";
                }
                else
                {
                    reply.InitialPhrase += " Roger, ";
                    reply.DisplayPhrase += " Roger, ";
                    reply.ResponsePhrase = "Acknowledged";
                    reply.DisplayResponsePhrase = "Acknowledged";
                }

                if (type != null && !string.IsNullOrEmpty(type.Value))
                {
                    reply.InitialPhrase += " " + type.Value;
                    reply.DisplayPhrase += " " + type.Value;
                }
            }
            else if (Airport != null)
            {
                // The greeting is created first and appended after SetATCController has added its
                // own text to the reply.
                string greeting = SpeechGenerator.SpokenRandomSalutation(false);
                // Ground is preferred, and tower is the fallback when ground cannot be assigned.
                if (ATCMgr.AssignGroundController(Airport))
                {
                    SetATCController(ATCMgr.AssignedController, ref reply, false, true);
                    reply.InitialPhrase += " " + greeting + ".";
                    reply.DisplayPhrase += " " + greeting + ".";
                }
                else if (ATCMgr.AssignTowerController(Airport))
                {
                    SetATCController(ATCMgr.AssignedController, ref reply, false, true);
                    reply.InitialPhrase += " " + greeting + ".";
                    reply.DisplayPhrase += " " + greeting + ".";
                }
                else
                {
                    // Neither a ground nor a tower controller could be assigned at this airport.
                    reply.InitialPhrase += " Not sure who is on ground.";
                    reply.DisplayPhrase += " Not sure who is on ground.";
                }
            }
            else
            {
                // No airport is known, so no controller assignment is tried.
                reply.InitialPhrase += " Not sure who is on ground.";
                reply.DisplayPhrase += " Not sure who is on ground.";
            }
        }
    }
}
