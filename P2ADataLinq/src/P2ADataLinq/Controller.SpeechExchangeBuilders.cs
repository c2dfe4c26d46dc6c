/*
 * Builds controller and copilot speech for taxi, runway-entry, frequency-change and approach
 * check-in steps by appending text to a SpeechExchange passed by ref. Each exchange carries spoken
 * phrases (InitialPhrase, ResponsePhrase) and display variants (DisplayPhrase,
 * DisplayResponsePhrase); spoken text uses SpokenName and display text uses RwyName.
 * DataMgr.FltStateMgr.RunwayToCross and State carry a runway between calls:
 * MakeAircraftClearedOntoRunwaySpeech may set it together with a waiting state, the three runway
 * follow-up builders read it, and MakeSpeechExchange__FollowClearedOnToTaxiwayEntryPoint clears
 * it. AddToSpeechExchange attaches voices and hands a qualifying exchange to Channel.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using NLog;

namespace P2ADataLinq
{
    public partial class Controller
    {
        /// <summary>
        /// Does nothing for a null exchange; otherwise it decides whether the exchange has content
        /// worth speaking, fills in both voices and forwards it to Channel.
        /// </summary>
        internal void AddToSpeechExchange (ref SpeechExchange eSpeechExchange, bool bCheckCallSign = true)
        {
            if (eSpeechExchange == null)
                return;
            // Because && binds tighter than ||, this reads as (a non-empty InitialPhrase that
            // CallSignIsValid rejects) or (a ResponsePhrase with non-whitespace text). So an
            // InitialPhrase that passes CallSignIsValid with a blank ResponsePhrase skips the
            // whole block.
            if (string.IsNullOrEmpty (eSpeechExchange.InitialPhrase) == false
                && !CallSignMgr.CallSignIsValid (eSpeechExchange.InitialPhrase)
                || string.IsNullOrEmpty (eSpeechExchange.ResponsePhrase) == false
                && !(eSpeechExchange.ResponsePhrase.Trim () == string.Empty))
            {
                //make sure voice set
                if (ATC.Voice == null || VoiceMgr.ActiveVoices.Any (v => v == ATC.Voice) == false)
                    VoiceMgr.SetATCVoice (ATC);
                // Runs after the controller voice check above, so CtlrVoice receives a voice that
                // is in VoiceMgr.ActiveVoices rather than a null or inactive one.
                eSpeechExchange.CopilotVoice = AppSettings.CopilotVoice;
                eSpeechExchange.CtlrVoice = ATC.Voice;
                // FindLastCallSign takes the exchange by ref, so it may change it, and the check
                // below reads whatever it leaves behind.
                if (bCheckCallSign == true)
                    CallSignMgr.FindLastCallSign (ref eSpeechExchange);
                // Forwarding happens only while InitialPhrase still fails CallSignIsValid; with
                // bCheckCallSign false that result is the same as in the first test.
                if (!CallSignMgr.CallSignIsValid (eSpeechExchange.InitialPhrase))
                    Channel.AddToSpeechExchange (eSpeechExchange, false);
            }
        }

        /// <summary>
        /// Acts on fired dynamic flight triggers, and for each altitude clamp-down trigger it picks
        /// a new assigned altitude before calling CheckAssignedAltitude.
        /// </summary>
        private void MakeSpeechExchange__FollowRunwayProcOut (ref SpeechExchange eSpeechExchange)
        {
            classLogger.Info ("Controller");

            // Null trigger names are mapped to an empty string so the switch never sees null; only
            // ControllerAltitudeClampDown is acted on.
            foreach (string _kFltTriggerProcess in DataMgr.FltStateMgr.FiredDynamicFlightTriggers)
            { switch (_kFltTriggerProcess ?? "")
                {
                    case nameof(DynamicsFlightTriggerName.ControllerAltitudeClampDown):
                        int flightMinAlt = DataMgr.ATCFltPlan.FlightMinAltitude;
                        // When the flight's minimum altitude is below the desired descent
                        // altitude, the desired altitude wins. For example, a minimum of 4000 and
                        // a desired altitude of 6000 assigns 6000.
                        if (flightMinAlt < DataMgr.FltStateMgr.DesiredDescendToAltitude)
                        {
                            ATCMgr.NewAssignedAltitude = DataMgr.FltStateMgr.DesiredDescendToAltitude;
                        }
                        else if (new[] { FlightState.ClearedForApproach, FlightState.ClearedForVectoredApproach, FlightState.ClearedToLand, FlightState.ClearedTouchAndGo }.Contains (DataMgr.FltStateMgr.State))
                        {
                            ATCMgr.NewAssignedAltitude = DataMgr.FltStateMgr.DesiredDescendToAltitude;
                            CheckAssignedAltitude (ref eSpeechExchange, false, true, false, false);
                            // Leaves the method, not only the switch, so triggers after this one
                            // in the list are not handled in this call.
                            return;
                        }
                        else if ((ATCMgr.AssignedAltitude - flightMinAlt) > 3000)
                        {
                            // Reached only when the assigned altitude is more than 3000 above the
                            // minimum. For example, assigned 9000 and minimum 5000 gives 4000, so
                            // a bearing-based altitude is computed from the minimum; assigned 7000
                            // gives 2000 and keeps the current altitude.
                            if ((ATCMgr.AssignedAltitude - flightMinAlt) > 500)
                                ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude (flightMinAlt, DataMgr.ATCFltPlan.RouteBearing,
                                                                                                   DataMgr.ATCFltPlan.Type == FltPlanType.VFR, true);
                        }
                        // Runs for every ControllerAltitudeClampDown trigger unless the approach branch returned
                        // first, even when no new altitude was set.
                        CheckAssignedAltitude (ref eSpeechExchange, false, false, false, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Skipped while tuned to an ATIS-type controller or in a plain VFR state. Otherwise two
        /// counters alternate between building a hand-off message and letting the copilot change
        /// frequency.
        /// </summary>
        private void MakeSpeechExchange__FollowRunwayProcIn (ref SpeechExchange eSpeechExchange)
        {
            if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType (ATCCtlrType.ATIS, false) == false)
            {
                if (new []{FlightState.VFRArrival, FlightState.DepartureVFR, FlightState.EnRouteVFR}
                    .Contains (DataMgr.FltStateMgr.State) == false)
                {
                    // Trace with CopilotChangesFreq on: the first call has _followMessagesBuilt at
                    // 0, so it builds a message (built = 1). The second call changes frequency
                    // (changes = 1, built = 0). The third call builds again and resets changes to
                    // 0. With the setting off, every call builds a message.
                    if (AppSettings.CopilotChangesFreq && _copilotFreqChanges == 0 && _followMessagesBuilt > 0)
                    {
                        ComChannelMgr.CopilotChangeFrequencies (ATCMgr.AssignedController.Freq);
                        _copilotFreqChanges++;
                        _followMessagesBuilt = 0;
                    }
                    else
                    {
                        // Reset here so that the next call after a message can trigger a copilot
                        // frequency change again.
                        _copilotFreqChanges = 0;
                        SetATCController (ATCMgr.AssignedController, ref eSpeechExchange, false, true);
                        if (DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            // The advisory request is appended only when flight following is
                            // activated and the state is one of the three flight-following states.
                            if ((new []{FlightState.VFRFlightFollowArrival, FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing}).ToList ().Contains (DataMgr.FltStateMgr.State))
                            {
                                eSpeechExchange.InitialPhrase += " request traffic advisories.";
                                eSpeechExchange.DisplayPhrase += " request traffic advisories.";
                            }
                        }
                        _followMessagesBuilt++;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds runway-crossing notes during taxi, may hand the aircraft to ground, forces the
        /// state into TaxiIn or TaxiOut, and finally clears RunwayToCross.
        /// </summary>
        private void MakeSpeechExchange__FollowClearedOnToTaxiwayEntryPoint (ref SpeechExchange eSpeechExchange)
        {
            classLogger.Info ("Controller");
            
            if (DataMgr.FltStateMgr.RunwayToCross != null)
            {
                if (DataMgr.userAcft.ComingHoldPoints.Count > 0)
                {
                    // The crossing notice is added only when the taxi route has neither a
                    // hold-short path nor a runway-crossing path.
                    if (DataMgr.userAcft.TaxiRoute.Paths.Any (p => p is TaxiPathHoldShort) == false)
                    {
                        if (DataMgr.userAcft.TaxiRoute.Paths.Any (p => p is TaxiPathRwyXing) == false)
                        {
                            eSpeechExchange.InitialPhrase +=
                                " you'll need to cross runway " + DataMgr.FltStateMgr.RunwayToCross.SpokenName + ".";
                            // The response phrases are assigned rather than appended, so any
                            // earlier response text is replaced.
                            eSpeechExchange.ResponsePhrase =
                                "you'll need to cross runway " + DataMgr.FltStateMgr.RunwayToCross.SpokenName + ".";
                            eSpeechExchange.DisplayPhrase +=
                                " you'll need to cross runway " + DataMgr.FltStateMgr.RunwayToCross.RwyName;
                            eSpeechExchange.DisplayResponsePhrase =
                                "you'll need to cross runway " + DataMgr.FltStateMgr.RunwayToCross.RwyName;
                        }
                    }
                }
            }
            if (ATCMgr.AssignedController != null)
            {
                if (new[]
                {
                    ATCCtlrType.Tower, ATCCtlrType.Info_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Uni, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Twr
                }.Contains (ATCMgr.AssignedController._Type))
                {
                    if (DataMgr.FltStateMgr.State == FlightState.TaxiIn)
                    {
                        // Null runway names compare as empty strings, so a hold point and a
                        // crossing runway that both lack a name count as the same runway and skip
                        // this message.
                        if (DataMgr.userAcft.ComingHoldPoints.Count > 0
                            && DataMgr.FltStateMgr.RunwayToCross != null
                            && (DataMgr.userAcft.ComingHoldPoints[0].RunwayName ?? "") != (DataMgr.FltStateMgr.RunwayToCross.Name ?? ""))
                        {
                            eSpeechExchange.InitialPhrase +=
                                " when ready ask for permission to cross the runway.";
                            eSpeechExchange.ResponsePhrase +=
                                "When ready to cross runway, ask for permission.";
                            eSpeechExchange.DisplayPhrase +=
                                " when ready ask for permission to cross the runway.";
                            eSpeechExchange.DisplayResponsePhrase +=
                                "When ready to cross runway, ask for permission.";
                        }
                        else if (!ControllerIsGround ())
                        {
                            // If no ground controller can be assigned for ATC.Airport, no
                            // controller switch happens and no text is added.
                            if (ATCMgr.AssignGroundController (ATC.Airport))
                            {
                                SetATCController (ATCMgr.AssignedController,
                                                             ref eSpeechExchange, false, true);
                                eSpeechExchange.InitialPhrase +=
                                    " when ready ask ground if clear to cross active runway.";
                                eSpeechExchange.DisplayPhrase +=
                                    " when ready ask ground if clear to cross active runway.";
                            }
                        }
                    }
                }
            }
            // Any state other than TaxiIn or TaxiOut is overwritten: TaxiOut when the route ends
            // at a Runway, and TaxiIn otherwise or when there is no route.
            if (!new[]
            {
                FlightState.TaxiIn, FlightState.TaxiOut
            }.Contains (DataMgr.FltStateMgr.State))
            {
                if (DataMgr.userAcft.TaxiRoute != null)
                {
                    // GetType() compares exact types, so a destination whose type derives from
                    // Runway counts as TaxiIn.
                    if (DataMgr.userAcft.TaxiRoute.ToLocationObj.GetType () == typeof (Runway))
                        DataMgr.FltStateMgr.State = FlightState.TaxiOut;
                    else
                        DataMgr.FltStateMgr.State = FlightState.TaxiIn;
                }
                else
                    DataMgr.FltStateMgr.State = FlightState.TaxiIn;
            }
            // Must stay last, because every check above reads RunwayToCross.
            DataMgr.FltStateMgr.RunwayToCross = null;
        }
        
        /// <summary>
        /// Tries an approach controller first, then Center, then neither. In every case the
        /// check-in text is appended to InitialPhrase and DisplayPhrase.
        /// </summary>
        internal void MakeSpeechExchange__FollowApproachProcIn (ref SpeechExchange eSpeechExchange)
        {
            if (ATCMgr.AssignApproachController (Airport))
            {
                SetATCController (ATCMgr.AssignedController, ref eSpeechExchange, false, true);

                // A non-empty InitialPhrase that CallSignIsValid rejects gets the check-in text
                // without a "No delay." response. An empty InitialPhrase takes the full path
                // below.
                if (!string.IsNullOrEmpty (eSpeechExchange.InitialPhrase))
                {
                    if (!CallSignMgr.CallSignIsValid (eSpeechExchange.InitialPhrase))
                    {
                        eSpeechExchange.InitialPhrase += " checking in with approach control.";
                        eSpeechExchange.DisplayPhrase += " checking in with approach control.";
                        return;
                    }
                }
                eSpeechExchange.InitialPhrase += " checking in with approach control.";
                eSpeechExchange.ResponsePhrase += "No delay.";
                eSpeechExchange.DisplayPhrase += " checking in with approach control.";
                eSpeechExchange.DisplayResponsePhrase += "No delay.";
            }
            else if (ATCMgr.AssignController (ATCCtlrType.Center, Airport))
            {
                SetATCController (ATCMgr.AssignedController, ref eSpeechExchange, false, true);

                if (!string.IsNullOrEmpty (eSpeechExchange.InitialPhrase))
                {
                    if (!CallSignMgr.CallSignIsValid (eSpeechExchange.InitialPhrase))
                    {
                        eSpeechExchange.InitialPhrase += " checking in with approach control.";
                        eSpeechExchange.DisplayPhrase += " checking in with approach control.";
                        return;
                    }
                }
                eSpeechExchange.InitialPhrase += " checking in with approach control.";
                eSpeechExchange.ResponsePhrase += "No delay.";
                eSpeechExchange.DisplayPhrase += " checking in with approach control.";
                eSpeechExchange.DisplayResponsePhrase += "No delay.";
            }
            else
            {
                // No controller was assigned, so the exchange keeps the current controller but
                // still gets both check-in and response text.
                eSpeechExchange.InitialPhrase += " checking in with approach control.";
                eSpeechExchange.ResponsePhrase += "No delay.";
                eSpeechExchange.DisplayPhrase += " checking in with approach control.";
                eSpeechExchange.DisplayResponsePhrase += "No delay.";
            }
        }
        
        /// <summary>
        /// Chooses the runway end the aircraft is at, then announces departure traffic, clears the
        /// aircraft onto the runway or lets it line up and wait. If the aircraft is not close to
        /// the runway, nothing is added.
        /// </summary>
        private void MakeAircraftClearedOntoRunwaySpeech (Runway activerwy, ref SpeechExchange eSpeechExchange)
        {
            // Switches to the opposite runway end only when the aircraft is near that end's
            // takeoff position and not near the given one.
            if (!DataMgr.userAcft.NearTakeoffPosition (activerwy))
                if (DataMgr.userAcft.NearTakeoffPosition (activerwy.OppositeRunway))
                    activerwy = activerwy.OppositeRunway;

            // Any one proximity test is enough. The last one accepts a next hold point closer than
            // 0.08 in DistanceToNextHoldPoint's unit.
            if (DataMgr.userAcft.NearTakeoffPosition (activerwy)
                || DataMgr.userAcft.IsOnOverrun (activerwy)
                || DataMgr.userAcft.NearRunway (activerwy, 0.15)
                || DataMgr.userAcft.NearOverrun (activerwy)
                || DataMgr.userAcft.DistanceToNextHoldPoint < 80.0 / 1000.0)
            {
                // Refreshes AI traffic for this runway before the near-runway and on-runway lists
                // are read.
                DataMgr.AITrafficMgr.UpdateAITrafficOnRunway (activerwy);
                var nearRunwayAircrafts = DataMgr.AITrafficMgr.TrafficNearRunway (activerwy);
                var onRunwayAircrafts = DataMgr.AITrafficMgr.TrafficOnRunway (activerwy);

                // When ResponsePhrase is null or empty, DisplayResponsePhrase is also reset to
                // empty, even if it held text, so the appends below start from matching empty
                // strings.
                if (string.IsNullOrEmpty (eSpeechExchange.ResponsePhrase))
                {
                    eSpeechExchange.ResponsePhrase = string.Empty;
                    eSpeechExchange.DisplayResponsePhrase = string.Empty;
                }

                if (nearRunwayAircrafts.Count > 0)
                {
                    int nNumOnRunwayAndClear = TrafficNearNumber (nearRunwayAircrafts);
                    // A count of 0 or 1 adds no text and leaves the state and RunwayToCross
                    // unchanged.
                    if (nNumOnRunwayAndClear > 1)
                    {
                        eSpeechExchange.InitialPhrase += " number " + nNumOnRunwayAndClear + " traffic ahead in position for departure runway " + activerwy.SpokenName + ".";
                        eSpeechExchange.ResponsePhrase += " number " + nNumOnRunwayAndClear + " traffic ahead in position for departure runway " + activerwy.SpokenName + ".";
                        eSpeechExchange.DisplayPhrase += " number " + nNumOnRunwayAndClear + " traffic ahead in position for departure runway " + activerwy.RwyName;
                        // Unlike the other three phrases, the display response is assigned, with a
                        // capitalised "Number".
                        eSpeechExchange.DisplayResponsePhrase = "Number " + nNumOnRunwayAndClear + " traffic ahead in position for departure runway " + activerwy.RwyName;

                        DataMgr.FltStateMgr.RunwayToCross = activerwy;
                        DataMgr.FltStateMgr.State = FlightState.WaitingForNumberOneToCross;
                    }
                }
                else if (activerwy.IsFinalClear (1))
                {
                    // When the final approach is clear but the runway is not, the exchange clears
                    // onto the runway and enters WaitingToTaxiOnRunway with RunwayToCross set.
                    if (activerwy.IsRunwayClear ())
                    {
                        AircraftCanTaxiSpeech (activerwy, ref eSpeechExchange);
                    }
                    else
                    {
                        eSpeechExchange.InitialPhrase += " cleared onto departure runway " + activerwy.SpokenName + ".";
                        eSpeechExchange.ResponsePhrase += " cleared onto departure runway " + activerwy.SpokenName + ".";
                        eSpeechExchange.DisplayPhrase += " cleared onto departure runway " + activerwy.RwyName;
                        eSpeechExchange.DisplayResponsePhrase += " cleared onto departure runway " + activerwy.RwyName;
                    	
                        DataMgr.FltStateMgr.State = FlightState.WaitingToTaxiOnRunway;
                        DataMgr.FltStateMgr.RunwayToCross = activerwy;
                    }
                }
                else
                {
                    // Reached when the final approach is not clear; the line-up speech gets null
                    // for its second argument.
                    ClearedToLineUpAndWaitSpeech (activerwy, null, ref eSpeechExchange);
                }
            }
        }

        /// <summary>
        /// Dereferences RunwayToCross without a null check, so it must already be set. When the
        /// final approach is not clear, only the state changes and no speech is added.
        /// </summary>
        private void MakeEnteringFinalSpeech (ref SpeechExchange eSpeechExchange)
        {
            var activerwy = DataMgr.FltStateMgr.RunwayToCross;
            classLogger.Info ("Controller");
            if (activerwy.IsFinalClear (1))
                ClearedWhenFinalClearSpeech (activerwy, ref eSpeechExchange);
            else
                DataMgr.FltStateMgr.State = FlightState.WaitingForFinalToClearToCross;
        }
        
        /// <summary>
        /// Same pattern as MakeEnteringFinalSpeech, but a clear final approach leads to taxi speech
        /// and a busy one to WaitingForFinalToClearForTaxi.
        /// </summary>
        private void MakeHeadingTaxiToRunwaySpeech (ref SpeechExchange eSpeechExchange)
        {
            var activerwy = DataMgr.FltStateMgr.RunwayToCross;
            classLogger.Info ("Controller");
            if (activerwy.IsFinalClear (1))
                AircraftCanTaxiSpeech (activerwy, ref eSpeechExchange);
            else
                DataMgr.FltStateMgr.State = FlightState.WaitingForFinalToClearForTaxi;
        }
        
        /// <summary>
        /// Tests whether the runway itself is clear rather than the final approach, and also needs
        /// RunwayToCross to be set.
        /// </summary>
        private void MakeNoFinalArrivalStillOnRunwaySpeech (ref SpeechExchange eSpeechExchange)
        {
            if (DataMgr.FltStateMgr.RunwayToCross.IsRunwayClear ())
                AircraftCanTaxiSpeech (DataMgr.FltStateMgr.RunwayToCross, ref eSpeechExchange);
            else
                DataMgr.FltStateMgr.State = FlightState.WaitingToTaxiOnRunway;
        }
        
        /// <summary>
        /// Adds hold-short speech only when _holdShortRunway is set; otherwise the exchange is left
        /// untouched.
        /// </summary>
        private void AfterSpeechActions (ref SpeechExchange eSpeechExchange)
        {
            if (_holdShortRunway == null)
                return;
            AircraftReachedHoldShortSpeech (_holdShortRunway, ref eSpeechExchange);
        }
    }
}
