/*
 * Builds the current aircraft's call sign in written and spoken forms and matches spoken phrases
 * against it. Every generator and match method reads the shared static currentProfile:
 * InitCallSign fills or selects that profile and writes the written call sign into _CallSign,
 * while the get... methods produce phonetic variants. The Spoken... and USSpoken... getters clean,
 * trim and cache those variants in the ...Base fields on first read. When the profile changes,
 * GenerateValidCallSigns (or RefreshCallSigns) must run to empty those caches, rebuild
 * ValidCallSigns and call LoadGrammar on the speech recognizer; until then, forms already cached
 * still belong to the previous profile. The matching methods upper-case the text and strip square
 * brackets before comparing, and AddCallSignToPhrases uses them to add the user's call sign to a
 * speech exchange or to blank phrases that hold nothing else.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.FileIO;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class CallSignMgr
    {
        /// <summary>
        /// Raw generator outputs for the current profile, with duplicates removed, rebuilt by
        /// GenerateValidCallSigns. CallSignIsValid compares a whole phrase against each entry after
        /// upper-casing and stripping brackets. The list starts empty, so nothing matches through
        /// it before the first rebuild.
        /// </summary>
        public static List<string> ValidCallSigns = new List<string>();

        /// <summary>
        /// Lazy caches of the cleaned, trimmed spoken forms. An empty string means "not built yet",
        /// so the matching Spoken... getter regenerates the form from currentProfile on its next
        /// read. ClearSpokenCallSigns empties all ten caches at once.
        /// </summary>
        static string SpokenAirlineCallSignBase = "";
        static string SpokenCallSignBase = "";
        static string SpokenFullCallSignBase = "";
        static string SpokenTailCallSignBase = "";
        static string SpokenShortCallSignBase = "";

        /// <summary>
        /// Same caches for the forms generated with forceUSCallSign set to true. Replace reads
        /// these fields directly, so it only sees forms that a getter has already built since the
        /// last clear.
        /// </summary>
        static string USSpokenAirlineCallSignBase = "";
        static string USSpokenCallSignBase = "";
        static string USSpokenFullCallSignBase = "";
        static string USSpokenTailCallSignBase = "";
        static string USSpokenShortCallSignBase = "";



        /// <summary>
        /// Backing list for Airlines; null until the first read of the property.
        /// </summary>
        static List<Airline> _airlines;
        public static List<Airline> Airlines
        {
            get
            {
                // The load runs only while _airlines is null. A missing file still leaves an
                // empty, non-null list, so the file is never looked for again in this process.
                if (_airlines == null)
                {
                    // The path is the application base directory plus a fixed relative path with a
                    // backslash separator.
                    string csvFilePath = AppDomain.CurrentDomain.BaseDirectory + "Resources\\airlines.csv";
                    _airlines = new List<Airline>();

                    if (File.Exists(csvFilePath))
                    {
                        // Open the CSV File
                        TextFieldParser parser = new TextFieldParser(csvFilePath);
                        parser.TextFieldType = FieldType.Delimited;
                        // Each row is split on semicolons and must have at least five fields:
                        // code, name, call sign, country and favourite flag, read by position in
                        // that order.
                        parser.Delimiters = new string[] { ";" };

                        // Loop through the fields in the file here
                        while (!parser.EndOfData)
                        {
                            string[] parts = parser.ReadFields();

                            // Rows whose first field (the code) is empty are skipped. Favorite is
                            // true only when the fifth field is exactly lowercase "true", so
                            // "True" or "TRUE" gives false.
                            if (!String.IsNullOrEmpty(parts[0]))
                            {
                                // here is where we create our airline row
                                Airline al = new Airline() { Code = parts[0], Name = parts[1], CallSign = parts[2], Country = parts[3], Favorite = (parts[4] == "true") };

                                _airlines.Add(al);
                            }
                        }
                        // Rows are re-sorted by Name after loading, so callers see alphabetical
                        // order rather than file order.
                        _airlines = _airlines.OrderBy(a => a.Name).ToList();

                        // Close the Parser
                        parser.Close();
                        parser.Dispose();
                    }
                }
                return _airlines;
            }
        }

        /// <summary>
        /// Sets the fields of the existing currentProfile from a type, a code and a number, then
        /// builds and returns the written call sign. For GA the number is the tail and the code is
        /// the GA call sign; for Military the code is the call sign and the number is both flight
        /// and tail. For example, (GA, "Cessna", "N12345") sets TailNumber "N12345" and GACallSign
        /// "Cessna", and the call sign ends in "345". currentProfile must already be set: any
        /// exception, including a null profile, is caught and turns into an empty result.
        /// </summary>
        public static string InitCallSign(CallSignType callSignType, string airlineCode, string FltNum, bool isHeavy = false)
        {
            Airline airline;

            try
            {
                // if we don't have everything
                if ((callSignType == CallSignType.None) || (string.IsNullOrEmpty(airlineCode)) || string.IsNullOrEmpty(FltNum))
                {
                    // Any one missing piece replaces all three values. A GA request with an empty
                    // tail therefore becomes airline code UAL, flight 100.
                    callSignType = CallSignType.Airline;
                    airlineCode = "UAL";
                    FltNum = "100";
                }

                // we have some sort of information of a Call Sign to locate the aircraft
                if (callSignType == CallSignType.Airline)
                {
                    // Exact, case-sensitive match on Code in DataMgr.Airlines. No match sets
                    // airline to null, and InitCallSign(profile) then leaves the written call sign
                    // empty.
                    airline = DataMgr.Airlines.Where(a => a.Code == airlineCode).FirstOrDefault();
                    currentProfile.airline = airline;
                    currentProfile.FlightNumber = FltNum;
                }

                // setup the callsign type
                currentProfile.callSignType = callSignType;

                // if we are in a non airline flight profile
                if (callSignType == CallSignType.GA)
                {
                    // For GA the flight-number argument carries the tail number; FlightNumber
                    // itself is left unchanged.
                    currentProfile.TailNumber = FltNum;
                    if (airlineCode == FltNum)
                    {
                        // the airline code was the same as the tail number so no GA Call Sign was assigned
                        currentProfile.GACallSign = currentProfile.ManufacturerName;
                    }
                    else
                    {
                        currentProfile.GACallSign = airlineCode;
                    }
                }
                else if (callSignType == CallSignType.Military)
                {
                    // The military call sign is the code alone; the number is the flight number, for
                    // example "REACH" and "01" give "REACH 01".
                    currentProfile.MilitaryCallSign = airlineCode;
                    // The number goes into both fields because the spoken generators disagree.
                    // getPhoneticFullCallSign speaks TailNumber for Military, while
                    // getPhoneticCallSign and getPhoneticShortCallSign speak FlightNumber.
                    currentProfile.TailNumber = FltNum;
                    currentProfile.FlightNumber = FltNum;
                }

                // The heavy flag is set after the type-specific branches, so it applies to every
                // call sign type.
                currentProfile.IsHeavy = isHeavy;

                // Recomposes _CallSign from the profile just updated; the CallSign property
                // returned below reads that same field.
                string csn = InitCallSign(currentProfile);

                AircraftProfileMgr.RefreshCallSign();
                
                return CallSign;
            }
            catch (Exception)
            {
                // On failure, any fields assigned before the exception stay changed on
                // currentProfile.
                return "";
            }
        }

        /// <summary>
        /// Makes profile the current one and writes its written call sign into _CallSign. Airline
        /// gives "&lt;airline call sign&gt; &lt;flight&gt;", GA gives "&lt;GA call sign&gt;
        /// &lt;last three tail characters&gt;" and Military gives "&lt;military call sign&gt;
        /// &lt;flight&gt;", each followed by " heavy" when IsHeavy is set. A null profile returns
        /// DefaultCallSign and leaves currentProfile unchanged. The spoken caches are not cleared
        /// here, so GenerateValidCallSigns must still run to refresh them.
        /// </summary>
        public static string InitCallSign(AircraftProfile profile)
        {
            if (profile == null)
            {
                return DefaultCallSign;
            }

            // get a handle to the current Profile being worked with
            currentProfile = profile;

            // Reset first, so a type with no case here (such as None) or an airline profile with a
            // null airline returns an empty string.
            _CallSign = "";

            switch (profile.callSignType)
            {
                case CallSignType.Airline:
                    if (profile.airline != null)
                    {
                        _CallSign = Xlate.FirstUpper(profile.airline.CallSign) + " " + profile.FlightNumber;

                        if (profile.IsHeavy)
                        {
                            _CallSign += " heavy";
                        }
                    }
                    break;
                case CallSignType.GA:
                    // Tails of three or more characters keep their last three, and shorter ones
                    // are used whole. "N12345" gives "345", "N12" gives "N12" and "AB" gives "AB".
                    _CallSign = Xlate.FirstUpper(profile.GACallSign) + " " + (profile.TailNumber.Length > 2 ? profile.TailNumber.Substring(profile.TailNumber.Length - 3) : profile.TailNumber);
                    if (profile.IsHeavy)
                    {
                        _CallSign += " heavy";
                    }
                    break;
                case CallSignType.Military:
                    // The flight number follows the military call sign.
                    _CallSign = Xlate.FirstUpper(profile.MilitaryCallSign) + " " + profile.FlightNumber;
                    if (profile.IsHeavy)
                    {
                        _CallSign += " heavy";
                    }
                    break;
            }

            return _CallSign;
        }

        /// <summary>
        /// Returns the first cached spoken form whose trimmed text occurs in phrase, checked in the
        /// order default, airline, full, tail, short; it returns an empty string when none occurs.
        /// string.Contains is an ordinal, case-sensitive test, so the phrase must use the same
        /// casing as the cached forms. Reading the getters builds any form not yet cached.
        /// </summary>
        public static string SpokenCallSignFromPhrase(string phrase)
        {
            string ret = "";

            if (phrase.Contains(SpokenCallSign.Trim()))
            {
                ret = SpokenCallSign;
            }
            else if (phrase.Contains(SpokenAirlineCallSign.Trim()))
            {
                ret = SpokenAirlineCallSign;
            }
            else if (phrase.Contains(SpokenFullCallSign.Trim()))
            {
                ret = SpokenFullCallSign;
            }
            else if (phrase.Contains(SpokenTailCallSign.Trim()))
            {
                ret = SpokenTailCallSign;
            }
            else if (phrase.Contains(SpokenShortCallSign.Trim()))
            {
                ret = SpokenShortCallSign;
            }

            return ret;
        }

        /// <summary>
        /// Edits the exchange in place. It appends the user's spoken call sign to a response that
        /// lacks one and prepends it to an initial phrase that lacks one. It blanks a response or
        /// initial phrase (with its display text) when the phrase is nothing but a call sign. The
        /// text added comes from DataMgr.userAcft.SpokenCallSign, so DataMgr.userAcft must be set.
        /// </summary>
        internal static void AddCallSignToPhrases(ref SpeechExchange se)
        {
            if (!string.IsNullOrEmpty(se.ResponsePhrase))
            {
                // Separator tokens are removed before testing. A response that is only a call sign
                // skips the append and is blanked further down.
                if (!CallSignIsValid(se.ResponsePhrase.Replace(SpeechSystem.SpeechRecSeperatorToken, "").Trim()))
                {
                    if (!String.IsNullOrEmpty(se.ResponsePhrase.Replace(SpeechSystem.SpeechRecSeperatorToken, "").Trim()))
                    {
                        // A call sign is appended only to responses that begin with the separator
                        // token; any other response is left as it is.
                        if (se.ResponsePhrase.StartsWith(SpeechSystem.SpeechRecSeperatorToken))
                        {
                            if (se.ResponsePhrase.Length > 3) // we have more than just the seperator token
                            {
                                if (!PhraseContainsValidCallSign(se.ResponsePhrase))
                                {
                                    // The call sign goes at the end of the spoken response. The
                                    // display text is checked on its own and gets the call sign
                                    // only if it has no valid call sign of its own.
                                    se.ResponsePhrase += " " + DataMgr.userAcft.SpokenCallSign;

                                    if (!PhraseContainsValidCallSign(se.DisplayResponsePhrase))
                                    {
                                        se.DisplayResponsePhrase += " " + DataMgr.userAcft.SpokenCallSign;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // if we just have a call sign in the response phrase then get rid of it
            if (CallSignIsValid(se.ResponsePhrase))
            {
                // This test uses the raw response, separators included, and also catches a
                // response that was already only a call sign on entry.
                se.ResponsePhrase = "";
                se.DisplayResponsePhrase = "";
            }
            

            // now do the same for the initial phrase
            if (CallSignIsValid(se.InitialPhrase))
            {
                // The spoken and display forms are blanked together so they stay in step.
                se.InitialPhrase = "";
                se.DisplayPhrase = "";
            }
            else if (!String.IsNullOrEmpty(se.InitialPhrase))
            {
                // if we don't already have an initial phrase that has a valid call sign
                if (!PhraseContainsValidCallSign(se.InitialPhrase))
                {
                    // if the Response Text has content or the initial phrase does not start with one of the listed words then we prepend our call sign
                    if ((!string.IsNullOrEmpty(se.ResponsePhrase.Replace(SpeechSystem.SpeechRecSeperatorToken, "").Trim())) || !Helper.StringStartsWithOneOf(se.InitialPhrase.Trim().ToLower(), new List<string>() { "request", "start" }))
                    {
                        // For example, "request taxi" with an empty response is left unchanged.
                        // "ready for departure" becomes "<call sign> ready for departure". The
                        // display phrase is prefixed only if it already has text.
                        se.InitialPhrase = DataMgr.userAcft.SpokenCallSign + " " + se.InitialPhrase;
                        if (!String.IsNullOrEmpty(se.DisplayPhrase))
                        {
                            se.DisplayPhrase = DataMgr.userAcft.SpokenCallSign + " " + se.DisplayPhrase;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Compares against the SpokenCallSignBase field directly, not the lazy getter. The
        /// comparison therefore uses whatever is cached, which is empty after ClearSpokenCallSigns
        /// until some caller reads SpokenCallSign.
        /// </summary>
        internal static int Compare(string phrase)
        {
            return Xlate.Compare(phrase, SpokenCallSignBase);
        }

        /// <summary>
        /// Cleans the phrase with Xlate.CleanCallSign, then replaces each cached spoken form with
        /// newValue, which removes it by default. Matching ignores case. Each Replace runs on the
        /// output of the one before, so once a form is gone, any shorter form inside it no longer
        /// matches. A null phrase returns an empty string.
        /// </summary>
        internal static string Replace(string phrase, string newValue = "")
        {
            if (phrase == null)
            {
                return "";
            }

            string ret = Xlate.CleanCallSign(phrase);

            ret = ret.Replace(SpokenFullCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            ret = ret.Replace(SpokenTailCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            ret = ret.Replace(USSpokenCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            ret = ret.Replace(USSpokenFullCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            ret = ret.Replace(USSpokenShortCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            ret = ret.Replace(SpokenShortCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);

            // The default form is only replaced when it has been built.
            if (!String.IsNullOrEmpty(SpokenCallSignBase))
            {
                ret = ret.Replace(SpokenCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
            }

            if (!String.IsNullOrEmpty(USSpokenAirlineCallSignBase))
            {
                if (!String.IsNullOrEmpty(SpokenAirlineCallSignBase))
                {
                    // The airline forms are replaced only when both the local and US airline forms
                    // are built and longer than three characters.
                    if ((USSpokenAirlineCallSignBase.Length > 3) && (SpokenAirlineCallSignBase.Length > 3))
                    {
                        ret = ret.Replace(SpokenAirlineCallSignBase, newValue).Replace(USSpokenAirlineCallSignBase, newValue, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Gives the tail-only written form for GA, for example "N12345" with IsHeavy gives "345
        /// Heavy". For other types it delegates to InitCallSign, which also makes profile current
        /// and overwrites _CallSign. profile must not be null.
        /// </summary>
        public static string ShortCallSign(AircraftProfile profile)
        {
            if (profile.callSignType == CallSignType.GA)
            {
                string ret = profile.TailNumber.Length > 2 ? profile.TailNumber.Substring(profile.TailNumber.Length - 3) : profile.TailNumber;

                if (profile.IsHeavy)
                {
                    ret += " Heavy";
                }

                return ret;
            }
            else
            {
                return InitCallSign(profile);
            }
        }

        /// <summary>
        /// For GA it joins the GA call sign and the tail without a leading "N": GACallSign "Cessna"
        /// and tail "N12345" give "Cessna 12345". Unlike InitCallSign, it applies no FirstUpper
        /// here. Other types delegate to InitCallSign, with the same side effects on currentProfile
        /// and _CallSign.
        /// </summary>
        public static string FullCallSign(AircraftProfile profile)
        {
            if (profile.callSignType == CallSignType.GA)
            {
                string ret = profile.GACallSign + " " + (profile.TailNumber.StartsWith("N") ? profile.TailNumber.Substring(1) : profile.TailNumber);

                if (profile.IsHeavy)
                {
                    ret += " Heavy";
                }

                return ret;
            }
            else
            {
                return InitCallSign(profile);
            }
        }

        /// <summary>
        /// Gives the whole tail number plus " Heavy" when heavy, or an empty string for a null
        /// profile; it does not touch currentProfile.
        /// </summary>
        public static string TailCallSign(AircraftProfile profile)
        {
            if (profile == null)
            {
                return "";
            }
            else
            {
                return profile.TailNumber + (profile.IsHeavy ? " Heavy" : "");
            }
        }

        /// <summary>
        /// Written call sign returned by InitCallSign(profile) when it is given a null profile.
        /// </summary>
        public static string DefaultCallSign
        {
            get
            {
                return "N00000";
            }
        }

        /// <summary>
        /// The profile every generator, getter and match method reads. Assigning it directly does
        /// not clear the spoken caches or ValidCallSigns.
        /// </summary>
        public static AircraftProfile currentProfile { get; set; }

        /// <summary>
        /// Holds the written call sign last composed by InitCallSign(profile); it is read through
        /// CallSign.
        /// </summary>
        static string _CallSign = "";
        public static string CallSign
        {
            get
            {
                return _CallSign;
            }
        }

        /// <summary>
        /// True only when the whole phrase equals a known form, not when it merely contains one.
        /// The input is upper-cased, run through Xlate.CleanPhrase and stripped of brackets. It is
        /// then compared with ValidCallSigns and with each cached local and US spoken form. Reading
        /// those getters builds any form not yet cached. Null or empty input returns false.
        /// </summary>
        public static bool CallSignIsValid(string SpokeCallSign)
        {
            if (String.IsNullOrEmpty(SpokeCallSign))
            {
                return false;
            }

            string phrase = Xlate.CleanPhrase(SpokeCallSign.ToUpper()).Replace("[", "").Replace("]", "");

            // if this is a valid call sign we'll see it
            if (ValidCallSigns.Any(v => v.Replace("[", "").Replace("]", "").ToUpper() == phrase))
            {
                return true;
            }

            if (phrase == SpokenCallSign.ToUpper().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == SpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == SpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == SpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }


            if (phrase == SpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == USSpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == USSpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == USSpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }

            if (phrase == USSpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", ""))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Empties all ten spoken caches, so each getter regenerates its form from currentProfile
        /// on its next read. GenerateValidCallSigns calls this first.
        /// </summary>
        public static void ClearSpokenCallSigns()
        {
            SpokenAirlineCallSignBase = "";
            SpokenCallSignBase = "";
            SpokenFullCallSignBase = "";
            SpokenTailCallSignBase = "";
            SpokenShortCallSignBase = "";

            USSpokenAirlineCallSignBase = "";
            USSpokenCallSignBase = "";
            USSpokenFullCallSignBase = "";
            USSpokenTailCallSignBase = "";
            USSpokenShortCallSignBase = "";
        }

        /// <summary>
        /// All ten getters follow the same pattern. When the cache is empty they call a generator,
        /// pass the result through Xlate.CleanCallSign, trim it and store it. A form that cleans to
        /// an empty string is therefore rebuilt on every read.
        /// </summary>
        public static string SpokenAirlineCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(SpokenAirlineCallSignBase))
                {
                    // The airline form is the only one built by getAirlineCallSign, which speaks
                    // the flight number through GenerateAirlineFltNumberPhonetic rather than
                    // GeneratePhonetic.
                    SpokenAirlineCallSignBase = Xlate.CleanCallSign(getAirlineCallSign(false)).Trim();
                }
                return SpokenAirlineCallSignBase;
            }
        }

        public static string SpokenCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(SpokenCallSignBase))
                {
                    // The default form comes from getPhoneticCallSign; for GA it is the GA call
                    // sign plus the last three tail characters.
                    SpokenCallSignBase = Xlate.CleanCallSign(getPhoneticCallSign(false)).Trim();
                }
                return SpokenCallSignBase;
            }
        }

        public static string SpokenFullCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(SpokenFullCallSignBase))
                {
                    SpokenFullCallSignBase = Xlate.CleanCallSign(getPhoneticFullCallSign(false)).Trim();
                }
                return SpokenFullCallSignBase;
            }
        }

        public static string SpokenTailCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(SpokenTailCallSignBase))
                {
                    SpokenTailCallSignBase = Xlate.CleanCallSign(getPhoneticTailCallSign(false)).Trim();
                }
                return SpokenTailCallSignBase;
            }
        }

        public static string SpokenShortCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(SpokenShortCallSignBase))
                {
                    SpokenShortCallSignBase = Xlate.CleanCallSign(getPhoneticShortCallSign(false)).Trim();
                }
                return SpokenShortCallSignBase;
            }
        }

        /// <summary>
        /// The US getters pass true as forceUSCallSign. Only getAirlineCallSign,
        /// getMilitaryCallSign and the airline branch of getPhoneticCallSign hand that flag on to
        /// SpeechGenerator. For the same profile, the US full, tail and short forms are therefore
        /// built the same way as the local ones.
        /// </summary>
        public static string USSpokenAirlineCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(USSpokenAirlineCallSignBase))
                {
                    USSpokenAirlineCallSignBase = Xlate.CleanCallSign(getAirlineCallSign(true)).Trim();
                }
                return USSpokenAirlineCallSignBase;
            }
        }

        public static string USSpokenCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(USSpokenCallSignBase))
                {
                    USSpokenCallSignBase = Xlate.CleanCallSign(getPhoneticCallSign(true)).Trim();
                }
                return USSpokenCallSignBase;
            }
        }

        public static string USSpokenFullCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(USSpokenFullCallSignBase))
                {
                    USSpokenFullCallSignBase = Xlate.CleanCallSign(getPhoneticFullCallSign(true)).Trim();
                }
                return USSpokenFullCallSignBase;
            }
        }

        public static string USSpokenTailCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(USSpokenTailCallSignBase))
                {
                    USSpokenTailCallSignBase = Xlate.CleanCallSign(getPhoneticTailCallSign(true)).Trim();
                }
                return USSpokenTailCallSignBase;
            }
        }

        public static string USSpokenShortCallSign
        {
            get
            {
                if (String.IsNullOrEmpty(USSpokenShortCallSignBase))
                {
                    USSpokenShortCallSignBase = Xlate.CleanCallSign(getPhoneticShortCallSign(true)).Trim();
                }
                return USSpokenShortCallSignBase;
            }
        }

        /// <summary>
        /// Same as GenerateValidCallSigns; call it whenever currentProfile or its fields change.
        /// </summary>
        public static void RefreshCallSigns()
        {
            GenerateValidCallSigns();
        }

        /// <summary>
        /// Clears the spoken caches, then fills ValidCallSigns from ten generator calls: full,
        /// default, short tail, short and tail, once without and once with the US flag. It then
        /// removes duplicates and calls LoadGrammar(30) on the speech recognizer. The caches stay
        /// empty afterwards and are rebuilt lazily by the getters.
        /// </summary>
        public static void GenerateValidCallSigns()
        {
            // make sure we clear any of the use call sign sets
            ClearSpokenCallSigns();

            ValidCallSigns.Clear();

            ValidCallSigns.AddRange(new string[] { getPhoneticFullCallSign(false), getPhoneticCallSign(false), getPhoneticShortTailCallSign(false), getPhoneticShortCallSign(false), getPhoneticTailCallSign(false) });
            ValidCallSigns.AddRange(new string[] { getPhoneticFullCallSign(true), getPhoneticCallSign(true), getPhoneticShortCallSign(true), getPhoneticShortTailCallSign(true), getPhoneticTailCallSign(true) });

            // Many of the ten entries coincide. For a Military profile, the tail, short-tail and
            // full forms all come from getPhoneticFullCallSign. Assigning the result replaces the
            // list object, so a reference taken earlier no longer sees updates.
            ValidCallSigns = ValidCallSigns.Distinct().ToList();

            // Waits synchronously for the grammar load, so this call blocks the calling thread
            // until LoadGrammar finishes.
            ComChannelMgr.speechRecognizer.LoadGrammar(30).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Speaks the whole tail, for example GeneratePhonetic("N12345"), plus " heavy" when heavy.
        /// Military profiles use the full form instead. A null profile or an empty tail returns the
        /// fixed fallback word.
        /// </summary>
        public static string getPhoneticTailCallSign(bool forceUSCallSign)
        {
            if (currentProfile == null)
            {
                return "November";
            }

            if (currentProfile.callSignType == CallSignType.Military)
            {
                return getPhoneticFullCallSign(forceUSCallSign);
            }

            if ((currentProfile == null) || (String.IsNullOrEmpty(currentProfile.TailNumber)))
            {
                return "November";
            }

            return SpeechGenerator.GeneratePhonetic(currentProfile.TailNumber.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
        }

        /// <summary>
        /// Like the tail form but shorter. It drops one leading "N" and keeps the last three
        /// characters: "N12345" gives "12345" and then "345", while "N12" gives "12", which is used
        /// whole.
        /// </summary>
        public static string getPhoneticShortTailCallSign(bool forceUSCallSign)
        {
            if (currentProfile == null)
            {
                return "November";
            }

            if (currentProfile.callSignType == CallSignType.Military)
            {
                return getPhoneticFullCallSign(forceUSCallSign);
            }

            if ((currentProfile == null) || (String.IsNullOrEmpty(currentProfile.TailNumber)))
            {
                return "November";
            }

            string shortTail = currentProfile.TailNumber.StartsWith("N") ? currentProfile.TailNumber.Substring(1) : currentProfile.TailNumber;
            if (shortTail.Length >= 3)
            {
                shortTail = shortTail.Substring((shortTail.Length - 3));
            }

            return SpeechGenerator.GeneratePhonetic(shortTail) + (currentProfile.IsHeavy ? " heavy" : "");
        }

        /// <summary>
        /// Builds the full spoken form. Airline gives the airline call sign plus the spoken flight
        /// number, or flight "100" when it is empty. Military gives the military call sign plus the
        /// spoken tail. GA gives the GA call sign plus the spoken tail without its leading "N".
        /// Other types and missing data fall back to fixed strings. When a profile exists, its
        /// TailNumber must not be null, because it is read before the switch.
        /// </summary>
        public static string getPhoneticFullCallSign(bool forceUSCallSign)
        {
            string tail = (currentProfile != null && currentProfile.TailNumber.StartsWith("N")) ? currentProfile.TailNumber.Substring(1) : currentProfile?.TailNumber;

            if (currentProfile == null)
            {
                return "November-Seven-Five-3-Kilo-3-";
            }
            switch (currentProfile.callSignType)
            {
                case CallSignType.Military:
                    if ((String.IsNullOrEmpty(currentProfile.FlightNumber)) || String.IsNullOrEmpty(currentProfile.MilitaryCallSign))
                    {
                        return "Reach-zero-zero-1" + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                    else
                    {
                        return currentProfile.MilitaryCallSign + " " + SpeechGenerator.GeneratePhonetic(tail.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                case CallSignType.Airline:
                    if ((currentProfile.airline == null) || String.IsNullOrEmpty(currentProfile.airline.CallSign))
                    {
                        return "United-zero-zero-1" + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(currentProfile.FlightNumber))
                        {
                            return currentProfile.airline.CallSign + " " + SpeechGenerator.GeneratePhonetic("100") + (currentProfile.IsHeavy ? " heavy" : "");
                        }
                        else
                        {
                            return currentProfile.airline.CallSign + " " + SpeechGenerator.GeneratePhonetic(currentProfile.FlightNumber.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
                        }
                    }
                case CallSignType.GA:
                    if ((String.IsNullOrEmpty(currentProfile.TailNumber)))
                    {
                        return "November-Seven-Five-3-Kilo-3-" + (currentProfile.IsHeavy ? " heavy" : "");
                    }

                    string shortTail = SpeechGenerator.GeneratePhonetic(tail).Trim();

                    return currentProfile.GACallSign + " " + shortTail + (currentProfile.IsHeavy ? " heavy" : "");

                default:
                    return "November-Seven-Five-3-Kilo-3-" + (currentProfile.IsHeavy ? " heavy" : "");
            }
        }

        /// <summary>
        /// Builds the airline spoken form, speaking the flight number through
        /// GenerateAirlineFltNumberPhonetic with the US flag. With no profile, no airline or an
        /// empty airline call sign, it returns the fixed airline fallback, plus " heavy" when the
        /// profile is heavy. An empty flight number is spoken as "100".
        /// </summary>
        public static string getAirlineCallSign(bool forceUSCallSign)
        {
            if ((currentProfile == null) || (currentProfile.airline == null) || (string.IsNullOrEmpty(currentProfile.airline.CallSign)))
            {
                return "United-zero-zero-1" + ((currentProfile != null && currentProfile.IsHeavy) ? " heavy" : "");
            }

            if (string.IsNullOrEmpty(currentProfile.FlightNumber))
            {
                return currentProfile.airline.CallSign + " " + SpeechGenerator.GenerateAirlineFltNumberPhonetic("100", forceUSCallSign).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
            }
            else
            {
                // Only this branch applies Xlate.FirstUpper to the airline call sign; the
                // empty-flight branch above uses it as stored.
                return Xlate.FirstUpper(currentProfile.airline.CallSign) + " " + SpeechGenerator.GenerateAirlineFltNumberPhonetic(currentProfile.FlightNumber, forceUSCallSign).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
            }
        }

        /// <summary>
        /// Builds the military spoken form from MilitaryCallSign and FlightNumber, passing the US
        /// flag to GenerateAirlineFltNumberPhonetic. If the profile, flight number or military call
        /// sign is missing, it returns the fixed military fallback.
        /// </summary>
        public static string getMilitaryCallSign(bool forceUSCallSign)
        {
            if ((currentProfile == null) || (string.IsNullOrEmpty(currentProfile.FlightNumber)) || (String.IsNullOrEmpty(currentProfile.MilitaryCallSign)))
            {
                return "Reach-zero-zero-1" + ((currentProfile != null && currentProfile.IsHeavy) ? " heavy" : "");
            }

            return currentProfile.MilitaryCallSign + " " + SpeechGenerator.GenerateAirlineFltNumberPhonetic(currentProfile.FlightNumber, forceUSCallSign).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
        }

        /// <summary>
        /// Builds the default spoken form. Military gives the military call sign plus the spoken
        /// flight number, so FlightNumber must not be null. Airline speaks the flight through
        /// GenerateAirlineFltNumberPhonetic with the US flag. None and GA share one branch that
        /// needs both GACallSign and TailNumber.
        /// </summary>
        public static string getPhoneticCallSign(bool forceUSCallSign)
        {
            if (currentProfile == null)
            {
                return "November-Seven-Five-3-Kilo";
            }

            switch (currentProfile.callSignType)
            {
                case CallSignType.Military:
                    return currentProfile.MilitaryCallSign + " " + SpeechGenerator.GeneratePhonetic(currentProfile.FlightNumber.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
                case CallSignType.Airline:
                    if ((currentProfile.airline == null) || String.IsNullOrEmpty(currentProfile.airline.CallSign))
                    {
                        return "United-zero-zero-1";
                    }

                    if (string.IsNullOrEmpty(currentProfile.FlightNumber))
                    {
                        return currentProfile.airline.CallSign + " " + SpeechGenerator.GeneratePhonetic("100") + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                    else
                    {
                        return currentProfile.airline.CallSign + " " + SpeechGenerator.GenerateAirlineFltNumberPhonetic(currentProfile.FlightNumber.Trim(), forceUSCallSign) + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                case CallSignType.None:
                case CallSignType.GA:
                    if ((String.IsNullOrEmpty(currentProfile.GACallSign)) || (String.IsNullOrEmpty(currentProfile.TailNumber)))
                    {
                        return "November-Seven-Five-3-Kilo" + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                    else
                    {
                        // The GA branch drops a leading "N" and speaks the last three characters.
                        // GACallSign "Cessna" with tail "N12345" gives "Cessna " followed by the
                        // phonetic of "345", while a two-character remainder is spoken whole.
                        string TailNumber = currentProfile.TailNumber.StartsWith("N") ? currentProfile.TailNumber.Substring(1) : currentProfile.TailNumber;

                        if (!String.IsNullOrEmpty(TailNumber))
                        {
                            if (TailNumber.Length > 2) // if less then 3 then just generate the entire tail number
                            {
                                return currentProfile.GACallSign + " " + SpeechGenerator.GeneratePhonetic(TailNumber.Substring((TailNumber.Length - 3), 3)).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
                            }
                            else
                            {
                                return currentProfile.GACallSign + " " + SpeechGenerator.GeneratePhonetic(TailNumber).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
                            }
                            
                        }
                        else
                        {
                            return  "November-Seven-Five-3-Kilo" + (currentProfile.IsHeavy ? " heavy" : "");
                        }
                    }
                default:
                    return "November-Seven-Five-3-Kilo" + (currentProfile.IsHeavy ? " heavy" : "");
            }
        }

        /// <summary>
        /// Builds the short spoken form. Airline and Military build it from the call sign and the
        /// flight number, like the default form but always through GeneratePhonetic. Every other
        /// type speaks only the last three tail characters after dropping a leading "N", with no
        /// call sign name. TailNumber is read before the switch, so it must not be null even for
        /// airline profiles.
        /// </summary>
        public static string getPhoneticShortCallSign(bool forceUSCallSign)
        {
            if (currentProfile == null)
            {
                return "November-Seven-Five-3-Kilo";
            }

            string tail = currentProfile.TailNumber.StartsWith("N") ? currentProfile.TailNumber.Substring(1) : currentProfile.TailNumber;

            switch (currentProfile.callSignType)
            {
                case CallSignType.Airline:
                    if ((currentProfile.airline == null) || String.IsNullOrEmpty(currentProfile.airline.CallSign))
                    {
                        return "United-zero-zero-1" + (currentProfile.IsHeavy ? " heavy" : "");
                    }

                    if (string.IsNullOrEmpty(currentProfile.FlightNumber))
                    {
                        return currentProfile.airline.CallSign + " " + SpeechGenerator.GeneratePhonetic("100") + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                    else
                    {
                        return currentProfile.airline.CallSign + " " + SpeechGenerator.GeneratePhonetic(currentProfile.FlightNumber.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
                    }
                case CallSignType.Military:
                    return currentProfile.MilitaryCallSign + " " + SpeechGenerator.GeneratePhonetic(currentProfile.FlightNumber.Trim()) + (currentProfile.IsHeavy ? " heavy" : "");
            }

            if (!String.IsNullOrEmpty(tail))
            {
                if (tail.Length > 2) // if less then 3 then just generate the entire tail number
                {
                    return SpeechGenerator.GeneratePhonetic(tail.Substring((tail.Length - 3), 3)).Trim() + (currentProfile.IsHeavy ? " heavy" : "");
                }
                else
                {
                    return SpeechGenerator.GeneratePhonetic(tail) + (currentProfile.IsHeavy ? " heavy" : "");
                }
            }
            else
            {
                return "November-Seven-Five-3-Kilo" + (currentProfile.IsHeavy ? " heavy" : "");
            }
        }

        /// <summary>
        /// Prefix test on the upper-cased, bracket-free phrase. It checks the local default, short,
        /// full and tail forms, then the US default, short and full forms. The airline forms are
        /// checked only for a profile whose IsAirline is set. Reading the getters builds any forms
        /// not yet cached.
        /// </summary>
        public static bool PhraseStartsWithValidCallSign(string Phrase)
        {
            if (string.IsNullOrEmpty(Phrase))
            {
                return false;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith(SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? ""))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((SpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((SpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((SpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((USSpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((USSpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (currentProfile != null)
            {
                if (currentProfile.IsAirline)
                {
                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((USSpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }

                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").StartsWith((SpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Collects every occurrence of each known form in the phrase, in the same order as the
        /// prefix test. The matches are taken from the normalized phrase, so they come back
        /// upper-cased and without brackets. Regex.Escape makes the form text literal. When two
        /// forms are equal, as local and US forms often are, the same text is added once for each.
        /// Null or empty input gives an empty list.
        /// </summary>
        public static List<string> PhraseExtractValidCallSigns(string Phrase)
        {
            List<string> ret = new List<string>();

            if (string.IsNullOrEmpty(Phrase))
            {
                return ret;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains(SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? ""))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(SpokenShortCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(SpokenFullCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(SpokenTailCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(USSpokenShortCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(USSpokenFullCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                ret.AddRange(matches);
            }

            if (currentProfile != null)
            {
                if (currentProfile.IsAirline)
                {
                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(USSpokenAirlineCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                        ret.AddRange(matches);
                    }

                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        List<string> matches = Regex.Matches(Phrase.ToUpper().Replace("[", "").Replace("]", ""), Regex.Escape(SpokenAirlineCallSign.ToUpper().Replace("[", "").Replace("]", "")), RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value).ToList();
                        ret.AddRange(matches);
                    }
                }
            }
            

            return ret;
        }

        /// <summary>
        /// Substring test on the upper-cased, bracket-free phrase. It first checks
        /// DataMgr.userAcft.SpokenCallSign and then this class's cached local, US and, for airline
        /// profiles, airline forms. AddCallSignToPhrases relies on it so that a phrase never gets a
        /// second call sign added.
        /// </summary>
        public static bool PhraseContainsValidCallSign(string Phrase)
        {
            if (string.IsNullOrEmpty(Phrase))
            {
                return false;
            }

            if (Phrase.ToUpper().Replace("[","").Replace("]","").Contains(DataMgr.userAcft.SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? ""))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (currentProfile != null)
            {
                if (currentProfile.IsAirline)
                {
                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((USSpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }

                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").Contains((SpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }
                }
            }
                return false;
        }

        /// <summary>
        /// Suffix version of the prefix test, checking the same forms in the same order; null or
        /// empty input returns false.
        /// </summary>
        public static bool PhraseEndsWithValidCallSign(string Phrase)
        {
            if (string.IsNullOrEmpty(Phrase))
            {
                return false;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith(SpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? ""))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((SpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((SpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((SpokenTailCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((USSpokenCallSign.ToUpper().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((USSpokenShortCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((USSpokenFullCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
            {
                return true;
            }

            if (currentProfile != null)
            {
                if (currentProfile.IsAirline)
                {
                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((USSpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }

                    if (Phrase.ToUpper().Replace("[", "").Replace("]", "").EndsWith((SpokenAirlineCallSign.ToUpper().Trim().Replace("[", "").Replace("]", "") ?? "")))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
