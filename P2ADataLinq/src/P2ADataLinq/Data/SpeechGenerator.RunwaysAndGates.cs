/*
 * Converts between spoken air-traffic phraseology and plain values for altimeter settings,
 * altitudes, distances, active runways and gate names, in both directions. The spoken words come
 * from the PhraseologyResources strings, aliased as Strings. Number handling is passed to the
 * class's helpers SpokenNumberToDecimal, SpokenNumberToInteger and GenerateNumberPhonetic. All
 * methods are static and keep no state of their own. The altimeter methods read the shared
 * AppSettings.UnitsOfMeasure to choose their format, and the runway summaries build on
 * SpokenRunwayFromRunwayName.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using System;
using Strings = AtcPhraseology.PhraseologyResources;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using P2ADataLinq.DataModel;
using System.Speech.Synthesis;
using System.Security.AccessControl;
using System.IO.Pipes;
using NAudio.Wave;
using NLog;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Net.Http;
using Microsoft.VisualBasic;
using System.Speech.Recognition;
using Microsoft.VisualBasic.CompilerServices;
using System.Security.Policy;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO.Compression;
using SharpDX.DirectInput;
using NAudio.CoreAudioApi;
using AudioSwitcher.AudioApi;
using System.Windows.Documents;
using System.Runtime.InteropServices.ComTypes;
namespace P2ADataLinq.Data
{
    public partial class SpeechGenerator
    {
        /// <summary>
        /// Turns a spoken altimeter setting into a number; in imperial units it also moves the
        /// decimal point so the value reads as inches of mercury.
        /// </summary>
        public static decimal SpokenAltimeterToDecimal(string Input)
        {
            decimal decResult = SpokenNumberToDecimal(Input);

            // Imperial readings are spoken as bare digits, so the value is divided by 10 until it
            // is 99 or less. For example, 2992 becomes 299.2 and then 29.92. Any other unit, such
            // as 1013, is returned unchanged.
            if (AppSettings.UnitsOfMeasure == AppSettings.UoM.Imperial) // imperial
            {
                while (decResult > 99)
                {
                    decResult = decResult / 10;
                }

            }
            return decResult;

        }
        /// <summary>
        /// Builds the digit-by-digit spoken form of an altimeter setting, one resource word per
        /// digit, with words separated by single spaces.
        /// </summary>
        public static string GenerateAltimeterPhonetic(float input)
        {
            StringBuilder strReturn = new StringBuilder();
            var numAsStr = "";
            // Values under 100 are treated as inches: 29.92 is formatted as "29.92" and becomes
            // "2992" once the dot is removed, and 5.5 becomes "0550". Larger values keep one
            // decimal place, so 1013 becomes "1013.0".
            if (input < 100)
            {
                numAsStr = input.ToString("00.00").Replace(".", "");
            }
            else
            {
                numAsStr = input.ToString("#00.0").PadLeft(4, '0');
            }
            // Characters other than digits, such as a decimal point left by the second format, add
            // no word but are still followed by a space.
            foreach (char str in numAsStr.ToString().ToCharArray())
            {
                switch (str)
                {
                    case '1':
                        strReturn.Append(Strings.num1); break;
                    case '2':
                        strReturn.Append(Strings.num2); break;
                    case '3':
                        strReturn.Append(Strings.num3); break;
                    case '4':
                        strReturn.Append(Strings.num4); break;
                    case '5':
                        strReturn.Append(Strings.num5); break;
                    case '6':
                        strReturn.Append(Strings.num6); break;
                    case '7':
                        strReturn.Append(Strings.num7); break;
                    case '8':
                        strReturn.Append(Strings.num8); break;
                    case '9':
                        // Nine is always spoken with the numNiner word, not a plain nine.
                        strReturn.Append(Strings.numNiner); break;
                    case '0':
                        strReturn.Append(Strings.num0); break;
                }
                strReturn.Append(" ");
            }
            // In imperial units a digit string of three characters gets one extra zero word at the
            // end, and one of two characters gets two.
            if (AppSettings.UnitsOfMeasure == AppSettings.UoM.Imperial) //gotta account for the hundreds.
            {
                if (numAsStr.Length == 3)
                    strReturn.Append(Strings.num0);
                if (numAsStr.Length == 2)
                    strReturn.Append(Strings.num0 + " " + Strings.num0);
            }
            // Trim removes the space left after the last word.
            return strReturn.ToString().Trim();
        }
        /// <summary>
        /// Parses a spoken or typed altitude into feet or meters as a whole number. Null or empty
        /// input returns 0, and plain numeric text is parsed directly.
        /// </summary>
        public static int SpokenAltitudeToInteger(string input)
        {
            if (string.IsNullOrEmpty(input)) //return zero for NULLS
                return 0;

            else if (Information.IsNumeric(input)) //if number can parse
                return int.Parse(input);

            else //alphanumeric but not a clean number..
            {
                // The flight-level check runs before the markers are stripped, because stripping
                // would remove the phrase it looks for. Both the resource phrase and the literal
                // "flight level" are recognized, regardless of case.
                var blnIsFltLevel = false;
                //check for phonetic flt level

                if (input.ToUpper().Contains(Strings.altFltLevel.ToUpper()) || input.ToUpper().Contains("flight level".ToUpper()))
                    blnIsFltLevel = true;

                // The text is upper-cased, and the flight-level, feet and meters words are all
                // removed, so only the number words reach SpokenNumberToInteger.
                input = input.ToUpper()
                    .Replace(Strings.altFltLevel.ToUpper(), "")
                    .Replace(Strings.altFeet.ToUpper(), "")
                    .Replace(Strings.altMeters.ToUpper(), "")
                    .Replace("flight level".ToUpper(), "");

                int intAlt;
                // A flight level is counted in hundreds of feet. If the remaining words yield 350,
                // the result is 35000.
                if (blnIsFltLevel) 
                    intAlt = SpokenNumberToInteger(input) * 100;
                else
                    intAlt = SpokenNumberToInteger(input);

                return intAlt;
            }
        }
        /// <summary>
        /// Rounds to a whole number before speaking it. Math.Round rounds midpoints to even, so 2.5
        /// is spoken as two and 3.5 as four.
        /// </summary>
        public static string SpokenDistance(float Dist)
        {
            return GenerateNumberPhonetic((int)Math.Round(Dist, 0));
        }
        /// <summary>
        /// Uses the same rounding as SpokenDistance, so the shown and spoken values match. The text
        /// follows the current culture's number format.
        /// </summary>
        public static string DisplayDistance(float Dist)
        {
            return (Math.Round(Dist, 0).ToString());
        }
        /// <summary>
        /// Builds the spoken active-runway sentence. Each runway name goes through
        /// SpokenRunwayFromRunwayName, and each runway is followed by ", ", so a non-empty list
        /// ends with a trailing comma and space.
        /// </summary>
        public static string GetSpokenActiveRunways(Airport Apt)
        {
            StringBuilder strReturn = new StringBuilder();
            if (Apt.ArrivalRunways.Count > 0 || Apt.DepartureRunways.Count > 0)
            {
                var rwysArriving = new List<string>();
                var rwysDeparting = new List<string>();
                
                // With both lists filled, they are compared; with only one filled, that list is
                // announced as used for both arriving and departing.
                if (Apt.ArrivalRunways.Count > 0 && Apt.DepartureRunways.Count > 0) //both arriving and departing runways found
                {
                    foreach (Runway rwy in Apt.ArrivalRunways)
                        rwysArriving.Add(SpokenRunwayFromRunwayName(rwy.Name));

                    foreach (Runway rwy in Apt.DepartureRunways)
                        rwysDeparting.Add(SpokenRunwayFromRunwayName(rwy.Name));

                    //check if arriving and departing runways are equal. if so, say "Rwys" otherwise do different narrative
                    if (rwysArriving.Count == rwysDeparting.Count && rwysArriving.Except(rwysDeparting).Count() == 0) 
                    {
                        strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                        foreach (string Rwy in rwysArriving)
                        {
                            strReturn.Append(Rwy + ", ");
                        }
                    }
                    else
                    {                      
                        strReturn.Append(Strings.aptArrivingRwy);
                        foreach (string Rwy in rwysArriving)
                        {
                            strReturn.Append(Rwy + ", ");
                        }
                        strReturn.Append(Strings.aptDepartingRwy);
                        foreach (string Rwy in rwysDeparting)
                        {
                            strReturn.Append(Rwy + ", ");
                        }
                    }
                }
                else if (Apt.ArrivalRunways.Count > 0)
                {
                    strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                    foreach (Runway Rwy in Apt.ArrivalRunways)
                    {
                        strReturn.Append(SpokenRunwayFromRunwayName(Rwy.Name) + ", ");
                    }
                }
                else
                {
                    strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                    foreach (Runway Rwy in Apt.DepartureRunways)
                    {
                        strReturn.Append(SpokenRunwayFromRunwayName(Rwy.Name) + ", ");
                    }
                }
            }
            else
            {
                strReturn.Append(Strings.aptArrivingAndDepartingAllRwys);
            }

            return strReturn.ToString();
        }
        /// <summary>
        /// The written version of GetSpokenActiveRunways. It gives the same phrase choices and the
        /// same trailing ", ", but it uses each runway's RwyName, while the spoken version reads
        /// Name.
        /// </summary>
        public static string DisplayActiveRunways(Airport Apt)
        {
            StringBuilder strReturn = new StringBuilder();
            if (Apt.ArrivalRunways.Count > 0 || Apt.DepartureRunways.Count > 0)
            {
                var rwysArriving = new List<string>();
                var rwysDeparting = new List<string>();
                if (Apt.ArrivalRunways.Count > 0 && Apt.DepartureRunways.Count > 0) //both arriving and departing runways found
                {

                    foreach (Runway rwy in Apt.ArrivalRunways)
                        rwysArriving.Add(rwy.RwyName);

                    foreach (Runway rwy in Apt.DepartureRunways)
                        rwysDeparting.Add(rwy.RwyName);

                    //check if arriving and departing runways are equal. if so, say "Rwys" otherwise do different narrative
                    if (rwysArriving.Count == rwysDeparting.Count)
                    {
                        if (rwysArriving.Except(rwysDeparting).Count() == 0)
                        {
                            strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                            foreach (string Rwy in rwysArriving)
                            {
                                strReturn.Append(Rwy + ", ");
                            }
                        }
                        else
                        {
                            strReturn.Append(Strings.aptArrivingRwy);
                            foreach (string Rwy in rwysArriving)
                            {
                                strReturn.Append(Rwy + ", ");
                            }
                            strReturn.Append(Strings.aptDepartingRwy);
                            foreach (string Rwy in rwysDeparting)
                            {
                                strReturn.Append(Rwy + ", ");
                            }
                        }
                    }
                    else
                    {
                        strReturn.Append(Strings.aptArrivingRwy);
                        foreach (string Rwy in rwysArriving)
                        {
                            strReturn.Append(Rwy + ", ");
                        }
                        strReturn.Append(Strings.aptDepartingRwy);
                        foreach (string Rwy in rwysDeparting)
                        {
                            strReturn.Append(Rwy + ", ");
                        }
                    }
                }
                else if (Apt.ArrivalRunways.Count > 0)
                {
                    strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                    foreach (Runway Rwy in Apt.ArrivalRunways)
                    {
                        strReturn.Append(Rwy.RwyName + ", ");
                    }
                }
                else
                {
                    strReturn.Append(Strings.aptArrivingAndDepartingRwy);
                    foreach (Runway Rwy in Apt.DepartureRunways)
                    {
                        strReturn.Append(Rwy.RwyName + ", ");
                    }
                }
            }
            else
            {
                strReturn.Append(Strings.aptArrivingAndDepartingAllRwys);
            }

            return strReturn.ToString();
        }
        /// <summary>
        /// Turns a gate name into speakable words. Blank input returns an empty string. Otherwise,
        /// each space-separated part is converted on its own and the results are joined with single
        /// spaces.
        /// </summary>
        public static string GenerateSpokenGateName(string Input)
        {
            if (string.IsNullOrWhiteSpace(Input))
            {
                return string.Empty;
            }

            // Map of first characters to their spoken phonetic equivalents
            var phoneticMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "A", "alpha" }, { "B", "bravo" }, { "C", "charlie" }, { "D", "delta" }, { "E", "echo" },
                    { "F", "foxtrot" }, { "G", "golf" }, { "H", "hotel" }, { "I", "india" }, { "J", "juliet" },
                    { "K", "kilo" }, { "L", "lima" }, { "M", "mike" }, { "N", "november" }, { "O", "oscar" },
                    { "P", "papa" }, { "Q", "quebec" }, { "R", "romeo" }, { "S", "sierra" }, { "T", "tango" },
                    { "U", "uniform" }, { "V", "victor" }, { "W", "whiskey" }, { "X", "xray" }, { "Y", "yankee" },
                    { "Z", "zulu" }
                };

            // Number formatter used for the numeric parts
            Func<string, string> digitNumberizer = GenerateNumberPhonetic;

            // RemoveEmptyEntries drops empty parts caused by repeated spaces, so they produce no
            // empty words.
            string[] parts = Input.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var convertedParts = new List<string>();

            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];

                // 1. If the part is already a pure number, just numberize it.
                if (int.TryParse(part, out _))
                {
                    convertedParts.Add(digitNumberizer(part));
                    continue;
                }

                // 2. Check if the part follows the pattern: 1 Letter followed by 1+ Digits (e.g., P204)
                if (part.Length >= 2 && char.IsLetter(part[0]) && char.IsDigit(part[1]))
                {
                    string firstChar = part.Substring(0, 1);
                    string remainder = part.Substring(1);

                    // Convert the first character to its phonetic word
                    string phoneticWord;
                    if (phoneticMap.TryGetValue(firstChar, out phoneticWord))
                    {
                        convertedParts.Add(phoneticWord);
                    }
                    else
                    {
                        // A letter with no entry in the map, such as an accented letter, is kept
                        // as its upper-case form.
                        convertedParts.Add(firstChar.ToUpper());
                    }

                    // Process the remaining characters individually (e.g., 204 -> two zero four)
                    for (int j = 0; j < remainder.Length; j++)
                    {
                        convertedParts.Add(digitNumberizer(remainder[j].ToString()));
                    }
                }
                else
                {
                    // 3. Otherwise, keep the part exactly as it is (e.g., "a-b", Cargo)
                    convertedParts.Add(part);
                }
            }

            // Join the segments back together with proper speech spacing
            return string.Join(" ", convertedParts);
        }

        /// <summary>
        /// Cleans up a gate name for comparison or display. For example, "A", two spaces, a
        /// non-breaking space, another space and "12" becomes "A 12". Blank input returns an empty
        /// string.
        /// </summary>
        public static string NormalizeGateName(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return string.Empty;

            // 1. Normalize Unicode composed forms
            s = s.Normalize(NormalizationForm.FormC);

            // 2. Convert non-breaking spaces (U+00A0) to normal spaces
            s = s.Replace('\u00A0', ' ');

            // 3. Collapse runs of spaces into a single space
            while (s.Contains("  "))
                s = s.Replace("  ", " ");

            // 4. Final trim just to be safe
            s = s.Trim();

            return s;
        }



        /// <summary>
        /// Rebuilds a gate name from recognized speech: number words become digits, phonetic words
        /// go through SpokenPhoneticAlphaToLetterString, and single characters are kept as they
        /// are. Whitespace-only input returns null, not an empty string.
        /// </summary>
        public static string SpokenGateToGateName(string Input)
        {
            if (string.IsNullOrEmpty(Input.Trim()))
            {
                return null;
            }

            List<string> data = Input.Trim().Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToList();

            // CLEANUP: Handle "Gate Alpha One" gracefully by removing the word "Gate" 
            // if it precedes a designation, so its numeric action doesn't fire.
            if (data.Contains("gate"))
            {
                if (data.Contains("a-b"))
                {
                    int gateIdx = data.IndexOf("gate");
                    data[gateIdx] = "concourse";

                    data.RemoveAll(x => x == "concourse");
                }
            }

            StringBuilder returnStr = new StringBuilder();
            foreach (string s in data)
            {
                // Tokens whose lower-case form is in Skips are treated as spoken numbers. Any
                // other token is treated as a letter or a literal.
                if (Skips.Contains(s.ToLower()))
                {
                    int PhoneticNum = SpokenNumberToInteger(s);
                    // Compound numbers are merged by overwriting trailing zeros. If a token yields
                    // 20, the text becomes "20"; a following token that yields 1 replaces the
                    // final '0', giving "21".
                    if (PhoneticNum < 10)
                    {
                        if (returnStr.Length > 0)
                        {
                            if (returnStr.ToString().Last() == '0')
                            {
                                returnStr.Remove(returnStr.Length - 1, 1);
                                returnStr.Append(PhoneticNum);
                                continue;
                            }
                        }
                    }


                    // Values up to 99 can likewise replace a trailing "00". If the text holds
                    // "100" and a token yields 20, the result is "120". A value under 10 is caught
                    // by the previous check first, so "100" followed by 5 gives "105".
                    if (PhoneticNum < 100)
                    {
                        if (returnStr.Length > 1)
                        {
                            if (returnStr.ToString().Substring(returnStr.Length - 2, 2) == "00")
                            {
                                returnStr.Remove(returnStr.Length - 2, 2);
                                returnStr.Append(PhoneticNum);
                                continue;
                            }
                        }
                    }


                    // Numbers that cannot be merged are appended as they are, so separately spoken
                    // digits join up; 2 followed by 4 gives "24".
                    returnStr.Append(SpokenNumberToInteger(s));

                }
                else
                {
                    if (s.Length > 1)
                        returnStr.Append(SpokenPhoneticAlphaToLetterString(s));
                    else
                        returnStr.Append(s);
                }
            }

            // The final Trim has an effect only when the result starts or ends with whitespace
            // from a kept token or a converted word.
            return returnStr.ToString().Trim();
        }
        /// <summary>
        /// Reads a runway designator as words, one character at a time: digits become number words,
        /// with niner for 9, and L, C and R become left, center and right. Null or empty input
        /// returns an empty string.
        /// </summary>
        public static string SpokenRunwayFromRunwayName(string Input)
        {
            if (string.IsNullOrEmpty(Input))
            {
                return "";
            }
            // The "RW" prefix is removed before the digits are read. The runway name is then spoken
            // one character at a time.
            string New_Value = Input.Trim().Replace("RW", "", StringComparison.OrdinalIgnoreCase);
            StringBuilder strReturn = new StringBuilder();

            foreach (char c in New_Value)
            {
                // The switch is case-sensitive, so a lower-case designator letter or any other
                // character adds no word but still adds a space.
                switch (c)
                {
                    case '1':
                        strReturn.Append(Strings.num1);
                        break;
                    case '2':
                        strReturn.Append(Strings.num2);
                        break;
                    case '3':
                        strReturn.Append(Strings.num3);
                        break;
                    case '4':
                        strReturn.Append(Strings.num4);
                        break;
                    case '5':
                        strReturn.Append(Strings.num5);
                        break;
                    case '6':
                        strReturn.Append(Strings.num6);
                        break;
                    case '7':
                        strReturn.Append(Strings.num7);
                        break;
                    case '8':
                        strReturn.Append(Strings.num8);
                        break;
                    case '9':
                        strReturn.Append(Strings.numNiner);
                        break;
                    case '0':
                        strReturn.Append(Strings.num0);
                        break;
                    //The following cases handle the left, center and right runway designators
                    case 'L':
                        strReturn.Append(Strings.runwayNameLeft);
                        break;
                    case 'C':
                        strReturn.Append(Strings.runwayNameCenter);
                        break;

                    case 'R':
                        strReturn.Append(Strings.runwayNameRight);
                        break;
                }
                strReturn.Append(" ");
            }
            // Each word is followed by a space, as in the altimeter read-out.
            return strReturn.ToString().Trim();
        }
    }
}
