/*
 * Turns one recognised pilot transmission into a controller reaction. RespondToPilot first settles
 * which interaction types (Request, Readback, Report, Information) the transmission represents,
 * using its text, the call sign found in it and the names of its recognised subjects. It then
 * fixes which controller answers, reading and writing the shared ATC field, the radio stack's
 * active controller and the active com channel, and may reassign controllers through ATCMgr. A
 * long chain of guards follows; each can end the call silently, with an alert sound, or with a
 * short canned reply that is spoken through Channel.speechMgr and published through
 * SpeechExchangeMgr. Transmissions that get through are checked against
 * GetValidControllerInteractions, reduced to one most likely type and handed to
 * PilotRequestResponse, PilotReadbackResponse, PilotReportResponse or DoInformationResponses,
 * whose phrase may then go to ReplaceLastPhrase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        // Responds to the pilot.
        public void RespondToPilot(SpeechInteraction SI)
        {
            // An empty transcript gets no reply, no log line and no change to shared state.
            if (string.IsNullOrEmpty(SI.FullText))
                return;

            // Subjects is rebuilt through DistinctBy keyed on Value and Name before anything else.
            // Every Subjects.Count test further down therefore counts the list as it stands after
            // this step.
            SI.Subjects = SI.Subjects.DistinctBy(s => s.Value, s => s.Name)
                .ToList();

            // The call sign is extracted from the trimmed text before full stops are removed on
            // the next line. The result is trimmed again and may be blank, in which case the
            // call-sign tests in the type rules below are skipped.
            var callSign = SI.FullText.Trim().ExtractCallSign(CallSignMgr.ValidCallSigns).Trim();
            // Removing full stops lets the EndsWith and StartsWith checks work when recognition
            // punctuates the end of a sentence; text ending in the call sign followed by "." would
            // not otherwise end with the call sign. The stripped text is written back to SI, so
            // every later Contains check and the call-sign-only comparison use it as well.
            SI.FullText = SI.FullText.Replace(".", "");

            // Types are inferred only when recognition supplied none. A single supplied type is
            // kept untouched, and two or more are narrowed to one in the else-if branch below.
            if (SI.InteractionTypes.Count == 0)
            {
                // With no call sign heard the call-sign rules are skipped, but the keyword rules
                // that follow still run.
                if (!string.IsNullOrWhiteSpace(callSign))
                {
                    // Check for readback to controller.
                    if (SI.FullText.Trim().EndsWith(callSign))
                    {
                        // A transmission ending in the call sign is the pattern of a pilot
                        // answering the controller. It counts as a Readback unless it holds a
                        // callSign subject and at most one other subject. For example, subjects
                        // {callSign} or {callSign, x} are treated as a bare Request instead.
                        if (SI.GetSubject("callSign") == null || SI.Subjects.Count > 2)
                            SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Readback);
                        else
                        {
                            SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Request);
                            // The empty "Type" subject marks the bare call as a request with no
                            // value, for later checks on subject names.
                            SI.Subjects.Add(new PhraseSubject("Type", ""));
                        }
                    }
                    else if (SI.FullText.Trim().StartsWith(callSign) || SI.FullText.Contains(callSign) && SI.GetSubjectNames().Contains("callSign"))
                    {
                        // Here && binds tighter than ||, so the branch runs when the text starts
                        // with the call sign, or when it merely contains it and a callSign subject
                        // was also recognised. A pilot-initiated call naming "to ground" or "to
                        // tower" is a Request. ContainsAny is passed true here, as at every other
                        // use below.
                        if (SI.FullText.ContainsAny(new List<string> { "to ground", "to tower" }, true))
                            SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Request);
                        else
                        {
                            // Anything else the pilot initiates is a Report. The returnTowerCall
                            // marker is added when there are at least two subjects and an approach
                            // word, or when "short final" appears, whatever the subject count.
                            SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Report);

                            // Add some reports as requests, mainly to tower.
                            if (SI.Subjects.Count >= 2 && SI.FullText.ContainsAny(new List<string> { "inbound", "long final", "final" }, true)
                                || SI.FullText.Contains("short final", StringComparison.OrdinalIgnoreCase))
                                SI.Subjects.Add(new PhraseSubject("returnTowerCall", ""));
                        }
                    }
                }

                // This keyword test runs whether or not the call-sign rules above already added a
                // type. A call-sign-led "to tower" call therefore ends up with Request in the list
                // twice.
                if (SI.FullText.Contains("to ground", StringComparison.OrdinalIgnoreCase) || SI.FullText.Contains("to tower", StringComparison.OrdinalIgnoreCase))
                    SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Request);
                else
                {
                    // The Report rule applies only while the list is still empty. Its else-if is
                    // reached whenever that whole condition fails, so words such as "roger" or
                    // "wilco" add Readback even next to a Report or Request added above.
                    if (SI.InteractionTypes.Count == 0 && (SI.FullText.Contains("radio check", StringComparison.OrdinalIgnoreCase) || SI.FullText.ContainsAny(new List<string>
                        { "inbound", "long final", "final" }, true) || SI.GetSubject("currentStatus") != null))
                    {
                        SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Report);
                    }
                    else if (SI.FullText.ContainsAny(new List<string> { "squawk", "wilco", "roger", "leaving" }, true))
                        SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Readback);
                }
            }
            else if (SI.InteractionTypes.Count > 1)
            {
                // Cant have too many interaction types at once so try and determine which is most likely...
                P2AEnums.SpeechInteractionType SIT = P2AEnums.SpeechInteractionType.None;

                // When several types arrive they are narrowed in this order. A Type subject
                // together with a Value subject wins as Request; then the call sign's position
                // decides; then Information, request words and readback evidence are tried in
                // turn. Names are matched by substring, so any subject whose name contains "Type"
                // or "Value" qualifies.
                if (SI.GetSubjectsWithNamecontaining("Type").Count > 0 && SI.GetSubjectsWithNamecontaining("Value").Count > 0)
                {
                    SIT = P2AEnums.SpeechInteractionType.Request;
                }
                else if (!string.IsNullOrWhiteSpace(callSign) && SI.FullText.Replace(".", "").Trim().EndsWith(callSign))
                {
                    // Check for readback to controller.
                    if (!SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                        SIT = P2AEnums.SpeechInteractionType.Readback;
                    else
                        SIT = P2AEnums.SpeechInteractionType.Information;
                }
                else if (!string.IsNullOrWhiteSpace(callSign)
                    && (SI.FullText.Replace(".", "").Trim().StartsWith(callSign) || SI.FullText.Contains(callSign) && SI.GetSubjectNames().Contains("callSign")))
                {
                    // A pilot-initiated call with an inbound word stays Information when
                    // Information is already among the candidate types.
                    if (SI.FullText.ContainsAny(new List<string> { "inbound", "inbnd", "short inbound" }, true)
                        && SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                    {
                        SIT = P2AEnums.SpeechInteractionType.Information;
                    }
                    else if (SI.GetSubject("currentStatus") != null ||
                        SI.GetSubject("returnTowerCall") != null && !SI.FullText.ContainsAny(new List<string>
                        {
                            "final",
                            "request"
                        }, true))
                    {
                        // Here && binds tighter than ||, so a currentStatus subject alone is
                        // enough for Report. Otherwise returnTowerCall is needed, with neither
                        // "final" nor "request" in the text.
                        SIT = P2AEnums.SpeechInteractionType.Report;
                    }
                    else if (SI.FullText.ContainsAny(new List<string>
                    {
                        "final",
                        "request",
                        "request full stop",
                        "request full-stop"
                    }, true))
                    {
                        // Request words only win after the status rules above. A "request" call
                        // with a currentStatus subject therefore still yields Report.
                        SIT = P2AEnums.SpeechInteractionType.Request;
                    }
                    else if ((SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Readback) || SI.FullText.Contains("holding north"))
                        && !SI.Subjects.Any(x => x.Name.Contains("Type") || x.Name.Contains("Value")))
                    {
                        // Readback needs either a Readback candidate or "holding north" in the
                        // text (a case-sensitive Contains). It also needs no subject whose name
                        // contains "Type" or "Value".
                        SIT = P2AEnums.SpeechInteractionType.Readback;
                    }
                    else
                    {
                        // Reports are most important so go here if no other path has been assigned.
                        SIT = P2AEnums.SpeechInteractionType.Report;
                    }
                }
                // Make sure information has priority over readback but is less important than a request.
                else if (SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                    SIT = P2AEnums.SpeechInteractionType.Information;
                else if (SI.FullText.ContainsAny(new List<string> { "final", "request", "request full stop", "request full-stop" }, true))
                    SIT = P2AEnums.SpeechInteractionType.Request;
                else
                {
                    // Only other choice is readback.
                    if (SI.GetSubject("currentInstruction") == null
                        && (SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Readback) || SI.FullText.Contains("holding north")))
                        SIT = P2AEnums.SpeechInteractionType.Readback;
                    else
                        SIT = P2AEnums.SpeechInteractionType.Report;
                }

                // The list is replaced by the single chosen type. The requestedComCtlrType rule
                // below may still append a Request after it.
                SI.InteractionTypes.Clear();
                SI.InteractionTypes.Add(SIT);
            }

            // Cover situation where request contains request to change controller.
            if (SI.GetSubject("requestedComCtlrType") != null)
                SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Request);

            // Only the first type is logged, and an empty name when no type was settled.
            Log.Info("Pilot interaction type: " + (SI.InteractionTypes.Count == 0 ? "" : Enum.GetName(typeof(P2AEnums.SpeechInteractionType), SI.InteractionTypes.First())));

            // Controller requests some kind of report / information from pilot, so tick this to auto respond.
            if (SI.GetSubject("informationRequested") != null)
            {
                // When the controller asked the pilot for information and the pilot's call is a
                // request, the requestReceived marker is added to the subjects.
                if (SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Request))
                    SI.Subjects.Add(new PhraseSubject("requestReceived", ""));
            }

            // A call sign not set by recognition is derived from the full text. It may still be
            // empty afterwards, which steers the "Say again" branches below.
            if (string.IsNullOrEmpty(SI.CallSign))
                SI.CallSign = CallSignMgr.SpokenCallSignFromPhrase(SI.FullText);

            // With no current controller, the radio stack's active com controller is adopted and
            // also stored on the active channel, so the channel and this controller agree. If
            // there is no active controller, or it has no name, an alert sound plays and the pilot
            // gets no reply.
            if (ATC == null || string.IsNullOrEmpty(ATC.Name))
            {
                // Use the last tuned controller on the current comstack.
                if (P2ASIM.radioStack.ActiveComCtlr != null)
                {
                    if (!string.IsNullOrEmpty(P2ASIM.radioStack.ActiveComCtlr.Name))
                    {
                        ATC = P2ASIM.radioStack.ActiveComCtlr;

                        if (ComChannelMgr.ActiveChannel != null)
                            ComChannelMgr.ActiveChannel.ATC = ATC;
                    }
                    else
                    {
                        // Something has gone very wrong so notify the pilot.
                        if (File.Exists(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName))
                            SoundMgr.PlaySystemSound(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName, (float)0.7);

                        // Stops before any controller-specific processing, because ATC is still
                        // unset here.
                        return;
                    }
                }
                else
                {
                    // Something has gone very wrong so notify the pilot.
                    if (File.Exists(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName))
                        SoundMgr.PlaySystemSound(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName, (float)0.7);

                    return;
                }
            }

            // CTAF and ATIS frequencies never answer. CTAF is matched on the exact type, while
            // ATIS and UNICOM are matched through IsEquivalentType.
            if (ATC._Type == P2AEnums.ATCCtlrType.CTAF)
                return;
            if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.ATIS))
                return;
            // A UNICOM controller answers only transmissions classed as Information.
            if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.UNICOM))
            {
                if (!SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                    return;
            }

            // See if user tuned a different controller since the RespondToPilot() was triggered.
            if (P2ASIM.radioStack.ActiveComCtlr != null)
            {
                // The frequency comparison catches a retune made after the transmission was
                // captured. The newly tuned controller then replaces both ATC and the active
                // channel's controller.
                if (ATC.Freq != P2ASIM.radioStack.ActiveComCtlr.Freq)
                {
                    ATC = P2ASIM.radioStack.ActiveComCtlr;
                    if (ComChannelMgr.ActiveChannel != null)
                        ComChannelMgr.ActiveChannel.ATC = ATC;
                }
            }

            // ControllerIsATIS is checked again after the possible retune above, since the newly
            // adopted controller may itself be an ATIS.
            if (ControllerIsATIS() || SI == null)
                return;

            // Change controller type if requested by the pilot.
            // This must happen before anything else to avoid identifying subjects against the wrong controller type.
            if (SI.GetSubject("requestedComCtlrType") != null)
            {
                // The subject value must be a numeric string. It is parsed as a long and cast to
                // the controller-type enum; a non-numeric value makes long.Parse throw a
                // FormatException.
                var requestedCtlrType = (P2AEnums.ATCCtlrType)long.Parse(SI.GetSubjectValue("requestedComCtlrType"));
                var requestType = SI.GetSubjectValue("callSign");

                // Change controller if not currently talking to the requested controller type.
                if (!ATC.IsEquivalentType(requestedCtlrType))
                {
                    // A switch needs the current controller's airport. The first controller there
                    // whose type equals the requested type exactly is used; when none exists, the
                    // current controller stays.
                    if (ATC.Airport != null)
                    {
                        var requestedCtlr = ATC.Airport.Controllers.Where(
                                c => c._Type == requestedCtlrType)
                            .FirstOrDefault();

                        if(requestedCtlr != null)
                        {
                            // ATCMgr is given the new controller before the ATC field is updated.
                            // Both then refer to the same controller object for the rest of this
                            // call.
                            ATCMgr.AssignController(requestedCtlr);
                            ATC = requestedCtlr;
                        }
                    }
                }
            }

            // Without a P2A connection, an alert sound plays and the current controller's voice
            // tells the pilot how to connect. Nothing else happens.
            if (!P2ASIM.IsConnected)
            {
                // The alert path is built by plain string concatenation, so SoundDirectory has to
                // end with a directory separator for the file to be found. A missing file skips
                // only the sound.
                if (File.Exists(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName))
                    SoundMgr.PlaySystemSound(SoundMgr.SoundDirectory + @"sound\" + SoundMgr.AlertMsgFileName, (float)0.7);

                Channel.speechMgr.SpeakPhrase("Not connected to P2A, please use the SimVars command to connect.", ATC.Voice);
                return;
            }

            // Ignore a call that contains nothing but the call sign.
            if (!string.IsNullOrEmpty(SI.CallSign))
            {
                // A transmission made of nothing but the call sign is ignored. For example,
                // FullText "november one two" with CallSign "november one two" returns here.
                if ((SI.FullText.Replace(".", "").Trim() ?? "") == (SI.CallSign.Trim() ?? ""))
                    return;
            }

            // A frequency of zero triggers InitSpeechSynth before the first reply is built.
            if (ATC.Freq == 0)
                InitSpeechSynth();

            // The user aircraft's call sign is passed only when a spoken call sign exists;
            // otherwise both call-sign arguments are empty strings. Replies below either append to
            // or overwrite this object's InitialPhrase and DisplayPhrase.
            var speech = new SpeechExchange(ATC,
                SpeechExchangeType.None,
                SI.CallSign == null ? "" : DataMgr.userAcft.CallSign,
                SI.CallSign ?? "",
                "",
                true);

            // A transmission with no subjects ends here without a reply. Every canned reply below
            // therefore requires at least one recognised subject.
            if (SI.Subjects.Count == 0)
                return;

            // Sanity check to make sure we are talking to the right controller.
            // This is needed if dealing with FSS, we need correct positon to support BASE FLIGHT COMMS.
            if (DataMgr.userAcft.OnGround)
            {
                // The position check applies only on the ground, and only to airport-bound
                // controllers other than Center.
                if (ATC.Airport != null)
                {
                    if (ATC._Type != P2AEnums.ATCCtlrType.Center)
                    {
                        Airport nearestArpt = DataMgr.userAcft.NearestAirport;
                        // Without a nearest airport, a modal message box blocks until it is
                        // dismissed, and no reply follows.
                        if (nearestArpt == null)
                        {
                            MessageBox.Show("Unable to locate nearest airport. P2ATC will not be able to find nearby airports, unless you connect to P2ATC or MSFS and come to a stationary position on the ground. Without this P2ATC is unlikely to function correctly.", ":-(", MessageBoxButton.OK);
                            return;
                        }


                        if (ATC._Type != P2AEnums.ATCCtlrType.Center)
                        {
                            // Null ICAO codes compare as empty strings. When the controller's
                            // airport owns the nearest runway, that airport replaces nearestArpt
                            // before the FSS test that follows.
                            if ((nearestArpt.IcaoCode ?? "") != (ATC.Airport.IcaoCode ?? ""))
                            {
                                if (ATC.Airport.IcaoCode == DataMgr.userAcft.NearestRunway()._Airport.IcaoCode)
                                    nearestArpt = DataMgr.userAcft.NearestRunway()._Airport;

                                // Non-FSS controllers always continue. An FSS controller continues
                                // only when nearestArpt has FSS controllers.
                                if (ATC._Type != P2AEnums.ATCCtlrType.FSS || nearestArpt.FSSControllers.Count > 0)
                                {
                                    // Here && binds tighter than ||. The pilot is redirected when
                                    // no information was requested, or when an active flight plan
                                    // (state above Closed, with a departure airport) lists the
                                    // controller's airport as neither its departure nor its
                                    // destination.
                                    if (SI.GetSubject("informationRequested") == null
                                        || DataMgr.ATCFltPlan != null
                                        && DataMgr.ATCFltPlan.State > P2AEnums.FltPlanState.Closed
                                        && DataMgr.ATCFltPlan.DepartureAirport != null
                                        && ATC.Airport.IcaoCode != DataMgr.ATCFltPlan.DepartureAirport.IcaoCode
                                        && ATC.Airport.IcaoCode != DataMgr.ATCFltPlan.DestinationAirportICAO)
                                    {
                                        // Prepare to tune to flight service station location for information request.
                                        speech.InitialPhrase = $"Not at {ATC.SpokenName} on {ATC.SpokenFrequency} try nearest flight service station!";
                                        // The spoken text uses the spoken frequency and the
                                        // displayed text uses the formatted frequency string. The
                                        // phrase is spoken and published as ATCSpeaking, and
                                        // processing stops.
                                        speech.DisplayPhrase = $"Not at {ATC.SpokenName} on {ATC.FrequencyStr} try nearest flight service station!";
                                        Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                                        SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // FSS are informational so give them VFR flight plan and dont transition to DepartureVFR state.
            if (!ATCMgr.InfoActsAsTower && ATC.IsInfo || ATC.IsFSS && !ATCMgr.FSSActsAsTower)
            {
                // Info or FSS controllers not configured to act as tower end the call here when
                // the requested controller type is Info. The pattern match succeeds only for a
                // non-null value, which is parsed as a double and compared with the enum value.
                if (SI.GetSubjectValue("requestedComCtlrType") is string ComCtlrType)
                {
                    if (double.Parse(ComCtlrType) == (double)P2AEnums.ATCCtlrType.Info)
                    {
                        // Only transition to DepartureVFR when its a departure flight plan.
                        if (!string.IsNullOrEmpty(SI.GetSubjectValue("plan")))
                            DataMgr.FltStateMgr.State = P2AEnums.FlightState.DepartureVFR;

                        // An Info request ends with no spoken reply. The only possible change is
                        // to the flight state, which becomes DepartureVFR when a "plan" subject
                        // has a value.
                        return;
                    }
                }
            }


            // Handle pilot requests when readbacks required
            if (SI.InteractionTypes.Count == 0)
            {
                // A call that still has no type is treated as a readback when lastPhraseSpoken
                // holds entries. The readback handling further down then applies.
                if (lastPhraseSpoken.Count > 0)
                {
                    SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Readback);
                }
                else
                {
                    // A call sign that is present but fails CallSignIsValid leaves this block with
                    // no type and no reply. A missing call sign gets "Say again".
                    if (!string.IsNullOrEmpty(SI.CallSign))
                    {
                        if (CallSignMgr.CallSignIsValid(SI.CallSign))
                        {
                            // Handle pilot position reports to slot into ATC processes and expected events.
                            if ((SI.GetSubject("lastName") != null && SI.GetSubject("currentStatus") == null)
                                || (SI.Subjects.Count == 1 && (SI.GetSubject("todsEstimateForArrival") != null || SI.GetSubject("requestedEntry") != null)))
                            {
                                // These position reports are published as PilotSpeaking for other
                                // parts of the ATC flow and get no spoken reply.
                                SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.PilotSpeaking);
                                return;
                            }

                            if (SI.GetSubject("currentStatus") != null)
                            {
                                // A currentStatus report is answered by telling the pilot to wait,
                                // followed by the controller's spoken name. An Information
                                // controller at a European airport says "espera"; any other says
                                // HOLD SHORT.
                                if (Airport != null && Airport.IsEuropeAirport && ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Information))
                                {
                                    speech.InitialPhrase += $", espera, {ATC.SpokenName}";
                                    speech.DisplayPhrase += $", espera, {ATC.SpokenName}";
                                }
                                else
                                {
                                    speech.InitialPhrase += $", HOLD SHORT, {ATC.SpokenName}";
                                    speech.DisplayPhrase += $", HOLD SHORT, {ATC.SpokenName}";
                                    Log.Info("Instructing pilot to hold short");
                                }

                                // As in every canned reply in this method, the phrase is spoken,
                                // then published, and the method returns.
                                Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                                SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                return;
                            }

                            // Weather-related subjects end the call silently, as does any subject
                            // whose name contains currentPosition.
                            if (SI.GetSubject("currentMoodWX") != null || SI.GetSubject("requestedWeather") != null)
                                return;

                            if (SI.Subjects.Any(x => x.Name.Contains("currentPosition")))
                                return;
                            else
                            {
                                if (SI.InteractionTypes.Count == 0)
                                {
                                    if (SI.Subjects.Count == 0)
                                        return;
                                }

                                // Anything else with a valid call sign gets "standing by".
                                speech.InitialPhrase += ", standing by.";
                                speech.DisplayPhrase += ", standing by.";
                                Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                                SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // With no call sign at all, the pilot is asked to repeat the call.
                        speech.InitialPhrase = $"Say again, " + ATC.SpokenName + ".";
                        speech.DisplayPhrase = $"Say again, " + ATC.SpokenName + ".";
                        Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                        SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                        return;
                    }
                }
            }

            // It was decided to respond to every phrase intentionally directed or not, to the controller.
            // A case was included in the response to give an appropriate statement in the event a phrase was not serviced.
            if (!SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
            {
                // The readback checks apply only when Information is absent. The call sign is
                // upper-cased before validation here, unlike the checks above.
                if (SI.InteractionTypes.Any(x => x == P2AEnums.SpeechInteractionType.Readback))
                {
                    if (string.IsNullOrEmpty(SI.CallSign) || !CallSignMgr.CallSignIsValid(SI.CallSign.ToUpper()))
                    {
                        // When a callSign subject was recognised but the call sign is not valid,
                        // the method returns silently. Without such a subject, the pilot is asked
                        // to say again first.
                        if ((SI.GetSubject("callSign") == null))
                        {
                            speech.InitialPhrase = $"Say again, " + ATC.SpokenName + ".";
                            speech.DisplayPhrase = $"Say again, " + ATC.SpokenName + ".";
                            Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                            SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                        }

                        return;
                    }
                    else
                    {
                        if (SI.Subjects.Count == 0)
                        {
                            // A valid readback with an empty subject list is confirmed as correct.
                            speech.InitialPhrase += $", readback correct.";
                            speech.DisplayPhrase += $", readback correct.";
                            Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                            SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                            return;
                        }
                    }
                }
            }

            // Main controller interaction processing.
            if (SI.InteractionTypes.Count > 0)
            {
                // A lone callSign subject skips all processing below, so the method ends without a
                // reply. A single subject with any other name continues.
                if ((SI.Subjects.Count > 1 || SI.GetSubject("callSign") == null))
                {
                    // Handle pilot position reports to slot into ATC processes and expected events for non-ATC prompted scenarios.
                    if (SI.GetSubject("usersPosition") != null || SI.GetSubject("todsEstimate") != null)
                    {
                        // Position and descent-estimate reports are published as PilotSpeaking and
                        // get no controller reply from this method.
                        SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.PilotSpeaking);
                    }
                    else
                    {
                        // The flag records that the clearance-number rule below matched. A match
                        // also skips the flight-level rule.
                        bool clearanceNumHandled = false;

                        // Try and identify the requesting aircraft from clearance number eg. 21 is handled below as incorrectly structured speech.
                        if (SI.Subjects.Count < 5)
                        {
                            if (SI.Subjects.Any(x => x.Name == "currentInstruction"))
                            {
                                if (SI.Subjects.Any(x => x.Name == "clearanceNum"))
                                {
                                    // When a callSign subject is present, or there are exactly two
                                    // subjects, the first currentInstruction subject is renamed
                                    // callSign. For example, {currentInstruction, clearanceNum}
                                    // becomes {callSign, clearanceNum}. The flag is set even when
                                    // no renaming happens.
                                    if (SI.Subjects.Any(x => x.Name == "callSign") || SI.Subjects.Count == 2)
                                        SI.Subjects.Where(x => x.Name == "currentInstruction").FirstOrDefault().Name = "callSign";

                                    clearanceNumHandled = true;
                                }
                            }
                        }

                        // Handle request call sign only (no command)
                        if (!clearanceNumHandled && SI.Subjects.Count < 4)
                        {
                            if (SI.Subjects.Any(x => x.Name == "currentStatus"))
                            {
                                if (SI.FullText.ToLower().Contains("flight level"))
                                {
                                    // Trace: "alpha flight level three five zero", lower-cased and
                                    // with "flight level" removed, splits into alpha, three, five
                                    // and zero. IndexOf("flight") then returns -1 unless another
                                    // "flight" remains, so Skip(0) keeps every word and the joined
                                    // value is "alpha three five zero".
                                    List<string> wordList = SI.FullText.ToLower().Replace("flight level", "", StringComparison.OrdinalIgnoreCase).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    wordList.ForEach(w => Log.Info(w));
                                    List<string> values = wordList.Skip(wordList.IndexOf("flight") + 1).ToList();
                                    int flightLevel = Data.SpeechGenerator.SpokenAltitudeToInteger(string.Join(" ", values).Replace(".", ""));
                                    // The first subject in the list is renamed callSign and given
                                    // that joined value, whatever its previous name.
                                    SI.Subjects[0].Name = "callSign";
                                    SI.Subjects[0].Value = string.Join(" ", values).Replace(".", "");
                                }
                            }
                        }

                        // Cater for request while at same position as destination.
                        if (SI.Subjects.Count == 2)
                        {
                            // Two subjects, lastName and currentStatus, with request wording get a
                            // requestedEntry marker, which raises the count to three.
                            if (SI.GetSubject("lastName") != null)
                            {
                                if (SI.GetSubject("currentStatus") != null)
                                {
                                    if (SI.FullText.ContainsAny(new List<string> { "request", "request full stop", "request full-stop" }, true))
                                    {
                                        SI.Subjects.Add(new PhraseSubject("requestedEntry", ""));
                                    }
                                }
                            }
                        }

                        // Handle some common ATC followon responses.
                        if (SI.GetSubjectNames().Contains("askName"))
                        {
                            // Follow-up answers to the controller's askName and departureMode
                            // subjects are copied into new callSign subjects carrying the same
                            // value.
                            SI.Subjects.Add(new PhraseSubject("callSign", SI.GetSubjectValue("askName")));
                        }

                        if (SI.GetSubject("departureMode") != null)
                        {
                            SI.Subjects.Add(new PhraseSubject("callSign", SI.GetSubjectValue("departureMode")));
                        }

                        if (SI.GetSubject("touchAndGo") != null)
                        {
                            // A touchAndGo value of "transit", compared case-insensitively, adds
                            // the landingCompleted marker.
                            if (SI.GetSubject("touchAndGo").Value.ToLower() == "transit")
                            {
                                SI.Subjects.Add(new PhraseSubject("landingCompleted", ""));
                            }
                        }

                        // Must force an interactionType in absence of choice for identified intersction sets with valid controller types people.
                        var validCtrlInteractions = GetValidControllerInteractions(ATC._Type, SI.InteractionTypes, SI.Subjects);
                        // A null or empty result means no known interaction fits this controller
                        // type, interaction types and subjects. The subject names are logged
                        // before the fallbacks that follow.
                        if (validCtrlInteractions == null || validCtrlInteractions.Count == 0)
                        {
                            // Its possible that a pilot response cannot be validated so no point continuing.
                            Log.Info($"Unable to validate this request in the current context, {(SI.Subjects.Count > 0 ? string.Join(" ", SI.GetSubjectNames()) : "")}");

                            // Its possible this is tower trying to downgrade an existing instruction ie ask_lineup_number request but callsign mentioned.
                            if (SI.Subjects.Any(x => x.Name == "lineupNum"))
                            {
                                // This applies only to controllers not equivalent to Tower, with
                                // the InfoActsAsTower setting passed to the comparison. When
                                // askLineupNum has a value naming a runway other than the assigned
                                // one, the lineupNum subjects are swapped for positionAndHold. The
                                // method stops either way.
                                if (!ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Tower, AppSettings.InfoActsAsTower))
                                {
                                    var lineupNum = SI.GetSubjectValue("askLineupNum");
                                    if (!string.IsNullOrEmpty(lineupNum))
                                    {
                                        // Tower is actually issuing another clearance with a downgraded runway lineup (with callsign), so replace lineupNum with positionAndHold.
                                        if (Data.SpeechGenerator.SpokenRunwayToRunwayName(lineupNum, true) != ATCMgr.AssignedRunway.Name)
                                        {
                                            SI.RemoveAllSubjects("lineupNum");
                                            SI.Subjects.Add(new PhraseSubject() { Name = "positionAndHold" });
                                        }
                                    }

                                    return;
                                }
                            }

                            // Stops whenever a lastName subject is present, and also when neither
                            // lastName nor callSign is. Only interactions with a callSign and no
                            // lastName go further.
                            if (SI.GetSubject("lastName") != null || (SI.GetSubject("lastName") == null && SI.GetSubject("callSign") == null))
                                return;

                            if (SI.GetSubject("lastName") != null && SI.GetSubject("currentStatus") != null)
                            {
                                if (SI.FullText.ToLower().Contains("request") || (SI.Subjects.Count == 2 && SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Request)))
                                {
                                    speech.Type = SpeechExchangeType.InitialContact;
                                    if (Airport != null && Airport.IsEuropeAirport && ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Information))
                                    {
                                        speech.InitialPhrase += $", espera, {ATC.SpokenName}";
                                        speech.DisplayPhrase += $", espera, {ATC.SpokenName}";
                                    }
                                    else
                                    {
                                        Log.Info("Instructing pilot to standby and wait for instruction");
                                        speech.InitialPhrase += $", Standby for Instructions, {ATC.SpokenName} on {ATC.SpokenFrequency}.";
                                        speech.DisplayPhrase += $", Standby for Instructions, {ATC.SpokenName} on {ATC.FrequencyStr}.";
                                    }

                                    SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                    Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                                    return;
                                }
                                else
                                {
                                    // This pilot communique contains some instruction so pass to ATC to deal with.
                                    SI.Subjects.Add(new PhraseSubject("returnTowerCall", ""));
                                    SI.InteractionTypes.Clear();
                                    SI.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Report);
                                }
                            }
                        }
                        else if (!validCtrlInteractions.Any(InteractionMatchesController))
                        {
                            // Handle best guess action for weird unhandlable interaction sets.
                            if (!validCtrlInteractions.Any(x => x.AllCtlrs))
                            {
                                // When no valid interaction matches this controller and none is
                                // open to all controllers, a controller type is picked. The list
                                // is non-empty here and its first entry is not AllCtlrs, so the
                                // choice is that entry's first CtlrTypes value. Arrival estimates
                                // skip this step.
                                if (SI.GetSubject("todsEstimateForArrival") == null)
                                {
                                    P2AEnums.ATCCtlrType ctlrType = validCtrlInteractions.Count == 0 || validCtrlInteractions.First().AllCtlrs
                                        ? ATC._Type
                                        : validCtrlInteractions.First().CtlrTypes.First();

                                    // If ATCMgr cannot assign that controller at this airport, the
                                    // pilot is told to stand by. On success, the ATC field is not
                                    // changed here.
                                    if (!ATCMgr.AssignController(ctlrType, Airport))
                                    {
                                        speech.InitialPhrase += $", Standby, {ATC.SpokenName} on {ATC.SpokenFrequency}.";
                                        speech.DisplayPhrase += $", Standby, {ATC.SpokenName} on {ATC.FrequencyStr}.";
                                        Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, ATC.Voice);
                                        SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                        return;
                                    }
                                }
                            }
                        }

                        // Clear list which contains previous interactions to validate responses.
                        // Readbacks created in spoken interactions exception will load this list for additional controller checks below.
                        HandledCalls.Clear();

                        // HandledCalls was emptied just above, so the handlers below start without
                        // any earlier calls recorded in it.
                        if (ATC != null)
                        {
                            P2AEnums.SpeechInteractionType mostLikelyInteractionType = P2AEnums.SpeechInteractionType.None;

                            // In the case where there is no call sign it is most likely a readback for an information response ...
                            if (string.IsNullOrEmpty(SI.CallSign) && SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                            {
                                // A call with no call sign but with Information goes straight to
                                // the information handler. It skips the controller-change checks
                                // and the call-sign prefix added below.
                                DoInformationResponses(SI, ref speech);
                            }
                            // It is possible the controller couldnt work out what to do with the pilot communique, try and eliminate some problems.
                            else if (SI.InteractionTypes.Count > 0)
                            {
                                // Information wins whenever it is present. Otherwise the types are
                                // sorted by enum value; clearanceNum or entryPosition without a
                                // Request makes the call a Readback, and anything else takes the
                                // type with the largest underlying value.
                                mostLikelyInteractionType = P2AEnums.SpeechInteractionType.Information;
                                if (!SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Information))
                                {
                                    SI.InteractionTypes.Sort();
                                    if ((SI.GetSubject("clearanceNum") != null || SI.GetSubject("entryPosition") != null)
                                        && !SI.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Request))
                                    {
                                        mostLikelyInteractionType = P2AEnums.SpeechInteractionType.Readback;
                                    }
                                    else
                                    {
                                        // Now make a best guess.
                                        mostLikelyInteractionType = SI.InteractionTypes.Last();
                                    }
                                }

                                // A controller change that has started but not finished is
                                // resolved here. If the radio is now on the assigned frequency,
                                // the change is marked complete. Otherwise, non-readback calls may
                                // replay the last instruction so the pilot can read it back, or,
                                // when they carry an exitInstruction, go to
                                // RespondToControllerChangeRequest.
                                if (Channel.ControllerChanging)
                                {
                                    if (!Channel.ControllerChanged)
                                    {
                                        // Receiver had been retuned between the trigger of respond to pilot and this point.
                                        // If this occurs then the user most likely went part way through a voice exchange and left it.
                                        // Now check to see if receiver switched to correct ATC frequency.
                                        // If not then move on to end where the pilot request / response will be ignored.
                                        if (ATCMgr.AssignedFreqInt == P2ASIM.radioStack.ActiveComCtlr.FreqInt)
                                        {
                                            //If so then go to frequency change method and reset pilot voice exchange time.
                                            Channel.ControllerChanged = true;
                                            Channel.ControllerChanging = false;
                                        }
                                        else
                                        {
                                            // Pilot replies need special treatment so make a speech exchange to ATC immediately when tuned accidentally to the wrong ctlr.
                                            if (mostLikelyInteractionType != P2AEnums.SpeechInteractionType.Readback)
                                            {
                                                if (SI.GetSubject("affirmative") == null && SI.GetSubject("exitInstruction") == null)
                                                {
                                                    // Replaying needs a stored transmission for the
                                                    // user's call sign and at least one readback phrase.
                                                    // The first phrase is spoken in the voice of the
                                                    // active channel's controller, which may differ from
                                                    // the ATC field.
                                                    if (Channel.speechMgr.LastTransmissions.ContainsKey(DataMgr.userAcft.CallSign) && Channel.speechMgr.ReadbackPhrases.Count > 0)
                                                    {
                                                        // Replay last instructions so pilot can read it back to ATC.
                                                        speech.InitialPhrase = Channel.speechMgr.ReadbackPhrases[0];
                                                        speech.DisplayPhrase = Channel.speechMgr.ReadbackPhrases[0];
                                                        Channel.speechMgr.SpeakPhrase(speech.InitialPhrase, Channel.ATC.Voice);
                                                        SpeechExchangeMgr.PublishPhrase(speech, SpeechExchangeEventType.ATCSpeaking);
                                                        return;
                                                    }
                                                }
                                                else if (mostLikelyInteractionType == P2AEnums.SpeechInteractionType.Request)
                                                {
                                                    // This branch is reached when affirmative or
                                                    // exitInstruction was recognised. Only a Request
                                                    // carrying exitInstruction is handled, and the
                                                    // changing flag is cleared before the answer.
                                                    if (SI.GetSubject("exitInstruction") != null)
                                                    {
                                                        Channel.ControllerChanging = false;
                                                        RespondToControllerChangeRequest(SI, ref speech);
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Include pilots callsign in ATC response for reference.
                                speech.InitialPhrase = DataMgr.userAcft.SpokenCallSign + ", ";
                                // Any phrase built earlier is discarded. Handlers receive the
                                // exchange by ref and extend this call-sign prefix, and
                                // DisplayPhrase starts out identical to InitialPhrase.
                                speech.DisplayPhrase = speech.InitialPhrase;

                                // A type with no case here leaves only the call-sign prefix in the
                                // phrase.
                                switch (mostLikelyInteractionType)
                                {
                                    case P2AEnums.SpeechInteractionType.Request:
                                        PilotRequestResponse(SI, ref speech);
                                        break;
                                    case P2AEnums.SpeechInteractionType.Readback:
                                        PilotReadbackResponse(SI, ref speech);
                                        break;
                                    case P2AEnums.SpeechInteractionType.Report:
                                        PilotReportResponse(SI, ref speech);
                                        break;
                                    case P2AEnums.SpeechInteractionType.Information:
                                        DoInformationResponses(SI, ref speech);
                                        break;
                                }
                            }

                            // Handle responses that have a valid requests only ie not just a statement.
                            // This is were the controller doesnt say the call-sign or says something but doesnt use a valid call-sign.
                            if (!CallSignMgr.CallSignIsValid(speech.InitialPhrase.Trim()))
                            {
                                // The last-phrase replacement runs only when the built phrase is
                                // not itself a valid call sign and is longer than two characters.
                                if (speech.InitialPhrase.Length > 2)
                                {
                                    string _initialPhrase = speech.InitialPhrase.TrimEnd(false);
                                    string _displayPhrase = speech.DisplayPhrase.TrimEnd(false);
                                    string _responsePhrase = speech.ResponsePhrase.TrimEnd(false);
                                    string _displayResponsePhrase = speech.DisplayResponsePhrase.TrimEnd(false);

                                    // "again" is matched case-sensitively. When it is present,
                                    // false is passed to ReplaceLastPhrase; any other text passes
                                    // true.
                                    if (SI.FullText.Contains("again"))
                                    {
                                        ReplaceLastPhrase(ref speech, false);
                                    }
                                    else
                                    {
                                        ReplaceLastPhrase(ref speech, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
