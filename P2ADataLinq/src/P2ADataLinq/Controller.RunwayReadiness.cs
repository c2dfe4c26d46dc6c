/*
 * Builds the spoken and on-screen phrases for runway-readiness exchanges and moves the flight
 * state forward to match. Each handler fills a SpeechExchange passed by ref. Spoken text uses the
 * runway's SpokenName or phonetics, and display text uses RwyName. Handlers then update state
 * shared through DataMgr.FltStateMgr: its State value and its LongHandledTriggers collection. The
 * standby, final-approach and wait handlers add the immediate-departure trigger once, and the
 * line-up and tower-handoff handlers remove it. Most handlers also store the incoming
 * SpeechInteraction in the controller's speechInteraction field; the handoff then passes the same
 * exchange on to ClearedForTakeoff_0.
 */
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using System;
using System.Windows;
using System.Speech.Recognition;
using P2ADataLinq.DataModel;
using System.Linq;
using NLog;
using P2ADataLinq.P2AEnums;
using System.Collections.Generic;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Asks whether the pilot is ready to push back or taxi for the given runway, naming the
        /// route segment that follows that runway when there is one. It also chooses TaxiIn or
        /// TaxiOut as the flight state.
        /// </summary>
        private void AreYouReadyInSimulatorForPushbackOrTaxi_0(P2ADataLinq.DataModel.Runway runway, ref SpeechExchange speechExchange)
        {
            // Only the first coming hold point is checked; it is dropped when it belongs to the
            // runway being assigned, so that hold point is not announced again.
            if (DataMgr.userAcft.ComingHoldPoints.Count > 0)
            {
                // The runway-name prefix is stripped from both names before comparing, so a hold
                // point and a runway that share the same bare designator, such as 27, match
                // however each name carries the prefix.
                string fullCurrHoldPointRwyName = (DataMgr.userAcft.ComingHoldPoints.First().RunwayName.Replace(P2ADataLinq.P2AConstants.RUNWAY_NAME_PREFIX, "") ?? "");
                string fullRwyNameBeingAssigned = (runway.Name.Replace(P2ADataLinq.P2AConstants.RUNWAY_NAME_PREFIX, "") ?? "");
                if (fullCurrHoldPointRwyName == fullRwyNameBeingAssigned)
                {
                    DataMgr.userAcft.RemoveNextHoldPoint();
                }
            }

            // Stays empty when there is no route, when the runway is not on it, or when the runway
            // is the last path; an empty value adds no suffix to the phrases.
            string nextTaxiWayAfterRunway = "";
            if (DataMgr.userAcft.TaxiRoute != null)
            {
                // Route paths are matched on RwyName; FindIndex gives -1 when no path uses this
                // runway.
                int rwyIdx = DataMgr.userAcft.TaxiRoute.Paths.FindIndex(p => p.RwyName == runway.RwyName);
                if (rwyIdx > -1)
                {
                    // The runway must not be the final path, so the index rwyIdx + 1 stays inside
                    // Paths.
                    if (rwyIdx < (DataMgr.userAcft.TaxiRoute.Paths.Count - 1))
                    {
                        TaxiPath nextPath = DataMgr.userAcft.TaxiRoute.Paths[rwyIdx + 1];
                        if (nextPath.PathType == TaxiPathType.Taxi)
                        {
                            // Taxiway names are converted to phonetic words for speech, and this
                            // text appears in both the spoken and display phrases.
                            nextTaxiWayAfterRunway = " via " + SpeechGenerator.GeneratePhonetic(nextPath.Name);
                        }
                        else
                        if (nextPath.PathType == TaxiPathType.Runway)
                        {
                            // The path holds the bare runway name, so the prefix is added back
                            // before the airport lookup.
                            Runway runwayWeTraverse = runway._Airport.GetRunway(P2ADataLinq.P2AConstants.RUNWAY_NAME_PREFIX + nextPath.RwyName);
                            if (runwayWeTraverse != null)
                            {
                                nextTaxiWayAfterRunway = " via runway " + runwayWeTraverse.SpokenName;
                            }
                            else
                            {
                                // If the airport has no such runway, the raw path name is used
                                // without the word "via".
                                nextTaxiWayAfterRunway = nextPath.Name; // no phoentics are needed
                            }
                        }
                        else
                        {
                            nextTaxiWayAfterRunway = nextPath.Name; // no phoentics are needed
                        }
                    }
                }
            }

            // A default response is set only when the caller supplied none; the lines below append
            // to whatever response is present.
            if (string.IsNullOrEmpty(speechExchange.ResponsePhrase))
            {
                speechExchange.ResponsePhrase = "Expect detailed taxi instructions momentarily.";
                speechExchange.DisplayResponsePhrase = "Expect detailed taxi instructions momentarily.";
            }

            // When a suffix exists it is joined with a comma, for example "...on runway <spoken
            // name>, via <phonetic taxiway>."
            speechExchange.InitialPhrase += " Biloxi Ground. Are you ready for pushback or taxi on runway " + runway.SpokenName + (string.IsNullOrEmpty(nextTaxiWayAfterRunway) ? "" : ", " + nextTaxiWayAfterRunway) + ".";
            speechExchange.ResponsePhrase += " Biloxi Ground. Affirm, you are ready for pushback or taxi on runway " + runway.SpokenName + (string.IsNullOrEmpty(nextTaxiWayAfterRunway)?"":", " + nextTaxiWayAfterRunway) + ".";

            // Display phrases use RwyName instead of SpokenName, but they reuse the same suffix,
            // which may already be phonetic.
            speechExchange.DisplayPhrase += " Biloxi Ground. Are you ready for pushback or taxi on runway " + runway.RwyName + (string.IsNullOrEmpty(nextTaxiWayAfterRunway) ? "" : ", " + nextTaxiWayAfterRunway) + ".";
            speechExchange.DisplayResponsePhrase += " Biloxi Ground. Affirm, you are ready for pushback or taxi on runway " + runway.RwyName + (string.IsNullOrEmpty(nextTaxiWayAfterRunway) ? "" : ", " + nextTaxiWayAfterRunway) + ".";

            // A route ending at Parking or Gate counts as taxiing in, and so does having no route
            // at all; any other destination counts as taxiing out.
            if (DataMgr.userAcft.TaxiRoute != null)
            {
                if (DataMgr.userAcft.TaxiRoute.ToLocationType == "Parking" || DataMgr.userAcft.TaxiRoute.ToLocationType == "Gate")
                {
                    DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.TaxiIn;
                }
                else
                {
                    DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.TaxiOut;
                }
            }
            else
            {
                DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.TaxiIn;
            }

        }

        /// <summary>
        /// Returns true only when a taxi route exists and at least one of its paths has this
        /// runway's RwyName.
        /// </summary>
        private bool IsOnTaxiRouteToAssignedRunway_0(P2ADataLinq.DataModel.Runway runway)
        {
            if (DataMgr.userAcft.TaxiRoute != null)
            {
                if (DataMgr.userAcft.TaxiRoute.Paths.Any(p => p.RwyName == runway.RwyName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tells the pilot to stand by for departure on the runway. The initial phrases are
        /// appended, but the response phrases are assigned, which replaces any response already in
        /// the exchange.
        /// </summary>
        private void AreYouReadyInSimulatorForImmediateDeparture_1(P2ADataLinq.DataModel.Runway runway, SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            speechExchange.InitialPhrase += " Roger, Biloxi, standby for departure on " + runway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Roger, Biloxi, standby for departure on " + runway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.RwyName + ".";
            // The check before Add keeps at most one entry of this trigger, so repeated calls do
            // not stack it.
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
            }

            // Keeps the interaction on the controller so later handling in this exchange can use
            // it.
            this.speechInteraction = speechInteraction;
        }

        /// <summary>
        /// Confirms a final-approach report. It sets the same immediate-departure response and
        /// trigger as the standby handler above.
        /// </summary>
        private void AreYouReadyInSimulatorForFinalApproach_1(P2ADataLinq.DataModel.Runway runway, SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            speechExchange.InitialPhrase += " Roger, Biloxi, on final approach to " + runway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Roger, Biloxi, on final approach to " + runway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.RwyName + ".";
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
            }

            this.speechInteraction = speechInteraction;
        }

        /// <summary>
        /// Acknowledges the final-approach report and tells the pilot to expect to hold and
        /// continue to final for the runway. It adds the immediate-departure trigger with the same
        /// guard.
        /// </summary>
        private void ExpectToWaitInPositionForRunway_1(P2ADataLinq.DataModel.Runway runway, SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            speechExchange.InitialPhrase += " Roger, Biloxi, on final approach to " + runway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Biloxi, expect to hold, continue to final for runway " + runway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Roger, Biloxi, on final approach to " + runway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Biloxi, expect to hold, continue to final for runway " + runway.RwyName + ".";
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
            }

            this.speechInteraction = speechInteraction;
        }

        /// <summary>
        /// Works like the standby handler but also moves the flight state to waiting for the
        /// aircraft on final to clear.
        /// </summary>
        private void ExpectImmediateDeparture_0(P2ADataLinq.DataModel.Runway runway, SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            speechExchange.InitialPhrase += " Roger, Biloxi, standby for departure on " + runway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Roger, Biloxi, standby for departure on " + runway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Roger, Biloxi, expect immediate departure on " + runway.RwyName + ".";
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
            }

            DataMgr.FltStateMgr.State = FlightState.WaitingForFinalToClearForTakeoff;

            this.speechInteraction = speechInteraction;
        }

        /// <summary>
        /// Clears the aircraft to line up and wait on ATCMgr.AssignedRunway rather than on a runway
        /// parameter, so an assigned runway must exist first.
        /// </summary>
        private void ClearToLineUpAndWait_0(SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.ClearedToLineUpAndWait;
            this.speechInteraction = speechInteraction;

            speechExchange.InitialPhrase += " Biloxi, position and hold " + ATCMgr.AssignedRunway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Line up and wait " + ATCMgr.AssignedRunway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Biloxi, position and hold " + ATCMgr.AssignedRunway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Line up and wait " + ATCMgr.AssignedRunway.RwyName + ".";

            // Removing the trigger ends the immediate-departure phase; Remove returns false and
            // changes nothing when the trigger is absent.
            DataMgr.FltStateMgr.LongHandledTriggers.Remove(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
        }

        /// <summary>
        /// Same steps and phrases as ClearToLineUpAndWait_0, including setting the state before
        /// building the phrases.
        /// </summary>
        private void ClearToLineUpAndWaitForFinal_0(SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.ClearedToLineUpAndWait;
            this.speechInteraction = speechInteraction;

            speechExchange.InitialPhrase += " Biloxi, position and hold " + ATCMgr.AssignedRunway.SpokenName + ".";
            speechExchange.ResponsePhrase = " Line up and wait " + ATCMgr.AssignedRunway.SpokenName + ".";
            speechExchange.DisplayPhrase += " Biloxi, position and hold " + ATCMgr.AssignedRunway.RwyName + ".";
            speechExchange.DisplayResponsePhrase = " Line up and wait " + ATCMgr.AssignedRunway.RwyName + ".";

            DataMgr.FltStateMgr.LongHandledTriggers.Remove(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
        }

        /// <summary>
        /// Hands the aircraft to tower and continues straight into the takeoff clearance within the
        /// same exchange.
        /// </summary>
        private void MuteATCMgrBackgroundTasks_0(SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            var wasTowerAssigned =  AssignTowerController(Airport);

            this.speechInteraction = speechInteraction;
            // Plain assignment throws away any phrase text built earlier in this exchange, so only
            // the handoff wording remains before ClearedForTakeoff_0 runs.
            speechExchange.InitialPhrase = "Passing you to tower.";
            speechExchange.DisplayPhrase = "Passing you to tower.";
            speechExchange.ResponsePhrase = "Good day.";
            speechExchange.DisplayResponsePhrase = "Good day.";

            // The return value shows whether the immediate-departure trigger was present.
            bool removed = DataMgr.FltStateMgr.LongHandledTriggers.Remove(P2AConstants.ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG);
            // The state is set to ClearedForTakeoff before the call, so it is already in place
            // when ClearedForTakeoff_0 receives the same interaction and exchange.
            DataMgr.FltStateMgr.State = P2ADataLinq.P2AEnums.FlightState.ClearedForTakeoff;
            ClearedForTakeoff_0(speechInteraction, ref speechExchange);
        }
    }
}
