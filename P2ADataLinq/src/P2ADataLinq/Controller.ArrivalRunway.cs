/*
 * Answers a pilot's request for the assigned arrival runway and, when the controller in contact is
 * a tower, turns that request into a landing clearance. GiveAssignedArrivalRunway first checks
 * whether any ATC is set, what type it is and how far the aircraft is from the assigned runway. It
 * then replies directly, hands the call to a tower found for the arrival airport, or falls back to
 * unicom-style phrasing. On the tower path it records the requested landing type in
 * LandingIntention, reports sequence among AI traffic on final, fills in a missing assigned runway
 * and calls CompleteClearToLand, which picks the clearance wording and updates flight state. Every
 * reply is appended twice to the SpeechExchange passed by reference: spoken text using SpokenName
 * and display text using RwyName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Controls interaction with the flight simulator via a&nbsp;hub-and-spoke model.&nbsp;
    /// Provides (or has provisions to provide):
    /// <ul>
    /// <li>Ground control [of the airport of departure]</li>
    /// <li>Tower control [of the airport of departure]</li>
    /// <li>Approach Control [departure]</li>
    /// <li>Center Control [departure]</li>
    /// 
    /// <li>Center Control [enroute]</li>
    /// <li>Approach Control [arrival]</li>
    /// <li>Tower Control [of the airport of arrival]</li>
    /// <li>Ground Control [of the airport of arrival]</li>
    /// </ul>
    /// Note that the following flight states are not mentioned above: push back, taxiing, enroute, approach vectors, final vectors, final, landing, landing pattern.
    /// </summary>
    public partial class Controller : NotifyPropertyChangedBase
    {
        
        /// <summary>
        /// Landing type last requested from the tower. It keeps its value between calls, so a
        /// request without a LandingRequestType subject reuses the earlier choice.
        /// CompleteClearToLand reads it to choose the clearance.
        /// </summary>
        public string LandingIntention { get; set; }

        /// <summary>
        /// Builds the reply by appending to the exchange's phrases. Only the tower branch, outside
        /// the vectored-visual and landing-pattern cases, goes on to issue a clearance through
        /// CompleteClearToLand.
        /// </summary>
        void GiveAssignedArrivalRunway(SpeechInteraction request, ref SpeechExchange exchange)
        {
            logger.Info($"Entering GiveAssignedArrivalRunway");
            // need to handle requests to controllers other than the assigned departure-position controller
            if (ATC == null) // tower is human controlled in this case, so we don't have to worry about whether there is an ATC to which the request should be routed
            {
                // With no ATC, only this fragment is appended to both phrases, and nothing else in
                // the method runs.
                exchange.InitialPhrase += $"No response from ";
                exchange.DisplayPhrase += $"No response from ";
            } else
            {
                // Because && binds tighter than ||, the request is refused if the controller is
                // neither tower, approach nor center, whatever the distance. It is also refused
                // for any controller type once an assigned runway exists more than 30.0 away.
                // Example: a tower controller at 35 from the runway is refused.
                if ((ATC.IsTower == false) && (ATC.IsApproach == false) && (ATC.IsCenter == false) || ((ATCMgr.AssignedRunway != null) && (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 30.0)))
                {
                    exchange.InitialPhrase += $"We're not in contact, {ATC.FullName} ATC can not help you with that";
                    exchange.DisplayPhrase += $"We're not in contact, {ATC.FullName} ATC can not help you with that";
                    return;
                } else
                {
                    if ((ATCMgr.AssignedRunway != null))
                    {
                        // This step is reached only within 30.0 of the runway, so the
                        // visual-approach reply covers the band from just over 20.0 to 30.0.
                        if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 20.0)
                        {
                            // With no approach assigned, the request goes on as for any approach
                            // that is not visual.
                            if (ATCMgr.AssignedApproach?.Type == P2AEnums.ApproachType.Visual)
                            {
                                exchange.InitialPhrase += $"assigned arrival runway is {ATCMgr.AssignedRunway.SpokenName}.";
                                exchange.ResponsePhrase = "call the tower and request the active runway";
                                exchange.DisplayPhrase += $"assigned arrival runway is {ATCMgr.AssignedRunway.RwyName}.";
                                exchange.DisplayResponsePhrase = "call the tower and request runway information";
                                return;
                            }
                        }
                    }
                    // if the nearby controller isn't a tower, but we're on final, request a tower
                    if (ControllerIsTower() == false)
                    {
                        // When no tower can be assigned, the reply falls back to an unicom-style
                        // self-introduction. A visual approach gets a runway of "unknown", and
                        // other approaches name the approach's airport (with none, the arrival
                        // runway's).
                        if (ATCMgr.AssignTowerController(ATCMgr.AssignedArrivalRunway._Airport))
                        {
                            // No clearance is given on this path; only a later call that reaches
                            // the tower branch produces one.
                            GenerateTowerControllerResponseToRadioCall(ATCMgr.AssignedController, ref exchange, prependWinds: false, overridePastTense: true);
                        } else
                        {
                            SpeechHelper.InitiateIntroductionOfOurselves(ref exchange, false);
                            if (ATCMgr.AssignedApproach?.Type == P2AEnums.ApproachType.Visual)
                            {
                                SpeechHelper.GenerateUnicomAssignedArrivalRunwaySpecify(ref exchange, "unknown");                                
                            } else
                            {
                                SpeechHelper.GenerateUnicomAssignedArrivalRunway(ref exchange, ATCMgr.AssignedApproach?._Airport ?? ATCMgr.AssignedArrivalRunway._Airport);
                            }

                        }
                    }
                    else
                    {
                        if (ControllerIsTower())
                        {
                            // A subject value from this request overrides any stored intention.
                            // With none given and none stored, a full-stop landing is assumed.
                            var desiredPhrase = request.GetSubjectValue("LandingRequestType");
                            if (desiredPhrase != null)
                            {
                                this.LandingIntention = desiredPhrase;
                            } else if (string.IsNullOrEmpty(this.LandingIntention))
                                this.LandingIntention = "FullStop";

                            // A vectored visual approach only gets a position report rounded to a
                            // whole number, not a clearance. StartVectorMonitor is added to the
                            // long-lived triggers.
                            if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.VectoredVisualApproach)
                            {
                                exchange.InitialPhrase += $"Tower: you are vectored to make your approach to runway {SpeechGenerator.GenerateSmallNumberPhonetic(Convert.ToDouble(Math.Round(DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position), 0)))} kilometers from the end";
                                exchange.DisplayPhrase += $"Tower: you are vectored to make your approach to runway {Math.Round(DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position), 0)} kilometers from the end";
                                DataMgr.FltStateMgr.LongHandledTriggers.Add("StartVectorMonitor");
                            }
                            else
                            {
                                // Once StartLandingPattern has been handled, this branch does
                                // nothing, so no sequence report and no clearance are produced.
                                if (DataMgr.FltStateMgr.HandledTriggers.Contains("StartLandingPattern") == false)
                                {
                                    DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(ATCMgr.AssignedRunway);
                                    int aircraftInPattern = DataMgr.AITrafficMgr.AITrafficOnFinal.Count;
                                    if (aircraftInPattern > 0)
                                    {
                                        // The list must be refreshed just above before counting.
                                        // Aircraft on final for other runways are left out, and if
                                        // none match, no sequence number is spoken.
                                        List<AIAcft> acftOnThisRunway = DataMgr.AITrafficMgr.AITrafficOnFinal.Where(p => p._Runway.Designation == ATCMgr.AssignedRunway.Designation).ToList();
                                        if (acftOnThisRunway.Count > 0)
                                        {
                                            // The pilot follows every AI aircraft on this runway.
                                            // Example: two matching aircraft give "number three"
                                            // spoken and "number 3" displayed.
                                            aircraftInPattern = acftOnThisRunway.Count + 1;
                                            exchange.InitialPhrase += $"you are number {SpeechGenerator.GenerateSmallNumberPhonetic(aircraftInPattern)}.";
                                            exchange.DisplayPhrase += $"you are number {aircraftInPattern.ToString()}.";
                                        }
                                    }
                                    if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.LandingPattern)
                                    {
                                        // we have just been cleared to land in the last exchange, so don't continue to alert the pilot to traffic
                                        ATCMgr.KillTrafficAlerts = true;
                                    }
                                    // CompleteClearToLand reads the assigned runway's names, so it
                                    // is filled here first. The sources are tried in order: the
                                    // assigned approach, the ATC flight plan's active approach,
                                    // then the GPS flight plan's active approach.
                                    if (ATCMgr.AssignedRunway == null)
                                    {
                                        if (ATCMgr.AssignedApproach != null)
                                        {
                                            ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                                        }
                                        else if ((DataMgr.ATCFltPlan != null) && DataMgr.ATCFltPlan.ActiveApproach != null)
                                        {
                                            ATCMgr.AssignedRunway = DataMgr.ATCFltPlan.ActiveApproach._Runway;
                                        } else if ((DataMgr.GPSFltPlan != null) && DataMgr.GPSFltPlan.ActiveApproach != null)
                                        {
                                            ATCMgr.AssignedRunway = DataMgr.GPSFltPlan.ActiveApproach._Runway;
                                        }
                                        else
                                        {
                                            // With no runway from any source, the request is
                                            // denied and no clearance or state change follows.
                                            exchange.InitialPhrase += $"your request is denied.";
                                            exchange.DisplayPhrase += $"your request is denied.";
                                            exchange.ResponsePhrase = "ok, I really need to check this and get back to you";
                                            exchange.DisplayResponsePhrase = "ok, I really need to check this and get back to you";
                                            return;
                                        }

                                    }
                                    // LandingIntention has been set above, so the clearance chosen
                                    // matches this or an earlier request.
                                    CompleteClearToLand(ref exchange);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the clearance for LandingIntention and moves the flight state to ClearedToLand
        /// or ClearedTouchAndGo. Winds are prefixed only on the first clearance, so a repeated
        /// request does not repeat them.
        /// </summary>
        void CompleteClearToLand(ref SpeechExchange exchange)
        {
            logger.Info($"Entering CompleteClearToLand");
            // A null intention becomes the empty string and so reaches the default case, as does
            // any value other than the three names.
            switch (this.LandingIntention ?? "")
            {
                case "TouchAndGo":
                case "StopAndGo":
                    // Winds are skipped when the state already shows a landing clearance, so they
                    // are given once per clearance sequence.
                    if (new P2AEnums.FlightState[] { P2AEnums.FlightState.ClearedToLand, P2AEnums.FlightState.ClearedTouchAndGo }.Contains(DataMgr.FltStateMgr.State) == false)
                    {
                        exchange.InitialPhrase += $"{SpeechGenerator.SpokenWinds(Airport)}.";
                        exchange.DisplayPhrase += $"{SpeechGenerator.DisplayWinds(Airport)}.";
                    }
                    // The units setting, not the requested name, picks the wording. With English
                    // units a StopAndGo request is also cleared as a touch and go, and with other
                    // units a TouchAndGo request is cleared as a stop and go.
                    if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                    {
                        exchange.InitialPhrase += $"you are cleared for a touch and go landing runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayPhrase += $"you are cleared for a touch and go landing runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    else
                    {
                        exchange.InitialPhrase += $"you are cleared for a stop and go landing runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayPhrase += $"you are cleared for a stop and go runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    // The ClearToLand trigger is added in each of the two named cases, but not in
                    // the default case.
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearToLand");
                    if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                    {
                        exchange.ResponsePhrase = $"ok, cleared for a tough and go landing on runway {ATCMgr.AssignedRunway.SpokenName}";
                        exchange.DisplayResponsePhrase = $"ok, cleared for a touch and go landing on runway {ATCMgr.AssignedRunway.RwyName}";
                    }
                    else
                    {
                        exchange.ResponsePhrase = $"cleared for a stop and go landing runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayResponsePhrase = $"cleared for a stop and go landing runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    // Both touch-and-go and stop-and-go end in ClearedTouchAndGo, which the wind
                    // check above treats as already cleared.
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedTouchAndGo;
                    break;
                case "FullStop":
                    // This uses the same once-only wind rule as the touch-and-go case.
                    if (new P2AEnums.FlightState[] { P2AEnums.FlightState.ClearedToLand, P2AEnums.FlightState.ClearedTouchAndGo }.Contains(DataMgr.FltStateMgr.State) == false)
                    {
                        exchange.InitialPhrase += $"{SpeechGenerator.SpokenWinds(Airport)}.";
                        exchange.DisplayPhrase += $"{SpeechGenerator.DisplayWinds(Airport)}.";
                    }
                    // English units add a lights phrase and a discretionary full-stop readback;
                    // other units use the plain cleared-to-land wording.
                    if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                    {
                        exchange.InitialPhrase += $"luminarys are high and you are cleared for a full stop landing runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayPhrase += $"luminarys are high and you are cleared for a full stop landing runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    else
                    {
                        exchange.InitialPhrase += $"you are cleared to land runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayPhrase += $"you are cleared to land runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearToLand");
                    if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                    {
                        exchange.ResponsePhrase = $"ok, cleared for a full stop on runway {ATCMgr.AssignedRunway.SpokenName} at your discretion";
                        exchange.DisplayResponsePhrase = $"ok, cleared for a full stop on runway {ATCMgr.AssignedRunway.RwyName} at your discretion";
                    }
                    else
                    {
                        exchange.ResponsePhrase = $"cleared to land runway {ATCMgr.AssignedRunway.SpokenName}.";
                        exchange.DisplayResponsePhrase = $"cleared to land runway {ATCMgr.AssignedRunway.RwyName}.";
                    }
                    // After a full stop, the state becomes ClearedToLand, which suppresses winds
                    // on any later clearance.
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
                    break;
                default:
                    // An unrecognised intention is cleared only when the assigned controller is
                    // tower-equivalent. Otherwise nothing is appended and the flight state is left
                    // unchanged.
                    if (ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Tower, false)) {
                        if (new P2AEnums.FlightState[] { P2AEnums.FlightState.ClearedToLand, P2AEnums.FlightState.ClearedTouchAndGo }.Contains(DataMgr.FltStateMgr.State) == false)
                        {
                            exchange.InitialPhrase += $"{SpeechGenerator.SpokenWinds(Airport)}.";
                            exchange.DisplayPhrase += $"{SpeechGenerator.DisplayWinds(Airport)}.";
                        }
                        // With English units the wording comes from
                        // SpeechHelper.InitiateClearToLand. Otherwise the four phrases are set
                        // here from the assigned runway.
                        if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                            SpeechHelper.InitiateClearToLand(ref exchange, Airport);
                        else
                        {
                            exchange.InitialPhrase += $"you are cleared to land runway {ATCMgr.AssignedRunway.SpokenName}.";
                            exchange.DisplayPhrase += $"you are cleared to land runway {ATCMgr.AssignedRunway.RwyName}.";
                            exchange.ResponsePhrase = $"cleared to land runway {ATCMgr.AssignedRunway.SpokenName}.";
                            exchange.DisplayResponsePhrase = $"cleared to land runway {ATCMgr.AssignedRunway.RwyName}.";
                        }
                        // The state changes only inside the tower check, so a non-tower controller
                        // in the default case leaves any earlier clearance state in place.
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
                    }
                    break;
            }
        }
    }
}
