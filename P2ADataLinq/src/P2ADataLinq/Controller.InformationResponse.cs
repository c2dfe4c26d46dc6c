/*
 * Builds a controller's answer to a pilot's information request, such as runway, altitude,
 * heading, altimeter, wind, weather report or a facility frequency, by appending text to a
 * SpeechExchange passed by reference. GetInformationResponse first settles on a target airport:
 * one named by Location, else the ATC controller's airport, else the user aircraft's nearest
 * airport. It then switches on RequestType and extends up to four strings in step: InitialPhrase
 * and DisplayPhrase for the controller's words, and ResponsePhrase and DisplayResponsePhrase for
 * the pilot's readback, each pair built once from spoken-form values and once from display-form
 * values. Assigned values come from ATCMgr and airport and aircraft data from DataMgr, and most
 * branches that hand out a value also record it through AddControllerLog. When a named location
 * cannot be resolved, several cases append a phonetic spelling and return at once, which skips the
 * closing follow-up check.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using System;
using System.Linq;
using NLog;
using xm = NAudio.Wave;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        /// <summary>
        /// Mutates exch in place, and its phrase strings must be non-null on entry because
        /// InitialPhrase and ResponsePhrase are read with Trim or Contains before being appended
        /// to. ATC may be null for choosing the airport, but many cases read ATC._Type or call
        /// ATC.IsEquivalentType directly, so those request types need a controller. Several numeric
        /// strings ("1" to "9") share a case with a named request. A RequestType that matches no
        /// case appends nothing beyond the optional seed and closing prompt.
        /// </summary>
        public void GetInformationResponse(ref SpeechExchange exch, ATCController ATC, string RequestType, string Location)
        {
            // The request type is logged before any work, so the log shows the request even when a
            // case later returns early.
            logger.Info("Requesting Information: " + RequestType);
            // Clears the items collection held by the Controller instance, so nothing from an
            // earlier request remains in it while this one is built.
            items.Clear();

            // Starts from the Controller's own Airport and replaces it only when Location is
            // non-empty. A Location that fails to resolve sets airport to null, even if Airport
            // was set, and the fallback below then takes over.
            Airport airport = this.Airport;
            if (!string.IsNullOrEmpty(Location))
            {
                // A four-character Location such as an ICAO code is looked up as given. Any other
                // length is treated as a spoken form and converted to letters by
                // SpeechGenerator.SpokenICAOToLetters before the lookup.
                if (Location.Length == 4) //ICAO
                {
                    airport = DataMgr.GetAirport(Location);
                }
                else
                {
                    airport = DataMgr.GetAirport(SpeechGenerator.SpokenICAOToLetters(Location));
                }
            }
            // Any unresolved airport falls back to ATC's airport, when both ATC and ATC.Airport
            // exist, or else to the aircraft's NearestAirport. Because of this fallback, the later
            // "airport == null" branches run only when the nearest-airport fallback is null as
            // well, even if Location named an unknown place.
            if (airport == null)
            {
                if (ATC != null && ATC.Airport != null)
                    airport = ATC.Airport;
                else
                    airport = DataMgr.userAcft.NearestAirport;
            }

            // When a call sign is present and the readback is empty or whitespace only,
            // ResponsePhrase and DisplayResponsePhrase are seeded with a pattern-altitude lead-in,
            // so every later += in the readback follows it. This check uses Trim, so a phrase of
            // spaces counts as empty and is replaced.
            if (exch.ResponsePhrase.Trim().Length == 0 && !string.IsNullOrEmpty(exch.CallSign))
            {
                exch.ResponsePhrase = "At your reporting pattern altitude. ";
                exch.DisplayResponsePhrase = "At your reporting pattern altitude. ";
            }

            // Every case appends to exch rather than assigning. Text already in the phrases before
            // this call stays at the front, and some cases test that existing text.
            switch (RequestType)
            {
                // Reports ATCMgr.AssignedRunway. The spoken strings use its SpokenName and the
                // display strings use its RwyName.
                case "ElectronicATIS":
                    {
                        if (ATCMgr.AssignedRunway != null)
                        {
                            exch.InitialPhrase += "Active runway " + ATCMgr.AssignedRunway.SpokenName + ". ";
                            // Appends the whole InitialPhrase, not only the runway sentence, so
                            // the readback repeats any text InitialPhrase held before this call.
                            // For example, an InitialPhrase of "Hello. " becomes "Hello. Active
                            // runway ... . ", and all of that is added to ResponsePhrase.
                            exch.ResponsePhrase += exch.InitialPhrase;
                            exch.DisplayPhrase += "Active runway " + ATCMgr.AssignedRunway.RwyName + ". ";
                            exch.DisplayResponsePhrase += "Active runway " + ATCMgr.AssignedRunway.RwyName + ". ";
                        }
                        else
                        {
                            // With no runway assigned, only the controller's two strings change,
                            // and the readback is left as it was.
                            exch.InitialPhrase += "I need to assign you a runway.";
                            exch.DisplayPhrase += "I need to assign you a runway.";
                        }

                    }
                    break;


                // Reports the assigned approach only when ATC's type is in the listed set. For any
                // other controller type nothing is appended. ATC must be non-null here because
                // ATC._Type is read directly.
                case "assignedAtcController":
                    {
                        if ((new[] { 
                            P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.RadarControl, P2AEnums.ATCCtlrType.RadarDirector, 
                            P2AEnums.ATCCtlrType.Approach, P2AEnums.ATCCtlrType.Tower, P2AEnums.ATCCtlrType.Info_Twr, P2AEnums.ATCCtlrType.Twr_Apr,
                            P2AEnums.ATCCtlrType.Twr_Uni, P2AEnums.ATCCtlrType.App_Dep
                        }).Contains(ATC._Type))
                        {
                            if (ATCMgr.AssignedApproach != null)
                            {
                                // The controller's strings name the approach's airport and the
                                // readback leaves it out. The spoken controller text uses
                                // SpokenName, the displayed one uses DisplayName, and the
                                // displayed readback uses SpokenDisplayName.
                                exch.InitialPhrase += "Cleared for the " + ATCMgr.AssignedApproach.SpokenName + " for " + ATCMgr.AssignedApproach._Airport.SpokenName + ". ";
                                exch.ResponsePhrase += "Cleared for the " + ATCMgr.AssignedApproach.SpokenName + ". ";
                                exch.DisplayPhrase += "Cleared for the " + ATCMgr.AssignedApproach.DisplayName + " for " + ATCMgr.AssignedApproach._Airport.SpokenName + ". ";
                                exch.DisplayResponsePhrase += "Cleared for the " + ATCMgr.AssignedApproach.SpokenDisplayName + ". ";
                            }
                            else
                            {
                                exch.InitialPhrase += "None assigned.";
                                exch.DisplayPhrase += "None assigned.";
                            }
                        }
                    }
                    break;

                case "assignedAltitude":
                    {

                        // A positive AssignedAltitude counts as an assignment. Zero or a negative
                        // value gives the "already at your assigned altitude" reply. Both the
                        // spoken and displayed altitude are formatted against the aircraft's
                        // CurrentTransitionAltitude, so the same value can read differently above
                        // and below that altitude.
                        if (ATCMgr.AssignedAltitude > 0)
                        {
                            exch.InitialPhrase += "I need you to maintain " + ATCMgr.SpokenAssignedAltitude(P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude) + ". ";
                            exch.ResponsePhrase += "Maintaining " + ATCMgr.SpokenAssignedAltitude(P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude) + ". ";
                            exch.DisplayPhrase += "I need you to maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude, true) + ". ";
                            exch.DisplayResponsePhrase += "Maintaining " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude, true) + ". ";
                            // Logs the raw numeric altitude, not the formatted text, under the
                            // "atc_altitude" key.
                            AddControllerLog("atc_altitude", ATCMgr.AssignedAltitude.ToString());
                        }
                        else
                        {
                            exch.InitialPhrase += "You're already at your assigned altitude. ";
                            exch.DisplayPhrase += "You're already at your assigned altitude. ";
                        }
                    }
                    break;
                case "atc_heading":
                    {
                        // Same pattern as the altitude case. AssignedHeading must be greater than
                        // 0, so a stored heading of 0 is answered with "already on your assigned
                        // heading" rather than read out.
                        if (ATCMgr.AssignedHeading > 0)
                        {
                            exch.InitialPhrase += "I need you to maintain a heading of " + ATCMgr.SpokenAssignedHeading + ". ";
                            exch.ResponsePhrase += "Maintaining a heading of " + ATCMgr.SpokenAssignedHeading + ". ";
                            // The display strings format the number with
                            // SpeechGenerator.StandardDisplayHeading, while the spoken strings use
                            // ATCMgr.SpokenAssignedHeading.
                            exch.DisplayPhrase += "I need you to maintain a heading of " + SpeechGenerator.StandardDisplayHeading(ATCMgr.AssignedHeading) + ". ";
                            exch.DisplayResponsePhrase += "Maintaining a heading of " + SpeechGenerator.StandardDisplayHeading(ATCMgr.AssignedHeading) + ". ";
                            AddControllerLog("atc_heading", ATCMgr.AssignedHeading.ToString());
                        }
                        else
                        {
                            exch.InitialPhrase += "You're already on your assigned heading. ";
                            exch.DisplayPhrase += "You're already on your assigned heading. ";
                        }
                    }
                    break;

                case "allAtcControllers":
                    {
                        // Treats ATCMgr.AssignedController as a pending handoff and names it with
                        // its frequency. A null controller produces the "already talking with the
                        // right controller" reply.
                        if (ATCMgr.AssignedController != null)
                        {
                            exch.InitialPhrase += "I need to transfer you to " + ATCMgr.SpokenAssignedController + " on " + ATCMgr.SpokenAssignedFreq + ". ";
                            exch.ResponsePhrase += "The " + ATCMgr.AssignedController.SpokenName + " on " + ATCMgr.SpokenAssignedFreq + ". ";
                            // The spoken strings use SpokenAssignedFreq and the display strings
                            // use the controller's FrequencyStr. The log entry records
                            // ATCMgr.AssignedFreq rather than the controller's own Freq.
                            exch.DisplayPhrase += "I need to transfer you to " + ATCMgr.SpokenAssignedController + " on " + ATCMgr.AssignedController.FrequencyStr + ". ";
                            exch.DisplayResponsePhrase += "The " + ATCMgr.AssignedController.SpokenName + " on " + ATCMgr.AssignedController.FrequencyStr + ". ";
                            AddControllerLog("atc_controller", ATCMgr.AssignedFreq.ToString());
                        }
                        else
                        {
                            exch.InitialPhrase += "You're already talking with the right controller.";
                            exch.DisplayPhrase += "You're already talking with the right controller.";
                        }
                    }
                    break;

                case "current_altimeter":
                    {
                        // Answers from airport data only when the airport lies within 150 of the
                        // aircraft, in the units DistanceToAirport returns. An airport with no
                        // CurrentWeather is replaced by the nearest airport with weather within
                        // 100 of the aircraft's position.
                        if (airport != null && Data.DataMgr.userAcft.DistanceToAirport(airport) < 150)
                        {
                            if (airport.CurrentWeather == null)
                            {
                                airport = DataMgr.GetNearestAirportWithWeather(P2ADataLinq.Data.DataMgr.userAcft.Position, 100);
                            }
                            // If the nearby search finds nothing, this break leaves the switch
                            // with no altimeter text appended.
                            if (airport == null)
                            {
                                break;
                            }
                            // This second seed tests only for null or empty, unlike the Trim-based
                            // check at the top, so a whitespace-only readback is kept as it is
                            // here.
                            if (string.IsNullOrEmpty(exch.ResponsePhrase))
                            {
                                exch.ResponsePhrase = "At your reporting pattern altitude. ";
                                exch.DisplayResponsePhrase = "At your reporting pattern altitude. ";
                            }
                            // Airport weather is used first when its Altimeter is positive. Under
                            // MillibarsAndFlightLevels the stored value is Weather.Altimeter, and
                            // under any other unit setting it is Weather.QNH. That string becomes
                            // the aircraft's LastReportedAltimeter.
                            if (airport.CurrentWeather != null && airport.CurrentWeather.Altimeter > 0f)
                            {
                                if (AppSettings.UnitsOfMeasure == UnitOfMeasure.MillibarsAndFlightLevels)
                                {
                                    DataMgr.userAcft.LastReportedAltimeter = airport.CurrentWeather.Altimeter.ToString();
                                }
                                else
                                {
                                    DataMgr.userAcft.LastReportedAltimeter = airport.CurrentWeather.QNH.ToString();
                                }

                                // Logs the same string just stored, so the log and
                                // LastReportedAltimeter agree.
                                AddControllerLog("current_altimeter", DataMgr.userAcft.LastReportedAltimeter.ToString());

                                exch.InitialPhrase += airport.SpokenAltimeter + " for " + airport.SpokenName + ". ";
                                // The spoken readback starts with its own pattern-altitude lead-in
                                // before the spoken altimeter. The displayed readback appends only
                                // the displayed altimeter.
                                exch.ResponsePhrase += "At your reporting pattern altitude. " + airport.SpokenAltimeter + ". ";
                                exch.DisplayPhrase += airport.DisplayAltimeter + " for " + airport.SpokenName + ". ";
                                exch.DisplayResponsePhrase += airport.DisplayAltimeter + ". ";

                                // Chooses between Altimeter and QNH with the same unit test as
                                // above, so the ATCInfo entry carries the same value as
                                // LastReportedAltimeter.
                                if (AppSettings.UnitsOfMeasure == UnitOfMeasure.MillibarsAndFlightLevels)
                                {
                                    exch.ATCInfos.Add(new ATCInfo(airport.CurrentWeather.Altimeter.ToString()));
                                }
                                else
                                {
                                    exch.ATCInfos.Add(new ATCInfo(airport.CurrentWeather.QNH.ToString()));
                                }
                                // Ends the switch after an airport report, so the
                                // aircraft-altimeter fallback below runs only when the airport's
                                // weather is missing or its Altimeter is not positive.
                                break;
                            }

                            // Falls back on the aircraft's own altimeter setting when it is
                            // positive. The pilot is then told what their altimeter is set to
                            // rather than an airport report, and CurrentAltimeterStr is stored,
                            // logged and added as ATCInfo.
                            if (P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeter > 0f)
                            {
                                P2ADataLinq.Data.DataMgr.userAcft.LastReportedAltimeter = P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeterStr;
                                AddControllerLog("current_altimeter", P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeterStr);
                                exch.InitialPhrase += "Altimeter is " + P2ADataLinq.Data.DataMgr.userAcft.SpokenAltimeterSetting + ". ";
                                exch.ResponsePhrase += "Your altimeter is set to " + P2ADataLinq.Data.DataMgr.userAcft.SpokenAltimeterSetting + ". ";
                                // The display strings turn the numeric CurrentAltimeter into text
                                // with SpeechGenerator.SpokenAltimeterToLetters, while the spoken
                                // strings use the aircraft's SpokenAltimeterSetting.
                                exch.DisplayPhrase += "Altimeter is " + SpeechGenerator.SpokenAltimeterToLetters(P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeter) + ". ";
                                exch.DisplayResponsePhrase += "Your altimeter is set to " + SpeechGenerator.SpokenAltimeterToLetters(P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeter) + ". ";
                                exch.ATCInfos.Add(new ATCInfo(P2ADataLinq.Data.DataMgr.userAcft.CurrentAltimeterStr));
                                break;
                            }

                            // With no positive altimeter from either source, only an apology is
                            // appended and the readback is left unchanged.
                            exch.InitialPhrase += "Sorry, I do not know what your altimeter setting is right now.";
                            exch.DisplayPhrase += "Sorry, I do not know what your altimeter setting is right now.";
                            break;
                        }

                        // Reached when airport is null or is 150 or more away. With a Location and
                        // no airport, a pattern-altitude sentence is added. Without a Location,
                        // Set_Winds is called whether or not an airport exists. A far airport with
                        // a Location gets neither and appends nothing.
                        if (airport == null && !string.IsNullOrEmpty(Location))
                        {
                            exch.InitialPhrase += "At your reported pattern altitude. ";
                            exch.DisplayPhrase += "At your reported pattern altitude. ";
                        }
                        else if (string.IsNullOrEmpty(Location))
                        {
                            // Passes the same exchange by reference, so any text Set_Winds adds
                            // lands in the phrases built here.
                            Set_Winds(ref exch, true, null, false, false);
                        }
                    }
                    break;

                case "atc_squawk":
                    {
                        // Has no guard, so the squawk line is appended every time. The spoken
                        // strings use SpokenAssignedSquawkCode and the display strings and log use
                        // the raw AssignedSquawkCode.
                        exch.InitialPhrase += "Squawk " + ATCMgr.SpokenAssignedSquawkCode + ". ";
                        exch.ResponsePhrase += "Squawk " + ATCMgr.SpokenAssignedSquawkCode + ". ";
                        exch.DisplayPhrase += "Squawk " + ATCMgr.AssignedSquawkCode + ". ";
                        exch.DisplayResponsePhrase += "Squawk " + ATCMgr.AssignedSquawkCode + ". ";
                        AddControllerLog("atc_squawk", ATCMgr.AssignedSquawkCode.ToString());
                    }
                    break;

                case "current_wind":
                    {
                        // A null airport with a Location means the named place could not be
                        // resolved, so its phonetic spelling is appended and the method returns
                        // without the closing prompt.
                        if (airport == null)
                        {
                            if (!string.IsNullOrEmpty(Location))
                            {
                                exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                                exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                                return;
                            }

                            // With both flight-plan airports set, one is chosen only while the
                            // aircraft is on the ground: the closer of the two, with a tie going
                            // to the destination because the test is strict. In the air airport
                            // stays null and "Weather unavailable" follows. Without both airports,
                            // the nearest airport with weather within 100 is used.
                            if (DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                if (DataMgr.userAcft.OnGround)
                                {
                                    if (DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position) < DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position))
                                    {
                                        airport = DataMgr.ATCFltPlan.DepartureAirport;
                                    }
                                    else
                                    {
                                        airport = DataMgr.ATCFltPlan.DestinationAirport;
                                    }
                                }
                            }
                            else
                            {
                                airport = DataMgr.GetNearestAirportWithWeather(P2ADataLinq.Data.DataMgr.userAcft.Position, 100);
                            }

                        }
                        if (airport != null)
                        {
                            if (airport.CurrentWeather != null)
                            {
                                // Leaves out the airport name when the chosen airport has the same
                                // IcaoCode as the Controller's Airport. Otherwise SpokenName is
                                // placed directly before the winds text in both the spoken and
                                // displayed phrases.
                                exch.InitialPhrase += (Airport != null && Airport.IcaoCode == airport.IcaoCode ? "" : airport.SpokenName) + SpeechGenerator.SpokenWinds(airport);
                                exch.DisplayPhrase += (Airport != null && Airport.IcaoCode == airport.IcaoCode ? "" : airport.SpokenName) + SpeechGenerator.DisplayWinds(airport);
                                // The readback is extended only when weather exists. The
                                // no-weather branches change the controller's strings alone.
                                exch.ResponsePhrase += ". At present altitude. ";
                                exch.DisplayResponsePhrase += ". At present altitude. ";
                            }
                            else
                            {
                                exch.InitialPhrase += ". Weather unavailable. ";
                                exch.DisplayPhrase += ". Weather unavailable. ";
                            }
                        }
                        else
                        {
                            exch.InitialPhrase += ". Weather unavailable. ";
                            exch.DisplayPhrase += ". Weather unavailable. ";
                        }
                    }
                    break;

                case "METAR":
                    {
                        // Selects the airport the same way as the wind case, but a null airport
                        // with a Location does not return early. It simply takes the flight-plan
                        // or nearest-airport route.
                        if (airport == null)
                        {
                            if (DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                if (DataMgr.userAcft.OnGround)
                                {
                                    if (DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position) < DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position))
                                    {
                                        airport = DataMgr.ATCFltPlan.DepartureAirport;
                                    }
                                    else
                                    {
                                        airport = DataMgr.ATCFltPlan.DestinationAirport;
                                    }
                                }
                            }
                            else
                            {
                                GeoPoint gp = DataMgr.userAcft.Position;
                                airport = DataMgr.GetNearestAirportWithWeather(gp, 100);
                            }

                            if (airport == null)
                            {
                                // Only the controller's strings report the failure. The readback
                                // is left untouched and the closing check still runs.
                                exch.InitialPhrase += "Weather not available. ";
                                exch.DisplayPhrase += "Weather not available. ";
                            }

                        }
                        if (airport != null)
                        {

                            // Missing weather is handled the same as a report marked "No
                            // Weather".
                            string metar = airport.CurrentWeather != null ? airport.CurrentWeather.FullString : "No Weather";
                            // The marker is matched anywhere in the report, so a real report text
                            // that contains it is treated as unavailable too.
                            if (metar.Contains("No Weather"))
                            {
                                exch.InitialPhrase += ". Weather is not avilable. ";
                                exch.DisplayPhrase += ". Weather is not avilable. ";
                            }
                            else
                            {
                                if (!exch.InitialPhrase.Contains("I'm cleared") && !exch.InitialPhrase.Contains("Please switch to"))
                                {
                                    exch.InitialPhrase += "The " + SpeechGenerator.SpokenWeatherReadback(airport);
                                    exch.DisplayPhrase += "The " + SpeechGenerator.DisplayWeather(airport);
                                    exch.ResponsePhrase += ". For the present altitude. ";
                                    exch.DisplayResponsePhrase += ". For the present altitude. ";
                                }
                            }
                        }
                    }
                    break;

                case "active_runways":
                    {
                        // A null airport here reaches this spelling branch whether or not Location
                        // was supplied, and it returns before the closing prompt.
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location) + ". ";
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location + ". ";
                            return;
                        }

                        exch.InitialPhrase += SpeechGenerator.GetSpokenActiveRunways(airport);
                        exch.DisplayPhrase += SpeechGenerator.DisplayActiveRunways(airport);

                        // Names the airport only when it differs from the aircraft's nearest
                        // airport. NearestAirport's IcaoCode is read without a null check.
                        if (airport.IcaoCode != DataMgr.userAcft.NearestAirport.IcaoCode)
                        {
                            exch.InitialPhrase += " for " + airport.SpokenName;
                            exch.DisplayPhrase += " for " + airport.SpokenName;
                        }
                    }
                    break;

                case "atis":
                    {
                        // Only the VFR arrival runway's pattern direction is reported. An airport
                        // with no VFRArrivalRunway appends nothing and the case ends.
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else if (airport.VFRArrivalRunway != null)
                        {
                            exch.InitialPhrase += "We are arriving on the " + airport.VFRArrivalRunway.PatternDir;
                            exch.DisplayPhrase += "We are arriving on the " + airport.VFRArrivalRunway.PatternDir;
                        }
                    }
                    break;


                case "vfr_pattern_altitude":
                    {
                        // Needs both a VFRArrivalRunway and a PatternAltitude that has a value. If
                        // either is missing, nothing is appended for a resolved airport.
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else if (airport.VFRArrivalRunway != null && airport.VFRArrivalRunway.PatternAltitude.HasValue)
                        {
                            // PatternAltitude is read through Value only once it is known to hold
                            // a value. The altitude is cast to int, which
                            // drops any fraction, and the transition altitude passed is 0, which
                            // makes the result read as an altitude in feet.
                            exch.InitialPhrase += "Their VFR traffic pattern altitude is " + SpeechGenerator.GenerateAltitudePhonetic((int)airport.VFRArrivalRunway.PatternAltitude.Value, 0);
                            // The display string uses the same truncated value and zero transition
                            // altitude through AltitudeDisplay, with the same true flag as the
                            // altitude case above.
                            exch.DisplayPhrase += "Their VFR traffic pattern altitude is " + SpeechGenerator.AltitudeDisplay((int)airport.VFRArrivalRunway.PatternAltitude.Value, 0, true);
                        }

                    }
                    break;

                // Appends only a fixed opening fragment that ends in "the ". No location follows
                // it in this method.
                case "ground_control":
                    {
                        exch.InitialPhrase += "Ground control is located at the ";
                        exch.DisplayPhrase += "Ground control is located at the ";
                    }
                    break;

                case "atc_ground":
                case "6":
                    {
                        // When already on a tower-type controller and the target is this same
                        // airport, the current controller is named instead.
                        // The short-circuit means Airport.IcaoCode is read only when airport is
                        // not null.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Tower, false) && (airport != null && airport.IcaoCode == Airport.IcaoCode))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }

                        // Reports the first entry of TowerControllers when the list is non-empty
                        // and that entry is non-null. Its frequency is logged before the phrases
                        // are built.
                        if (airport.TowerControllers.Count > 0 && airport.TowerControllers[0] != null
                            && !(ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Tower, false) && airport.IcaoCode == Airport.IcaoCode))
                        {
                            AddControllerLog("atc_controller", airport.TowerControllers[0].Freq.ToString());

                            exch.InitialPhrase += "The " + airport.TowerControllers[0].SpokenTypeName + " ";
                            // Inserts " for" and the airport code only when the Controller has no
                            // Airport or a different one. The spoken strings use SpokenIcaoCode
                            // and the display strings use the plain IcaoCode. The surrounding
                            // pieces carry their own spaces, so the name, the code and "frequency
                            // is" are joined in that order.
                            if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                            {
                                exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                            }
                            exch.InitialPhrase += " frequency is " + airport.TowerControllers[0].SpokenFreq;
                            exch.DisplayPhrase += "The " + airport.TowerControllers[0].SpokenTypeName + " ";
                            if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                            {
                                exch.DisplayPhrase += " for " + airport.IcaoCode;
                            }
                            exch.DisplayPhrase += " frequency is " + airport.TowerControllers[0].FrequencyStr;
                        }
                        else
                        {
                            // With no usable tower entry, the case ends silently when
                            // ControllerIsTower() returns true. Otherwise the not-available
                            // sentence is appended.
                            if (ControllerIsTower())
                            {
                                break;
                            }

                            exch.InitialPhrase += "The center controller frequency is not available. ";
                            exch.DisplayPhrase += "The center controller frequency is not available. ";
                        }
                    }
                    break;

                // Reads the ATISControllers list with the same first-entry and airport-code
                // pattern as the tower case. Unlike the named controller cases, it has no "already
                // talking" check.
                case "1":
                    {
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }

                        if (airport.ATISControllers.Count > 0 && airport.ATISControllers[0] != null)
                        {
                            AddControllerLog("atc_controller", airport.ATISControllers[0].Freq.ToString());

                            exch.InitialPhrase += "The " + airport.ATISControllers[0].SpokenTypeName + " ";
                            if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                            {
                                exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                            }
                            exch.InitialPhrase += " frequency is " + airport.ATISControllers[0].SpokenFreq;
                            exch.DisplayPhrase += "The " + airport.ATISControllers[0].SpokenTypeName + " ";
                            if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                            {
                                exch.DisplayPhrase += " for " + airport.IcaoCode;
                            }
                            exch.DisplayPhrase += " frequency is " + airport.ATISControllers[0].FrequencyStr;
                        }
                        else
                        {
                            exch.InitialPhrase += "The center controller frequency is not available. ";
                            exch.DisplayPhrase += "The center controller frequency is not available. ";
                        }
                    }
                    break;

                case "atc_radarcontrol":
                    {
                        // Any controller that IsEquivalentType treats as RadarControl counts as
                        // already reached, whatever its airport. This check runs before the
                        // airport is examined, so it needs no resolved airport.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.RadarControl, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            // Radar entries are read as "The <type> on <frequency>", with no
                            // airport code, unlike the tower, departure and approach wording.
                            if (airport.RadarControllers.Count > 0 && airport.RadarControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.RadarControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.RadarControllers[0].SpokenTypeName + " on " + airport.RadarControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.RadarControllers[0].SpokenTypeName + " on " + airport.RadarControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "atc_radardirector":
                    {
                        // Same flow as the radar control case, using the RadarDirector type and
                        // the RadarDirectors list.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.RadarDirector, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            if (airport.RadarDirectors.Count > 0 && airport.RadarDirectors[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.RadarDirectors[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.RadarDirectors[0].SpokenTypeName + " on " + airport.RadarDirectors[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.RadarDirectors[0].SpokenTypeName + " on " + airport.RadarDirectors[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "atc_departure":
                case "9":
                    {
                        // Departure, approach and clearance delivery share one flow. First comes
                        // an "already talking" check on ATC's type, then the spelling fallback for
                        // a null airport, then the first listed controller with an airport code
                        // added when it differs from the Controller's Airport.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Departure, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {
                            if (airport.DepartureControllers.Count > 0 && airport.DepartureControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.DepartureControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.DepartureControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                                }
                                exch.InitialPhrase += " frequency is " + airport.DepartureControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.DepartureControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.DisplayPhrase += " for " + airport.IcaoCode;
                                }
                                exch.DisplayPhrase += " frequency is " + airport.DepartureControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "atc_approach":
                case "8":
                    {
                        // Matches an approach-equivalent controller before looking at airport
                        // data, so the reply can name ATC even when the target airport is unknown.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {
                            if (airport.ApproachControllers.Count > 0 && airport.ApproachControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.ApproachControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.ApproachControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                                }
                                exch.InitialPhrase += " frequency is " + airport.ApproachControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.ApproachControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.DisplayPhrase += " for " + airport.IcaoCode;
                                }
                                exch.DisplayPhrase += " frequency is " + airport.ApproachControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "clearance_delivery":
                case "atc_delivery":
                case "7":
                    {
                        // The three labels "clearance_delivery", "atc_delivery" and "7" lead to
                        // the same clearance delivery lookup.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.ClearanceDelivery, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {
                            if (airport.ClearanceDeliveryControllers.Count > 0 && airport.ClearanceDeliveryControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.ClearanceDeliveryControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.ClearanceDeliveryControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                                }
                                exch.InitialPhrase += " frequency is " + airport.ClearanceDeliveryControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.ClearanceDeliveryControllers[0].SpokenTypeName + " ";
                                if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                {
                                    exch.DisplayPhrase += " for " + airport.IcaoCode;
                                }
                                exch.DisplayPhrase += " frequency is " + airport.ClearanceDeliveryControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "clearance_ground":
                case "atc_ground2":
                case "5":
                    {
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {
                            // For ground, the "already talking" test runs only after the airport
                            // is found to have a usable ground entry. It compares the Controller's
                            // Airport.IcaoCode directly, without a null check.
                            if (airport.GroundControllers.Count > 0 && airport.GroundControllers[0] != null)
                            {
                                if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Ground, false) && Airport.IcaoCode == airport.IcaoCode)
                                {
                                    exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                                    exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                                }
                                else if (ATC._Type == P2AEnums.ATCCtlrType.Ground && (Airport == null || airport.IcaoCode == Airport.IcaoCode))
                                {
                                    exch.InitialPhrase += "The center controller frequency is not available. ";
                                    exch.DisplayPhrase += "The center controller frequency is not available. ";
                                }
                                else
                                {
                                    AddControllerLog("atc_controller", airport.GroundControllers[0].Freq.ToString());

                                    exch.InitialPhrase += "The " + airport.GroundControllers[0].SpokenTypeName + " ";
                                    if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                    {
                                        exch.InitialPhrase += " for " + airport.SpokenIcaoCode;
                                    }
                                    exch.InitialPhrase += " frequency is " + airport.GroundControllers[0].SpokenFreq;
                                    exch.DisplayPhrase += "The " + airport.GroundControllers[0].SpokenTypeName + " ";
                                    if (Airport == null || airport.IcaoCode != Airport.IcaoCode)
                                    {
                                        exch.DisplayPhrase += " for " + airport.IcaoCode;
                                    }
                                    exch.DisplayPhrase += " frequency is " + airport.GroundControllers[0].FrequencyStr;
                                }

                                // Adds the airport's spoken name after any of the three replies
                                // when the aircraft is airborne or its nearest airport is not the
                                // target. This text is added even after the "already talking"
                                // reply.
                                if (!DataMgr.userAcft.OnGround || DataMgr.userAcft.NearestAirport.IcaoCode != airport.IcaoCode)
                                {
                                    exch.InitialPhrase += " for " + airport.SpokenName;
                                    exch.DisplayPhrase += " for " + airport.SpokenName;
                                }
                            }
                            else
                            {
                                exch.InitialPhrase += "The center controller frequency is not available. ";
                                exch.DisplayPhrase += "The center controller frequency is not available. ";
                            }
                        }
                    }
                    break;

                case "atc_info":
                case "4":
                    {
                        // A controller equivalent to Information counts as already reached.
                        // Otherwise the first CTAF entry is reported.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Information, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            if (airport.CTAFControllers.Count > 0 && airport.CTAFControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.CTAFControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.CTAFControllers[0].SpokenTypeName + " on " + airport.CTAFControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.CTAFControllers[0].SpokenTypeName + " on " + airport.CTAFControllers[0].FrequencyStr;

                            }
                            else
                            {
                                // With no CTAF entry, airports flagged IsUSCanadaAirport get a
                                // firm "no CTAF" reply, and all others get an uncertain one.
                                if (airport.IsUSCanadaAirport)
                                {
                                    exch.InitialPhrase += "There is no CTAF frequency available for " + airport.SpokenName;
                                    exch.DisplayPhrase += "There is no CTAF frequency available for " + airport.SpokenName;
                                }
                                else
                                {
                                    exch.InitialPhrase += "I'm not sure if there is a CTAF for " + airport.SpokenName;
                                    exch.DisplayPhrase += "I'm not sure if there is a CTAF for " + airport.SpokenName;
                                }

                            }
                        }
                    }
                    break;

                case "atc_multicom":
                case "2":
                    {

                        // Multicom has no "already talking" check. It reports the first
                        // MulticomControllers entry using a fixed wording that does not use the
                        // entry's type name.
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            if (airport.MulticomControllers.Count > 0 && airport.MulticomControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.MulticomControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The multicom frequency is " + airport.MulticomControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The multicom frequency is " + airport.MulticomControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "I'm not sure if there is a multicom frequency for " + airport.SpokenName;
                                exch.DisplayPhrase += "I'm not sure if there is a multicom frequency for " + airport.SpokenName;
                            }
                        }
                    }
                    break;

                case "atc_fss":
                    {
                        // A controller equivalent to FSS counts as already reached. Otherwise the
                        // first FSSControllers entry is reported, or a "no FSS information"
                        // sentence for the airport.
                        if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.FSS, false))
                        {
                            exch.InitialPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.SpokenFrequency;
                            exch.DisplayPhrase += "You're already talking to " + ATC.SpokenName + " on " + ATC.FrequencyStr;
                            break;
                        }

                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            if (airport.FSSControllers.Count > 0 && airport.FSSControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.FSSControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.FSSControllers[0].SpokenTypeName + " on " + airport.FSSControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.FSSControllers[0].SpokenTypeName + " on " + airport.FSSControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "I don't have FSS information for " + airport.SpokenName;
                                exch.DisplayPhrase += "I don't have FSS information for " + airport.SpokenName;
                            }
                        }
                    }
                    break;

                case "atc_center":
                case "atc_fuel":
                    {
                        // Both labels ignore the chosen airport and ask DataMgr for the ARTCC
                        // controller at the aircraft's current position, so this case never takes
                        // the phonetic-spelling return.
                        ATCController controller = DataMgr.GetARTCCController(DataMgr.userAcft.Position);

                        if (controller != null)
                        {
                            AddControllerLog("atc_controller", controller.Freq.ToString());

                            // Unlike the airport-based cases, the controller is named by FullName
                            // and not by SpokenTypeName, and the same name appears in both the
                            // spoken and displayed strings.
                            exch.InitialPhrase += "The " + controller.FullName + " is available on " + controller.SpokenFreq;
                            exch.DisplayPhrase += "The " + controller.FullName + " is available on " + controller.FrequencyStr;

                        }
                        else
                        {
                            exch.InitialPhrase += "There is no center controller available at this time.";
                            exch.DisplayPhrase += "There is no center controller available at this time.";
                        }
                    }
                    break;

                case "atc_unicom":
                case "3":
                    {
                        // UNICOM follows the multicom flow: no "already talking" check, the first
                        // UnicomControllers entry named by FullName, or a "no UNICOM information"
                        // sentence.
                        if (airport == null)
                        {
                            exch.InitialPhrase += ", the phonetic spelling says " + SpeechGenerator.GeneratePhonetic(Location);
                            exch.DisplayPhrase += ", the phonetic spelling says " + Location;
                            return;
                        }
                        else
                        {

                            if (airport.UnicomControllers.Count > 0 && airport.UnicomControllers[0] != null)
                            {
                                AddControllerLog("atc_controller", airport.UnicomControllers[0].Freq.ToString());

                                exch.InitialPhrase += "The " + airport.UnicomControllers[0].FullName + " is available on " + airport.UnicomControllers[0].SpokenFreq;
                                exch.DisplayPhrase += "The " + airport.UnicomControllers[0].FullName + " is available on " + airport.UnicomControllers[0].FrequencyStr;
                            }
                            else
                            {
                                exch.InitialPhrase += "I don't have UNICOM information for " + airport.SpokenName;
                                exch.DisplayPhrase += "I don't have UNICOM information for " + airport.SpokenName;
                            }
                        }
                    }
                    break;
            }

            if (exch.ResponsePhrase.Trim().Length == 1 && !string.IsNullOrEmpty(exch.CallSign) && !string.IsNullOrEmpty(exch.InitialPhrase) && !exch.InitialPhrase.Contains("I'm cleared"))
            {
                //we have an initial phrase, but no followup request
                exch.ResponsePhrase += "How may we helpful you?";
                // The display readback gets the same prompt, so the spoken and displayed readbacks
                // stay in step.
                exch.DisplayResponsePhrase += "How may we helpful you?";
            }
        }
    }
}
