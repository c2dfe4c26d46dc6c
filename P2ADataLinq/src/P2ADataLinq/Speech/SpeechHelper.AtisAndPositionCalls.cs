/*
 * Builds the spoken and displayed text for an ATIS-style weather report and for ATC position and
 * heading calls. Each method appends to a SpeechExchange passed by ref, and InitialPhrase and
 * DisplayPhrase are grown side by side. BuildAtisText fetches the airport's weather, falling back
 * to the nearest airport with weather, and voices clouds, visibility, winds, pressure, runway and
 * pattern. It also fills a plain-text list of ATCInfo items. The turn-to-bearing methods first
 * store a heading in the shared static ATCMgr.NewAssignedHeading. AssignedHeadingCall then reads
 * that value, so the heading must be set before it is called.
 */
using Microsoft.VisualBasic;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {

        #region App Data

        /// <summary>
        /// Returns exch.InitialPhrase. A null exch is replaced with a new instance, and because it
        /// is passed by ref the caller sees that instance. plainTextATIS must not be null, because
        /// items are added to it before any check.
        /// </summary>
        internal static string BuildAtisText(ref SpeechExchange exch, Airport dest, List<ATCInfo> plainTextATIS)
        {
            classLogger.Info("Called from: " + nameof(BuildAtisText));

            // Keeps the requested airport because dest may be swapped for a substitute. Runway,
            // pattern and the "Reporting condition at" name always come from origin.
            var origin = dest;
            if (exch == null)
            {
                exch = new SpeechExchange();
            }
            // Added before the null check, so a null dest still yields an "Airport" entry with a
            // null value.
            plainTextATIS.Add(new ATCInfo("Airport", dest?.IcaoCode, ATCInfoType.Airport));

            // Get Weather
            if (dest != null)
            {
                // Blocks synchronously on the async weather fetch.
                var weather = DataMgr.WxMgr.GetWeatherAsync(dest.IcaoCode).GetAwaiter().GetResult();
                // A report with an empty FullString is handled the same as no report. The
                // requested airport's name is voiced, then the nearest airport with weather is
                // looked up from origin's position, passing 25.
                if (weather == null || weather.FullString == "")
                {

                    plainTextATIS.Add(new ATCInfo("Weather", "Unavailable at: ", ATCInfoType.None));
                    exch.InitialPhrase += $"{SpeechGenerator.BreakString}{dest.SpokenName}{SpeechGenerator.SentenceBreakString}";
                    exch.DisplayPhrase += $"{SpeechGenerator.BreakString}{dest.SpokenName}{SpeechGenerator.SentenceBreakString}";
                    dest = DataMgr.GetNearestAirportWithWeather(origin.Position, 25);
                    // If no substitute is found, only the airport name has been appended, and the
                    // runway and pattern section is skipped.
                    if (dest == null)
                        return exch.InitialPhrase;
                    // The substitute's weather may also be null or empty. The checks below then
                    // skip every weather item, but the runway section still runs.
                    weather = DataMgr.WxMgr.GetWeatherAsync(dest.IcaoCode).GetAwaiter().GetResult();
                }
                
                if (weather != null)
                {
                    if (weather.FullString != "")
                    {
                        // After a fallback this is the substitute airport's name, not the
                        // requested one.
                        exch.InitialPhrase +=
                            $"{dest.SpokenName}{SpeechGenerator.SentenceBreakString}";
                        exch.DisplayPhrase +=
                            $"{dest.SpokenName}{SpeechGenerator.SentenceBreakString}";

                        // Cloud Coverage
                        if (new[] { SkyCondition.CLR, SkyCondition.CAVOK }.Contains(weather.SkyCondition))
                        {
                            // CLR and CAVOK are voiced as one sky condition and cloud decks are
                            // ignored. If neither applies and there are no decks, nothing is said
                            // about clouds.
                            exch.InitialPhrase +=
                                $"{SpeechGenerator.SpokenSkyCondition(weather.SkyCondition)}{SpeechGenerator.BreakString}";
                            exch.DisplayPhrase +=
                                $"{SpeechGenerator.SpokenSkyCondition(weather.SkyCondition)}{SpeechGenerator.BreakString}";
                            plainTextATIS.Add(new ATCInfo("Clouds:", SpeechGenerator.SpokenSkyCondition(weather.SkyCondition),
                                ATCInfoType.Weather));
                        }
                        else if (weather.CloudDecks.Count > 0)
                        {
                            // Each deck appends its base, a break and its coverage. No break is
                            // appended after the coverage, so one deck's text is followed directly
                            // by the next deck's.
                            foreach (var decks in weather.CloudDecks)
                            {
                                exch.InitialPhrase +=
                                    $"{SpeechGenerator.GenerateNumberPhonetic(decks.BaseInFeet)}{SpeechGenerator.BreakString}{SpeechGenerator.SpokenSkyCondition(decks.CloudCoverage)}";
                                exch.DisplayPhrase +=
                                    $"{SpeechGenerator.GenerateNumberPhonetic(decks.BaseInFeet)}{SpeechGenerator.BreakString}{SpeechGenerator.SpokenSkyCondition(decks.CloudCoverage)}";
                                // The key is the base as text, for example "3000", with the
                                // coverage as the value.
                                plainTextATIS.Add(new ATCInfo(decks.BaseInFeet.ToString(),
                                    SpeechGenerator.SpokenSkyCondition(decks.CloudCoverage), ATCInfoType.Weather));
                            }
                        }

                        // Visibility
                        if (Information.IsNumeric(weather.VisibilitySM) && Convert.ToDouble(weather.VisibilitySM) > 0)
                        {
                            // Only a numeric, positive value reaches this branch. For example,
                            // "10" is voiced through GenerateSmallNumberPhonetic as 10.0, while
                            // the display keeps the raw text.
                            plainTextATIS.Add(new ATCInfo("Visibility:", weather.VisibilitySM, ATCInfoType.Weather));
                            exch.InitialPhrase +=
                                $"{SpeechGenerator.BreakString}Visibility in miles: {SpeechGenerator.GenerateSmallNumberPhonetic(Convert.ToDouble(weather.VisibilitySM))}{SpeechGenerator.SentenceBreakString}";
                            exch.DisplayPhrase +=
                                $"{SpeechGenerator.BreakString}Visibility in miles: {weather.VisibilitySM}{SpeechGenerator.SentenceBreakString}";
                        }
                        else
                        {
                            // A value that is not numeric, zero or negative (for example "0") is
                            // shown and spoken raw, with no sentence break after it. Only a null
                            // or empty value is reported as missing.
                            if (!String.IsNullOrEmpty(weather.VisibilitySM))
                            {
                                plainTextATIS.Add(new ATCInfo("Visibility:", weather.VisibilitySM, ATCInfoType.Weather));
                                exch.InitialPhrase += $"{SpeechGenerator.BreakString}Visibility in miles: {weather.VisibilitySM}";
                                exch.DisplayPhrase += $"{SpeechGenerator.BreakString}Visibility in miles: {weather.VisibilitySM}";
                            }
                            else
                            {
                                plainTextATIS.Add(new ATCInfo("Visibility:", "Missing", ATCInfoType.Weather));
                                exch.InitialPhrase +=
                                    $"{SpeechGenerator.BreakString}Visibility is missing{SpeechGenerator.SentenceBreakString}";
                                exch.DisplayPhrase +=
                                    $"{SpeechGenerator.BreakString}Visibility is missing{SpeechGenerator.SentenceBreakString}";
                            }
                        }

                        // Winds
                        exch.InitialPhrase += SpeechGenerator.SpokenWinds(weather.WindDirStr, weather.WindSpeedKts, 0);
                        // Winds are always appended, with no check that the wind fields are
                        // present.
                        exch.DisplayPhrase += SpeechGenerator.DisplayWinds(weather.WindDirStr, weather.WindSpeedKts, 0);
                        // No space is put before "knots", so a direction of 270 and a speed of 10
                        // give "270/10knots".
                        plainTextATIS.Add(new ATCInfo("Winds:", weather.WindDirStr + "/" + weather.WindSpeedKts + "knots",
                            ATCInfoType.Weather));

                        // Altimeter
                        if (AppSettings.UnitsOfMeasure == UoM.Standard)
                        {
                            // The unit setting picks the field. Standard uses Altimeter and
                            // AltimeterStr, and any other setting uses QNH and QNHStr, both passed
                            // through the same phonetic and display helpers.
                            plainTextATIS.Add(new ATCInfo("Altimeter:",
                                weather.AltimeterStr, ATCInfoType.Weather));
                            exch.InitialPhrase +=
                                $"{SpeechGenerator.BreakString}Altimeter: {SpeechGenerator.GenerateAltimeterPhonetic(weather.Altimeter)}{SpeechGenerator.SentenceBreakString}";
                            exch.DisplayPhrase +=
                                $"{SpeechGenerator.BreakString}Altimeter: {SpeechGenerator.DisplayAltimeter(weather.Altimeter)}{SpeechGenerator.SentenceBreakString}";
                        }
                        else
                        {
                            plainTextATIS.Add(new ATCInfo("QNH:", weather.QNHStr, ATCInfoType.Weather));
                            exch.InitialPhrase +=
                                $"{SpeechGenerator.BreakString}QNH: {SpeechGenerator.GenerateAltimeterPhonetic(weather.QNH)}{SpeechGenerator.SentenceBreakString}";
                            exch.DisplayPhrase +=
                                $"{SpeechGenerator.BreakString}QNH: {SpeechGenerator.DisplayAltimeter(weather.QNH)}{SpeechGenerator.SentenceBreakString}";
                        }
                    }
                }

                // Information code
                if (origin != dest)
                {
                    // This branch runs only when a substitute airport supplied the weather, and it
                    // names the requested airport. No break is put before this text.
                    exch.InitialPhrase += $"Reporting condition at: {origin.SpokenName}";
                    exch.DisplayPhrase += $"Reporting condition at: {origin.SpokenName}";
                }
                else
                {
                    // When the weather is the requested airport's own, the phrase ends after the
                    // colon with no name.
                    exch.InitialPhrase += $"Reporting condition at: ";
                    exch.DisplayPhrase += $"Reporting condition at: ";
                }
                // Runway and pattern come from origin's VFRArrivalRunway, even when the weather
                // came from a substitute.
                plainTextATIS.Add(new ATCInfo("Best Rwy", origin.VFRArrivalRunway.RwyName, ATCInfoType.Runway));
                plainTextATIS.Add(new ATCInfo("Traffic Pattern", origin.VFRArrivalRunway.PatternDir, ATCInfoType.Pattern));
                // The spoken text uses the runway's SpokenName, while the display uses RwyName.
                exch.InitialPhrase +=
                    $"{SpeechGenerator.BreakString}The best runway in use is {origin.VFRArrivalRunway.SpokenName} traffic pattern is {origin.VFRArrivalRunway.PatternDir}{SpeechGenerator.SentenceBreakString}";
                exch.DisplayPhrase +=
                    $"{SpeechGenerator.BreakString}The best runway in use is {origin.VFRArrivalRunway.RwyName} traffic pattern is {origin.VFRArrivalRunway.PatternDir}{SpeechGenerator.SentenceBreakString}";
            }
            else
            {
                // Assignment, not append, so any text already in exch is replaced.
                exch.InitialPhrase = $"Airport data not available{SpeechGenerator.SentenceBreakString}";
                exch.DisplayPhrase = $"Airport data not available{SpeechGenerator.SentenceBreakString}";
            }

            return exch.InitialPhrase;

        }

        #endregion
        #region ATC

        /// <summary>
        /// Appends a bearing call to the position of apt. The distance spoken is to apt,
        /// rounded to whole units. About half the
        /// calls randomly add the traffic-sharing phrase.
        /// </summary>
        public static void AirportPositionCall(ref SpeechExchange exch, Airport apt, string posDesignator = "Airport")
        {
            // The traffic phrase is chosen once, so the spoken and displayed calls always agree.
            var includeTraffic = Helper.RandomTrueFalse();
            // TurnToPosition supplies the bearing from the user aircraft. The distance is rounded
            // with Math.Round's default midpoint-to-even rule, so 12.5 gives 12 and 13.5 gives 14.
            var hdg2Position = DataMgr.userAcft.TurnToPosition(apt.Position);
            // The spoken and the displayed call are the same text.
            var call = $"{SpeechGenerator.BreakString}{posDesignator} bears {GeneratePreciseHeadingPhonetic(hdg2Position)}{SpeechGenerator.BreakString}{Math.Round(DataMgr.userAcft.DistanceToAirport(apt), 0)}{(includeTraffic ? ".Sharing traffic.." : "")}{SpeechGenerator.SentenceBreakString}";
            exch.InitialPhrase += call;
            exch.DisplayPhrase += call;
        }

        /// <summary>
        /// Sets the shared new heading toward the fix, then lets AssignedHeadingCall voice it. The
        /// bearing is truncated by the int cast, for example 123.9 gives 123, before the wind
        /// adjustment, normalizing and rounding with step 5. If AssignedHeadingCall returns early,
        /// only the "for fixture." suffix is appended, and it has no leading break.
        /// </summary>
        public static void FixTurnToBearing(ref SpeechExchange exch, Wpt fix)
        {
            var trueHeading = (int)DataMgr.userAcft.GetBearingToGeoPoint(fix.Position);
            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(Helper.NormalizedHeading(DataMgr.userAcft.WindAdjustedHeading(trueHeading)), 5);
            AssignedHeadingCall(ref exch, direction: TurnDirection.Shortest);
            exch.InitialPhrase += "for fixture.";
            exch.DisplayPhrase += "for fixture.";
        }
        /// <summary>
        /// Same flow as FixTurnToBearing, but the bearing comes from TurnToPosition without
        /// truncation, and the suffix is preceded by a break and names posDesignator.
        /// </summary>
        public static void AirportTurnToBearing(ref SpeechExchange exch, Airport apt, string posDesignator = "Airport")
        {
            var trueHeading = DataMgr.userAcft.TurnToPosition(apt.Position);
            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(Helper.NormalizedHeading(DataMgr.userAcft.WindAdjustedHeading(trueHeading)), 5);
            AssignedHeadingCall(ref exch, direction: TurnDirection.Shortest);
            exch.InitialPhrase += $"{SpeechGenerator.BreakString}for {posDesignator}";
            exch.DisplayPhrase += $"{SpeechGenerator.BreakString}for {posDesignator}";
        }
        #endregion

        /// <summary>
        /// The bearing is to the approach's runway, but the distance is to the flight plan's
        /// destination airport. Both phrases share one random traffic choice, so they carry
        /// identical text.
        /// </summary>
        public static void RunwayPositionCall(ref SpeechExchange exch, Approach appr, string posDesignator = "Runway")
        {
            var includeTraffic = Helper.RandomTrueFalse();
            var hdg2Position = DataMgr.userAcft.TurnToPosition(appr._Runway.Position);
            exch.InitialPhrase +=
                $"{SpeechGenerator.BreakString}{posDesignator} bears {GeneratePreciseHeadingPhonetic(hdg2Position)}{SpeechGenerator.BreakString}{Math.Round(DataMgr.userAcft.DistanceToAirport(DataMgr.ATCFltPlan.DestinationAirport), 0)}{(includeTraffic ? ".Sharing traffic.." : "")}{SpeechGenerator.SentenceBreakString}";
            exch.DisplayPhrase += $"{SpeechGenerator.BreakString}{posDesignator} bears {GeneratePreciseHeadingPhonetic(hdg2Position)}{SpeechGenerator.BreakString}{Math.Round(DataMgr.userAcft.DistanceToAirport(DataMgr.ATCFltPlan.DestinationAirport), 0)}{(includeTraffic ? ".Sharing traffic.." : "")}{SpeechGenerator.SentenceBreakString}";
        }

        #region Helpers

        /// <summary>
        /// Adds the instruction to turn to and maintain the current <see cref="ATCMgr.NewAssignedHeading"/>
        /// </summary>
        private static void AssignedHeadingCall(ref SpeechExchange exch, bool prependOnly = false, bool appendOnly = false, bool FlowAssignments = false, TurnDirection direction = TurnDirection.Shortest)
        {
            // Current magnetic heading, used for the turn size and the turn phrase.
            var currHdg = DataMgr.userAcft.MagHeading;
            classLogger.Info("GOT NEW HEADING: " + ATCMgr.NewAssignedHeading.ToString() + ",, CURR HEADING:" + currHdg.ToString());
            // && binds tighter than ||, so the method returns when the new heading is 0, whatever
            // FlowAssignments is. It also returns when the heading is unchanged and this is not a
            // flow assignment. An early return adds no phrase and no ATCInfo.
            if (ATCMgr.NewAssignedHeading == 0 || ATCMgr.NewAssignedHeading == ATCMgr.AssignedHeading && !FlowAssignments)
                return;
            // Stored normalized, so the unchanged check on the next call compares against this
            // normalized value.
            ATCMgr.AssignedHeading = Helper.NormalizedHeading(ATCMgr.NewAssignedHeading);

            // Only the size of the turn counts. For example, from 090 an assignment of 095 gives 5
            // and is a turn, while 092 gives 2 and is spoken only for flow assignments.
            bool isTurn = Math.Abs(Geo.TurnToBearingDegrees(currHdg, ATCMgr.AssignedHeading)) > 3;
            if (isTurn)
            {
                // The TurnPhrases template carries a "{heading}" placeholder, which is replaced
                // case-insensitively. The spoken text gets the phonetic heading with a sentence
                // break inside the replacement, and the display gets AssignedHeadingStr with the
                // break after the whole phrase.
                exch.InitialPhrase +=
                           SpeechGenerator.BreakString + TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, currHdg, prependOnly, direction).Replace("{heading}", SpeechGenerator.BreakString + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + SpeechGenerator.SentenceBreakString, StringComparison.OrdinalIgnoreCase);
                exch.DisplayPhrase +=
                    SpeechGenerator.BreakString + TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, currHdg, prependOnly, direction).Replace("{heading}", SpeechGenerator.BreakString + ATCMgr.AssignedHeadingStr, StringComparison.OrdinalIgnoreCase) + SpeechGenerator.SentenceBreakString;
                ATCManager.AddCurrentInstruction(ref exch, ATCMgr.AssignedHeading, currHdg, direction);
            }
            else if (FlowAssignments)
            {
                // Reached only when the turn is 3 degrees or less. If that is within
                // AllowedHdgVariance, the caller's direction is overridden with Shortest.
                if (Math.Abs(Geo.TurnToBearingDegrees(currHdg, ATCMgr.AssignedHeading)) <= ATCMgr.AllowedHdgVariance)
                    direction = TurnDirection.Shortest;

                exch.InitialPhrase +=
                    SpeechGenerator.BreakString + TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, currHdg, prependOnly, direction).Replace("{heading}", SpeechGenerator.BreakString + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + SpeechGenerator.SentenceBreakString, StringComparison.OrdinalIgnoreCase);
                exch.DisplayPhrase +=
                    SpeechGenerator.BreakString + TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, currHdg, prependOnly, direction).Replace("{heading}", SpeechGenerator.BreakString + ATCMgr.AssignedHeadingStr, StringComparison.OrdinalIgnoreCase) + SpeechGenerator.SentenceBreakString;
                ATCManager.AddCurrentInstruction(ref exch, ATCMgr.AssignedHeading, currHdg, direction);

            }
            // Added on every path that did not return early, including small turns where no phrase
            // was appended.
            exch.ATCInfos.Add(new ATCInfo(ATCMgr.AssignedHeading));
        }

        #endregion

    }

}
