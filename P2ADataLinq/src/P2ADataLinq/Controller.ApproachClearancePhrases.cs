/*
 * Builds the approach-clearance wording for one speech exchange and applies the clearance to
 * flight and ATC state. Four strings are extended in parallel: the spoken and displayed controller
 * phrases and the spoken and displayed readbacks. Each gets the assigned approach's transition,
 * approach type and runway. The flight state is then set to approach descent and the assigned
 * altitude is moved to the first final waypoint's target altitude. An altitude tail is added last:
 * a change phrase if the altitude is unchanged, a descend instruction if it is lower or zero, or
 * otherwise an altitude restriction at that waypoint.
 */
using System;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows.Forms;
using P2ADataLinq.Data;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Passed by ref so the caller receives the edited phrases. When AddCallsign is true, "and
        /// cleared approach" continues all four existing phrases. When it is false, the controller
        /// phrases are extended but both readbacks are overwritten.
        /// </summary>
        void AddApproachClearedPhrases(ref Speech.SpeechExchange response, bool AddCallsign)
        {
            #region null checks
            // Only ResponsePhrase is tested, but both readbacks are set so they start from the
            // same text.
            if (String.IsNullOrEmpty(response.ResponsePhrase))
            {
                response.ResponsePhrase = "Roger.";
                response.DisplayResponsePhrase = "Roger.";
            }
            #endregion

            if (AddCallsign)
            {
                response.InitialPhrase += "and cleared approach , ";
                response.ResponsePhrase += "and cleared approach , ";
                response.DisplayPhrase += "and cleared approach , ";
                response.DisplayResponsePhrase += "and cleared approach , ";
            }
            else
            {
                response.InitialPhrase += "cleared approach , ";
                // Overwriting here discards any earlier readback text, including the "Roger."
                // default set above.
                response.ResponsePhrase = "Approach cleared , ";
                response.DisplayPhrase += "cleared approach , ";
                response.DisplayResponsePhrase = "Approach cleared , ";
            }

            // Spoken phrases use the runway's SpokenName and end with " .", while the display
            // phrases below use RwyName and end with ".".
            response.InitialPhrase += "via the " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition to " +
                                       ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedApproach._Runway.SpokenName +
                                       " .";
            response.ResponsePhrase += "via the " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition to " +
                                         ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedApproach._Runway.SpokenName +
                                       " .";
            response.DisplayPhrase += "via the " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition to " +
                                         ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedApproach._Runway.RwyName +
                                       ".";
            response.DisplayResponsePhrase += "via the " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition to " +
                                             ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedApproach._Runway.RwyName +
                                       ".";

            // Records the "APR" trigger and switches to approach descent before any altitude
            // handling, so both happen whichever altitude branch follows.
            DataMgr.FltStateMgr.LongHandledTriggers.Add("APR");
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.APPRDescent;

            // First() throws if the approach has no final waypoints.
            Wpt finalWpt = ATCMgr.AssignedApproach.FinalWpts.First();

            ATCMgr.NewAssignedAltitude = finalWpt.TargetAltitude;
            // NewAssignedAltitude is compared with the still-unchanged AssignedAltitude. If they
            // are equal there is nothing to update, and only the wording changes.
            if (ATCMgr.AssignedAltitude == ATCMgr.NewAssignedAltitude)
            {
                // Any " + Descend to +" marker already in the text becomes "cleared approach , ",
                // matched case-insensitively. Both readbacks below are also prefixed with
                // "Roger.".
                response.InitialPhrase = response.InitialPhrase.Replace(" + Descend to +", "cleared approach , ", StringComparison.OrdinalIgnoreCase);
                response.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude,false);
                response.ResponsePhrase = "Roger." + response.ResponsePhrase.Replace(" + Descend to +", "cleared approach , ", StringComparison.OrdinalIgnoreCase);
                response.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude, false);
                response.DisplayPhrase = response.DisplayPhrase.Replace(" + Descend to +", "cleared approach , ", StringComparison.OrdinalIgnoreCase);
                response.DisplayPhrase += SpeechGenerator.SpokenAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude,false);
                response.DisplayResponsePhrase = "Roger." + response.DisplayResponsePhrase.Replace(" + Descend to +", "cleared approach , ", StringComparison.OrdinalIgnoreCase);
                response.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude,false);
            }
            else
            {
                // The old value is kept because AssignedAltitude is overwritten on the next line
                // and is still needed for the comparison.
                var previousAltitude = ATCMgr.AssignedAltitude;
                ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;

                // Example: with a previous altitude of 5000 and a target of 3000, or a target of
                // 0, the phrases get "Descend to" plus the new altitude. With a target of 6000,
                // the restriction branch is taken instead.
                if (finalWpt.TargetAltitude == 0 || finalWpt.TargetAltitude < previousAltitude)
                {
                    response.InitialPhrase += " , Descend to " +
                                              SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, TransitionAltitude, null, false) + 
                                              " .";
                    response.ResponsePhrase += " , Descend to " +
                                              SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, TransitionAltitude, null, false) +
                                               " .";
                    response.DisplayPhrase += " , Descend to " +
                                              SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) +
                                               " .";
                    response.DisplayResponsePhrase += " , Descend to " +
                                                       SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) +
                                                        " .";
                }
                else
                {

                    String t = "";
                    // "at" is inserted unless the waypoint's constraint is an at- or
                    // below-altitude kind, including the ATC variants. For AtAltitude this gives
                    // "Altitude <identifier> " followed directly by the altitude.
                    t = " , Altitude " + finalWpt.Identifier + " " +
                           (!(new P2AEnums.AltitudeConstraint[] {P2AEnums.AltitudeConstraint.AtAltitude, P2AEnums.AltitudeConstraint.ATC_AtAltitude, P2AEnums.AltitudeConstraint.BelowAltitude, P2AEnums.AltitudeConstraint.ATC_BelowAltitude }).Contains(finalWpt.AltitudeConstraint) ? "at" : "");
                    // Spoken phrases take the altitude from ATCMgr.SpokenAssignedAltitude, while
                    // display phrases format the same assigned altitude through AltitudeDisplay.
                    response.InitialPhrase += t + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + " .";
                    response.ResponsePhrase += t + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + " .";
                    response.DisplayPhrase += t + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + " .";
                    response.DisplayResponsePhrase += t + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + " .";
                }
            }

        }
    }
}
