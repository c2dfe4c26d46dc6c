/*
 * Builds the controller's reply when the pilot asks for a taxi route, clears a fixed set of
 * handled flight-state triggers, and estimates the user's place in a departure queue. The route
 * reply is answered directly when the current controller is ground or tower. Otherwise the pilot
 * is handed to a newly assigned controller, with ground tried before tower. Both queue estimators
 * count AI aircraft ahead, add one for the user, and add one more when the runway's line-up
 * position is occupied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq {
    public partial class Controller : NotifyPropertyChangedBase {
        private void ResponseRouteToTaxiwayProc(SpeechInteraction i,
                ref SpeechExchange s) {
            Logger.Info("ResponseRouteToTaxiwayProc");

            // Ground and tower answer in place; any other controller type leads to a handoff
            // instead.
            if (ATC.IsGround || ATC.IsTower) {
                PhraseSubject txwy = i.GetSubject("txwypos");
                // The break is appended even when no taxiway position was recognised.
                s.InitialPhrase += COMMA_BREAK;
                s.DisplayPhrase += COMMA_BREAK;

                if (txwy != null) {
                    if (!string.IsNullOrEmpty(txwy.Value)) {
                        s.InitialPhrase += COMMA_BREAK_STR + txwy.Value;
                        s.DisplayPhrase += COMMA_BREAK_STR + txwy.Value;
                    }
                }

                s.ResponsePhrase =
                        "Proceed to my instructions. Concentrate, approach and energy retention to follow.";
                s.DisplayResponsePhrase =
                        "Proceed to my instructions. Concentrate, approach and energy retention to follow.";
            } else {
                if (Airport != null) {
                    // The greeting is generated once, so the spoken and displayed phrases get the
                    // same one.
                    var greeting = SpeechGenerator.SpokenRandomSalutation(false);
                    if (ATCMgr.AssignGroundController(Airport)) {
                        ResponseContactControllerProc(ATCMgr.AssignedController,
                                ref s, false, true);
                        s.InitialPhrase += " " + greeting;
                        s.DisplayPhrase += " " + greeting;
                    } else if (ATCMgr.AssignTowerController(Airport)) {
                        ResponseContactControllerProc(ATCMgr.AssignedController,
                                ref s, false, true);
                        s.InitialPhrase += " " + greeting;
                        s.DisplayPhrase += " " + greeting;
                        // Only the tower fallback also plays a message carrying the assigned
                        // frequency.
                        ResponsePlayMessageProc("playground", ATCMgr.AssignedFreq.ToString());
                    } else {
                        s.InitialPhrase += NO_OTHER_CONTROLLERS;
                        s.DisplayPhrase += NO_OTHER_CONTROLLERS;
                    }

                    return;
                }

                // Without an airport no controller can be assigned.
                s.InitialPhrase += NO_OTHER_CONTROLLERS;
                s.DisplayPhrase += NO_OTHER_CONTROLLERS;
                return;
            }
        }

        private void ResetShortHandledTriggers() {
            // Removes five fixed trigger keys from LongHandledTriggers.
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("takeoff");
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("externalpower");
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("lightson");
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("lightsout");
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("fueljettison");
        }

        private int GetDepartureQueuePosition(List<AIAcft> aiAircraft) {
            // Uses the runway from ATCMgr.AssignedRunway, not a parameter. With 3 waiting aircraft
            // and an occupied line-up position the result is 3 + 1 + 1 = 5. With none waiting it
            // is 1, whatever the runway state.
            int count = aiAircraft.Count(IsWaitingForDeparture);
            if (count > 0) {
                count++;
                if (!ATCMgr.AssignedRunway.IsLineUpPositionClear()) {
                    count++;
                }
                return count;
            }
            return 1;
        }

        /// <summary>
        /// Counts only aircraft at the first hold point after sorting. Unlike the overload above,
        /// the line-up check applies even when nobody is holding, so an empty queue with an
        /// occupied line-up gives 2.
        /// </summary>
        private int GetDepartureQueuePosition(List<AIAcft> aiAircraft, Runway runway) {
            TaxiPoint holdPoint = runway.HoldPoints
                    .OrderBy(HoldPointSortKey)
                    .Select(SelectHoldPoint)
                    .FirstOrDefault();
            int position = aiAircraft.Count(ai => IsAtHoldPoint(ai, holdPoint));
            position++;
            if (!runway.IsLineUpPositionClear()) {
                position++;
            }
            return position;
        }
    }
}
