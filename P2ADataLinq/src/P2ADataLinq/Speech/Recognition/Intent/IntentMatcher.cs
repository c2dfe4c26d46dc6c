/*
 * Pulls named fields out of one input string using a JSON definition that holds one regex per
 * field. MatchIntent deserializes the definition into IntentPattern and runs each Patterns entry
 * against the input, ignoring case. Where a pattern matches, it copies the capture of the group
 * named after that entry's key into the matching MatchResult property.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace P2ADataLinq.Speech.Recognition.Intent
{
    public static class IntentMatcher
    {
        public static MatchResult MatchIntent(string input, string jsonDefinition)
        {
            var definition = JsonConvert.DeserializeObject<IntentPattern>(jsonDefinition);
            var result = new MatchResult();

            // Dictionary keys are unique, so each MatchResult property is assigned at most once.
            // Keys other than the five handled below are matched but ignored, and fields whose
            // pattern fails stay null.
            foreach (var pattern in definition.Patterns)
            {
                var regex = new Regex(pattern.Value, RegexOptions.IgnoreCase);
                var match = regex.Match(input);
                if (match.Success)
                {
                    // The group must carry the entry's own key as its name; a pattern that matches
                    // without such a group gives a failed group and sets nothing.
                    if (match.Groups[pattern.Key].Success)
                    {
                        switch (pattern.Key)
                        {
                            case "verb":
                                result.Verb = match.Groups["verb"].Value;
                                break;

                            case "service":
                                result.Service = match.Groups["service"].Value;
                                break;

                            case "from":
                                result.From = match.Groups["from"].Value;
                                break;

                            case "to":
                                result.To = match.Groups["to"].Value;
                                break;

                            case "altitude":
                                result.Altitude = match.Groups["altitude"].Value;
                                break;
                        }
                    }
                }
            }

            return result;
        }
    }

    public class IntentPattern
    {
        public string Type { get; set; }
        /// <summary>
        /// Each key names the result field, and each value is the regex that captures it in a group
        /// of the same name.
        /// </summary>
        public Dictionary<string, string> Patterns { get; set; }
    }

    public class MatchResult
    {
        public string Verb { get; set; }
        public string Service { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Altitude { get; set; }
    }
}
