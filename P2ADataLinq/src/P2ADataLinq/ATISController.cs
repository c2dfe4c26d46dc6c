/*
 * Builds a spoken weather broadcast for a COM channel's airport and replays it in a loop.
 * StartSpeaking composes the text through GetNewATIS, which puts an information-letter header in
 * front of GetATIS's METAR readout; GetATIS ends with GetSpokenActiveRunways. ATISSpeak passes the
 * text to the channel's speech manager and subscribes OnATISSpeakComplete to its PhrasePlayStopped
 * event. That handler waits, rebuilds the text once the weather refresh interval has passed, and
 * speaks again, until StopSpeaking or a deactivated channel ends the loop. The fields _metar,
 * _wxcheck and _wxObservationTime are shared between GetATIS and GetNewATIS and decide when the
 * information letter advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.VisualBasic;
using NAudio.Wave;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Keeps the broadcast state for the ComChannel passed to the constructor; the comChannel
    /// property can replace that channel later.
    /// </summary>
    public class ATISController
    {
        /// <summary>
        /// The airport whose weather is read. It is set only in StartSpeaking, and ATISSpeak and
        /// OnATISSpeakComplete reuse it when they rebuild the phrase.
        /// </summary>
        private Airport aptNdb;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// While true, ATISSpeak returns without speaking and the completion handler ends the loop.
        /// StartSpeaking clears it and StopSpeaking sets it.
        /// </summary>
        private bool _ATISStopSpeak;
        /// <summary>
        /// Set by ATISSpeak and cleared by the playback-stopped handler or StopSpeaking.
        /// StartSpeaking does nothing while it is true.
        /// </summary>
        private bool _ATISSpeaking;
        /// <summary>
        /// A shortened copy of the phrase, used for the first pass only. ATISSpeak empties it after
        /// use, so every later pass plays the full ATISPhrase.
        /// </summary>
        private string _fileatis;
        /// <summary>
        /// The full broadcast text, which can contain speech markup such as speak, prosody and
        /// break tags.
        /// </summary>
        public string ATISPhrase;
        /// <summary>
        /// The time of the last refresh made by the completion handler. MinValue forces a refresh
        /// on the first completion.
        /// </summary>
        private DateTime _lastWxCheckTime;
        /// <summary>
        /// The observation time of the report that the current information letter belongs to.
        /// </summary>
        private DateTime _wxcheck;
        public ATCController ATC;
        private ComChannel _comChannel;
        private METAR _metar;
        /// <summary>
        /// The wall-clock time when the letter was last set or advanced. MinValue means the letter
        /// has not been set up yet.
        /// </summary>
        private DateTime _wxObservationTime = DateTime.MinValue;

        public ATISController(ComChannel channel)
        {
            comChannel = channel;
        }

        public bool ATISStopSpeak
        {
            get => _ATISStopSpeak;
            set => _ATISStopSpeak = value;
        }

        public bool ATISSpeaking
        {
            get => _ATISSpeaking;
            set => _ATISSpeaking = value;
        }

        public ComChannel comChannel
        {
            get => _comChannel;
            set => _comChannel = value;
        }

        /// <summary>
        /// Acts only when the channel's controller has an airport and nothing is already playing.
        /// </summary>
        public void StartSpeaking()
        {
            if (comChannel.ATC.Airport != null)
                if (!ATISSpeaking)
                {
                    aptNdb = comChannel.ATC.Airport;
                    if (aptNdb == null)
                        if (DataMgr.GPSFltPlan != null)
                            if (DataMgr.GPSFltPlan.DepartureAirport != null)
                            {
                                if (aptNdb.IcaoCode == DataMgr.GPSFltPlan.DepartureAirport.IcaoCode)
                                    aptNdb = DataMgr.GPSFltPlan.DepartureAirport;
                                else if (aptNdb.IcaoCode == DataMgr.GPSFltPlan.DestinationAirport.IcaoCode)
                                    aptNdb = DataMgr.GPSFltPlan.DestinationAirport;
                            }

                    ATISPhrase = GetNewATIS(aptNdb);

                    // Example: with 20 words, rand.Next(5, 18) returns a value from 5 to 17, so
                    // that many leading words are dropped and the first pass starts mid-broadcast.
                    // With fewer than 7 words nothing is dropped.
                    var rand = new Random();

                    var words = ATISPhrase.ToString().Split(' ').ToList();
                    var wordseek = words.Count >= 7 ? rand.Next(5, words.Count - 2) : 0;
                    words.RemoveRange(0, wordseek);
                    _fileatis = string.Join(" ", words);
                    // Clears any stop left by an earlier StopSpeaking; otherwise ATISSpeak would
                    // return at once.
                    ATISStopSpeak = false;
                    ATISSpeak(VoiceMgr.ATISVoice);
                }
        }

        /// <summary>
        /// Speaks one pass of the broadcast. StartSpeaking calls it first, then OnATISSpeakComplete
        /// calls it again for each loop.
        /// </summary>
        public void ATISSpeak(Voice voice)
        {
            if (ATISStopSpeak) return;
            // If a pass is still playing, StopSpeaking halts it and empties ATISPhrase, so the
            // next line rebuilds the phrase for aptNdb.
            if (ATISSpeaking) StopSpeaking();
            if (string.IsNullOrEmpty(ATISPhrase)) ATISPhrase = GetNewATIS(aptNdb);
            // Removing the handler before adding it keeps repeated passes from stacking duplicate
            // subscriptions, which would run the handler several times per playback end.
            comChannel.speechMgr.PhrasePlayStopped -= OnATISSpeakComplete;
            comChannel.speechMgr.PhrasePlayStopped += OnATISSpeakComplete;
            ATISSpeaking = true;


            // The shortened first-pass text wins when it is present, and is then cleared so that
            // later passes read the whole phrase.
            if (string.IsNullOrEmpty(_fileatis))
            {
                comChannel.speechMgr.SpeakPhrase(ATISPhrase, voice);
            }
            else
            {
                comChannel.speechMgr.SpeakPhrase(_fileatis, voice);
                _fileatis = "";
            }
        }

        /// <summary>
        /// Halts playback and blocks further loops by setting the stop flag. It also clears the
        /// speech manager's records of the last phrases.
        /// </summary>
        public void StopSpeaking()
        {
            ATISSpeaking = false;
            ATISStopSpeak = true;
            ATISPhrase = "";
            comChannel.speechMgr.StopSpeaking();
            comChannel.speechMgr.LastSayItPhrase = null;
            comChannel.speechMgr.LastSpokenPhrase = null;
        }

        /// <summary>
        /// Runs each time the speech manager reports that playback stopped, and decides whether to
        /// play another pass.
        /// </summary>
        public void OnATISSpeakComplete(object sender, StoppedEventArgs e)
        {
            ATISSpeaking = false;
            // A phrase that contains the text UNKNOWN is rebuilt before the loop decision is made.
            if (ATISPhrase.Contains("UNKNOWN")) ATISPhrase = GetNewATIS(aptNdb);

            if (!ATISStopSpeak && comChannel != null)
                if (comChannel.isActivated)
                {
                    // Pauses for one second between passes, blocking the thread that raised the
                    // event.
                    Thread.Sleep(1000);
                    // Example: with WeatherRefreshIntervalMin at 10, a pass ending 12 minutes
                    // after the last check rebuilds the phrase, while one ending after 4 minutes
                    // replays the old text.
                    if (_lastWxCheckTime.Equals(DateTime.MinValue) ||
                        DateTime.Now.Subtract(_lastWxCheckTime).TotalMinutes >= AppSettings.WeatherRefreshIntervalMin)
                    {
                        _lastWxCheckTime = DateTime.Now;
                        ATISPhrase = GetNewATIS(aptNdb);
                    }

                    // Starts the next pass; the return skips the shutdown steps below.
                    ATISSpeak(VoiceMgr.ATISVoice);
                    return;
                }

            // Reached when the stop flag is set, the channel is null or the channel is not
            // activated. Clearing the phrase and setting the flag ends the loop.
            ATISPhrase = "";
            ATISStopSpeak = true;
        }

        /// <summary>
        /// Puts a header naming the airport and the information letter in front of GetATIS's text,
        /// and stores the letter in userAcft.CurrentWxInfoName. A null airport gives a "WX-DATA
        /// DISABLED" phrase.
        /// </summary>
        public string GetNewATIS(Airport Apt)
        {
            log.Info("GetNewATIS for " + Apt?.IcaoCode);

            var srbATIS = new StringBuilder();
            if (Apt != null)
            {
                var wxinfo = GetATIS(Apt);
                // An empty result and "UNKNOWN" both give a "wx unavailable" announcement and
                // clear the aircraft's letter name.
                if (string.IsNullOrEmpty(wxinfo) || wxinfo == "UNKNOWN")
                {
                    var srbWx = srbATIS.Append("<speak>wx unavailable " + Apt.SpokenName + " ");
                    DataMgr.userAcft.CurrentWxInfoName = "";
                }
                else
                {
                    // For the first report, the letter is set up through WxMgr and both reference
                    // times are recorded. GetATIS has just run, so _metar holds the report used
                    // here.
                    if (_wxObservationTime == DateTime.MinValue)
                    {
                        WxMgr.InitWXInformationName();
                        _wxObservationTime = DateTime.Now;

                        _wxcheck = _metar.ObservationTime;
                    }
                    else
                    {
                        // The letter advances only when more than WeatherRefreshIntervalMin
                        // minutes have passed since its last change and the observation time
                        // differs from _wxcheck. Example: with a 30-minute interval, a new report
                        // after 20 minutes leaves the letter unchanged; the first call after 30
                        // minutes advances it once.
                        if (DateTime.Now.Subtract(_wxObservationTime).TotalMinutes >
                            AppSettings.WeatherRefreshIntervalMin)
                            if (_metar != null)
                                if (!_wxcheck.Equals(_metar.ObservationTime))
                                {
                                    _wxcheck = _metar.ObservationTime;
                                    WxMgr.IncrementWXInformationName();
                                    _wxObservationTime = DateTime.Now;
                                }
                    }

                    DataMgr.userAcft.CurrentWxInfoName = WxMgr.ATISInfoName;
                    // The header depends on the controller type of the globally active channel,
                    // not on this instance's comChannel. ATIS gets the information letter and ASOS
                    // or AWOS get a recording notice. Other types get no header, only the weather
                    // text.
                    if (ComChannelMgr.ActiveChannel != null)
                        if (ComChannelMgr.ActiveChannel.ATC != null)
                            if (ComChannelMgr.ActiveChannel.ATC._Type != ATCCtlrType.None)
                            {
                                if (ComChannelMgr.ActiveChannel.ATC._Type == ATCCtlrType.ATIS)
                                    srbATIS.Append(Apt.SpokenName + " Atis information " + WxMgr.ATISInfoName +
                                                   ",");
                                else if (new[] {ATCCtlrType.ASOS, ATCCtlrType.AWOS}
                                    .Contains(ComChannelMgr.ActiveChannel.ATC._Type))
                                    srbATIS.Append(Apt.SpokenName + " Current weather conditions: recording");
                            }

                    srbATIS.Append(" " + wxinfo);
                }
            }
            else
            {
                var srbDaWx = srbATIS.Append("<speak>WX-DATA DISABLED</speak>");
                DataMgr.userAcft.CurrentWxInfoName = "";
            }

            return srbATIS.ToString();
        }

        /// <summary>
        /// Fetches the airport's METAR and reads out, in order, the observation time, wind, gusts,
        /// visibility, obscuration and precipitation, clouds, temperature, dewpoint and altimeter,
        /// then the runways. It returns "UNKNOWN" for a null airport or a missing report.
        /// </summary>
        public string GetATIS(Airport Apt)
        {
            log.Info("GetATIS for " + Apt?.IcaoCode);
            METAR metarATIS = null;
            var srbATIS = new StringBuilder();
            if (Apt != null)
            {
                // Blocks on the asynchronous fetch; GetAwaiter().GetResult() rethrows any failure
                // directly, without an AggregateException wrapper.
                metarATIS = DataMgr.WxMgr.GetWeatherAsync(Apt.IcaoCode).GetAwaiter().GetResult();
                if (metarATIS == null)
                {
                    // Clearing the cache keeps GetNewATIS from comparing against a stale report.
                    _metar = null;
                    return "UNKNOWN";
                }

                // The cached report changes only when the observation time differs; _wxcheck is
                // set here only when unset, so GetNewATIS can compare against it to advance the letter.
                if (_metar == null || !metarATIS.ObservationTime.Equals(_metar.ObservationTime))
                {
                    _metar = metarATIS;
                    if (_wxcheck == DateTime.MinValue) _wxcheck = _metar.ObservationTime;
                }
                // The observation time is converted to UTC before it is turned into speech.
                var sbTime = srbATIS.Append(SpeechGenerator.GenerateTimePhonetic(metarATIS.ObservationTime.ToUniversalTime().ToString(), false));
                // Wind rules: below 1 knot is calm; a VAR direction at 1 to 4 knots says "less
                // than 5"; VAR at 5 knots or more gives the speed. Any other direction reads
                // heading and speed, for example 270 at 12 knots.
                if (metarATIS.WindSpeedKts < 1)
                    sbTime.Append(" winds calm ");
                else if (metarATIS.WindSpeedKts >= 1 && metarATIS.WindSpeedKts < 5 && metarATIS.WindDirStr == "VAR")
                    srbATIS.Append(" winds variable at less than 5 knots ");
                else if (metarATIS.WindSpeedKts >= 5 && metarATIS.WindDirStr == "VAR")
                    srbATIS.Append(" winds variable at " +
                                   SpeechGenerator.GenerateSmallNumberPhonetic(metarATIS.WindSpeedKts) + " knots ");
                else
                    srbATIS.Append(" winds at " + SpeechGenerator.GenerateWindDirectionPhonetic(metarATIS.WindDirection) +
                                   " degrees at " + SpeechGenerator.GenerateSmallNumberPhonetic(metarATIS.WindSpeedKts) +
                                   " knots ");
                // Gusts are read only when positive; otherwise a single space keeps the words
                // apart.
                if (metarATIS.WindGustKts > 0)
                {
                    srbATIS.Append(" with gusts to " + SpeechGenerator.GenerateNumberPhonetic(metarATIS.WindGustKts) +
                                   " knots ");
                }
                else
                {
                    var srbNoGusts = srbATIS.Append(" ");
                }

                // Null or empty visibility is skipped. A numeric value above 10, or CAVOK, reads
                // as unlimited. A value that IsNumeric rejects, other than CAVOK, adds no
                // visibility text.
                if (metarATIS.VisibilitySM != null
                    && metarATIS.VisibilitySM != "")
                    if (Information.IsNumeric(metarATIS.VisibilitySM) && double.Parse(metarATIS.VisibilitySM) > 10 ||
                        metarATIS.VisibilitySM.ToLower() == "cavok")
                    {
                        var srbVis = srbATIS.Append("visibility unlimited");
                    }
                    else if (Information.IsNumeric(metarATIS.VisibilitySM))
                    {
                        // Values of 1 or more are truncated, so "3.75" reads as "visibility 3
                        // miles". The exact fraction strings are checked before the lower numeric
                        // thresholds.
                        if (double.Parse(metarATIS.VisibilitySM) >= 1)
                            srbATIS.Append("visibility " + Math.Truncate(decimal.Parse(metarATIS.VisibilitySM)) +
                                           " miles");
                        else if (metarATIS.VisibilitySM == ".5" || metarATIS.VisibilitySM == "0.5")
                            srbATIS.Append("visibility <break strength=\"x-weak\" /> 1 half miles");
                        else if (metarATIS.VisibilitySM == "0.25" || metarATIS.VisibilitySM == ".25")
                            srbATIS.Append("visibility <break strength=\"x-weak\" /> one quarter mile");
                        else if (metarATIS.VisibilitySM == "M0.25" || metarATIS.VisibilitySM == "m0.25")
                            srbATIS.Append("visibility <break strength=\"x-weak\" /> less than one quarter mile");
                        else if (double.Parse(metarATIS.VisibilitySM) >= 0.5)
                            srbATIS.Append("visibility less than <break strength=\"x-weak\" /> 1 <prosody rate=\"-10%\"> half </prosody> mile");
                        else if (double.Parse(metarATIS.VisibilitySM) >= -0.25)
                            srbATIS.Append("visibility less than <break strength=\"x-weak\" />" +
                                           " 3 <prosody rate=\"-10%\"> quarter </prosody> miles");
                        else
                            srbATIS.Append(
                                "visibility less than <break strength=\"x-weak\" /> 1 <prosody rate=\"-10%\"> quarter </prosody> mile");
                    }

                // Adds only a space when precipitation is empty or "None" and there is no
                // obscuration. Otherwise the obscuration is read first, then the precipitation
                // with " and" turned into commas, so "rain and mist" becomes "rain, mist".
                if ((string.IsNullOrEmpty(metarATIS.Precipitation) || metarATIS.Precipitation == "None") &&
                    string.IsNullOrEmpty(metarATIS.Obscuration))
                {
                    var srbNoObscuration = srbATIS.Append(" ");
                }
                else
                {
                    if (!string.IsNullOrEmpty(metarATIS.Obscuration))
                        srbATIS.Append(" Obscured by " + metarATIS.Obscuration);

                    if (!string.IsNullOrEmpty(metarATIS.Precipitation))
                    {
                        if (string.IsNullOrEmpty(metarATIS.Obscuration))
                            srbATIS.Append(" Obscured by " +
                                metarATIS.Precipitation.Replace(" and", ",", StringComparison.OrdinalIgnoreCase) + " ");
                        else
                            srbATIS.Append(" Obscured by " +
                                           metarATIS.Precipitation.Replace(" and", ",", StringComparison.OrdinalIgnoreCase) +
                                           " ");
                    }
                    else
                    {
                        srbATIS.Append(" ");
                    }
                }

                // With no cloud decks, or a single deck whose base is 0 or at least 12000 feet,
                // the overall sky condition is read instead, and CAVOK is read as unlimited.
                // Otherwise every deck below 50000 feet is read with its height and coverage.
                if (metarATIS.CloudDecks.Count == 0 || (metarATIS.CloudDecks.Count == 1 &&
                                                        (metarATIS.CloudDecks[0].BaseInFeet == 0 ||
                                                         metarATIS.CloudDecks[0].BaseInFeet >= 12000)))
                {
                    if (metarATIS.SkyCondition != SkyCondition.CAVOK)
                    {
                        srbATIS.Append(" Winds skies ");
                        switch (metarATIS.SkyCondition)
                        {
                            case SkyCondition.BKN:
                                srbATIS.Append("Broken");
                                break;
                            case SkyCondition.CLR:
                                srbATIS.Append("Clear");
                                break;
                            case SkyCondition.FEW:
                                srbATIS.Append("Few clouds");
                                break;
                            case SkyCondition.MCLR:
                                srbATIS.Append(" AC T L clouds");
                                break;
                            case SkyCondition.OVC:
                                srbATIS.Append("Overcast");
                                break;
                            case SkyCondition.SCT:
                                srbATIS.Append("Scattered at 4 - 5000 feet");
                                break;
                        }
                    }
                    else
                    {
                        srbATIS.Append(" Winds with skies unlimited.");
                    }
                }
                else
                {
                    foreach (var deck in metarATIS.CloudDecks)
                        if (deck.BaseInFeet < 50000)
                            srbATIS.Append(" " + SpeechGenerator.GenerateNumberPhonetic(deck.BaseInFeet) + " " +
                                           SpeechGenerator.SpokenSkyCondition(deck.CloudCoverage) + " ");
                }

                // Temperature, dewpoint and pressure are read only when Altimeter is positive. A
                // UnitsOfMeasure of 0 reads Altimeter; any other value reads QNH. Each branch
                // closes its own speak segment.
                if (metarATIS.Altimeter > 0)
                {
                    srbATIS.Append("<speak><prosody rate=\"-10%\">temp </prosody>" +
                                   SpeechGenerator.SpokenTempDP(metarATIS.Temperature) +
                                   "<prosody rate=\"-10%\"> dewpoint </prosody>" +
                                   SpeechGenerator.SpokenTempDP(metarATIS.DewPoint) + " ");

                    if ((int) AppSettings.UnitsOfMeasure == 0)
                        srbATIS.Append("<prosody rate=\"-10%\"> altimeter</prosody> " +
                                       SpeechGenerator.GenerateAltimeterPhonetic(metarATIS.Altimeter) +
                                       "<break time=\"200ms\" />");
                    else
                        srbATIS.Append("<prosody rate=\"-10%\"> QNH </prosody> " +
                                       SpeechGenerator.GenerateAltimeterPhonetic(metarATIS.QNH) +
                                       "<break time=\"200ms\" />");
                    srbATIS.Append("</speak>");
                }
                else
                {
                    var srbNoAltimeter = srbATIS.Append(
                        "<speak> <prosody rate=\"-10%\">Altimeter information unavailable.</prosody></speak>");
                }

                // The runway phrase follows the closed weather segment.
                var srbActive = srbATIS.Append(GetSpokenActiveRunways(Apt));
                return srbATIS.ToString();
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// Builds the runway phrase. When a GPS flight plan exists and the first arrival and
        /// departure headings differ, it can first reconfigure the airport's runway lists through
        /// SetUpForDeparture or SetUpForArrival.
        /// </summary>
        public string GetSpokenActiveRunways(Airport Apt)
        {
            var sbAppActive = new StringBuilder();

            if (Apt.ArrivalRunways.Count > 0 || Apt.DepartureRunways.Count > 0)
            {
                // If either list is empty, its null heading differs from the other list's heading,
                // so the setup step runs. Example: no arrivals and a first departure heading of
                // 90.
                if (DataMgr.GPSFltPlan != null &&
                    Apt.ArrivalRunways.FirstOrDefault()?.Heading != Apt.DepartureRunways.FirstOrDefault()?.Heading)
                {
                    // A departure airport matching this airport leads to departure setup, a
                    // different one to arrival setup, and no departure airport to departure setup.
                    if (DataMgr.GPSFltPlan.DepartureAirport != null)
                    {
                        if (DataMgr.GPSFltPlan.DepartureAirport.IcaoCode == Apt.IcaoCode)
                            Apt.SetUpForDeparture(DataMgr.GPSFltPlan, true, "", false);
                        else
                            Apt.SetUpForArrival(DataMgr.GPSFltPlan, true, "", "");
                    }
                    else
                    {
                        Apt.SetUpForDeparture(DataMgr.GPSFltPlan, true, "", false);
                    }
                }

                // The spoken names are built from the lists as they stand after any setup call
                // above.
                var listArrivalRunways = new List<string>();
                var listDepartureRunways = new List<string>();
                if (Apt.ArrivalRunways.Count > 0 && Apt.DepartureRunways.Count > 0)
                {
                    foreach (Runway rw in Apt.ArrivalRunways)
                        listArrivalRunways.Add(SpeechGenerator.SpokenRunwayFromRunwayName(rw.Name));
                    foreach (Runway rw in Apt.DepartureRunways)
                        listDepartureRunways.Add(SpeechGenerator.SpokenRunwayFromRunwayName(rw.Name));
                    // Equal counts with no arrival name missing from the departures give one
                    // combined phrase. Example: arrivals 27L and 27R with departures 27R and 27L
                    // are combined, while 27L against 27R are read separately.
                    if (listArrivalRunways.Count == listDepartureRunways.Count &&
                        listArrivalRunways.Except(listDepartureRunways).Count() == 0)
                    {
                        var srbYesBoth = sbAppActive.Append(" <break strength=\"x-weak\" />   Departing and arriving runways ");
                        foreach (var rw in listArrivalRunways)
                            sbAppActive.Append(rw + ",");
                    }
                    else
                    {
                        var srbNoDifferent = sbAppActive.Append("  <break strength=\"x-weak\" />  Arriving runways ");
                        foreach (var rw in listArrivalRunways)
                        {
                            var srbArrivalRunwayySonsay = sbAppActive.Append(rw + ",");
                        }

                        var srbArrivalDepart = sbAppActive.Append(" <break strength=\"x-weak\" />   Departing runways ");
                        foreach (var rw in listDepartureRunways)
                        {
                            var srbDepartureRunwaySonsay = sbAppActive.Append(rw + ",");
                        }
                    }
                }
                else if (Apt.ArrivalRunways.Count > 0)
                {
                    sbAppActive.Append(" <break strength=\"x-weak\" />   Departing and arriving runways ");
                    foreach (var rw in Apt.ArrivalRunways)
                    {
                        sbAppActive.Append(SpeechGenerator.SpokenRunwayFromRunwayName(rw.Name) + ",");
                    }
                }
                else
                {
                    sbAppActive.Append(" <break strength=\"x-weak\" />   Departing and arriving runways ");
                    foreach (var rw in Apt.DepartureRunways)
                    {
                        var srbFour = sbAppActive.Append(SpeechGenerator.SpokenRunwayFromRunwayName(rw.Name) + ",");
                    }
                }
            }
            else
            {
                // With no runways listed, the airport's active arrival runway is chosen by flight
                // plan type: the ATC plan first, then the GPS plan, otherwise IFR.
                var fltplan = DataMgr.ATCFltPlan != null ? DataMgr.ATCFltPlan.Type :
                    DataMgr.GPSFltPlan != null ? DataMgr.GPSFltPlan.Type : FltPlanType.IFR;
                var srbActive = sbAppActive.Append(" <break strength=\"x-weak\" />   Departing and arriving runways " +
                                                   SpeechGenerator.SpokenRunwayFromRunwayName(
                                                       Apt.ActiveArrivalRunway(
                                                           fltplan)
                                                           .Name));
            }

            // Every runway name is followed by a comma, the last one included.
            return sbAppActive.ToString();
        }
    }
}
