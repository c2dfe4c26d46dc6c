/*
 * Routes one recognized pilot utterance to the ATC reply builders. processATCResponse walks the
 * distinct subjects the speech layer found in a SpeechInteraction. For each one it weighs the
 * shared HandledCalls set, the InitialContactComplete flag, DispatchedCalls, whether the user
 * aircraft is on the ground and the current controller type, and picks at most one do… handler,
 * which adds its reply to the SpeechExchange passed by reference. Markers added to HandledCalls
 * during the loop stop later subjects in the same utterance from producing a second reply of the
 * same kind. Both are reset at the end and on the early hand-off returns.
 */
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using System;
using System.Collections.Concurrent;
using System.Linq;
using P2ADataLinq.P2AEnums;
using System.Windows.Threading;
using System.Windows;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        #region speech handler call

        /// <summary>
        /// si supplies the subjects and full text. se is passed by ref so each handler can append
        /// to the same InitialPhrase, DisplayPhrase and ATCInfos. Several subjects can each add a
        /// reply in one call, in the order they appear.
        /// </summary>
        private void processATCResponse(SpeechInteraction si, ref SpeechExchange se)
        {
            // Set only by the INITIALCONTACT work-order branch. It is checked after the switch so
            // that the foreach ends there, because a break inside the switch only leaves the
            // switch.
            bool bakoutAfterFourSync = false;

            // Distinct drops repeated subject entries by the subject type's own equality. Inside
            // the switches, continue skips to the next subject, because continue targets the
            // enclosing loop, while break only leaves the switch.
            foreach (var ps in si.Subjects.Distinct())
            {
                // A null name becomes an empty string, and Trim lets padded names still match. An
                // empty name matches no case, so nothing happens for it.
                string psname = ps.Name ?? "";
                switch (psname.Trim())
                {
                    case nameof(ValueCode.PAN_PAN):
                    case nameof(ValueCode.MAYDAY):
                        // PAN_PAN and MAYDAY both record the PAN_PAN marker, so only one of them
                        // is answered per utterance. The reply is also skipped when the aircraft
                        // is airborne or a FLIGHT_PLAN_CALLSIGN subject is present.
                        if (HandledCalls.Contains(nameof(ValueCode.PAN_PAN)) || !DataMgr.userAcft.OnGround || si.GetSubject(nameof(PhraseSubject.FLIGHT_PLAN_CALLSIGN)) != null)
                            continue;
                        ClearReadbacks();
                        HandledCalls.Add(nameof(ValueCode.PAN_PAN));
                        processMaydayPanPan(si, ref se);
                        break;

                    case nameof(ValueCode.TUNE_TO_ATIS):
                        // TUNE_TO_ATIS is tracked under the INITIAL_ATIS marker. Unlike most
                        // cases, readbacks are not cleared and the handler receives only si.
                        if (HandledCalls.Contains(nameof(PhraseSubject.INITIAL_ATIS)))
                            continue;
                        HandledCalls.Add(nameof(PhraseSubject.INITIAL_ATIS));
                        doInitialATIS(si);
                        break;

                    case nameof(PhraseSubject.PILOT_TO_ATC_PHRASE):
                        // INITIALCONTACT is marked before the guard, so later contact subjects in
                        // this utterance are suppressed even when this one is skipped.
                        // TAKEOFF_AF_ASSIGN is shared with FIRSTCONTACT and the STRAIGHT_IN and
                        // DIRECT point-outs, so at most one of them runs.
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        if (HandledCalls.Contains(nameof(ValueCode.TAKEOFF_AF_ASSIGN)) || DataMgr.userAcft.OnGround)
                            continue;
                        HandledCalls.Add(nameof(ValueCode.TAKEOFF_AF_ASSIGN));
                        ClearReadbacks();
                        doStraightInAF(si, ref se);
                        break;

                    case "POINTOUTREQUEST":
                        // Captured before the Add below puts INITIALCONTACT in the set. It records
                        // whether an earlier subject already made contact, and the REPORT case
                        // relies on it.
                        bool contactBeforePointOut = HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT));
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        if (HandledCalls.Contains(nameof(ValueCode.POINTOUT)))
                            continue;

                        // A point-out made away from a Tower-equivalent controller is not
                        // processed. The pilot is sent to Tower, then CTAF, then UNICOM, whichever
                        // can be assigned first. Each of these returns first resets
                        // HandledCalls and InitialContactComplete.
                        if (!ATC.IsEquivalentType(ATCCtlrType.Tower))
                        {
                            if (ATCMgr.AssignTowerController(Airport))
                            {
                                // The tower reply is built by appendControllerResponseInfo, and
                                // "Contact Tower" is then appended to both the spoken and the
                                // displayed phrase.
                                appendControllerResponseInfo(ATCMgr.AssignedController, ref se, false, true);
                                se.InitialPhrase += $" Contact Tower";
                                se.DisplayPhrase += $" Contact Tower";
                                se.ATCInfos.Add(ATCMgr.AssignedController);
                                HandledCalls.Clear();
                                InitialContactComplete = false;
                                return;
                            }
                            else if (ATCMgr.AssignController(ATCCtlrType.CTAF, Airport))
                            {
                                // The spoken phrase uses SpokenAssignedFreq and the display phrase
                                // uses FrequencyStr, so text-to-speech and the screen each get
                                // their own frequency form.
                                se.InitialPhrase += $" that's correct - Contact " + ATCMgr.AssignedController.SpokenTypeName + " at: " + ATCMgr.SpokenAssignedFreq + ".  Good Day.";
                                se.DisplayPhrase += $" that's correct - Contact " + ATCMgr.AssignedController.SpokenTypeName + " at: " + ATCMgr.AssignedController.FrequencyStr + ".  Good Day.";
                                se.ATCInfos.Add(ATCMgr.AssignedController);
                                HandledCalls.Clear();
                                InitialContactComplete = false;
                                return;
                            }
                            else if (ATCMgr.AssignController(ATCCtlrType.UNICOM, Airport))
                            {
                                se.InitialPhrase += $" that's correct - Contact " + ATCMgr.AssignedController.SpokenTypeName + " at: " + ATCMgr.SpokenAssignedFreq + ".  Good Day.";
                                se.DisplayPhrase += $" that's correct - Contact " + ATCMgr.AssignedController.SpokenTypeName + " at: " + ATCMgr.AssignedController.FrequencyStr + ".  Good Day.";
                                se.ATCInfos.Add(ATCMgr.AssignedController);
                            }
                            // Reached when neither CTAF nor UNICOM was assigned, or after a UNICOM
                            // hand-off. In the first case no phrase is appended, but the reset and
                            // return still happen.
                            HandledCalls.Clear();
                            InitialContactComplete = false;
                            return;
                        }

                        // Recorded only once a Tower-equivalent controller handles the point-out,
                        // so a second POINTOUTREQUEST subject hits the check above.
                        HandledCalls.Add(nameof(ValueCode.POINTOUT));
                        // The subject's Value picks the kind of point-out. A null or unlisted
                        // value matches nothing and falls through to the outer break.
                        var phrasevals = ps.Value ?? "";
                        switch (phrasevals)
                        {
                            case nameof(ValueCode.IFR_CLEARANCE):
                            case nameof(ValueCode.CLEARANCE):
                                // A continue here leaves both switches and moves to the next
                                // subject, skipping the outer break.
                                if (HandledCalls.Contains(nameof(ValueCode.IFR_CLEARANCE)))
                                    continue;
                                HandledCalls.Add(nameof(ValueCode.IFR_CLEARANCE));
                                ClearReadbacks();
                                doClearanceIFRRequest(si, ref se);
                                break;
                            case nameof(ValueCode.STRAIGHT_IN):
                            case nameof(ValueCode.DIRECT):
                                // Needs the aircraft airborne. An earlier straight-in, direct or
                                // first-contact reply in this utterance blocks it through
                                // TAKEOFF_AF_ASSIGN.
                                if (HandledCalls.Contains(nameof(ValueCode.TAKEOFF_AF_ASSIGN)) || DataMgr.userAcft.OnGround)
                                    continue;
                                HandledCalls.Add(nameof(ValueCode.TAKEOFF_AF_ASSIGN));
                                ClearReadbacks();
                                doStraightInAF(si, ref se);
                                break;
                            case nameof(ValueCode.TRAFFIC):
                                if (HandledCalls.Contains(nameof(ValueCode.TRAFFIC_POINTOUT)) || DataMgr.userAcft.OnGround)
                                    continue;
                                HandledCalls.Add(nameof(ValueCode.TRAFFIC_POINTOUT));
                                ClearReadbacks();
                                doPointOut(si, ref se);
                                break;
                            case nameof(ValueCode.ENROUTE):
                                // Also requires InitialContactComplete to be false. If an airborne
                                // INITIALCONTACT subject came earlier in the same utterance, it
                                // set the flag, so the en-route contact is skipped.
                                if (HandledCalls.Contains(nameof(ValueCode.ENROUTE_CONTACT)) || InitialContactComplete || DataMgr.userAcft.OnGround)
                                    continue;
                                HandledCalls.Add(nameof(ValueCode.ENROUTE_CONTACT));
                                ClearReadbacks();
                                InitialContactComplete = true;
                                doEnrouteContact(si, ref se);
                                break;
                            case nameof(ValueCode.REPORT):
                                // Uses the captured flag instead of HandledCalls, because the Add
                                // after the capture has already placed INITIALCONTACT there. For
                                // example, a lone POINTOUTREQUEST with value REPORT in flight
                                // still reaches doContactAFConf.
                                if (contactBeforePointOut || InitialContactComplete || DataMgr.userAcft.OnGround)
                                    continue;
                                HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                                ClearReadbacks();
                                InitialContactComplete = true;
                                doContactAFConf(si, ref se);
                                break;
                            case nameof(ValueCode.TAILHOOK):
                                // TAILHOOK uses the CARRIER marker and has no ground check.
                                if (HandledCalls.Contains(nameof(ValueCode.CARRIER)))
                                    continue;
                                ClearReadbacks();
                                HandledCalls.Add(nameof(ValueCode.CARRIER));
                                doCarrierReceived(si, ref se);
                                break;
                            case nameof(ValueCode.CANCELIFR):
                                // The TAKEOFF_TG_ASSIGN marker set here also blocks the
                                // non-takeoff branches of the tower-contact case and the
                                // UNICOM_PHRASES case later in the loop.
                                if (HandledCalls.Contains(nameof(ValueCode.TAKEOFF_TG_ASSIGN)) || DataMgr.userAcft.OnGround)
                                    continue;
                                HandledCalls.Add(nameof(ValueCode.TAKEOFF_TG_ASSIGN));
                                ClearReadbacks();
                                doIFRCancellation(si, ref se);
                                break;
                        }
                        break;

                    case nameof(ValueCode.CLEARANCE_REQUEST):
                        // Marks contact first, then answers the clearance request once per
                        // utterance, and only when airborne.
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        if (HandledCalls.Contains(nameof(ValueCode.CLEARANCE_REQUEST)) || DataMgr.userAcft.OnGround)
                            continue;
                        HandledCalls.Add(nameof(ValueCode.CLEARANCE_REQUEST));
                        ClearReadbacks();
                        doClearanceRFDRequest(si, ref se);
                        break;

                    case nameof(PhraseSubject.THANKYOU):
                        // Has no guard or marker, so it replies for each distinct THANKYOU
                        // subject.
                        doThankYou(si, ref se);
                        break;

                    case nameof(ValueCode.FIRSTCONTACT):
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        if (HandledCalls.Contains(nameof(ValueCode.TAKEOFF_AF_ASSIGN)) || DataMgr.userAcft.OnGround)
                            continue;
                        HandledCalls.Add(nameof(ValueCode.TAKEOFF_AF_ASSIGN));
                        ClearReadbacks();
                        doFirstContact(si, ref se);
                        break;

                    case nameof(PhraseSubject.PROBLEM_ACKNOWLEDGED):
                        // Answers only when nothing has been dispatched and no contact has been
                        // made yet in this utterance. It marks both contact markers so the YES
                        // path below cannot answer again.
                        if (DispatchedCalls.Count != 0 || InitialContactComplete || HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT)))
                            continue;
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        HandledCalls.Add(nameof(PhraseSubject.CALL_FREQ_CONTACT));
                        ClearReadbacks();
                        InitialContactComplete = true;
                        doContactAFConf(si, ref se);
                        break;

                    case nameof(PhraseSubject.INITIALCONTACT):
                        if (HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT)))
                            continue;

                        // Any one of these is enough: the aircraft is airborne, an EMERGENCY
                        // subject is present, or the controller counts as Center, Departure,
                        // Approach, Tower or FSS. On the ground with any other controller type,
                        // control passes to the work-order check.
                        if (!DataMgr.userAcft.OnGround ||
                            si.GetSubject(nameof(PhraseSubject.EMERGENCY)) != null ||
                            ATC.IsEquivalentType(ATCCtlrType.Center) ||
                            ATC.IsEquivalentType(ATCCtlrType.Departure) ||
                            ATC.IsEquivalentType(ATCCtlrType.Approach) ||
                            ATC.IsEquivalentType(ATCCtlrType.Tower) ||
                            ATC.IsEquivalentType(ATCCtlrType.FSS))
                        {
                            HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                            HandledCalls.Add(nameof(PhraseSubject.CALL_FREQ_CONTACT));
                            ClearReadbacks();
                            InitialContactComplete = true;
                            // A lowercase substring test on the full text, so "UNICOM" anywhere in
                            // the transmission selects the ready-for-takeoff reply instead of the
                            // contact confirmation.
                            if (si.FullText.ToLower().Contains("unicom"))
                            {
                                doReadyForTakeoffUNICOM(si, ref se);
                                break;
                            }
                            doContactAFConf(si, ref se);
                            break;
                        }

                        // Ground-only path with other controller types. It needs a
                        // TO_WORK_ORDER_FLIGHT subject, and after replying it ends all subject
                        // processing through the flag.
                        if (si.GetSubject(nameof(ValueCode.TO_WORK_ORDER_FLIGHT)) == null)
                            continue;
                        doFullFullfillmentResponse(si, ref se);
                        bakoutAfterFourSync = true;
                        break;

                    case nameof(PhraseSubject.CONTROLLER_NAME):
                    case nameof(PhraseSubject.YES):
                        // First contact path, taken when no YES call is pending in DispatchedCalls
                        // and contact is not complete. If a second YES or CONTROLLER_NAME subject
                        // follows in the same utterance, it meets the CALL_FREQ_CONTACT marker set
                        // here and is skipped.
                        if (!DispatchedCalls.ContainsKey(nameof(PhraseSubject.YES)) && !InitialContactComplete)
                        {
                            if (HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT)) || DataMgr.userAcft.OnGround)
                                continue;
                            HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                            HandledCalls.Add(nameof(PhraseSubject.CALL_FREQ_CONTACT));
                            ClearReadbacks();
                            InitialContactComplete = true;
                            doContactAFConf(si, ref se);
                            break;
                        }

                        // Frequency-contact reply, once per utterance and only when airborne.
                        if (HandledCalls.Contains(nameof(PhraseSubject.CALL_FREQ_CONTACT)) || DataMgr.userAcft.OnGround)
                            continue;
                        HandledCalls.Add(nameof(PhraseSubject.CALL_FREQ_CONTACT));
                        handleAtcCallFreqContact(si, ref se);
                        break;

                    case nameof(PhraseSubject.ATC_PHRASE):
                        // Has no guard, so every distinct ATC_PHRASE subject confirms contact,
                        // even after another case has already done so.
                        HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                        ClearReadbacks();
                        InitialContactComplete = true;
                        doContactAFConf(si, ref se);
                        break;

                    case nameof(PhraseSubject.NOTHING_RECEIVED):
                        doNothingReceived(si, ref se);
                        break;

                    case "TOWERCONTACTREQUEST":
                    case nameof(ValueCode.LAND_AND_HOLD_SHORT):
                        // Takeoff intent is read from a TAKEOFF_TG_ASSIGN subject or from
                        // "takeoff" in the lowercased text.
                        if (si.Subjects.Any(subj => subj.Name == nameof(PhraseSubject.TAKEOFF_TG_ASSIGN)) || si.FullText.ToLower().Contains("takeoff"))
                        {
                            HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                            if (HandledCalls.Contains("TOWERCONTACTREQUEST") || DataMgr.userAcft.OnGround)
                                continue;
                            HandledCalls.Add("TOWERCONTACTREQUEST");

                            // With an INITIAL subject and no TOWERCONTACTREQUEST subject in the
                            // utterance, the land-and-hold-short reply is used. PREF_DEPARTURE and
                            // ATISCOMPLETE are marked so later subjects skip those replies.
                            if (si.GetSubject(nameof(PhraseSubject.INITIAL)) != null && si.GetSubject("TOWERCONTACTREQUEST") == null)
                            {
                                ClearReadbacks();
                                HandledCalls.Add(nameof(ValueCode.PREF_DEPARTURE));
                                HandledCalls.Add(nameof(PhraseSubject.ATISCOMPLETE));
                                doLAHS(si, ref se);
                                break;
                            }

                            ClearReadbacks();
                            doReadyForTakeoffUNICOM(si, ref se);
                            break;
                        }

                        // Without takeoff intent, an airborne aircraft that has had no contact,
                        // point-out or touch-and-go reply and no FOURSYNC subject is treated as
                        // making initial contact.
                        if (!HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT)) &&
                            !HandledCalls.Contains(nameof(ValueCode.POINTOUT)) &&
                            !HandledCalls.Contains(nameof(ValueCode.TAKEOFF_TG_ASSIGN)) &&
                            si.GetSubject(nameof(ValueCode.FOURSYNC)) == null &&
                            !DataMgr.userAcft.OnGround)
                        {
                            HandledCalls.Add(nameof(PhraseSubject.INITIALCONTACT));
                            ClearReadbacks();
                            InitialContactComplete = true;
                            doContactAFConf(si, ref se);
                            break;
                        }

                        // Otherwise doLAHS runs at most once per utterance, and only with an
                        // INITIAL subject. FOURSYNC or POINTOUTREQUEST subjects, or an earlier
                        // point-out or touch-and-go reply, rule it out.
                        if (si.GetSubject(nameof(PhraseSubject.INITIAL)) == null ||
                            HandledCalls.Contains(nameof(ValueCode.PREF_DEPARTURE)) ||
                            HandledCalls.Contains(nameof(ValueCode.POINTOUT)) ||
                            HandledCalls.Contains(nameof(ValueCode.TAKEOFF_TG_ASSIGN)) ||
                            si.GetSubject(nameof(ValueCode.FOURSYNC)) != null ||
                            si.GetSubject("POINTOUTREQUEST") != null)
                            continue;

                        HandledCalls.Add(nameof(ValueCode.PREF_DEPARTURE));
                        ClearReadbacks();
                        doLAHS(si, ref se);
                        break;

                    case "REMAININGATIS":
                        // Answered once per utterance, with no ground-state check.
                        if (HandledCalls.Contains("REMAININGATIS"))
                            continue;
                        HandledCalls.Add("REMAININGATIS");
                        ClearReadbacks();
                        doRemainingATIS(si, ref se);
                        break;

                    case "GROUNDCONTACTREQUEST":
                        // The GROUNDCONTACTREQUEST subject is tracked under the GROUND_CONTACT
                        // marker.
                        if (HandledCalls.Contains(nameof(ValueCode.GROUND_CONTACT)))
                            continue;
                        HandledCalls.Add(nameof(ValueCode.GROUND_CONTACT));
                        ClearReadbacks();
                        doGroundContactRequest(si, ref se);
                        break;

                    case nameof(PhraseSubject.UNICOM_PHRASES):
                        // Runs only when no point-out, touch-and-go or contact reply has been
                        // recorded in this utterance. It adds no marker of its own.
                        if (!HandledCalls.Contains(nameof(ValueCode.POINTOUT)) &&
                            !HandledCalls.Contains(nameof(ValueCode.TAKEOFF_TG_ASSIGN)) &&
                            !HandledCalls.Contains(nameof(PhraseSubject.INITIALCONTACT)))
                        {
                            ClearReadbacks();
                            doIFRClearanceBP(si, ref se);
                        }
                        break;
                }
                // Clears the flag and stops the foreach, so no subject after the work-order
                // fulfillment reply is processed.
                if (bakoutAfterFourSync)
                {
                    bakoutAfterFourSync = false;
                    break;
                }
            }

            // The state is reset after each utterance, so the next call starts with nothing
            // handled. The early returns above perform the same reset themselves.
            HandledCalls.Clear();
            InitialContactComplete = false;
        }

        #endregion
    }
}
