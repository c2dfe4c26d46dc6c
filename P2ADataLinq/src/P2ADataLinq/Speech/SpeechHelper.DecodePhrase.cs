/*
 * Turns a phrase template into concrete radio text by replacing brace-delimited placeholders in
 * both the spoken Phrase and the on-screen DisplayPhrase of a PhraseOption, which is edited in
 * place and returned. It first settles a departure and a destination airport from the ATC flight
 * plan, the GPS flight plan, the active com channel or the aircraft's nearest airport, and then
 * builds the spoken callsign. It then loops over the placeholder titles: values the user already
 * picked in resolvedPhraseVariables win, and the rest come from a switch over shared state in
 * ATCMgr, DataMgr, WxMgr, ComChannelMgr and SpeechGenerator. Passes repeat until no brace is left,
 * a pass changes nothing, or a listed leftover name forces an early return, and only a normal loop
 * exit appends the callsign when it is missing.
 */
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech {
    public partial class SpeechHelper {
        /// <summary>
        /// Returns null when option is null or no com controller is active; otherwise returns the
        /// same option instance after mutating Phrase and DisplayPhrase, so callers that hold the
        /// reference see the edits. Phrase must be non-null, because it is used with Replace
        /// without a check. Several cases return early, which leaves later placeholders unreplaced
        /// and skips the final callsign append.
        /// </summary>
        public static PhraseOption DecodePhrase(PhraseOption option, bool ExplodeRunways = true) {

            if (option == null) return null;

            // This check runs before any text is touched, so a null result always means the option
            // was left unchanged.
            if (P2ASIM.radioStack.ActiveComCtlr == null)
                return null;

            // The controller type is read once here, and the ControllerFacility and ControllerType
            // cases both reuse this snapshot.
            ATCCtlrType ActiveControllerType = P2ASIM.radioStack.ActiveComCtlr._Type;

            // Get nearest airport
            FltPlan flightPlan = DataMgr.ATCFltPlan;

            // The ATC plan is used only when it names both airports. Otherwise the GPS plan is
            // tried, and that plan may itself be null or partial, which the checks below handle.
            if (flightPlan == null || flightPlan.DepartureAirport == null ||
                                      flightPlan.DestinationAirport == null) {
                flightPlan = DataMgr.GPSFltPlan;
            }

            // These two airports feed the ICAO, airport name, runway and DISTANCE cases. Either
            // can stay null, and those cases then leave their placeholder in place.
            Airport nearestDepartureAirport = null;
            Airport nearestDestinationAirport = null;

            // The departure airport comes only from the plan. The destination falls back to the
            // airport of the active channel's controller when the plan has none.
            if (flightPlan != null) {
                //we have been assigned a flight plan
                if (flightPlan.DepartureAirport != null) nearestDepartureAirport = flightPlan.DepartureAirport;

                if (flightPlan.DestinationAirport != null) {
                    //destination was found
                    nearestDestinationAirport = flightPlan.DestinationAirport;
                } else if (ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.controller != null &&
                           ComChannelMgr.ActiveChannel.controller.ATC.Airport != null) {
                    //destination was NOT found, is there an active channel?
                    nearestDestinationAirport = ComChannelMgr.ActiveChannel.controller.ATC.Airport;
                }
            }

            //if we still don't find anything set the departure and destination airport as the nearest airport
            if (DataMgr.userAcft != null && nearestDepartureAirport == null && nearestDestinationAirport == null
                       && nearestDestinationAirport == null) {
                // The nearest airport is used for both roles only when neither airport was found
                // above, so a plan that supplies just one of them keeps the other null.
                nearestDepartureAirport = nearestDestinationAirport =
                    DataMgr.userAcft.NearestAirport;
            }

            // The callsign is rebuilt from the current aircraft profile before SpokenCallSign is
            // read, so a profile change shows up in this phrase.
            CallSignMgr.InitCallSign(AircraftProfileMgr.CurrentAcftProfile);
            string SpokenUserCallsign = CallSignMgr.SpokenCallSign;

            // {CALLSIGN} is replaced up front, so the loop below rarely meets it. Matching ignores
            // case here, while the switch further down compares names exactly.
            option.Phrase = option.Phrase.Replace(@"{CALLSIGN}", SpokenUserCallsign, StringComparison.OrdinalIgnoreCase);
            //displayphrase wont always be populated
            if (option.DisplayPhrase != null) {
                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{CALLSIGN}", SpokenUserCallsign, StringComparison.OrdinalIgnoreCase);
            } else {
                // When no display text exists, it becomes a copy of the spoken phrase with the
                // callsign already filled in, so both strings go through the same replacements
                // below.
                option.DisplayPhrase = option.Phrase;
            }

            //Match all {} sets
            List<string> phraseVariables = GetPhraseVariableTitles(option);
            // Each pass works on the titles found by the previous scan. After the first pass,
            // titles are taken from the Phrase string alone, so placeholders that exist only in
            // DisplayPhrase are not revisited.
            while (phraseVariables.Count > 0) {
                // This snapshot lets the end of the pass detect that nothing changed and stop the
                // loop.
                string phraseBeforePass = option.Phrase;
                // The title is used as the search text as it is. Braces are removed only to form
                // the switch key.
                foreach (string phraseVariableTitle in phraseVariables) {
                    //if the title is a variable name given
                    if (option.resolvedPhraseVariables.Any(pv => pv.Title == phraseVariableTitle)) {
                        //get the correct option data
                        option.Phrase = option.Phrase.Replace(phraseVariableTitle,
                            option.resolvedPhraseVariables.Find(x => x.Title == phraseVariableTitle).SelectedValue.Value,
                            StringComparison.OrdinalIgnoreCase);
                        // The title lookup uses exact ==, but the replacement ignores case. A
                        // title that differs only in case from a resolved variable therefore falls
                        // through to the built-in switch.
                        option.DisplayPhrase = option.DisplayPhrase.Replace(phraseVariableTitle,
                            option.resolvedPhraseVariables.Find(x => x.Title == phraseVariableTitle).SelectedValue.DisplayValue,
                                                                StringComparison.OrdinalIgnoreCase);
                    } else {
                        // The switch key is case-sensitive. For example, "{gate}" gives the key
                        // "gate", which reaches the default branch and leaves the text unchanged.
                        string variableName = phraseVariableTitle.Replace(@"{", "").Replace(@"}", "") ?? "";
                        // Cases that lack their data either leave the placeholder for a later pass
                        // or return at once. An unknown name is left as it is.
                        switch (variableName) {
                            case "CALLSIGN":
                                option.Phrase = option.Phrase.Replace(@"{CALLSIGN}", SpokenUserCallsign, StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{CALLSIGN}", SpokenUserCallsign, StringComparison.OrdinalIgnoreCase);
                                break;
                            case "GATE":
                                // The gate is filled in only when the aircraft is within 0.1
                                // distance units of the nearest gate; otherwise the method returns
                                // here with the placeholder still in the text.
                                Gate nearestGate = DataMgr.userAcft.NearestGate(null);
                                if (DataMgr.userAcft.Position.DistanceTo(nearestGate.Position) < 0.1) {
                                    // The word "gate" is removed from the spoken gate name,
                                    // ignoring case, while the display text uses the full
                                    // GateName.
                                    option.Phrase = option.Phrase.Replace(@"{GATE}", nearestGate.SpokenGateName.Replace(@"gate", "", StringComparison.OrdinalIgnoreCase), StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{GATE}", nearestGate.GateName, StringComparison.OrdinalIgnoreCase);
                                } else {
                                    // This early return skips every remaining title and the final
                                    // callsign append.
                                    return option;
                                }
                                break;
                            case "SELECTED_VALUE":
                                // The first resolved variable stands in for {SELECTED_VALUE}. If
                                // no value was picked, the option is returned with the placeholder
                                // unreplaced.
                                if (option.resolvedPhraseVariables.Count > 0) {
                                    option.Phrase = option.Phrase.Replace(@"{SELECTED_VALUE}", option.resolvedPhraseVariables[0].SelectedValue.Value, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{SELECTED_VALUE}", option.resolvedPhraseVariables[0].SelectedValue.DisplayValue, StringComparison.OrdinalIgnoreCase);
                                } else {
                                    return option;
                                }
                                break;
                            case "ATIS-INFO":
                                // Concatenating with an empty string yields a string even when the
                                // ATIS name is null, so the placeholder is removed in that case.
                                option.Phrase = option.Phrase.Replace(@"{ATIS-INFO}", @"" + WxMgr.ATISInfoName, StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ATIS-INFO}", @"" + WxMgr.ATISInfoName, StringComparison.OrdinalIgnoreCase);
                                break;
                            case "AssignedSquawkCode":
                                // The spoken form comes from SpokenAssignedSquawkCode, and the
                                // display shows the raw code through ToString.
                                option.Phrase = option.Phrase.Replace(@"{AssignedSquawkCode}", ATCMgr.SpokenAssignedSquawkCode, StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{AssignedSquawkCode}", ATCMgr.AssignedSquawkCode.ToString(), StringComparison.OrdinalIgnoreCase);
                                break;
                            case "AssignedFrequency":
                                // With no assigned controller, both strings get an empty value,
                                // and the placeholder simply disappears.
                                option.Phrase = option.Phrase.Replace(@"{AssignedFrequency}", ATCMgr.AssignedController?.SpokenFreq ?? "", StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{AssignedFrequency}", ATCMgr.AssignedController?.FrequencyStr ?? "", StringComparison.OrdinalIgnoreCase);
                                break;
                            case "ControllerName":
                                // Priority runs from the assigned controller to the active
                                // channel's controller to an empty string. The display text also
                                // uses the spoken name.
                                if (ATCMgr.AssignedController != null) {
                                    option.Phrase = option.Phrase.Replace(@"{ControllerName}", ATCMgr.AssignedController.SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerName}", ATCMgr.AssignedController.SpokenName, StringComparison.OrdinalIgnoreCase);
                                } else if (ComChannelMgr.ActiveChannel.controller != null) {
                                    option.Phrase = option.Phrase.Replace(@"{ControllerName}", ComChannelMgr.ActiveChannel.controller.ATC.SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerName}", ComChannelMgr.ActiveChannel.controller.ATC.SpokenName, StringComparison.OrdinalIgnoreCase);
                                } else {
                                    option.Phrase = option.Phrase.Replace(@"{ControllerName}", "", StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerName}", "", StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "ControllerFacility":
                                // The assigned controller is preferred. Otherwise the spoken form
                                // of the active controller type is used, with All and None giving
                                // an empty string.
                                if (ATCMgr.AssignedController != null) {
                                    option.Phrase = option.Phrase.Replace(@"{ControllerFacility}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerFacility}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.OrdinalIgnoreCase);
                                } else {
                                    // The type captured at method entry is used here, not a fresh
                                    // read.
                                    switch (ActiveControllerType) {
                                        case ATCCtlrType.All:
                                        case ATCCtlrType.None:
                                            option.Phrase = option.Phrase.Replace(@"{ControllerFacility}", "", StringComparison.OrdinalIgnoreCase);
                                            option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerFacility}", "", StringComparison.OrdinalIgnoreCase);
                                            break;
                                        default:
                                            option.Phrase = option.Phrase.Replace(@"{ControllerFacility}", SpeechGenerator.SpokenATCControllerType(ActiveControllerType), StringComparison.OrdinalIgnoreCase);
                                            option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerFacility}", SpeechGenerator.SpokenATCControllerType(ActiveControllerType), StringComparison.OrdinalIgnoreCase);
                                            break;
                                    }
                                }
                                break;
                            case "ControllerType":
                                // This case checks in the reverse order of ControllerFacility: the
                                // active controller type comes first, and only None falls back to
                                // the assigned controller. All is not excluded here.
                                if (ActiveControllerType != ATCCtlrType.None) {
                                    var controllerTypeSpoken = SpeechGenerator.SpokenATCControllerType(ActiveControllerType);
                                    option.Phrase = option.Phrase.Replace(@"{ControllerType}", controllerTypeSpoken, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerType}", controllerTypeSpoken, StringComparison.OrdinalIgnoreCase);
                                } else {
                                    option.Phrase = option.Phrase.Replace(@"{ControllerType}", ATCMgr.AssignedController?.SpokenTypeName ?? "", StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ControllerType}", ATCMgr.AssignedController?.SpokenTypeName ?? "", StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "AssignedHeading":
                                option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", ATCMgr.SpokenAssignedHeading, StringComparison.OrdinalIgnoreCase);
                                // The display shows the raw AssignedHeading value joined as text,
                                // while the spoken form comes from SpokenAssignedHeading.
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", @"" + ATCMgr.AssignedHeading, StringComparison.OrdinalIgnoreCase);
                                break;
                            case "DepartureAPICAO":
                                if (nearestDepartureAirport != null) {
                                    // The display text also gets the spoken ICAO code. If no
                                    // departure airport was found, {DepartureAPICAO} stays for
                                    // later passes.
                                    option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", nearestDepartureAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", nearestDepartureAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "ARRIVAL_ICAO":
                            case "DestinationAPICAO":
                            case "DESTINATION_ICAO":
                                // All three destination aliases are replaced at once, so later
                                // titles for the other aliases find nothing left to replace in
                                // this pass.
                                if (nearestDestinationAirport != null) {
                                    option.Phrase = option.Phrase
                                        .Replace(@"{DestinationAPICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{ARRIVAL_ICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DESTINATION_ICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);

                                    option.DisplayPhrase = option.DisplayPhrase
                                        .Replace(@"{DestinationAPICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{ARRIVAL_ICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DESTINATION_ICAO}", nearestDestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "ArrivalAPName":
                            case "DestinationAPName":
                                // Both aliases get the airport's SpokenName in the spoken and the
                                // display text alike.
                                if (nearestDestinationAirport != null) {
                                    option.Phrase = option.Phrase
                                        .Replace(@"{ArrivalAPName}", nearestDestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DestinationAPName}", nearestDestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase
                                        .Replace(@"{ArrivalAPName}", nearestDestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DestinationAPName}", nearestDestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "DISTANCE":
                                // On the ground, the distance is always measured to the nearest
                                // airport.
                                Airport airportDistance = DataMgr.userAcft.NearestAirport;

                                //if we are not on the ground then we will have a destination airport and we must use that
                                //and not use the closest airport for our distance until have landed
                                if (!DataMgr.userAcft.OnGround && (airportDistance == null || ComChannelMgr.ActiveChannel?.controller?.Airport == null ||
                                    airportDistance.IcaoCode != ComChannelMgr.ActiveChannel.controller.Airport.IcaoCode)) {
                                    // In the air, the destination is used unless the nearest
                                    // airport has the same ICAO code as the active channel
                                    // controller's airport. For example, if the nearest airport is
                                    // the one being talked to, that airport is kept; otherwise the
                                    // destination is used, which may be null and skips the
                                    // replacement.
                                    airportDistance = nearestDestinationAirport;
                                }

                                if (airportDistance != null) {
                                    //get the distance to the nearest airport
                                    int distNM = 0;
                                    if (airportDistance != null) {
                                        // The distance is rounded to a whole number. For example,
                                        // 1.4 becomes 1 and 2.6 becomes 3.
                                        distNM = (int)Math.Round(DataMgr.userAcft.Position.DistanceTo(airportDistance.Position), 0);
                                    }

                                    // Values under 2 read "Less than 2" with no unit. From 2
                                    // upward, the spoken distance is followed by " miles", so 1.4
                                    // gives "Less than 2" and 2.6 gives the spoken form of 3 plus
                                    // " miles".
                                    var distanceStr = (distNM < 2 ? "Less than 2" : @"" + SpeechGenerator.SpokenDistance(distNM)) + (distNM < 2 ? "" : " miles");
                                    var distanceStrDisplay = (distNM < 2 ? "Less than 2" : SpeechGenerator.DisplayDistance(distNM)) + (distNM < 2 ? "" : " miles");
                                    // The bearing text is appended straight after the distance
                                    // with no separator added here.
                                    var bearingStr = @"" + DataMgr.userAcft.GetCompassBearingFromGeoPoint(airportDistance.Position);
                                    option.Phrase = option.Phrase
                                                .Replace(@"{DISTANCE}", distanceStr + bearingStr, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase
                                                .Replace(@"{DISTANCE}", distanceStrDisplay + bearingStr, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "NearestDestinationAirport":
                                Airport airport;
                                // When the position is known, the airport nearest the current
                                // position is used; otherwise the destination chosen above is
                                // used. Both strings get the airport's plain Name.
                                if (DataMgr.userAcft != null && DataMgr.userAcft.Position != null && !DataMgr.userAcft.Position.IsEmpty)
                                    airport = DataMgr.GetNearestAirport(DataMgr.userAcft.Position);
                                else
                                    airport = nearestDestinationAirport;

                                option.Phrase = option.Phrase
                                    .Replace(@"{" + variableName + "}", @"" + airport.Name + @"", StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase
                                    .Replace(@"{" + variableName + "}", @"" + airport.Name + @"", StringComparison.OrdinalIgnoreCase);
                                break;
                            case "TIME_ZULU":
                                // TimeSpan.ToString gives an "hh:mm:ss" string that can include
                                // fractional seconds. The speech generator parses this string,
                                // while the display path is given the TimeSpan itself.
                                string zTime = SpeechGenerator.GenerateTimePhonetic(DateTime.Now.ToUniversalTime().TimeOfDay.ToString(), true);
                                option.Phrase = option.Phrase
                                    .Replace(@"{" + variableName + "}", zTime, StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase
                                    .Replace(@"{" + variableName + "}", SpeechGenerator.DisplayTime(DateTime.Now.ToUniversalTime().TimeOfDay, true), StringComparison.OrdinalIgnoreCase);
                                break;
                            case "ArrivalApproachType":
                            case "DestinationAirportApproachType":
                                // This case fills the {ArrivalApproachType} and
                                // {DestinationAirportApproachType} placeholders. It is
                                // skipped while {ArrivalApproach} or {ApproachName} is still in
                                // the phrase.
                                if (ATCMgr.AssignedApproach != null && !option.Phrase.Contains(@"{ArrivalApproach}") &&
                                    !option.Phrase.Contains(@"{ApproachName}")) {
                                    // The approach TypeStr is used for both spoken and display
                                    // text. When the guard is false, the placeholders stay and can
                                    // be filled on a later pass.
                                    option.Phrase = option.Phrase.Replace(@"{ArrivalApproachType}", ATCMgr.AssignedApproach.TypeStr, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DestinationAirportApproachType}", ATCMgr.AssignedApproach.TypeStr, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{ArrivalApproachType}", ATCMgr.AssignedApproach.TypeStr, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{DestinationAirportApproachType}", ATCMgr.AssignedApproach.TypeStr, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "ArrivalApproachRwy":
                                // This waits for {ArrivalApproachType} to be resolved first. If
                                // the type title comes after the runway title in the list, the
                                // runway is filled only on the next pass, which the outer loop
                                // allows.
                                if (ATCMgr.AssignedApproach != null && !option.Phrase.Contains(@"{ArrivalApproach}") &&
                                    !option.Phrase.Contains(@"{ArrivalApproachType}")) {
                                    // {ARRIVAL_ARWY} is filled here as an alias, because no switch
                                    // case of its own handles it.
                                    option.Phrase = option.Phrase
                                        .Replace(@"{" + variableName + "}", @"" + ATCMgr.AssignedApproach._Runway.SpokenName, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{ARRIVAL_ARWY}", @"" + ATCMgr.AssignedApproach._Runway.SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase
                                        .Replace(@"{" + variableName + "}", @"" + ATCMgr.AssignedApproach._Runway.RwyName, StringComparison.OrdinalIgnoreCase)
                                        .Replace(@"{ARRIVAL_ARWY}", @"" + ATCMgr.AssignedApproach._Runway.RwyName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "DEPARTURE_DRWY":
                                // Only on the ground is the nearest runway taken as the departure
                                // runway. Spoken and display text use SpokenName and RwyName of
                                // that runway.
                                if (DataMgr.userAcft != null && DataMgr.userAcft.OnGround) {
                                    option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", @"" + DataMgr.userAcft.NearestRunway().SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", @"" + DataMgr.userAcft.NearestRunway().RwyName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "DepartureRwy":
                                // This takes the first runway listed for the airport, without
                                // regard to the active or nearest runway. An airport with no
                                // runways leaves the placeholder in place.
                                if (nearestDepartureAirport != null && nearestDepartureAirport._Runways != null && nearestDepartureAirport._Runways.Count > 0) {
                                    option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", @"" + nearestDepartureAirport._Runways.First().SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", @"" + nearestDepartureAirport._Runways.First().RwyName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "DestinationRwy":
                                if (nearestDestinationAirport != null && nearestDestinationAirport._Runways != null && nearestDestinationAirport._Runways.Count > 0) {
                                    option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", @"" + nearestDestinationAirport._Runways.First().SpokenName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", @"" + nearestDestinationAirport._Runways.First().RwyName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            case "AssignedAltitude":
                                // The transition level comes from the airport nearest the current
                                // position, not from the departure or destination airport.
                                option.Phrase = option.Phrase.Replace("{" + variableName + "}", SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, DataMgr.GetNearestAirport(DataMgr.userAcft.Position).TransitionFlightLevelAltitude), StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace("{" + variableName + "}", ATCMgr.AssignedAltitudeStr, StringComparison.OrdinalIgnoreCase);
                                break;
                            case "CurrentTime":
                                // Local time is used here, whereas TIME_ZULU uses UTC.
                                string spokenCurrentTime = SpeechGenerator.GenerateTimePhonetic(DateTime.Now.TimeOfDay.ToString(), false);

                                // {SpokenCurrentAltitude} is filled in the same pass. The spoken
                                // form uses a transition altitude of 0, while the display uses the
                                // aircraft's current transition altitude.
                                option.Phrase = option.Phrase
                                    .Replace(@"{" + variableName + "}", spokenCurrentTime, StringComparison.OrdinalIgnoreCase)
                                    .Replace(@"{SpokenCurrentAltitude}", SpeechGenerator.GenerateAltitudePhonetic(DataMgr.userAcft.AltMSL, 0), StringComparison.OrdinalIgnoreCase);

                                option.DisplayPhrase = option.DisplayPhrase
                                    .Replace(@"{" + variableName + "}", SpeechGenerator.DisplayTime(DateTime.Now.TimeOfDay, false), StringComparison.OrdinalIgnoreCase)
                                    .Replace(@"{SpokenCurrentAltitude}", Helper.CreateAltitudeString(DataMgr.userAcft.AltMSL, DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase);

                                break;
                            case "CruiseAltitude":
                                // An assigned altitude of 0 means none is set. This case then
                                // writes a value into the shared ATCMgr state, and that value
                                // persists after this phrase.
                                if (ATCMgr.AssignedAltitude == 0) {
                                    if (flightPlan == null) {
                                        // The choice runs in order: with no plan, the current MSL
                                        // altitude is used; in the Initialized or EnRouteVFR
                                        // state, the plan's cruise altitude is used; otherwise the
                                        // higher of MSL and AGL plus MinEnrouteAGLFt. For example,
                                        // MSL 2000, AGL 1800 and a minimum of 1000 give max(2000,
                                        // 2800) = 2800.
                                        ATCMgr.AssignedAltitude = DataMgr.userAcft.AltMSL;
                                    } else if (new FlightState[] { FlightState.Initialized, FlightState.EnRouteVFR }.Contains(DataMgr.FltStateMgr.State)) {
                                        ATCMgr.AssignedAltitude = flightPlan.CruiseAltitude;
                                    } else {
                                        ATCMgr.AssignedAltitude = Math.Max(DataMgr.userAcft.AltMSL, DataMgr.userAcft.AGLAltitude + AppSettings.MinEnrouteAGLFt);
                                    }
                                }
                                option.Phrase = option.Phrase.Replace(@"{" + variableName + "}", SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase);
                                option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + variableName + "}", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase);
                                break;
                            case "STAR":
                                // An assigned STAR wins. Otherwise the ATC plan's active STAR is
                                // read straight from DataMgr, even when the GPS plan was chosen
                                // above. With neither, the placeholder stays.
                                if (ATCMgr.AssignedSTAR != null) {
                                    option.Phrase = option.Phrase.Replace(@"{" + "STAR" + "}", ATCMgr.AssignedSTAR.FullName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + "STAR" + "}", ATCMgr.AssignedSTAR.FullName, StringComparison.OrdinalIgnoreCase);
                                } else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveSTAR != null) {
                                    option.Phrase = option.Phrase.Replace(@"{" + "STAR" + "}", DataMgr.ATCFltPlan.ActiveSTAR.FullName, StringComparison.OrdinalIgnoreCase);
                                    option.DisplayPhrase = option.DisplayPhrase.Replace(@"{" + "STAR" + "}", DataMgr.ATCFltPlan.ActiveSTAR.FullName, StringComparison.OrdinalIgnoreCase);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                //check the phrase for variables that are left, remember we have done initial replacement on option.Phrase if we are here
                if (option.Phrase.Contains(@"{")) {
                    // The titles are re-scanned from the updated Phrase and become the list for
                    // the next pass.
                    phraseVariables = GetPhraseVariableTitles(option.Phrase);
                    foreach (string phraseVar in phraseVariables) {
                        // Names in this list end decoding at once, and the option is returned with
                        // its braces still in place and without the callsign append. DISTANCE,
                        // SELECTED_VALUE and ArrivalApproachType are among them, so a pass that
                        // skipped those returns here.
                        switch (phraseVar.Trim().Replace(@"{", "").Replace(@"}", "")) {
                            case "SpokenDepartureAPICAO":
                            case "DEPARTURE_ICAO":
                            case "SpokenArrivalAPICAO":
                            case "SpokenDestinationAPICAO":
                            case "DISTANCE":
                            case "ArrivalApproachType":
                            case "DestinationAirportApproachRunway":
                            case "ARRIVAL_ARWY":
                            case "SELECTED_VALUE":
                            case "ARRIVAL_DRWY":
                            case "ARRIVAL_ALT":
                            case "CURRENT_TIME":
                            case "CRS_ALT":
                            case "TIME_Z":
                            case "SpokenCurrentAltitude":
                                return option;
                            default:
                                break;
                        }
                    }
                    // A pass that changed nothing would repeat itself, so the loop ends here.
                    if (option.Phrase == phraseBeforePass) break;
                } else {
                    // No brace remains, so clearing the list ends the while loop normally.
                    phraseVariables.Clear();
                }
            }

            //this is where we make sure the user's callsign is included everytime.
            if (!option.Phrase.Contains(SpokenUserCallsign)) {
                // A comma is added with no space. The display text gets the spoken callsign too,
                // appended whatever it already contains.
                option.Phrase = option.Phrase + @"," + SpokenUserCallsign;
                option.DisplayPhrase = option.DisplayPhrase + @"," + SpokenUserCallsign;
            }

            return option;

        }

    }
}
