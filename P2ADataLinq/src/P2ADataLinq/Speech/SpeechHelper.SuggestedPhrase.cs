/*
 * Fills the angle-bracket placeholders in a phrase template with spoken text, so that a phrase
 * such as one containing <CALLSIGN> and <RUNWAYTODEPART> becomes a sentence ready to say. Each
 * placeholder is first looked up in the shared SayItValues list, and a non-empty stored value
 * wins. Otherwise the value is worked out from live state read through DataMgr, ATCMgr and
 * ComChannelMgr, and formatted by SpeechGenerator. Whatever was suggested is then written back
 * into SayItValues, so the list both caches and collects the placeholders seen. Some runway
 * branches also set the runway fields on ATCMgr, so calling this can change shared ATC state, not
 * just the returned string.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using Runway = P2ADataLinq.DataModel.Runway;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>
        /// Returns the phrase with every resolvable placeholder replaced, or an empty string when
        /// the input is null or empty or when any step throws. A placeholder that none of the
        /// branches can resolve is left in the text unchanged. It is still recorded in SayItValues
        /// with an empty value.
        /// </summary>
        public static string BuildSuggestedPhrase(string inputPhrase)
        {
            // Null and empty input both give an empty string, and the loop never runs.
            if (string.IsNullOrEmpty(inputPhrase)) return "";

            // One try covers the whole loop. An exception from any placeholder, for example from
            // First() on an airport with no runway names, drops the whole phrase to an empty
            // string. Any SayItValues entries already added or updated stay changed.
            try
            {
                // The titles come from the phrase as it was passed in. Strings are immutable, so
                // later replacements in inputPhrase do not change which keys are visited.
                foreach (var key in GetSayItVariableTitles(inputPhrase))
                {
                    // Matches the stored entry by exact, case-sensitive name. FirstOrDefault gives
                    // null when the key has never been seen, and the null is handled at the end of
                    // the loop body.
                    SayItValue value = (from muh in SayItValues where muh.Name == key select muh).FirstOrDefault();
                    // A stored entry with an empty or null Value does not count as known. It falls
                    // through to the live lookup below, and its Value is then overwritten with the
                    // new suggestion.
                    if (value != null)
                    {
                        if (!string.IsNullOrEmpty(value.Value))
                        {
                            // A stored value is spoken through GetSpokenValueForSayItPhrase, not
                            // inserted as it stands. The continue skips both the live lookup and
                            // the write-back, so a non-empty stored value is never refreshed here.
                            inputPhrase = inputPhrase.Replace(key, GetSpokenValueForSayItPhrase(value.Name, value.Value), StringComparison.OrdinalIgnoreCase);
                            continue;
                        }
                    }
                    //...no value, so query the app for a suggestion.
                    string suggestedValue = "";
                    // The switch compares the key case-sensitively, so a key must match these
                    // upper-case spellings exactly. The Replace calls inside ignore case, so every
                    // spelling of the token in the phrase is replaced.
                    switch (key)
                    {
                        case "<CALLSIGN>":
                            if (DataMgr.userAcft != null)
                            {
                                // The call sign is followed by a trailing space, which also ends
                                // up in the stored value.
                                suggestedValue = DataMgr.userAcft.SpokenCallSign + " ";
                                inputPhrase = inputPhrase.Replace("<CALLSIGN>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<ASSIGNEDSQUAWK>":
                            // With no spoken squawk code the token stays in the phrase and an
                            // empty value is stored.
                            if (string.IsNullOrEmpty(ATCMgr.SpokenAssignedSquawkCode)) break;
                            suggestedValue = ATCMgr.SpokenAssignedSquawkCode;
                            inputPhrase = inputPhrase.Replace("<ASSIGNEDSQUAWK>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "<ASSIGNEDFREQUENCY>":
                            if (ATCMgr.AssignedController != null)
                            {
                                suggestedValue = ATCMgr.AssignedController.SpokenFreq;
                                inputPhrase = inputPhrase.Replace("<ASSIGNEDFREQUENCY>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<ASSIGNEDCONTROLLERTYPE>":
                            // None and All have no spoken type name, so the token is removed
                            // rather than left visible. Any other controller type is replaced by
                            // its spoken name.
                            switch (ComChannelMgr.ActiveChannel.ATC._Type)
                            {
                                case ATCCtlrType.None:
                                case ATCCtlrType.All:
                                    // suggestedValue stays empty in this branch, so the stored
                                    // value is empty and the next call repeats this lookup.
                                    inputPhrase = inputPhrase.Replace("<ASSIGNEDCONTROLLERTYPE>", "", StringComparison.OrdinalIgnoreCase);
                                    break;
                                default:
                                    suggestedValue = ComChannelMgr.ActiveChannel.ATC.SpokenTypeName;
                                    inputPhrase = inputPhrase.Replace("<ASSIGNEDCONTROLLERTYPE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                    break;
                            }

                            break;
                        case "<ASSIGNEDCONTROLLERNAME>":
                            // Unlike most branches, this one removes the token when there is no
                            // assigned controller instead of leaving it in place.
                            if (ATCMgr.AssignedController != null)
                            {
                                suggestedValue = ATCMgr.AssignedController.SpokenName;
                                inputPhrase = inputPhrase.Replace("<ASSIGNEDCONTROLLERNAME>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            else
                                inputPhrase = inputPhrase.Replace("<ASSIGNEDCONTROLLERNAME>", "", StringComparison.OrdinalIgnoreCase);

                            break;
                        case "<ASSIGNEDCRUISEHEADING>":
                            // A heading of zero is treated as not assigned, and the token is kept.
                            if (ATCMgr.AssignedHeading != 0)
                            {
                                suggestedValue = ATCMgr.SpokenAssignedHeading;
                                inputPhrase = inputPhrase.Replace("<ASSIGNEDCRUISEHEADING>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<DEPARTURECODE>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null)
                            {
                                suggestedValue = DataMgr.ATCFltPlan.DepartureAirport.SpokenIcaoCode;
                                inputPhrase = inputPhrase.Replace("<DEPARTURECODE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<DESTINATIONCODE>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                suggestedValue = DataMgr.ATCFltPlan.DestinationAirport.SpokenIcaoCode;
                                inputPhrase = inputPhrase.Replace("<DESTINATIONCODE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<LOCATION>":
                            if (DataMgr.userAcft != null)
                            {
                                // The airport name is padded with a space on each side.
                                // suggestedValue is not set here, so the stored value stays empty
                                // and the name is looked up again on every call.
                                inputPhrase = inputPhrase.Replace("<LOCATION>", " " + DataMgr.userAcft.NearestAirport.Name + " ", StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<DESTINATIONNAME>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                suggestedValue = DataMgr.ATCFltPlan.DestinationAirport.SpokenName;
                                inputPhrase = inputPhrase.Replace("<DESTINATIONNAME>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<NAUTICALMILESTODESTINATION>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.userAcft != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                // The distance is rounded to a whole number before the label is
                                // added. Math.Round rounds halves to the even neighbour, so 42.6
                                // becomes "43 nautical miles" and 42.5 becomes "42 nautical
                                // miles".
                                double miles = Math.Round(DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position), 0);
                                suggestedValue = miles.ToString() + " nautical miles";
                                inputPhrase = inputPhrase.Replace("<NAUTICALMILESTODESTINATION>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<TRUEBEARINGTODESTINATION>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.userAcft != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                // The bearing is inserted with plain float formatting in the
                                // current culture, with no rounding, so decimals may appear.
                                float degrees = DataMgr.userAcft.GetBearingToGeoPoint(DataMgr.ATCFltPlan.DestinationAirport.Position);
                                suggestedValue = degrees.ToString();
                                inputPhrase = inputPhrase.Replace("<TRUEBEARINGTODESTINATION>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<NAMEOFNEARESTWAYPOINT>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.userAcft != null)
                            {
                                // Uses the waypoint nearest the aircraft among the plan's display
                                // waypoints. The token is kept if there is no such waypoint.
                                Wpt nearestWpt = DataMgr.ATCFltPlan.NearestDisplayWaypoint(DataMgr.userAcft.Position);
                                if (nearestWpt != null) {
                                    suggestedValue = nearestWpt.SpokenName;
                                    inputPhrase = inputPhrase.Replace("<NAMEOFNEARESTWAYPOINT>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                }
                            }
                            break;
                        case "<NAMEOFNEXTWAYPOINT>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.userAcft != null)
                            {
                                // The next waypoint is taken as the NextWaypoint of the nearest
                                // display waypoint, not found by a separate search.
                                Wpt nearestWpt = DataMgr.ATCFltPlan.NearestDisplayWaypoint(DataMgr.userAcft.Position);
                                if (nearestWpt != null && nearestWpt.NextWaypoint != null)
                                {
                                    suggestedValue = nearestWpt.NextWaypoint.SpokenName;
                                    inputPhrase = inputPhrase.Replace("<NAMEOFNEXTWAYPOINT>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                }
                            }
                            break;
                        case "<CURRENTTIMEPHONETIC>":
                            // TimeOfDay of the UTC time is a TimeSpan, and its default string is
                            // in the hh:mm:ss form with a seconds fraction. That string is the
                            // input to GenerateTimePhonetic.
                            TimeSpan curTime = DateTime.Now.ToUniversalTime().TimeOfDay;
                            suggestedValue = SpeechGenerator.GenerateTimePhonetic(curTime.ToString(), true);
                            inputPhrase = inputPhrase.Replace("<CURRENTTIMEPHONETIC>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "<ESTIMATEDTIMETONEXTWAYPOINTPHONETIC>":
                            if (DataMgr.ATCFltPlan != null && DataMgr.userAcft != null)
                            {
                                Wpt nearestWpt = DataMgr.ATCFltPlan.NearestDisplayWaypoint(DataMgr.userAcft.Position);
                                if (nearestWpt != null && nearestWpt.NextWaypoint != null)
                                {
                                    //btw - TrackDistance is in nm; GS is in kts!
                                    TimeSpan timeToWpt = DateTime.Now.ToUniversalTime().TimeOfDay;
                                    // Distance in nm divided by speed in kts gives hours, and
                                    // multiplying by 3600 turns that into seconds. For example, 30
                                    // nm at 120 kts is 0.25 h, which is 900 seconds.
                                    double hoursToWpt = nearestWpt.NextWaypoint.TrackDistance / DataMgr.userAcft.GS * 3600d;
                                    // The seconds are rounded to a whole number and added to the
                                    // current UTC time of day. The sum can pass midnight: 23:50:00
                                    // plus 900 s is 1.00:05:00, and that string, with its day
                                    // part, is what goes to GenerateTimePhonetic.
                                    timeToWpt = timeToWpt.Add(new TimeSpan(0, 0, (int)Math.Round(hoursToWpt)));
                                    suggestedValue = SpeechGenerator.GenerateTimePhonetic(timeToWpt.ToString(), true);
                                    inputPhrase = inputPhrase.Replace("<ESTIMATEDTIMETONEXTWAYPOINTPHONETIC>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                }
                            }
                            break;
                        case "<RUNWAYIDENT>":
                            Airport bestBetAirport = null;
                            // On the ground the airport comes from the aircraft's nearest land
                            // airport. In the air it comes from a flight plan instead.
                            if (DataMgr.userAcft.OnGround)
                                bestBetAirport = DataMgr.userAcft.NearestLandAirport;
                            else
                            {
                                // When the same phrase also asks for a departure runway, the
                                // departure airport is chosen. Otherwise the ATC plan's
                                // destination is used, and the GPS plan's destination only when
                                // there is no ATC plan. This Contains check is case-sensitive.
                                if (inputPhrase.Contains("<RUNWAYTODEPART>") && DataMgr.ATCFltPlan != null)
                                    bestBetAirport = DataMgr.ATCFltPlan.DepartureAirport;
                                else if (DataMgr.ATCFltPlan != null)
                                    bestBetAirport = DataMgr.ATCFltPlan.DestinationAirport;
                                else if (DataMgr.GPSFltPlan != null)
                                    bestBetAirport = DataMgr.GPSFltPlan.DestinationAirport;
                            }
                            // No airport removes the token and stores an empty value.
                            if (bestBetAirport == null)
                                suggestedValue = "";
                            else if (inputPhrase.Replace("<RUNWAYIDENT>", "", StringComparison.OrdinalIgnoreCase).ToLower().Contains("runway"))
                                suggestedValue = SpeechGenerator.SpokenRunwayFromRunwayName(bestBetAirport.RunwayNames.First());
                            else
                                suggestedValue = "Runway " + SpeechGenerator.SpokenRunwayFromRunwayName(bestBetAirport.RunwayNames.First());
                            inputPhrase = inputPhrase.Replace("<RUNWAYIDENT>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "<RUNWAYTODEPART>":
                            Runway bestBetRwy = null;
                            // The assigned runway is used only when its airport's ICAO code
                            // matches the assigned controller's airport. Null codes are treated as
                            // "", so two missing codes count as equal.
                            if (ATCMgr.AssignedRunway != null && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null &&
                                (ATCMgr.AssignedRunway._Airport.IcaoCode ?? "") == (ATCMgr.AssignedController.Airport.IcaoCode ?? ""))
                            {
                                bestBetRwy = ATCMgr.AssignedRunway;
                            }
                            else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.ActiveDepartureRunway(DataMgr.ATCFltPlan.Type) != null)
                                bestBetRwy = DataMgr.ATCFltPlan.DepartureAirport.ActiveDepartureRunway(DataMgr.ATCFltPlan.Type);
                            else if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR)
                            {
                                //Do a quick simulation on UNICOM.
                                if (DataMgr.userAcft.OnGround && DataMgr.userAcft.NearestLandAirport != null)
                                {
                                    // Sets up the nearest land airport for departure with the GPS
                                    // plan, then reads its active VFR departure runway into
                                    // ATCMgr.AssignedRunway.
                                    bool success = DataMgr.userAcft.NearestLandAirport.SetUpForDeparture(DataMgr.GPSFltPlan, false);
                                    ATCMgr.AssignedRunway = DataMgr.userAcft.NearestLandAirport.ActiveDepartureRunway(FltPlanType.VFR);
                                    if (ATCMgr.AssignedRunway != null)
                                        bestBetRwy = ATCMgr.AssignedRunway;
                                    else
                                        inputPhrase = inputPhrase.Replace("<RUNWAYTODEPART>", "", StringComparison.OrdinalIgnoreCase).Replace("<ASSIGNED RUNWAY>", "").Replace("<DEPARTUREAIRPORT>", "").Replace("<DESTINATIONAIRPORT>", "");
                                }
                                else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                                {
                                    // Used when airborne or with no nearby land airport: the same
                                    // setup runs on the GPS plan's departure airport, using that
                                    // plan's own type.
                                    bool success = DataMgr.GPSFltPlan.DepartureAirport.SetUpForDeparture(DataMgr.GPSFltPlan, false);
                                    ATCMgr.AssignedRunway = DataMgr.GPSFltPlan.DepartureAirport.ActiveDepartureRunway(DataMgr.GPSFltPlan.Type);
                                    if (ATCMgr.AssignedRunway != null)
                                        bestBetRwy = ATCMgr.AssignedRunway;
                                    else
                                        inputPhrase = inputPhrase.Replace("<RUNWAYTODEPART>", "", StringComparison.OrdinalIgnoreCase).Replace("<DEPARTUREAIRPORTNAME>", "").Replace("<DEPARTUREAIRPORT>", "");
                                }
                            }
                            else
                                inputPhrase = inputPhrase.Replace("<RUNWAYTODEPART>", "", StringComparison.OrdinalIgnoreCase);

                            // A resolved runway replaces the token, whichever branch found it.
                            if (bestBetRwy != null)
                            {
                                suggestedValue = bestBetRwy.SpokenName;
                                // When the phrase contains the <ASSIGNED RUNWAY> marker in any
                                // case, the runway's spoken name goes in alone. Otherwise "Runway
                                // " is added before it.
                                if (inputPhrase.ToUpper().Contains("<ASSIGNED RUNWAY>"))
                                    inputPhrase = inputPhrase.Replace("<RUNWAYTODEPART>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                else
                                    inputPhrase = inputPhrase.Replace("<RUNWAYTODEPART>", "Runway " + suggestedValue, StringComparison.OrdinalIgnoreCase);

                                // The stored value is the runway's plain Name, not the spoken text
                                // that was inserted. A later call finds it non-empty and passes it
                                // through GetSpokenValueForSayItPhrase instead of doing this
                                // lookup again.
                                suggestedValue = bestBetRwy.Name;
                            }

                            break;
                        case "<RUNWAYTOARRIVE>":
                            // With no assigned controller the token stays and an empty value is
                            // stored.
                            if (ATCMgr.AssignedController == null) break;
                            Runway bestBetRwy2 = null;
                            if (ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                            {
                                // As with departures, the assigned runway counts only when it
                                // belongs to the assigned controller's airport, compared by ICAO
                                // code with null treated as "".
                                if (ATCMgr.AssignedRunway != null && (ATCMgr.AssignedRunway._Airport.IcaoCode ?? "") == (ATCMgr.AssignedController.Airport.IcaoCode ?? ""))
                                    bestBetRwy2 = ATCMgr.AssignedRunway;
                            }

                            if (bestBetRwy2 == null)
                            {
                                // The ATC plan's destination comes first. A VFR plan, or no ATC
                                // plan, then falls back to the GPS plan's destination.
                                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.ATCFltPlan.Type) != null)
                                    bestBetRwy2 = DataMgr.ATCFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.ATCFltPlan.Type);
                                else if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR)
                                {
                                    if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
                                    {
                                        if (DataMgr.GPSFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type) != null)
                                            bestBetRwy2 = DataMgr.GPSFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type);
                                        else
                                        {
                                            // When the GPS destination has no active arrival
                                            // runway yet, it is set up for arrival and the result
                                            // is stored in ATCMgr.PlannedArrivalRunway, not in
                                            // AssignedRunway.
                                            bool success = DataMgr.GPSFltPlan.DestinationAirport.SetUpForArrival(DataMgr.ATCFltPlan, false);
                                            ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type);
                                            if (ATCMgr.PlannedArrivalRunway != null)
                                                bestBetRwy2 = ATCMgr.PlannedArrivalRunway;
                                            else
                                                inputPhrase = inputPhrase.Replace("<RUNWAYTOARRIVE>", "", StringComparison.OrdinalIgnoreCase);
                                        }
                                    }
                                }
                                else
                                    inputPhrase = inputPhrase.Replace("<RUNWAYTOARRIVE>", "", StringComparison.OrdinalIgnoreCase);
                            }

                            // Same rule as for departure: the bare spoken name goes in when the
                            // phrase has the <ASSIGNED RUNWAY> marker, otherwise "Runway " is
                            // added before it.
                            if (bestBetRwy2 != null)
                            {
                                suggestedValue = bestBetRwy2.SpokenName;
                                if (inputPhrase.ToUpper().Contains("<ASSIGNED RUNWAY>"))
                                    inputPhrase = inputPhrase.Replace("<RUNWAYTOARRIVE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                                else
                                    inputPhrase = inputPhrase.Replace("<RUNWAYTOARRIVE>", "Runway " + suggestedValue, StringComparison.OrdinalIgnoreCase);

                                // The plain runway Name is what gets stored for later calls.
                                suggestedValue = bestBetRwy2.Name;
                            }
                            break;
                        case "<CRUISEALTITUDE>":
                            // The flight plan's cruise altitude is tried first, then the indicated
                            // altitude. Each needs a positive value and a controller airport,
                            // whose transition flight level is passed along. Without these the
                            // result is 4000 ft with a 10000 ft transition level. This branch
                            // always replaces the token.
                            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.CruiseAltitude > 0 && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic(DataMgr.ATCFltPlan.CruiseAltitude, ATCMgr.AssignedController.Airport.TransitionFlightLevelAltitude);
                            else if (DataMgr.userAcft != null && DataMgr.userAcft.IndicatedAltitude > 0 && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic(DataMgr.userAcft.IndicatedAltitude, ATCMgr.AssignedController.Airport.TransitionFlightLevelAltitude);
                            else
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic(4000, 10000);
                            inputPhrase = inputPhrase.Replace("<CRUISEALTITUDE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "<DESTINATIONALTITUDE>":
                            if (DataMgr.ATCFltPlan != null && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                            {
                                // This fills the token with the ATC plan's CruiseAltitude, spoken
                                // against the controller airport's transition flight level.
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic(DataMgr.ATCFltPlan.CruiseAltitude, ATCMgr.AssignedController.Airport.TransitionFlightLevelAltitude);
                                inputPhrase = inputPhrase.Replace("<DESTINATIONALTITUDE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<CURRENTALTITUDEROUNDEDTOTHOUSAND>":
                            if (DataMgr.userAcft != null && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                            {
                                // Indicated altitude is divided by 100, rounded, and multiplied by
                                // 100 again, so it is rounded to the nearest hundred feet, with
                                // halves going to the even hundred. For example, 4537 ft becomes
                                // 4500, 4550 ft becomes 4600, and 4450 ft becomes 4400.
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic((int)(Math.Round(Math.Round((double)DataMgr.userAcft.IndicatedAltitude / 100, 0) * 100)), ATCMgr.AssignedController.Airport.TransitionFlightLevelAltitude);
                                inputPhrase = inputPhrase.Replace("<CURRENTALTITUDEROUNDEDTOTHOUSAND>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                        case "<ASSIGNEDALTITUDE>":
                            if (DataMgr.userAcft != null && ATCMgr.AssignedController != null && ATCMgr.AssignedController.Airport != null)
                            {
                                // Uses ATCMgr.AssignedAltitude, spoken against the controller
                                // airport's transition flight level. The branch also needs the
                                // user aircraft to be present.
                                suggestedValue = SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, ATCMgr.AssignedController.Airport.TransitionFlightLevelAltitude);
                                inputPhrase = inputPhrase.Replace("<ASSIGNEDALTITUDE>", suggestedValue, StringComparison.OrdinalIgnoreCase);
                            }
                            break;
                    }
                    // A key not seen before is added with whatever was suggested, which can be
                    // empty. An existing entry gets the new value, which replaces the empty value
                    // that sent it here.
                    if (value == null)
                    {
                        value = new SayItValue() { Name = key, Value = suggestedValue };
                        SayItValues.Add(value);
                    }
                    else
                    {
                        value.Value = suggestedValue;
                    }
                }
                // Once all keys are handled, each closing brace is turned into a space.
                inputPhrase = inputPhrase.Replace("}", " ", StringComparison.OrdinalIgnoreCase).Replace(" ", " ");
            }
            catch (Exception e)
            {
                e.ToString();
                return "";
            }

            return inputPhrase;
        }
    }
}
