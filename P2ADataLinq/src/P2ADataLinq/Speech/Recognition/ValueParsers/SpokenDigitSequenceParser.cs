/*
 * SpokenDigitSequenceParser turns a spoken phrase into an int. It first tries int.TryParse on the
 * trimmed, lowercased phrase. If that fails, it splits the phrase into words, maps each word
 * through WordValues to a text fragment and appends the fragments into one string that is parsed
 * again. Unknown words and failed parses both return -1, so a genuine -1 cannot be told apart from
 * a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech.Recognition.ValueParsers
{
    public static class SpokenDigitSequenceParser
    {
        /// <summary>
        /// Two different keys share one fragment here, so either spoken form gives the same digit.
        /// As with any Dictionary initializer, a duplicate key throws when the class is first used.
        /// </summary>
        private static readonly Dictionary<string, string> WordValues = new Dictionary<string, string>
        {
            { A.EncodedStrings.Get(128592), A.EncodedStrings.Get(22573) },
            { A.EncodedStrings.Get(128601), A.EncodedStrings.Get(22532) },
            { A.EncodedStrings.Get(128509), A.EncodedStrings.Get(22576) },
            { A.EncodedStrings.Get(23352), A.EncodedStrings.Get(128948) },
            { A.EncodedStrings.Get(23363), A.EncodedStrings.Get(128948) },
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
        };

        public static int Parse(string phrase)
        {
            // A null phrase throws at Trim. After lowercasing, only lowercase keys can match.
            phrase = phrase.Trim().ToLowerInvariant();
            int value = 0;
            // This overload of int.TryParse uses the current culture, so digit strings are read by
            // that culture's rules.
            if (int.TryParse(phrase, out value))
            {
                return value;
            }

            // Spaces, hyphens and commas all separate words, and empty pieces are removed.
            string[] words = phrase.ToLowerInvariant().Split(new[] { ' ', '-', ',' }, StringSplitOptions.RemoveEmptyEntries);
            string digits = string.Empty;
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (WordValues.ContainsKey(word))
                {
                    // Only the last word is handled specially. Earlier words append their mapped
                    // fragment unchanged.
                    if (i == words.Count() - 1)
                    {
                        // These two keys map to string.Empty and add a fixed suffix only in the
                        // last position.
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
                            // The threshold compares against the key's position in the Keys list,
                            // so inserting or reordering entries above changes which last words
                            // get the extra first-entry fragment.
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
                    // Any word missing from the table stops parsing immediately.
                    return -1;
                }
            }

            // A long run of words can produce more digits than an int holds. TryParse then fails,
            // and the method returns -1.
            if (int.TryParse(digits, out value))
            {
                return value;
            }

            return -1;
        }
    }
}
