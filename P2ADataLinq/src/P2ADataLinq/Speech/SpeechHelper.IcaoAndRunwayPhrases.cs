/*
 * Builds spoken air-traffic phrases: it resolves runway phrase names and approaches from airport
 * data, expands @-delimited variables in phrase templates, composes runway identifiers from
 * airport codes and sound-file names, and registers phrases the player is expected to say. The two
 * GetRunwayPhrase overloads drop a leading K from four-letter codes before calling
 * ScriptMethodsWorld.GetAirportByICAO. For the current flight, the runway comes either from AI
 * traffic or from the aircraft's ground heading. Stored phrase text comes from the grammar items
 * held by ScriptMethodsGrammarElements.GrmrDataMgrInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FuzzySharp;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>
        /// Joins, with single spaces, the stored Phrase of the 26 grammar items named alfa through
        /// zulu in alphabet order; an item whose Phrase is null adds an empty word.
        /// </summary>
        public static string IcaoToAscii(string Phrase)
        {
            string newPhrase = getIcaoAsciiString("alfa") + " " +
                    getIcaoAsciiString("bravo") + " " +
                    getIcaoAsciiString("charlie") + " " +
                    getIcaoAsciiString("delta") + " " +
                    getIcaoAsciiString("echo") + " " +
                    getIcaoAsciiString("foxtrot") + " " +
                    getIcaoAsciiString("golf") + " " +
                    getIcaoAsciiString("hotel") + " " +
                    getIcaoAsciiString("india") + " " +
                    getIcaoAsciiString("juliet") + " " +
                    getIcaoAsciiString("kilo") + " " +
                    getIcaoAsciiString("lima") + " " +
                    getIcaoAsciiString("mike") + " " +
                    getIcaoAsciiString("november") + " " +
                    getIcaoAsciiString("oscar") + " " +
                    getIcaoAsciiString("papa") + " " +
                    getIcaoAsciiString("quebec") + " " +
                    getIcaoAsciiString("romeo") + " " +
                    getIcaoAsciiString("sierra") + " " +
                    getIcaoAsciiString("tango") + " " +
                    getIcaoAsciiString("uniform") +  " " +
                    getIcaoAsciiString("victor") +  " " +
                    getIcaoAsciiString("whiskey") +  " " +
                    getIcaoAsciiString("xray") +  " " +
                    getIcaoAsciiString("yankee") +  " " +
                    getIcaoAsciiString("zulu");
            return newPhrase;
        }
        /// <summary>
        /// Looks the grammar item up by name in the shared manager and returns its Phrase.
        /// </summary>
        private static string getIcaoAsciiString(string PhraseName)
        {
            string newPhrase = "";
            GrammarData item = ScriptMethodsGrammarElements.GrmrDataMgrInstance.GetGrmrDataItem(PhraseName);
            if (!string.IsNullOrEmpty(PhraseName))
            {
                newPhrase = item.Phrase;
            }
            return newPhrase;
        }
        /// <summary>
        /// A four-letter code starting with K loses the K before lookup, so KSEA becomes SEA, and
        /// the runway name must match exactly. Returns an empty string when the airport, the runway
        /// or its PhraseName is missing.
        /// </summary>
        public static string GetRunwayPhrase(string ICAO, string RunwayName)
        {
            if (ICAO.Length == 4)
            {
                if (ICAO.Substring(0, 1) == "K")
                {
                    ICAO = ICAO.Substring(1, 3);
                }
            }
            Airport _airport = ScriptMethodsWorld.GetAirportByICAO(ICAO);
            if (_airport == null)
            {
                return "";
            }
            else
            {
                Runway _runway = _airport.Runways.Where(x => x.RunwayName == RunwayName).FirstOrDefault();
                if (_runway == null)
                {
                    return "";
                }
                else
                {
                    if (!string.IsNullOrEmpty(_runway.PhraseName))
                    {
                        return _runway.PhraseName;
                    }
                    else { return ""; }
                }
            }
        }
        /// <summary>
        /// The AI departure airport, when set, overrides the arrival airport. When gs.MsfsPlanes is
        /// non-empty the runway comes from the AI departing runway; otherwise it is matched against
        /// the ground heading.
        /// </summary>
        public static string GetRunwayPhrase(GameServices gs)
        {
            string ICAO = gs.ArrivalAirport;
            if (ScriptMethodsAI.GetAIDepartureAirport() != null)
            {
                ICAO = ScriptMethodsAI.GetAIDepartureAirport();
            }
            if (ICAO.Length == 4)
            {
                if (ICAO.Substring(0, 1) == "K")
                {
                    ICAO = ICAO.Substring(1, 3);
                }
            }
            Airport _airport = ScriptMethodsWorld.GetAirportByICAO(ICAO);
            if (_airport == null)
            {
                return "";
            }
            else
            {
                Runway _runway = null;
                if (gs.MsfsPlanes.Count>0)
                {
                    _runway = ScriptMethodsAI.GetAIDepartingRunway();
                }
                else
                {
                    int Heading = (int)gs.GroundHeading;
                    // Only one wrap is applied, so a heading of 365 becomes 5.
                    if (Heading > 360) { Heading = Heading - 360; }
                  
                    // Widening search: the exact heading is tried first, then offsets -6, +6, -12,
                    // +12, -18, +18 and -24, and the first runway that fits wins. For example,
                    // heading 95 tries 95, 89, 101, 83, 107, 77, 113 and 71. If nothing fits, the
                    // airport's first runway is used.
                    _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading, x)).FirstOrDefault();
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading - 6, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading + 6, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading - 12, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading + 12, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading - 18, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading + 18, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.Where(x => ScriptMethodsP2A.DoesHeadingFitRunway(Heading - 24, x)).FirstOrDefault();
                    }
                    if (_runway == null)
                    {
                        _runway = _airport.Runways.FirstOrDefault();
                    }
                }

                // Null here means the airport has no runways or the AI lookup returned none; the
                // result is then an empty string.
                if (_runway == null)
                {
                    return "";
                }
                else
                {
                    if (!string.IsNullOrEmpty(_runway.PhraseName))
                    {
                        return _runway.PhraseName;
                    }
                    else { return ""; }
                }
            }
        }
        /// <summary>
        /// When the time-of-day option is on and it counts as night, VisualOnly is cleared so
        /// instrument approaches become eligible. A random approach is then picked, restricted to
        /// visual ones while VisualOnly still holds. Returns null when no approach qualifies.
        /// </summary>
        public static Approach GetAnApproach(string ICAO, bool VisualOnly)
        {
            if (gStatics.UserInstructorOptions.AllowTimeOfDayConditionForInstrOnInstrRunway)
            {
                System.DateTime dtNow = DateTime.UtcNow;
                System.DateTime dtSunrise = DateTime.Now.SunriseTime();
                System.DateTime dtSunset = DateTime.Now.SunsetTime();

                // The hour must be either before sunrise or after sunset for VisualOnly to be
                // cleared. This compares only the hour of UTC now against local-time sunrise and
                // sunset.
                if (dtNow.Hour < dtSunrise.Hour || dtNow.Hour > dtSunset.Hour)
                {
                    // Do Night Operation
                    VisualOnly = false;
                }
            }
         

            Airport _airport = ScriptMethodsWorld.GetAirportByICAO(ICAO);
            List<Approach> _runways = _airport.Approaches;
            if (_runways.Count > 0)
            {
                if (VisualOnly)
                {
                    _runways = _runways.Where(x => x.IsVisualApproach == true).ToList();
                    if (_runways.Count > 0)
                    {
                        int i = gStatics.Rand.Next(_runways.Count);
                        return _runways[i];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    int i = gStatics.Rand.Next(_runways.Count);
                    return _runways[i];
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Expects at least two hyphens, with the runway in the third hyphen-separated part:
        /// a-b-27L.wav gives 27L. With fewer parts the index throws.
        /// </summary>
        public static string GetRunwayNumber(string fileName)
        {
            string[] parts = fileName.Split('-');
            string runwayNumber = parts[2];

            runwayNumber = runwayNumber.Replace(".wav", string.Empty);

            return runwayNumber;
        }

        public static string GetAProcess(string Phrase, out string ControllerPhrase)
        {
            ControllerPhrase = "";
            string Phrase4DCT = Phrase;
            Dictionary<string, PhraseVariable> _dictPhraseVariables = new Dictionary<string, PhraseVariable>();

            foreach (string sKey in Phrase4DCT.Split('@'))
            {
                if (!sKey.Contains(" "))
                {
                    if (!_dictPhraseVariables.ContainsKey(sKey))
                    {
                        PhraseVariable _phraseVariable = new PhraseVariable(sKey);
                        _dictPhraseVariables.Add(sKey, _phraseVariable);
                    }
                }
            }

            // Each variable receives the whole dictionary, so six passes let a variable that
            // depends on others resolve once those are set. Chains deeper than six stay unset, and
            // STATIC variables are never resolved here.
            for (int i = 0; i <= 5; i++)
            {
                foreach (PhraseVariable _phraseVariable in _dictPhraseVariables.Values)
                {
                    if (_phraseVariable.TypeOfData != SayItTypes.STATIC)
                    {
                        if (!_phraseVariable.IsDataSet)
                        {
                            _phraseVariable.DetermineAndSetData(_dictPhraseVariables);
                        }
                    }
                }
            }

            foreach (PhraseVariable _phraseVariable in _dictPhraseVariables.Values)
            {
                string sVariable = "@" + _phraseVariable.BaseVariableString + "@";
                switch (_phraseVariable.TypeOfData)
                {
                    // For these types, the marker *NA* deletes the token, while an empty value
                    // leaves @NAME@ in the text; every other type is replaced even when its value
                    // is empty.
                    case SayItTypes.DATES_AFTER:
                    case SayItTypes.DATA_BASED_VALUE_IF:
                    case SayItTypes.DATA_BASED_VALUE:
                    case SayItTypes.SCALED_VALUE:
                        if (_phraseVariable.ReturnedValue == "*NA*")
                        {
                            Phrase4DCT = Phrase4DCT.Replace(sVariable, "");
                        }
                        else if (_phraseVariable.ReturnedValue != "")
                        {
                            Phrase4DCT = Phrase4DCT.Replace(sVariable, _phraseVariable.ReturnedValue);

                        }
                        break;
                    default:
                        Phrase4DCT = Phrase4DCT.Replace(sVariable, _phraseVariable.ReturnedValue);
                        break;
                }
            }
            // Only the first two '>' pieces are used: the part before becomes the returned phrase
            // and the next becomes ControllerPhrase, so anything after a second '>' is dropped.
            string[] sACharacters = Phrase4DCT.Split('>');
            if (sACharacters.Length > 1)
            {
                Phrase4DCT = sACharacters[0];
                ControllerPhrase = sACharacters[1];
            }
            return Phrase4DCT;
        }
        /// <summary>
        /// Prefixes the code with K for four-letter codes and C for three-letter ones; other
        /// lengths get C and are cut to their first three characters. A two-character runway number
        /// is zero-padded: SEA with x-y-16.wav gives CSEA016, and with x-y-16L.wav gives CSEA16L.
        /// </summary>
        public static string GetRunway4DCT(string ICAO, string RunwayName)
        {
            string Suffix = "K";
            if (ICAO.Length == 3)
            {
                Suffix = "C";
            }
            else if (ICAO.Length != 4)
            {
                Suffix = "C";
                ICAO = ICAO.Substring(0, 3);
            }

            string Runway4DCT = Suffix + ICAO;


            string RunwayNo = SpeechHelper.GetRunwayNumber(RunwayName);

            if (RunwayNo.Length == 2)
            {
                Runway4DCT = Runway4DCT + "0" + RunwayNo;
            }
            else
            {
                Runway4DCT = Runway4DCT + RunwayNo;
            }
            return Runway4DCT;
        }

        /// <summary>
        /// Splits on single spaces only, so doubled spaces produce empty entries.
        /// </summary>
        public static string[] ConvertStringToASR(string inputString)
        {
            return inputString.Split(' ');
        }

        /// <summary>
        /// Returns the sound-library phrase's DictationPhrase, or the name itself when the library
        /// has no such phrase.
        /// </summary>
        public static string GetSounLibraryNameByPhraseName(string PhraseName)
        {
            Phrase _phrase = SoundLibraryMgr.GetPhraseByName(PhraseName);
            if (_phrase == null)
            {
                return PhraseName;
            }
            else
            {
                return _phrase.DictationPhrase;
            }
        }
        /// <summary>
        /// Each phrase name not already among the user's expected responses, compared by exact
        /// PhraseName, is registered with RecoGrammarManager under the given controller and
        /// lifetime.
        /// </summary>
        public static void ExpectSpeechFromPlayer(GameServices gs, ATCCtlrType ResponsibleController, TimeSpan TTLTimespan, string[] ExpectedSpeech)
        {
            foreach (string PhraseName in ExpectedSpeech)
            {
                if (gStatics.UserSpeech.ExpectedResponses.Where(s => s.PhraseName == PhraseName).Count()==0)
                {
                    P2A_EventExpResp _event = new P2A_EventExpResp();
                    _event.EventStartTime = DateTime.UtcNow;
                    System.TimeSpan diff1 = DateTime.UtcNow.Subtract(DateTime.Now);
                    _event.ProcessedTime = _event.EventStartTime.AddSeconds(-diff1.TotalSeconds);
                    _event.SimVars.Clear();
                    _event.SimVars = gs.NewSimVars();
                    _event.ResponsibleController = ResponsibleController;
                    _event.EventState = EventState.NEW;
                    _event.EventEndTime = DateTime.MaxValue;
                    _event.TTLType = TimeToLiveType.NO_END;
                    _event.TTLEndTime = DateTime.UtcNow.Add(TTLTimespan);
                    _event.PhraseName = PhraseName;
                    RecoGrammarManager.AddExpectedResponse(ResponsibleController, TTLTimespan, PhraseName);
                }
            }
        }
        /// <summary>
        /// Same as the other overload, but with a fixed five-minute lifetime.
        /// </summary>
        public static void ExpectSpeechFromPlayer(GameServices gs, ATCCtlrType ResponsibleController, string[] ExpectedSpeech)
        {
            foreach (string PhraseName in ExpectedSpeech)
            {
                if (gStatics.UserSpeech.ExpectedResponses.Where(s => s.PhraseName == PhraseName).Count() == 0)
                {
                    P2A_EventExpResp _event = new P2A_EventExpResp();
                    _event.EventStartTime = DateTime.UtcNow;
                    System.TimeSpan diff1 = DateTime.UtcNow.Subtract(DateTime.Now);
                    _event.ProcessedTime = _event.EventStartTime.AddSeconds(-diff1.TotalSeconds);
                    _event.SimVars.Clear();
                    _event.SimVars = gs.NewSimVars();
                    _event.ResponsibleController = ResponsibleController;
                    _event.EventState = EventState.NEW;
                    _event.EventEndTime = DateTime.MaxValue;
                    _event.TTLType = TimeToLiveType.NO_END;
                    _event.TTLEndTime = DateTime.UtcNow.AddMinutes(5);
                    _event.PhraseName = PhraseName;
                    RecoGrammarManager.AddExpectedResponse(ResponsibleController, new TimeSpan(0,5,0), PhraseName);
                }
            }
        }
    }
}
