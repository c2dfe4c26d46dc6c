/*
 * SpokenDecimalSequenceParser turns a spoken phrase into a decimal. It first tries a direct
 * invariant-culture parse of the trimmed, lowercased phrase. If that fails, it splits the phrase
 * into words, maps each word through WordValues to a text fragment and appends the fragments into
 * digits, which it then parses. An unknown word or a failed final parse returns decimal.MinusOne,
 * so -1 is also the failure marker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace P2ADataLinq.Speech.Recognition.ValueParsers
{
    public static class SpokenDecimalSequenceParser
    {
        /// <summary>
        /// Several keys share the same fragment, and two map to string.Empty because Parse only
        /// uses them as the last word. A duplicate key here makes the initializer throw when the
        /// class is first used.
        /// </summary>
        private static readonly Dictionary<string, string> WordValues = new Dictionary<string, string>
        {
            { A.EncodedStrings.Get(128592), A.EncodedStrings.Get(22573) },
            { A.EncodedStrings.Get(128601), A.EncodedStrings.Get(22532) },
            { A.EncodedStrings.Get(128509), A.EncodedStrings.Get(22576) },
            { A.EncodedStrings.Get(23352), A.EncodedStrings.Get(128948) },
            { A.EncodedStrings.Get(92510), A.EncodedStrings.Get(92526) },
            { A.EncodedStrings.Get(128608), A.EncodedStrings.Get(22555) },
            { A.EncodedStrings.Get(128617), A.EncodedStrings.Get(128951) },
            { A.EncodedStrings.Get(128624), A.EncodedStrings.Get(22579) },
            { A.EncodedStrings.Get(128635), A.EncodedStrings.Get(128954) },
            { A.EncodedStrings.Get(128646), A.EncodedStrings.Get(128957) },
            { A.EncodedStrings.Get(128905), A.EncodedStrings.Get(128957) },
            { A.EncodedStrings.Get(128655), A.EncodedStrings.Get(22532) },
            { A.EncodedStrings.Get(128805), A.EncodedStrings.Get(22576) },
            { A.EncodedStrings.Get(128818), A.EncodedStrings.Get(128948) },
            { A.EncodedStrings.Get(128831), A.EncodedStrings.Get(92526) },
            { A.EncodedStrings.Get(128842), A.EncodedStrings.Get(22555) },
            { A.EncodedStrings.Get(128853), A.EncodedStrings.Get(128951) },
            { A.EncodedStrings.Get(128864), A.EncodedStrings.Get(22579) },
            { A.EncodedStrings.Get(128879), A.EncodedStrings.Get(128954) },
            { A.EncodedStrings.Get(128892), A.EncodedStrings.Get(128957) },
            { A.EncodedStrings.Get(128916), string.Empty },
            { A.EncodedStrings.Get(128931), string.Empty },
            { A.EncodedStrings.Get(128960), A.EncodedStrings.Get(9731) },
        };

        public static decimal Parse(string phrase)
        {
            // A null phrase throws at Trim. Lowercasing here means the keys only match when they
            // are lowercase.
            phrase = phrase.Trim().ToLowerInvariant();
            decimal value;
            value = 0M;
            // This parse uses the invariant culture, so the period is always the decimal separator
            // on every machine.
            if (decimal.TryParse(phrase, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            // Hyphens and commas are separators, so hyphenated or comma-listed words become
            // separate lookups.
            string[] words = phrase.ToLowerInvariant().Split(new[] { ' ', '-', ',' }, StringSplitOptions.RemoveEmptyEntries);
            string digits = string.Empty;
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (WordValues.ContainsKey(word))
                {
                    // Only the last word gets special treatment. Every earlier word just appends
                    // its mapped fragment.
                    if (i == words.Count() - 1)
                    {
                        // The two keys that map to string.Empty add a fixed suffix only in the
                        // last position, and add nothing anywhere else.
                        if (word ==
                            A.EncodedStrings.Get(128916))
                        {
                            digits += A.EncodedStrings.Get(23588);
                        }
                        else if (word ==
                                 A.EncodedStrings.Get(128931))
                        {
                            digits += A.EncodedStrings.Get(25683);
                        }
                        else
                        {
                            digits += WordValues[word];
                            // The position comes from the Keys list, so entries after the tenth
                            // add an extra fragment, the value of the first entry. Reordering or
                            // inserting entries in the initializer changes which last words get
                            // it.
                            if (WordValues.Keys.ToList().IndexOf(words.Last()) > 10)
                            {
                                digits += A.EncodedStrings.Get(22573);
                            }
                        }
                    }
                    else
                    {
                        digits += WordValues[word];
                    }
                }
                else
                {
                    // One unrecognised word stops the whole parse, even when every other word is
                    // known.
                    return decimal.MinusOne;
                }
            }

            // The collected digits are parsed as a decimal in the invariant culture, like the
            // phrase above, so a fractional part is kept. Any other text in digits makes the
            // parse fail and gives decimal.MinusOne.
            if (decimal.TryParse(digits, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsed))
            {
                return parsed;
            }

            return decimal.MinusOne;
        }
    }
}
