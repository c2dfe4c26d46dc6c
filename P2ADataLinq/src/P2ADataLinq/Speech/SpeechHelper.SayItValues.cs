/*
 * Turns the bracketed placeholders in a phrase into spoken text. GetSpokenValueForSayItPhrase
 * reads the tag inside a placeholder name and passes the value to the matching SpeechGenerator
 * conversion. The other methods collect the placeholders by splitting on single spaces and keeping
 * words that both start with "[" and end with "]", so a token with trailing punctuation such as
 * "[ALT]," is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>
        /// Tags are tested in order and the first match wins. Only "[P]" is case-sensitive. A null
        /// or empty name or value returns "", and an unmatched tag returns the value unchanged.
        /// </summary>
        public static string GetSpokenValueForSayItPhrase(string Name, string Value)
        {
            var speechValue = Value;
            if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Value))
            {
                if (Name.Contains("[P]"))
                {
                    // Only values under six characters with no inner space are spelled out
                    // phonetically; others pass through unchanged.
                    if (Value.Length < 6 && !Value.Trim().Contains(" "))
                    {
                        speechValue = SpeechGenerator.GeneratePhonetic(Value);
                    }
                }
                else if (Name.ToUpper().Contains("[ALT"))
                {
                    // "FT" is removed first, then letters F and L are stripped one at a time, so
                    // "FL350" and "5000FT" both reduce to bare digits before the numeric checks.
                    var alt = Value.ToUpper().Replace("FT", "").Replace("F", "").Replace("L", "").Replace(" ", "");
                    if (Microsoft.VisualBasic.Information.IsNumeric(alt))
                    {
                        int altInt;
                        if (int.TryParse(alt, out altInt))
                        {
                            // "FL350" reduces to 350, which is at most 600, so it becomes 35000.
                            // "5000FT" reduces to 5000 and stays 5000.
                            if (Value.ToUpper().StartsWith("FT") || Value.StartsWith(" ") || altInt <= 600)
                            {
                                altInt = altInt * 100;
                            }
                            speechValue = SpeechGenerator.GenerateAltitudePhonetic(altInt, DataMgr.userAcft.CurrentTransitionAltitude);
                        }
                        else
                        {
                            // A numeric string that is not an int, such as "35.5", is spoken as
                            // the stripped text.
                            speechValue = alt;
                        }
                    }
                    else
                    {
                        speechValue = alt;
                    }
                }

                else if (Name.ToUpper().Contains("[RWY"))
                {
                    // Values of seven or more characters are spoken as written.
                    if (Value.Length < 7)
                    {
                        speechValue = SpeechGenerator.SpokenRunwayFromRunwayName(Value);
                    }
                    else
                    {
                        speechValue = Value;
                    }
                }
                else if (Name.ToUpper().Contains("[T"))
                {
                    // Only values starting with a digit are converted. The earlier empty check
                    // guarantees First has a character.
                    if (Microsoft.VisualBasic.Information.IsNumeric(Value.First()))
                    {
                        if (Value.ToUpper().Contains("WHISKEY"))
                        {
                            // "12:30 Whiskey" is cut at its first "W" to "12:30 ", giving "1230",
                            // which is spoken with " Zulu" appended.
                            speechValue =
                                SpeechGenerator.GenerateTimePhonetic(
                                    Value.Substring(0, Value.ToUpper().IndexOf("W")).Replace(":",
                                        "").Trim(), false) + " Zulu";
                        }
                        else
                        {
                            speechValue = SpeechGenerator.GenerateTimePhonetic(Value, false);
                        }
                    }
                }
                else if (Name.ToUpper().Contains("[S]"))
                {
                    // Values of five or more characters stay unchanged.
                    if (Value.Length < 5)
                        speechValue = SpeechGenerator.AlphaNumToPhonetic(Value);
                }

                return speechValue;
            }
            return "";
        }

        public static List<SayItValue> GetSayItValues(string Phrase)
        {
            var phrases = Phrase.Split(' ').Where(x => x.StartsWith("[") && x.EndsWith("]")).ToList();
            var sayItValues = new List<SayItValue>();
            foreach (var phase in phrases)
            {
                // Each token becomes a SayItValue with only Name set, kept in phrase order with
                // duplicates.
                sayItValues.Add(new SayItValue() { Name = phase });
            }

            return sayItValues;
        }

        public static List<string> GetSayItVariableTitles(string Phrase)
        {
            var phrases = Phrase.Split(' ').Where(x => x.StartsWith("[") && x.EndsWith("]")).ToList();

            return phrases;
        }

        public static List<string> GetPhraseVariableTitles(PhraseOption option)
        {
            return GetPhraseVariableTitles(option.Phrase);
        }

        public static List<string> GetPhraseVariableTitles(string phrase)
        {
            var phrases = phrase.Split(' ').Where(x => x.StartsWith("[") && x.EndsWith("]")).ToList();

            // Sorted with the default string comparer; duplicates are kept.
            return phrases.OrderBy(x => x).ToList();
        }
    }
}
