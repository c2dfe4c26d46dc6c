/*
 * Turns a speech transcript into a list of recognized intents by running regex patterns from
 * intent definitions over it. Match trims the transcript and asks IntentManager for the
 * definitions to try. It sends each single Pattern and every value of the Patterns dictionary
 * through MatchPattern, concatenating the results in that order. MatchPattern turns each match's
 * groups into a slot dictionary and fills a RecognizedIntent from it. It then picks Name and Value
 * by which slots exist and, when Value is still empty, by the intent's SubjectType.
 */
using P2ADataLinq.Speech.Recognition.ValueParsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace P2ADataLinq.Speech.Recognition.Intent
{
    /// <summary>
    /// Recognizes multiple intents from a speech transcript based on predefined regex patterns.
    /// </summary>
    public class MultiIntentRecognizer
    {
        private readonly List<IntentDef> _intentDefinitions;
        private readonly string[] _stopWords;
        private readonly List<string> _rejectedSubjectTypes;

        /// <summary>
        /// Initializes a new instance of the MultiIntentRecognizer class.
        /// </summary>
        public MultiIntentRecognizer()
        {

        }

        /// <summary>
        /// Matches the user input to predefined intents and extracts relevant information.
        /// </summary>
        /// <param name="transcript">User input text.</param>
        /// <returns>List of recognized intents.</returns>
        public List<RecognizedIntent> Match(string transcript)
        {
            // Only spaces are trimmed here; tabs and repeated whitespace are collapsed later for
            // each pattern, and a null transcript throws.
            transcript = transcript.Trim(' ');
            List<RecognizedIntent> results = new List<RecognizedIntent>();

            foreach (var intent in IntentManager.GetIntentDefs(transcript))
            {
                if (!String.IsNullOrWhiteSpace(intent.Pattern))
                {
                    results.AddRange(MatchPattern(transcript, intent.Pattern, intent));
                }
                // A definition can carry both a single Pattern and a Patterns dictionary, and both
                // run, so text matched by each yields duplicate intents.
                if (intent.Patterns != null)
                {
                    foreach (var _pattern in intent.Patterns)
                    {

                        results.AddRange(MatchPattern(transcript, _pattern.Value, intent));
                    }
                }
            }
            return results;
        }
        private List<RecognizedIntent> MatchPattern(string transcript, string pattern, IntentDef inbtentDef)
        {
            RegexStructureAuditor.Audit(pattern);
            // The regex is built before the try, so an invalid pattern throws ArgumentException to
            // the caller rather than being swallowed below.
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            // Matching runs on the collapsed text, so Start and End are offsets into it, not into
            // the transcript; "a  b" becomes "a b".
            var normalizedTranscript = Regex.Replace(transcript, "\\s+", " ").Trim();
            MatchCollection matches = null;
            var _matches = new List<Match>();
            try
            {
                // Count forces the lazy collection to evaluate. Any exception while matching is
                // caught below, and the method then returns intents only for the matches collected
                // before it.
                matches = regex.Matches(normalizedTranscript);
                if (matches.Count == 0)
                {
                    Match _match = Regex.Match(normalizedTranscript, pattern, RegexOptions.IgnoreCase);
                    if (_match.Success) _matches.Add(_match);

                }
                else
                {
                    foreach (Match match in matches)
                    {
                        _matches.Add(match);
                    }
                }
            }
            catch
            {
            }
            List<RecognizedIntent> _results = new List<RecognizedIntent>();
            foreach (var match in _matches)
            {
                // Group "0" is the whole match and is left out. Unnamed numbered groups stay in as
                // slots, and .NET lists them before named groups, so First() below prefers them. A
                // group that did not take part gives an empty string.
                Dictionary<string,string> _slots = regex.GetGroupNames().Where(x => x != "0").ToDictionary(x => x, x => match.Groups[x].Value.Trim());
                Dictionary<string, string> slots = new Dictionary<string, string>();

                foreach (var _pair in _slots)
                {
                    slots[_pair.Key] = _pair.Value;
                }
                // Value defaults to the "Value" slot, else the first slot, else empty. Name
                // defaults to the first slot's key, or to the intent Type when there are no slots.
                // MatchedPhrase is the "Phrase" slot, or the only slot when there is exactly one.
                // Enum.Parse throws if Type is not a SubjectType name.
                var recognizedIntent = new RecognizedIntent
                {

                    Type = (SubjectType)Enum.Parse(typeof(SubjectType), inbtentDef.Type),
                    Value = slots.ContainsKey("Value") ? slots["Value"] : slots.Count > 0 ? slots.First().Value : "",
                    Name = slots.Count == 0 ? inbtentDef.Type : slots.First().Key,
                    RuleId = inbtentDef.RuleId,
                    FullPhrase = transcript,
                    Confidence = 1.0f,

                    MatchedPhrase = slots.ContainsKey("Phrase") ? slots["Phrase"] :
                               slots.Count == 1 ? slots.First().Value : "",
                    Slots = slots,
                    Start = match.Index,
                    End = match.Index + match.Length

                };
                // Slots take precedence in the order Value, Altitude, Beacon. With slots {Phrase:
                // "ABBR KJ", Value: "KJ"}, the phrase holds the marker and Value becomes "ABBR
                // KJ". With only {Value: "KJ"}, the phrase is "KJ" and Value stays "KJ".
                if (recognizedIntent.Slots.ContainsKey("Value"))
                {
                    recognizedIntent.Name = "Value";
                    if (recognizedIntent.MatchedPhrase.Contains("ABBR", StringComparison.OrdinalIgnoreCase) ||
                        recognizedIntent.MatchedPhrase.Contains(")", StringComparison.Ordinal))
                    {
                        recognizedIntent.Value = "ABBR " + recognizedIntent.Slots["Value"];
                    }
                    else
                    {
                        // Without the marker, Value is the bare slot.
                        recognizedIntent.Value = recognizedIntent.Slots["Value"];
                    }

                }
                else if (recognizedIntent.Slots.ContainsKey("Altitude"))
                {
                    recognizedIntent.Name = inbtentDef.Type;
                    recognizedIntent.Value = recognizedIntent.Slots["Altitude"];
                }
                else if (recognizedIntent.Slots.ContainsKey("Beacon"))
                {
                    recognizedIntent.Name = inbtentDef.Type;
                    recognizedIntent.Value = recognizedIntent.Slots["Beacon"];
                }

                if (recognizedIntent.Name == "verb" && recognizedIntent.Type == SubjectType.VFRFlightFollowingRequestReadback)
                {
                    recognizedIntent.Name = "ResponseType";
                }

                // Value is empty when the pattern has no capturing groups or the chosen group did
                // not take part. Each case supplies a fallback for its type, and other types keep
                // the empty Value.
                if (recognizedIntent.Value == "")
                {
                    switch (recognizedIntent.Type)
                    {
                        case SubjectType.IFRReleaseRequest:
                            recognizedIntent.MatchedPhrase = transcript;
                            break;
                        case SubjectType.VFRFlightFollowingRequestReadback:
                            recognizedIntent.Value = recognizedIntent.MatchedPhrase;
                            break;
                        case SubjectType.SIDClearanceReadback:
                            recognizedIntent.Value = slots.ContainsKey("name") ? slots["name"] : "";
                            recognizedIntent.MatchedPhrase = transcript;
                            break;
                        case SubjectType.STARClearanceReadback:
                            recognizedIntent.Value = "STAR";
                            recognizedIntent.MatchedPhrase = match.Value;
                            break;
                        case SubjectType.STARReport:
                            recognizedIntent.Value = slots.ContainsKey("STARList") ? slots["STARList"] : "";
                            recognizedIntent.MatchedPhrase = transcript;
                            break;
                        case SubjectType.TaxiRequest:
                            // When no destination slot key exists, Value falls back to the runway
                            // slot, and to "FULL" when that key is missing too.
                            recognizedIntent.Value = slots.ContainsKey("destination") ? slots["destination"] : slots.ContainsKey("runway") ? slots["runway"] : "FULL";
                            recognizedIntent.MatchedPhrase = transcript;
                            break;
                        case SubjectType.Request:
                            recognizedIntent.Value = "DIRECT";
                            break;
                        case SubjectType.ExpectedArrival:
                            // "MINS" survives only when there are no slots. Otherwise each slot
                            // overwrites Value with MatchedPhrase and Type with the SubjectType
                            // named by the slot key, so the last slot enumerated decides Type. A
                            // key that is not a SubjectType name throws.
                            recognizedIntent.Value = "MINS";
                            foreach (var _pair in recognizedIntent.Slots)
                            {
                                recognizedIntent.Value = recognizedIntent.MatchedPhrase;
                                recognizedIntent.Type = (SubjectType)Enum.Parse(typeof(SubjectType), _pair.Key);
                            }
                            break;
                    }
                }
                _results.Add(recognizedIntent);
            }
            return _results;
        }
        private string RemoveInterferingStopWordsFromRegex(string pattern, string[] stopWords)
        {
            // The first three space-separated tokens of the pattern, rejoined, are dropped from
            // the stop-word list. For "(hold|wait) short" with stop words ["wait","please"],
            // nothing is dropped. "wait" sits between "|" and ")", so it becomes
            // "(?:wait|wait|please)".
            var stopWord = pattern.Split(' ').Take(3).Aggregate((c, n) => c + " " + n);
            var parsedWords = stopWords.Where(x => !x.Equals(stopWord, StringComparison.OrdinalIgnoreCase)).ToArray();
            var escapedWords = String.Join("|", parsedWords.Select(Regex.Escape));

            // Replace instances of stop words inside the regex
            return Regex.Replace(pattern, @"(?<=[\(\|])(" + escapedWords + @")(?=[\|\)])", m =>
                "(?:" + m.Groups[1].Value + "|" + escapedWords + ")");
        }


        private string[] GetAllStopWordsFromIntents(IEnumerable<IntentDef> intentDefinitions)
        {
            // Only each definition's single Pattern is gathered, null ones included; Patterns
            // dictionaries are not read.
            var patterns = new List<string>();
            foreach (var intent in intentDefinitions)
            {
                patterns.Add(intent.Pattern);
            }
            return StopWordExtractor.ExtractStopWords(patterns).ToArray();
        }
    }

}
