/*
 * Checks an aircraft's spoken readback of an assigned frequency or transponder code against what
 * the controller expects. Depending on the result, it settles a pending readback error, publishes
 * a correction, or extends the reply in the SpeechExchange that is passed by reference. The checks
 * share the partial class's state: _expectedReadback holds the controller's values,
 * _readbackErrors holds fields still awaiting a correct readback, and the flags
 * _readingBackFlightPlan and _correctingReadback choose between finishing a readback sequence and
 * composing an ordinary reply. Once a correct readback leaves _readbackErrors empty, control
 * passes to PublishControllerCommand or IFRReadbackSuccess. The undefined handler replays the user
 * aircraft's last transmission.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NLog;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Command Handlers

        /// <summary>
        /// Validates the frequency subject of a transmission against _expectedReadback["frequency"]
        /// and writes any correction into userResponse, which the caller sees because it is passed
        /// by ref. overrideFreqToBeValidated forces a correction when no frequency was heard;
        /// without it, a transmission with no frequency leaves userResponse untouched.
        /// </summary>
        internal void handleATCResponseSpeech(SpeechInteraction acftTransmission, ref SpeechExchange userResponse, bool overrideFreqToBeValidated = false)
        {
            classLogger.Info("Checking prefilled speech fields");

            // A pending frequency check is marked good here only when the controller field is
            // missing, since there is then nothing to compare the readback against.
            if (_readbackErrors.ContainsKey("frequency") && !_expectedReadback.ContainsKey("frequency"))
                checkForPreFilledGoodReadback("frequency");

            // Without a controller frequency there is nothing to validate, and every later step
            // reads this key.
            if (!_expectedReadback.ContainsKey("frequency"))
            {
                classLogger.Info("Speech fields are missing from controller");
                return;
            }

            // Conversion.Val reads the leading number of the stored string, so "121.5" gives 121.5
            // and text with no leading digits gives 0; a 0 result is replaced before the CTAF
            // hand-off below.
            double controllerComFreq = Conversions.ToDouble(Conversion.Val(_expectedReadback["frequency"]));
            string acftReadbackFreq = acftTransmission.GetSubjectValue("frequency");

            // When speech is emulated and no frequency was recognised, the readback is built from
            // the controller's own frequency, so the comparisons below work on the expected value.
            if (string.IsNullOrEmpty(acftReadbackFreq))
            {
                if (ComChannelMgr.speechRecognizer.SpeechEmulated || ComChannelMgr.speechRecognizer.RecoSpeechEmulated)
                    acftReadbackFreq = SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq);
            }

            // The last cleared_facility subject names the facility in any correction, but an
            // override stored with the expected readback takes precedence over what was heard.
            PhraseSubject cleared_facility = acftTransmission.GetLastSubject("cleared_facility");

            if (_expectedReadback.ContainsKey("cleared_facility_override"))
                cleared_facility = new PhraseSubject("cleared_facility", _expectedReadback["cleared_facility_override"]);

            // A frequency error is already pending, so a matching readback now settles it. Both
            // sides pass through ShortGA25kHzFreq before comparing, so the match uses that
            // normalised form rather than raw doubles. A mismatch falls through to the general
            // check below.
            if (_readbackErrors.ContainsKey("frequency"))
            {
                if (!string.IsNullOrEmpty(acftReadbackFreq) && Helper.ShortGA25kHzFreq((double)SpeechGenerator.SpokenFreqToDecimal(acftReadbackFreq, true)) == Helper.ShortGA25kHzFreq(controllerComFreq))
                {
                    classLogger.Info("Freq is matched");

                    checkForPreFilledGoodReadback("frequency");

                    // The sequence finishes only once every pending field has been read back
                    // correctly: a flight plan readback publishes the controller command, and a
                    // correction round reports success.
                    if (_readbackErrors.Count == 0)
                    {
                        if (_readingBackFlightPlan)
                            PublishControllerCommand(ref userResponse);
                        else if (_correctingReadback)
                            IFRReadbackSuccess(ref userResponse);
                    }

                    // Returning here keeps a settled readback from reaching the CTAF hand-off
                    // further down.
                    return;
                }
            }


            if (_expectedReadback.ContainsKey("frequency"))
            {
                if (!string.IsNullOrEmpty(acftReadbackFreq))
                {
                    // On a mismatch, the expected frequency and any known facility are recorded
                    // through appendPreFilledBadReadback before the correction is produced.
                    if (Helper.ShortGA25kHzFreq((double)SpeechGenerator.SpokenFreqToDecimal(acftReadbackFreq, true)) != Helper.ShortGA25kHzFreq(controllerComFreq))
                    {
                        classLogger.Info("Freq not matched: " + Helper.ShortGA25kHzFreq((double)SpeechGenerator.SpokenFreqToDecimal(acftReadbackFreq, true)).ToString());

                        Channel.speechMgr.BypassSpeechPauseCheck = true;
                        appendPreFilledBadReadback("frequency", controllerComFreq.ToString());

                        if (cleared_facility != null)
                            appendPreFilledBadReadback("cleared_facility_override", cleared_facility.Value);

                        // In a flight plan readback or a correction round, a facility with a value
                        // lets the correction be published as one phrase: opener, facility,
                        // delimiter, then the phonetic frequency. userResponse is left unchanged.
                        if (_correctingReadback || _readingBackFlightPlan)
                        {
                            if (cleared_facility != null)
                            {
                                if (!string.IsNullOrEmpty(cleared_facility.Value))
                                {
                                    string phrase = AgentPhraseGenerator.ContextPhraseOpener;
                                    phrase += cleared_facility.Value;
                                    phrase += AgentPhraseGenerator.ContextPhraseDelimiter + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq);
                                    publishBadReadbackCorrection("frequency", phrase);
                                    return;
                                }
                            }
                        }

                        // Otherwise the correct frequency goes into the reply. The initial and
                        // display phrases are extended, while both response phrases are replaced
                        // outright, using the phonetic form for speech and
                        // FrequencyToDisplayString for display.
                        userResponse.InitialPhrase += AgentPhraseGenerator.ContenxtSpokenDelimiterOpener + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenDelimiterCloser;
                        userResponse.ResponsePhrase = AgentPhraseGenerator.ContenxtSpokenResponseOpener + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenResponseCloser;

                        userResponse.DisplayPhrase += AgentPhraseGenerator.ContenxtSpokenDelimiterOpener + SpeechGenerator.FrequencyToDisplayString(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenDelimiterCloser;
                        userResponse.DisplayResponsePhrase = AgentPhraseGenerator.ContenxtSpokenResponseOpener + SpeechGenerator.FrequencyToDisplayString(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenResponseCloser;

                        return;
                    }

                    // Reaching here means the readback matched and no frequency error was pending.
                    classLogger.Info("Freq not checked and neither bad readback has come");

                    // A matching readback that is not an acknowledgement such as "roger" or "thank
                    // you", sent outside a readback mode, goes to AssistantController_CTAF with
                    // its full text. Acknowledgements and readback-mode transmissions leave the
                    // method without changing userResponse.
                    if (!acftTransmission.FullText.ToLower().ContainsAny(new List<string> { "ops normal", "roger", "will do", "thank you"}, true) && !_readingBackFlightPlan && !_correctingReadback)
                    {
                        // A frequency that parsed to 0 is replaced by the assigned controller's
                        // frequency before the hand-off.
                        if (controllerComFreq == 0)
                            controllerComFreq = ATCMgr.AssignedController.Freq;

                        ComChannelMgr.AssistantController_CTAF(acftTransmission.FullText, controllerComFreq);
                        return;
                    }
                }
                else if (overrideFreqToBeValidated)
                {
                    // No frequency was heard but validation is forced, so the correct frequency is
                    // issued as a correction anyway.
                    if (string.IsNullOrEmpty(acftReadbackFreq))
                    {
                        if (ComChannelMgr.speechRecognizer.SpeechEmulated || ComChannelMgr.speechRecognizer.RecoSpeechEmulated)
                            acftReadbackFreq = SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq);
                    }

                    classLogger.Info("Speech freq not matched, literally freq not checked: " + acftReadbackFreq);

                    // The names of the recognised subjects are logged to show what the
                    // transmission did contain.
                    string allFields = "";

                    foreach (var item in acftTransmission.Subjects)
                    {
                        allFields += item.Name + ";";
                    }

                    classLogger.Info("Subjects: " + allFields.ToString());

                    var readbackFacilityPhrase = AgentPhraseGenerator.ContextPhraseOpener;

                    if (cleared_facility != null)
                    {
                        if (!string.IsNullOrEmpty(cleared_facility.Value))
                            readbackFacilityPhrase += cleared_facility.Value;
                    }

                    // If the opener and facility leave only whitespace, "Contact Approach" is used
                    // as the facility text; otherwise the delimiter separates the facility from
                    // the frequency appended next.
                    if (string.IsNullOrWhiteSpace(readbackFacilityPhrase))
                    {
                        readbackFacilityPhrase = "Contact Approach";
                    }
                    else
                    {
                        readbackFacilityPhrase += AgentPhraseGenerator.ContextPhraseDelimiter;
                    }

                    publishBadReadbackCorrection("frequency", readbackFacilityPhrase + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq));

                    // An empty response gets "Ops normal." so the reply has a lead-in before any
                    // frequency is appended.
                    if ((string.IsNullOrEmpty(userResponse.ResponsePhrase))) //in absence of path based response, craft default
                    {
                        userResponse.ResponsePhrase = "Ops normal.";
                        userResponse.DisplayResponsePhrase = "Ops normal.";
                    }

                    // Outside readback modes, all four phrases are extended with the facility and
                    // frequency, appended here rather than replacing the response as the mismatch
                    // branch does.
                    if (!_correctingReadback && !_readingBackFlightPlan)
                    {
                        userResponse.InitialPhrase += readbackFacilityPhrase + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenDelimiterCloser;
                        userResponse.ResponsePhrase += readbackFacilityPhrase + SpeechGenerator.GenerateFrequecyPhonetic(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenResponseCloser;
                        userResponse.DisplayPhrase += readbackFacilityPhrase + SpeechGenerator.FrequencyToDisplayString(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenDelimiterCloser;
                        userResponse.DisplayResponsePhrase += readbackFacilityPhrase + SpeechGenerator.FrequencyToDisplayString(controllerComFreq) + AgentPhraseGenerator.ContenxtSpokenResponseCloser;
                    }
                }
            }
        }

        /// <summary>
        /// Validates a transponder_code readback against ATCMgr.SpokenAssignedSquawkCode, comparing
        /// the upper-cased texts through SpokenNumberToInteger. Spoken phrases carry the spoken
        /// code and display phrases the numeric AssignedSquawkCode.
        /// </summary>
        private void handleATCResponseTransponder(SpeechInteraction acftTransmission, ref SpeechExchange userResponse, bool overrideFreqToBeValidated)
        {
            classLogger.Info("Checking prefilled transponder fields");

            PhraseSubject transponderCode = acftTransmission.GetSubject("transponder_code");

            // A pending transponder error is settled only in a readback mode and only by a
            // matching, non-blank code; anything else continues to the checks below.
            if (_readbackErrors.ContainsKey("transponder_code") && transponderCode != null)
            {
                if (!string.IsNullOrWhiteSpace(transponderCode.Value))
                {
                    if (_readingBackFlightPlan || _correctingReadback)
                    {
                        // Both codes are turned into integers before comparing, so leading zeros
                        // do not affect the match.
                        if (SpeechGenerator.SpokenNumberToInteger(ATCMgr.SpokenAssignedSquawkCode.ToUpper()) == SpeechGenerator.SpokenNumberToInteger(transponderCode.Value.ToUpper()))
                        {
                            checkForPreFilledGoodReadback("transponder_code");

                            if (_readbackErrors.Count == 0)
                            {
                                if (_readingBackFlightPlan)
                                    PublishControllerCommand(ref userResponse);
                                else if (_correctingReadback)
                                    IFRReadbackSuccess(ref userResponse);
                            }

                            // Returning keeps the squawk branches below from adding to the reply
                            // after a settled readback.
                            return;
                        }
                    }
                }
            }

            // When the controller's initial phrase already holds a squawk instruction, the reply
            // only needs the code. It is appended unless the response already mentions squawk,
            // ignoring case, and the heard code is not checked.
            if (userResponse.InitialPhrase.ToLower().Contains("squawk"))
            {

                if (!userResponse.ResponsePhrase.Contains("squawk", StringComparison.OrdinalIgnoreCase))
                {
                    userResponse.ResponsePhrase += ", Squawk " + ATCMgr.SpokenAssignedSquawkCode + "";

                    userResponse.DisplayResponsePhrase += ", Squawk " + ATCMgr.AssignedSquawkCode + "";
                }

                return;
            }

            // A heard code that matches needs nothing more. A mismatch publishes a correction and,
            // outside readback modes, also adds it to the reply.
            if (transponderCode != null)
            {
                if (!string.IsNullOrEmpty(transponderCode.Value))
                {
                    if (SpeechGenerator.SpokenNumberToInteger(ATCMgr.SpokenAssignedSquawkCode.ToUpper()) != SpeechGenerator.SpokenNumberToInteger(transponderCode.Value.ToUpper()))
                    {
                        string squawkPhrase = ", Squawk " + ATCMgr.SpokenAssignedSquawkCode + "";

                        publishBadReadbackCorrection("transponder_code", squawkPhrase);

                        // In readback modes the published correction is the whole response, so
                        // userResponse stays unchanged.
                        if (_readingBackFlightPlan || _correctingReadback)
                            return;

                        userResponse.InitialPhrase += squawkPhrase;

                        // An empty response first gets "Ops normal." so the appended text reads
                        // "Ops normal., Squawk " and then the code, instead of the reply opening
                        // with a comma.
                        if (userResponse.ResponsePhrase.Length == 0) //else path failed
                        {
                            userResponse.ResponsePhrase = "Ops normal.";
                            userResponse.DisplayResponsePhrase = "Ops normal.";
                        }

                        userResponse.ResponsePhrase += ", Squawk " + ATCMgr.SpokenAssignedSquawkCode + "";

                        userResponse.DisplayResponsePhrase += ", Squawk " + ATCMgr.AssignedSquawkCode + "";
                        userResponse.DisplayPhrase += ", Squawk " + ATCMgr.AssignedSquawkCode + "";

                        return;
                    }

                    return;
                }
            }

            // No code was heard but validation is forced, so the squawk correction is published
            // and appended to all four phrases whatever the readback mode.
            if ( overrideFreqToBeValidated)
            {
                string squawkPhrase = ", Squawk " + ATCMgr.SpokenAssignedSquawkCode + "";

                if (((userResponse.ResponsePhrase.Length == 0)))
                {
                    userResponse.ResponsePhrase = "Ops normal.";
                    userResponse.DisplayResponsePhrase = "Ops normal.";
                }

                userResponse.ResponsePhrase += ", Squawk " + ATCMgr.SpokenAssignedSquawkCode + "";

                publishBadReadbackCorrection("transponder_code", squawkPhrase);

                userResponse.InitialPhrase += squawkPhrase;

                userResponse.DisplayResponsePhrase += ", Squawk " + ATCMgr.AssignedSquawkCode + "";
                
                userResponse.DisplayPhrase += ", Squawk " + ATCMgr.AssignedSquawkCode + "";

            }

            return;
        }

        /// <summary>
        /// Handles a transmission of unrecognised kind. The initial phrase becomes the user
        /// aircraft's last transmission, looked up by callsign, or an empty string if none is
        /// stored, and the display phrase is always cleared.
        /// </summary>
        private void handleATCResponseUndefined(SpeechInteraction acftTransmission, ref SpeechExchange userResponse)
        {
            classLogger.Info("Handling undefined transmission");

            userResponse.InitialPhrase = Channel.speechMgr.LastTransmissions.ContainsKey(DataMgr.userAcft.CallSign) 
                ? Channel.speechMgr.LastTransmissions[DataMgr.userAcft.CallSign] : "";

            userResponse.DisplayPhrase = "";
        }

        #endregion
    }
}
