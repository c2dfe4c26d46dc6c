/*
 * Builds the tower controller's reply to a takeoff request, or routes the request when another
 * kind of controller is active. When the controller is tower and CONTROLLED_FREQ has not been
 * recorded, the handler assigns tower and marks the flight cleared for takeoff. It then settles a
 * takeoff intention from the pilot's phrase or the flight plan, and appends winds, runway, traffic
 * and intention-specific instructions to the SpeechExchange passed by reference. Ground-type
 * controllers instead hand the pilot to tower when the aircraft is near the active departure
 * runway, or reply with a refusal; radar-type controllers forward the step to
 * CenterControllerHandler. Squawk state lives in ATCMgr, and pending transponder text in the
 * xpdrFreqExchange field can be merged into this reply.
 */
using AudioSwitcher.AudioApi;
using AudioSwitcher.AudioApi.CoreAudio;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI.WebControls;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region tower
        /// <summary>
        /// Fills stepExchange in place. The step may be null: then no phrase subjects are read, the
        /// IFR case stops after flight following, and radar controllers are not called. If the
        /// controller is tower but CONTROLLED_FREQ is already recorded, control falls through to
        /// the controller-type checks further down.
        /// </summary>
        private void TowerControllerHandler(SpeechInteraction step, ref SpeechExchange stepExchange)
        {
            try
            {
                if (ControllerIsTower())
                {
                    // CONTROLLED_FREQ works as a guard, because both clearance branches below
                    // record it. A repeated request while tower is still the controller skips this
                    // block and reaches the ground and radar checks instead.
                    if (!Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("CONTROLLED_FREQ"))
                    {
                        Runway crntRwy = Airport.GetNearestRunway(Data.DataMgr.userAcft.Position);

                        // Assign the tower controller.
                        bool invalidateChannel = ATCMgr.AssignTowerController(Airport);
                        // The state moves to ClearedForTakeoff before any phrase is built. The
                        // Left Traffic case later replaces it with LandingPattern.
                        Data.DataMgr.FltStateMgr.State = FlightState.ClearedForTakeoff;

                        // Get the takeoff intention if any.

                        PhraseSubject takeoffIntentionSub = null;

                        if (step != null)
                        {
                            PhraseSubject subVFR = step.GetSubject("TAKEOFF_TYPE");
                            // Only TAKEOFF_RWY supplies the intention. Its value must match a case
                            // label of the switch below ("IFR", "Crosscountry" or "Left Traffic")
                            // exactly, or the reply becomes the refusal in the default case.
                            takeoffIntentionSub = step.GetSubject("TAKEOFF_RWY");

                            if (takeoffIntentionSub != null)
                            {
                                // A subject that is present but empty leaves TakeoffIntention at
                                // its previous value. Because the subject is not null, the
                                // flight-plan fallback below is also skipped.
                                if (!string.IsNullOrEmpty(takeoffIntentionSub.Value))
                                    TakeoffIntention = takeoffIntentionSub.Value;
                            }
                        }

                        if (takeoffIntentionSub == null)
                        {
                            // we don't have a specific takeoff intentoin from the student so lets determine what type of
                            // clearance is most appropriate.

                            if (Data.DataMgr.ATCFltPlan != null)
                            {
                                // A VFR plan that is delivered, activated or filed gives
                                // Crosscountry. A plan of another type or state, or no plan at
                                // all, gives IFR. This fallback never produces Left Traffic.
                                if (new FltPlanState[] { FltPlanState.Delivered, FltPlanState.Activated, FltPlanState.Filed }.Contains(Data.DataMgr.ATCFltPlan.State))
                                {
                                    if (Data.DataMgr.ATCFltPlan.Type == FlightType.VFR)
                                        TakeoffIntention = "Crosscountry";
                                    else
                                        TakeoffIntention = "IFR";
                                }
                                else
                                {
                                    TakeoffIntention = "IFR";
                                }
                            }
                            else
                            {
                                TakeoffIntention = "IFR";
                            }
                        }

                        // The comparison ignores case. When the initial phrase is exactly the
                        // TWR_TAKEOFF_CLEARANCE key, winds are prepended and the clearance wording
                        // is appended to the response. Otherwise winds and runway are appended
                        // after whatever initial text is already present.
                        if (stepExchange.InitialPhrase.Equals("TWR_TAKEOFF_CLEARANCE", StringComparison.OrdinalIgnoreCase))
                        {
                            Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("CONTROLLED_FREQ");

                            // Insert at index 0 places the wind report ahead of the existing text,
                            // in both the spoken and the display versions.
                            stepExchange.InitialPhrase = stepExchange.InitialPhrase.Insert(0, SpeechGenerator.SpokenWinds(Airport));
                            stepExchange.DisplayPhrase = stepExchange.DisplayPhrase.Insert(0, SpeechGenerator.DisplayWinds(Airport));

                            // Tell the student which runway to use.

                            stepExchange.InitialPhrase += " Departing runway " + ATCMgr.AssignedRunway.SpokenName + ".";
                            stepExchange.DisplayPhrase += " Departing runway " + ATCMgr.AssignedRunway.RwyName + ".";

                            // Tell the student we're assigning him this runway.

                            stepExchange.ResponsePhrase += " Departing runway " + ATCMgr.AssignedRunway.SpokenName + ", cleared for take off.";
                            // Using += keeps any existing response text. A null response becomes
                            // just the appended sentence, since C# string concatenation treats
                            // null as empty.
                            stepExchange.DisplayResponsePhrase += " Departing runway " + ATCMgr.AssignedRunway.RwyName + ", cleared for take off.";
                        }
                        else
                        {
                            Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("CONTROLLED_FREQ");
                            stepExchange.InitialPhrase += SpeechGenerator.SpokenWinds(Airport) + " departure runway " + ATCMgr.AssignedRunway.SpokenName + ".";
                            stepExchange.DisplayPhrase += SpeechGenerator.DisplayWinds(Airport) + " departure runway " + ATCMgr.AssignedRunway.RwyName + ".";

                            // Contains is case-sensitive, so a response holding "Cleared for take
                            // off" with a capital C is replaced rather than extended. A null
                            // response also goes to replacement. The display response follows the
                            // spoken response's decision without being checked itself.
                            if (stepExchange.ResponsePhrase != null && stepExchange.ResponsePhrase.Contains("cleared for take off"))
                            {
                                stepExchange.ResponsePhrase += " runway " + ATCMgr.AssignedRunway.SpokenName;
                                stepExchange.DisplayResponsePhrase += " runway " + ATCMgr.AssignedRunway.RwyName;
                            }
                            else
                            {
                                // Assign the phrase of take off clearance

                                stepExchange.ResponsePhrase = "Cleared for take off runway " + ATCMgr.AssignedRunway.SpokenName + ".";
                                stepExchange.DisplayResponsePhrase = "Cleared for take off runway " + ATCMgr.AssignedRunway.RwyName + ".";
                            }
                        }

                        // The advisory goes only into the controller's phrases. It needs both a
                        // takeoff leg that is not clear and at least one AI aircraft on takeoff
                        // lying in the assigned runway's leg. The Count check lets an empty list
                        // skip the Any scan.
                        if (!Data.DataMgr.FltStateMgr.IsTakeoffLegClear(ATCMgr.AssignedRunway))
                        {
                            if (Data.DataMgr.AITrafficMgr.AITrafficOnTakeoff.Count > 0)
                            {
                                if (Data.DataMgr.AITrafficMgr.AITrafficOnTakeoff.Any(t => Data.DataMgr.FltStateMgr.IsAITrafficInTakeoffLeg(t, ATCMgr.AssignedRunway)))
                                {
                                    stepExchange.InitialPhrase += " please be aware there is traffic on the departure path after take off.";
                                    stepExchange.DisplayPhrase += " please be aware there is traffic on the departure path after take off.";
                                }
                            }
                        }

                        // A null intention maps to an empty string and lands in default. Labels
                        // are compared case-sensitively, so "ifr" also falls to default.
                        switch (TakeoffIntention ?? "")
                        {
                            case "IFR":
                                // The branches differ in when SetAssignedSquawkCode(true) is
                                // called. With a non-null first tower controller and flight
                                // following active, it is called when no code is assigned or the
                                // aircraft already squawks the VFR code, and pending transponder
                                // text is merged. In the other branches, flight following calls it
                                // only when the assigned code equals the VFR code. Without flight
                                // following, every branch calls it with false.
                                if (Airport.TowerControllers.Count > 0)
                                {
                                    if (Airport.TowerControllers[0] != null)
                                    {
                                        if (Data.DataMgr.userAcft.VFRFlightFollowingActivated)
                                        {
                                            if (string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode) || Data.DataMgr.userAcft.SquawkCode == ATCMgr.VFRSquawkCode)
                                                ATCMgr.SetAssignedSquawkCode(true);

                                            // The pending transponder exchange is joined with two
                                            // spaces, then set to null. This keeps the merge after
                                            // the closed-pattern block from appending it a second
                                            // time.
                                            if (xpdrFreqExchange != null)
                                            {
                                                stepExchange.InitialPhrase += "  " + xpdrFreqExchange.InitialPhrase;
                                                stepExchange.DisplayPhrase += "  " + xpdrFreqExchange.DisplayPhrase;
                                                stepExchange.ResponsePhrase += "  " + xpdrFreqExchange.ResponsePhrase;
                                                stepExchange.DisplayResponsePhrase += "  " + xpdrFreqExchange.DisplayResponsePhrase;

                                                xpdrFreqExchange = null;
                                            }
                                        }
                                        else
                                        {
                                            var z = ATCMgr.SetAssignedSquawkCode(false);
                                        }
                                    }
                                    else
                                    {
                                        if (Data.DataMgr.userAcft.VFRFlightFollowingActivated)
                                        {
                                            if (ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
                                                ATCMgr.SetAssignedSquawkCode(true);
                                        }
                                        else
                                        {
                                            var z = ATCMgr.SetAssignedSquawkCode(false);
                                        }
                                    }
                                }
                                else
                                {
                                    if (Data.DataMgr.userAcft.VFRFlightFollowingActivated)
                                    {
                                        if (ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
                                            ATCMgr.SetAssignedSquawkCode(true);
                                    }
                                    else
                                    {
                                        var z = ATCMgr.SetAssignedSquawkCode(false);
                                    }
                                }

                                // If no branch above left an assigned code, one more call with
                                // false is made before flight following is offered.
                                if (string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode))
                                {
                                    var z = ATCMgr.SetAssignedSquawkCode(false);
                                }

                                // Was this a flight following request?

                                bool ffAlreadyActivated = DoFlightFollowing(ref stepExchange, false, false);

                                // Without a step there are no subjects to read, so the reply ends
                                // after the squawk and flight-following text.
                                if (step == null)
                                    break;

                                // A closed-pattern entry has three outcomes. A transition value
                                // gives a downwind or base entry. A flight plan with two or more
                                // route entries gives a pattern altitude and a base entry derived
                                // from the second entry's track. Anything else gives closed
                                // traffic in the runway's own pattern direction.
                                if (step.GetSubject("CLOSED_PATTERN_ENTRY") != null)
                                {
                                    // The CLOSED_PATTERN_TRANSITION_ALT value is used below as a
                                    // heading, compared against the runway heading rather than
                                    // treated as an altitude.
                                    PhraseSubject subFltLvl = step.GetSubject("CLOSED_PATTERN_TRANSITION_ALT");
                                    if (subFltLvl != null && !string.IsNullOrEmpty(subFltLvl.Value) && ATCMgr.AssignedRunway != null)
                                    {
                                        // We got a specific closed pattern entry.
                                        int userHeading = Convert.ToInt32(ATCMgr.AssignedRunway.RwyHeading);
                                        // Convert.ToInt32 throws on a non-numeric value. The outer
                                        // catch then logs it, and the partly built exchange is
                                        // kept.
                                        string turnDir = Helper.GetTurnDirection(userHeading, Convert.ToInt32(subFltLvl.Value));

                                        if (turnDir == "circle")
                                        {
                                            stepExchange.InitialPhrase += " Entry will be in the downwind.";
                                            stepExchange.DisplayPhrase += " Entry will be in the downwind.";
                                        }
                                        else if (Math.Abs(((userHeading - Conversions.ToDouble(subFltLvl.Value)) % 360 + 540) % 360 - 180) < 110)
                                        {
                                            stepExchange.InitialPhrase += turnDir + " downwind entry.";
                                            stepExchange.DisplayPhrase += turnDir + " downwind entry.";
                                        }
                                        else
                                        {
                                            stepExchange.InitialPhrase += " You can expect a " + turnDir + " base entry if landing.";
                                            stepExchange.ResponsePhrase += " You can expect a " + turnDir + " base entry if landing.";
                                            stepExchange.DisplayPhrase += " You can expect a " + turnDir + " base entry if landing.";
                                            stepExchange.DisplayResponsePhrase += " You can expect a " + turnDir + " base entry if landing.";
                                        }
                                    }
                                    else if (Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DisplayRoute.Count > 1)
                                    {
                                        // There is a flight plan with more than one leg.
                                        int closedPatternEntryAltFt = calculateLevel();
                                        // The Count > 1 check above makes index 1 valid. The
                                        // second route entry's track is compared with the runway
                                        // heading to pick the side of the base entry.
                                        string clsedPatternEntryDir = Helper.GetTurnDirection(ATCMgr.AssignedRunway.RwyHeading, Convert.ToInt32(Data.DataMgr.ATCFltPlan.DisplayRoute[1].Track));

                                        stepExchange.InitialPhrase += " Fly pattern altitude " + SpeechGenerator.GenerateAltitudePhonetic(closedPatternEntryAltFt, TransitionAltitude, null, false) + ", report established for the " + clsedPatternEntryDir + " base entry.";
                                        stepExchange.ResponsePhrase += " Fly pattern altitude " + SpeechGenerator.GenerateAltitudePhonetic(closedPatternEntryAltFt, TransitionAltitude, null, false) + " until advised by Tower.";
                                        stepExchange.DisplayPhrase += " Fly pattern altitude " + SpeechGenerator.AltitudeDisplay(closedPatternEntryAltFt, TransitionAltitude, true) + ", report established for the " + clsedPatternEntryDir + " base entry.";
                                        stepExchange.DisplayResponsePhrase += " Fly pattern altitude " + SpeechGenerator.AltitudeDisplay(closedPatternEntryAltFt, TransitionAltitude, true) + " until advised by Tower.";

                                        stepExchange.ATCInfos.Add(new ATCInfo() { Title = "Rwy", Info = ATCMgr.AssignedRunway.Name, Type = ATCInfoType.Runway });
                                        stepExchange.ATCInfos.Add(new ATCInfo() { Title = "Pattern Alt", Info = closedPatternEntryAltFt.ToString(), Type = ATCInfoType.Pattern });
                                        stepExchange.ATCInfos.Add(new ATCInfo() { Title = "Pattern Dir", Info = clsedPatternEntryDir, Type = ATCInfoType.Pattern });
                                    }
                                    else
                                    {
                                        // Closed Pattern landing.
                                        stepExchange.InitialPhrase += " Set up for a " + ATCMgr.AssignedRunway.PatternDir + " closed traffic at " + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedRunway.PatternAltFt, TransitionFlightLevelAltitude, null, false) + ".";
                                        stepExchange.ResponsePhrase += " Set up for a " + ATCMgr.AssignedRunway.PatternDir + " closed traffic at " + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedRunway.PatternAltFt, TransitionFlightLevelAltitude, null, false) + ".";
                                        stepExchange.DisplayPhrase += " Set up for a " + ATCMgr.AssignedRunway.PatternDir + " closed traffic at " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedRunway.PatternAltFt, TransitionFlightLevelAltitude, true) + ".";
                                        stepExchange.DisplayResponsePhrase += " Set up for a " + ATCMgr.AssignedRunway.PatternDir + " closed traffic at " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedRunway.PatternAltFt, TransitionFlightLevelAltitude, true) + ".";
                                    }
                                }

                                // This check runs for every IFR step with a subject set, not only
                                // for closed-pattern requests, and it applies the override after
                                // the pattern text.
                                if (step.GetSubjectValue("OverridenMessage") != null)
                                {
                                    AddOverridenMessage(step);
                                }

                                // This merge is reached only when the earlier merge did not run,
                                // since that one sets the field to null. An exchange with empty
                                // initial text is skipped.
                                if (xpdrFreqExchange != null && !string.IsNullOrEmpty(xpdrFreqExchange.InitialPhrase))
                                {
                                    // We need to contact the Center controller to have the squawk assignemnt.

                                    stepExchange.InitialPhrase += xpdrFreqExchange.InitialPhrase;
                                    stepExchange.DisplayPhrase += xpdrFreqExchange.DisplayPhrase;
                                    stepExchange.ResponsePhrase += xpdrFreqExchange.ResponsePhrase;
                                    stepExchange.DisplayResponsePhrase += xpdrFreqExchange.DisplayResponsePhrase;

                                    xpdrFreqExchange = new SpeechExchange();
                                }
                                break;

                            case "Crosscountry":
                                // A VFR code is swapped for an assigned one first. A squawk
                                // instruction is issued only when the aircraft's code differs from
                                // the assigned code, or its transponder is in neither Active nor
                                // Alt mode.
                                if (ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
                                {
                                    ATCMgr.SetAssignedSquawkCode(true);
                                }

                                if (ATCMgr.AssignedSquawkCode != Data.DataMgr.userAcft.SquawkCode || !new XPDRMode[] { XPDRMode.Active, XPDRMode.Alt }.Contains(Data.DataMgr.userAcft.XPDRMode))
                                {
                                    var z = ATCMgr.SetAssignedSquawkCode(false);

                                    stepExchange.InitialPhrase += " squawk " + ATCMgr.SpokenAssignedSquawkCode;
                                    stepExchange.ResponsePhrase += " squawking " + ATCMgr.SpokenAssignedSquawkCode + ".";
                                    stepExchange.DisplayPhrase += " squawk " + ATCMgr.AssignedSquawkCode;
                                    stepExchange.DisplayResponsePhrase += " squawking " + ATCMgr.AssignedSquawkCode + ".";
                                }

                                // With a SID assigned, pattern instructions continue only when its
                                // active runway transition begins with a
                                // VM_HeadingToManualTransition leg. Otherwise the reply ends here.
                                // An empty leg list makes First throw, which the outer catch logs.
                                if (ATCMgr.AssignedSID != null)
                                {
                                    if (ATCMgr.AssignedSID.ActiveRunwayTransition == null || ATCMgr.AssignedSID.ActiveRunwayTransition.Legs.First().Type != ARINC424LegType.VM_HeadingToManualTransition)
                                        break;
                                }

                                // Tell the student what the pattern path should be as indicated by the flight plan.

                                int heading = 0;
                                string turnDirection = "";
                                // A missing flight plan or an empty route ends the reply with no
                                // pattern instructions.
                                if (Data.DataMgr.ATCFltPlan == null || Data.DataMgr.ATCFltPlan.DisplayRoute.Count <= 0)
                                    break;

                                int runwayBearing = ATCMgr.AssignedRunway.RwyHeading;
                                heading = Data.DataMgr.ATCFltPlan.DisplayLegs[0].TrackMagnetic;
                                turnDirection = Helper.GetTurnDirection(runwayBearing, heading);
                                // The heading is offset 30 degrees from the first display leg's
                                // magnetic track. A right turn subtracts 30, and adding 330 keeps
                                // the value non-negative; any other turn adds 30. Track 47 with a
                                // right turn gives 377 % 360 = 17. Track 47 with a left turn gives
                                // 77.
                                if (turnDirection.Trim().ToLower() == "right")
                                    heading = (heading + 330 /*360-30*/) % 360;
                                else
                                    heading = (heading + 30) % 360;
                                // Rounding is to the nearest 5. The 17 from the right-turn example
                                // gives 3.4, which rounds to 3, so heading 15; the 77 from the
                                // left-turn example gives 15.4, so heading 75. An integer divided
                                // by 5m never ends in .5, so midpoint rounding never matters. A
                                // value of 358 becomes 360 and is used as is.
                                heading = Convert.ToInt32(Math.Round(heading / 5m, 0) * 5);

                                int patternAlt = calculateLevel();

                                stepExchange.InitialPhrase += " Fly pattern altitude " + SpeechGenerator.GenerateAltitudePhonetic(patternAlt, TransitionAltitude, null, false) + " until advised by Tower.";
                                stepExchange.ResponsePhrase += " Fly pattern altitude " + SpeechGenerator.GenerateAltitudePhonetic(patternAlt, TransitionAltitude, null, false) + " until advised by Tower.";
                                stepExchange.DisplayPhrase += " Fly pattern altitude " + SpeechGenerator.AltitudeDisplay(patternAlt, TransitionAltitude, true) + " until advised by Tower.";
                                stepExchange.DisplayResponsePhrase += " Fly pattern altitude " + SpeechGenerator.AltitudeDisplay(patternAlt, TransitionAltitude, true) + " until advised by Tower.";

                                // Runway and altitude HUD items are added whether or not a
                                // crossfield heading follows.
                                stepExchange.ATCInfos.Add(HudATCItem.RunwayItem(ATCMgr.AssignedRunway));
                                stepExchange.ATCInfos.Add(HudATCItem.AltitudeItem(patternAlt));

                                // A turn of more than 30 degrees from the runway heading to the
                                // computed heading gets a crossfield departure with an explicit
                                // heading and a heading HUD item. A smaller turn gets the plain
                                // downwind wording.
                                if (Math.Abs(Data.Geo.TurnToBearingDegrees(ATCMgr.AssignedRunway.RwyHeading, heading)) > 30)
                                {
                                    stepExchange.InitialPhrase += " Cross Field right downwind departure, turn " + turnDirection + " heading " + SpeechGenerator.GenerateHeadingPhonetic(heading) + ", cross midfield.";
                                    stepExchange.ResponsePhrase += " ready right downwind, turn " + turnDirection + " heading " + SpeechGenerator.GenerateHeadingPhonetic(heading) + "  mid-field.";
                                    stepExchange.DisplayPhrase += " Cross Field right downwind departure, turn " + turnDirection + " heading " + SpeechGenerator.HeadingDisplay(heading) + ", cross midfield.";
                                    stepExchange.DisplayResponsePhrase += " ready right downwind, turn " + turnDirection + " heading " + SpeechGenerator.HeadingDisplay(heading) + ".";

                                    stepExchange.ATCInfos.Add(new ATCInfo() { Title = turnDirection, Info = heading.ToString(), Type = ATCInfoType.Heading });
                                }
                                else
                                {
                                    stepExchange.InitialPhrase += " Right downwind departure, Cross midfield.";
                                    stepExchange.ResponsePhrase += " Right downwind departure, Cross midfield.";
                                    stepExchange.DisplayPhrase += " Right downwind departure, Cross midfield.";
                                    stepExchange.DisplayResponsePhrase += " Right downwind departure, Cross midfield.";
                                }
                                break;

                            case "Left Traffic":
                                // The departure type starts as a left pattern and becomes right
                                // only when the runway's pattern direction is RIGHT, compared
                                // without regard to case.
                                ATCMgr.VFRDepartureType = VFRDepartureType.RemainInPattern_Left;

                                if (ATCMgr.AssignedRunway.PatternDir.ToUpper() == "RIGHT")
                                    ATCMgr.VFRDepartureType = VFRDepartureType.RemainInPattern_Right;

                                // Make sure to select the right direction based on spoken name
                                // ie, runway 11L will have exact same heading as 11R
                                if (ATCMgr.AssignedRunway.SpokenName.ToUpper().Contains("LEFT"))
                                    ATCMgr.AssignedRunway = Airport._Runways.Where(x => x.SpokenName.ToUpper().Contains("LEFT") && x.RwyHeading == ATCMgr.AssignedRunway.RwyHeading).FirstOrDefault() ?? ATCMgr.AssignedRunway;

                                // Remain in pattern option.

                                Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("CLEAR_PATTERN_GOODBYE");
                                // Recording CLEAR_PATTERN_GOODBYE and moving to LandingPattern
                                // replaces the ClearedForTakeoff state set at the top of this
                                // block.
                                Data.DataMgr.FltStateMgr.State = FlightState.LandingPattern;
                                // Flight following is offered here with the first flag true, while
                                // the IFR case passes false.
                                bool issueFF = DoFlightFollowing(ref stepExchange, true, false);

                                stepExchange.InitialPhrase += " you may remain in the pattern to the " + ATCMgr.AssignedRunway.PatternDir + ".";
                                stepExchange.ResponsePhrase += " you may remain in the pattern to the " + ATCMgr.AssignedRunway.PatternDir + ".";
                                stepExchange.DisplayPhrase += " you may remain in the pattern to the " + ATCMgr.AssignedRunway.PatternDir + ".";
                                stepExchange.DisplayResponsePhrase += " you may remain in the pattern to the " + ATCMgr.AssignedRunway.PatternDir + ".";

                                stepExchange.ATCInfos.Add(HudATCItem.RunwayItem(ATCMgr.AssignedRunway));
                                stepExchange.ATCInfos.Add(HudATCItem.PatternAltItem(ATCMgr.AssignedRunway.PatternAltFt));
                                stepExchange.ATCInfos.Add(HudATCItem.PatternDirItem(ATCMgr.AssignedRunway.PatternDir));

                                break;

                            default:
                                // An unrecognised intention replaces the initial and display
                                // phrases outright and returns. The response phrases built so far
                                // and the recorded CONTROLLED_FREQ trigger stay as they are.
                                stepExchange.InitialPhrase = " unable to handle the takeoff request.";
                                stepExchange.DisplayPhrase = " unable to handle the takeoff request.";
                                return;
                        }

                        // Every recognised intention ends here, so the ground and radar handling
                        // below never runs once tower has built a clearance.
                        return;
                    }
                }

                // Reached when the controller is not tower, or tower already recorded
                // CONTROLLED_FREQ. Ground, operations and clearance-ground controllers reply only
                // while no controller change is in progress. During a change the exchange is left
                // untouched.
                if (new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Operations, ATCCtlrType.Clr_Gnd }.Contains(ATC._Type))
                {
                    if (Channel.ControllerChanging == false)
                    {
                        if (Airport.ActiveDepartureRunway(FPType) != null)
                        {
                            // The aircraft must lie within 0.1 of the active departure runway, as
                            // PositionNearRunway measures it, for the request to be handed to
                            // tower.
                            if (Airport.ActiveDepartureRunway(FPType).PositionNearRunway(Data.DataMgr.userAcft.Position, 0.1))
                            {
                                // The user is in the near vicinity of the runway.  Assign tower controller.
                                if (ATCMgr.AssignTowerController(Airport))
                                {
                                    // A successful assignment hands the whole reply to
                                    // DoAssignedController for the newly assigned controller.
                                    DoAssignedController(ATCMgr.AssignedController, ref stepExchange, false, true);
                                    return;
                                }
                                else
                                {
                                    // A failed assignment ends the exchange with Phrases.Stop as
                                    // the pilot's response.
                                    stepExchange.InitialPhrase += " unable to assign tower controller.";
                                    stepExchange.ResponsePhrase = Phrases.Stop;
                                    stepExchange.DisplayPhrase += " unable to assign tower controller.";
                                    stepExchange.DisplayResponsePhrase = Phrases.Stop;
                                    return;
                                }
                            }
                        }

                        // With no active departure runway, or a plan that is neither activated nor
                        // delivered, the reply is the undefined pay-grade text. A missing plan
                        // gives the same reply.
                        if (Airport.ActiveDepartureRunway(FPType) == null || Data.DataMgr.ATCFltPlan == null || new FltPlanState[] { FltPlanState.Activated, FltPlanState.Delivered }.Contains(Data.DataMgr.ATCFltPlan.State) == false)
                        {
                            stepExchange.InitialPhrase += " my pay grade is still undefined.";
                            stepExchange.ResponsePhrase = "Roger.";
                            stepExchange.DisplayPhrase += " my pay grade is still undefined.";
                            stepExchange.DisplayResponsePhrase = "Roger.";
                            return;
                        }

                        // Reached only when an active departure runway exists and the plan is
                        // activated or delivered, but the aircraft is not near that runway.
                        stepExchange.InitialPhrase += " i am too far from the runway for tower to assign.";
                        stepExchange.ResponsePhrase = "Roger, standing by.";
                        stepExchange.DisplayPhrase += " i am too far from the runway for tower to assign.";
                        stepExchange.DisplayResponsePhrase = "Roger, standing by.";
                        return;

                    }
                }
                else if (new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Departure, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector }.Contains(ATC._Type))
                {
                    // Radar-type controllers get the request only when a step exists. A null step
                    // leaves the exchange unchanged.
                    if (step != null)
                        CenterControllerHandler(step, ref stepExchange);

                }
            }
            catch (Exception exc)
            {

                // Exceptions are logged and not rethrown. The caller receives whatever text was
                // appended before the failure, along with any trigger or state already recorded.
                slog.Error(exc, "SetInitialSpeechExchangeDynamicStates");
            }
        }
        #endregion
    }
}
