/*
 * Builds the controller's reply to an altitude change spoken while the aircraft is moving. It does
 * this by appending clauses to the four phrase strings of a SpeechExchange, chosen by the current
 * flight state. Arrival and approach states only add wording. En-route, IFR descent and
 * top-of-descent states also pick a descent altitude, rewrite the ATC assigned altitudes, force
 * the state to IFRDescent and register long-handled triggers. It may then hand the same exchange
 * on to the arrival-setup preparation.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq {
    public partial class Controller : NotifyPropertyChangedBase {
        #region Speech Adapters

        /// <summary>
        /// Reads the assigned STAR, approach and runway names without null checks, so those
        /// assignments are expected to exist in the matching states.
        /// </summary>
        private void PreapareChangeAltitudePhraseInMotion(SpeechInteraction st, ref SpeechExchange sx) {
            //We might end here without changing initial or response phrases, and we need at least something.

            classLogger.Info("CreateChangeAltitudePhrase");
            // Ensures there is a response to append to: an empty response ends up as "Roger,
            // descend via the … arrival" rather than starting with a comma.
            if (string.IsNullOrEmpty(sx.ResponsePhrase)) {
                sx.ResponsePhrase = "Roger";
                sx.DisplayResponsePhrase = "Roger";
            }
            // States not listed here leave the exchange with only the Roger default.
            switch (DataMgr.FltStateMgr.State) {
                case P2AEnums.FlightState.STARDescent:
                case P2AEnums.FlightState.STARArrival:
                    sx.InitialPhrase += ", descend via the " + ATCMgr.AssignedSTAR.SpokenName + " arrival";
                    sx.ResponsePhrase += ", descend via the " + ATCMgr.AssignedSTAR.SpokenName + " arrival";
                    sx.DisplayPhrase += ", descend via the " + ATCMgr.AssignedSTAR.SpokenName + " arrival";
                    sx.DisplayResponsePhrase += ", descend via the " + ATCMgr.AssignedSTAR.SpokenName + " arrival";
                    break;
                case P2AEnums.FlightState.ClearedForApproach:
                    sx.InitialPhrase += ", cleared for the " + ATCMgr.AssignedApproach.SpokenName + " to runway " + ATCMgr.AssignedRunway.SpokenName;
                    sx.ResponsePhrase += ", cleared for the " + ATCMgr.AssignedApproach.SpokenName + " to runway " + ATCMgr.AssignedRunway.SpokenName;
                    // The display phrases use the runway's RwyName and the approach's display
                    // names instead of the spoken forms.
                    sx.DisplayPhrase += ", cleared for the " + ATCMgr.AssignedApproach.DisplayName + " to runway " + ATCMgr.AssignedRunway.RwyName;
                    sx.DisplayResponsePhrase += ", cleared for the " + ATCMgr.AssignedApproach.SpokenDisplayName + " to runway " + ATCMgr.AssignedRunway.RwyName;
                    break;
                case P2AEnums.FlightState.EnRouteIFR:
                case P2AEnums.FlightState.IFRDescent:
                case P2AEnums.FlightState.TODDescent:
                    // Only EnRouteIFR adds the state-machine reset trigger; all three states add
                    // UnexpectedAltitudeChange.
                    if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.EnRouteIFR) {
                        DataMgr.FltStateMgr.LongHandledTriggers.Add("StateMachineResetByAltitudeChange"); //This IFR should not try to do anything surprising
                    }
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("UnexpectedAltitudeChange");
                    int descentAlt = 0;
                    // A missing top-of-descent waypoint leaves descentAlt at 0, which forces the
                    // fallback below.
                    if (DataMgr.ATCFltPlan.TODDescendToWpt != null) descentAlt = DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude;
                    // Falls back when no descent waypoint altitude exists or it equals cruise. It
                    // then uses the first named approach waypoint, or else the last route point's
                    // altitude plus the IFR pattern height, rounded to 100 ft. Example: 1230 +
                    // 1500 = 2730, which gives 27.3, rounded to 27, then 2700.
                    if (descentAlt == 0 || descentAlt == DataMgr.ATCFltPlan.CruiseAltitude) {
                        if (ATCMgr.AssignedApproach != null) {
                            if (ATCMgr.AssignedApproach.NamedWpts.Count > 0) descentAlt = ATCMgr.AssignedApproach.NamedWpts.FirstOrDefault().TargetAltitude;
                            else descentAlt = (int)(Math.Round((DataMgr.ATCFltPlan.DisplayRoute.LastOrDefault().TargetAltitude + ATCMgr.IFRPatternAGL) / 100.0, 0) * 100);
                        } else descentAlt = (int)(Math.Round((DataMgr.ATCFltPlan.DisplayRoute.LastOrDefault().TargetAltitude + ATCMgr.IFRPatternAGL) / 100.0, 0) * 100);
                    }
                    // Both assigned altitudes are cleared here and only set to descentAlt once the
                    // phrases are built.
                    ATCMgr.NewAssignedAltitude = 0;
                    ATCMgr.AssignedAltitude = 0;

                    ATCMgr.EnrouteDescentAltitude = descentAlt;
                    // The state becomes IFRDescent whichever of the three states was entered.
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.IFRDescent;
                    string phContent = SpeechGenerator.GenerateAltitudePhonetic(descentAlt, TransitionAltitude);
                    // Descent wording is used only when the aircraft is strictly above the target;
                    // at or below it the clearance reads as a climb.
                    if (DataMgr.userAcft.AltMSL > descentAlt) {
                        sx.InitialPhrase += ", descend and maintain " + phContent;
                        sx.ResponsePhrase += ", descending to " + phContent;
                        sx.DisplayPhrase += ", descend and maintain " + SpeechGenerator.AltitudeDisplay(descentAlt, TransitionAltitude,true);
                        sx.DisplayResponsePhrase += ", descending to " + SpeechGenerator.AltitudeDisplay(descentAlt, TransitionAltitude,true);
                        setOutgoing("Descending to", descentAlt.ToString());
                    } else {
                        sx.InitialPhrase += ", climb and maintain " + phContent;
                        sx.ResponsePhrase += ", climb and maintain " + phContent;
                        sx.DisplayPhrase += ", climb and maintain " + SpeechGenerator.AltitudeDisplay(descentAlt, TransitionAltitude, true);
                        sx.DisplayResponsePhrase += ", climb and maintain " + SpeechGenerator.AltitudeDisplay(descentAlt, TransitionAltitude, true);
                        setOutgoing("Descending to", descentAlt.ToString());
                    }
                    ATCMgr.AssignedAltitude = descentAlt;
                    ATCMgr.NewAssignedAltitude = descentAlt;
                    //now lets see about the wiggle room on the long handled triggers
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ActiveApproach")) {
                        //so if we arent doing an active appr, then we MIGHT be in a position to just vector us into it. So we will figure out how far we are to the arrivalSetup beacon. IF less than 30 seconds, we do it. Otherwise, we just change AA. 
                        if (DataMgr.FltStateMgr.SecondsTo(P2AEnums.FlightTrigger.ReachedArrivalSetup) < 30) {
                            classLogger.Info("Barfing out to _ReachedArrivalSetup");
                            // Passes the same exchange by reference, so the arrival-setup code
                            // builds on the clauses already appended here.
                            PreapareReachedArrivalSetupInMotion(ref sx);
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
