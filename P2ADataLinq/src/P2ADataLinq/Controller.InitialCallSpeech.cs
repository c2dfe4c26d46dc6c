/*
 * Answers a pilot's first call to a controller by building the reply in spex, keeping the spoken
 * InitialPhrase and the on-screen DisplayPhrase in step, while updating shared state in
 * DataMgr.FltStateMgr, ATCMgr.AssignedController and the active channel's speech exchange manager.
 * Control runs through early-exit checks (identification-only calls, aircraft on the ground,
 * flight-following altitude requests, repeat calls on an already greeted frequency, redirects to
 * the assigned controller) before choosing a tower, approach, departure or center handler by
 * controller type. Every exit path clears ControllerChangeInProgress. After the handler, a landing
 * or contact-change phrase and possibly a greeting are appended.
 */
using Newtonsoft.Json;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using SharpDX.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using static P2ADataLinq.Data.DataMgr;
using System.Windows.Media.Animation;
using System.Security.Policy;
using FuzzySharp;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region  Speech

        /// <summary>
        /// spex is passed by ref and mostly appended to, so the caller's InitialPhrase is the
        /// starting text of the reply. InitialPhrase must not be null when an altitude subject is
        /// present, because it is lowered and searched for "cleared".
        /// </summary>
        internal void Speech(SpeechInteraction speech, ref SpeechExchange spex)
        {

            // The exchange is marked as initial contact before any branch runs, so every exit, the
            // early ones included, returns it with this type.
            spex.Type = SpeechExchangeType.InitialContact;
            // The identification reply is chosen in three cases: the full text contains the phrase
            // (ignoring case); the call names exactly two subjects, callsign and destination; or
            // flight following is off, there is no usable IFR plan (no plan, a VFR plan, or no
            // destination) and the sarcastic subject's value is not "x-plane".
            if (speech.FullText.IndexOf("UNREADABLE_PHRASE", StringComparison.OrdinalIgnoreCase) >= 0 || (speech.Subjects.Count == 2 && speech.GetSubject("callsign")!=null && speech.GetSubject("destination") != null) || ((!userAcft.VFRFlightFollowingActivated)&&((DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR || DataMgr.ATCFltPlan.DestinationAirport == null) && speech.GetSubjectValue("sarcastic") != "x-plane")))
            { 
                // These lines assign rather than append, so any text already in spex is replaced
                // by "This is <FullName> tower frequency ".
                spex.InitialPhrase = "This is " + ATC.FullName;
                spex.DisplayPhrase = "This is " + ATC.FullName;
                spex.InitialPhrase += " tower frequency ";
                spex.DisplayPhrase += " tower frequency ";
                ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                return;
            }

            // On the ground no reply text is added, so spex goes back holding only what the caller
            // put in it.
            if(userAcft.OnGround)
            {
                ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                return;
            }

            var senAlt = speech.GetSubject("altitude");
            // An altitude subject counts only while the reply does not yet contain "cleared", in
            // any case.
            if (senAlt != null && !spex.InitialPhrase.ToLower().Contains("cleared"))
            {
                // The flight-following branch runs when flight following is active or the state is
                // already one of the three flight-following states.
                if (DataMgr.userAcft.VFRFlightFollowingActivated || (new List<FlightState>{ FlightState.VFRFlightFollowArrival, FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing}).Contains(DataMgr.FltStateMgr.State))
                {
                    // The altitude is parsed only when the text says "altitude" or "feet", so an
                    // altitude subject on its own still gets the clearance below but no
                    // assignment.
                    if (speech.FullText.ToLower().Contains("altitude") || speech.FullText.ToLower().Contains("feet"))
                    {
                        int alt = SpeechGenerator.SpokenAltitudeToInteger(speech.GetSubjectValue("altitude"));
                        // A parsed altitude of zero or less, or a missing flight plan, skips both
                        // the terrain check and the assignment.
                        if (DataMgr.ATCFltPlan != null && alt > 0)
                        {
                            int minimumSafeAltitude = DataMgr.ATCFltPlan.MinimumSafeAltitude;
                            // For example, a minimum safe altitude of 4500 and a request of 3500
                            // replaces the reply with the terrain warning. The steps after this
                            // still run, so the assignment and the clearance text follow the
                            // warning.
                            if (alt < minimumSafeAltitude)
                            {
                                spex.InitialPhrase = "There's terrain at that altitude. You need to file instrument flight rules.";
                                spex.DisplayPhrase = "There's terrain at that altitude. You need to file instrument flight rules.";
                            }

                            // The requested altitude is stored whether or not it passed the
                            // terrain check.
                            ATCMgr.AssignedAltitude = alt;
                            logger.Info("Flight Following altitude assignment: " + alt.ToString());
                            if (ATCMgr.AssignedAltitude > 0)
                            {
                                // The ATCInfo entry carries the assigned altitude with the
                                // exchange, typed as an altitude.
                                spex.ATCInfos.Add(new ATCInfo("Assigned Altitude", ATCMgr.AssignedAltitude.ToString(), global::ATCInfoType.Altitude));
                            }
                        }
                    }

                    // The landing phrase is placed before the clearance text so that the clearance
                    // ends the reply.
                    HandleLandingPhraseDisplayText(ref spex, true, false);
                    spex.InitialPhrase += " Cleared for flight following.";
                    spex.DisplayPhrase += " Cleared for flight following.";
                    // Any of the three flight-following states collapses to the en-route one here.
                    DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                    // An existing assignment is kept; this controller is taken only when none is
                    // set.
                    if(ATCMgr.AssignedController == null)
                    {
                        ATCMgr.AssignedController = this.ATC;
                    }
                    ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                    return;
                }
            }

            logger.Info("Speech Request");

            // Setting a controller here ensures the Matches call further down never runs on a null
            // AssignedController.
            if (ATCMgr.AssignedController == null)
            {
                ATCMgr.AssignedController = this.ATC;
            }
            

            // _greetedFreq holds the last frequency that was greeted, so only the first call on a
            // new frequency gets a greeting.
            if (_greetedFreq != this.ATC.Freq)
            {
                // In landing states the greeting is skipped and the frequency is not recorded, so
                // a later call on this frequency can still be greeted.
                if (!new FlightState[] { FlightState.ClearedToLand, FlightState.ClearedTouchAndGo, FlightState.LandingPattern }.Contains(DataMgr.FltStateMgr.State))
                {
                    spex.InitialPhrase += ", " + SpeechGenerator.SpokenRandomGreeting() + ".";
                    spex.DisplayPhrase += ", " + SpeechGenerator.SpokenRandomGreeting() + ".";
                    _greetedFreq = this.ATC.Freq;
                }
            }
            else
            {
                // On a repeat call during flight following the reply gets at most a greeting, and
                // no handler runs.
                if (new FlightState[] { FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing, FlightState.VFRFlightFollowArrival }.Contains(DataMgr.FltStateMgr.State))
                {
                    // The greeting is added only when the reply so far holds a valid callsign.
                    if (CallSignMgr.CallSignIsValid(spex.InitialPhrase))
                    {
                        spex.InitialPhrase += ", " + SpeechGenerator.SpokenRandomGreeting() + ", ";
                        spex.DisplayPhrase += ", " + SpeechGenerator.SpokenRandomGreeting() + ", ";
                    }
                    ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                    return;
                }
            }

            // While c544db2bb35786547cfab01fd85b77b57 is set, a call with landing intentions
            // clears it and asks for the position again, so this happens once per setting. Without
            // landing intentions the call falls through and skips the controller-match checks
            // below.
            if (c544db2bb35786547cfab01fd85b77b57)
            {
                if(speech.GetSubject("landing-intentions")!=null)
                {
                    c544db2bb35786547cfab01fd85b77b57 = false;
                    spex.InitialPhrase += " Sorry negative contact, say your position again.";
                    spex.DisplayPhrase += " Sorry negative contact, say your position again.";
                    ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                    return;
                }
            }
            else
            {
                // A departure-type controller contacted in the DepartureIFR state becomes the
                // assigned controller at once.
                if (this.ATC.IsEquivalentType(ATCCtlrType.Departure, false) && DataMgr.FltStateMgr.State == FlightState.DepartureIFR)
                {
                    ATCMgr.AssignedController = this.ATC;
                }
                else if (ATCMgr.AssignedController.Matches(this.ATC, false) == false)
                {
                    // In an IFR state, a call to a controller other than the assigned one sends
                    // the pilot back to the assigned controller instead of being answered. The
                    // flag is cleared before ChangeATCFrequency runs.
                    if (DataMgr.FltStateMgr.IsValidIFRState(DataMgr.FltStateMgr.State))
                    {
                        ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;
                        ChangeATCFrequency(ATCMgr.AssignedController, ref spex, false, true);
                        return;
                    }
                }

            }

            // The state transition runs before the switch, so each handler below sees the updated
            // flight state.
            HandleFlightStateTransition();

            switch (this.ATC._Type)
            {
                case ATCCtlrType.App_Dep:
                case ATCCtlrType.RadarDirector:
                case ATCCtlrType.AirportRadarControl:
                    // Radar-type controllers act as departure while the flight is in a takeoff or
                    // departure state.
                    if (new FlightState[] { FlightState.TakeoffIFR, FlightState.TakeoffVFR, FlightState.DepartureIFR, FlightState.FlightPlanReadbackCorrect, FlightState.DepartureVFR, FlightState.DepartureVFRFlightFollowing }.Contains(DataMgr.FltStateMgr.State))
                    {
                        HandleDepartureAndApproachTypeRadarControl(speech, ref spex);
                        if (DataMgr.FltStateMgr.State != FlightState.DepartureIFR)
                        {
                            // A pending TakeoffInitialClimb trigger moves the flight to
                            // DepartureIFR and is removed, so it is used once. The break also
                            // skips the flight-following override below.
                            if ( DataMgr.FltStateMgr.LongHandledTriggers.Contains("TakeoffInitialClimb") )
                            {
                                DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
                                DataMgr.FltStateMgr.LongHandledTriggers.Remove("TakeoffInitialClimb");
                                break;
                            }
                        }
                        // With flight following active, the state is forced to the
                        // flight-following departure state, replacing any state the handler set.
                        if(DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            DataMgr.FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
                        }
                    }
                    else 
                    if(DataMgr.FltStateMgr.State == FlightState.Initialized)
                    {
                        // The departure side is chosen when this airport is the plan's departure
                        // airport, or when the aircraft is nearer the departure than the
                        // destination. For example, 5 nm from departure and 80 nm from destination
                        // means departure. The distance test runs whenever the first test fails,
                        // and only when the plan and both its airports are present.
                        if ((DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null && Airport != null
                                && (Airport.IcaoCode ?? "") == (DataMgr.ATCFltPlan.DepartureAirport.IcaoCode ?? ""))
                            || (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null
                                && DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position) < DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position)))
                        {
                            HandleDepartureAndApproachTypeRadarControl(speech, ref spex);
                            // Here the trigger is checked only when the handler left the flight in
                            // TakeoffIFR.
                            if (DataMgr.FltStateMgr.State == FlightState.TakeoffIFR)
                            {
                                if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("TakeoffInitialClimb"))
                                {
                                    DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
                                    DataMgr.FltStateMgr.LongHandledTriggers.Remove("TakeoffInitialClimb");
                                }
                            }
                        }
                        else
                        {
                            // When neither test picks the departure side, the approach handler
                            // runs.
                            HandleApproachTypeRadarControl(speech, ref spex);
                        }

                    }
                    else
                    {
                        HandleApproachTypeRadarControl(speech, ref spex);
                    }

                    break;
                case ATCCtlrType.Twr_Apr:
                    // && binds tighter than ||, so the Initialized case needs the aircraft on the
                    // ground and is separate from the listed states.
                    if (new FlightState[] { FlightState.AtDepartureRunway, FlightState.EnRouteVFR, FlightState.LandingPattern, FlightState.TaxiIn, FlightState.TaxiOut, FlightState.ClearedForApproach, FlightState.NumberOneForDeparture, FlightState.ClearedToLineUpAndWait, FlightState.WaitingToCrossRunway }.Contains(DataMgr.FltStateMgr.State) || DataMgr.FltStateMgr.State == FlightState.Initialized && DataMgr.userAcft.OnGround)
                    {
                        HandleTowerTypeRadarControl(speech, ref spex);
                    }
                    else
                    {
                        HandleApproachTypeRadarControl(speech, ref spex);
                    }
                    break;
                // Same state test as Twr_Apr, but outside those states this controller handles
                // departures as well as approaches, not approaches alone.
                case ATCCtlrType.Twr_Dep:
                    if (new FlightState[] { FlightState.AtDepartureRunway, FlightState.EnRouteVFR, FlightState.LandingPattern, FlightState.TaxiIn, FlightState.TaxiOut, FlightState.ClearedForApproach, FlightState.NumberOneForDeparture, FlightState.ClearedToLineUpAndWait, FlightState.WaitingToCrossRunway }.Contains(DataMgr.FltStateMgr.State) || DataMgr.FltStateMgr.State == FlightState.Initialized && DataMgr.userAcft.OnGround)
                    {
                        HandleTowerTypeRadarControl(speech, ref spex);
                    }
                    else
                    {
                        HandleDepartureAndApproachTypeRadarControl(speech, ref spex);
                    }
                    break;
                case ATCCtlrType.Approach:
                    // An approach controller handles a call in TakeoffIFR as a departure.
                    if (DataMgr.FltStateMgr.State == FlightState.TakeoffIFR)
                    {
                        HandleDepartureAndApproachTypeRadarControl(speech, ref spex);
                    }
                    else
                    {
                        HandleApproachTypeRadarControl(speech, ref spex);
                    }
                    break;
                case ATCCtlrType.Departure:
                    HandleDepartureAndApproachTypeRadarControl(speech, ref spex);
                    // The trigger is checked after the handler runs, so a transition made inside
                    // the handler is seen here.
                    if(DataMgr.FltStateMgr.State == FlightState.TakeoffIFR)
                    {
                        if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("TakeoffInitialClimb"))
                        {
                            DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
                            DataMgr.FltStateMgr.LongHandledTriggers.Remove("TakeoffInitialClimb");
                        }
                    }
                    break;
                case ATCCtlrType.Center:
                case ATCCtlrType.RadarControl:
                    HandleCenterTypeRadarControl(speech, ref spex);
                    // After a center handles takeoff, the trigger moves the flight straight to
                    // EnRouteIFR instead of DepartureIFR. The break leaves the switch whether or
                    // not the trigger was present.
                    if (DataMgr.FltStateMgr.State == FlightState.TakeoffIFR)
                    {
                        if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("TakeoffInitialClimb"))
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                            DataMgr.FltStateMgr.LongHandledTriggers.Remove("TakeoffInitialClimb");
                        }
                        break;
                    }
                    // A VFR takeoff or a correct plan readback goes to en-route flight following
                    // only when flight following is active; otherwise the state is left as the
                    // handler set it.
                    if(new FlightState[] {FlightState.TakeoffVFR, FlightState.FlightPlanReadbackCorrect}.Contains(DataMgr.FltStateMgr.State))
                    {
                        if(DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                            if (ATCMgr.AssignedController == null)
                            {
                                ATCMgr.AssignedController = this.ATC;
                            }
                        }

                    }
                    break;
                case ATCCtlrType.Tower:
                case ATCCtlrType.Clr_Gnd_Twr:
                case ATCCtlrType.Gnd_Twr:
                case ATCCtlrType.Twr_Uni:
                case ATCCtlrType.Clr_Twr:
                case ATCCtlrType.Info_Twr:
                    HandleTowerTypeRadarControl(speech, ref spex);
                    break;
                case ATCCtlrType.Information:
                case ATCCtlrType.Info_FIS:
                    // Information and FSS controllers answer only when ATCMgr says they act as a
                    // tower; otherwise nothing is added to the reply.
                    if (ATCMgr.InfoActsAsTower)
                    {
                        HandleTowerTypeRadarControl(speech, ref spex);
                    }
                    break;
                case ATCCtlrType.FSS:
                    if (ATCMgr.FSSActsAsTower)
                    {
                        HandleTowerTypeRadarControl(speech, ref spex);
                    }
                    break;
            }

            // This runs again after the handlers, so an assigned controller exists when the method
            // returns.
            if (ATCMgr.AssignedController == null)
            {
                ATCMgr.AssignedController = this.ATC;
            }

            // In landing clearance states the landing phrase is added directly. In other states it
            // is added only when HandleContactChangeNeeded returns false.
            if (new FlightState[] { FlightState.ClearedToLand, FlightState.ClearedForApproach, FlightState.ClearedTouchAndGo }.Contains(DataMgr.FltStateMgr.State))
            {
                HandleLandingPhraseDisplayText(ref spex, true, false);
            }
            else
                if (HandleContactChangeNeeded(ref spex) == false)
            {
                HandleLandingPhraseDisplayText(ref spex, true, false);
            }

            // This greeting is appended with no separator, directly after whatever text the reply
            // ends with.
            if (CallSignMgr.CallSignIsValid(spex.InitialPhrase))
            {
                spex.InitialPhrase += SpeechGenerator.SpokenRandomGreeting();
                spex.DisplayPhrase += SpeechGenerator.SpokenRandomGreeting();
            }
            ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress = false;

        }

        #endregion


    }
}
