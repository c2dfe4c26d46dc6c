/*
 * NumberWords turns small non-negative integers into words assembled from three lookup arrays, and
 * rewrites one particular word in a phrase when it sits next to number words. ToWords works
 * recursively: a value of 100 or more is split into a leading part and a remainder, each rendered
 * by another call, and the pieces are joined with fixed separators. NormalizeNumberHomophones runs
 * two regex replacements, splits the text into tokens and looks at the neighbours of each matching
 * token. It uses IsNumberSequence for the first and last token and KnownNumberWords for tokens in
 * the middle. All tables are read-only static state that these methods share.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal static class NumberWords
    {
        /// <summary>
        /// ToWords indexes Units directly, both for values 0–9 and for the hundreds digit, so the
        /// array must keep exactly ten entries in this order. Its third entry is also the
        /// replacement word that NormalizeNumberHomophones emits.
        /// </summary>
        private static readonly string[] Units = { EncodedStrings.Get(128592), EncodedStrings.Get(128601), EncodedStrings.Get(128509), EncodedStrings.Get(23352), EncodedStrings.Get(92510), EncodedStrings.Get(128608), EncodedStrings.Get(128617), EncodedStrings.Get(128624), EncodedStrings.Get(128635), EncodedStrings.Get(128646) };
        private static readonly string[] Teens = { EncodedStrings.Get(128655), EncodedStrings.Get(128662), EncodedStrings.Get(128675), EncodedStrings.Get(128688), EncodedStrings.Get(128705), EncodedStrings.Get(128722), EncodedStrings.Get(128737), EncodedStrings.Get(128752), EncodedStrings.Get(128771), EncodedStrings.Get(128788) };
        /// <summary>
        /// ToWords reads Tens with number / 10 only for values 20–99, so slots 0 and 1 are never
        /// read. They are placeholders that keep index 2 aligned with a tens digit of 2.
        /// </summary>
        private static readonly string[] Tens = { string.Empty, string.Empty, EncodedStrings.Get(128805), EncodedStrings.Get(128818), EncodedStrings.Get(128831), EncodedStrings.Get(128842), EncodedStrings.Get(128853), EncodedStrings.Get(128864), EncodedStrings.Get(128879), EncodedStrings.Get(128892) };
        /// <summary>
        /// The set holds every non-empty array word plus three further entries, 31 in all. It is
        /// checked against lowercased tokens, so the middle-position test accepts more words than
        /// IsNumberSequence does.
        /// </summary>
        private static readonly HashSet<string> KnownNumberWords = new HashSet<string>
        {
            EncodedStrings.Get(128592),
            EncodedStrings.Get(128601),
            EncodedStrings.Get(128509),
            EncodedStrings.Get(23352),
            EncodedStrings.Get(128608),
            EncodedStrings.Get(92510),
            EncodedStrings.Get(128617),
            EncodedStrings.Get(128624),
            EncodedStrings.Get(128635),
            EncodedStrings.Get(128646),
            EncodedStrings.Get(128905),
            EncodedStrings.Get(128655),
            EncodedStrings.Get(128662),
            EncodedStrings.Get(128675),
            EncodedStrings.Get(128688),
            EncodedStrings.Get(128705),
            EncodedStrings.Get(128722),
            EncodedStrings.Get(128737),
            EncodedStrings.Get(128752),
            EncodedStrings.Get(128771),
            EncodedStrings.Get(128788),
            EncodedStrings.Get(128805),
            EncodedStrings.Get(128818),
            EncodedStrings.Get(128831),
            EncodedStrings.Get(128842),
            EncodedStrings.Get(128853),
            EncodedStrings.Get(128864),
            EncodedStrings.Get(128879),
            EncodedStrings.Get(128892),
            EncodedStrings.Get(128916),
            EncodedStrings.Get(128931),
        };

        /// <summary>
        /// The text is split on single spaces, and the result is true only when no piece is missing
        /// from all three arrays. String equality here is ordinal and case-sensitive, so a
        /// capitalised word fails.
        /// </summary>
        public static bool IsNumberSequence(string text)
        {
            string[] words = text.Split(' ');
            if (words.Count() > 0)
            {
                return (from word in words
                        where
                            !Units.Contains(word) && !Teens.Contains(word)
                                                  && !Tens.Contains(word)
                        select word).Count()
                       == 0;
            }
            return false;
        }

        public static string NormalizeNumberHomophones(string text)
        {
            // Both replacements run before tokenizing, so the neighbour checks below see their
            // output and not the raw text.
            text = Regex.Replace(text, EncodedStrings.Get(128417), EncodedStrings.Get(128450));
            text = Regex.Replace(text, EncodedStrings.Get(128473), EncodedStrings.Get(128496));
            // Empty entries are removed, so runs of separators leave no blank tokens. Commas,
            // periods and tabs are dropped and never come back, because the result is rejoined
            // with one fixed separator.
            string[] words = text.Split(new char[] { ' ', ',', '.', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>();
            if (words.Contains(EncodedStrings.Get(112649)))
            {
                for (int i = 0; i < words.Length; i++)
                {
                    // The token is lowercased before this comparison, so any casing of the target
                    // word is tested.
                    if (words[i].ToLowerInvariant() == EncodedStrings.Get(112649))
                    {
                        // At the start of the phrase only the next token is checked.
                        // IsNumberSequence gets that single token here, so it acts as a
                        // case-sensitive membership test against Units, Teens and Tens.
                        if (i == 0 && words.Length > 1)
                        {
                            if (IsNumberSequence(words[1]))
                            {
                                result.Add(EncodedStrings.Get(128509));
                                continue;
                            }
                        }

                        // At the end of the phrase only the previous token is checked, in the same
                        // way. A phrase of one token fails all three position tests and keeps its
                        // word.
                        if (i == words.Count() - 1 && i > 0)
                        {
                            if (IsNumberSequence(words[i - 1]))
                            {
                                result.Add(EncodedStrings.Get(128509));
                                continue;
                            }
                        }

                        // In the middle of the phrase both neighbours must be in KnownNumberWords
                        // after lowercasing. A number word on one side only is not enough.
                        if (i > 0 && i < words.Length - 1)
                        {
                            if (KnownNumberWords.Contains(words[i - 1].ToLowerInvariant()))
                            {
                                if (KnownNumberWords.Contains(words[i + 1].ToLowerInvariant()))
                                {
                                    result.Add(EncodedStrings.Get(128509));
                                    continue;
                                }
                            }
                        }

                        // When no position test matches, the token is kept with its original
                        // casing.
                        result.Add(words[i]);
                    }
                    else
                    {
                        result.Add(words[i]);
                    }
                }
            }

            return string.Join(EncodedStrings.Get(5270), result);
        }

        /// <summary>
        /// The number must be non-negative: a negative value reaches Units[number] and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string ToWords(int number)
        {
            if (number < 10)
            {
                return Units[number];
            }

            if (number < 20)
            {
                return Teens[number - 10];
            }

            if (number < 100)
            {
                // Example: 45 gives tens = 4 and units = 5, so the result is Tens[4], the
                // separator, then Units[5]. For 40, units is 0 and only Tens[4] is returned.
                int tens = number / 10;
                int units = number % 10;
                if (units != 0)
                {
                    return Tens[tens] + EncodedStrings.Get(5270) + Units[units];
                }
                else
                {
                    return Tens[tens];
                }
            }

            if (number < 1000)
            {
                // Example: 305 gives hundreds = 3 and remainder = 5, so the result is Units[3],
                // the fragment from 128516, then ToWords(5). For 300 the rest is empty and the
                // 128535 suffix is used instead.
                int hundreds = number / 100;
                int remainder = number % 100;
                string rest = remainder > 0 ? ToWords(remainder) : string.Empty;
                if (rest != string.Empty)
                {
                    return Units[hundreds] + EncodedStrings.Get(128516) + rest;
                }
                else
                {
                    return Units[hundreds] + EncodedStrings.Get(128535);
                }
            }

            if (number < 100000)
            {
                // Here thousands is at most 99, so ToWords(thousands) always ends in one of the
                // first three branches. Example: 12000 gives ToWords(12) followed by the 128573
                // suffix.
                int thousands = number / 1000;
                int remainder = number % 1000;
                string rest = remainder > 0 ? ToWords(remainder) : string.Empty;
                if (rest != string.Empty)
                {
                    return ToWords(thousands) + EncodedStrings.Get(128552) + rest;
                }
                else
                {
                    return ToWords(thousands) + EncodedStrings.Get(128573);
                }
            }

            // Values of 100000 and above are not turned into words and come back as plain digits.
            return number.ToString();
        }
    }
}
