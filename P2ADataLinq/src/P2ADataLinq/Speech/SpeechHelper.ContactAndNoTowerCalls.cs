/*
 * Builds radio-call text for contact calls and for flights to airports without a tower. Each
 * handler appends to the SpeechExchange passed by ref: the spoken and displayed initial call, and
 * the spoken and displayed reply. Coin flips from Helper.RandomTrueFalse vary the wording and
 * often decide whether anything is added. Most handlers record a trigger string in
 * DataMgr.FltStateMgr.LongHandledTriggers and check it first, so their phrase is added once. The
 * handshake uses the static _handshakeDone flag, stage 3 uses the flight state, and stage 4 has no
 * guard.
 */
using System;
using System.Linq;
using System.Speech.Synthesis;
using P2ADataLinq.DataModel;
using System.Timers;
using System.Speech.Recognition;
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        // Speech salutation functions
        internal static void HandleCommandAcknowledge(ref SpeechExchange speechLine)
        {
            // Half the time a greeting goes into all four fields. SpokenRandomGreeting is called
            // separately for each field rather than once and shared.
            if (Helper.RandomTrueFalse())
            {
                speechLine.InitialPhrase += SpeechGenerator.SpokenRandomGreeting();
                speechLine.ResponsePhrase += SpeechGenerator.SpokenRandomGreeting();
                speechLine.DisplayPhrase += SpeechGenerator.SpokenRandomGreeting();
                speechLine.DisplayResponsePhrase += SpeechGenerator.SpokenRandomGreeting();
            }
        }

        internal static void HandleHandshake(ref SpeechExchange speechLine, bool wasTransponderSent = false)
        {
            // _handshakeDone is static, so the transponder phrase is added at most once while the
            // flag stays true. HANDSHAKEDONE is also added to the trigger list, but this method
            // checks only the flag.
            if (!_handshakeDone)
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.HANDSHAKEDONE);
                _handshakeDone = true;
                string transpst = String.Empty;
                // The transponder phrase is always used when the caller says a code was sent.
                // Otherwise it appears only on a coin flip.
                if (wasTransponderSent)
                {
                    transpst = strings.TRANSPONDER_SET;
                }
                else
                {
                    transpst = Helper.RandomTrueFalse() ? strings.TRANSPONDER_SET : "";
                }
                string squawk = Helper.RandomTrueFalse() ? strings.SQUAWK : "";
                // The squawk lead and tail are always appended, and the SQUAWK word between them
                // appears half the time. This text goes to the initial and display phrases only;
                // the reply is left untouched.
                transpst += strings.SQUAWK_LEAD + squawk + strings.SQUAWK_TAIL;
                speechLine.InitialPhrase += transpst;
                speechLine.DisplayPhrase += transpst;
            }
        }

        internal static void HandleContactLow(ref SpeechExchange speechLine)
        {
            // There are two gates, a coin flip and the CONTACTLOW trigger. If the flip fails,
            // nothing is recorded, so a later call can still produce the low-contact call.
            if (Helper.RandomTrueFalse())
            {
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(strings.CONTACTLOW))
                {
                    // Picks one of three openers: LOWBY with chance 1/2, CONTACT_LOW 1/4, IM_LOW
                    // 1/4.
                    if (Helper.RandomTrueFalse())
                    {
                        speechLine.InitialPhrase += strings.LOWBY;
                        speechLine.DisplayPhrase += strings.LOWBY;
                    }
                    else if (Helper.RandomTrueFalse())
                    {
                        speechLine.InitialPhrase += strings.CONTACT_LOW;
                        speechLine.DisplayPhrase += strings.CONTACT_LOW;
                    }
                    else
                    {
                        speechLine.InitialPhrase += strings.IM_LOW;
                        speechLine.DisplayPhrase += strings.IM_LOW;
                    }
                    // This extra phrase is appended on its own independent flip, whichever opener
                    // was chosen.
                    if (Helper.RandomTrueFalse())
                    {
                        speechLine.InitialPhrase += strings.CONTACTLOWD;
                        speechLine.DisplayPhrase += strings.CONTACTLOWD;
                    }
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.CONTACTLOW);
                    // The reply is set only on this path, which is the same path that records the
                    // trigger, so it is added at most once.
                    speechLine.ResponsePhrase += strings.TANK_YOU_SO_MUCH;
                    speechLine.DisplayResponsePhrase += strings.TANK_YOU_SO_MUCH;
                }
            }
        }

        internal static void HandleContactNear(ref SpeechExchange speechLine, Airport APT)
        {
            // Same pattern as the low contact: a coin flip, then a one-time guard on CONTACTNEAR.
            // Only the initial and display phrases get the airport's SpokenName; no reply is
            // added.
            if (Helper.RandomTrueFalse())
            {
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(strings.CONTACTNEAR))
                {
                    speechLine.InitialPhrase += strings.INCOMING_NEAR + APT.SpokenName + strings.NEARWITHPERIOD;
                    speechLine.DisplayPhrase += strings.INCOMING_NEAR + APT.SpokenName + strings.NEARWITHPERIOD;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.CONTACTNEAR);
                }
            }
        }

       
        #region ATCShortSpeech
        /// <summary>
        /// Nothing is recorded, so every call appends another leaving-tower advisory.
        /// SpokenRandomSalutation is called separately for the spoken and displayed text.
        /// </summary>
        public static void AddPhraseFltFollowingToNoTower(Airport apt, ref SpeechExchange exch)
        {

         
            exch.InitialPhrase += SharedStrings.LeavingTowerCall + P2ADataLinq.Data.SpeechGenerator.SpokenAirportName(apt) + SharedStrings.ADVISE + P2ADataLinq.Data.SpeechGenerator.SpokenRandomSalutation();
            exch.DisplayPhrase += SharedStrings.LeavingTowerCall + P2ADataLinq.Data.SpeechGenerator.SpokenAirportName(apt) + SharedStrings.ADVISE + P2ADataLinq.Data.SpeechGenerator.SpokenRandomSalutation();


        }

        internal static void HandleSwitchNoTowerShortCommntStage1(ref SpeechExchange speechLine, Airport APT)
        {
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(strings.SWITCH_FREQ))
            {
                var to = String.Empty;
                // A frequency change is given when no controller is assigned, or when a Center is
                // assigned whose Freq differs from the airport's nearest Center. Short-circuiting
                // keeps the null case from reading _Type. Any other controller, or a Center on the
                // same frequency, takes the advisory branch instead.
                if (ATCMgr.AssignedController == null ||
                    ((ATCMgr.AssignedController._Type == P2AEnums.ATCCtlrType.Center) && APT.NearestCenterController.Freq !=
                                 ATCMgr.AssignedController.Freq))
                {
                    to = SpokenToOnly();
                    // The spoken fields use SpokenFreq and the displayed fields use FrequencyStr.
                    // The single SpokenToOnly result is shared by all four fields.
                    speechLine.InitialPhrase += strings.NODOT + to + strings.TO_FREQ + APT.NearestCenterController.SpokenFreq + strings.NODOT_SIXUP;
                    speechLine.ResponsePhrase += to + strings.TO_FREQ + APT.NearestCenterController.SpokenFreq + strings.ON_TO_YOU;
                    speechLine.DisplayPhrase += strings.NODOT + to + strings.TO_FREQ + APT.NearestCenterController.FrequencyStr + strings.NODOT_SIXUP;
                    speechLine.DisplayResponsePhrase += to + strings.TO_FREQ + APT.NearestCenterController.FrequencyStr + strings.ON_TO_YOU;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.SWITCH_FREQ);
                }
                else
                {
                    // On the no-change path, SWITCH_FREQ is recorded only when the flip is true. A
                    // false flip leaves stage 1 free to speak on a later call.
                    if (Helper.RandomTrueFalse())
                    {
                        speechLine.InitialPhrase += strings.I_ADVISE_LEAVING_TOWER;
                        speechLine.ResponsePhrase += strings.NON_FREQ_CHANGE_TO;
                        speechLine.DisplayPhrase += strings.I_ADVISE_LEAVING_TOWER;
                        speechLine.DisplayResponsePhrase += strings.NON_FREQ_CHANGE_TO;
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.SWITCH_FREQ);
                    }
                }
            }
        }

        internal static void HandleSwitchNoTowerShortCommntStage2(ref SpeechExchange speechLine, Airport APT)
        {
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(strings.SWITCH_FREQ_CONTACT))
            {
                // Unlike stage 1, SpokenToOnly is called before the branch, even though the
                // advisory branch does not use it.
                var to = SpokenToOnly();
                if (ATCMgr.AssignedController == null ||
                    ((ATCMgr.AssignedController._Type == P2AEnums.ATCCtlrType.Center) && APT.NearestCenterController.Freq !=
                                 ATCMgr.AssignedController.Freq))
                {
                    // Mirrors stage 1 but uses the _CONTACT suffix strings. It is guarded by its
                    // own SWITCH_FREQ_CONTACT trigger, so it runs independently of whether stage 1
                    // fired.
                    speechLine.InitialPhrase += strings.NODOT + to + strings.TO_FREQ + APT.NearestCenterController.SpokenFreq + strings.NODOT_SIXUP_CONTACT;
                    speechLine.ResponsePhrase += to + strings.TO_FREQ + APT.NearestCenterController.SpokenFreq + strings.ON_TO_YOU_CONTACT;
                    speechLine.DisplayPhrase += strings.NODOT + to + strings.TO_FREQ + APT.NearestCenterController.FrequencyStr + strings.NODOT_SIXUP_CONTACT;
                    speechLine.DisplayResponsePhrase += to + strings.TO_FREQ + APT.NearestCenterController.FrequencyStr + strings.ON_TO_YOU_CONTACT;                   
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.SWITCH_FREQ_CONTACT);
                }
                else
                {
                    if (Helper.RandomTrueFalse())
                    {
                        speechLine.InitialPhrase += strings.I_ADVISE_CONTACT;
                        speechLine.ResponsePhrase += strings.NON_FREQ_CHANGE_CONTACT;
                        speechLine.DisplayPhrase += strings.I_ADVISE_CONTACT;
                        speechLine.DisplayResponsePhrase += strings.NON_FREQ_CHANGE_CONTACT;

                        DataMgr.FltStateMgr.LongHandledTriggers.Add(strings.SWITCH_FREQ_CONTACT);
                    }
                }
            }
        }

        internal static void HandleNotOnTwrShortCommntStage3(ref SpeechExchange speechLine, Airport APT)
        {
            // Guarded by the flight state, not the trigger list. Setting ClearedToLand at the end
            // makes later calls add nothing while that state holds. ATCMgr.AssignedRunway must
            // already be set.
            if (DataMgr.FltStateMgr.State != P2AEnums.FlightState.ClearedToLand)
            {
                // The spoken text uses SpokenWinds and the runway SpokenName; the displayed text
                // uses DisplayWinds and RwyName. The two stay parallel but differ in form.
                speechLine.InitialPhrase += SpeechGenerator.SpokenWinds(APT) + strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.SpokenName + strings.LAND_PERIOD;
                speechLine.DisplayPhrase += SpeechGenerator.DisplayWinds(APT) + strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.RwyName + strings.LAND_PERIOD;

                // The reply is either a clearance readback ending in ON_THIS_FREQ or the
                // NOT_NECESSARY variant ending in NODOTANDONFREQ, chosen by a coin flip.
                if (Helper.RandomTrueFalse())
                {
                    speechLine.ResponsePhrase += strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.SpokenName + strings.ON_THIS_FREQ; 
                    speechLine.DisplayResponsePhrase += strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.RwyName + strings.ON_THIS_FREQ; 
                }
                else
                {
                    speechLine.ResponsePhrase +=  strings.NOT_NECESSARY + ATCMgr.AssignedRunway.SpokenName + strings.NODOTANDONFREQ; 
                    speechLine.DisplayResponsePhrase +=  strings.NOT_NECESSARY + ATCMgr.AssignedRunway.RwyName + strings.NODOTANDONFREQ; 

                }

                // The state changes only after all phrases are built, and only inside this guard.
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
            }
        }

        /// <summary>
        /// There is no guard, so each call appends another landing clearance to the initial and
        /// display phrases.
        /// </summary>
        internal static void HandleNotOnTwrShortCommntStage4(ref SpeechExchange speechLine, Airport APT)
        {
            speechLine.InitialPhrase += strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.SpokenName + strings.ON_THIS_FREQ; 

            speechLine.DisplayPhrase += strings.CLEARED_TO_LAND + ATCMgr.AssignedRunway.RwyName + strings.ON_THIS_FREQ; 

            if (Helper.RandomTrueFalse())
            {
                // The reply fields are assigned with = rather than +=. Any reply text already in
                // the exchange is replaced, while the initial phrases keep accumulating.
                speechLine.ResponsePhrase = strings.YES_TANKYOU + ATCMgr.AssignedRunway.SpokenName + strings.ON_THIS_FREQ; 
                speechLine.DisplayResponsePhrase = strings.YES_TANKYOU + ATCMgr.AssignedRunway.RwyName + strings.ON_THIS_FREQ; 
            }
            else
            {
                speechLine.ResponsePhrase = strings.TANK_YOU + ATCMgr.AssignedRunway.SpokenName + strings.NODOTANDONFREQ;

                speechLine.DisplayResponsePhrase = strings.TANK_YOU + ATCMgr.AssignedRunway.RwyName + strings.NODOTANDONFREQ;
            }
        }
        #endregion ATCShortSpeech


    }
}
