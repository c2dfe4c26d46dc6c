/*
 * Builds air traffic control replies to a pilot's recognized landing, clearance and takeoff
 * phrases. Each handler appends to the SpeechExchange passed by ref: the Initial and Display
 * phrases carry the controller's spoken and on-screen text, and the Response phrases carry the
 * expected readback. The handlers share ATCMgr.AssignedRunway and LandingIntention. A landing
 * request may assign a runway through the airport's arrival setup and stores the stated intent,
 * which a later clearance request compares against. A takeoff request may assign the runway the
 * pilot names.
 */
using System;
using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Methods
        /// <summary>
        /// Handles a landing request. After the controller checks, it may run arrival setup and
        /// names the assigned runway if the pilot asked for a different one. It then sets the
        /// flight state and records the intent, and replies in one of two ways: a pattern-altitude
        /// reply when an arrival altitude above 4 was spoken, otherwise a winds-and-runway reply.
        /// </summary>
        private void HandleLandingRequest(SpeechInteraction phrase, ref SpeechExchange response)
        {
            Log.Info(Resources.LogMsg_SpeechPhraseRecognized, Resources.LogMsg_LandingRequested);
            // With no controller, only a no-ATC notice is appended and the Response phrases are
            // left untouched. The flight state and intent also stay as they were.
            if (ATC == null)
            {
                response.InitialPhrase += Resources.LogMsg_NoATCDetected;
                response.DisplayPhrase += Resources.LogMsg_NoATCDetected;
                return;
            }

            // A controller that is neither tower nor approach gets a reply naming it plus the CTAF
            // text. The method returns before any runway, flight state or intent change.
            if (!ATC.IsTower && !ATC.IsApproach)
            {
                response.InitialPhrase += Resources.SpeechResponse_ATC_Heading + ATC.FullName + Resources.P2A_SpeechResponse_UseCTAF;
                response.DisplayPhrase += Resources.SpeechResponse_ATC_Heading + ATC.FullName + Resources.P2A_SpeechResponse_UseCTAF;
                return;
            }

            // With no airport, setup is skipped and AssignedRunway keeps whatever value it had.
            // The pattern reply below dereferences it without a null check; the winds reply
            // returns with nothing added when it is null.
            if (Airport != null)
            {
                // Arrival setup runs once per airport. It assigns the VFR arrival runway (for the
                // airport's weather, fetched first: the winds below read it too) and builds its
                // pattern from the aircraft's current position, so the later steps read an
                // assigned runway.
                if (Airport.ArrivalSetupComplete == false)
                {
                    // GetAwaiter().GetResult() blocks the calling thread until the fetch
                    // completes. A fetch exception is rethrown here directly rather than wrapped
                    // in an AggregateException.
                    DataMgr.WxMgr.GetWeatherAsync(Airport.IcaoCode).GetAwaiter().GetResult();
                    Airport.SetUpForArrival(DataMgr.ATCFltPlan, true, "", "");
                    ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;
                    Airport.VFRArrivalRunway.SetVFRPattern(DataMgr.userAcft.Position);
                }
            }

            //Check if there's a requested runway name. If the runway is that requested already,
            //don't mention it. Otherwise, let the requestor know what the runway is
            string rwyName = phrase.GetRunwayName();
            // The runway is mentioned only when one is assigned and the pilot named a non-empty
            // runway whose name differs from the assigned Name. For example, a request for 27
            // while 09 is assigned produces the mention.
            if (ATCMgr.AssignedRunway != null && (!string.IsNullOrEmpty(rwyName) && ATCMgr.AssignedRunway.Name != rwyName))
            {
                // The mention is suppressed only when both hold: the assigned spoken name contains
                // the marker text and the pilot's full phrase contains the marker phrase.
                if (!ATCMgr.AssignedRunway.SpokenName.ToLower().Contains(Resources.SpeechResponse_RwyAlreadyIncluded)
                    || !phrase.FullText.Contains(Resources.SpeechResponse_RwyAlreadyIncluded_Phrase))
                {
                    response.InitialPhrase += Resources.SpeechResponse_Landing_AssignedRwy + ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
                    response.DisplayPhrase += Resources.SpeechResponse_Landing_AssignedRwy + ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
                    // Besides the reply text, the runway assignment is also passed to
                    // SendCallToCOMM.
                    SendCallToCOMM(Resources.P2A_SpeechResponse_ATCtoInformACFT, ATCMgr.AssignedRunway.SpokenName);
                }
            }

            // The state is set before either reply is built, so it changes even when the method
            // later returns with nothing added for a missing runway.
            DataMgr.FltStateMgr.State = FlightState.LandingPattern;

            // Only a non-empty intent overwrites LandingIntention, so an earlier intent survives a
            // request that states none. HandleRequestForClearance reads this value.
            string intent = phrase.GetSubjectValue(Resources.PhraseSubj_Intent);
            if (!string.IsNullOrEmpty(intent))
            {
                LandingIntention = intent;
            }
            PhraseSubject altArrival = phrase.GetSubject(Resources.PhraseSubj_ArrivalAlt);
            if (altArrival != null)
            {
                // The spoken altitude is converted to an integer. A result of 5 or more takes the
                // pattern reply. A result of 4 or less falls through to the winds reply below.
                int iArrAlt = SpeechGenerator.SpokenNumberToInteger(altArrival.Value);
                if (iArrAlt > 4)
                {
                    // The spoken strings use SpokenAltimeterSetting and SpokenName, while the
                    // display strings use CurrentAltimeterStr and RwyName. The Response phrases
                    // are assigned outright, replacing any earlier readback, while the Initial and
                    // Display phrases are appended to.
                    response.InitialPhrase += Resources.SpeechResponse_Landing_Altimeter + DataMgr.userAcft.SpokenAltimeterSetting +
                                              Resources.P2A_SpeechResponse_AndRemainInPattern +
                                              ATCMgr.AssignedRunway.PatternDir + Resources.P2A_SpeechResponse_Altitude;
                    response.ResponsePhrase = Resources.P2A_SpeechResponse_InPattern + DataMgr.userAcft.SpokenAltimeterSetting +
                                              Resources.P2A_SpeechResponse_Use_Altimeter +
                                              ATCMgr.AssignedRunway.PatternDir + Resources.P2A_SpeechResponse_Altitude;


                    response.DisplayPhrase += Resources.SpeechResponse_Landing_Altimeter + DataMgr.userAcft.CurrentAltimeterStr +
                                              Resources.P2A_SpeechResponse_AndRemainInPattern +
                                              ATCMgr.AssignedRunway.PatternDir + Resources.P2A_SpeechResponse_Altitude;
                    response.DisplayResponsePhrase = Resources.P2A_SpeechResponse_InPattern + DataMgr.userAcft.CurrentAltimeterStr +
                                              Resources.P2A_SpeechResponse_Use_Altimeter +
                                              ATCMgr.AssignedRunway.PatternDir + Resources.P2A_SpeechResponse_Altitude;

                    // The runway is added to the pattern reply only when the pilot named none.
                    // When the pilot did name one, the check above already covered it.
                    if (string.IsNullOrEmpty(rwyName))
                    {
                        response.InitialPhrase += Resources.P2A_SpeechResponse_UseRwy + ATCMgr.AssignedRunway.SpokenName;
                        response.DisplayPhrase += Resources.P2A_SpeechResponse_UseRwy + ATCMgr.AssignedRunway.RwyName;
                    }

                    // Closes the phrase and returns, so the pattern reply and the winds reply
                    // never both appear.
                    response.InitialPhrase += Resources.Symbol_EndOfPhrase;
                    response.DisplayPhrase += Resources.Symbol_EndOfPhrase;
                    return;
                }
            }

            // With no runway, the method ends having set the flight state and stored the intent,
            // but without a winds reply.
            if (ATCMgr.AssignedRunway == null)
            {
                return;
            }

            // Reads the airport's weather for the winds text. The readback in ResponsePhrase
            // repeats the pattern direction and runway but not the winds.
            response.InitialPhrase += SpeechGenerator.SpokenWinds(Airport)
                                      + Resources.P2A_SpeechResponse_Rwy + ATCMgr.AssignedRunway.PatternDir +
                                      Resources.P2A_SpeechResponse_Rwy_WindsAreToward
                                      + ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
            response.ResponsePhrase = Resources.P2A_SpeechResponse_ReadbackRwy + ATCMgr.AssignedRunway.PatternDir +
                                      Resources.P2A_SpeechResponse_Rwy_WindsAreToward
                                      + ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
            response.DisplayPhrase += SpeechGenerator.DisplayWinds(Airport)
                                      + Resources.P2A_SpeechResponse_Rwy + ATCMgr.AssignedRunway.PatternDir +
                                      Resources.P2A_SpeechResponse_Rwy_WindsAreToward
                                      + ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
            response.DisplayResponsePhrase = Resources.P2A_SpeechResponse_ReadbackRwy + ATCMgr.AssignedRunway.PatternDir +
                                      Resources.P2A_SpeechResponse_Rwy_WindsAreToward
                                      + ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;

        }

        /// <summary>
        /// Handles a clearance request. It returns silently, with nothing appended, when there is
        /// no controller or the controller type is UNICOM, CTAF, MULTICOM or Info_FIS. Otherwise it
        /// may add an "as requested" line about the stored intent and a line naming the assigned
        /// runway.
        /// </summary>
        private void HandleRequestForClearance(SpeechInteraction phrase, ref SpeechExchange response)
        {
            Log.Info(Resources.LogMsg_ClearanceRequested);
            if (ATC == null || System.Linq.Enumerable.Contains<ATCCtlrType>((System.Collections.Generic.IEnumerable<ATCCtlrType>)new[]
            {
                ATCCtlrType.UNICOM, ATCCtlrType.CTAF, ATCCtlrType.MULTICOM, ATCCtlrType.Info_FIS
            }, ATC._Type))
            {
                return;
            }

            //If the purpose of the clearance is stated, respond appropriately.
            PhraseSubject subj = phrase.GetSubject(Resources.PhraseSubj_Intent);
            // The "as requested" line needs all of the following: a stated non-empty intent, a
            // non-empty stored LandingIntention, the two differing, and the stored one being
            // cross, land or takeoff. The line echoes the stored intent, not the newly stated one.
            if (subj != null)
            {
                if (!string.IsNullOrEmpty(subj.Value))
                {
                    if (!string.IsNullOrEmpty(LandingIntention))
                    {
                        if ((LandingIntention ?? "") != (subj.Value ?? ""))
                        {
                            if (System.Linq.Enumerable.Contains<string>((System.Collections.Generic.IEnumerable<string>)new[]
                            {
                                Resources.Clearance_Type_Cross, Resources.Clearance_Type_Land,
                                Resources.Clearance_Type_TO
                            }, LandingIntention))
                            {
                                response.InitialPhrase += Resources.SpeechResponse_ClearReqst_AsRequested + LandingIntention + Resources.Symbol_Period;
                                response.DisplayPhrase += Resources.SpeechResponse_ClearReqst_AsRequested + LandingIntention + Resources.Symbol_Period;
                            }
                        }
                    }
                }
            }

            //Check if there's a requested runway name. If the runway is that requested already,
            //don't mention it. Otherwise, let the requestor know what the runway is.
            string rwyName = phrase.GetRunwayName();
            // Uses the same marker suppression as the landing request. The runway is named only
            // when the pilot's requested runway differs from the assigned Name.
            if (!string.IsNullOrEmpty(rwyName) && ATCMgr.AssignedRunway != null)
            {
                if (!ATCMgr.AssignedRunway.SpokenName.ToLower().Contains(Resources.SpeechResponse_RwyAlreadyIncluded)
                    || !phrase.FullText.Contains(Resources.SpeechResponse_RwyAlreadyIncluded_Phrase))
                {
                    if (rwyName != ATCMgr.AssignedRunway.Name)
                    {
                        // CallSignIsValid is tested on the InitialPhrase built so far, and its
                        // result selects between the ChrtLgcyFlt and ChrtVFRFlt wordings.
                        if (CallSignMgr.CallSignIsValid(response.InitialPhrase))
                        {
                            response.InitialPhrase += Resources.SpeechResponse_ClearReqst_ChrtLgcyFlt +
                                                      ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
                            response.DisplayPhrase += Resources.SpeechResponse_ClearReqst_ChrtLgcyFlt +
                                                      ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
                        }
                        else
                        {
                            response.InitialPhrase += Resources.SpeechResponse_ClearReqst_ChrtVFRFlt + ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
                            response.DisplayPhrase += Resources.SpeechResponse_ClearReqst_ChrtVFRFlt + ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a takeoff request. It refers the pilot elsewhere when the controller is neither
        /// tower nor approach, or when the aircraft is too far from an assigned runway. Otherwise
        /// it may assign the requested runway, and when ControllerIsTower() is true it gives the
        /// takeoff conditions.
        /// </summary>
        private void HandleIfTakeOffClearanceGiven(SpeechInteraction phrase, ref SpeechExchange response)
        {
            Log.Info(Resources.LogMsg_TakeOffClearanceRequested);
            if (ATC == null)
            {
                response.InitialPhrase += Resources.LogMsg_NoATCDetected;
                response.DisplayPhrase += Resources.LogMsg_NoATCDetected;
                return;
            }

            // Captured before the requested runway may be assigned below, so the distance test
            // applies only to a runway that was already assigned when the call began.
            bool runwayAssigned = ATCMgr.AssignedRunway != null;

            //Ask user to contact Tower or other ATC (typically, due to their location)
            if (!ATC.IsTower && !ATC.IsApproach || (runwayAssigned &&
                                                    DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 30d))
            {
                response.InitialPhrase += Resources.SpeechResponse_ATC_Heading + ATC.FullName +
                                          Resources.P2A_SpeechResponse_UseCTAF;
                response.DisplayPhrase += Resources.SpeechResponse_ATC_Heading + ATC.FullName +
                                          Resources.P2A_SpeechResponse_UseCTAF;
                return;
            }

            //If no runway is assigned yet, use the requested one when it exists at this airport
            if (!runwayAssigned)
            {
                // A requested runway is used only if no runway was assigned. An unknown name
                // leaves AssignedRunway null.
                string reqRwy = phrase.GetRunwayName();
                if (!string.IsNullOrEmpty(reqRwy))
                {
                    // With no airport known, no runway is found and none is assigned.
                    Runway rwy = Airport?.GetRunway(reqRwy);
                    if (rwy != null)
                    {
                        ATCMgr.AssignedRunway = rwy;
                    }
                }
            }

            // When ControllerIsTower() is false, nothing is appended, though a requested runway
            // may already have been assigned above.
            if (ControllerIsTower())
            {
                // The unknown-runway wording is used when the pilot named no runway, or named one
                // the airport does not return.
                if (ATCMgr.AssignedRunway == null)
                {
                    response.InitialPhrase += Resources.SpeechResponse_ATC_TakeOffConditions_UknRwy;
                    response.ResponsePhrase = Resources.P2A_SpeechResponse_ATC_TakeOffConditions_UknRwy;
                    response.DisplayPhrase += Resources.SpeechResponse_ATC_TakeOffConditions_UknRwy;
                    response.DisplayResponsePhrase = Resources.P2A_SpeechResponse_ATC_TakeOffConditions_UknRwy;
                }
                else
                {
                    // Both Response phrases are replaced with the takeoff-conditions readback,
                    // spoken with SpokenName and displayed with RwyName.
                    response.InitialPhrase += Resources.SpeechResponse_ATC_TakeOffConditions + ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
                    response.ResponsePhrase = Resources.P2A_SpeechResponse_ATC_TakeOffConditions +
                                              ATCMgr.AssignedRunway.SpokenName + Resources.Symbol_Period;
                    response.DisplayPhrase += Resources.SpeechResponse_ATC_TakeOffConditions + ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
                    response.DisplayResponsePhrase = Resources.P2A_SpeechResponse_ATC_TakeOffConditions +
                                              ATCMgr.AssignedRunway.RwyName + Resources.Symbol_Period;
                }
            }
        }

        #endregion
    }
}
